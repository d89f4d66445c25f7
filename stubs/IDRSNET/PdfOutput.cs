// Stand-in for the outside OCR/imaging SDK "IDRSNET": the PDF writer behind CDocumentOutput,
// on PDFsharp. Each page image becomes one PDF page of the image's size at its resolution; but for
// the image-only type, the words recognised on it (its layout file) lie over it as invisible text.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using PdfSharp.Drawing;
using PdfSharp.Pdf;

namespace IDRSNET
{
    internal static class PdfOutput
    {
        internal static void Write(string path, CPdfOutputParameters parameters, IEnumerable<CDocumentOutputPage> pages)
        {
            using (var document = new PdfDocument())
            {
                string value;
                if (parameters.Metadata.TryGetValue(eMetadataType.Title, out value) && value != null) document.Info.Title = value;
                if (parameters.Metadata.TryGetValue(eMetadataType.Author, out value) && value != null) document.Info.Author = value;
                if (parameters.Metadata.TryGetValue(eMetadataType.Subject, out value) && value != null) document.Info.Subject = value;
                if (parameters.Metadata.TryGetValue(eMetadataType.Keywords, out value) && value != null) document.Info.Keywords = value;
                if (parameters.Metadata.TryGetValue(eMetadataType.Creator, out value) && value != null) document.Info.Creator = value;

                var encryption = parameters.EncryptionParameters;
                if (encryption != null && encryption.Level != CEncryptionParameters.eEncryptionLevel.ePdfEncryptionLevelNone)
                {
                    if (!string.IsNullOrEmpty(encryption.DocumentOpenPassword))
                        document.SecuritySettings.UserPassword = encryption.DocumentOpenPassword;
                    if (!string.IsNullOrEmpty(encryption.PermissionsPassword))
                        document.SecuritySettings.OwnerPassword = encryption.PermissionsPassword;
                }

                foreach (var page in pages)
                {
                    var image = new CImage();
                    image.Load(page.ImagePath);
                    var resolution = image.Resolution > 0 ? image.Resolution : 200;
                    var pdfPage = document.AddPage();
                    pdfPage.Width = XUnit.FromPoint(image.Width * 72.0 / resolution);
                    pdfPage.Height = XUnit.FromPoint(image.Height * 72.0 / resolution);
                    using (var stream = new MemoryStream())
                    {
                        using (var bitmap = DrawingFile.ToBitmap(image))
                        {
                            if (image.ColorMode == ColorMode.Color_24)
                                bitmap.Save(stream, System.Drawing.Imaging.ImageFormat.Jpeg);
                            else
                                bitmap.Save(stream, System.Drawing.Imaging.ImageFormat.Png);
                        }
                        stream.Position = 0;
                        using (var graphics = XGraphics.FromPdfPage(pdfPage))
                        using (var ximage = XImage.FromStream(stream))
                            graphics.DrawImage(ximage, 0, 0, pdfPage.Width.Point, pdfPage.Height.Point);
                    }
                    if (parameters.PdfType != eIDRSPdfOutputType.Image && File.Exists(page.LayoutPath))
                        AddText(document, pdfPage, new CSerialization().LoadPage(page.LayoutPath), 72.0 / resolution);
                }
                if (document.PageCount == 0)
                    throw new CIDRSException(0x301, "No page to write to " + path);
                document.Save(path);
            }
        }

        /// <summary>
        /// Puts each word of the layout (pixels times scale in points) at its place on the page as
        /// invisible text (rendering mode 3) in Courier, stretched to the word's width.
        /// </summary>
        private static void AddText(PdfDocument document, PdfPage pdfPage, CPage layout, double scale)
        {
            var text = new StringBuilder("BT 3 Tr\n");
            var lines = layout.PageContent.Sections.SelectMany(s => s.Columns.SelectMany(c => c.Zones).Concat(s.Zones)).OfType<CPageZoneText>()
                .SelectMany(z => z.ParagraphsGroups).SelectMany(g => g.Paragraphs).SelectMany(p => p.TextLines);
            foreach (var line in lines)
                foreach (var word in line.Words.Where(w => w.TextElements.Count > 0))
                {
                    // The words of a line share its height and bottom, so that readers keep them on one line.
                    var value = string.Concat(word.TextElements.Select(e => e.TextValue));
                    var boxes = word.TextElements.Select(e => e.BoundingPolygon.BoundingBox).ToList();
                    var box = line.BoundingPolygon.Points.Count > 0 ? line.BoundingPolygon.BoundingBox : boxes[0];
                    double left = boxes.Min(b => b.Left) * scale, width = boxes.Max(b => b.Right) * scale - left;
                    double size = Math.Max(1, box.Height * scale);
                    var escaped = value.Replace("\\", "\\\\").Replace("(", "\\(").Replace(")", "\\)");
                    // Each Courier letter is 0.6 of its size wide: the word is stretched to its width.
                    text.AppendFormat(CultureInfo.InvariantCulture, "/FOcr {0:0.##} Tf {1:0.##} Tz 1 0 0 1 {2:0.##} {3:0.##} Tm ({4}) Tj\n",
                        size, 100 * width / (size * 0.6 * value.Length), left, pdfPage.Height.Point - box.Bottom * scale, escaped);
                }
            var font = new PdfDictionary(document);
            font.Elements.SetName("/Type", "/Font");
            font.Elements.SetName("/Subtype", "/Type1");
            font.Elements.SetName("/BaseFont", "/Courier");
            font.Elements.SetName("/Encoding", "/WinAnsiEncoding");
            document.Internals.AddObject(font);
            var fonts = pdfPage.Resources.Elements.GetDictionary("/Font");
            if (fonts == null)
                pdfPage.Resources.Elements["/Font"] = fonts = new PdfDictionary(document);
            fonts.Elements.SetReference("/FOcr", font);
            pdfPage.Contents.PrependContent().CreateStream(Encoding.GetEncoding(1252).GetBytes(text.Append("ET\n").ToString()));
        }
    }
}
