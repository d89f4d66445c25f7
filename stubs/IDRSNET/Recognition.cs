// Stand-in for the outside OCR/imaging SDK "IDRSNET": recognition contexts and parameters, page
// recognition and barcodes. Text is recognised by Debian's tesseract (Tesseract.cs); barcodes on
// the page are read with ZXing.Net.
using System;
using System.Collections.Generic;
using System.Linq;
using ZXing;
using ZXing.Common;

namespace IDRSNET
{
    /// <summary>Languages, text type and character set for text recognition.</summary>
    public class COcrContext : IDisposable
    {
        public COcrContext() : this(Language.Unknown) { }

        public COcrContext(Language language)
        {
            if (language != Language.Unknown) Languages.Add(language);
        }

        public COcrContext(Language[] languages)
        {
            Languages.AddRange(languages);
        }

        public CIDRSObjArray<Language> Languages { get; } = new CIDRSObjArray<Language>();
        public TextType TextType { get; set; } = TextType.TextType_Normal;
        public string CharacterSet { get; set; }
        public Workdepth Workdepth { get; set; } = Workdepth.WorkDepth_Normal;
        public void Dispose() { }
    }

    public abstract class COcrParams
    {
        public abstract RecognitionType Type { get; }
    }

    public class COcrPageParams : COcrParams
    {
        public COcrPageParams() : this(new COcrContext()) { }
        public COcrPageParams(COcrContext context) { Context = context; }
        public override RecognitionType Type { get { return RecognitionType.Page; } }
        public COcrContext Context { get; set; }
    }

    public class COcrZonalSetting
    {
        public COcrZonalSetting() { }
        public COcrZonalSetting(CIDRSRect zone, COcrContext context) { Zone = zone; Context = context; }
        public CIDRSRect Zone { get; set; }
        public COcrContext Context { get; set; }
    }

    public class COcrZonalParams : COcrParams
    {
        public override RecognitionType Type { get { return RecognitionType.Zonal; } }
        public List<COcrZonalSetting> ZonalSettings { get; } = new List<COcrZonalSetting>();
    }

    /// <summary>Base of the text readers.</summary>
    public class CTextRecognition : CIDRSObject
    {
        public CTextRecognition() { }
        public CTextRecognition(CIDRS idrs) : base(idrs) { }

        public COcrParams OcrParams { get; set; } = new COcrPageParams();
    }

    /// <summary>
    /// Analyses a page: its text (the whole page, or the zones of zonal parameters, in the
    /// languages of their contexts) is read by tesseract into text zones of one section; the
    /// barcodes of the page image are read with ZXing.Net into PageContent.Metadata.Barcodes.
    /// </summary>
    public class CPageRecognition : CTextRecognition
    {
        public CPageRecognition() { }
        public CPageRecognition(CIDRS idrs) : base(idrs) { }

        public void RecognizePage(CPage page)
        {
            page.PageContent.Clear();
            var image = page.SourceImage ?? page.WorkImage;
            if (image == null || image.IsEmpty) return;
            page.PageContent.Metadata.Barcodes.AddRange(CBarcode.Read(image, null));
            var section = new CPageSection();
            var zonal = OcrParams as COcrZonalParams;
            if (zonal != null)
                foreach (var setting in zonal.ZonalSettings)
                    Tesseract.Read(page.WorkImage, setting.Zone, setting.Context, section);
            else
                Tesseract.Read(page.WorkImage, null, (OcrParams as COcrPageParams)?.Context, section);
            page.PageContent.Sections.Add(section);
        }
    }

    /// <summary>A barcode found on a page.</summary>
    public class CBarcode : IDisposable
    {
        public BarcodeType BarcodeType { get; set; }
        public string Value { get; set; }
        public uint Confidence { get; set; }
        /// <summary>Angle in degrees (0, 90, 180, 270) the barcode is turned by.</summary>
        public uint Orientation { get; set; }
        public CIDRSRect BoundingBox { get; set; } = new CIDRSRect();

        public void Dispose() { }

        private static readonly Dictionary<BarcodeFormat, BarcodeType> Types = new Dictionary<BarcodeFormat, BarcodeType>
        {
            { BarcodeFormat.EAN_8, BarcodeType.BARCODE_TYPE_EAN_8 },
            { BarcodeFormat.EAN_13, BarcodeType.BARCODE_TYPE_EAN_13 },
            { BarcodeFormat.MSI, BarcodeType.BARCODE_TYPE_MSI_PLESSEY },
            { BarcodeFormat.PLESSEY, BarcodeType.BARCODE_TYPE_MSI_PLESSEY_PH },
            { BarcodeFormat.UPC_A, BarcodeType.BARCODE_TYPE_UPCA },
            { BarcodeFormat.UPC_E, BarcodeType.BARCODE_TYPE_UPCE },
            { BarcodeFormat.CODABAR, BarcodeType.BARCODE_TYPE_CODABAR },
            { BarcodeFormat.ITF, BarcodeType.BARCODE_TYPE_2OF5 },
            { BarcodeFormat.CODE_39, BarcodeType.BARCODE_TYPE_CODE39 },
            { BarcodeFormat.CODE_93, BarcodeType.BARCODE_TYPE_CODE93 },
            { BarcodeFormat.CODE_128, BarcodeType.BARCODE_TYPE_CODE128 },
            { BarcodeFormat.QR_CODE, BarcodeType.BARCODE_TYPE_QR_CODE },
            { BarcodeFormat.DATA_MATRIX, BarcodeType.BARCODE_TYPE_DATAMATRIX },
        };

        /// <summary>Reads the barcodes of an image; context (may be null) limits types and lengths.</summary>
        internal static List<CBarcode> Read(CImage image, CBarcodeContext context)
        {
            int w = (int)image.Width, h = (int)image.Height;
            var rgb = new byte[3 * w * h];
            for (int y = 0; y < h; y++)
                for (int x = 0; x < w; x++)
                {
                    byte r, g, b;
                    image.GetRgb(x, y, out r, out g, out b);
                    var i = 3 * (y * w + x);
                    rgb[i] = r; rgb[i + 1] = g; rgb[i + 2] = b;
                }
            var formats = Types.Keys.ToList();
            if (context != null && context.Types.Count > 0)
                formats = Types.Where(t => context.Types.Any(c => (c & t.Value) != 0)).Select(t => t.Key).ToList();
            if (context != null && context.Types.Any(c => (c & BarcodeType.BARCODE_TYPE_CODE39_EXT) != 0))
                formats.Add(BarcodeFormat.CODE_39);
            var reader = new BarcodeReaderGeneric
            {
                AutoRotate = true,
                Options = new DecodingOptions { TryHarder = true, PossibleFormats = formats, UseCode39ExtendedMode = true },
            };
            var results = reader.DecodeMultiple(new RGBLuminanceSource(rgb, w, h, RGBLuminanceSource.BitmapFormat.RGB24));
            var found = new List<CBarcode>();
            if (results == null) return found;
            foreach (var result in results)
            {
                var text = result.Text ?? string.Empty;
                if (context != null && context.MinimumSymbolsLength > 0 && text.Length < context.MinimumSymbolsLength) continue;
                if (context != null && context.MaximumSymbolsLength > 0 && text.Length > context.MaximumSymbolsLength) continue;
                var points = result.ResultPoints ?? new ResultPoint[0];
                var box = points.Length == 0 ? new CIDRSRect() : new CIDRSRect(
                    (int)points.Min(p => p.Y), (int)points.Min(p => p.X), (int)Math.Ceiling(points.Max(p => p.Y)), (int)Math.Ceiling(points.Max(p => p.X)));
                // A 1D code is found on one row: its box spans the rows that show the same bars.
                int row = box.Top;
                Func<int, int, bool> dark = (x, y) => rgb[3 * (y * w + x)] + rgb[3 * (y * w + x) + 1] + rgb[3 * (y * w + x) + 2] < 384;
                Func<int, bool> sameBars = y => y >= 0 && y < h && Enumerable.Range(box.Left, box.Right - box.Left).Count(x => dark(x, y) == dark(x, row)) * 10 >= (box.Right - box.Left) * 9;
                if (points.Length > 0 && box.Top == box.Bottom && box.Right > box.Left)
                {
                    while (sameBars(box.Bottom + 1)) box.Bottom++;
                    while (sameBars(box.Top - 1)) box.Top--;
                }
                object orientation = null;
                result.ResultMetadata?.TryGetValue(ResultMetadataType.ORIENTATION, out orientation);
                BarcodeType type;
                Types.TryGetValue(result.BarcodeFormat, out type);
                found.Add(new CBarcode
                {
                    BarcodeType = type,
                    Value = text,
                    Confidence = 100,
                    Orientation = orientation == null ? 0u : (uint)((Convert.ToInt32(orientation) % 360 + 360) % 360),
                    BoundingBox = box,
                });
            }
            return found;
        }
    }

    /// <summary>Barcode types and size/length limits for barcode reading.</summary>
    public class CBarcodeContext : IDisposable
    {
        public CBarcodeContext() { }
        public CBarcodeContext(BarcodeType type) { Types.Add(type); }
        public CBarcodeContext(CIDRSObjArray<BarcodeType> types) { Types.AddRange(types); }

        public List<BarcodeType> Types { get; } = new List<BarcodeType>();
        public uint MinimumPixelsHeight { get; set; }
        public uint MaximumPixelsHeight { get; set; }
        public uint MinimumSymbolsLength { get; set; }
        public uint MaximumSymbolsLength { get; set; }
        public void Dispose() { }
    }
}
