using System;

namespace IdrsZone
{
    /// <summary>
    /// The kinds of zones the application handles. The first four match the OCR engine's zone
    /// kinds by number; Anywhere is a flag added to a kind to also match whole-page zones.
    /// </summary>
    [Flags]
    public enum ZoneType
    {
        Text = 0,
        Graphic = 1,
        Table = 2,
        BarCode = 3,
        CheckMark = 4,
        CheckMarkGroup = 5,
        AnchorText = 6,
        AnchorShape = 7,
        Anywhere = 0x100,
    }

    /// <summary>The text kinds a zone can be read as, beyond the engine's own text types.</summary>
    public enum TextTypeEx
    {
        Normal,
        HandPrint,
        HandPrintBox,
        DotMatrix,
        Cmc7,
        E13B,
        OCRA1Numeric,
        OCRA1Alphanum,
        OCRA1Eurobank,
        OCRB1Numeric,
        OCRB1Alphanum,
        OCRB1Eurobank,
    }

    /// <summary>Where a formatting mark stands in recognized text.</summary>
    public enum eFormatType
    {
        WordStart,
        WordEnd,
        LineStart,
        LineEnd,
    }
}

namespace IdrsPatch
{
    /// <summary>Patch code types; the values index the tables of IdrsPatch.Extension.</summary>
    public enum Patch
    {
        Type_None = 0,
        Type_1 = 1,
        Type_2 = 2,
        Type_3 = 3,
        Type_4 = 4,
        Type_5 = 5,
        Type_6 = 6,
        Type_T = 7,
        Type_Auto = 8,
    }
}

namespace IPSxCore
{
    /// <summary>How ZoneCollection.CreateFrom treats the zones already defined.</summary>
    [Flags]
    public enum ZoneCreationFlags
    {
        None = 0,
        DeleteDefined = 1,
        Replace = 2,
        Merge = 4,
    }

    /// <summary>The state of a zone's value; 0 is the default (no name shown).</summary>
    public enum ZoneStatus
    {
        None = 0,
        Recognized,
        Corrected,
        Verified,
        Error,
    }

    /// <summary>Image decoding options: the low two bits are the rotation.</summary>
    [Flags]
    public enum DecodeFlags
    {
        Rotation0 = 0,
        Rotation90 = 1,
        Rotation180 = 2,
        Rotation270 = 3,
        HeaderOnly = 4,
        CropInPercent = 8,
    }

    /// <summary>How recognized text is copied out of a zone.</summary>
    [Flags]
    public enum Flag
    {
        None = 0,
        /// <summary>Keep one line per text line instead of joining them with spaces.</summary>
        KeepLines = 1,
        /// <summary>Leave out the characters below the confidence threshold.</summary>
        SkipRejected = 2,
    }

    /// <summary>Standard paper sizes.</summary>
    public enum PaperFormat
    {
        Custom,
        A3,
        A4,
        A5,
        A6,
        B4,
        B5,
        Letter,
        Legal,
        Tabloid,
        Executive,
    }

    public static class PaperSize
    {
        private static readonly (PaperFormat Format, double Width, double Height)[] Sizes =
        {
            (PaperFormat.A3, 11.69, 16.54), (PaperFormat.A4, 8.27, 11.69), (PaperFormat.A5, 5.83, 8.27),
            (PaperFormat.A6, 4.13, 5.83), (PaperFormat.B4, 9.84, 13.90), (PaperFormat.B5, 6.93, 9.84),
            (PaperFormat.Letter, 8.5, 11), (PaperFormat.Legal, 8.5, 14), (PaperFormat.Tabloid, 11, 17),
            (PaperFormat.Executive, 7.25, 10.5),
        };

        /// <summary>The standard size within a tenth of an inch of width x height (either orientation), else Custom.</summary>
        public static PaperFormat GetFormatTypeFromInch(double width, double height)
        {
            const double tolerance = 0.1;
            foreach (var size in Sizes)
            {
                if ((Math.Abs(size.Width - width) <= tolerance && Math.Abs(size.Height - height) <= tolerance)
                    || (Math.Abs(size.Width - height) <= tolerance && Math.Abs(size.Height - width) <= tolerance))
                    return size.Format;
            }
            return PaperFormat.Custom;
        }
    }
}

namespace IPSxCore.Zones
{
    public enum TextFinderRegexType
    {
        Keyword,
        EndKeyword,
        Data,
    }

    /// <summary>Where the data stands relative to its keyword.</summary>
    public enum TextFinderPosition
    {
        Above,
        AboveLeft,
        AboveAllignedLeft,
        AboveAllignedRight,
        AboveRight,
        SameLineLeft,
        SameLineRight,
        BelowLeft,
        BelowAllignedLeft,
        BelowAllignedRight,
        BelowRight,
        Below,
        Left,
        Right,
    }

    /// <summary>What the text finder extracts: the words matching the data pattern, or whole lines.</summary>
    public enum ExtractorType
    {
        Word,
        Line,
    }
}

namespace IPSxCore.Barcodes
{
    /// <summary>The barcode reader: the OCR engine's own, or ZXing.</summary>
    public enum Engine
    {
        iDRS = 0,
        ZXing = 1,
    }

    public enum SymbologyGroup
    {
        None,
        Linear,
        TwoDimensional,
        Postal,
    }

    /// <summary>Symbologies read by the engines other than iDRS (values stored in project files).</summary>
    public enum Symbology
    {
        None = 0,
        QR,
        DataMatrix,
        Aztec,
        PDF417,
        MaxiCode,
        AustralianPost,
        Code128,
        Code39,
        EAN13,
        EAN8,
        UPCA,
        ITF,
    }

    public enum BarcodeDirection
    {
        Any,
        LeftToRight,
        RightToLeft,
        TopToBottom,
        BottomToTop,
    }
}
