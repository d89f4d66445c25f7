// Stand-in for the outside OCR/imaging SDK "IDRSNET": the RTF and DOCX writers behind
// CDocumentOutput. Each page image is placed, at its size, on a page of its own.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using A = DocumentFormat.OpenXml.Drawing;
using DW = DocumentFormat.OpenXml.Drawing.Wordprocessing;
using PIC = DocumentFormat.OpenXml.Drawing.Pictures;
using W = DocumentFormat.OpenXml.Wordprocessing;

namespace IDRSNET
{
    /// <summary>
    /// Turns scanned page images into an RTF or DOCX file, and both writers load each page through
    /// Load and turn it into PNG bytes through Png. A page's size is its pixel count divided by its
    /// resolution, with 200 used when the image reports none; for example, 1700 pixels at 200 give
    /// 12240 twips in RTF. The DOCX section takes its page size from the first image only. Both
    /// writers throw CIDRSException when the sequence has no page.
    /// </summary>
    internal static class WordOutput
    {
        private static byte[] Png(CImage image)
        {
            using (var stream = new MemoryStream())
            using (var bitmap = DrawingFile.ToBitmap(image))
            {
                bitmap.Save(stream, System.Drawing.Imaging.ImageFormat.Png);
                return stream.ToArray();
            }
        }

        private static CImage Load(CDocumentOutputPage page)
        {
            var image = new CImage();
            image.Load(page.ImagePath);
            return image;
        }

        internal static void WriteRtf(string path, IEnumerable<CDocumentOutputPage> pages)
        {
            var rtf = new StringBuilder(@"{\rtf1\ansi\deff0{\fonttbl{\f0 Arial;}}\margl0\margr0\margt0\margb0");
            var first = true;
            foreach (var page in pages)
            {
                var image = Load(page);
                var resolution = image.Resolution > 0 ? image.Resolution : 200;
                long twipsW = image.Width * 1440L / resolution, twipsH = image.Height * 1440L / resolution;
                if (!first) rtf.Append(@"\page");
                first = false;
                rtf.AppendFormat(@"{{\pict\pngblip\picw{0}\pich{1}\picwgoal{2}\pichgoal{3} ", image.Width, image.Height, twipsW, twipsH);
                var png = Png(image);
                for (int i = 0; i < png.Length; i++)
                {
                    if (i % 64 == 0) rtf.Append("\r\n");
                    rtf.Append(png[i].ToString("x2"));
                }
                rtf.Append(@"}\par");
            }
            if (first) throw new CIDRSException(0x301, "No page to write to " + path);
            rtf.Append("}");
            File.WriteAllText(path, rtf.ToString(), Encoding.ASCII);
        }

        internal static void WriteDocx(string path, IEnumerable<CDocumentOutputPage> pages)
        {
            using (var document = WordprocessingDocument.Create(path, WordprocessingDocumentType.Document))
            {
                var main = document.AddMainDocumentPart();
                var body = new W.Body();
                main.Document = new W.Document(body);
                uint index = 0;
                long pageW = 0, pageH = 0;
                foreach (var page in pages)
                {
                    var image = Load(page);
                    var resolution = image.Resolution > 0 ? image.Resolution : 200;
                    long cx = image.Width * 914400L / resolution, cy = image.Height * 914400L / resolution;
                    if (index == 0) { pageW = image.Width * 1440L / resolution; pageH = image.Height * 1440L / resolution; }
                    var part = main.AddImagePart(ImagePartType.Png);
                    using (var data = new MemoryStream(Png(image))) part.FeedData(data);
                    index++;
                    var run = new W.Run(Picture(main.GetIdOfPart(part), index, cx, cy));
                    if (index > 1) body.AppendChild(new W.Paragraph(new W.Run(new W.Break { Type = W.BreakValues.Page })));
                    body.AppendChild(new W.Paragraph(run));
                }
                if (index == 0) throw new CIDRSException(0x301, "No page to write to " + path);
                body.AppendChild(new W.SectionProperties(
                    new W.PageSize { Width = (UInt32Value)(uint)pageW, Height = (UInt32Value)(uint)pageH },
                    new W.PageMargin { Top = 0, Bottom = 0, Left = 0, Right = 0, Header = 0, Footer = 0, Gutter = 0 }));
                main.Document.Save();
            }
        }

        private static W.Drawing Picture(string relationshipId, uint id, long cx, long cy)
        {
            return new W.Drawing(
                new DW.Inline(
                    new DW.Extent { Cx = cx, Cy = cy },
                    new DW.DocProperties { Id = id, Name = "Page " + id },
                    new A.Graphic(new A.GraphicData(
                        new PIC.Picture(
                            new PIC.NonVisualPictureProperties(
                                new PIC.NonVisualDrawingProperties { Id = id, Name = "page" + id + ".png" },
                                new PIC.NonVisualPictureDrawingProperties()),
                            new PIC.BlipFill(new A.Blip { Embed = relationshipId }, new A.Stretch(new A.FillRectangle())),
                            new PIC.ShapeProperties(
                                new A.Transform2D(new A.Offset { X = 0, Y = 0 }, new A.Extents { Cx = cx, Cy = cy }),
                                new A.PresetGeometry(new A.AdjustValueList()) { Preset = A.ShapeTypeValues.Rectangle })))
                    { Uri = "http://schemas.openxmlformats.org/drawingml/2006/picture" }))
                { DistanceFromTop = 0, DistanceFromBottom = 0, DistanceFromLeft = 0, DistanceFromRight = 0 });
        }
    }
}
