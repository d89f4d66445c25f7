using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.IO.Packaging;
using System.Linq;
using System.Reflection;
using DraneTia;
using IDRSNET;
using IPSxCore;
using PdfSharp.Drawing;
using PdfSharp.Pdf;
using Xunit;

namespace Model.Tests
{
    /// <summary>
    /// The jobs that rest on the OCR engine, through the program's own callers: the
    /// console's -read, a zone the analysis finds, a PDF captured from a folder, the AutoRotate
    /// image operation, the XPS and searchable PDF outputs as IPSxConsole -exec runs them.
    /// </summary>
    public class EngineTests : IDisposable
    {
        /// <summary>
        /// The "N" format gives the Guid as 32 hex digits without hyphens. xUnit builds a new
        /// instance for each test, so each test writes into a fresh folder.
        /// </summary>
        readonly string dir = Path.Combine(Path.GetTempPath(), "EngineTests-" + Guid.NewGuid().ToString("N"));

        public EngineTests()
        {
            WpfStandins.Start();
            Core.Context = null;
            Directory.CreateDirectory(dir);
        }

        public void Dispose() => Directory.Delete(dir, true);

        // A white page (200 dpi) with the lines printed one under the other, the first at the top.
        string Print(string name, RotateFlipType turn, params string[] lines)
        {
            // A 1200 by 800 bitmap at 200 dpi is a 6 by 4 inch page. Line i is drawn at y = 100 +
            // 200·i, so three lines sit at 100, 300 and 500.
            var path = Path.Combine(dir, name);
            using (var bitmap = new Bitmap(1200, 800))
            {
                // Only the stored resolution changes here, not the pixel size. The engine reads
                // the 24-point text at 200 dpi.
                bitmap.SetResolution(200, 200);
                using (var g = Graphics.FromImage(bitmap))
                using (var font = new Font("DejaVu Sans", 24))
                {
                    g.Clear(Color.White);
                    for (var i = 0; i < lines.Length; i++)
                        g.DrawString(lines[i], font, Brushes.Black, 100, 100 + 200 * i);
                }
                // The turn is applied after drawing, so Rotate180FlipNone gives an upside-down
                // copy of the same page with the same 1200 by 800 size.
                bitmap.RotateFlip(turn);
                bitmap.Save(path, System.Drawing.Imaging.ImageFormat.Png);
            }
            return path;
        }

        static string Text(string path)
        {
            // The tree is walked from sections to zones, then paragraph groups, paragraphs, lines
            // and words. Only text zones count.
            var page = new CPage(new CImage(Idrs.Instance, path));
            new CPageRecognition(Idrs.Instance).RecognizePage(page);
            // Each word's text elements are concatenated and the words are joined with single
            // spaces, so line and paragraph breaks are lost. A page printed "First page" reads
            // back as "First page".
            return string.Join(" ", page.PageContent.Sections.SelectMany(s => s.Zones).OfType<CPageZoneText>()
                .SelectMany(z => z.ParagraphsGroups).SelectMany(g => g.Paragraphs).SelectMany(p => p.TextLines)
                .SelectMany(l => l.Words).Select(w => string.Concat(w.TextElements.Select(e => e.TextValue))));
        }

        /// <summary>IPSxConsole -read &lt;config&gt;, as its Main runs it.</summary>
        static bool RunRead(string config)
        {
            // IPSxConsole.exe is loaded from the bin folder under WpfStandins.Root. Passing true
            // to Activator.CreateInstance allows a non-public Launcher constructor. Read's bool
            // result is unboxed, and an exception it throws arrives wrapped in a
            // TargetInvocationException.
            var launcher = Assembly.LoadFrom(Path.Combine(WpfStandins.Root, "bin", "IPSxConsole.exe")).GetType("IPSxConsole.Launcher");
            return (bool)launcher.GetMethod("Read").Invoke(Activator.CreateInstance(launcher, true), new object[] { config });
        }

        [Fact]
        public void ReadWritesThePrintedWordsOfEachImage()
        {
            var first = Print("a.png", RotateFlipType.RotateNoneFlipNone, "Invoice 4711");
            var second = Print("b.png", RotateFlipType.RotateNoneFlipNone, "Delivery note");
            var config = Path.Combine(dir, "read.xml");
            // The config lists one File element per image, each on its own line. Read writes its
            // result next to each image as the image path plus ".xml".
            File.WriteAllText(config, $"<Read>\n<Config primaryLanguage=\"0\" />\n<File>{first}</File>\n<File>{second}</File>\n</Read>");
            Assert.True(RunRead(config));

            Assert.Contains("<word>Invoice</word>", File.ReadAllText(first + ".xml"));
            Assert.Contains("<word>note</word>", File.ReadAllText(second + ".xml"));
        }

        [Fact]
        public void ReadTakesFileElementsWrittenSideBySide()
        {
            var first = Print("c.png", RotateFlipType.RotateNoneFlipNone, "Invoice");
            var second = Print("d.png", RotateFlipType.RotateNoneFlipNone, "Delivery");
            var config = Path.Combine(dir, "side.xml");
            // The config is the same as in the previous test but has no whitespace between
            // elements. Both result files must exist, so the reader must not depend on line breaks
            // between File elements.
            File.WriteAllText(config, $"<Read><Config primaryLanguage=\"0\" /><File>{first}</File><File>{second}</File></Read>");
            Assert.True(RunRead(config));

            Assert.True(File.Exists(first + ".xml"));
            Assert.True(File.Exists(second + ".xml"));
        }

        [Fact]
        public void ZoneFoundOnThePageReadsTheTitlePrintedInIt()
        {
            // The title is printed at y = 100 and the body at y = 300. The first zone CreateFrom
            // returns is expected to be the title.
            var page = new CPage(new CImage(Idrs.Instance, Print("t.png", RotateFlipType.RotateNoneFlipNone, "Annual Report", "page body text")));
            new CPageRecognition(Idrs.Instance).RecognizePage(page);
            // The designer's analysis: the page's zones become zones of the collection.
            var zone = new ZoneCollection().CreateFrom(page).First();
            // The zone's status is refreshed from the recognized page before IsText and GetValue
            // are checked.
            zone.RefreshStatusDuringRead(page);
            Assert.True(zone.IsText);
            Assert.Equal("Annual Report", zone.GetValue(null));
        }

        [Fact]
        public void TwoPagePdfCapturedFromAFolderGivesTwoPagesWithTheirText()
        {
            // The folder holds only the PDF, so the InputFile plugin pointed at it captures
            // nothing else.
            var input = Path.Combine(dir, "in");
            Directory.CreateDirectory(input);
            using (var pdf = new PdfDocument())
            {
                foreach (var text in new[] { "First page", "Second page" })
                {
                    var page = pdf.AddPage();
                    using (var g = XGraphics.FromPdfPage(page))
                    using (var image = XImage.FromFile(Print(text + ".png", RotateFlipType.RotateNoneFlipNone, text)))
                        g.DrawImage(image, 0, 0, page.Width.Point, page.Height.Point * 2 / 3);
                }
                pdf.Save(Path.Combine(input, "scan.pdf"));
            }
            // A batch is created under Node.Master, added to it, and given its children before the
            // flow uses it as output.
            var batch = Folder.Create(Node.Master, ItemType.Batch).Node;
            Node.Master.Add(batch);
            batch.CreateChildren();
            var flow = new ScanFlow("Scanning", Guid.NewGuid());
            ((InputFileSettings)flow.AddPlugin("InputFile")).Filepath = new IPSxCore.Expression.StringExpression("\"" + input + "\"");
            // Begin must succeed before Prepare. The loop stops after 20 passes, so a flow that
            // keeps scanning ends the test instead of hanging it.
            Assert.True(flow.Begin(batch));
            flow.Prepare(null, batch, batch, false, false, ScanOperation.Append);
            var passes = 0;
            do flow.RunOnce(); while (flow.IsScanning && ++passes < 20);
            flow.End();

            // Descendants are taken in tree order, so the first image must carry "First page" and
            // the second "Second page".
            var images = batch.Descendants().Select(n => n.Item).OfType<IPSxCore.Image>().ToList();
            Assert.Equal(new[] { "First page", "Second page" }, images.Select(i => Text(i.PathOnDisk)));
        }

        [Fact]
        public void AutoRotateTurnsAnUpsideDownPageUpright()
        {
            // The upright print is the reference. The rotated copy becomes the stream's engine
            // image, which the operation reads and replaces.
            var upright = new CImage(Idrs.Instance, Print("up.png", RotateFlipType.RotateNoneFlipNone, "The quick brown fox", "jumps over the lazy dog"));
            var context = new IPluginContext(null) { Stream = new StreamContext(new GlobalContext()) };
            context.Stream.IdrsImage = new CImage(Idrs.Instance, Print("down.png", RotateFlipType.Rotate180FlipNone, "The quick brown fox", "jumps over the lazy dog"));
            new AutoRotateFactory().CreateInstance(null).Run(context);
            // The pixel buffers are compared byte for byte, so the turned page must match the
            // upright print exactly.
            Assert.Equal(upright.ImagePixels.PixelsBuffer, context.Stream.IdrsImage.ImagePixels.PixelsBuffer);
        }

        // IPSxConsole -exec <config> <plugin>: the output's default settings (image and text) on the files.
        string Exec(string plugin, string output, params string[] files)
        {
            // The config name includes the file count, so one-file and two-file runs of the same
            // plugin do not overwrite each other's config.
            var config = Path.Combine(dir, plugin + files.Length + ".xml");
            // The empty Settings element leaves the output plugin on its defaults. threads="1"
            // runs the files on one thread.
            File.WriteAllText(config, $"<Config threads=\"1\"><Settings /><Output>{output}</Output>" +
                string.Concat(files.Select(f => $"<File>{f}</File>")) + "</Config>");
            Assert.True(PluginManager.GetFactory(plugin).GetInstance().Execute(config));
            return output;
        }

        [Fact]
        public void XpsOutputOpensAsOneAndTwoPages()
        {
            var page = Print("x.png", RotateFlipType.RotateNoneFlipNone, "Page");
            // The same image is used once and then twice, written to 1.xps and 2.xps. Each run
            // must hold as many fixed-page parts as input files.
            foreach (var files in new[] { new[] { page }, new[] { page, page } })
                using (var xps = Package.Open(Exec("OutputXps", Path.Combine(dir, files.Length + ".xps"), files), FileMode.Open, FileAccess.Read))
                    Assert.Equal(files.Length, xps.GetParts().Count(p => p.ContentType == "application/vnd.ms-package.xps-fixedpage+xml"));
        }

        [Fact]
        public void SearchablePdfGivesItsTextBack()
        {
            var pdf = Exec("OutputPdf", Path.Combine(dir, "out.pdf"), Print("s.png", RotateFlipType.RotateNoneFlipNone, "Searchable words here"));
            // pdftotext must be on the PATH, and "-" sends its text to standard output.
            // Redirecting output requires UseShellExecute to be false. Trim removes the trailing
            // line break and page break.
            var start = new ProcessStartInfo("pdftotext", $"\"{pdf}\" -") { UseShellExecute = false, RedirectStandardOutput = true };
            using (var pdftotext = Process.Start(start))
                Assert.Equal("Searchable words here", pdftotext.StandardOutput.ReadToEnd().Trim());
        }
    }
}
