/*
 * These tests drive the Manage pane's counters and batch filter, and the field editor's create and
 * cancel steps, by calling the model objects those screens use. NewDocumentType loads the Default
 * template, points the project at a temporary path and adds a document type through the designer
 * helper. AddInDialog stands for an accepted field dialog. Dispose clears Project.Current and
 * Core.Context, which NewDocumentType and the model calls set, so that later tests start without
 * them.
 */
using System;
using System.IO;
using System.Linq;
using IPSxCore;
using SydaDor;
using Xunit;

namespace Model.Tests
{
    /// <summary>
    /// The Manage pane's dashboard and batch list filter, and the field editor's create command
    /// (FieldsetUI) with the field dialog's NameControl, through the model calls they make.
    /// </summary>
    public class ManagePaneTests : IDisposable
    {
        /// <summary>
        /// The folder is not created in the constructor. It only exists once a test writes into it,
        /// which is why Dispose checks for it first.
        /// </summary>
        readonly string dir = Path.Combine(Path.GetTempPath(), "ipsx-mp-" + Guid.NewGuid().ToString("N"));

        public ManagePaneTests() => WpfStandins.Start();

        public void Dispose()
        {
            Project.Current = null;
            Core.Context = null;
            if (Directory.Exists(dir))
                Directory.Delete(dir, true);
        }

        [Fact]
        public void DashboardCountsTheServicesFinishedBatchAsProcessed()
        {
            var manager = new ProjectManager(dir);
            var project = new ManagedProject();
            manager.ManagedProjects.Add(project);
            // BatchService: a finished export.
            project.Increment(BatchStatus.Done);
            manager.Dashboard.UpdateCounters();
            Assert.Equal(1, manager.Dashboard.ProcessedBatches);
        }

        [Fact]
        public void ActivityFilterFindsTheBatchesAtCapture()
        {
            var manager = new ProjectManager(dir);
            var project = new ManagedProject();
            manager.ManagedProjects.Add(project);
            // Activities are initialised for the current user before the batch is built. The test
            // then expects a new batch to match the "Capture" activity and not "Validation".
            project.Activities.Init(ProjectManager.CurrentUser);
            var batch = new ManagedBatch("B1", "", Guid.NewGuid(), Guid.Empty, project, manager);
            var filter = project.Batches.DataFilters.OfType<ActivityFilter>().Single();
            Assert.True(filter.ApplyFilter(batch, "Capture"));
            Assert.False(filter.ApplyFilter(batch, "Validation"));
        }

        IndexingType NewDocumentType(out Project project)
        {
            var template = Path.Combine(WpfStandins.Root, "IPSxRibbon", "Templates", "Default", "project.ipsx");
            // The template is loaded once into a throwaway project before LoadFrom copies it into
            // the one under test.
            new Project((ProjectCollection)null, true) { FilePath = template }.Load(true);
            project = new Project((ProjectCollection)null, true);
            project.LoadFrom(template);
            // FilePath is moved under the temporary folder, so the later Save writes there and not
            // over the template.
            project.FilePath = Path.Combine(dir, "P", "project.ipsx");
            // Project.Current is set before DesignerHelper.Add, and the cast shows the add returns
            // a DocumentDefinition whose IndexingType is handed back.
            Project.Current = project;
            return ((DocumentDefinition)IPSxDesigner.DesignerHelper.Add(project.Documents)).IndexingType;
        }

        // FieldsetUI's create command with the dialog accepted, the name typed in its NameControl.
        static FieldDescriptor AddInDialog(IndexingType type, string name)
        {
            // Building the descriptor with type.Fields as its parent already puts it into that
            // collection; the cancel test shows this, where only Remove takes it out again.
            var descriptor = new FieldDescriptor("Field", type.Fields);
            // NameControl.ForceSave.
            descriptor.Name = name;
            descriptor.DisplayName = name;
            return descriptor;
        }

        [Fact]
        public void FieldsAddedInTheDialogKeepTheirNamesInTheModelVariablesAndSavedProject()
        {
            var type = NewDocumentType(out var project);
            foreach (var name in new[] { "Code", "Country", "Amount" })
                AddInDialog(type, name);

            Assert.NotNull(type.Fields.Get("Code"));
            // A captured document of the type.
            var document = new Document("D1");
            // SetKind gives the document the new type, so EvaluateFields can publish its fields as
            // "Document.<name>" variables.
            document.SetKind(type);
            var context = new GlobalContext { Document = document };
            context.EvaluateFields();
            Assert.True(context.Variables.ContainsKey("Document.Country"));
            project.Save(null, null, false);
            var reopened = new Project((ProjectCollection)null, true) { FilePath = project.FilePath };
            reopened.Load(true);
            // The new type is the last document definition after reload. Its fields must come back
            // in the order they were added.
            Assert.Equal(new[] { "Code", "Country", "Amount" }, reopened.Documents.Last().IndexingType.Fields.Select(f => f.Name));
        }

        [Fact]
        public void NewFieldsSiblingsAreSeenByTheDialogsNameCheck()
        {
            var type = NewDocumentType(out _);
            var number = AddInDialog(type, "Number");
            // What NameControl.Check compares the typed name with.
            var descriptor = new FieldDescriptor("Field", type.Fields);
            // The check leaves out the descriptor itself, as a name check compares only against
            // the other fields; Number must be among them.
            Assert.Contains(number, descriptor.Parent.Children.OfType<IHierarchicalData>().Where(s => s != descriptor));
            // The dialog cancelled.
            type.Fields.Remove(descriptor);
            // After the cancel's Remove, only Number remains in the collection.
            Assert.Equal(new[] { number }, type.Fields);
        }
    }
}
