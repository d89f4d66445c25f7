// Stand-in for the outside OCR/imaging SDK "IDRSNET": the enumerations its callers use. Where the
// callers spell a value in two ways (older and newer SDK spellings) both names are given, with the
// same value.
using System;

namespace IDRSNET
{
    /// <summary>OCR languages; the numbers follow the language table of the callers (English = 0).</summary>
    public enum Language
    {
        English = 0,
        German = 1,
        French = 2,
        Spanish = 3,
        Italian = 4,
        British = 5,
        Swedish = 6,
        Danish = 7,
        Norwegian = 8,
        Dutch = 9,
        Portuguese = 10,
        Brazilian = 11,
        Galician = 12,
        Icelandic = 13,
        Greek = 14,
        Czech = 15,
        Hungarian = 16,
        Polish = 17,
        Romanian = 18,
        Slovak = 19,
        Croatian = 20,
        Serbian = 21,
        Slovenian = 22,
        Luxemburgh = 23,
        Finnish = 24,
        Turkish = 25,
        Russian = 26,
        Byelorussian = 27,
        Ukrainian = 28,
        Macedonian = 29,
        Bulgarian = 30,
        Estonian = 31,
        Lithuanian = 32,
        Afrikaans = 33,
        Albanian = 34,
        Catalan = 35,
        IrishGaelic = 36,
        ScottishGaelic = 37,
        Basque = 38,
        Breton = 39,
        Corsican = 40,
        Frisian = 41,
        Nynorsk = 42,
        Indonesian = 43,
        Malay = 44,
        Swahili = 45,
        Tagalog = 46,
        Japanese = 47,
        Korean = 48,
        SimplifiedChinese = 49,
        TraditionalChinese = 50,
        Quecha = 51,
        Aymara = 52,
        Faroese = 53,
        Friulan = 54,
        Greenlandic = 55,
        HaitianCreole = 56,
        RhaetoRoman = 57,
        Sardinian = 58,
        Kurdish = 59,
        Cebuano = 60,
        Bemba = 61,
        Chamoro = 62,
        Fijan = 63,
        Ganda = 64,
        Hani = 65,
        Ido = 66,
        Interlingua = 67,
        Kicongo = 68,
        Kinyarwanda = 69,
        Malagasy = 70,
        Maori = 71,
        Mayan = 72,
        Minangkabau = 73,
        Nahuatl = 74,
        Nyanja = 75,
        Rundi = 76,
        Samoan = 77,
        Shona = 78,
        Somali = 79,
        Sotho = 80,
        Sundanese = 81,
        Tahitian = 82,
        Tonga = 83,
        Tswana = 84,
        Wolof = 85,
        Xhosa = 86,
        Zapotec = 87,
        Javanese = 88,
        PidginNigeria = 89,
        Occitan = 90,
        Manx = 91,
        TokPisin = 92,
        Bislama = 93,
        Hiligaynon = 94,
        Kapampangan = 95,
        Balinese = 96,
        Bikol = 97,
        Ilocano = 98,
        Madurese = 99,
        Waray = 100,
        None = 101,
        SerbianLatin = 102,
        Latin = 103,
        Latvian = 104,
        Hebrew = 105,
        CMC7 = 106,
        E13BOptical = 107,
        OCRA1Alphanumeric = 108,
        OCRA1Eurobanking = 109,
        OCRA1Numeric = 110,
        OCRB1Alphanumeric = 111,
        OCRB1Eurobanking = 112,
        OCRB1Numeric = 113,
        Numeric = 114,
        Esperanto = 115,
        Maltese = 116,
        Zulu = 117,
        Afaan = 118,
        Asturian = 119,
        Azeri = 120,
        Luba = 121,
        Papiamento = 122,
        Tatar = 123,
        Turkmen = 124,
        Welsh = 125,
        Arabic = 126,
        Farsi = 127,
        Mexican = 128,
        BosnianLatin = 129,
        BosnianCyrillic = 130,
        Moldovan = 131,
        Tetum = 132,
        GermanSwitzerland = 133,
        KazakhCyrillic = 134,
        MongolianCyrillic = 135,
        UzbekLatin = 136,
        Vietnamese = 137,
        Thai = 138,
        lngCMC7 = CMC7,
        lngE13B = E13BOptical,
        lngOCRA1Alphanum = OCRA1Alphanumeric,
        lngOCRA1Eurobank = OCRA1Eurobanking,
        lngOCRA1Numeric = OCRA1Numeric,
        lngOCRB1Alphanum = OCRB1Alphanumeric,
        lngOCRB1Eurobank = OCRB1Eurobanking,
        lngOCRB1Numeric = OCRB1Numeric,
        lngIGNORE = 255,
        Unknown = 256,
    }

    public enum Extension { OCR = 0, OBR = 1, OCR_ARABIC = 2, OCR_ASIA = 3, BARCODE = 4, PDF = 5 }

    public enum TextType
    {
        TextType_Normal = 0, Normal = 0,
        TextType_HandPrinted = 1,
        TextType_ManuscriptPad = 2,
        TextType_MonoCharPrintedUppercase = 3,
    }

    public enum Workdepth
    {
        Workdepth_10 = 0, WorkDepth_Typed = 0,
        Workdepth_20 = 1, WorkDepth_Fast = 1,
        Workdepth_60 = 2, WorkDepth_Normal = 2,
        Workdepth_100 = 3, WorkDepth_Careful = 3,
        Workdepth_150 = 4, WorkDepth_Max = 4,
    }

    public enum RecognitionType { Page = 0, Zonal = 1 }

    public enum TextDirection { Right = 0, Down = 1, Left = 2, Up = 3 }

    /// <summary>Barcode symbologies; the numbers are bit flags so that several can be combined.</summary>
    [Flags]
    public enum BarcodeType : long
    {
        BARCODE_TYPE_NONE = 0,
        BARCODE_TYPE_EAN_8 = 1 << 0,
        BARCODE_TYPE_EAN_13 = 1 << 1,
        BARCODE_TYPE_MSI_PLESSEY = 1 << 2,
        BARCODE_TYPE_MSI_PLESSEY_PH = 1 << 3,
        BARCODE_TYPE_UPCA = 1 << 4,
        BARCODE_TYPE_UPCE = 1 << 5,
        BARCODE_TYPE_CODABAR = 1 << 6,
        BARCODE_TYPE_2OF5 = 1 << 7,
        BARCODE_TYPE_CODE39 = 1 << 8,
        BARCODE_TYPE_CODE39_EXT = 1 << 9,
        BARCODE_TYPE_CODE39_HIBC = 1 << 10,
        BARCODE_TYPE_CODE93 = 1 << 11,
        BARCODE_TYPE_CODE128 = 1 << 12,
        BARCODE_TYPE_POSTNET = 1 << 13,
        BARCODE_TYPE_UCC128 = 1 << 14,
        BARCODE_TYPE_PATCHCODE = 1 << 15,
        BARCODE_TYPE_QR_CODE = 1 << 16,
        BARCODE_TYPE_DATAMATRIX = 1 << 17,
    }

    public enum eBarcodeType { None = 0 }

    public enum ColorMode
    {
        BlackWhite_1 = 0, Binary = 0,
        GrayScale_8 = 1, Grayscale = 1,
        Color_24 = 2,
    }

    public enum ImageFormat { Tiff = 0, Jpeg = 1, Png = 2, Bmp = 3 }

    public enum FileFormat
    {
        File_TIFF = 0, TIFF = 0,
        File_JPEG = 1, FILE_JPEG = 1,
        File_PNG = 2,
        File_BMP = 3,
    }

    /// <summary>TIFF compressions; 0..7 are the ones the callers cast from numbers.</summary>
    public enum TiffCompression
    {
        Raw = 0, None = 0,
        CcittRle = 1,
        Group3 = 2,
        Group4 = 3, G4 = 3, Fax4 = 3, CcittGroup4 = 3, TIFF_G4 = 3,
        Lzw = 4, LZW = 4,
        OldJpeg = 5,
        Jpeg = 6,
        Deflate = 7,
        CcittRleW = 8,
        PackBits = 9, PACKBITS = 9,
        Lzma = 10,
        Source = 11,
    }

    public enum CompressionLevel { None = 0, Fast = 1, Normal = 2, Best = 3 }

    public enum BinarizationType { adaptive = 0, Utbn = 0, otsu = 1, fixedGlobalThreshold = 2 }

    public enum SerializationFormat { ExportIdrPage = 0 }

    public enum ExportType { CLAWXml = 0 }

    public enum eBookmarksMode
    {
        eBookmarksModeNone = 0, BM_Nothing = 0, NoBookmarks = 0, eBookmarksModeNoBookmark = 0,
        eBookmarksModeLayoutOCR = 1, BM_Page_Bookmarks = 1, Bookmarks = 1,
        eBookmarksModeTocOnly = 2,
        FromConfiguration = 3,
    }

    public enum eMetadataType
    {
        Title = 0, eMetadataType_Title = 0,
        Author = 1, eMetadataType_Author = 1,
        Subject = 2, eMetadataType_Subject = 2,
        Keywords = 3, eMetadataType_Keywords = 3,
        Creator = 4, eMetadataType_Creator = 4,
        Producer = 5, eMetadataType_Producer = 5,
        Comments = 6, eMetadataType_Comment = 6,
        Manager = 7, eMetadataType_Manager = 7,
        Category = 8, eMetadataType_Category = 8,
        Company = 9, eMetadataType_Company = 9,
        Description = 10, eMetadataType_Description = 10,
    }

    public enum eRetainColorMode
    {
        RETAIN_COLOR_OFF = 0, Mode0 = 0, eRetainColorDefault = 0, eRetainColorModeNoText = 0,
        RETAIN_COLOR_ON = 1, Mode1 = 1, eRetainColorModeText = 1,
        Mode2 = 2, eRetainColorAll = 2,
    }

    public enum eColumnMode { None = 0, ecmColumnUnspecified = 0, Column = 1, ColumnAndBreaks = 2 }

    /// <summary>Word-processor layouts; the callers map names to these by position.</summary>
    public enum eLayoutType
    {
        CreateBodyText = 0, Word = 0,
        RecreateSrcDoc = 1, Plus = 1,
        RetainWordAndParagraphFmt = 2, Formatting = 2,
    }

    public enum eDocumentSize
    {
        DocumentSizeA3, DocumentSizeA3Landscape, DocumentSizeA4, DocumentSizeA4Landscape,
        DocumentSizeA5, DocumentSizeA5Landscape, DocumentSizeA6, DocumentSizeA6Landscape,
        DocumentSizeB4, DocumentSizeB4Landscape, DocumentSizeB5, DocumentSizeB5Landscape,
        DocumentSizeExecutive, DocumentSizeExecutiveLandscape, DocumentSizeLegal, DocumentSizeLegalLandscape,
        DocumentSizeLetter, DocumentSizeLetterLandscape, DocumentSizeTabloid, DocumentSizeTabloidLandscape,
    }
}
