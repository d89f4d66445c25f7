using System;
using System.Runtime.InteropServices;

namespace IPSxCore
{
    /// <summary>
    /// Pack = 2 and field order must match the native driver layout; reordering or adding fields
    /// breaks marshalling.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 2)]
    [Serializable]
    public  class TW_FRAME
    {
        public Fix32 Left;                          // for compatibilty with 1.x 
        public Fix32 Top;                           // for compatibilty with 1.x 
        public Fix32 Right;                         // for compatibilty with 1.x 
        public Fix32 Bottom;                        // for compatibilty with 1.x
    }

    [StructLayout(LayoutKind.Sequential, Pack = 2)]
    [Serializable]
    public class TW_IMAGEINFO
    {
        public Fix32 XResolution;
        public Fix32 YResolution;
        public int ImageWidth;
        public int ImageLength;
        public short SamplesPerPixel;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8, ArraySubType = UnmanagedType.U2)]
        public short[] BitsPerSample;
        public short BitsPerPixel;
        public ushort Planar;
        public short PixelType;
        public ushort Compression;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 2)]
    [Serializable]
    public class TW_IMAGELAYOUT
    {
        /// <summary>
        /// Private but still marshalled, so it occupies the first bytes of the layout.
        /// </summary>
        TW_FRAME Frame;
        public uint DocumentNumber;
        public uint PageNumber;
        public uint FrameNumber;
    }

    /// <summary>
    /// Pack = 8 with Unicode strings, unlike the Pack = 2 TWAIN structures it contains.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 8, CharSet = CharSet.Unicode)]
    [Serializable]
    public class ScanImageInfo
    {
        public ushort PixelFlavor;          // scan type such as color, grayscale, or black and white
        public ushort OverScan;             // TWAIN 1.x handling of overscan 
        public ushort Orientation;          // Portrait or landscape
        public ushort CameraSide;           // Front or rear
        public TW_IMAGEINFO ImageInfo;
        public TW_IMAGELAYOUT ImageLayout;
        public ushort FileFormat;
        /// <summary>
        /// Fixed 512-character inline buffer; longer text is truncated when marshalled.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 512)]
        public string EndorserText;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 1024)]
        public string  BarcodeText;
        /// <summary>
        /// Returns the Y resolution from the TW_IMAGEINFO structure. 
        /// </summary>
        public short Resolution
        {
            get
            {
                // Scanner resolution in x-axis and y-axis will always be the same
                return ImageInfo.YResolution.Whole;
            }
        }

        /// <summary>
        /// Returns if this is Front Scanned Page
        /// </summary>
        public bool IsFront
        {
            get
            {
                // 1 is front and 2 is rear; any other value is neither.
                return CameraSide == 1;
            }
        }

        /// <summary>
        /// Returns if this is Rear Scanned Page
        /// </summary>
        public bool IsRear
        {
            get
            {
                return CameraSide == 2;
            }
        }

        /// <summary>
        /// returns the PageID (PageNumber)
        /// </summary>
        public int PageID
        {
            get
            {
                return (int)ImageLayout.PageNumber;
            }
        }
    };

    /// <summary>
    /// This structure defines the capabilities of a source.  A source should fill
    /// the structure with the *default* functional capabilities values.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 2)]
    [Serializable]
    public class ST_Capabilities
    {
        /// <summary>
        /// These members stay only to keep the marshalled layout; the error flag stops code from
        /// using them, but removing them shifts every later field.
        /// </summary>
        [Obsolete("Obsolete Attribute", true)]
        public byte Units;

        [Obsolete("Obsolete Attribute", true)]
        public byte Orientation;

        [Obsolete("Obsolete Attribute", true)]
        public ushort PaperSizePortrait;

        [Obsolete("Obsolete Attribute", true)]
        public ushort PaperSizeLandscape;

        [Obsolete("Obsolete Attribute", true)]
        public ushort XResolution;

        [Obsolete("Obsolete Attribute", true)]
        public ushort YResolution;

        [Obsolete("Obsolete Attribute", true)]
        public byte Rotation;

        [Obsolete("Obsolete Attribute", true)]
        public byte CameraSide;

        [Obsolete("Obsolete Attribute", true)]
        public byte PixelFlavor;

        [Obsolete("Obsolete Attribute", true)]
        public byte BitOrder;

        public byte FeederEnabled;      // twain cap for capability negotiation

        [Obsolete("Obsolete Attribute", true)]
        public byte CameraEnabled;

        [Obsolete("Obsolete Attribute", true)]
        public byte CameraOrder;

        public byte DuplexEnabled;      // twain cap for capability negotiation

        [Obsolete("Obsolete Attribute", true)]
        public byte Duplex;

        [Obsolete("Obsolete Attribute", true)]
        public byte AutoScan;

        [Obsolete("Obsolete Attribute", true)]
        public byte AutoFeed;

        [Obsolete("Obsolete Attribute", true)]
        public byte AutoSize;

        [Obsolete("Obsolete Attribute", true)]
        public byte Indicators;

        [Obsolete("Obsolete Attribute", true)]
        public byte DeviceOnline;

        [Obsolete("Obsolete Attribute", true)]
        public byte XferMech;

        [Obsolete("Obsolete Attribute", true)]
        public ushort PixelType;

        [Obsolete("Obsolete Attribute", true)]
        public ushort BwFileFormat;

        [Obsolete("Obsolete Attribute", true)]
        public byte BwCompression;

        [Obsolete("Obsolete Attribute", true)]
        public ushort RgbFileFormat;

        [Obsolete("Obsolete Attribute", true)]
        public uint RgbBitDepth;

        [Obsolete("Obsolete Attribute", true)]
        public byte RgbCompression;

        [Obsolete("Obsolete Attribute", true)]
        public ushort GrayFileFormat;

        [Obsolete("Obsolete Attribute", true)]
        public ushort GrayBitDepth;

        [Obsolete("Obsolete Attribute", true)]
        public byte GrayCompression;

        [Obsolete("Obsolete Attribute", true)]
        public byte JpegQuality;

        public byte FrontStreams;       // twain cap for capability negotiation

        public byte RearStreams;        // twain cap for capability negotiation

        public ushort Printer;      // twain cap for capability negotiation

        public byte PrinterEnabled; // twain cap for capability negotiation

        public byte PrinterMaxLength;

        /// <summary>
        /// Inline fixed-size buffers; the size includes the terminating null, so at most
        /// SizeConst-1 characters survive.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 255)]
        public string ImprinterString;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 34)]
        public string ScannerManufacturer;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 34)]
        public string ScannerProductName;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 34)]
        public string ScannerSerialNumber;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 8)]
        public string ScannerMaximumResolution;
    }
}
