// Stand-in for the outside OCR/imaging SDK "IDRSNET": the XPS writer behind CDocumentOutput, on
// System.IO.Packaging (WindowsBase). Each page image, as PNG, fills a fixed page of its size (at its
// resolution); the pages make one fixed document of the package's document sequence.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Packaging;
using System.Xml;

namespace IDRSNET
{
    /// <summary>
    /// Builds an XPS package in three layers. Each page gets a PNG part and a fixed-page part whose
    /// one Path is filled by an ImageBrush of that PNG. A fixed document then lists every page with
    /// its size, and a document sequence, linked from the package root, points to that document.
    /// Sizes are in 1/96-inch units taken from pixels and resolution (200 when none), so 1700
    /// pixels at 200 give 816. An empty sequence throws CIDRSException before any document part is
    /// made.
    /// </summary>
    internal static class XpsOutput
    {
        private const string Xps = "http://schemas.microsoft.com/xps/2005/06";

        internal static void Write(string path, IEnumerable<CDocumentOutputPage> pages)
        {
            using (var package = Package.Open(path, FileMode.Create))
            {
                var sizes = new List<KeyValuePair<Uri, string[]>>();
                foreach (var page in pages)
                {
                    var image = new CImage();
                    image.Load(page.ImagePath);
                    var resolution = image.Resolution > 0 ? image.Resolution : 200;
                    var size = new[] { (image.Width * 96.0 / resolution).ToString(CultureInfo.InvariantCulture), (image.Height * 96.0 / resolution).ToString(CultureInfo.InvariantCulture) };
                    var number = sizes.Count + 1;
                    var png = package.CreatePart(new Uri("/Documents/1/Resources/Images/" + number + ".png", UriKind.Relative), "image/png");
                    using (var stream = png.GetStream())
                    using (var bitmap = DrawingFile.ToBitmap(image))
                        bitmap.Save(stream, System.Drawing.Imaging.ImageFormat.Png);
                    var fixedPage = package.CreatePart(new Uri("/Documents/1/Pages/" + number + ".fpage", UriKind.Relative), "application/vnd.ms-package.xps-fixedpage+xml");
                    fixedPage.CreateRelationship(png.Uri, TargetMode.Internal, Xps + "/required-resource");
                    Write(fixedPage, "FixedPage", xml =>
                    {
                        xml.WriteAttributeString("Width", size[0]);
                        xml.WriteAttributeString("Height", size[1]);
                        xml.WriteAttributeString("xml", "lang", null, "und");
                        xml.WriteStartElement("Path", Xps);
                        xml.WriteAttributeString("Data", string.Format("M 0,0 L {0},0 {0},{1} 0,{1} Z", size[0], size[1]));
                        xml.WriteStartElement("Path.Fill", Xps);
                        xml.WriteStartElement("ImageBrush", Xps);
                        xml.WriteAttributeString("ImageSource", png.Uri.ToString());
                        xml.WriteAttributeString("Viewbox", "0,0," + size[0] + "," + size[1]);
                        xml.WriteAttributeString("ViewboxUnits", "Absolute");
                        xml.WriteAttributeString("Viewport", "0,0," + size[0] + "," + size[1]);
                        xml.WriteAttributeString("ViewportUnits", "Absolute");
                        xml.WriteEndElement();
                        xml.WriteEndElement();
                        xml.WriteEndElement();
                    });
                    sizes.Add(new KeyValuePair<Uri, string[]>(fixedPage.Uri, size));
                }
                if (sizes.Count == 0)
                    throw new CIDRSException(0x301, "No page to write to " + path);

                var document = package.CreatePart(new Uri("/Documents/1/FixedDocument.fdoc", UriKind.Relative), "application/vnd.ms-package.xps-fixeddocument+xml");
                Write(document, "FixedDocument", xml =>
                {
                    foreach (var page in sizes)
                    {
                        xml.WriteStartElement("PageContent", Xps);
                        xml.WriteAttributeString("Source", page.Key.ToString());
                        xml.WriteAttributeString("Width", page.Value[0]);
                        xml.WriteAttributeString("Height", page.Value[1]);
                        xml.WriteEndElement();
                    }
                });
                var sequence = package.CreatePart(new Uri("/FixedDocumentSequence.fdseq", UriKind.Relative), "application/vnd.ms-package.xps-fixeddocumentsequence+xml");
                Write(sequence, "FixedDocumentSequence", xml =>
                {
                    xml.WriteStartElement("DocumentReference", Xps);
                    xml.WriteAttributeString("Source", document.Uri.ToString());
                    xml.WriteEndElement();
                });
                package.CreateRelationship(sequence.Uri, TargetMode.Internal, Xps + "/fixedrepresentation");
            }
        }

        private static void Write(PackagePart part, string root, Action<XmlWriter> content)
        {
            using (var stream = part.GetStream())
            using (var xml = XmlWriter.Create(stream))
            {
                xml.WriteStartElement(root, Xps);
                content(xml);
                xml.WriteEndElement();
            }
        }
    }
}
