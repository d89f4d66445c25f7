/*
 * Moves pixel data between iDRS CImage objects, WPF BitmapSource, GDI+ Bitmap and image files.
 * Saving goes either through the native IPSxImaging export, given a pinned pointer to the CImage
 * pixel buffer, or through the engine's CImageIO with up to five attempts; Dump builds a temporary
 * file name and uses the latter. The conversions share one bit convention: in 1-bit images a set
 * bit is black, which GetBitmapPixels1BppIndexed produces on import and CreateBitmapSource's
 * palette expects on display. 24-bit data is held in red-green-blue order, so GDI+ blue-green-red
 * rows are swapped on import.
 */
using System;
using System.Runtime.InteropServices;
using IDRSNET;
using IPSxCore;
using IPSxCore.iDRS;

namespace IdrsImage
{
    public static class Extensions
    {
        /// <summary>
        /// Native export working from raw geometry: bits per pixel, width, height and stride in
        /// bytes, plus resolution, a format code and two extra parameters handed through unchanged.
        /// </summary>
        [DllImport("IPSxImaging.dll", EntryPoint = "IPSxSave", CharSet = CharSet.Unicode, ExactSpelling = true)]
        static extern IntPtr Save(IntPtr buffer, string filename, int bpp, int width, int height, int stride, int resolution, int format, uint param, uint param2);

        public static int GetBpp(this CImage image)
        {
            return ImageFileFormats.GetBpp(image.ColorMode);
        }

        public static void Save(this CImage image, string path, int format, uint param = 0, uint quality = 0)
        {
            // Pinning stops the garbage collector from moving the managed pixel array while native
            // code reads it through ptr; the handle is released after the call.
            var buffer = GCHandle.Alloc(image.ImagePixels.PixelsBuffer, GCHandleType.Pinned);
            var ptr = buffer.AddrOfPinnedObject();
            var bpp = (int)image.BitsPerPixel;
            var width = (int)image.Width;
            var height = (int)image.Height;
            // ByteWidth is passed as the stride, so the native side steps from row to row by the
            // CImage's own line length in bytes.
            var stride = (int)image.ByteWidth;
            var resolution = (int)image.Resolution;

            Save(ptr, path, bpp, width, height, stride, resolution, format, param, quality);

            buffer.Free();
        }

        public static void Dump(this CImage image)
        {
            // Null or empty images are ignored, so Dump can be called on any result without
            // checks.
            if (image == null || image.Width <= 0 || image.Height == 0) return;

            bool bIsBinaryBitMap = image.BitsPerPixel > 1;
            // More than one bit per pixel goes to a .jpg and one bit to a .tif, mirroring the
            // format choice in SaveExternal; a new GUID keeps every dump name unique.
            string sPath = (bIsBinaryBitMap) ? "Dump_" + Guid.NewGuid() + ".jpg":"Dump_" + Guid.NewGuid() + ".tif";
             string sPathTemp = System.IO.Path.Combine(FileIO.GetTempPath(), sPath);
            // The path is written to the error trace before saving, so it is logged even when
            // every save attempt fails.
            Log.TraceError("Dump '" + sPathTemp + "'");

            SaveExternal(image, sPathTemp);
        }

        public static void SaveExternal(this CImage image, string path)
        {
            // Holds the latest failure and is cleared on success, so only a run where all five
            // attempts fail gets logged.
            Exception exception = null;

            using (var imageIO = new CImageIO(Idrs.Instance))
            {
                // The shared option objects at the end of the class fix TIFF compression and JPEG
                // quality for every save through this method.
                imageIO.TiffSaveOptions = TiffOptions;
                imageIO.JpegSaveOptions = JpegOptions;

                // Up to five attempts, with a 100 ms pause after each failure including the last,
                // so a total failure costs about 500 ms; the exception never reaches the caller
                // and is only logged.
                for (int i = 0; i < 5; i++)
                {
                    try
                    {
                        if (image.BitsPerPixel > 1)
                        {
                            imageIO.SaveImage(image, path, ImageFormat.Jpeg);
                        }
                        else
                        {
                            imageIO.SaveImage(image, path, ImageFormat.Tiff);
                        }

                        exception = null;
                        break;
                    }
                    catch (Exception e)
                    {
                        exception = e;
                        System.Threading.Thread.Sleep(100);
                    }
                }
            }

            if (exception != null) Log.TraceException(exception);
        }

        public static System.Windows.Media.Imaging.BitmapSource CreateBitmapSource(this CImage idrsImage)
        {
            if (idrsImage == null) return null;
            // Locks on the image instance itself, so concurrent calls on the same image run one at
            // a time, as does any other code locking that object.
            lock (idrsImage)
            {
                var colorMode = idrsImage.ColorMode;
                var width = (int)idrsImage.Width;
                var height = (int)idrsImage.Height;
                var resolution = idrsImage.Resolution;
                // ByteWidth serves as the row stride BitmapSource.Create expects, and the whole
                // PixelsBuffer is given as the source array.
                var bufferSize = (int)idrsImage.ByteWidth;

                var dpix = (double)resolution;
                var dpiy = (double)resolution;
                var pixelFormat = System.Windows.Media.PixelFormats.BlackWhite;
                System.Windows.Media.Imaging.BitmapPalette bitmapPalette = null;

                // Only 24-bit color, 8-bit gray and 1-bit black and white are mapped; any other
                // color mode returns null.
                if (colorMode == ColorMode.Color_24)
                    pixelFormat = System.Windows.Media.PixelFormats.Rgb24;
                else if (colorMode == ColorMode.GrayScale_8)
                    pixelFormat = System.Windows.Media.PixelFormats.Gray8;
                else if (colorMode == ColorMode.BlackWhite_1)
                {
                    pixelFormat = System.Windows.Media.PixelFormats.Indexed1;
                    //from System.Drawing.Imaging.PixelFormat.Format1bppIndexed, color is determined by Palette, currently XOR by 255 during this.GetBitmapPixels1BppIndexed(argBitmap, imageSize)
                    System.Windows.Media.Color[] bwPaletteColors = { System.Windows.Media.Color.FromRgb(255, 255, 255), System.Windows.Media.Color.FromRgb(0, 0, 0) };
                    // Palette index 0 is white and 1 is black, matching the layout where a set bit
                    // means black that ToCImage produces for 1-bit images.
                    bitmapPalette = new System.Windows.Media.Imaging.BitmapPalette(bwPaletteColors);
                }
                else
                    return null;

                System.Windows.Media.Imaging.BitmapSource bitmapSource = System.Windows.Media.Imaging.BitmapSource.Create(width, height, dpix, dpiy, pixelFormat, bitmapPalette, idrsImage.ImagePixels.PixelsBuffer, bufferSize);

                return bitmapSource;
            }
        }

        public static CImage ToCImage(this System.Drawing.Bitmap image)
        {
            // Only the horizontal DPI becomes the CImage resolution.
            var resolution = (uint)Math.Round(image.HorizontalResolution);
            var resDestX = (uint)Math.Round(image.VerticalResolution);
            var width = (uint)image.Width;
            var height = (uint)image.Height;

            ColorMode colorMode;
            int imageSize;
            switch(image.PixelFormat)
            {
                case System.Drawing.Imaging.PixelFormat.Format1bppIndexed:
                    colorMode = ColorMode.BlackWhite_1;
                    // Rows are rounded up to whole 32-bit words: width 100 gives (131 / 32) * 4 =
                    // 16 bytes per row, and with height 50 the buffer is 800 bytes.
                    imageSize = (((int)width + 31) / 32) * 4 * (int)height;
                    //argbPalette 1bpp -> first color = black
                    //[0] => A:255 R:0   G:0   B:0
                    //[1] => A:255 R:255 G:255 B:255
                    break;
                case System.Drawing.Imaging.PixelFormat.Format8bppIndexed:
                    colorMode = ColorMode.GrayScale_8;
                    // One byte per pixel with no row padding; any padding in the source rows is
                    // dropped by the row-by-row copy below.
                    imageSize = ((int)width * (int)height);
                    break;
                case System.Drawing.Imaging.PixelFormat.Format24bppRgb:
                    colorMode = ColorMode.Color_24;
                    // Three bytes per pixel, unpadded: width 101 gives 303 bytes per row, while
                    // the GDI+ stride for that width is 304.
                    imageSize = 3 * ((int)width) * ((int)height);
                    break;
                // Other pixel formats are first converted to 24-bit RGB.
                default:
                    // The clone is 24-bit RGB, so the recursive call takes the Format24bppRgb
                    // branch and stops after one level; SetResolution carries the source DPI over
                    // to the clone.
                    using (var converted = image.Clone(new System.Drawing.Rectangle(0, 0, image.Width, image.Height), System.Drawing.Imaging.PixelFormat.Format24bppRgb))
                    {
                        converted.SetResolution(image.HorizontalResolution, image.VerticalResolution);
                        return converted.ToCImage();
                    }
            }

            var destBuffer = new byte[imageSize];

            CImage idrsImage;

            if (image.PixelFormat == System.Drawing.Imaging.PixelFormat.Format1bppIndexed)
            {
                //"destLength / bytesLines" is not a multiple of width on 1 bpp black and white image
                destBuffer = GetBitmapPixels1BppIndexed(image, imageSize);
            }
            else
            {

                // Equals the unpadded row length, width or 3 * width, since imageSize is an exact
                // multiple of height.
                var lineLength = (uint)((ulong)imageSize / (ulong)height);
                var rect = new System.Drawing.Rectangle(0, 0, (int)width, (int)height);
                var data = image.LockBits(rect, System.Drawing.Imaging.ImageLockMode.ReadOnly, image.PixelFormat);
                try
                {
                    var pointer = data.Scan0;

                    if (image.PixelFormat != System.Drawing.Imaging.PixelFormat.Format1bppIndexed)
                    {
                        // Each source row starts i times the stride's absolute value past Scan0
                        // and only lineLength bytes are copied, so the padding at row ends is
                        // skipped.
                        var absStride = Math.Abs(data.Stride);
                        for (uint i = 0; i < height; i++)
                        {
                            IntPtr cur = new IntPtr(pointer.ToInt64() + i * absStride);
                            System.Runtime.InteropServices.Marshal.Copy(cur, destBuffer, (int)(i * lineLength), (int)lineLength);
                        }
                    }

                    if (image.PixelFormat == System.Drawing.Imaging.PixelFormat.Format8bppIndexed)
                    {
                        // Palette indices are replaced by the blue component of their palette
                        // color, turning the indexed image into plain gray values.
                        var maps = new byte[256];

                        for (int i = 0; i < maps.Length; i++)
                        {
                            maps[i] = image.Palette.Entries[i].B;
                        }

                        for (int i = 0; i < destBuffer.Length; i++)
                        {
                            destBuffer[i] = maps[destBuffer[i]];
                        }
                    }

                    if (image.PixelFormat == System.Drawing.Imaging.PixelFormat.Format24bppRgb)
                    {
                        // Swaps bytes 0 and 2 of each pixel, turning the GDI+ blue-green-red order
                        // into the red-green-blue order that CreateBitmapSource reads as Rgb24.
                        for (int i = 0; i < destBuffer.Length; i += 3)
                        {
                            byte b = destBuffer[i];
                            destBuffer[i] = destBuffer[i + 2];
                            destBuffer[i + 2] = b;
                        }
                    }
                }
                finally
                {
                    // Unlocking in finally leaves the bitmap usable even when a copy throws.
                    image.UnlockBits(data);
                }
            }

            idrsImage = new CImage(Idrs.Instance, width, height, colorMode, resolution);
            // The converted buffer replaces the pixel data of the newly allocated CImage.
            idrsImage.ImagePixels.PixelsBuffer = destBuffer;

            return idrsImage;
        }

        /// <summary>
        /// Returns row-padded 1-bit data where a set bit means black, whichever color comes first
        /// in the source palette.
        /// </summary>
        private static byte[] GetBitmapPixels1BppIndexed(System.Drawing.Bitmap argBitmap, int iImageSize)
        {
            int iWidth = argBitmap.Width;
            int iHeight = argBitmap.Height;
            int iLineLength = iImageSize / iHeight;
            System.Drawing.Rectangle rect = new System.Drawing.Rectangle(0, 0, iWidth, iHeight);
            System.Drawing.Imaging.BitmapData bitmapData = argBitmap.LockBits(rect, System.Drawing.Imaging.ImageLockMode.ReadOnly, argBitmap.PixelFormat);
            bool bIsInverted = false;
            System.Drawing.Imaging.ColorPalette colorPalette = argBitmap.Palette;
            System.Drawing.Color color = colorPalette.Entries[0];
            // A first palette entry with full red is taken as white-first, meaning bit 0 is white
            // in the source.
            if (color.R == 255)
            {
                bIsInverted = true;
            }

            try
            {
                IntPtr pSrc = bitmapData.Scan0;
                byte[] destBuffer = new byte[iImageSize];

                for (int i = 0; i < iImageSize; i++)
                {
                    destBuffer[i] = 0;
                }

                // Only the bytes holding pixels are copied per row, and row i is placed at i *
                // Stride in the destination, so destination rows line up with the source stride.
                int bytesLine = (((iWidth) + 7) / 8);
                int iStrideLine = bitmapData.Stride;
                for (uint i = 0; i < iHeight; i++)
                {
                    //Be carefull on x64 cast in uint on 4294967295
                    IntPtr cur = new IntPtr(pSrc.ToInt64() + iStrideLine * i);
                    System.Runtime.InteropServices.Marshal.Copy(cur, destBuffer, (int)((iStrideLine) * i), bytesLine);
                }

                // White-first sources are inverted here and again by the XOR below, leaving their
                // bits unchanged, while black-first sources end up inverted once: a black-first
                // byte 0x0F becomes 0xF0.
                if (bIsInverted)
                {
                    for (int i = 0; i < iImageSize; i++)
                    {
                        destBuffer[i] = (byte)~destBuffer[i];
                    }
                }

                for (int i = 0; i < destBuffer.Length; i++)
                {
                    byte b = 0xFF;
                    destBuffer[i] = (byte)(destBuffer[i] ^ b);
                }


                return destBuffer;
            }
            finally
            {
                argBitmap.UnlockBits(bitmapData);
            }
        }

        /// <summary>
        /// Shared by every SaveExternal call; the same option instances are assigned to each new
        /// CImageIO.
        /// </summary>
        private static CImageSaveOptionsJpeg JpegOptions { get; } = new CImageSaveOptionsJpeg() { CompressionQuality = CompressionQualityExtensions.ToCompressionQuality(255) };

        /// <summary>
        /// Color and gray images keep their source TIFF compression while bitonal ones are written
        /// uncompressed.
        /// </summary>
        private static CImageSaveOptionsTiff TiffOptions { get; } = new CImageSaveOptionsTiff()
        {
            ColorCompression = TiffCompression.Source,
            BitonalCompression = TiffCompression.None, //Affect monochrome Compression
        };
    }
}
