using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using DraneTia;
using IPSxCore;
using IPSxCore.Expression;
using SydaDor;
using Xunit;

namespace Model.Tests
{
    /// <summary>
    /// Blank pages and page fingerprints: a capture deleting blank pages, the designer's
    /// fingerprints of the page types' samples, and a capture matching a page to them.
    /// </summary>
    public class BlankFingerprintTests : IDisposable
    {
        readonly string dir = Path.Combine(Path.GetTempPath(), "ipsx-blank-" + Guid.NewGuid().ToString("N"));

        public BlankFingerprintTests()
        {
            WpfStandins.Start();
            Core.Context = null;
            Directory.CreateDirectory(dir);
        }

        public void Dispose()
        {
            Project.Current = null;
            Core.Context = null;
            Directory.Delete(dir, true);
        }

        /// <summary>A white page; a written one has lines of text-like bars at the top (or the bottom).</summary>
        string PageImage(string name, bool written, bool top = true)
        {
            var path = Path.Combine(dir, name + ".png");
            using (var bitmap = new Bitmap(300, 400))
            using (var g = Graphics.FromImage(bitmap))
            {
                g.Clear(Color.White);
                for (var y = 0; written && y < 150; y += 9)
                    g.FillRectangle(Brushes.Black, 30, (top ? 30 : 220) + y, 240, 3);
                bitmap.Save(path, ImageFormat.Png);
            }
            return path;
        }

        /// <summary>A project made from the Default template, saved and opened as the desktop does.</summary>
        static Project OpenNewProject(string name)
        {
            var template = Path.Combine(WpfStandins.Root, "IPSxRibbon", "Templates", "Default", "project.ipsx");
            new Project((ProjectCollection)null, true) { FilePath = template }.Load(true);
            var project = new Project((ProjectCollection)null, true);
            project.LoadFrom(template);
            project.DisplayName = name + Guid.NewGuid().ToString("N");
            project.FilePath = Path.Combine(SystemVariables.GetProjectDir(), project.DisplayName, "project.ipsx");
            project.Save(null, null, false);
            Project.Current = new Project((ProjectCollection)null, true) { FilePath = project.FilePath };
            Project.Current.Load(true);
            return Project.Current;
        }

        /// <summary>The capture the desktop's scan thread makes through a flow, into a new batch.</summary>
        static Node Capture(ScanFlow flow)
        {
            var batch = Folder.Create(Node.Master, ItemType.Batch).Node;
            Node.Master.Add(batch);
            batch.CreateChildren();
            Assert.True(flow.Begin(batch));
            flow.Prepare(null, batch, batch, false, false, ScanOperation.Append);
            var passes = 0;
            do flow.RunOnce(); while (flow.IsScanning && ++passes < 20);
            flow.End();
            return batch;
        }

        /// <summary>Two page types with fingerprints, each with a sample added as the wizard's Finish does.</summary>
        Project FingerprintProject()
        {
            var project = OpenNewProject("Fingerprints");
            foreach (var type in new[] { "Invoice", "Letter" })
            {
                var page = new PageDefinition(null, null) { DisplayName = type, EnableFingerPrint = true };
                page.Parent = project.Pages;
                page.CurrentImages.AddImage(PageImage(type, true, type == "Invoice"));
            }
            return project;
        }

        [Fact]
        public void CaptureDeletesTheBlankPageAndKeepsTheWrittenOnes()
        {
            var project = OpenNewProject("Blank");
            // The wizard's AddExtractBlank, then a Delete (page) on Image.IsBlank.
            PluginManager.CreateSettings("ExtractBlank").Parent = project.Operations;
            var delete = (DeleteSettings)PluginManager.CreateSettings("Delete");
            delete.Page = true;
            delete.Condition = new BooleanExpression("Image.IsBlank");
            delete.Parent = project.Operations;
            project.GenerateDataFlow(new[] { PageImage("a", true), PageImage("b", false), PageImage("c", true) });

            var batch = Capture(project.Scanning.First());

            var pages = batch.Descendants().Where(n => n.Type == ItemType.Page || n.Type == ItemType.Sheet).ToList();
            Assert.Equal("False True False", string.Join(" ", pages.Select(p => p.IsDeleted)));
        }

        [Fact]
        public void ResetFingerPrintGivesEachPageTypesSampleItsOwnFingerprint()
        {
            var project = FingerprintProject();

            // The wizard's page-type Finish.
            project.ResetFingerPrint();

            Assert.Empty(project.Images);
            foreach (var page in project.Pages.Cast<PageDefinition>())
            {
                var sample = Assert.Single(page.Images.Cast<ImageDefinition>());
                Assert.Equal(page.DisplayName, sample.Fingerprint);
                Assert.Equal(100, sample.Confidence);
            }
            Assert.Contains("confidence=\"100\"", File.ReadAllText(Path.Combine(project.Path, "fingerprints.xml")));
        }

        [Fact]
        public void CapturedPageMatchingASampleGetsItsFingerprint()
        {
            var project = FingerprintProject();
            // The licence feature is absent here, so the project's capture leaves the operation out;
            // behind the check, the flow holds it with the samples list as GenerateDataFlow gives it.
            Assert.False(Feature.HasFingerprint());
            var flow = new ScanFlow("Scanning", Guid.NewGuid());
            ((InputFileSettings)flow.AddPlugin("InputFile")).IncludeFiles = PageImage("scan", true, false);
            var list = Path.Combine(dir, "fingerprints.ips");
            project.GenerateFingerprints(list);
            flow.AddPlugin("ExtractFingerprint").SetOption("alternatePath", list);

            Capture(flow);

            Assert.Equal("Letter", flow.GlobalContext.Variables["Image.Fingerprint"]);
        }
    }
}
