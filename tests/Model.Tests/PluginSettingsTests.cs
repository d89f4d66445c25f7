/*
 * Tests processing and output plug-in settings in two ways: by building a project from the Default
 * template over generated white PNG pages and running a full capture, or by round-tripping
 * settings through XML and cloning. NewProject, Invoice and Capture are shared helpers that
 * MultiBatchTests also calls. NewProject writes the page images and sets Project.Current, and
 * Invoice adds a document type started on separator pages. Capture saves and publishes the
 * project, reopens it as a managed project and runs its scanning flow. Output tests skip the
 * project and drive a plug-in directly through Begin, Run and End, using a GlobalContext and
 * StreamContext made by hand.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml;
using BitMiracle.LibTiff.Classic;
using DraneTia;
using IPSxCore;
using IPSxCore.Expression;
using SydaDor;
using Xunit;

namespace Model.Tests
{
    /// <summary>
    /// Processing plug-ins of a project saved by Project.Save, loaded by Project.Load, its flow made
    /// by GenerateDataFlow and captured as the console worker's loop does (issues 37 and 47).
    /// </summary>
    public class PluginSettingsTests : IDisposable
    {
        /// <summary>
        /// Each test instance gets its own temp folder, so the page images and outputs of separate
        /// tests never share files.
        /// </summary>
        readonly string dir = Path.Combine(Path.GetTempPath(), "ipsx-plugins-" + Guid.NewGuid().ToString("N"));

        public PluginSettingsTests()
        {
            WpfStandins.Start();
            // Core.Context is cleared so that no context left by an earlier test in this process
            // is used.
            Core.Context = null;
            Directory.CreateDirectory(dir);
        }

        public void Dispose()
        {
            // Project.Current and Core.Context are process-wide statics; resetting them keeps one
            // test's project out of the next. A failed delete, such as a file still open, is
            // ignored so it cannot fail the test.
            Project.Current = null;
            Core.Context = null;
            try { Directory.Delete(dir, true); } catch { }
        }

        /// <summary>A new project reading as many page images.</summary>
        internal static Project NewProject(string dir, int pages)
        {
            // As the desktop's Create: a new project from the Default template.
            var template = new Project((ProjectCollection)null, true) { FilePath = Path.Combine(WpfStandins.Root, "IPSxRibbon", "Templates", "Default", "project.ipsx") };
            // The template is loaded first so that LoadFrom can copy it by its file path into the
            // new project.
            template.Load(true);
            var project = new Project(ProjectCollection.Instance, true);
            project.LoadFrom(template.FilePath);
            // The GUID in the display name also gives each project its own folder, because
            // FilePath is built from DisplayName.
            project.DisplayName = "Plugins " + Guid.NewGuid().ToString("N");
            project.FilePath = Path.Combine(SystemVariables.GetProjectDir(), project.DisplayName, "project.ipsx");
            Project.Current = project;
            // This query is lazy: the PNGs are written only when string.Join enumerates it below,
            // as page0.png up to page(pages-1).png.
            var files = Enumerable.Range(0, pages).Select(i =>
            {
                var path = Path.Combine(dir, "page" + i + ".png");
                using (var bitmap = new Bitmap(800, 1000))
                {
                    using (var graphics = Graphics.FromImage(bitmap))
                        graphics.Clear(Color.White);
                    bitmap.Save(path, ImageFormat.Png);
                }
                return path;
            });
            ((InputFileSettings)project.InputType.Settings).IncludeFiles = string.Join(";", files);
            return project;
        }

        /// <summary>Every other page is a separator page.</summary>
        internal const string Separator = "Image.Index % 2 == 1";

        /// <summary>A document type started by the separator pages.</summary>
        internal static DocumentDefinition Invoice(Project project)
        {
            var invoice = (DocumentDefinition)IPSxDesigner.DesignerHelper.Add(project.Documents);
            invoice.DisplayName = "Invoice";
            // Image.Index counts from 1, so with 4 pages the separators are pages 1 and 3, giving
            // two invoices of two pages each.
            invoice.Condition = new BooleanExpression(Separator);
            return invoice;
        }

        /// <summary>
        /// Published and opened as a managed project (Project.Save, Project.Load), its flow made by
        /// GenerateDataFlow and run as IPSxConsole's Capture runs it; gives the captured batches.
        /// </summary>
        internal static Node[] Capture(Project project)
        {
            // The project is saved first so that ExportToService publishes what is on disk.
            project.Save(null, null, false);
            var managed = ManagedProjectServiceFacade.ExportToService(project);
            Assert.True(ManagedProjectServiceFacade.OpenProject(managed.Id, managed.Name));
            try
            {
                var load = ManagedProjectServiceFacade.LoadProject();
                // The load task runs synchronously on this thread, and EndLoadProject completes
                // it. Its result replaces the caller's project, so the flow runs on the published
                // copy.
                load.RunSynchronously();
                ManagedProjectServiceFacade.EndLoadProject();
                project = Project.Current = load.Result;
                project.Load(true);
                project.GenerateDataFlow();
                // Any error from GenerateDataFlow fails the test here, before a flow is run.
                Assert.Empty(project.Errors);
                var flow = project.Scanning.First();
                // Master's children are recorded beforehand so that only the batches made by this
                // pass are returned, through Except.
                var before = Node.Master.Children.ToArray();
                Assert.True(flow.Begin(Node.Master));
                // No target node is given, so the batches the pass makes come from the flow
                // itself; MultiBatchTests gets two from one pass.
                Assert.True(flow.Prepare(null, Node.Master, null, false, false, ScanOperation.Closing));
                project.ReadSettingsCounter();
                // There is no limit on passes, so a flow that never stops scanning hangs the test.
                do flow.RunOnce(); while (flow.IsScanning);
                flow.End();
                flow.FreeContext(false);
                return Node.Master.Children.Except(before).ToArray();
            }
            finally
            {
                // The project is closed in finally, so a failed assertion does not leave a managed
                // project open for the next test.
                ManagedProjectServiceFacade.CloseProject();
            }
        }

        [Fact]
        public void NamingStepWithoutATypeNamesTheDocuments()
        {
            var project = NewProject(dir, 4);
            var invoice = Invoice(project);
            var counter = (SetCounterSettings)invoice.Operations.AddPlugin("SetCounter");
            counter.VariableName = "DocNo";
            counter.Reset = 2;
            counter.Condition = new BooleanExpression(Separator);
            var naming = (UpdateSettings)invoice.Operations.AddPlugin("Update");
            naming.Action = UpdateAction.DocumentNaming;
            naming.Expression = new StringExpression("\"Invoice-\" + DocNo");

            var batch = Capture(project).Single();
            // The separators, pages 1 and 3, each set DocNo, and the naming step then gives
            // Invoice-1 and Invoice-2.
            Assert.Equal("Invoice-1 Invoice-2", string.Join(" ", batch.Children.Select(d => d.Name)));
        }

        [Fact]
        public void YearlyCounterPastItsDateLastYearResetsNextOnThatDateThisYear()
        {
            // Saved with tomorrow's date a year ago as its next reset date, then loaded today.
            var counter = (SetCounterSettings)PluginManager.CreateSettings("SetCounter");
            // The stamp is tomorrow's date one year back, in MM/dd/yyyy with the invariant
            // culture, as a saved setting carries it.
            var stamp = DateTime.Today.AddDays(1).AddYears(-1).ToString("MM/dd/yyyy", CultureInfo.InvariantCulture);
            using (var xml = XmlReader.Create(new StringReader("<Plugin type=\"SetCounter\" reset=\"3\" stamp=\"" + stamp + "\" />")))
            {
                // MoveToContent puts the reader on the Plugin element so that Read sees its
                // attributes.
                xml.MoveToContent();
                counter.Read(xml);
            }
            var next = DateTime.ParseExact(counter.Stamp, "MM/dd/yyyy", CultureInfo.InvariantCulture);
            // The stamp must have moved forward into the coming year, from tomorrow up to one year
            // from today, and not be left in the past.
            Assert.InRange(next, DateTime.Today.AddDays(1), DateTime.Today.AddYears(1));
        }

        [Fact]
        public void DeleteFirstPageDropsTheSeparatorPages()
        {
            var project = NewProject(dir, 4);
            Invoice(project).DeleteFirstPage = true;

            var batch = Capture(project).Single();
            // Each separator page stays in its document marked as deleted, so counting pages that
            // are not deleted gives one per invoice.
            Assert.Equal("1 1", string.Join(" ", batch.Children.Select(d => d.Children.Count(p => !p.IsDeleted))));
        }

        [Fact]
        public void StampBarcodeTextSurvivesTheLoadAndIsDrawn()
        {
            var project = NewProject(dir, 1);
            var stack = (OperationStackSettings)project.Operations.AddPlugin("ImageProcessing");
            var barcode = (StampBarcodeSettings)stack.Stack.Add("StampBarcode", true).Settings;
            barcode.Value = new StringExpression("\"PAGE\" + Image.Index");
            barcode.X = barcode.Y = -10;

            // There is only one page, with Image.Index 1, so the barcode drawn on it must decode
            // as PAGE1.
            var image = (IPSxCore.Image)Capture(project).Single().Descendants().Single(n => n.Type == ItemType.Image).Item;
            using (var page = new Bitmap(image.PathOnDisk))
                Assert.Equal("PAGE1", new ZXing.BarcodeReader { Options = { TryHarder = true } }.Decode(page)?.Text);
        }

        [Fact]
        public void ZoneRecognitionEnvironmentSurvivesSaveAndReload()
        {
            // As the designer's zone wizard and the zone's OCR editor do.
            var project = NewProject(dir, 1);
            var extract = (IPSxDesigner.ExtractSettings)PluginManager.CreateSettings("ExtractData");
            // The extract settings and the zone are hung under the project's operations as the
            // wizard does, so that Save writes the zone.
            extract.Parent = project.Operations;
            var zone = new Zone { Parent = extract.Zones };
            zone.GenerateName("Zone", zone.Parent);
            zone.OcrSettings.RecognitionEnvironment = "invoices";
            project.Save(null, null, false);

            // A separate Project reads the saved file, so the assertion checks disk and not the
            // object in memory.
            var reloaded = new Project((ProjectCollection)null, true) { FilePath = project.FilePath };
            reloaded.Load(true);
            Assert.Equal("invoices", reloaded.GetZones().Cast<Zone>().Single().OcrSettings.RecognitionEnvironment);
        }

        [Fact]
        public void TiffOutputWritesTheChosenCompressionAndColourPagesAsTiff()
        {
            // The TIFF editor's choice: bitonal pages PackBits, colour pages LZW.
            var settings = PluginManager.CreateSettings("OutputImageFile");
            settings.SetOption("format", "tif");
            settings.SetOption("output", dir);
            settings.SetOption("TiffBlackAndWhiteCompression", "PackBits");
            settings.SetOption("TiffColorCompression", "Lzw");
            // Initialize must run before the StreamContext is made on the global context.
            var global = new GlobalContext { ImportMode = HardwareMode.InPlace };
            global.Initialize();
            var stream = new StreamContext(global);
            var plugin = PluginManager.GetPlugin(settings.Factory);
            var context = plugin.Begin(settings);
            context.Stream = stream;
            // One bitonal page and one colour page each go through Run, so both compression
            // options are used.
            foreach (var format in new[] { PixelFormat.Format1bppIndexed, PixelFormat.Format24bppRgb })
            {
                var page = Path.Combine(dir, format + ".png");
                using (var bitmap = new Bitmap(80, 100, format))
                    bitmap.Save(page, ImageFormat.Png);
                // NewImage puts the page into the stream before each Run, which writes it.
                global.NewImage(page, ImageType.None, false, 1, stream);
                plugin.Run(context);
            }
            plugin.End(context);

            // Paths are sorted so the result does not depend on the order the directory is listed
            // in.
            var written = Directory.GetFiles(dir, "*.tif").OrderBy(f => f).Select(f =>
            {
                using (var tiff = Tiff.Open(f, "r"))
                    return (Compression)tiff.GetField(TiffTag.COMPRESSION)[0].ToInt();
            }).ToArray();
            Assert.Equal(new[] { Compression.PACKBITS, Compression.LZW }, written);
        }

        [Fact]
        public void PdfHeaderFooterFileSurvivesSaveAndReload()
        {
            // As the PDF editor leaves it: header/footer on, with its file.
            var settings = (OutputPdfSettings)PluginManager.CreateSettings("OutputPdf");
            settings.UseHeaderFooter = true;
            settings.BookHeadFootFilePath = Path.Combine(dir, "headfoot.xml");
            // Reload runs the same Write and Read as saving and opening a project.
            var reloaded = (OutputPdfSettings)Reload(settings, "OutputPdf");
            Assert.Equal(settings.BookHeadFootFilePath, reloaded.BookHeadFootFilePath);
        }

        /// <summary>
        /// Writes the settings and reads them into new settings of the plug-in, as a project is
        /// saved and opened.
        /// </summary>
        private static IPSxCore.Settings Reload(IPSxCore.Settings settings, string name)
        {
            var text = new StringWriter();
            using (var xml = System.Xml.XmlWriter.Create(text))
            {
                xml.WriteStartElement("Plugin");
                // Write works inside the open Plugin element; disposing the writer closes that
                // element, so no WriteEndElement is needed.
                settings.Write(xml);
            }

            // New settings from the plug-in's name start from its defaults, so only what was
            // written and read back can match.
            var reloaded = PluginManager.CreateSettings(name);
            using (var xml = System.Xml.XmlReader.Create(new StringReader(text.ToString())))
            {
                xml.MoveToContent();
                reloaded.Read(xml);
            }
            return reloaded;
        }

        [Fact]
        public void ImageDocumentUncompressedChoiceSurvivesSaveAndReload()
        {
            // Uncompressed (Raw) for colour and bitonal pages, saved and read as a project does.
            var settings = PluginManager.CreateSettings("AdvancedOutputImageFile");
            settings.SetOption("tiffCompression", "Raw");
            var reloaded = (AdvancedOutputImageFileSettings)Reload(settings, "AdvancedOutputImageFile");
            // The one tiffCompression option must come back as both the colour and the bitonal
            // compression.
            Assert.Equal(new[] { IDRSNET.TiffCompression.Raw, IDRSNET.TiffCompression.Raw }, new[] { reloaded.TiffColorCompression, reloaded.TiffBlackAndWhiteCompression });
        }

        [Fact]
        public void CopiedXpsAndPdfSettingsKeepTheirRetainColourMode()
        {
            // As a copied output format clones its settings (OutputFormat's copy).
            var xps = (OutputXpsSettings)PluginManager.CreateSettings("OutputXps");
            xps.OutputCommonSettings.RetainColorMode = IDRSNET.eRetainColorMode.RETAIN_COLOR_ON;
            var pdf = (OutputPdfSettings)PluginManager.CreateSettings("OutputPdf");
            // The two formats get different modes, so a clone that drops or swaps the mode fails
            // one of the checks.
            pdf.OutputCommonSettings.RetainColorMode = IDRSNET.eRetainColorMode.eRetainColorAll;

            Assert.Equal(IDRSNET.eRetainColorMode.RETAIN_COLOR_ON, ((OutputXpsSettings)xps.Clone()).OutputCommonSettings.RetainColorMode);
            Assert.Equal(IDRSNET.eRetainColorMode.eRetainColorAll, ((OutputPdfSettings)pdf.Clone()).OutputCommonSettings.RetainColorMode);
        }

        [Fact]
        public void PdfDocumentThatFailsAtEndIsReportedToTheFlow()
        {
            // The page count is unknown, so End writes the document through IPSxConsole -exec,
            // which beside the tests ends with an error (it cannot start without the WPF stand-ins).
            var settings = PluginManager.CreateSettings("OutputPdf");
            settings.SetOption("output", dir);
            var global = new GlobalContext { ImportMode = HardwareMode.InPlace };
            global.Initialize();
            var plugin = PluginManager.GetPlugin(settings.Factory);
            var context = plugin.Begin(settings);
            context.Stream = new StreamContext(global);
            var page = Path.Combine(dir, "page.png");
            using (var bitmap = new Bitmap(80, 100))
                bitmap.Save(page, ImageFormat.Png);
            global.NewImage(page, ImageType.None, false, 1, context.Stream);
            plugin.Run(context);

            // End reports the failed document as a UserException, and no PDF may be left in the
            // output folder.
            Assert.Throws<IPSxCore.Exceptions.UserException>(() => plugin.End(context));
            Assert.Empty(Directory.GetFiles(dir, "*.pdf"));
        }
    }
}
