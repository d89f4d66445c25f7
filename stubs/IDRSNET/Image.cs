// Stand-in for the outside OCR/imaging SDK "IDRSNET": the image, its pixel buffer, image file
// input/output and the save/load option types. Pixels are kept the way the callers read them:
// 1 bpp rows padded to 4 bytes with a set bit meaning black, 8 bpp grey rows of Width bytes,
// 24 bpp rows of 3 * Width bytes in R, G, B order. Files are read and written with
// BitMiracle.LibTiff.NET (TIFF, all compressions, multipage) and System.Drawing (JPEG, PNG, BMP,
// GIF). PDF pages are rendered by poppler's pdftoppm at 200 dpi.
using System;
using System.IO;

namespace IDRSNET
{
    public class CImagePixels
    {
        public byte[] PixelsBuffer { get; set; }
    }

    public class CImage : CIDRSObject
    {
        private uint width, height;
        private ColorMode colorMode;
        private readonly CImagePixels pixels = new CImagePixels { PixelsBuffer = new byte[0] };

        public CImage() { }
        public CImage(CIDRS idrs) : base(idrs) { }

        public CImage(CIDRS idrs, string filename) : base(idrs)
        {
            Load(filename);
        }

        public CImage(CIDRS idrs, uint width, uint height, ColorMode colorMode, uint resolution) : base(idrs)
        {
            Create(width, height, colorMode, resolution);
        }

        public uint Width { get { return width; } }
        public uint Height { get { return height; } }
        public ColorMode ColorMode { get { return colorMode; } }
        public uint Resolution { get; set; }
        public CImagePixels ImagePixels { get { return pixels; } }

        public uint BitsPerPixel
        {
            get { return colorMode == ColorMode.BlackWhite_1 ? 1u : colorMode == ColorMode.GrayScale_8 ? 8u : 24u; }
        }

        /// <summary>Bytes in one row of the pixel buffer.</summary>
        public uint ByteWidth { get { return Stride(width, colorMode); } }

        /// <summary>The TIFF compression the image was read with, for TiffCompression.Source.</summary>
        internal TiffCompression SourceCompression { get; set; } = TiffCompression.Source;

        internal static uint Stride(uint width, ColorMode mode)
        {
            return mode == ColorMode.BlackWhite_1 ? ((width + 31) / 32) * 4 : mode == ColorMode.GrayScale_8 ? width : 3 * width;
        }

        /// <summary>Makes a new white image of the given size and colour mode.</summary>
        public void Create(uint width, uint height, ColorMode colorMode, uint resolution)
        {
            this.width = width;
            this.height = height;
            this.colorMode = colorMode;
            Resolution = resolution;
            var buffer = new byte[Stride(width, colorMode) * height];
            if (colorMode != ColorMode.BlackWhite_1)
                for (int i = 0; i < buffer.Length; i++) buffer[i] = 255;
            pixels.PixelsBuffer = buffer;
        }

        internal void Set(uint width, uint height, ColorMode colorMode, uint resolution, byte[] buffer)
        {
            this.width = width;
            this.height = height;
            this.colorMode = colorMode;
            Resolution = resolution;
            pixels.PixelsBuffer = buffer;
        }

        internal void CopyFrom(CImage other)
        {
            Set(other.width, other.height, other.colorMode, other.Resolution, other.pixels.PixelsBuffer);
            SourceCompression = other.SourceCompression;
        }

        public CImage Clone()
        {
            var copy = new CImage(Idrs);
            copy.Set(width, height, colorMode, Resolution, (byte[])pixels.PixelsBuffer.Clone());
            copy.SourceCompression = SourceCompression;
            return copy;
        }

        public bool IsEmpty { get { return width == 0 || height == 0; } }

        #region pixel access

        /// <summary>Grey level 0 (black) .. 255 (white) of a pixel.</summary>
        internal int GetGrey(int x, int y)
        {
            var buffer = pixels.PixelsBuffer;
            var stride = (int)ByteWidth;
            switch (colorMode)
            {
                case ColorMode.BlackWhite_1:
                    return (buffer[y * stride + (x >> 3)] & (0x80 >> (x & 7))) != 0 ? 0 : 255;
                case ColorMode.GrayScale_8:
                    return buffer[y * stride + x];
                default:
                    var i = y * stride + 3 * x;
                    return (buffer[i] * 299 + buffer[i + 1] * 587 + buffer[i + 2] * 114) / 1000;
            }
        }

        internal void GetRgb(int x, int y, out byte r, out byte g, out byte b)
        {
            if (colorMode != ColorMode.Color_24)
            {
                r = g = b = (byte)GetGrey(x, y);
                return;
            }
            var i = y * (int)ByteWidth + 3 * x;
            var buffer = pixels.PixelsBuffer;
            r = buffer[i]; g = buffer[i + 1]; b = buffer[i + 2];
        }

        /// <summary>Copies pixel (sx, sy) of src into (x, y) of this image (same colour mode).</summary>
        internal void CopyPixel(CImage src, int sx, int sy, int x, int y)
        {
            var d = pixels.PixelsBuffer;
            var s = src.pixels.PixelsBuffer;
            int ds = (int)ByteWidth, ss = (int)src.ByteWidth;
            switch (colorMode)
            {
                case ColorMode.BlackWhite_1:
                    var mask = (byte)(0x80 >> (x & 7));
                    if ((s[sy * ss + (sx >> 3)] & (0x80 >> (sx & 7))) != 0) d[y * ds + (x >> 3)] |= mask;
                    else d[y * ds + (x >> 3)] &= (byte)~mask;
                    break;
                case ColorMode.GrayScale_8:
                    d[y * ds + x] = s[sy * ss + sx];
                    break;
                default:
                    Buffer.BlockCopy(s, sy * ss + 3 * sx, d, y * ds + 3 * x, 3);
                    break;
            }
        }

        /// <summary>Sets pixel (x, y) to the colour, or to its grey level in a grey or black and white image.</summary>
        internal void SetRgb(int x, int y, byte r, byte g, byte b)
        {
            var buffer = pixels.PixelsBuffer;
            var stride = (int)ByteWidth;
            var grey = (r * 299 + g * 587 + b * 114) / 1000;
            switch (colorMode)
            {
                case ColorMode.BlackWhite_1:
                    var mask = (byte)(0x80 >> (x & 7));
                    if (grey < 128) buffer[y * stride + (x >> 3)] |= mask;
                    else buffer[y * stride + (x >> 3)] &= (byte)~mask;
                    break;
                case ColorMode.GrayScale_8:
                    buffer[y * stride + x] = (byte)grey;
                    break;
                default:
                    var i = y * stride + 3 * x;
                    buffer[i] = r; buffer[i + 1] = g; buffer[i + 2] = b;
                    break;
            }
        }

        #endregion

        #region load / save

        public void Load(string path)
        {
            Load(path, 0);
        }

        public void Load(string path, uint page)
        {
            Load(path, page, null, true);
        }

        private void Load(string path, uint page, string password, bool annotations)
        {
            if (!File.Exists(path))
                throw new CIDRSException(2, "File not found: " + path);
            var kind = ImageFile.Detect(path);
            if (kind == ImageFile.Kind.Pdf) PdfFile.Load(this, path, page, password, annotations);
            else if (kind == ImageFile.Kind.Tiff) TiffFile.Load(this, path, page);
            else DrawingFile.Load(this, path, page);
        }

        public void Load(string path, CImageLoadOptionsPdf options)
        {
            Load(path, options == null ? 0 : options.PageIndex, options?.OpenPassword, options == null || options.RenderAnnotations);
        }

        public void Save(string path, FileFormat format, CImageOptions options = null)
        {
            switch (format)
            {
                case FileFormat.File_TIFF:
                    var tiff = options as CImageOptionsTiff;
                    TiffFile.Save(this, path, tiff != null ? tiff.Compression : TiffCompression.Source,
                        tiff != null ? tiff.Compression : TiffCompression.Group4, tiff != null && tiff.Append, 75);
                    break;
                case FileFormat.File_JPEG:
                    var jpeg = options as CImageOptionsJpeg;
                    DrawingFile.Save(this, path, ImageFormat.Jpeg, jpeg != null ? jpeg.Quality * 100 / 255 : 75);
                    break;
                case FileFormat.File_PNG:
                    DrawingFile.Save(this, path, ImageFormat.Png, 0);
                    break;
                default:
                    DrawingFile.Save(this, path, ImageFormat.Bmp, 0);
                    break;
            }
        }

        /// <summary>Number of pages of a TIFF or PDF file; 1 for the other image formats.</summary>
        public static uint GetPageCount(CIDRS idrs, string path, CImageLoadOptionsPdf options = null)
        {
            if (!File.Exists(path)) throw new CIDRSException(2, "File not found: " + path);
            switch (ImageFile.Detect(path))
            {
                case ImageFile.Kind.Tiff: return TiffFile.PageCount(path);
                case ImageFile.Kind.Pdf: return PdfFile.PageCount(path, options?.OpenPassword);
                default: return 1;
            }
        }

        public static uint GetPageCount(CIDRS idrs, string path)
        {
            return GetPageCount(idrs, path, null);
        }

        #endregion

        public override void Dispose()
        {
            pixels.PixelsBuffer = new byte[0];
            width = height = 0;
        }
    }

    /// <summary>Reads and writes images in the formats the callers name.</summary>
    public class CImageIO : CIDRSObject
    {
        public CImageIO() { }
        public CImageIO(CIDRS idrs) : base(idrs) { }

        public CImageSaveOptionsTiff TiffSaveOptions { get; set; } = new CImageSaveOptionsTiff();
        public CImageSaveOptionsJpeg JpegSaveOptions { get; set; } = new CImageSaveOptionsJpeg();
        public CImageSaveOptionsPng PngSaveOptions { get; set; } = new CImageSaveOptionsPng();

        public CImage LoadImage(string path, uint page = 0)
        {
            var image = new CImage(Idrs);
            image.Load(path, page);
            return image;
        }

        public void SaveImage(CImage image, string path, ImageFormat format)
        {
            switch (format)
            {
                case ImageFormat.Tiff:
                    var t = TiffSaveOptions ?? new CImageSaveOptionsTiff();
                    TiffFile.Save(image, path, t.ColorCompression, t.BitonalCompression, t.Append, t.JpegQuality);
                    break;
                case ImageFormat.Jpeg:
                    DrawingFile.Save(image, path, format, (JpegSaveOptions ?? new CImageSaveOptionsJpeg()).CompressionQuality);
                    break;
                default:
                    DrawingFile.Save(image, path, format, 0);
                    break;
            }
        }
    }

    public abstract class CImageOptions : IDisposable
    {
        public void Dispose() { }
    }

    public class CImageOptionsTiff : CImageOptions
    {
        public enum TiffCompression
        {
            None = 0, Raw = 0,
            Lzw = 1,
            TIFF_G4 = 2, CcittGroup4 = 2,
            CcittGroup = 3,
            Jpeg = 4,
            PackBits = 5,
            Deflate = 6,
        }

        public CImageOptionsTiff() : this(TiffCompression.Lzw) { }

        public CImageOptionsTiff(TiffCompression compression, bool append = false)
        {
            Compression = Map(compression);
            Append = append;
        }

        internal IDRSNET.TiffCompression Compression { get; }

        /// <summary>True adds the image as a new page at the end of an existing file.</summary>
        public bool Append { get; set; }

        private static IDRSNET.TiffCompression Map(TiffCompression c)
        {
            switch (c)
            {
                case TiffCompression.Lzw: return IDRSNET.TiffCompression.Lzw;
                case TiffCompression.TIFF_G4: return IDRSNET.TiffCompression.Group4;
                case TiffCompression.CcittGroup: return IDRSNET.TiffCompression.Group3;
                case TiffCompression.Jpeg: return IDRSNET.TiffCompression.Jpeg;
                case TiffCompression.PackBits: return IDRSNET.TiffCompression.PackBits;
                case TiffCompression.Deflate: return IDRSNET.TiffCompression.Deflate;
                default: return IDRSNET.TiffCompression.None;
            }
        }
    }

    public class CImageOptionsJpeg : CImageOptions
    {
        public CImageOptionsJpeg() : this(191) { }

        /// <summary>Quality 0..255 (255 = best).</summary>
        public CImageOptionsJpeg(byte quality) { Quality = quality; }

        public int Quality { get; set; }
    }

    public class CImageSaveOptionsTiff
    {
        public CImageSaveOptionsTiff() { }

        /// <summary>The flag asks for each saved image to be added as a page to an existing file.</summary>
        public CImageSaveOptionsTiff(bool append) { Append = append; }

        public bool Append { get; set; }
        public TiffCompression ColorCompression { get; set; } = TiffCompression.Lzw;
        public TiffCompression BitonalCompression { get; set; } = TiffCompression.Group4;
        public int JpegQuality { get; set; } = 75;
    }

    public class CImageSaveOptionsJpeg
    {
        /// <summary>JPEG quality 1..100.</summary>
        public int CompressionQuality { get; set; } = 75;
    }

    public class CImageSaveOptionsPng
    {
        public CompressionLevel CompressionLevel { get; set; } = CompressionLevel.Normal;
    }

    public class CImageLoadOptionsPdf : CImageOptions
    {
        public CImageLoadOptionsPdf() { }

        public CImageLoadOptionsPdf(uint pageIndex, bool renderAnnotations)
        {
            PageIndex = pageIndex;
            RenderAnnotations = renderAnnotations;
        }

        public uint PageIndex { get; set; }
        public bool RenderAnnotations { get; set; }
        public string OpenPassword { get; set; }
    }

    /// <summary>The page size and resolution limits of the engine.</summary>
    public static class CImageLimits
    {
        public const uint MinResolution = 50;
        public const uint MaxResolution = 1200;
        public const uint MaxPageDimension = 32000;
        public const ulong ImageMaxSize = 32000UL * 32000UL;

        public static bool CheckPageResolution(uint resolution)
        {
            return resolution >= MinResolution && resolution <= MaxResolution;
        }

        public static bool CheckPageLimits(uint width, uint height)
        {
            return width > 0 && height > 0 && width <= MaxPageDimension && height <= MaxPageDimension;
        }
    }
}
