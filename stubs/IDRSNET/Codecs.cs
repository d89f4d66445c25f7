// Stand-in for the outside OCR/imaging SDK "IDRSNET": the file readers and writers behind CImage
// (LibTiff.NET for TIFF, System.Drawing for JPEG/PNG/BMP/GIF, PDFsharp for a PDF's page count,
// poppler's pdftoppm for its pages).
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using BitMiracle.LibTiff.Classic;

namespace IDRSNET
{
    internal static class ImageFile
    {
        internal enum Kind { Tiff, Pdf, Other }

        internal static Kind Detect(string path)
        {
            var head = new byte[4];
            using (var s = File.OpenRead(path))
                s.Read(head, 0, 4);
            if ((head[0] == 'I' && head[1] == 'I' && head[2] == 42) || (head[0] == 'M' && head[1] == 'M' && head[3] == 42))
                return Kind.Tiff;
            if (head[0] == '%' && head[1] == 'P' && head[2] == 'D' && head[3] == 'F')
                return Kind.Pdf;
            return Kind.Other;
        }
    }

    internal static class PdfFile
    {
        internal static uint PageCount(string path, string password)
        {
            try
            {
                using (var doc = string.IsNullOrEmpty(password)
                    ? PdfSharp.Pdf.IO.PdfReader.Open(path, PdfSharp.Pdf.IO.PdfDocumentOpenMode.InformationOnly)
                    : PdfSharp.Pdf.IO.PdfReader.Open(path, password, PdfSharp.Pdf.IO.PdfDocumentOpenMode.InformationOnly))
                    return (uint)doc.PageCount;
            }
            catch (Exception e)
            {
                throw new CIDRSException(0x201, "Cannot open PDF " + path + ": " + e.Message, null, 0, e);
            }
        }

        /// <summary>
        /// Loads page (from 0) as poppler's pdftoppm renders it (as shown, after its rotation,
        /// annotations drawn or hidden) in colour at 200 dpi.
        /// </summary>
        internal static void Load(CImage image, string path, uint page, string password, bool annotations)
        {
            var png = Path.GetTempFileName();
            try
            {
                string error;
                if (Tool.Run("pdftoppm", string.Format("-f {0} -l {0} -r 200 -png -singlefile{1}{2} \"{3}\" \"{4}\"", page + 1,
                    annotations ? "" : " -hide-annotations", string.IsNullOrEmpty(password) ? "" : " -upw \"" + password + "\"", path, png), out error) == null)
                    throw new CIDRSException(0x201, "Cannot open page " + page + " of PDF " + path + ": " + error);
                DrawingFile.Load(image, png + ".png", 0);
                image.Resolution = 200;
            }
            finally
            {
                File.Delete(png);
                File.Delete(png + ".png");
            }
        }
    }

    internal static class TiffFile
    {
        static TiffFile()
        {
            // LibTiff reports unknown tags and similar trifles on the console; keep them quiet.
            Tiff.SetErrorHandler(new QuietHandler());
        }

        private class QuietHandler : TiffErrorHandler
        {
            public override void WarningHandler(Tiff tif, string method, string format, params object[] args) { }
            public override void WarningHandlerExt(Tiff tif, object clientData, string method, string format, params object[] args) { }
        }

        internal static uint PageCount(string path)
        {
            using (var tif = Open(path, "r"))
                return (uint)tif.NumberOfDirectories();
        }

        private static Tiff Open(string path, string mode)
        {
            var tif = Tiff.Open(path, mode);
            if (tif == null) throw new CIDRSException(3, "Cannot open TIFF file " + path);
            return tif;
        }

        private static int Int(Tiff tif, TiffTag tag, int fallback)
        {
            var v = tif.GetField(tag);
            return v == null ? fallback : v[0].ToInt();
        }

        internal static void Load(CImage image, string path, uint page)
        {
            using (var tif = Open(path, "r"))
            {
                if (page >= tif.NumberOfDirectories() || !tif.SetDirectory((short)page))
                    throw new CIDRSException(4, "Page " + page + " not found in " + path);
                int w = Int(tif, TiffTag.IMAGEWIDTH, 0), h = Int(tif, TiffTag.IMAGELENGTH, 0);
                int bps = Int(tif, TiffTag.BITSPERSAMPLE, 1), spp = Int(tif, TiffTag.SAMPLESPERPIXEL, 1);
                var photo = (Photometric)Int(tif, TiffTag.PHOTOMETRIC, (int)Photometric.MINISWHITE);
                var comp = (Compression)Int(tif, TiffTag.COMPRESSION, (int)Compression.NONE);
                var resolution = 0u;
                var xres = tif.GetField(TiffTag.XRESOLUTION);
                if (xres != null)
                {
                    var r = xres[0].ToFloat();
                    if ((ResUnit)Int(tif, TiffTag.RESOLUTIONUNIT, (int)ResUnit.INCH) == ResUnit.CENTIMETER) r *= 2.54f;
                    resolution = (uint)Math.Round(r);
                }

                ColorMode mode;
                byte[] buffer;
                if (spp == 1 && (bps == 1 || bps == 8) && (photo == Photometric.MINISWHITE || photo == Photometric.MINISBLACK))
                {
                    mode = bps == 1 ? ColorMode.BlackWhite_1 : ColorMode.GrayScale_8;
                    var stride = (int)CImage.Stride((uint)w, mode);
                    buffer = new byte[stride * h];
                    var line = new byte[Math.Max(tif.ScanlineSize(), stride)];
                    var rowBytes = bps == 1 ? (w + 7) / 8 : w;
                    // The buffer wants a set bit for black (1 bpp) and 255 for white (8 bpp).
                    var invert = bps == 1 ? photo == Photometric.MINISBLACK : photo == Photometric.MINISWHITE;
                    for (int y = 0; y < h; y++)
                    {
                        tif.ReadScanline(line, y);
                        for (int i = 0; i < rowBytes; i++)
                            buffer[y * stride + i] = invert ? (byte)~line[i] : line[i];
                    }
                    if (bps == 1 && (w & 7) != 0)
                        for (int y = 0; y < h; y++) buffer[y * stride + rowBytes - 1] &= (byte)(0xFF << (8 - (w & 7)));
                }
                else
                {
                    mode = ColorMode.Color_24;
                    var raster = new int[w * h];
                    if (!tif.ReadRGBAImageOriented(w, h, raster, Orientation.TOPLEFT))
                        throw new CIDRSException(5, "Cannot decode TIFF page " + page + " of " + path);
                    buffer = new byte[3 * w * h];
                    for (int i = 0; i < raster.Length; i++)
                    {
                        buffer[3 * i] = (byte)Tiff.GetR(raster[i]);
                        buffer[3 * i + 1] = (byte)Tiff.GetG(raster[i]);
                        buffer[3 * i + 2] = (byte)Tiff.GetB(raster[i]);
                    }
                }
                image.Set((uint)w, (uint)h, mode, resolution, buffer);
                image.SourceCompression = FromTiff(comp);
            }
        }

        private static TiffCompression FromTiff(Compression c)
        {
            switch (c)
            {
                case Compression.CCITTFAX4: return TiffCompression.Group4;
                case Compression.CCITTFAX3: return TiffCompression.Group3;
                case Compression.CCITTRLE: return TiffCompression.CcittRle;
                case Compression.CCITTRLEW: return TiffCompression.CcittRleW;
                case Compression.LZW: return TiffCompression.Lzw;
                case Compression.JPEG: return TiffCompression.Jpeg;
                case Compression.OJPEG: return TiffCompression.OldJpeg;
                case Compression.PACKBITS: return TiffCompression.PackBits;
                case Compression.DEFLATE:
                case Compression.ADOBE_DEFLATE: return TiffCompression.Deflate;
                default: return TiffCompression.None;
            }
        }

        /// <summary>
        /// Writes the image as one TIFF page; colour and grey images take colorCompression,
        /// black-and-white ones bitonalCompression. A compression that does not fit the bit depth
        /// (CCITT on colour, JPEG on 1 bpp) falls back to LZW or Group 4.
        /// </summary>
        internal static void Save(CImage image, string path, TiffCompression colorCompression, TiffCompression bitonalCompression, bool append, int jpegQuality)
        {
            var bitonal = image.ColorMode == ColorMode.BlackWhite_1;
            var wanted = bitonal ? bitonalCompression : colorCompression;
            if (wanted == TiffCompression.Source)
                wanted = image.SourceCompression != TiffCompression.Source ? image.SourceCompression : bitonal ? TiffCompression.Group4 : TiffCompression.Lzw;
            var comp = ToTiff(wanted);
            var ccitt = comp == Compression.CCITTFAX4 || comp == Compression.CCITTFAX3 || comp == Compression.CCITTRLE || comp == Compression.CCITTRLEW;
            if (!bitonal && ccitt) comp = Compression.LZW;
            if (bitonal && (comp == Compression.JPEG || comp == Compression.OJPEG)) comp = Compression.CCITTFAX4;
            if (comp == Compression.OJPEG) comp = Compression.JPEG;

            using (var tif = Open(path, append && File.Exists(path) ? "a" : "w"))
            {
                int w = (int)image.Width, h = (int)image.Height;
                tif.SetField(TiffTag.IMAGEWIDTH, w);
                tif.SetField(TiffTag.IMAGELENGTH, h);
                tif.SetField(TiffTag.BITSPERSAMPLE, bitonal ? 1 : 8);
                tif.SetField(TiffTag.SAMPLESPERPIXEL, image.ColorMode == ColorMode.Color_24 ? 3 : 1);
                tif.SetField(TiffTag.PHOTOMETRIC, bitonal ? Photometric.MINISWHITE : image.ColorMode == ColorMode.GrayScale_8 ? Photometric.MINISBLACK : Photometric.RGB);
                tif.SetField(TiffTag.PLANARCONFIG, PlanarConfig.CONTIG);
                tif.SetField(TiffTag.ORIENTATION, Orientation.TOPLEFT);
                tif.SetField(TiffTag.COMPRESSION, comp);
                if (comp == Compression.JPEG)
                {
                    tif.SetField(TiffTag.JPEGQUALITY, Math.Max(1, Math.Min(100, jpegQuality)));
                    tif.SetField(TiffTag.ROWSPERSTRIP, 16);
                }
                else
                    tif.SetField(TiffTag.ROWSPERSTRIP, bitonal && ccitt ? h : tif.DefaultStripSize(0));
                if (image.Resolution > 0)
                {
                    tif.SetField(TiffTag.XRESOLUTION, (float)image.Resolution);
                    tif.SetField(TiffTag.YRESOLUTION, (float)image.Resolution);
                    tif.SetField(TiffTag.RESOLUTIONUNIT, ResUnit.INCH);
                }
                if (append)
                    tif.SetField(TiffTag.SUBFILETYPE, FileType.PAGE);

                var stride = (int)image.ByteWidth;
                var rowBytes = bitonal ? (w + 7) / 8 : stride;
                var line = new byte[rowBytes];
                var buffer = image.ImagePixels.PixelsBuffer;
                for (int y = 0; y < h; y++)
                {
                    Buffer.BlockCopy(buffer, y * stride, line, 0, rowBytes);
                    if (!tif.WriteScanline(line, y))
                        throw new CIDRSException(6, "Cannot write TIFF file " + path);
                }
                tif.WriteDirectory();
            }
        }

        private static Compression ToTiff(TiffCompression c)
        {
            switch (c)
            {
                case TiffCompression.CcittRle: return Compression.CCITTRLE;
                case TiffCompression.Group3: return Compression.CCITTFAX3;
                case TiffCompression.Group4: return Compression.CCITTFAX4;
                case TiffCompression.Lzw: return Compression.LZW;
                case TiffCompression.OldJpeg:
                case TiffCompression.Jpeg: return Compression.JPEG;
                case TiffCompression.Deflate:
                case TiffCompression.Lzma: return Compression.ADOBE_DEFLATE;
                case TiffCompression.CcittRleW: return Compression.CCITTRLEW;
                case TiffCompression.PackBits: return Compression.PACKBITS;
                default: return Compression.NONE;
            }
        }
    }

    /// <summary>JPEG, PNG, BMP and GIF through System.Drawing, read and written through managed
    /// file streams (GDI+ takes no backslash path under MONO_IOMAP).</summary>
    internal static class DrawingFile
    {
        internal static void Load(CImage image, string path, uint page)
        {
            using (var stream = File.OpenRead(path))
            using (var bitmap = new Bitmap(stream))
            {
                if (page > 0)
                {
                    var frames = bitmap.GetFrameCount(FrameDimension.Page);
                    if (page >= frames) throw new CIDRSException(4, "Page " + page + " not found in " + path);
                    bitmap.SelectActiveFrame(FrameDimension.Page, (int)page);
                }
                FromBitmap(image, bitmap);
            }
        }

        internal static void FromBitmap(CImage image, Bitmap bitmap)
        {
            int w = bitmap.Width, h = bitmap.Height;
            var resolution = (uint)Math.Round(bitmap.HorizontalResolution);
            var palette = (bitmap.PixelFormat & PixelFormat.Indexed) != 0 ? bitmap.Palette.Entries : new Color[0];
            if (bitmap.PixelFormat == PixelFormat.Format1bppIndexed && palette.Length == 2)
            {
                var stride = (int)CImage.Stride((uint)w, ColorMode.BlackWhite_1);
                var buffer = new byte[stride * h];
                var data = bitmap.LockBits(new Rectangle(0, 0, w, h), ImageLockMode.ReadOnly, PixelFormat.Format1bppIndexed);
                try
                {
                    var row = new byte[Math.Abs(data.Stride)];
                    // Index 1 darker than index 0 means a set bit is black already.
                    var setIsBlack = palette[1].GetBrightness() < palette[0].GetBrightness();
                    for (int y = 0; y < h; y++)
                    {
                        Marshal.Copy(data.Scan0 + y * data.Stride, row, 0, row.Length);
                        for (int i = 0; i < (w + 7) / 8; i++)
                            buffer[y * stride + i] = setIsBlack ? row[i] : (byte)~row[i];
                    }
                    if ((w & 7) != 0)
                        for (int y = 0; y < h; y++) buffer[y * stride + (w + 7) / 8 - 1] &= (byte)(0xFF << (8 - (w & 7)));
                }
                finally { bitmap.UnlockBits(data); }
                image.Set((uint)w, (uint)h, ColorMode.BlackWhite_1, resolution, buffer);
                return;
            }

            var grey = bitmap.PixelFormat == PixelFormat.Format8bppIndexed && palette.Length > 0 && palette.All(c => c.R == c.G && c.G == c.B);
            var rgb = new byte[3 * w * h];
            using (var copy = new Bitmap(w, h, PixelFormat.Format24bppRgb))
            {
                using (var g = Graphics.FromImage(copy))
                {
                    g.Clear(Color.White);
                    g.DrawImage(bitmap, new Rectangle(0, 0, w, h));
                }
                var data = copy.LockBits(new Rectangle(0, 0, w, h), ImageLockMode.ReadOnly, PixelFormat.Format24bppRgb);
                try
                {
                    var row = new byte[Math.Abs(data.Stride)];
                    for (int y = 0; y < h; y++)
                    {
                        Marshal.Copy(data.Scan0 + y * data.Stride, row, 0, row.Length);
                        for (int x = 0; x < w; x++)
                        {
                            rgb[3 * (y * w + x)] = row[3 * x + 2];
                            rgb[3 * (y * w + x) + 1] = row[3 * x + 1];
                            rgb[3 * (y * w + x) + 2] = row[3 * x];
                        }
                    }
                }
                finally { copy.UnlockBits(data); }
            }
            if (grey)
            {
                var buffer = new byte[w * h];
                for (int i = 0; i < buffer.Length; i++) buffer[i] = rgb[3 * i];
                image.Set((uint)w, (uint)h, ColorMode.GrayScale_8, resolution, buffer);
            }
            else
                image.Set((uint)w, (uint)h, ColorMode.Color_24, resolution, rgb);
        }

        /// <summary>A 24 bpp copy of the image (1 and 8 bpp are expanded).</summary>
        internal static Bitmap ToBitmap(CImage image)
        {
            int w = (int)image.Width, h = (int)image.Height;
            var bitmap = new Bitmap(w, h, PixelFormat.Format24bppRgb);
            if (image.Resolution > 0) bitmap.SetResolution(image.Resolution, image.Resolution);
            var data = bitmap.LockBits(new Rectangle(0, 0, w, h), ImageLockMode.WriteOnly, PixelFormat.Format24bppRgb);
            try
            {
                var row = new byte[Math.Abs(data.Stride)];
                for (int y = 0; y < h; y++)
                {
                    for (int x = 0; x < w; x++)
                    {
                        byte r, g, b;
                        image.GetRgb(x, y, out r, out g, out b);
                        row[3 * x] = b; row[3 * x + 1] = g; row[3 * x + 2] = r;
                    }
                    Marshal.Copy(row, 0, data.Scan0 + y * data.Stride, row.Length);
                }
            }
            finally { bitmap.UnlockBits(data); }
            return bitmap;
        }

        internal static void Save(CImage image, string path, ImageFormat format, int jpegQuality)
        {
            using (var stream = File.Create(path))
            using (var bitmap = ToBitmap(image))
            {
                if (format == ImageFormat.Jpeg)
                {
                    var codec = ImageCodecInfo.GetImageEncoders().First(c => c.FormatID == System.Drawing.Imaging.ImageFormat.Jpeg.Guid);
                    using (var parameters = new EncoderParameters(1))
                    {
                        parameters.Param[0] = new EncoderParameter(Encoder.Quality, (long)Math.Max(1, Math.Min(100, jpegQuality)));
                        bitmap.Save(stream, codec, parameters);
                    }
                    // Mono's encoder leaves the JFIF density at 1:1 without unit: the resolution goes there.
                    var head = new byte[13];
                    stream.Position = 0;
                    if (image.Resolution > 0 && stream.Read(head, 0, 13) == 13 && head[6] == 'J' && head[7] == 'F' && head[8] == 'I' && head[9] == 'F')
                        stream.Write(new byte[] { 1, (byte)(image.Resolution >> 8), (byte)image.Resolution, (byte)(image.Resolution >> 8), (byte)image.Resolution }, 0, 5);
                }
                else
                    bitmap.Save(stream, format == ImageFormat.Png ? System.Drawing.Imaging.ImageFormat.Png : System.Drawing.Imaging.ImageFormat.Bmp);
            }
        }
    }
}
