// Stand-in for the outside OCR/imaging SDK "IDRSNET": the PDF writer behind CDocumentOutput,
// on PDFsharp. Each page image becomes one PDF page of the image's size at its resolution.
using System;
using System.Collections.Generic;
using System.IO;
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
                }
                if (document.PageCount == 0)
                    throw new CIDRSException(0x301, "No page to write to " + path);
                document.Save(path);
            }
        }
    }
}
