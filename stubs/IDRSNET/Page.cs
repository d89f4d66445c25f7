// Stand-in for the outside OCR/imaging SDK "IDRSNET": the page, its layout (sections, columns,
// zones, paragraphs, lines, words, characters, tables, barcodes) as plain data, and the page
// serialization and export.
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace IDRSNET
{
    /// <summary>A page: its source image, an optional black-and-white image and its content.</summary>
    public class CPage : CIDRSObject
    {
        private CImage sourceImage;

        public CPage() { }
        public CPage(CIDRS idrs) : base(idrs) { }

        public CPage(CImage image) : base(image?.Idrs)
        {
            sourceImage = image;
        }

        public CImage SourceImage { get { return sourceImage; } set { sourceImage = value; } }
        public CImage BlackAndWhiteImage { get; private set; }
        public CPageContent PageContent { get; set; } = new CPageContent();

        public uint Width { get { return sourceImage?.Width ?? storedWidth; } }
        public uint Height { get { return sourceImage?.Height ?? storedHeight; } }
        public uint Resolution { get { return sourceImage?.Resolution ?? storedResolution; } }
        public ColorMode SourceColorMode { get { return sourceImage?.ColorMode ?? ColorMode.BlackWhite_1; } }

        // Size of a page read back by CSerialization without its image.
        internal uint storedWidth, storedHeight, storedResolution;

        /// <summary>A black-and-white image is there when one was set or the source is 1 bpp.</summary>
        public bool IsBlackAndWhiteImageAvailable
        {
            get { return BlackAndWhiteImage != null || (sourceImage != null && sourceImage.ColorMode == ColorMode.BlackWhite_1); }
        }

        /// <summary>The image recognition works on: the black-and-white one when there is one.</summary>
        internal CImage WorkImage
        {
            get { return BlackAndWhiteImage ?? sourceImage; }
        }

        public void SetBlackAndWhiteImage(CImage image)
        {
            BlackAndWhiteImage = image?.Clone();
        }

        public void LoadSourceImage(string path, bool keepContent = false, uint pageIndex = 0)
        {
            var image = new CImage(Idrs);
            image.Load(path, pageIndex);
            sourceImage = image;
            BlackAndWhiteImage = null;
            if (!keepContent) PageContent = new CPageContent();
        }

        public void SaveSourceImage(string path, FileFormat format, CImageOptions options = null)
        {
            sourceImage.Save(path, format, options);
        }

        public override void Dispose()
        {
            BlackAndWhiteImage = null;
        }
    }

    /// <summary>What recognition found on a page.</summary>
    public class CPageContent
    {
        public List<CPageSection> Sections { get; set; } = new List<CPageSection>();
        public CPageMetadata Metadata { get; set; } = new CPageMetadata();

        public void Clear()
        {
            Sections.Clear();
            Metadata.Barcodes.Clear();
        }
    }

    public class CPageMetadata
    {
        public List<CBarcode> Barcodes { get; set; } = new List<CBarcode>();
    }

    public class CPageSection
    {
        public List<CPageColumn> Columns { get; set; } = new List<CPageColumn>();
        public List<CPageZone> Zones { get; set; } = new List<CPageZone>();
    }

    public class CPageColumn
    {
        public List<CPageZone> Zones { get; set; } = new List<CPageZone>();
    }

    /// <summary>
    /// The kind of a page zone. It compares equal with any enumeration value of the same number,
    /// so callers can test it against their own zone-type enumeration (Text = 0, Graphic = 1,
    /// Table = 2, BarCode = 3).
    /// </summary>
    public struct CPageZoneType : IEquatable<CPageZoneType>
    {
        public const int Text = 0, Graphic = 1, Table = 2, BarCode = 3;

        public CPageZoneType(int value) { Value = value; }

        public int Value { get; set; }

        public static implicit operator CPageZoneType(Enum value) { return new CPageZoneType(Convert.ToInt32(value)); }
        public static implicit operator CPageZoneType(int value) { return new CPageZoneType(value); }
        public static explicit operator int(CPageZoneType value) { return value.Value; }
        public static explicit operator byte(CPageZoneType value) { return (byte)value.Value; }
        public static bool operator ==(CPageZoneType a, CPageZoneType b) { return a.Value == b.Value; }
        public static bool operator !=(CPageZoneType a, CPageZoneType b) { return a.Value != b.Value; }
        public bool Equals(CPageZoneType other) { return Value == other.Value; }
        public override bool Equals(object obj) { return obj is CPageZoneType && Equals((CPageZoneType)obj); }
        public override int GetHashCode() { return Value; }
        public override string ToString() { return Value.ToString(); }
    }

    [XmlInclude(typeof(CPageZoneText)), XmlInclude(typeof(CPageZoneTable))]
    public class CPageZone : IDisposable
    {
        [XmlIgnore]
        public virtual CPageZoneType ZoneType { get { return new CPageZoneType(CPageZoneType.Graphic); } }
        public int ZoneOrder { get; set; }
        public CPolygon BoundingPolygon { get; set; } = new CPolygon();
        public virtual void Dispose() { }
    }

    public class CPageZoneText : CPageZone
    {
        [XmlIgnore]
        public override CPageZoneType ZoneType { get { return new CPageZoneType(CPageZoneType.Text); } }
        public List<CPageParagraphsGroup> ParagraphsGroups { get; set; } = new List<CPageParagraphsGroup>();
    }

    public class CPageZoneTable : CPageZone
    {
        [XmlIgnore]
        public override CPageZoneType ZoneType { get { return new CPageZoneType(CPageZoneType.Table); } }
        public List<CPageTableCell> Cells { get; set; } = new List<CPageTableCell>();
    }

    public class CPageTableCell
    {
        public int Row { get; set; }
        public int Column { get; set; }
        public CPolygon BoundingPolygon { get; set; } = new CPolygon();
        public List<CPageZone> Zones { get; set; } = new List<CPageZone>();
    }

    public class CPageParagraphsGroup
    {
        public List<CPageParagraph> Paragraphs { get; set; } = new List<CPageParagraph>();
    }

    public class CPageParagraph
    {
        public List<CPageTextLine> TextLines { get; set; } = new List<CPageTextLine>();
    }

    public class CPageTextLine
    {
        public CPolygon BoundingPolygon { get; set; } = new CPolygon();
        public List<CPageWord> Words { get; set; } = new List<CPageWord>();
    }

    public class CPageWord
    {
        public CPageStyle Style { get; set; }
        public List<CPageTextElement> TextElements { get; set; } = new List<CPageTextElement>();
    }

    public class CPageStyle
    {
        public List<int> PageStyleTabulations { get; set; } = new List<int>();
    }

    /// <summary>One recognized character (or ligature).</summary>
    public class CPageTextElement
    {
        public string TextValue { get; set; }
        public uint OcrConfidence { get; set; }
        public CPolygon BoundingPolygon { get; set; } = new CPolygon();
        public CPageTextStyle Style { get; set; }
    }

    public class CPageTextStyle
    {
        public bool Bold { get; set; }
        public bool Italic { get; set; }
        public bool Subscript { get; set; }
        public bool Superscript { get; set; }
        public bool Underlined { get; set; }
        public CIDRSColor BackgroundColor { get; set; } = new CIDRSColor(255, 255, 255);
        public CIDRSColor ForegroundColor { get; set; } = new CIDRSColor(0, 0, 0);
        public CPageFontStyle FontStyle { get; set; }
        public TextDirection TextDirection { get; set; }
    }

    public class CPageFontStyle
    {
        public CPageFont PageFont { get; set; } = new CPageFont();
        public uint FontSize { get; set; }
    }

    public class CPageFont
    {
        public string FontFamilyName { get; set; }
    }

    public class CIDRSColor
    {
        public CIDRSColor() { }
        public CIDRSColor(byte red, byte green, byte blue) { Red = red; Green = green; Blue = blue; }
        public byte Red { get; set; }
        public byte Green { get; set; }
        public byte Blue { get; set; }
    }

    /// <summary>Saves and loads a page's size and content as XML.</summary>
    public class CSerialization : CIDRSObject
    {
        [XmlRoot("IdrPage")]
        public class SerializedPage
        {
            public uint Width { get; set; }
            public uint Height { get; set; }
            public uint Resolution { get; set; }
            public CPageContent Content { get; set; }
        }

        private static readonly XmlSerializer Serializer = new XmlSerializer(typeof(SerializedPage));

        public CSerialization() { }

        public CSerialization(CIDRS idrs, SerializationFormat format) : base(idrs)
        {
            Format = format;
        }

        public SerializationFormat Format { get; }

        public void SavePage(CPage page, string path)
        {
            using (var stream = File.Create(path))
                Serializer.Serialize(stream, new SerializedPage { Width = page.Width, Height = page.Height, Resolution = page.Resolution, Content = page.PageContent });
        }

        public CPage LoadPage(string path)
        {
            SerializedPage data;
            using (var stream = File.OpenRead(path))
                data = (SerializedPage)Serializer.Deserialize(stream);
            var page = new CPage(Idrs) { PageContent = data.Content ?? new CPageContent() };
            page.storedWidth = data.Width;
            page.storedHeight = data.Height;
            page.storedResolution = data.Resolution;
            return page;
        }
    }

    /// <summary>Writes the recognized content of a page (text by line, barcodes) as XML.</summary>
    public class CExport : IDisposable
    {
        public CExport(ExportType type) { Type = type; }

        public ExportType Type { get; }

        public void Export(CPage page, string path)
        {
            var settings = new XmlWriterSettings { Indent = true };
            using (var xml = XmlWriter.Create(path, settings))
            {
                xml.WriteStartElement("page");
                xml.WriteAttributeString("width", page.Width.ToString());
                xml.WriteAttributeString("height", page.Height.ToString());
                xml.WriteAttributeString("resolution", page.Resolution.ToString());
                foreach (var section in page.PageContent.Sections)
                {
                    foreach (var column in section.Columns)
                        foreach (var zone in column.Zones) WriteZone(xml, zone);
                    foreach (var zone in section.Zones) WriteZone(xml, zone);
                }
                foreach (var barcode in page.PageContent.Metadata.Barcodes)
                {
                    xml.WriteStartElement("barcode");
                    xml.WriteAttributeString("type", barcode.BarcodeType.ToString());
                    WriteBox(xml, barcode.BoundingBox);
                    xml.WriteString(barcode.Value ?? string.Empty);
                    xml.WriteEndElement();
                }
                xml.WriteEndElement();
            }
        }

        private static void WriteBox(XmlWriter xml, CIDRSRect box)
        {
            xml.WriteAttributeString("l", box.Left.ToString());
            xml.WriteAttributeString("t", box.Top.ToString());
            xml.WriteAttributeString("r", box.Right.ToString());
            xml.WriteAttributeString("b", box.Bottom.ToString());
        }

        private static void WriteZone(XmlWriter xml, CPageZone zone)
        {
            xml.WriteStartElement("zone");
            xml.WriteAttributeString("type", zone.ZoneType.ToString());
            WriteBox(xml, zone.BoundingPolygon.BoundingBox);
            var text = zone as CPageZoneText;
            if (text != null)
                foreach (var group in text.ParagraphsGroups)
                    foreach (var paragraph in group.Paragraphs)
                        foreach (var line in paragraph.TextLines)
                        {
                            xml.WriteStartElement("line");
                            foreach (var word in line.Words)
                            {
                                xml.WriteStartElement("word");
                                foreach (var element in word.TextElements) xml.WriteString(element.TextValue ?? string.Empty);
                                xml.WriteEndElement();
                            }
                            xml.WriteEndElement();
                        }
            xml.WriteEndElement();
        }

        public void Dispose() { }
    }
}
