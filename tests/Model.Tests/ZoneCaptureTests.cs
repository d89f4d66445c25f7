/*
 * Draws four 850×1100 pages with twelve lines of text each, a Code 128 barcode on pages 1 and 3,
 * and page 2 turned 180 degrees. It then designs, saves, publishes and reloads a project that
 * reads these pages and runs its scanning flow to the end. Capture returns the flow's summary;
 * Documents lists each captured document as a field value and page count. The tests check
 * barcode-zone separation, the barcodes and angles auto-learning reports, and separation on a zone
 * made from a learnt barcode.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using DraneTia;
using IPSxCore;
using IPSxDesigner;
using SydaDor;
using Xunit;
using ZXing;
using ZXing.Common;

namespace Model.Tests
{
    /// <summary>
    /// Zones in a capture and auto-learning: projects as the wizard leaves them, saved and
    /// loaded, their flow generated and run as the console worker's loop does, on four pages with
    /// Code 128 barcodes INV-001 on page 1 and INV-002 on page 3 (page 2 lies upside down).
    /// </summary>
    public class ZoneCaptureTests : IDisposable
    {
        readonly string dir = Path.Combine(Path.GetTempPath(), "ipsx-zones-" + Guid.NewGuid().ToString("N"));

        public ZoneCaptureTests()
        {
            WpfStandins.Start();
            // Cleared after Start so the test does not pick up a context an earlier test left
            // behind.
            Core.Context = null;
        }

        public void Dispose()
        {
            ManagedProjectServiceFacade.CloseProject();
            Project.Current = null;
            Core.Context = null;
            Node.Master.Children?.Clear();
            // Errors are swallowed, because the folder exists only if Pages ran.
            try { Directory.Delete(dir, true); } catch { }
        }

        string[] Pages()
        {
            Directory.CreateDirectory(dir);
            // Each barcode is 600×100 pixels, drawn at (80, 80), above the text that starts at y =
            // 300.
            var writer = new BarcodeWriter { Format = BarcodeFormat.CODE_128, Options = new EncodingOptions { Width = 600, Height = 100 } };
            return Enumerable.Range(1, 4).Select(i =>
            {
                var path = Path.Combine(dir, "page" + i + ".png");
                using (var page = new Bitmap(850, 1100))
                using (var g = Graphics.FromImage(page))
                using (var font = new Font("DejaVu Sans", 22))
                {
                    g.Clear(Color.White);
                    for (var line = 0; line < 12; line++)
                        g.DrawString("Invoice number " + i + " for the order of line " + line, font, Brushes.Black, 80, 300 + 50 * line);
                    // Only odd pages carry a barcode. Integer division (i+1)/2 numbers them 1 and
                    // 2, giving INV-001 on page 1 and INV-002 on page 3.
                    if (i % 2 == 1)
                        using (var code = writer.Write("INV-00" + (i + 1) / 2))
                            g.DrawImageUnscaled(code, 80, 80);
                    // Page 2 is rotated after drawing, so its text is upside down and
                    // auto-learning must report 180 for it.
                    if (i == 2)
                        page.RotateFlip(RotateFlipType.Rotate180FlipNone);
                    page.SetResolution(100, 100);
                    page.Save(path, ImageFormat.Png);
                }
                return path;
            }).ToArray();
        }

        /// <summary>A new project reading the pages, saved and published; Load gives it back as the worker loads it.</summary>
        Project NewProject(Action<Project> design)
        {
            var template = new Project((ProjectCollection)null, true) { FilePath = Path.Combine(WpfStandins.Root, "IPSxRibbon", "Templates", "Default", "project.ipsx") };
            template.Load(true);
            var project = new Project((ProjectCollection)null, true);
            project.LoadFrom(template.FilePath);
            project.DisplayName = "Zones" + Guid.NewGuid().ToString("N");
            project.FilePath = Path.Combine(SystemVariables.GetProjectDir(), project.DisplayName, "project.ipsx");
            // Project.Current is set before design runs, and the input lists the four page files
            // joined by semicolons.
            Project.Current = project;
            ((InputFileSettings)project.InputType.Settings).IncludeFiles = string.Join(";", Pages());
            design(project);
            project.Save(null, null, false);
            // After publishing, the project is reloaded from its saved file, so the capture runs
            // on the project as stored, not on the object that was designed.
            ManagedProjectServiceFacade.SetManagedProject(ManagedProjectServiceFacade.ExportToService(project));
            var loaded = new Project((ProjectCollection)null, true) { FilePath = project.FilePath };
            loaded.Load(true);
            return Project.Current = loaded;
        }

        /// <summary>The console worker's capture: flow generated, begun, prepared, run while scanning.</summary>
        static Summary Capture(Project project)
        {
            // Clearing the master node makes this capture's batches the only ones Documents sees
            // when a test captures twice.
            Node.Master.Children?.Clear();
            project.GenerateDataFlow();
            Assert.Empty(project.Errors);
            var flow = project.Scanning.First();
            Assert.True(flow.Begin(Node.Master));
            // Begin and Prepare must both succeed. RunOnce then repeats until IsScanning is false,
            // and End closes the flow.
            Assert.True(flow.Prepare(null, Node.Master, null, false, false, ScanOperation.Closing));
            do flow.RunOnce(); while (flow.IsScanning);
            flow.End();
            return flow.GlobalContext.Summary;
        }

        /// <summary>
        /// One entry per document across all batches. "INV-001:2" means a document whose field
        /// reads INV-001 and that holds two pages, here pages 1 and 2.
        /// </summary>
        static string Documents(string field) => string.Join(" ", Node.Master.Children.SelectMany(b => b.Children)
            .Select(d => ((ItemWithFields)d.Item).Fields[field]?.ValueAsString + ":" + d.ChildCount));

        [Fact]
        public void BarcodeZoneSeparatesTheCapture()
        {
            var project = NewProject(p =>
            {
                WizardControl.AddSeparationBasedOnZone(p, new Zone { DisplayName = "Code", Type = 3, IsAnywhere = true }, new DocumentDefinition(p.Documents));
                WizardControl.AddSeparationBasedOnZone(p, new Zone { DisplayName = "Title", BoundingRect = new IpsRect(0, 0, 100, 800) }, null, false);
            });
            Capture(project);
            // Each barcode page starts a document and the page after it joins, so four pages give
            // two documents of two pages.
            Assert.Equal("INV-001:2 INV-002:2", Documents("Code"));
        }

        [Fact]
        public void AutoLearningListsTheBarcodesAndItsBarcodePageSeparatesOnThem()
        {
            var project = NewProject(p => p.AutoLearning = true);
            var found = Capture(project).Pages.Select(p => p.BarCodes.SingleOrDefault()).ToArray();
            // SingleOrDefault expects at most one barcode per page. Pages 1 and 3 give one Code
            // 128 each; pages 2 and 4 give none.
            Assert.Equal(new[] { true, false, true, false }, found.Select(b => b?.Type == IDRSNET.BarcodeType.BARCODE_TYPE_CODE128));

            // The wizard's page for the barcode of page 1, accepted.
            var page = (AutoLearningBarcodeControl)FormatterServices.GetUninitializedObject(typeof(AutoLearningBarcodeControl));
            typeof(AutoLearningBarcodeControl).GetField("<Type>k__BackingField", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(page, found[0].Type);
            typeof(AutoLearningBarcodeControl).GetField("<Rect>k__BackingField", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(page, found[0].BoundingRect);
            typeof(AutoLearningControl).GetMethod("Add", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(page, new object[] { project });
            // With auto-learning off, the second capture separates on the zone Add created, read
            // here as field Zone1.
            project.AutoLearning = false;
            Capture(project);
            Assert.Equal("INV-001:2 INV-002:2", Documents("Zone1"));
        }

        [Fact]
        public void AutoLearningFindsThePageUpsideDown()
        {
            var project = NewProject(p => p.AutoLearning = true);
            // Only page 2, rotated before it was saved, reports 180.
            Assert.Equal(new[] { 0, 180, 0, 0 }, Capture(project).Pages.Select(p => p.Angle));
        }
    }
}
