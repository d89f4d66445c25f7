using System;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization;
using PdfSharp.Drawing;
using PdfSharp.Pdf;
using Xunit;

namespace Programs.Tests
{
    public class PdfPrintTests : IDisposable
    {
        private readonly string _dir = Path.Combine(Path.GetTempPath(), "PdfPrintTests-" + Guid.NewGuid().ToString("N"));

        public PdfPrintTests() => Directory.CreateDirectory(_dir);

        public void Dispose() => Directory.Delete(_dir, true);

        // /c:print writes each page through Process (load page i, save it as JPEG); the imaging
        // stand-in renders each page (here blank) at its size at 200 dpi. Process is called
        // directly: the converter's constructor reads the WPF-bound settings Mono cannot load.
        [Fact]
        public void PrintWritesEachPageAsAnImageOfItsSize()
        {
            var pdf = Path.Combine(_dir, "in.pdf");
            using (var doc = new PdfDocument())
            {
                var letter = doc.AddPage();
                letter.Width = XUnit.FromPoint(612);
                letter.Height = XUnit.FromPoint(792);
                var strip = doc.AddPage();
                strip.Width = XUnit.FromPoint(216);
                strip.Height = XUnit.FromPoint(72);
                doc.Save(pdf);
            }
            var type = Assembly.Load("IPS12PdfConverter").GetType("Pdf.PDFConverter");
            var process = type.GetMethod("Process", BindingFlags.NonPublic | BindingFlags.Instance);
            var converter = FormatterServices.GetUninitializedObject(type);

            var sizes = new Size[2];
            for (var page = 0; page < 2; page++)
            {
                var jpeg = Path.Combine(_dir, page + ".jpg");
                Assert.True((bool)process.Invoke(converter, new object[] { pdf, "", page, jpeg, 200, 80, 0 }));
                using (var image = new Bitmap(jpeg))
                    sizes[page] = image.Size;
            }

            Assert.Equal(new[] { new Size(1700, 2200), new Size(600, 200) }, sizes);
        }
    }
}
