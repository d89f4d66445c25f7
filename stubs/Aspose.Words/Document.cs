// Stand-in for the outside word-processing library "Aspose.Words": loading two documents and
// appending one to the other, the new one starting on a new page. DOCX goes through
// DocumentFormat.OpenXml (body content, with its images); RTF is joined as RTF text; the binary
// DOC format has no reader here and is refused. The licence call is kept and changes nothing.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using W = DocumentFormat.OpenXml.Wordprocessing;

namespace Aspose.Words
{
    public class License
    {
        /// <summary>Nothing to license here: the call is accepted and has no effect.</summary>
        public void SetLicense(string licenseName) { }
    }

    public enum LoadFormat { Auto = 0, Doc = 1, Docx = 2, Rtf = 3 }

    public enum SaveFormat { Doc = 1, Docx = 2, Rtf = 3 }

    public enum ImportFormatMode { UseDestinationStyles = 0, KeepSourceFormatting = 1 }

    public enum SectionStart { Continuous = 0, NewColumn = 1, NewPage = 2, EvenPage = 3, OddPage = 4 }

    public class LoadOptions
    {
        public LoadFormat LoadFormat { get; set; }
    }

    public class PageSetup
    {
        public SectionStart SectionStart { get; set; } = SectionStart.NewPage;
    }

    public class Section
    {
        public PageSetup PageSetup { get; } = new PageSetup();
    }

    public class Document
    {
        private readonly LoadFormat format;
        private byte[] content;
        private readonly List<Document> appended = new List<Document>();

        public Document(string path, LoadOptions options)
        {
            format = options?.LoadFormat ?? LoadFormat.Auto;
            // Auto is settled by the extension alone, .rtf or else DOCX, whereas Aspose.Words
            // detects the format from the file's content.
            if (format == LoadFormat.Auto)
                format = Path.GetExtension(path).Equals(".rtf", StringComparison.OrdinalIgnoreCase) ? LoadFormat.Rtf : LoadFormat.Docx;
            if (format == LoadFormat.Doc)
                throw new NotSupportedException("The binary Word format (.doc) cannot be read here: " + path);
            content = File.ReadAllBytes(path);
        }

        public Section FirstSection { get; } = new Section();

        /// <summary>
        /// mode is ignored and source is kept by reference, so changes to its page setup made
        /// before Save still count; Aspose.Words imports the content at this call and uses mode to
        /// decide how source styles are treated.
        /// </summary>
        public void AppendDocument(Document source, ImportFormatMode mode)
        {
            if (source.format != format)
                throw new NotSupportedException("Documents of different formats cannot be joined here");
            appended.Add(source);
        }

        public void Save(string path, SaveFormat saveFormat)
        {
            // There is no conversion: the save format must match the loaded one, unlike
            // Aspose.Words, which converts between formats.
            if ((int)saveFormat != (int)format)
                throw new NotSupportedException("Saving " + format + " as " + saveFormat + " is not possible here");
            File.WriteAllBytes(path, format == LoadFormat.Rtf ? JoinRtf() : JoinDocx());
        }

        private byte[] JoinRtf()
        {
            var text = Latin1(content).TrimEnd();
            foreach (var source in appended)
            {
                var body = Latin1(source.content).Trim();
                // The source group without its outer braces and \rtf1 header word, kept in a group.
                if (body.StartsWith("{")) body = body.Substring(1);
                if (body.EndsWith("}")) body = body.Substring(0, body.Length - 1);
                if (body.StartsWith("\\rtf1")) body = body.Substring(5);
                var breakWord = source.FirstSection.PageSetup.SectionStart == SectionStart.NewPage ? "\\sect\\sbkpage " : "\\sect\\sbknone ";
                text = text.Substring(0, text.LastIndexOf('}')) + breakWord + "{" + body + "}}";
            }
            return System.Text.Encoding.GetEncoding(28591).GetBytes(text);
        }

        private static string Latin1(byte[] bytes)
        {
            return System.Text.Encoding.GetEncoding(28591).GetString(bytes);
        }

        private byte[] JoinDocx()
        {
            using (var stream = new MemoryStream())
            {
                stream.Write(content, 0, content.Length);
                using (var target = WordprocessingDocument.Open(stream, true))
                {
                    var targetMain = target.MainDocumentPart;
                    var body = targetMain.Document.Body;
                    var lastSection = body.Elements<W.SectionProperties>().LastOrDefault();
                    foreach (var source in appended)
                        using (var sourceStream = new MemoryStream(source.content))
                        using (var sourceDoc = WordprocessingDocument.Open(sourceStream, false))
                        {
                            var sourceMain = sourceDoc.MainDocumentPart;
                            // A paragraph holding a page break starts the appended content on a new page.
                            if (source.FirstSection.PageSetup.SectionStart == SectionStart.NewPage)
                                Insert(body, lastSection, new W.Paragraph(new W.Run(new W.Break { Type = W.BreakValues.Page })));
                            // Only body content and its images come across; source styles,
                            // headers, footers and section settings stay behind, which
                            // Aspose.Words carries over.
                            foreach (var element in sourceMain.Document.Body.Elements().Where(e => !(e is W.SectionProperties)))
                            {
                                var copy = element.CloneNode(true);
                                // Pictures: copy the image part and point the copy at it.
                                foreach (var blip in copy.Descendants<DocumentFormat.OpenXml.Drawing.Blip>())
                                {
                                    var id = blip.Embed?.Value;
                                    if (id == null) continue;
                                    var image = sourceMain.GetPartById(id) as ImagePart;
                                    if (image == null) continue;
                                    var newImage = targetMain.AddImagePart(image.ContentType);
                                    using (var data = image.GetStream()) newImage.FeedData(data);
                                    blip.Embed = targetMain.GetIdOfPart(newImage);
                                }
                                Insert(body, lastSection, copy);
                            }
                        }
                    targetMain.Document.Save();
                }
                return stream.ToArray();
            }
        }

        private static void Insert(W.Body body, W.SectionProperties lastSection, OpenXmlElement element)
        {
            if (lastSection != null) body.InsertBefore(element, lastSection);
            else body.AppendChild(element);
        }
    }
}
