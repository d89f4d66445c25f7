// Stand-in for the outside PDF library "Aspose.Pdf": joining two PDF documents
// (Facades.PdfFileEditor.Concatenate) through PDFsharp. The licence call is kept and changes
// nothing.
using System;
using System.IO;
using PdfSharp.Pdf;
using PdfSharp.Pdf.IO;

namespace Aspose.Pdf
{
    public class License
    {
        /// <summary>Nothing to license here: the call is accepted and has no effect.</summary>
        public void SetLicense(string licenseName) { }
    }
}

namespace Aspose.Pdf.Facades
{
    public class PdfFileEditor
    {
        /// <summary>
        /// Writes the pages of first, then those of second, to output. False when either input
        /// cannot be read as a PDF.
        /// </summary>
        public bool Concatenate(Stream first, Stream second, Stream output)
        {
            try
            {
                using (var result = new PdfDocument())
                {
                    foreach (var input in new[] { first, second })
                        using (var source = PdfReader.Open(input, PdfDocumentOpenMode.Import))
                            foreach (var page in source.Pages)
                                result.AddPage(page);
                    var buffer = new MemoryStream();
                    result.Save(buffer, false);
                    output.Position = 0;
                    buffer.Position = 0;
                    buffer.CopyTo(output);
                    output.SetLength(output.Position);
                    output.Flush();
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
