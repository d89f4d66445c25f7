/*
 * Covers project jobs done through the model classes: creating a project from the Default
 * template, saving and reopening it, the designer's Add, XML writing of input and iHQC settings,
 * and clipboard copy, paste and delete of a document type. CreateFromTemplate is where most tests
 * start: it loads the template, copies it into a fresh project, and points the copy's FilePath at
 * this test's own temporary folder. Saving therefore never writes over the template.
 * Project.Current and Core.Context are static and shared with other tests, so tests that set them
 * depend on Dispose clearing both.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml;
using IPSxCore;
using IPSxCore.Expression;
using SydaDor;
using Xunit;

namespace Model.Tests
{
    /// <summary>
    /// The desktop's jobs on a project: create from the Default template, save and reopen, and the
    /// designer's Add, through the model's own classes.
    /// </summary>
    public class ProjectModelTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance of the class for each test, so each test gets its own
        /// folder. Projects saved from CreateFromTemplate land at dir/&lt;name&gt;/project.ipsx.
        /// </summary>
        readonly string dir = Path.Combine(Path.GetTempPath(), "ipsx-pm-" + Guid.NewGuid().ToString("N"));

        public ProjectModelTests() => WpfStandins.Start();

        public void Dispose()
        {
            Project.Current = null;
            Core.Context = null;
            // The check is needed because the folder only exists if a test saved something.
            // NewProjectsGetTheirOwnGuid never saves, and Directory.Delete on a missing folder
            // would throw.
            if (Directory.Exists(dir))
                Directory.Delete(dir, true);
        }

        /// <summary>As the desktop's Create does: the template loaded, then a new project from it.</summary>
        Project CreateFromTemplate(string name)
        {
            // The template is read from the repository's Templates folder under WpfStandins.Root.
            var template = new Project((ProjectCollection)null, true) { FilePath = Path.Combine(WpfStandins.Root, "IPSxRibbon", "Templates", "Default", "project.ipsx") };
            template.Load(true);
            var project = new Project((ProjectCollection)null, true);
            project.LoadFrom(template.FilePath);
            project.DisplayName = name;
            // FilePath is set after LoadFrom, so a later Save writes under dir. For "P1" that is
            // dir/P1/project.ipsx.
            project.FilePath = Path.Combine(dir, name, "project.ipsx");
            return project;
        }

        /// <summary>
        /// The load runs on its own thread so that a hang becomes a failed assertion after 20 s
        /// instead of a stalled run. An exception there would not surface on the test's thread, so
        /// it is captured and rethrown with its full text.
        /// </summary>
        static Project Reopen(string path)
        {
            Project project = null;
            Exception error = null;
            var thread = new Thread(() =>
            {
                try
                {
                    project = new Project((ProjectCollection)null, true) { FilePath = path };
                    project.Load(true);
                }
                catch (Exception e)
                {
                    error = e;
                }
            });
            thread.Start();
            Assert.True(thread.Join(20000), "reopening the project did not end");
            if (error != null)
                throw new InvalidOperationException(error.ToString());
            return project;
        }

        [Fact]
        public void SavedProjectReopensWithEachFieldOnce()
        {
            var project = CreateFromTemplate("P1");
            Project.Current = project;
            // Add on the Documents collection returns the new item. It is cast to
            // DocumentDefinition so its indexing fields can be edited.
            var document = (DocumentDefinition)IPSxDesigner.DesignerHelper.Add(project.Documents);
            document.IndexingType.Fields.Add(new FieldDescriptor("Amount"));
            // Total's formula refers to Amount, so the saved file holds a field that depends on
            // another.
            document.IndexingType.Fields.Add(new FieldDescriptor("Total") { Formula = new StringExpression("Amount") });
            project.Save(null, null, false);

            // The project is reopened, saved again and reopened a second time. If a save of a
            // loaded project added copies of its fields, the exact two-name list below would fail.
            var first = Reopen(project.FilePath);
            first.Save(null, null, false);
            var second = Reopen(project.FilePath);

            var reopened = second.Documents.Single(d => d.DisplayName == document.DisplayName);
            Assert.Equal(new[] { "Amount", "Total" }, reopened.IndexingType.Fields.Select(f => f.Name));
            // A clone of the reopened definition must also hold exactly the two fields.
            Assert.Equal(2, ((DocumentDefinition)reopened.Clone()).IndexingType.Fields.Count);
        }

        [Fact]
        public void DesignerAddMakesAnItemOfTheSelectedCollectionsKind()
        {
            var project = CreateFromTemplate("P2");
            Project.Current = project;
            var count = project.Batches.Count;

            var added = IPSxDesigner.DesignerHelper.Add(project.Batches);
            // Add is given an item this time, not a collection. The assertions show it makes a
            // sibling in the same collection, so the count grows by 2.
            var sibling = IPSxDesigner.DesignerHelper.Add(added);

            Assert.IsType<BatchDefinition>(added);
            Assert.IsType<BatchDefinition>(sibling);
            Assert.Same(project.Batches, sibling.Parent);
            Assert.Equal(count + 2, project.Batches.Count);
            Assert.IsType<OutputType>(IPSxDesigner.DesignerHelper.Add(project.OutputTypes));
        }

        /// <summary>Each project the desktop's Create makes has an identity of its own.</summary>
        [Fact]
        public void NewProjectsGetTheirOwnGuid()
        {
            var first = CreateFromTemplate("P4");
            var second = CreateFromTemplate("P5");
            Assert.NotEqual(Guid.Empty, first.Guid);
            Assert.NotEqual(first.Guid, second.Guid);
        }

        /// <summary>Settings that name their own type on the Plugin element, as the connector's do.</summary>
        class TypedSettings : Settings
        {
            public TypedSettings() : base(null) { }

            /// <summary>
            /// The settings write only a type attribute with the value "object".
            /// </summary>
            public override void Write(XmlWriter xml) => xml.WriteAttributeString("type", "object");
        }

        [Fact]
        public void InputTypeLeavesTheTypeAttributeToItsSettings()
        {
            var input = new InputType("ConnectorDrareNo", "Connector", "Connector") { Settings = new TypedSettings() };
            var text = new StringWriter();
            using (var xml = XmlWriter.Create(text))
                input.Write(xml);

            var element = new XmlDocument();
            element.LoadXml(text.ToString());
            // The element InputType.Write puts inside its root must keep the value its settings
            // wrote.
            Assert.Equal("object", ((XmlElement)element.DocumentElement.FirstChild).GetAttribute("type"));
        }
    
        /// <summary>The compression levels the PDF and XPS outputs give their iHQC settings are saved and copied.</summary>
        [Fact]
        public void IhqcLevelsTheOutputsSetAreSaved()
        {
            var settings = new DraneTia.OutputIhqcSettings(DraneTia.IhqcType.Pdf);
            // The settings' own default level comes first, then three named levels. Each one is
            // set, cloned, and written from the clone.
            foreach (var level in new[] { settings.CompressionLevel, IDRSNET.CIhqcParameters.eCompressionLevel.esCompStrongSmooth, IDRSNET.CIhqcParameters.eCompressionLevel.clGood, IDRSNET.CIhqcParameters.eCompressionLevel.eCompressionLevelNoJBig2 })
            {
                settings.CompressionLevel = level;
                var text = new StringWriter();
                using (var xml = XmlWriter.Create(text))
                {
                    // The Ihqc element is opened so Write's attributes have an element to go on.
                    // Disposing the writer closes the open element.
                    xml.WriteStartElement("Ihqc");
                    ((DraneTia.OutputIhqcSettings)settings.Clone()).Write(xml);
                }
                // Only the attribute's name is checked, not the level written.
                Assert.Contains("compressionLevel=", text.ToString());
            }
        }

        /// <summary>As the tree's Copy, Paste and Delete do with a document type selected: the copy goes beside it.</summary>
        [Fact]
        public void DocumentTypeCopiedPastedAndDeleted()
        {
            var project = CreateFromTemplate("P3");
            Project.Current = project;
            var document = IPSxDesigner.DesignerHelper.Add(project.Documents);
            // SimpleClipBoard.Instance is one shared object, so the clipped item stays set after
            // this test.
            var clipboard = RenvaVel.SimpleClipBoard.Instance;
            clipboard.ClippedItem = document;
            clipboard.Copy(null, null);
            clipboard.Paste(null, null);

            Assert.Equal(2, project.Documents.Count);
            // Constructing the change is enough to remove the last item, the pasted copy, as the
            // next assertion shows.
            new RemoveHierarchicalChange(project.Documents.Last());
            Assert.Same(document, project.Documents.Single());
        }
    }
}
