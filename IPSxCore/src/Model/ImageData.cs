/*
 * Decodes image files or OCR engine images into one GDI+ bitmap held by the instance, changes it,
 * and writes it to a file or copies it into a new engine image. Every loader first calls Unload
 * and then SetBitmap, which stores the bitmap with its depth d and its ImageType. SaveImage
 * decides by d, and CreateIdrsImage by d and the pixel format, whether the pixels go out as
 * bitonal, grey or colour. Split saves two temporary halves made by Part; Merge loads two files
 * into temporaries and replaces this instance's bitmap with their combination. The default JPEG
 * quality is static, so it is shared by every instance.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using IDRSNET;
using ColorMode = IDRSNET.ColorMode;

namespace IPSxCore
{
    /// <summary>
    /// Decoded pixels of an image file, for the operations done outside the OCR engine: decoding
    /// with rotation and crop, saving with a quality, brightness/contrast, splitting a sheet in two
    /// and merging two sides in one image.
    /// </summary>
    public class ImageData
    {
        /// <summary>
        /// Used by SaveImage when the caller's quality is outside 1-100; it is changed only through
        /// SetDefaultJpegQuality, which does not check the value.
        /// </summary>
        private static int _defaultJpegQuality = 80;

        /// <summary>
        /// Null when nothing is loaded; then w, h and Resolution read 0 and the operations return
        /// false or do nothing.
        /// </summary>
        private Bitmap _bitmap;

        public static void SetDefaultJpegQuality(int value)
        {
            _defaultJpegQuality = value;
        }

        /// <summary>Width in pixels.</summary>
        public int w => _bitmap?.Width ?? 0;

        /// <summary>Height in pixels.</summary>
        public int h => _bitmap?.Height ?? 0;

        /// <summary>Depth in bits per pixel.</summary>
        public int d { get; private set; }

        /// <summary>
        /// Set by SetBitmap from the depth: 1 gives Bitonal, 2, 4 and 8 give the grey types, and
        /// any other depth, 32 for example, gives Rgb24.
        /// </summary>
        public ImageType ImageType { get; set; }

        /// <summary>
        /// Only the horizontal DPI; CreateIdrsImage rounds it to give the engine image one
        /// resolution for both axes.
        /// </summary>
        public float Resolution => _bitmap?.HorizontalResolution ?? 0;

        #region Loading

        public bool LoadImage(string path) => LoadImage(path, DecodeOptions.Default);

        /// <summary>
        /// Decodes a file (the page of a multipage TIFF the options give), turned and cropped as
        /// the options say.
        /// </summary>
        public bool LoadImage(string path, DecodeOptions options)
        {
            // The old bitmap is released first, so a failed load leaves the instance empty rather
            // than holding the previous image.
            Unload();
            if (string.IsNullOrEmpty(path) || !File.Exists(path))
                return false;
            try
            {
                // GDI+ needs the source stream open while the image lives; reading the bytes first
                // keeps the file itself closed, and the copy made by new Bitmap lets the stream be
                // disposed at the end of the block.
                using (var stream = new MemoryStream(File.ReadAllBytes(path)))
                using (var source = System.Drawing.Image.FromStream(stream))
                {
                    // The depth is taken before a frame is selected, so it is the depth of the
                    // first frame.
                    var depth = System.Drawing.Image.GetPixelFormatSize(source.PixelFormat);
                    // Page 0 is the first frame and needs no selection; a page at or past the
                    // frame count fails, e.g. Page 3 of a 3-page TIFF.
                    if (options != null && options.Page > 0)
                    {
                        var frames = source.GetFrameCount(FrameDimension.Page);
                        if (options.Page >= frames)
                            return false;
                        source.SelectActiveFrame(FrameDimension.Page, options.Page);
                    }
                    SetBitmap(new Bitmap(source), depth);
                    // Carries the source's DPI over to the copy, so Resolution and the saved file
                    // keep the scan resolution.
                    _bitmap.SetResolution(source.HorizontalResolution, source.VerticalResolution);
                }
                // Rotation and crop run after the copy, on the bitmap the instance owns.
                if (options != null)
                    Apply(options);
                return true;
            }
            catch (Exception e)
            {
                Log.TraceException(e);
                Unload();
                return false;
            }
        }

        /// <summary>
        /// Takes the pixels of an OCR engine image.
        /// </summary>
        public bool LoadImage(CImage image)
        {
            Unload();
            if (image == null || image.Width == 0 || image.Height == 0)
                return false;
            // Every colour mode is expanded into a 24-bit bitmap, while the engine's own bits per
            // pixel is kept as d.
            var width = (int)image.Width;
            var height = (int)image.Height;
            var bitmap = new Bitmap(width, height, PixelFormat.Format24bppRgb);
            var buffer = image.ImagePixels.PixelsBuffer;
            var stride = (int)image.ByteWidth;
            var data = bitmap.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.WriteOnly, PixelFormat.Format24bppRgb);
            var row = new byte[data.Stride];
            for (var y = 0; y < height; y++)
            {
                for (var x = 0; x < width; x++)
                {
                    byte r, g, b;
                    switch (image.ColorMode)
                    {
                        case ColorMode.BlackWhite_1:
                            // Bitonal rows are packed eight pixels a byte, first pixel in the high
                            // bit; a set bit is black. For x = 10 the byte is y*stride+1 and the
                            // mask 0x80>>2 = 0x20.
                            r = g = b = (buffer[y * stride + (x >> 3)] & (0x80 >> (x & 7))) != 0 ? (byte)0 : (byte)255;
                            break;
                        case ColorMode.GrayScale_8:
                            r = g = b = buffer[y * stride + x];
                            break;
                        default:
                            // Any mode other than bitonal or grey is read as three bytes per pixel
                            // in red, green, blue order.
                            r = buffer[y * stride + 3 * x];
                            g = buffer[y * stride + 3 * x + 1];
                            b = buffer[y * stride + 3 * x + 2];
                            break;
                    }
                    // GDI+ stores 24-bit pixels blue first, so the channels are written in
                    // reverse.
                    row[3 * x] = b;
                    row[3 * x + 1] = g;
                    row[3 * x + 2] = r;
                }
                // Whole rows are copied because the bitmap's stride can be wider than 3*width.
                Marshal.Copy(row, 0, data.Scan0 + y * data.Stride, data.Stride);
            }
            bitmap.UnlockBits(data);
            bitmap.SetResolution(image.Resolution, image.Resolution);
            SetBitmap(bitmap, (int)image.BitsPerPixel);
            return true;
        }

        private void SetBitmap(Bitmap bitmap, int depth)
        {
            _bitmap = bitmap;
            d = depth;
            // Keeps d and ImageType in step; both are reset only here and in Unload.
            ImageType = depth == 1 ? ImageType.Bitonal : depth == 2 ? ImageType.Gray2 : depth == 4 ? ImageType.Gray4 : depth == 8 ? ImageType.Gray8 : ImageType.Rgb24;
        }

        private void Apply(DecodeOptions options)
        {
            // The quarter turns are the low two bits of the flags (DecodeOptions.Orientation);
            // they are read there so the decoding does not need PresentationCore.
            switch ((int)options.Flags & 3)
            {
                // Each case is a quarter turn clockwise; RotateFlip swaps w and h for 90 and 270,
                // and the crop below uses the turned size.
                case 1:
                    _bitmap.RotateFlip(RotateFlipType.Rotate90FlipNone);
                    break;
                case 2:
                    _bitmap.RotateFlip(RotateFlipType.Rotate180FlipNone);
                    break;
                case 3:
                    _bitmap.RotateFlip(RotateFlipType.Rotate270FlipNone);
                    break;
            }
            // With neither a crop nor the percent flag the image is only turned.
            if (!options.HasCrop() && (options.Flags & DecodeFlags.CropInPercent) == 0)
                return;
            var crop = options.Crop;
            Rectangle area;
            if ((options.Flags & DecodeFlags.CropInPercent) != 0)
            {
                // Right and bottom hold the negated margins: 10 crops 10% on every side.
                var left = w * crop.left / 100;
                var top = h * crop.top / 100;
                var right = w - w * -crop.right / 100;
                var bottom = h - h * -crop.bottom / 100;
                area = Rectangle.FromLTRB(left, top, right, bottom);
            }
            else
                area = Rectangle.FromLTRB(crop.left, crop.top, crop.right, crop.bottom);
            // A crop that reaches outside the image is clipped to it; if nothing is left the image
            // stays uncropped.
            area.Intersect(new Rectangle(0, 0, w, h));
            if (area.Width <= 0 || area.Height <= 0)
                return;
            // The clone keeps the pixel format, so d still describes the cropped bitmap.
            var cropped = _bitmap.Clone(area, _bitmap.PixelFormat);
            _bitmap.Dispose();
            _bitmap = cropped;
        }

        public void Unload()
        {
            _bitmap?.Dispose();
            _bitmap = null;
            d = 0;
        }

        #endregion

        #region Saving

        public bool SaveImage(string path) => SaveImage(path, _defaultJpegQuality, 0);

        /// <summary>
        /// Writes the pixels to a file in the format its extension names; JPEG takes the quality
        /// (0-100), 1-bit images are written as bitonal TIFF.
        /// </summary>
        public bool SaveImage(string path, int quality, int param)
        {
            if (_bitmap == null || string.IsNullOrEmpty(path))
                return false;
            try
            {
                // Example: 0 or 150 is replaced by the default, 80 unless SetDefaultJpegQuality
                // changed it.
                if (quality <= 0 || quality > 100)
                    quality = _defaultJpegQuality;
                FileIO.TryWrite(path);
                // The extension alone picks the format; anything not listed, .tif or none at all
                // included, is written as TIFF.
                switch (System.IO.Path.GetExtension(path).ToLowerInvariant())
                {
                    case ".jpg":
                    case ".jpeg":
                        Save(_bitmap, path, ImageFormat.Jpeg, new EncoderParameter(System.Drawing.Imaging.Encoder.Quality, (long)quality));
                        break;
                    case ".png":
                        _bitmap.Save(path, System.Drawing.Imaging.ImageFormat.Png);
                        break;
                    case ".bmp":
                        _bitmap.Save(path, System.Drawing.Imaging.ImageFormat.Bmp);
                        break;
                    case ".gif":
                        _bitmap.Save(path, System.Drawing.Imaging.ImageFormat.Gif);
                        break;
                    default:
                        // CCITT group 4 compression needs a 1-bit indexed bitmap, so a bitonal
                        // image, which may be held as 24 or 32 bits, is converted first; other
                        // depths use LZW.
                        if (d == 1)
                        {
                            using (var bitonal = ToBitonal(_bitmap))
                                Save(bitonal, path, ImageFormat.Tiff, new EncoderParameter(System.Drawing.Imaging.Encoder.Compression, (long)EncoderValue.CompressionCCITT4));
                        }
                        else
                            Save(_bitmap, path, ImageFormat.Tiff, new EncoderParameter(System.Drawing.Imaging.Encoder.Compression, (long)EncoderValue.CompressionLZW));
                        break;
                }
                return true;
            }
            catch (Exception e)
            {
                Log.TraceException(e);
                return false;
            }
        }

        /// <summary>
        /// Shadows System.Drawing.Imaging.ImageFormat inside the class, which is why the GDI+
        /// formats are written with their full names.
        /// </summary>
        private enum ImageFormat { Jpeg, Tiff }

        private static void Save(Bitmap bitmap, string path, ImageFormat format, EncoderParameter parameter)
        {
            var mime = format == ImageFormat.Jpeg ? "image/jpeg" : "image/tiff";
            // The encoder is found by MIME type so the quality or compression parameter can be
            // passed; if none is found the file is saved with that format's default settings.
            var codec = ImageCodecInfo.GetImageEncoders().FirstOrDefault(c => c.MimeType == mime);
            var parameters = new EncoderParameters(1);
            parameters.Param[0] = parameter;
            if (codec != null)
                bitmap.Save(path, codec, parameters);
            else
                bitmap.Save(path, format == ImageFormat.Jpeg ? System.Drawing.Imaging.ImageFormat.Jpeg : System.Drawing.Imaging.ImageFormat.Tiff);
        }

        private static Bitmap ToBitonal(Bitmap source)
        {
            var width = source.Width;
            var height = source.Height;
            var result = new Bitmap(width, height, PixelFormat.Format1bppIndexed);
            result.SetResolution(source.HorizontalResolution, source.VerticalResolution);
            var data = result.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.WriteOnly, PixelFormat.Format1bppIndexed);
            var row = new byte[data.Stride];
            for (var y = 0; y < height; y++)
            {
                // Bits are set with OR, so each row buffer is cleared before it is filled.
                Array.Clear(row, 0, row.Length);
                for (var x = 0; x < width; x++)
                    if (source.GetPixel(x, y).GetBrightness() >= 0.5f)
                        row[x >> 3] |= (byte)(0x80 >> (x & 7));
                Marshal.Copy(row, 0, data.Scan0 + y * data.Stride, data.Stride);
            }
            result.UnlockBits(data);
            return result;
        }

        /// <summary>
        /// The pixels as an OCR engine image.
        /// </summary>
        public CImage CreateIdrsImage()
        {
            if (_bitmap == null)
                return null;
            // Bitonal when d is 1, grey only for an 8-bit image whose pixel format is indexed or
            // 16-bit grey, and 24-bit colour otherwise.
            var mode = d == 1 ? ColorMode.BlackWhite_1 : d == 8 && IsGray() ? ColorMode.GrayScale_8 : ColorMode.Color_24;
            var image = new CImage(Idrs.Instance, (uint)w, (uint)h, mode, (uint)Math.Round(Resolution));
            var buffer = image.ImagePixels.PixelsBuffer;
            var stride = (int)image.ByteWidth;
            using (var rgb = new Bitmap(w, h, PixelFormat.Format24bppRgb))
            {
                // Drawing into a 24-bit copy gives one blue-first layout to read, whatever format
                // the source is held in.
                using (var g = Graphics.FromImage(rgb))
                    g.DrawImage(_bitmap, 0, 0, w, h);
                var data = rgb.LockBits(new Rectangle(0, 0, w, h), ImageLockMode.ReadOnly, PixelFormat.Format24bppRgb);
                var row = new byte[data.Stride];
                for (var y = 0; y < h; y++)
                {
                    Marshal.Copy(data.Scan0 + y * data.Stride, row, 0, data.Stride);
                    for (var x = 0; x < w; x++)
                    {
                        var b = row[3 * x];
                        var gr = row[3 * x + 1];
                        var r = row[3 * x + 2];
                        switch (mode)
                        {
                            case ColorMode.BlackWhite_1:
                                // Dark pixels set their bit: pure red (255, 0, 0) weighs
                                // 255*299/1000 = 76, below 128, so it becomes black.
                                if ((r * 299 + gr * 587 + b * 114) / 1000 < 128)
                                    buffer[y * stride + (x >> 3)] |= (byte)(0x80 >> (x & 7));
                                break;
                            case ColorMode.GrayScale_8:
                                buffer[y * stride + x] = (byte)((r * 299 + gr * 587 + b * 114) / 1000);
                                break;
                            default:
                                // The engine buffer takes red first, the order LoadImage(CImage)
                                // reads it back in.
                                buffer[y * stride + 3 * x] = r;
                                buffer[y * stride + 3 * x + 1] = gr;
                                buffer[y * stride + 3 * x + 2] = b;
                                break;
                        }
                    }
                }
                rgb.UnlockBits(data);
            }
            return image;
        }

        /// <summary>
        /// Tells an 8-bit indexed or 16-bit grey image from other 8-bit images for CreateIdrsImage.
        /// </summary>
        private bool IsGray() => (_bitmap.PixelFormat & PixelFormat.Indexed) != 0 || _bitmap.PixelFormat == PixelFormat.Format16bppGrayScale;

        #endregion

        #region Operations

        /// <summary>
        /// Contrast (1: unchanged) and brightness (0: unchanged, -1..1) applied to every pixel.
        /// </summary>
        public void Adjust(float contrast, float brightness)
        {
            if (_bitmap == null)
                return;
            // The offset keeps mid-grey fixed when only contrast changes: contrast 1.5 gives t =
            // -0.25, and 0.5*1.5 - 0.25 = 0.5; brightness shifts every channel by its value.
            var t = (1f - contrast) / 2f + brightness;
            var matrix = new ColorMatrix(new[]
            {
                new[] { contrast, 0f, 0f, 0f, 0f },
                new[] { 0f, contrast, 0f, 0f, 0f },
                new[] { 0f, 0f, contrast, 0f, 0f },
                new[] { 0f, 0f, 0f, 1f, 0f },
                new[] { t, t, t, 0f, 1f }
            });
            var result = new Bitmap(w, h, PixelFormat.Format24bppRgb);
            result.SetResolution(_bitmap.HorizontalResolution, _bitmap.VerticalResolution);
            using (var attributes = new ImageAttributes())
            using (var g = Graphics.FromImage(result))
            {
                attributes.SetColorMatrix(matrix);
                g.DrawImage(_bitmap, new Rectangle(0, 0, w, h), 0, 0, w, h, GraphicsUnit.Pixel, attributes);
            }
            // The result is drawn in 24-bit colour and can hold greys, so a bitonal image is
            // marked 24-bit and SaveImage will not threshold it back to a CCITT TIFF.
            var depth = d == 1 ? 24 : d;
            _bitmap.Dispose();
            SetBitmap(result, depth);
        }

        /// <summary>
        /// Cuts the image in two halves written to <paramref name="split1"/> and
        /// <paramref name="split2"/>: left and right for a vertical cut, top and bottom for a
        /// horizontal one (Auto: across the longer side); a folded sheet has its second half upside
        /// down.
        /// </summary>
        public bool Split(string split1, string split2, Arrangement mode)
        {
            if (_bitmap == null)
                return false;
            // Auto cuts a landscape image (wider than high) vertically and anything else
            // horizontally.
            var vertical = mode == Arrangement.SplitVertically || mode == Arrangement.SplitAuto && w > h;
            Rectangle first, second;
            if (vertical)
            {
                // The second half takes the odd pixel: w = 1001 gives halves 500 and 501 wide.
                first = new Rectangle(0, 0, w / 2, h);
                second = new Rectangle(w / 2, 0, w - w / 2, h);
            }
            else
            {
                first = new Rectangle(0, 0, w, h / 2);
                second = new Rectangle(0, h / 2, w, h - h / 2);
            }
            var part1 = Part(first);
            var part2 = Part(second);
            try
            {
                // A fold is also cut horizontally, since it is neither a vertical split nor Auto,
                // so the upside-down half is the bottom one.
                if (mode == Arrangement.FoldHorizontally)
                    part2._bitmap.RotateFlip(RotateFlipType.Rotate180FlipNone);
                // Both halves are saved with the default quality and a format from each path's
                // extension; the second is not written if the first fails.
                return part1.SaveImage(split1) && part2.SaveImage(split2);
            }
            finally
            {
                // The halves are temporary and released whether saving succeeded or threw; this
                // image is left unchanged.
                part1.Unload();
                part2.Unload();
            }
        }

        private ImageData Part(Rectangle area)
        {
            var part = new ImageData();
            // Each part keeps the source's depth, so a bitonal sheet gives bitonal halves.
            part.SetBitmap(_bitmap.Clone(area, _bitmap.PixelFormat), d);
            return part;
        }

        /// <summary>
        /// Puts two images in one: side by side (horizontally) or one above the other
        /// (vertically); Auto puts portrait sides side by side.
        /// </summary>
        public bool Merge(string merge1, string merge2, Arrangement mode, DecodeOptions options)
        {
            var first = new ImageData();
            var second = new ImageData();
            try
            {
                // Both files are decoded with the same rotation and crop; if either fails, this
                // image is left as it was.
                if (!first.LoadImage(merge1, options) || !second.LoadImage(merge2, options))
                    return false;
                // Auto puts the sides next to each other when the first one is portrait or square.
                var horizontal = mode == Arrangement.MergeHorizontally || mode == Arrangement.MergeAuto && first.h >= first.w;
                // Example: 800x1000 and 800x900 side by side give a 1600x1000 image; the 100 rows
                // below the shorter side stay white from the Clear.
                var width = horizontal ? first.w + second.w : Math.Max(first.w, second.w);
                var height = horizontal ? Math.Max(first.h, second.h) : first.h + second.h;
                var result = new Bitmap(width, height, PixelFormat.Format24bppRgb);
                // The merged image takes the first side's resolution.
                result.SetResolution(first._bitmap.HorizontalResolution, first._bitmap.VerticalResolution);
                using (var g = Graphics.FromImage(result))
                {
                    g.Clear(System.Drawing.Color.White);
                    g.DrawImage(first._bitmap, 0, 0, first.w, first.h);
                    if (horizontal)
                        g.DrawImage(second._bitmap, first.w, 0, second.w, second.h);
                    else
                        g.DrawImage(second._bitmap, 0, first.h, second.w, second.h);
                }
                Unload();
                // Gives the result the larger of the two depths, so two bitonal sides stay bitonal
                // for saving even though the pixels are held as 24-bit.
                SetBitmap(result, Math.Max(first.d, second.d) == 1 ? 1 : Math.Max(first.d, second.d));
                return true;
            }
            finally
            {
                // The two decoded sides are released in every case; only the merged bitmap stays
                // in this instance.
                first.Unload();
                second.Unload();
            }
        }

        #endregion
    }
}
