// Stand-in for the outside OCR/imaging SDK "IDRSNET": document output (PDF, XPS, RTF, DOCX)
// parameters as plain data, and the document writer. The writer puts each page image on a page of
// its own: PDF with PDFsharp (with the recognised words as invisible text), XPS with
// System.IO.Packaging, DOCX with DocumentFormat.OpenXml, RTF as text.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace IDRSNET
{
    /// <summary>
    /// Holds output settings as plain data objects that callers fill through properties and Set
    /// methods, then hands them to CDocumentOutput.Save along with the pages. Save chooses the
    /// writer by the runtime type of the parameters object: PDF, XPS, RTF and DOCX each go to their
    /// own writer, and any other type, including null, throws CIDRSException 0x300. The IPageQueue
    /// overload wraps the queue in a lazy iterator, so pages are popped only as the writer
    /// enumerates them, and enumeration stops at the first null. The PDF writer alone is given the
    /// parameters object. CPdfOutputParameters.PdfType maps the several aliased ePdfType values
    /// onto eIDRSPdfOutputType, and any value it does not name falls back to ImageText.
    /// </summary>
    public enum eIDRSPdfOutputType { ImageText = 0, TextImage = 1, Text = 2, Image = 3, Ihqc = 4 }

    /// <summary>One page of an output document: its layout file and its image file.</summary>
    public class CDocumentOutputPage
    {
        public CDocumentOutputPage(string layoutPath, string imagePath)
        {
            LayoutPath = layoutPath;
            ImagePath = imagePath;
        }

        public string LayoutPath { get; }
        public string ImagePath { get; }
    }

    /// <summary>A source of pages the writer pops until it gets null.</summary>
    public interface IPageQueue
    {
        CDocumentOutputPage PopFront();
    }

    public abstract class CDocumentOutputParameters
    {
        public eBookmarksMode BookmarksMode { get; set; }
        public bool IncludeGraphics { get; set; } = true;
        public eRetainColorMode RetainColorMode { get; set; }
    }

    public class CPdfOutputParameters : CDocumentOutputParameters
    {
        public enum ePdfType
        {
            ptImageText = 0, ePdfImgText = 0,
            ptTextImage = 1, ePdfImgTextCIS = 1,
            ptText = 2,
            ePdfImgOnly = 3,
            ptIhqc = 4, ePdfIhqc = 4,
        }

        public enum ePdfVersion
        {
            pdf_v14 = 0, ePdfVersion14 = 0,
            pdf_v14_PDFA1a = 1, ePdfVersion14A1a = 1, ePdfVersion14_PdfA_a = 1,
            pdf_v14_PDFA1b = 2, ePdfVersion14A1b = 2, ePdfVersion14_PdfA_b = 2,
            pdf_v15 = 3, ePdfVersion15 = 3,
            pdf_v16 = 4, ePdfVersion16 = 4,
            ePdfVersion16_PdfA = 5,
            pdf_v17 = 6, ePdfVersion17 = 6,
            pdf_v17_PDFA2a = 7, ePdfVersion17A2a = 7,
            pdf_v17_PDFA2b = 8, ePdfVersion17A2b = 8, ePdfVersion17_PdfA = 8,
            pdf_v17_PDFX3 = 9, ePdfVersion73 = 9,
            pdf_v17_PDFX5 = 10, ePdfVersion75 = 10,
            pdf_v17_PDFX8 = 11, ePdfVersion78 = 11,
        }

        public enum ePdfWritingMode { ePdfWritingMode_NoOptimization = 0, ePdfWritingMode_Optimized = 1 }

        public CPdfOutputParameters() { }

        public CPdfOutputParameters(ePdfType type, ePdfVersion version)
        {
            Type = type;
            PdfVersion = version;
        }

        public ePdfType Type { get; set; }
        public ePdfVersion PdfVersion { get; set; }
        public ePdfWritingMode WritingMode { get; set; }
        public bool EmbedFonts { get; set; }
        public string BookHeadFootFilePath { get; set; }
        public ColorMode OutputImageType { get; set; } = ColorMode.Color_24;
        public uint OutputImageResolution { get; set; }
        public CPdfImageCompressionParameters ImageCompressionParameters { get; private set; } = new CPdfImageCompressionParameters();
        public CEncryptionParameters EncryptionParameters { get; private set; }
        public CCertificationParameters CertificationParameters { get; private set; }
        public CPdfIhqcParameters IhqcParameters { get; private set; }
        public Dictionary<eMetadataType, string> Metadata { get; } = new Dictionary<eMetadataType, string>();

        public eIDRSPdfOutputType PdfType
        {
            get
            {
                switch (Type)
                {
                    case ePdfType.ptTextImage: return eIDRSPdfOutputType.TextImage;
                    case ePdfType.ptText: return eIDRSPdfOutputType.Text;
                    case ePdfType.ePdfImgOnly: return eIDRSPdfOutputType.Image;
                    case ePdfType.ptIhqc: return eIDRSPdfOutputType.Ihqc;
                    default: return eIDRSPdfOutputType.ImageText;
                }
            }
        }

        public void SetMetadata(eMetadataType type, string value) { Metadata[type] = value; }
        public void SetBookHeadFootFilePath(string path) { BookHeadFootFilePath = path; }
        public void SetImageCompressionParameters(CPdfImageCompressionParameters parameters) { ImageCompressionParameters = parameters; }
        public void SetEncryptionParameters(CEncryptionParameters parameters) { EncryptionParameters = parameters; }
        public void SetCertificationParameters(CCertificationParameters parameters) { CertificationParameters = parameters; }
        public void SetIhqcParameters(CPdfIhqcParameters parameters) { IhqcParameters = parameters; }
    }

    public class CPdfImageCompressionParameters
    {
        public enum eJpeg2000CompressionMode
        {
            eJpeg2000CompressionMode_QualityFactor = 0,
            eJpeg2000CompressionMode_Ratio = 1,
            eJpeg2000CompressionMode_TargetSize = 2,
        }

        public bool UseJpeg2000 { get; set; }
        public eJpeg2000CompressionMode Jpeg2000CompressionMode { get; private set; }
        public uint Jpeg2000CompressionValue { get; private set; }
        public uint QualityFactor { get; set; } = 75;

        public void SetJpeg2000CompressionParameters(eJpeg2000CompressionMode mode, uint value)
        {
            Jpeg2000CompressionMode = mode;
            Jpeg2000CompressionValue = value;
        }
    }

    public class CXpsImageCompressionParameters
    {
        public uint QualityFactor { get; set; } = 75;
    }

    public class CEncryptionParameters
    {
        public enum eEncryptionLevel { ePdfEncryptionLevelNone = 0, ePdfEncryptionLevel40Bit = 1, ePdfEncryptionLevel128Bit = 2 }
        public enum ePrintingAllowed { eNoPrintingAllowed = 0, eLowResolutionPrintingAllowed = 1, eHighResolutionPrintingAllowed = 2 }
        public enum eChangesAllowed
        {
            eNoChangesAllowed = 0,
            eChangesExceptAnnotationAllowed = 1,
            eChangesExceptFormFieldAllowed = 2,
            eChangesExceptFormFieldAndAnnotationAllowed = 3,
            eAllChangesAllowed = 4,
        }

        public CEncryptionParameters(eEncryptionLevel level) { Level = level; }

        public eEncryptionLevel Level { get; }
        public string DocumentOpenPassword { get; set; }
        public string PermissionsPassword { get; private set; }
        public ePrintingAllowed PrintingAllowed { get; private set; }
        public eChangesAllowed ChangesAllowed { get; private set; }
        public bool CopyAllowed { get; private set; } = true;
        public bool TextAccessAllowed { get; private set; } = true;

        public void SetRestrictions(string permissionsPassword, ePrintingAllowed printing, eChangesAllowed changes, bool copy, bool textAccess)
        {
            PermissionsPassword = permissionsPassword;
            PrintingAllowed = printing;
            ChangesAllowed = changes;
            CopyAllowed = copy;
            TextAccessAllowed = textAccess;
        }
    }

    public class CCertificationParameters
    {
        public byte[] Issuer { get; private set; }
        public byte[] SerialNumber { get; private set; }

        public void SetCertificationParameters(byte[] issuer, byte[] serialNumber)
        {
            Issuer = issuer;
            SerialNumber = serialNumber;
        }
    }

    /// <summary>iHQC (high-quality compression) settings.</summary>
    public class CIhqcParameters
    {
        public enum eQualityFactor
        {
            qf0 = 0, Minimal = 0,
            qf1 = 1, VerySmall = 1,
            qf2 = 2, Small = 2,
            qf3 = 3, BestCompression = 3,
            qf4 = 4, Normal = 4,
            qf5 = 5, BestQuality = 5,
            qf6 = 6, Good = 6,
            qf7 = 7, Excellent = 7,
            qf8 = 8, SuperQuality = 8,
            qfHighStrong = 4,
        }

        public enum eCompressionLevel
        {
            Ihqc1 = 0, Ihqc2a = 1, Ihqc2b = 2, Ihqc3 = 3,
            // The levels the settings store are rows of DraneTia.Output's CompressionLevelEx table (0-3).
            eCompressionLevelNoJBig2 = 0,
            CompressionLevelNone = 5,
            NoHuge = 2,
            clGood = 1,
            esCompNormal = 1,
            esCompStrongSmooth = 3,
        }

        public enum eSegmentationMode { smAuto = 0, Color = 0, BitonalAndColor = 1, DualStream = 2 }

        public bool Smoothing { get; set; }
        public bool AutoAdjust { get; set; } = true;
        public byte Threshold { get; set; } = 128;
        public eCompressionLevel CompressionLevel { get; set; }
        public eQualityFactor QualityFactor { get; set; } = eQualityFactor.Normal;
        public uint MinOutputResolution { get; set; }
        public eSegmentationMode SegmentationMode { get; set; }
        public bool UseAdvancedParameters { get; set; }
        public uint AdvancedSmooth { get; set; }
        public uint AdvancedContrast { get; set; }
        public uint AdvancedBrightness { get; set; }
        public uint AdvancedFactorPhoto { get; set; }
    }

    public class CPdfIhqcParameters : CIhqcParameters { }

    public class CXpsOutputParameters : CDocumentOutputParameters
    {
        public enum eXpsType { Normal = 0, TextOnly = 1, CombinedTextAndImage = 2, IHqc = 3 }

        public CXpsOutputParameters(eXpsType type) { Type = type; }

        public eXpsType Type { get; }
        public ColorMode OutputImageColorMode { get; set; } = ColorMode.Color_24;
        public uint OutputImageResolution { get; set; }
        public CXpsImageCompressionParameters ImageCompressionParameters { get; private set; } = new CXpsImageCompressionParameters();
        /// <summary>The iHQC settings (a CIhqcParameters) for the IHqc type.</summary>
        public object IhqcParameters { get; set; }

        public void SetImageCompressionParameters(CXpsImageCompressionParameters parameters) { ImageCompressionParameters = parameters; }
    }

    /// <summary>Shared settings of the word-processor outputs (RTF, DOCX).</summary>
    public abstract class CWordProcessorOutputParameters : CDocumentOutputParameters
    {
        protected CWordProcessorOutputParameters(eLayoutType layout) { Layout = layout; }

        public eLayoutType Layout { get; }
        public uint ImageResolution { get; set; }
        public ColorMode OutputImageColorMode { get; set; } = ColorMode.Color_24;
        public bool MergeLinesIntoParagraph { get; set; }
        public uint JpegQualityFactor { get; set; } = 75;
        public bool AddImageAsPageBackground { get; set; }
        public eColumnMode ColumnMode { get; set; }
        public List<eDocumentSize> PreferredDocumentSizes { get; private set; } = new List<eDocumentSize>();

        public void SetPreferredDocumentSizes(IEnumerable<eDocumentSize> sizes)
        {
            PreferredDocumentSizes = sizes == null ? new List<eDocumentSize>() : sizes.ToList();
        }
    }

    public class CRtfOutputParameters : CWordProcessorOutputParameters
    {
        public CRtfOutputParameters(eLayoutType layout) : base(layout) { }
    }

    public class CDocxOutputParameters : CWordProcessorOutputParameters
    {
        public CDocxOutputParameters(eLayoutType layout) : base(layout) { }
    }

    /// <summary>Writes an output document from page images (and their layout files).</summary>
    public class CDocumentOutput : CIDRSObject
    {
        public CDocumentOutput(CIDRS idrs) : base(idrs) { }

        public ulong DocumentMaxMemoryConsumption { get; set; }
        public ulong WorkerThreadMemoryUsage { get; set; }
        public ulong WorkerThreadMemoryUsageImageLoading { get; set; }

        public void Save(string path, CDocumentOutputParameters parameters, IPageQueue queue)
        {
            Save(path, parameters, Pop(queue));
        }

        private static IEnumerable<CDocumentOutputPage> Pop(IPageQueue queue)
        {
            CDocumentOutputPage page;
            while ((page = queue.PopFront()) != null)
                yield return page;
        }

        public void Save(string path, CDocumentOutputParameters parameters, IEnumerable<CDocumentOutputPage> pages)
        {
            if (parameters is CPdfOutputParameters)
                PdfOutput.Write(path, (CPdfOutputParameters)parameters, pages);
            else if (parameters is CXpsOutputParameters)
                XpsOutput.Write(path, pages);
            else if (parameters is CRtfOutputParameters)
                WordOutput.WriteRtf(path, pages);
            else if (parameters is CDocxOutputParameters)
                WordOutput.WriteDocx(path, pages);
            else
                throw new CIDRSException(0x300, "Output format " + parameters?.GetType().Name + " cannot be written by this engine");
        }
    }
}
