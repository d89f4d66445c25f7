/*
 * Splits selected pages of a multi-page TIFF into one TIFF file per page. Convert selects each
 * listed page's directory on the open input and writes it to a temporary file, first through
 * TIFFCopier and, if that fails, through SafeCopy, which decodes the page to RGB and saves it with
 * System.Drawing. When the page's X and Y resolutions differ, FixResolution patches the resolution
 * values in the temporary file's bytes before that file replaces the final one. A page that cannot
 * be selected, or whose temporary file is missing, gets a localized "InvalidFile" text instead of
 * an image.
 */
using BitMiracle.LibTiff.Classic;
using System;
using System.Drawing.Imaging;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Drawing;



namespace IPSxCore
{
    /// <summary>
    /// Set InputFilename, OutputFilename and PageList before calling Convert; JobDone becomes true
    /// only when the loop over every listed page finishes without an exception escaping.
    /// </summary>
    internal class TIFFConverterJob
    {
        public string InputFilename { get; set; }//SOURCE TIF PATH
        /// <summary>
        /// Used as a prefix: page 3 goes to OutputFilename + "3.tif", with "3.tif.tmp" as its
        /// temporary file.
        /// </summary>
        public string OutputFilename { get; set; }//DESTINATION TIF PATH
        public bool JobDone { get; private set; }

        /// <summary>
        /// Page numbers are 1-based and map to directory page - 1; a repeated number rewrites the
        /// same output file.
        /// </summary>
        public List<int> PageList { get; set; }




        public void Convert()
        {
            // Cleared first so JobDone reads false while pages are in progress, or after Convert
            // throws.
            this.JobDone = false;

            TIFFCopier copier = new TIFFCopier();

            using (Tiff input = Tiff.Open(InputFilename, "r"))
            {

                // These copier settings are assigned once, before the loop, so every page is
                // copied with the same copier state rather than a fresh one.
                copier.m_config = PlanarConfig.UNKNOWN;
                copier.m_predictor = -1;
                copier.m_fillorder = 0;
                copier.m_tilewidth = -1;
                copier.m_tilelength = -1;
                copier.rowsPerStrip = 0;
                copier.m_g3opts = Group3Opt.UNKNOWN;


                foreach (int page in this.PageList)
                {

                    bool valid = false;
                    try
                    {
                        // An exception here is logged and treated like a false result, so the page
                        // gets the invalid-file text.
                        valid = input.SetDirectory((short)(page - 1));
                    }
                    catch (Exception ex)
                    {
                        Log.TraceException(ex);
                    }
                    string pageFilename = OutputFilename + page.ToString() + ".tif";
                    if (!valid)
                    {
                        //P8-1415
                        File.WriteAllText(pageFilename, WPFLocalizeExtension.Engine.LocalizeDictionary.GetString("InvalidFile"));
                        continue;
                    }

                    // Kept for the non-square check after copying; either may be null when the
                    // page lacks the tag.
                    var resolutionX = input.GetField(TiffTag.XRESOLUTION);
                    var resolutionY = input.GetField(TiffTag.YRESOLUTION);

                    bool copied = false;
                    // Writing to .tmp keeps the final name untouched until 84; disposing output
                    // closes the file before SafeCopy may delete and rewrite it.
                    using (Tiff output = Tiff.Open(pageFilename + ".tmp", "w"))
                    {
                        copied = copier.Copy(input, output);
                    }

                    if (!copied)//probably old compression (ccitt oldjpeg...), use other method
                        SafeCopy(input, pageFilename + ".tmp");

                    // SafeCopy deletes the temporary file before any of its early returns, so a
                    // missing file here means both copy paths failed.
                    if (!File.Exists(pageFilename + ".tmp"))
                    {
                        File.WriteAllText(pageFilename, WPFLocalizeExtension.Engine.LocalizeDictionary.GetString("InvalidFile"));
                        continue;
                    }

                    // Runs only when the integer values differ, e.g. 200 by 100; equal values need
                    // no patch.
                    if (resolutionX != null && resolutionY != null && resolutionX[0].ToInt() != resolutionY[0].ToInt())//non square pixel P8-425
                        FixResolution(pageFilename + ".tmp", resolutionX[0].ToInt(), resolutionY[0].ToInt());//for some reason I cant fix in copyier as it's loosing the storage offsets definitions

                    File.Copy(pageFilename + ".tmp", pageFilename, true);
                    File.Delete(pageFilename + ".tmp");

                }

            }

            this.JobDone = true;
        }

        private static void SafeCopy(Tiff source, string to)
        {
            if (File.Exists(to))
                File.Delete(to);
            if (source == null)
                return;

            var resolutionX = source.GetField(TiffTag.XRESOLUTION);
            var resolutionY = source.GetField(TiffTag.YRESOLUTION);

            int width = source.GetField(TiffTag.IMAGEWIDTH)[0].ToInt();
            int height = source.GetField(TiffTag.IMAGELENGTH)[0].ToInt();

            // Returning without a file makes Convert report the page as invalid.
            if (width <= 0 || height <= 0)
                return;
            // size is the raster length; stride is the 24-bit row rounded up to a multiple of 4,
            // e.g. width 5 gives (15 + 3) & ~3 = 16. Both must fit in int for the arrays below.
            long size = (long)height * width;
            long stride = ((long)width * 3 + 3) & ~3L;
            if (size > int.MaxValue || stride * height > int.MaxValue)
                return;
            int[] raster = new int[size];
            // LibTiff fills the raster bottom row first, each pixel packed with red in the low
            // byte, then green, blue and alpha.
            if (!source.ReadRGBAImage(width, height, raster))
                return;


            DateTime now = DateTime.Now;
            if (File.Exists(to))
                File.Delete(to);
            using (Bitmap b = new Bitmap(width, height, System.Drawing.Imaging.PixelFormat.Format24bppRgb))
            {
                var rect = new System.Drawing.Rectangle(0, 0, b.Width, b.Height);

                var bitmapData = b.LockBits(rect, System.Drawing.Imaging.ImageLockMode.ReadWrite, b.PixelFormat);
                byte[] bytes = new byte[bitmapData.Stride * bitmapData.Height];
                // start indexes the raster's last row, which is the image's top row; after each
                // output row it steps back one width.
                int start = (b.Height - 1) * bitmapData.Width;
                int index = 0;
                int bitmapWidth = b.Width * 3;
                // Padding fills each row to the stride: width 5 gives 15 bytes, remainder 3, so 1
                // padding byte.
                int remainder = bitmapWidth % 4;
                int PaddingSize = 0;
                if (remainder > 0)
                {
                    PaddingSize = 4 - remainder;
                }
                for (int row = 0; row < b.Height; ++row)
                {
                    int pixel = start;
                    for (int col = 0; col < b.Width; ++col)
                    {
                        int value = raster[pixel++];
                        // Format24bppRgb stores blue, green, red in memory, so bits 16-23 (blue)
                        // go first and the low byte (red) last.
                        bytes[index++] = (byte)((value >> 16) & 0xff);
                        bytes[index++] = (byte)((value >> 8) & 0xff);
                        bytes[index++] = (byte)(value & 0xff);
                    }
                    start -= b.Width;
                    index += PaddingSize;
                }
                System.Runtime.InteropServices.Marshal.Copy(bytes, 0, bitmapData.Scan0, bytes.Length);
                b.UnlockBits(bitmapData);

                // X and Y are set from the integer values; Convert patches them again with
                // FixResolution when they differ.
                if (resolutionX != null && resolutionY != null)
                    b.SetResolution(resolutionX[0].ToInt(), resolutionY[0].ToInt());

                b.Save(to, ImageFormat.Tiff);
            }
            Console.WriteLine("Timer:" + ((long)(DateTime.Now - now).TotalMilliseconds).ToString());

        }


        /// <summary>
        /// With bigEndian true the last byte is the lowest, e.g. {0x01,0x02} gives 258; with
        /// false the first byte is the lowest and gives 513.
        /// </summary>
        private static long GetValue(byte[] buffer, bool bigEndian)
        {
            // Every byte of the buffer is folded in; callers pass 2 or 4 bytes, which fit in a
            // long.
            int length = buffer.Length;
            long result = 0;
            long pow = 1;
            int increment = bigEndian ? -1 : 1;
            int index = bigEndian ? (length - 1) : 0;
            while (length > 0)
            {
                result += buffer[index] * pow;
                pow *= 256;
                index += increment;
                length--;
            }
            return result;
        }

        static byte[] ReadBytes(Stream fs, int count)
        {
            byte[] buffer = new byte[count];
            // A single Read call; any bytes it does not return stay zero.
            fs.Read(buffer, 0, count);
            return buffer;
        }


        /// <summary>
        /// Builds an 8-byte RATIONAL of resolution over 1. For 300 with bigEndian true the bytes
        /// are 00 00 01 2C 00 00 00 01.
        /// </summary>
        private static byte[] GetResolution(int resolution, bool bigEndian)
        {
            byte[] res = new byte[8];

            //int one set
            res[bigEndian ? 3 : 0] = (byte)(resolution & 0xff);
            res[bigEndian ? 2 : 1] = (byte)((resolution & 0xff00) >> 8);
            res[bigEndian ? 1 : 2] = (byte)((resolution & 0xff0000) >> 16);
            res[bigEndian ? 0 : 3] = (byte)((resolution & 0xff000000L) >> 24);

            //const 1 set
            res[4] = (byte)(bigEndian ? 0 : 1);
            res[7] = (byte)(bigEndian ? 1 : 0);

            return res;
        }
        private static void FixResolution(string fullname, int resolutionX, int resolutionY)
        {
            FileStream fs = null;
            try
            {
                // Opened for writing so only the two 8-byte rationals are overwritten in place,
                // leaving every other offset in the file intact.
                fs = new FileStream(fullname, FileMode.Open);
                byte[] data = ReadBytes(fs, 4);
                // Accepts only the classic headers "II" 42 and "MM" 42; any other file is left
                // unchanged.
                if (!((data[0] == 0x49) && (data[1] == 0x49) && (data[2] == 0x2A) && (data[3] == 0x00)) && !((data[0] == 0x4D) && (data[1] == 0x4D) && (data[2] == 0x00) && (data[3] == 0x2A)))
                    return;
                bool bigEndian = (data[0] == 0x4D);//Motorola


                // Each receives the count and value-offset fields of its entry; they stay zero
                // when the tag is absent, which skips the writes below.
                long[] resolutionX_Glob = new long[2];
                long[] resolutionY_Glob = new long[2];


                //index offset
                long value = GetValue(ReadBytes(fs, 4), bigEndian);

                //position
                fs.Seek(value, SeekOrigin.Begin);

                //no tags
                long tag_count = GetValue(ReadBytes(fs, 2), bigEndian);
                //iterate tags
                for (int i = 0; i < tag_count; i++)
                {
                    // Each 12-byte entry holds tag, type, count and a 4-byte value field; only the
                    // first directory, at the offset from header bytes 4-7, is scanned.
                    long[] tag = new long[2];
                    long[] value_lc = new long[2];
                    tag[0] = GetValue(ReadBytes(fs, 2), bigEndian);
                    tag[1] = GetValue(ReadBytes(fs, 2), bigEndian);
                    value_lc[0] = GetValue(ReadBytes(fs, 4), bigEndian);
                    value_lc[1] = GetValue(ReadBytes(fs, 4), bigEndian);

                    //Resolution_X
                    if (tag[0] == 282 && tag[1] == 5)
                        resolutionX_Glob = value_lc;
                    //Resolution_Y
                    if (tag[0] == 283 && tag[1] == 5)
                        resolutionY_Glob = value_lc;
                }

                //Resolution_X
                if (resolutionX_Glob[1] > 0)
                {
                    // Type 5 RATIONAL takes eight bytes, more than the value field holds, so that
                    // field is the file offset where the new numerator and denominator go.
                    fs.Seek(resolutionX_Glob[1], SeekOrigin.Begin);
                    fs.Write(GetResolution(resolutionX, bigEndian), 0, 8);
                }
                //Resolution_Y
                if (resolutionY_Glob[1] > 0)
                {
                    fs.Seek(resolutionY_Glob[1], SeekOrigin.Begin);
                    fs.Write(GetResolution(resolutionY, bigEndian), 0, 8);
                }
            }
            catch (Exception ex)
            {
                // Errors are printed and swallowed, and Convert still copies the file into place.
                Console.WriteLine(ex);
            }
            finally
            {
                if (fs != null)
                    fs.Close();
            }

        }

    }
}
