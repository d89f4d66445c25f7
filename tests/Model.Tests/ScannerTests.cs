using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using BitMiracle.LibTiff.Classic;
using IPSxCore;
using SydaDor;
using Xunit;

namespace Model.Tests
{
    /// <summary>
    /// Capture from a scanner: the desktop's Scan of a project whose input is the Scanner,
    /// on the scanner plug-in's stand-in (bin/DraneTia.Input.Scan.dll: its scanners are the folders
    /// under SCANNER_STANDIN_ROOT, each feeding its TIFF files), registered as the window's OnLoaded does.
    /// </summary>
    public class ScannerTests : IDisposable
    {
        readonly string dir = Path.Combine(Path.GetTempPath(), "ipsx-scan-" + Guid.NewGuid().ToString("N"));

        static readonly Lazy<bool> registered = new Lazy<bool>(() =>
        {
            // As the window's OnLoaded registers the plug-in found beside the programs (in bin/; not in
            // the tests' folder, where the start's PluginManager.LoadAll would load it before its
            // kernel32 is there).
            var bin = Path.Combine(WpfStandins.Root, "bin");
            var twainPath = Path.Combine(bin, "DraneTia.Input.Scan" + SystemVariables.DllND);
            PluginManager.AddFactory(new IPSxRibbon.InputScanFactory(twainPath), twainPath, true);
            return true;
        });

        public ScannerTests()
        {
            WpfStandins.Start();
            Core.Context = null;
            Environment.SetEnvironmentVariable("SCANNER_STANDIN_ROOT", dir);
            Assert.True(registered.Value);
        }

        public void Dispose()
        {
            Project.Current = null;
            Core.Context = null;
            if (Directory.Exists(dir))
                Directory.Delete(dir, true);
        }

        /// <summary>A scanner (a folder) holding sides as the TIFF files a scanner writes (bitonal, 200 dpi).</summary>
        void Feeder(string scanner, int sides)
        {
            Directory.CreateDirectory(Path.Combine(dir, scanner));
            for (var i = 0; i < sides; i++)
                using (var tiff = Tiff.Open(Path.Combine(dir, scanner, "side" + i + ".tif"), "w"))
                {
                    tiff.SetField(TiffTag.IMAGEWIDTH, 40);
                    tiff.SetField(TiffTag.IMAGELENGTH, 60);
                    tiff.SetField(TiffTag.BITSPERSAMPLE, 1);
                    tiff.SetField(TiffTag.PHOTOMETRIC, Photometric.MINISWHITE);
                    tiff.SetField(TiffTag.XRESOLUTION, 200.0);
                    tiff.SetField(TiffTag.YRESOLUTION, 200.0);
                    tiff.SetField(TiffTag.RESOLUTIONUNIT, ResUnit.INCH);
                    for (var row = 0; row < 60; row++)
                        tiff.WriteScanline(new byte[5], row);
                }
        }

        /// <summary>A project made from the Default template with the Scanner input on a scanner, as the wizard and the scanner panel set it, saved.</summary>
        Project NewProject(string scanner, ScanningSide side = ScanningSide.Simplex)
        {
            var template = new Project((ProjectCollection)null, true) { FilePath = Path.Combine(WpfStandins.Root, "IPSxRibbon", "Templates", "Default", "project.ipsx") };
            template.Load(true);
            var project = new Project((ProjectCollection)null, true);
            project.LoadFrom(template.FilePath);
            project.DisplayName = scanner;
            project.FilePath = Path.Combine(dir, "projects", scanner, "project.ipsx");
            var input = new InputType("InputScan", "Scanner", "Scanner");
            project.InputTypes.Add(input);
            project.InputType = input;
            var settings = (InputScanSettings)input.Settings;
            settings.SetScanner(scanner);
            settings.ScanningSide = side;
            Directory.CreateDirectory(Path.GetDirectoryName(project.FilePath));
            project.Save(null, null, false);
            return project;
        }

        /// <summary>The window's Scan: Compile, then the options it sends to the scanner input.</summary>
        static DataFlow Compile(Project project)
        {
            Project.Current = project;
            project.GenerateDataFlow();
            Assert.Empty(project.Errors);
            var flow = project.Scanning.First();
            var input = (InputScanSettings)flow.EnumerateAllInCategory("Input").First();
            input.SetOption("duplex", project.InputType.Settings.GetOption("duplex"));
            input.SendOptionsToScanner();
            // Not published in the repository: no managed batch for the run to update (as PageEditTests).
            Core.Context = null;
            return flow;
        }

        /// <summary>The scan thread's Execute into a new batch: Begin, Prepare, the scanner's sides, RunOnce while scanning, End.</summary>
        static Node Execute(DataFlow flow)
        {
            var root = new RootFolder(".").Node;
            try
            {
                Assert.True(flow.Begin(root));
                flow.Prepare(null, root, root, false, false, ScanOperation.Append);
                var scanSettings = (InputScanSettings)Project.Current.InputType.Settings;
                flow.GlobalContext.Sides = scanSettings.Duplex ? 2 : 1;
                flow.GlobalContext.Duplex = !scanSettings.ForceSimplex && scanSettings.Duplex;
                var passes = 0;
                do flow.RunOnce(); while (flow.IsScanning && ++passes < 50);
                flow.End();
            }
            finally
            {
                flow.FreeContext(true);
            }
            return root;
        }

        static string Images(Node root) => string.Join(" ", root.Descendants().Where(n => n.Type == ItemType.Page).Select(p => p.ChildCount));

        [Theory]
        [InlineData(ScanningSide.Simplex, 3, "1 1 1")]
        [InlineData(ScanningSide.Duplex, 4, "2 2")]
        public void SheetsArriveAsPagesOfANewBatch(ScanningSide side, int sides, string images)
        {
            Feeder("Feeder", sides);
            var root = Execute(Compile(NewProject("Feeder", side)));
            Assert.Single(root.Children);
            Assert.Equal(images, Images(root));
            if (side == ScanningSide.Duplex)
                Assert.True(root.Descendants().Last(n => n.Type == ItemType.Image).IsRear);
        }

        [Fact]
        public void StopWhileTheScannerWaitsEndsWithoutError()
        {
            Feeder("Empty", 0);
            var project = NewProject("Empty");
            // The project's ScannerTimeout parameter, as its opening sets it.
            SystemVariables.ScannerTimeout = "30";
            var flow = Compile(project);
            var scan = Task.Run(() => Execute(flow));
            Thread.Sleep(1500);
            // The window's Stop (SendAbort) reaches the scanner input while its Run waits for paper.
            flow.Abort();
            Assert.True(scan.Wait(10000));
            Assert.Equal("", Images(scan.Result));
        }

        [Fact]
        public void TimeOutAndUnknownScannerGiveTheirOwnMessages()
        {
            // The scanner waits a project's default ScannerTimeout, 1 s, for the first sheet.
            Feeder("Empty", 0);
            var error = Assert.Throws<ScannerException>(() => Execute(Compile(NewProject("Empty"))));
            Assert.Equal("Scanner Empty Error Time out (0)", error.Message);
            error = Assert.Throws<ScannerException>(() => Execute(Compile(NewProject("Nowhere"))));
            Assert.Equal("Scanner Nowhere Error Not found (0)", error.Message);
        }

        [Fact]
        public void AnInvalidPrinterExpressionLeavesTheScannerFreeForTheNextScan()
        {
            Feeder("Feeder", 1);
            var project = NewProject("Feeder");
            var settings = (InputScanSettings)project.InputType.Settings;
            settings.PrinterEnabled = true;
            settings.PrinterString = new IPSxCore.Expression.StringExpression("(");
            Assert.NotNull(Record.Exception(() => Execute(Compile(project))));
            settings.PrinterEnabled = false;
            var scan = Task.Run(() => Execute(Compile(project)));
            Assert.True(scan.Wait(10000));
            Assert.Equal("1", Images(scan.Result));
        }

        [Fact]
        public void ScannerSideAndStreamsSurviveSaveAndReload()
        {
            var project = NewProject("Feeder", ScanningSide.Duplex);
            ((InputScanSettings)project.InputType.Settings).FrontStreams = 2;
            project.Save(null, null, false);

            var reopened = new Project((ProjectCollection)null, true) { FilePath = project.FilePath };
            reopened.Load(true);
            var settings = (InputScanSettings)reopened.InputType.Settings;
            Assert.Equal("Feeder", settings.ScannerCode);
            Assert.Equal(ScanningSide.Duplex, settings.ScanningSide);
            Assert.Equal(2, settings.FrontStreams);
        }
    }
}
