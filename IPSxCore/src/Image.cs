/*
 * Represents one image item whose pixels live in a file on disk, and keeps its width, height,
 * resolution and bit depth cached in properties. Those values come either from System.Drawing
 * metadata read straight from the file or from an iDRS CImage that the IdrsImage getter loads on
 * first use: CImageIO is tried first, with ImageData as a fallback. Editing methods such as
 * Rotate, Crop, Fill, Adopt and UpdateResolution replace or change that cached CImage and refresh
 * the size fields. SaveExternal writes the image back either through ImageData or through
 * CImageIO. Static helpers check files, read TIFF resolution tags, sample colours, split and merge
 * pages and build thumbnails. Most file access retries five times with short sleeps, and
 * lock(this) serialises metadata reads, decoding and thumbnail loads on one instance.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using IDRSNET;
using IPSxCore.Exceptions;
using IPSxCore.Extensions;
using IPSxCore.iDRS;
using IdrsExtensions;
using IdrsImage;
using NLog;
using Brush = System.Windows.Media.Brush;
using ColorConverter = System.Drawing.ColorConverter;
using CompressionQualityExtensions = IPSxCore.iDRS.CompressionQualityExtensions;
using Graphics = System.Drawing.Graphics;
using InterpolationMode = System.Drawing.Drawing2D.InterpolationMode;
using PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode;
using RotateFlipType = System.Drawing.RotateFlipType;
using SmoothingMode = System.Drawing.Drawing2D.SmoothingMode;

namespace IPSxCore
{
    public class Image : ExternalFile
    {
        /// <summary>
        /// Backing field for Dummy; it stays null until Dummy is first read and is then reused for
        /// the life of the process.
        /// </summary>
        private static Node _dummy;
        public delegate void ImageEventHandler(Image image);

        /// <summary>
        /// Format codes that SaveExternal compares with its format argument; any other value,
        /// including -1 once no extension matched, falls through to the bit-depth choice between
        /// JPEG and TIFF.
        /// </summary>
        private const int JpegFormat = 1;
        private const int BmpFormat = 3;
        private const int PngFormat = 4;

        #region Filter

        /// <summary>
        /// Builds a file-dialog filter string in label|pattern pairs joined by '|'. The first pair
        /// lists all image files; the FileFilter* entries are inserted as they are, so each
        /// localized string must already hold its own label and pattern or the filter will not
        /// parse.
        /// </summary>
        public static string InputFilters
        {
            get
            {
                return WPFLocalizeExtension.Engine.LocalizeDictionary.GetString("AllImageFiles") + "|" + SystemVariables.InputImagesWildcard + "|" +
                        WPFLocalizeExtension.Engine.LocalizeDictionary.GetString("FileFilterJPG") + "|" + WPFLocalizeExtension.Engine.LocalizeDictionary.GetString("FileFilterTIF") + "|" + WPFLocalizeExtension.Engine.LocalizeDictionary.GetString("FileFilterPNG") + "|" +
                        WPFLocalizeExtension.Engine.LocalizeDictionary.GetString("FileFilterBMP") + "|" + WPFLocalizeExtension.Engine.LocalizeDictionary.GetString("FileFilterPDF");
            }
        }

        public static string InputFilter { get { return WPFLocalizeExtension.Engine.LocalizeDictionary.GetString("AllImageFiles") + "|" + SystemVariables.InputImagesWildcard; } }

        public static string Filter { get { return WPFLocalizeExtension.Engine.LocalizeDictionary.GetString("AllImageFiles") + "|" + SystemVariables.SampleImagesWildcard; } }

        #endregion

        public List<Zone> Zones { get; set; } = new List<Zone>();

        /// <summary>
        /// Lazily builds one empty RGB front-side image and hands out its node, marked deleted, so
        /// callers can use it as a placeholder node.
        /// </summary>
        public static Node Dummy
        {
            get
            {
                if (_dummy != null) return _dummy;
                // The empty-path constructor is used, so no file is read and the node only carries
                // its type and side.
                _dummy = new Image(ImageType.Rgb24, ImageSide.Front).Node;
                _dummy.InternalIsDeleted = true;
                return _dummy;
            }
        }

        public override int Confidence { get; set; } = 100;

        internal Image() : base(ItemType.Image)
        {
        }

        public Image(ImageType type, ImageSide side) : this(string.Empty, type, side)
        {
        }

        /// <summary>
        /// An empty type is taken from the file's pixel depth only for custom links that already
        /// carry an extension. A path without an extension gets one from the type, then the cached
        /// size fields are read from the file if it exists.
        /// </summary>
        public Image(string path, ImageType type = ImageType.None, ImageSide side = default) : base(path, ItemType.Image)
        {
            if (type == ImageType.None && IsCustomLink && link.HasExtension())
                type = GetFromPath(path);
            Node.SetImageType(type, side);
            // UpdateExtension changes only non-custom links, and GetDefaultExtension returns null
            // for type None.
            if (!System.IO.Path.HasExtension(path))
                UpdateExtension();
            Update();
        }

        /// <summary>
        /// Copies the node state and flags from other, then copies its file to this item's own
        /// PathOnDisk. A failed copy is only logged, so the clone can end up without a file.
        /// </summary>
        public Image(Image other) : this(other.Node.ImageType, other.Node.Side)
        {
            Node _node = other.Node;
            IsOriginal = other.IsOriginal;
            FirstScan = other.FirstScan;
            ScanningContext = other.ScanningContext;
            Node.Rotation = _node.Rotation;
            Node.Color = _node.Color;
            Node.IsDeleted = _node.IsDeleted;

            string path = other.PathOnDisk;
            // With no source file there is nothing to copy, and the clone keeps only the copied
            // node settings.
            if (!File.Exists(path)) return;
            try
            {
                FileIO.CopyFile(path, PathOnDisk, CopyFlags.Update);
            }
            catch (Exception ex)
            {
                Log.TraceException(ex, WPFLocalizeExtension.Engine.LocalizeDictionary.GetString("CloneDestination"));
            }
        }

        /// <summary>
        /// Returns the file name of PathOnDisk placed under the application temp folder, or null
        /// when PathOnDisk has no file name. The preview thumbnail code looks for an adjusted copy
        /// at this path.
        /// </summary>
        public string GetTempPath()
        {
            var fileName = System.IO.Path.GetFileName(PathOnDisk);
            return string.IsNullOrEmpty(fileName) ? null : System.IO.Path.Combine(FileIO.GetTempPath(), fileName);
        }

        public static IOperationStack OperationStack { get; set; }

        /// <summary>
        /// Maps a file's pixel depth to an ImageType. Decoding is attempted up to five times, 100
        /// ms apart, to ride out a file that is briefly locked; when every attempt fails bpp stays
        /// 0 and None is returned.
        /// </summary>
        public static ImageType GetFromPath(string path)
        {
            if (!File.Exists(path)) return ImageType.None;

            var bpp = 0;
            const int RETRY = 5;
            for (var i = 0; i < RETRY; i++)
            {
                try
                {
                    // FromStream is called with validation off, so only the header needed for
                    // PixelFormat has to be read.
                    using (var fs = new FileStream(path, FileMode.Open, FileAccess.Read))
                    using (var img = System.Drawing.Image.FromStream(fs, false, false))
                        bpp = System.Drawing.Image.GetPixelFormatSize(img.PixelFormat);
                    break;
                }
                catch
                {
                    Thread.Sleep(100);
                }
            }

            return bpp == 0 ? ImageType.None : Image.GetFromBpp(bpp);
        }

        /// <summary>
        /// Any depth not listed, such as 16, 24 or 32, counts as Rgb24. For example, 32 gives Rgb24
        /// and 8 gives Gray8.
        /// </summary>
        public static ImageType GetFromBpp(int bpp)
        {
#pragma warning disable format
            switch (bpp)
            {
                case 1:
                    return ImageType.Bitonal;
                case 2:
                    return ImageType.Gray2;
                case 4:
                    return ImageType.Gray4;
                case 8:
                    return ImageType.Gray8;
                default:
                    return ImageType.Rgb24;
            }
#pragma warning restore format
        }

        /// <summary>
        /// Uses PixelSize, so width and height are swapped when the node's rotation has the
        /// 90-degree bit set.
        /// </summary>
        public ImageInfo Info
        {
            get { return new ImageInfo(PixelSize.Width, PixelSize.Height, BitsPerPixel, Resolution); }
        }

        /// <summary>
        /// Releases the decoded iDRS image; the next IdrsImage read decodes the file again.
        /// </summary>
        public override void Free()
        {
            if (idrsImage == null) return;
            idrsImage.Dispose();
            idrsImage = null;
        }

        /// <summary>
        /// Drops the thumbnail before the decoded image so both are rebuilt from the current file
        /// on next use.
        /// </summary>
        public void Invalidate()
        {
            InvalidateThumbnail();
            Free();
        }

        public float Size { get { return FileIO.GetSize(this.PathOnDisk); } }

        /// <summary>
        /// Falls back to the current file's size when no original path is known or that file no
        /// longer exists.
        /// </summary>
        public float GetOriginalSize()
        {
            var originalPath = GetOriginalPath();
            if (String.IsNullOrEmpty(originalPath) || !File.Exists(originalPath))
                originalPath = PathOnDisk;
            return FileIO.GetSize(originalPath);
        }

        /// <summary>
        /// Shows one decimal place and switches to the kilobyte label above 1024. For example, a
        /// size of 2560 gives 2560 / 1024 = 2.5 and then "2.5" followed by the KiloByte string.
        /// </summary>
        public string DisplaySize
        {
            get
            {
                var size = Size;
                if (size > 1024) return string.Format("{0:0.#}", size / 1024) + " " + WPFLocalizeExtension.Engine.LocalizeDictionary.GetString("KiloByte");
                else return string.Format("{0:0.#}", size) + " " + WPFLocalizeExtension.Engine.LocalizeDictionary.GetString("Byte");
            }
        }

        public string DisplayFormat
        {
            // The extension includes its leading dot, for example ".jpg".
            get { return string.IsNullOrEmpty(PathOnDisk) ? "<unknown>" : System.IO.Path.GetExtension(PathOnDisk); }
        }

        public int Width { get; private set; }
        public int Height { get; private set; }
        public int Resolution { get; private set; }
        public int BitsPerPixel { get; private set; }
        public RotateFlipType ExifOrientation { get; private set; }

        /// <summary>
        /// Refreshes every cached property from a System.Drawing image. Resolution keeps the larger
        /// of the two axes, so a 300 x 200 dpi file reports 300.
        /// </summary>
        private void Update(System.Drawing.Image image)
        {
            Width = image.Width;
            Height = image.Height;
            Resolution = (int)Math.Max(image.VerticalResolution, image.HorizontalResolution);
            BitsPerPixel = System.Drawing.Image.GetPixelFormatSize(image.PixelFormat);
            ExifOrientation = GetRotateFilpType(image);
        }

        /// <summary>
        /// Maps EXIF orientation values 1 to 8 onto the matching rotate/flip; any other value is
        /// treated as normal storage.
        /// </summary>
        private static System.Drawing.RotateFlipType GetRotateFlipTypeByExifOrientationData(int orientation)
        {
            switch (orientation)
            {
                default:
                case 1:
                    return RotateFlipType.RotateNoneFlipNone;  // Rotate.0    Normal storage
                case 2:
                    return RotateFlipType.RotateNoneFlipX;     // Rotate.0 horizontal flip
                case 3:
                    return RotateFlipType.Rotate180FlipNone;
                case 4:
                    return RotateFlipType.Rotate180FlipX;
                case 5:
                    return RotateFlipType.Rotate90FlipX;
                case 6:
                    return RotateFlipType.Rotate90FlipNone;
                case 7:
                    return RotateFlipType.Rotate270FlipX;
                case 8:
                    return RotateFlipType.Rotate270FlipNone;
            }
        }

        /// <summary>
        /// Keeps only the rotation part for WPF and drops mirroring, so Rotate90FlipX and
        /// Rotate90FlipNone both give Rotate90.
        /// </summary>
        public static System.Windows.Media.Imaging.Rotation RotateFlipTypeToRotation(System.Drawing.RotateFlipType flag)
        {
            switch (flag)
            {
                default:
                case System.Drawing.RotateFlipType.RotateNoneFlipNone:
                case System.Drawing.RotateFlipType.RotateNoneFlipX:
                    return System.Windows.Media.Imaging.Rotation.Rotate0;  // Rotate.0    Normal storage
                case System.Drawing.RotateFlipType.Rotate180FlipNone:
                case System.Drawing.RotateFlipType.Rotate180FlipX:
                    return System.Windows.Media.Imaging.Rotation.Rotate180;
                case System.Drawing.RotateFlipType.Rotate90FlipNone:
                case System.Drawing.RotateFlipType.Rotate90FlipX:
                    return System.Windows.Media.Imaging.Rotation.Rotate90;
                case System.Drawing.RotateFlipType.Rotate270FlipNone:
                case System.Drawing.RotateFlipType.Rotate270FlipX:
                    return System.Windows.Media.Imaging.Rotation.Rotate270;
            }
        }

        /// <summary>
        /// Missing images and images without the EXIF orientation property count as unrotated.
        /// </summary>
        private RotateFlipType GetRotateFilpType(System.Drawing.Image image)
        {
            const int ExifOrientationID = 0x0112;

            if (image == null)
                return RotateFlipType.RotateNoneFlipNone;

            if(!image.PropertyIdList.Contains (ExifOrientationID))
                return RotateFlipType.RotateNoneFlipNone;

            var prop = image.GetPropertyItem(ExifOrientationID);
            // Only the first byte of the property value is read, which covers the orientation
            // values 1 to 8.
            return GetRotateFlipTypeByExifOrientationData(prop.Value[0]);
        }

        /// <summary>
        /// A decoded iDRS image takes precedence over the file. ExifOrientation is refreshed only
        /// on the file branch, because the iDRS branch sets just the four size fields.
        /// </summary>
        public void Update()
        {
            if (idrsImage != null)
            {
                Width = (int)idrsImage.Width;
                Height = (int)idrsImage.Height;
                Resolution = (int)idrsImage.Resolution;
                BitsPerPixel = (int)idrsImage.BitsPerPixel;
            }
            else if (PathOnDisk != null && File.Exists(PathOnDisk))
            {
                // Locks on this instance so the metadata read does not overlap with LoadIdrsImage
                // or the thumbnail code, which take the same lock.
                lock (this)
                {
                    UpdateFromFile();
                }
            }
        }

        /// <summary>
        /// Returns on the first successful read. After five failures, 100 ms apart, the old
        /// property values stay and only the last exception is logged.
        /// </summary>
        private void UpdateFromFile()
        {
            Exception exception = null;
            const int RETRY = 5;
            for (var i = 0; i < RETRY; i++)
            {
                try
                {
                    using (var fs = new FileStream(PathOnDisk, FileMode.Open, FileAccess.Read))
                    {
                        using (var img = System.Drawing.Image.FromStream(fs, false, false))
                            Update(img);
                        fs.Flush();
                        fs.Close();
                    }
                    return;
                }
                catch (Exception ex)
                {
                    exception = ex;
                    Thread.Sleep(100);
                }
            }

            if (exception != null) Log.TraceException(exception);
        }

        /// <summary>
        /// Checks resolution first and then size, and stops at the first failure with the matching
        /// localized error. Both axes must be at or below MaxResolution and must pass the iDRS
        /// page-resolution check.
        /// </summary>
        private static bool InternalCheckImage(System.Drawing.Image image, out string error)
        {
            error = string.Empty;
            var checkMaxResolution = UserSettings.Current.MaxResolution;
            var fitsResolution = image.VerticalResolution <= checkMaxResolution;
            if (fitsResolution)
                fitsResolution = image.HorizontalResolution <= checkMaxResolution;
            if (fitsResolution) fitsResolution = CImageLimits.CheckPageResolution((uint)image.HorizontalResolution);
            if (fitsResolution) fitsResolution = CImageLimits.CheckPageResolution((uint)image.VerticalResolution);
            if (!fitsResolution) {
                error = WPFLocalizeExtension.Engine.LocalizeDictionary.GetString("InvalidResolutionError");
                return false;
            }

            // Compares the total pixel count with the iDRS maximum, then checks width and height
            // against the page limits.
            var fitsSize = (image.Width * image.Height) <= (long)CImageLimits.ImageMaxSize;
            if (fitsSize) fitsSize = CImageLimits.CheckPageLimits((uint)image.Width, (uint)image.Height);
            if (!fitsSize)
            {
                error = WPFLocalizeExtension.Engine.LocalizeDictionary.GetString("InvalidSizeError");
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns true without opening the file when MaxResolution is below 1, which switches the
        /// check off. If the stream opens but decoding or checking throws, the file is treated as
        /// an invalid format and false is returned at once. Only failures to open the stream are
        /// retried, 100 ms apart, up to five times.
        /// </summary>
        public static bool CheckImage(string path, out string message)
        {
            message = string.Empty;

            var checkMaxResolution = UserSettings.Current.MaxResolution;

            if (checkMaxResolution < 1) return true;

            const int RETRY = 5;
            for (var i = 0; i < RETRY; i++)
            {
                FileStream fs = null;
                try
                {
                    fs = new FileStream(path, FileMode.Open, FileAccess.Read);

                    // FromStream with validation off reads only the header, which is enough for
                    // the resolution and size fields that InternalCheckImage uses.
                    var image = System.Drawing.Image.FromStream(fs, false, false);
                    string error;
                    var result = InternalCheckImage(image, out error);
                    // The message is filled even when the check passes; in that case error is
                    // empty and only the quoted path remains.
                    message = error + " \"" + path + "\"";
                    fs.Flush();
                    fs.Close();
                    image.Dispose();
                    return result;
                }
                catch (Exception ex)
                {
                    message = WPFLocalizeExtension.Engine.LocalizeDictionary.GetString("InvalidFileFormat") + " \"" + path + "\" (" + ex.Message +")";
                    // A non-null stream means the file opened, so the failure came from decoding
                    // and retrying would not help.
                    if (fs != null)
                    {
                        fs.Flush();
                        fs.Close();
                        Log.TraceWarning("Skip '" + path + "'");
                        Log.TraceException(ex);
                        return false;
                    }
                    if (i < RETRY)
                    {
                        Log.TraceWarning("Cannot check '" + path + "'");
                        Thread.Sleep(100);
                    }
                    else Log.TraceException(ex);
                }
            }
            // Reached only when all five attempts failed to open the file; message then holds the
            // last failure's text.
            return false;
        }

        /// <summary>
        /// Swaps the stored width and height when the node's rotation has the Rotate90 bit set. For
        /// example, 2000 x 3000 is reported as 3000 x 2000.
        /// </summary>
        public System.Drawing.Size PixelSize { get { return (Node.Rotation & Rotation.Rotate90) != 0 ? new System.Drawing.Size(Height, Width) : new System.Drawing.Size(Width, Height); } }

        public System.Windows.Size SizeInInch
        {
            get
            {
                // A 2550-pixel width at 300 dpi gives 8.5 inches. With Resolution 0 the double
                // division gives infinity, or NaN for a zero width, instead of throwing.
                var width = (double)Width / Resolution;
                var height = (double)Height / Resolution;
                return (Node.Rotation & Rotation.Rotate90) != 0 ? new System.Windows.Size(height, width) : new System.Windows.Size(width, height);
            }
        }

        public string GetProperties()
        {
            // For example "Rgb24 2480x3508x24 300DPI 1.2 KB", with the size text taken from
            // DisplaySize.
            return String.Format("{0} {1}x{2}x{3} {4}DPI {5}",
                                    Node.ImageTypeName, PixelSize.Width, PixelSize.Height, BitsPerPixel, Resolution, DisplaySize);
        }
        public override string Description
        {
            get { return String.Format("{0}-{1}", Node.RealParent.Name, GetProperties()); }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private CImage idrsImage;

        public bool HasIdrsImage { get { return idrsImage != null; } }

        /// <summary>
        /// Takes over other's decoded image and clears other's field, so other.Free will not
        /// dispose the image now held here. Then marks the node dirty and writes the image to this
        /// item's file.
        /// </summary>
        public void Adopt(Image other)
        {
            Invalidate();
            if (other.HasIdrsImage) idrsImage = other.IdrsImage;
            other.idrsImage = null;
            Node.IsDirtyExternal = true;
            SaveExternal();
            InvalidateThumbnail();
        }

        protected static readonly string[] IdrsFileExtensions = new[]{".tif", ".jpg", ".tif", ".bmp", ".png", ".gif", ".tif", ".j2k", ".tif"};

        #region Threading

        /// <summary>
        /// Static lock that serialises the ImageData fallback decode in LoadIdrsImage across all
        /// instances.
        /// </summary>
        private static object _lockImageData = new object();

        #endregion

        public static int DefaultQuality = 80;

        public static void SetDefaultJpegQuality(int value)
        {
            ImageData.SetDefaultJpegQuality(value);
        }

        /// <summary>
        /// Decodes source with an optional rotation and crop percentage. With no target it only
        /// confirms the file decodes and returns source. A directory target gets a GUID file name,
        /// and a name without an extension gets ".tif" when d is 1 and ".jpg" otherwise.
        /// </summary>
        public static string Load(string source, string target = null, Rotation rotation = Rotation.Rotate0, int overcrop = 0)
        {
            ImageData image = null;
            try
            {
                var options = new DecodeOptions(DecodeFlags.Rotation0);
                if (rotation != Rotation.Rotate0) options.Orientation = rotation;
                if (overcrop > 0) options.SetCropPercent(overcrop);
                image = new ImageData();
                if (!image.LoadImage(source, options)) throw new UserException(WPFLocalizeExtension.Engine.LocalizeDictionary.GetString("CannotLoad") + source);
                if (String.IsNullOrEmpty(target)) return source;
                if (Directory.Exists(target)) target = System.IO.Path.Combine(target, System.Guid.NewGuid().ToString());
                if (!System.IO.Path.HasExtension(target)) target += (image.d == 1 ? ".tif" : ".jpg");
                if (!image.SaveImage(target)) throw new UserException(string.Format(WPFLocalizeExtension.Engine.LocalizeDictionary.GetString("SaveError"), target));
                return target;
            }
            finally
            {
                // Unload runs even when loading or saving throws, so the decoded buffer is
                // released on every path.
                image?.Unload();
            }
        }

        /// <summary>
        /// Samples about depth x depth pixels on a grid and returns the percentage whose HSV hue
        /// lies strictly between start and end with value and saturation above the minimums. For
        /// example, a 1000 x 800 image with depth 100 steps 10 and 8 pixels, giving 100 x 100
        /// samples.
        /// </summary>
        public static int ColorDetection(string path, int depth, double start, double end, double minValue, double minSaturation)
        {
            string tempPath = System.IO.Path.Combine(FileIO.GetTempPath(), System.Guid.NewGuid().ToString());
            Bitmap image = null;
            try
            {
                // Works on a temp copy so the Bitmap does not keep the original file locked; the
                // copy is deleted in finally.
                File.Copy(path, tempPath);

                image = new Bitmap(tempPath);
                // Depths of 0 or 1 are raised to 2 so the step can never be the full image width.
                var px = depth > 1 ? depth : 2;
                var dx = Math.Max(1, (int)(image.Width / px));
                var dy = Math.Max(1, (int)(image.Height / px));

                var total = 0;
                var matching = 0;
                for (var x = 0; x < image.Width; x += dx)
                {
                    for (var y = 0; y < image.Height; y += dy)
                    {
                        var pixel = image.GetPixel(x, y);
                        var color = System.Windows.Media.Color.FromRgb(pixel.R, pixel.G, pixel.B);

                        double h, s, v;
                        color.ToHSV(out h, out s, out v);
                        if (h > start && h < end && v > minValue && s > minSaturation)
                            matching++;
                        total++;
                    }
                }

                // Integer percentage, truncated: 37 matches out of 100 samples gives 37.
                return (int)(100.0 * matching / total);
            }
            finally
            {
                image?.Dispose();
                FileIO.TryDelete(tempPath);
            }
        }

        /// <summary>
        /// Estimates a background colour as the mean of sampled pixels per channel. Channel values
        /// are bucketed by sensitivity, and each bucket counts at its lower bound, so sensitivity 4
        /// puts 0 to 3 in bucket 0.
        /// </summary>
        public static System.Windows.Media.Color AutoDetectBackground(string path, int depth = 100, int sensitivity = 1)
        {
            string tempPath = System.IO.Path.Combine(FileIO.GetTempPath(), System.Guid.NewGuid().ToString());
            Bitmap image = null;
            try
            {
                File.Copy(path, tempPath);

                image = new Bitmap(tempPath);

                // One bucket per sensitivity step plus one, so 256 / 1 + 1 = 257 buckets at
                // sensitivity 1 and 65 at sensitivity 4. Index 255 / sensitivity always fits.
                var colors = 256 / sensitivity + 1;

                long[] histR = new long[colors], histG = new long[colors], histB = new long[colors];
                for (int i = 0; i < colors; i++)
                    histR[i] = histG[i] = histB[i] = 0;

                // A depth below 2 samples every pixel; otherwise the step is the size divided by
                // depth, and at least 1.
                var px = depth < 2 ? 1 : Math.Max(1, (int)(image.Width / depth));
                var py = depth < 2 ? 1 : Math.Max(1, (int)(image.Height / depth));

                var total = 0;
                for (var x = 0; x < image.Width; x += px)
                {
                    for (var y = 0; y < image.Height; y += py)
                    {
                        var pixel = image.GetPixel(x, y);
                        histR[pixel.R / sensitivity]++;
                        histG[pixel.G / sensitivity]++;
                        histB[pixel.B / sensitivity]++;
                        total++;
                    }
                }

                int idxR = 0, idxG = 0, idxB = 0;
                double r = 0, g = 0, b = 0;
                // Sums bucket index times count times sensitivity to rebuild each channel total.
                // Bucket 0 adds nothing, so the loop starts at 1.
                for (int i = 1; i < colors; i++)
                {
                    r += (i) * histR[i] * sensitivity;
                    g += (i) * histG[i] * sensitivity;
                    b += (i) * histB[i] * sensitivity;
                    if (histR[i] > histR[idxR]) idxR = (byte)i;
                    if (histG[i] > histG[idxG]) idxG = (byte)i;
                    if (histB[i] > histB[idxB]) idxB = (byte)i;
                }

                // Divides the channel totals by the sample count; the colour is returned with
                // alpha 0.
                return System.Windows.Media.Color.FromArgb(0, (byte)(r / total), (byte)(g / total), (byte)(b / total));
            }
            finally
            {
                image?.Dispose();
                FileIO.TryDelete(tempPath);
            }
        }

        /// <summary>
        /// Decodes source into an ImageData buffer, applies contrast and brightness there and
        /// returns a new iDRS image built from it. The buffer is released in finally.
        /// </summary>
        public static CImage Adjust(CImage source, float contrast, float brightness)
        {
            var image = new ImageData();
            try
            {
                image.LoadImage(source);
                image.Adjust(contrast, brightness);
                return image.CreateIdrsImage();
            }
            finally
            {
                image.Unload();
            }
        }

        /// <summary>
        /// Returns false when path cannot be decoded. horizontal is only written after a successful
        /// load, from comparing w with h.
        /// </summary>
        public static bool Split(string path, string split1, string split2, Arrangement mode, ref bool horizontal)
        {
            var image = new ImageData();
            try
            {
                if (image.LoadImage(path))
                {
                    horizontal = image.w > image.h;
                    return image.Split(split1, split2, mode);
                }
            }
            finally
            {
                image.Unload();
            }
            return false;
        }

        /// <summary>
        /// The merged result is written to path only when Merge succeeds; otherwise false is
        /// returned and nothing is saved.
        /// </summary>
        public static bool Merge(string path, string merge1, string merge2, Arrangement mode)
        {
            var image = new ImageData();
            try
            {
                if (image.Merge(merge1, merge2, mode, new DecodeOptions(DecodeFlags.Rotation0)))
                    return image.SaveImage(path);
            }
            finally
            {
                image.Unload();
            }
            return false;
        }

        /// <summary>
        /// Loads the image if needed and rotates it in place by angle. Width and Height are
        /// refreshed afterwards because a rotation can swap them; an angle of 0 does nothing.
        /// </summary>
        public void Rotate(int angle)
        {
            if (angle == 0) return;
            if (!HasIdrsImage) LoadIdrsImage();
            using (var rot = new CRotate(Idrs.Instance))
                rot.Rotate(idrsImage, angle);
            Width = (int)idrsImage.Width;
            Height = (int)idrsImage.Height;
        }

        /// <summary>
        /// Builds an ImageData buffer from the decoded image when one is cached, and otherwise from
        /// the linked file.
        /// </summary>
        private ImageData GetImageData()
        {
            var image = new ImageData();
            if (HasIdrsImage)
            {
                image.LoadImage(idrsImage);
                // Buffers taken from an iDRS image are relabelled from Rgb24 to Bgr24 before
                // ImageData uses them.
                if (image.ImageType == ImageType.Rgb24) image.ImageType = ImageType.Bgr24;
            }
            else image.LoadImage(this.Link, DecodeOptions.Default);

            return image;
        }

        /// <summary>
        /// Decodes on first access. The result is null when the item has no path, the file is
        /// missing, or every load attempt failed.
        /// </summary>
        public CImage IdrsImage
        {
            get
            {
                if (!HasIdrsImage) LoadIdrsImage();
                return this.idrsImage;
            }
        }

        /// <summary>
        /// Frozen bitmaps are read-only and can be used from threads other than the one that
        /// created them.
        /// </summary>
        public BitmapSource GetBitmapSource()
        {
            if (IdrsImage == null) return null;
            var bitmapSource = idrsImage.CreateBitmapSource();
            if (bitmapSource != null && bitmapSource.CanFreeze)
                bitmapSource.Freeze();
            return bitmapSource;
        }

        protected void UpdateImageType()
        {
            UpdateImageType(BitsPerPixel);
        }
        /// <summary>
        /// Bitonal images default to ".tif" and every other type to ".jpg"; type None gives null.
        /// </summary>
        public override string GetDefaultExtension()
        {
            var _phase = Node.ImageType;

            if (_phase == ImageType.None)
                return null;

            return _phase == ImageType.Bitonal ? ".tif" : ".jpg";
        }

        /// <summary>
        /// Custom links keep the extension the user gave them.
        /// </summary>
        public void UpdateExtension()
        {
            if (!IsCustomLink) link.Extension = GetDefaultExtension();
        }

        protected void UpdateImageType(int bpp)
        {
            Node.SetImageType(Image.GetFromBpp(bpp));
            UpdateExtension();
        }

        /// <summary>
        /// Operations are stored on the parent page per side; an image with no parent has none. The
        /// parent item must be a Page, or the cast throws.
        /// </summary>
        public IEnumerable<Guid> Operations
        {
            get
            {
                var parent = Node.Parent;

                if (parent == null) return new Guid[0];

                var page = (Page)parent.Item;
                return page.GetOperations(Node.IsRear);
            }
        }

        public void AddOperation(Guid guid)
        {
            var parent = Node.Parent;
            if (parent == null) return;

            var page = (Page)parent.Item;
            page.AddOperation(guid, Node.IsRear);
        }

        /// <summary>
        /// Installs image as the decoded image and refreshes type, extension, paper format,
        /// resolution index and size fields. A null image is ignored.
        /// </summary>
        public void Adopt(CImage image, bool isInvalidating = true )
        {
            if (image == null) return;
            var bpp = BitsPerPixel;
            // When image is already the cached instance, the field is cleared first so the
            // Invalidate call cannot dispose the image being adopted.
            if (image == idrsImage)
            {
                idrsImage = null;
                isInvalidating = false;
                InvalidateThumbnail();
            }
            if (isInvalidating) Invalidate(); // to invalidate the thumbnail
            idrsImage = image;
            Touch();
            // The type and extension are recomputed only when the bit depth changed or the link
            // has no extension yet.
            if (bpp != image.BitsPerPixel || !HasExtension) UpdateImageType((int)image.BitsPerPixel);
            var size = SizeInInch;
            PaperFormat = PaperSize.GetFormatTypeFromInch(size.Width, size.Height);
            ResolutionIndex = SystemResolution.GetIndex(image.Resolution);
            Update();
            InvalidateThumbnail();
        }

        /// <summary>
        /// After the base fields are read, a non-custom link that was stored without an extension
        /// gets one from the image type.
        /// </summary>
        internal override bool ReadFields(BinaryReader reader)
        {
            if (!base.ReadFields(reader)) return false;
            if (!IsCustomLink && !HasExtension) UpdateExtension();
            return true;
        }

        /// <summary>
        /// Tries CImageIO up to five times, 100 ms apart, under the instance lock, and returns true
        /// on the first successful decode.
        /// </summary>
        private bool LoadIdrsImage(string path)
        {
            lock (this)
            {
                Exception exception = null;
                var io = new CImageIO(Idrs.Instance);
                const int RETRY = 5;
                for (var i = 0; i < RETRY; i++)
                {
                    try
                    {
                        this.idrsImage = io.LoadImage(path, 0);
                        return true;
                    }
                    catch (Exception ex)
                    {
                        exception = ex;
                        Thread.Sleep(100);
                    }
                }

                io.Dispose();
                if (exception != null)
                    Log.TraceException(exception);
            }
            return false;
        }

        private bool LoadIdrsImage()
        {
            // Any previous decoded image is released before reloading, so a failed load leaves
            // idrsImage null.
            Free();
            if (!HasPath) return false;
            string path = this.Link;
            if (!File.Exists(path)) return false;

            var t = Log.Start("LoadImage");

            // When CImageIO fails, ImageData decodes the file instead and its buffer is converted
            // to an iDRS image under the static lock.
            if (!LoadIdrsImage(path))
            {
                lock (_lockImageData)
                {
                    var image = new ImageData(); image.LoadImage(path);
                    this.idrsImage = image.CreateIdrsImage();
                    image.Unload();
                    Log.TraceWarning("LoadIdrsImage error " + path);
                }
            }
            Update();
            // Records the file's write time and clears both dirty flags, because memory now
            // matches the file.
            _lastModification = System.IO.File.GetLastWriteTimeUtc(path);
            IsDirty = false;
            Node.IsDirtyExternal = false;
            Log.Stop(t);
            return idrsImage != null;
        }

        /// <summary>
        /// Samples are never deleted. Otherwise the image counts as deleted when its page is, or
        /// when the page has deleted this image's side. An image with no page is not deleted.
        /// </summary>
        public override bool IsDeleted()
        {
            if (IsSample) return false;
            var page = Node.RealParent?.Item as Page;
            if (page != null) return page.IsDeleted() || page.IsSideDeleted(Node.IsRear);
            return false;
        }

        /// <summary>
        /// Deletion is stored on the page per side; an image with no page ignores the call.
        /// </summary>
        public override void SetDeleted(bool value = true)
        {
            var page = Node.RealParent?.Item as Page;
            page?.SetDeleted(Node.IsRear, value);
        }

        #region Conversion

        public static Bitmap Convert(CImage source)
        {
            return ImageConverter.Convert(source);
        }

        #endregion

        #region IO

        /// <summary>
        /// Forces a fresh decode from the file, dropping the thumbnail and any cached image first.
        /// </summary>
        public override bool LoadExternal()
        {
            Invalidate();
            return LoadIdrsImage();
        }

        /// <summary>
        /// Only reorders the arguments for the overload below, where fast comes after the
        /// resolutions.
        /// </summary>
        protected override bool SaveExternal(string filepath, int format, uint param, uint quality, bool fast = true,
            long resolutionX = 0, long resolutionY = 0)
        {
            return SaveExternal(filepath, format, param, quality, resolutionX, resolutionY, fast);
        }

        /// <summary>
        /// Writes the image to filepath either through ImageData (the slow path) or through the
        /// iDRS writer (the fast path). A format of -1 is inferred from the extension; unknown
        /// extensions keep -1 and then fall through to the JPEG or TIFF branch below by bit depth
        /// (a .tif name always to TIFF).
        /// </summary>
        protected bool SaveExternal(string filepath, int format, uint param, uint quality, long resolutionX, long resolutionY, bool fast = true)
        {
            if (filepath == null) return false;

            // The extension is lower-cased so ".JPG" and ".jpg" infer the same format.
            var extension = System.IO.Path.GetExtension(filepath).ToLower();
            if (format == -1)
            {
                if (extension == ".jpg" || extension == ".jpeg") format = JpegFormat;
                else if (extension == ".bmp") format = BmpFormat;
                else if (extension == ".png") format = PngFormat;
            }

            // BMP, PNG and JPEG are always written through the iDRS writer. Different X and Y
            // resolutions also force it; the resolutions have no other use in this method.
            fast = fast || format == BmpFormat || format == PngFormat || format == JpegFormat;
            if (resolutionY != 0 && resolutionX != 0 && resolutionX != resolutionY) fast = true;
            // This runs last, so a bitonal image saved as JPEG always goes through ImageData, even
            // when the lines above chose the fast path.
            if (BitsPerPixel == 1 && format == JpegFormat) fast = false;

            // uint.MaxValue asks for maximum quality: 255 on the fast path and 100 on the slow
            // one. Otherwise the fast path scales 0–100 to 0–255, so 80 becomes round(204.0) =
            // 204.
            if (quality == uint.MaxValue) quality = (uint)(fast ? 255 : 100);
            else if (fast) quality = (uint)System.Math.Round(quality * 2.55);

            // GetImageData always returns a new object, so the slow path returns SaveImage's
            // result and never reaches the iDRS writer.
            if (!fast)
            {
                ImageData image = null;
                try
                {
                    image = GetImageData();
                    if (image != null) return image.SaveImage(filepath, (int)quality, (int)param);
                }
                finally
                {
                    image?.Unload();
                }
            }

            // Saving needs decoded pixels; if the file cannot be loaded nothing is written and
            // false is returned.
            if (!HasIdrsImage) LoadIdrsImage();
            if (!HasIdrsImage) return false;

            var idrsImg = IdrsImage;
            var bpp = (int)(idrsImg.BitsPerPixel);
            FileIO.TryWrite(filepath);
            var t = Log.Start("SaveImage");

            var io = new CImageIO(Idrs.Instance);
            ImageFormat idFormat;
            // PNG uses the best compression level; JPEG and TIFF take the scaled quality converted
            // to an iDRS compression quality.
            if (format == BmpFormat)
            {
                idFormat = ImageFormat.Bmp;
            }
            else if (format == PngFormat) {
                io.PngSaveOptions = new CImageSaveOptionsPng() { CompressionLevel = CompressionLevel.Best };
                idFormat = ImageFormat.Png;
            }
            else if (format == JpegFormat || bpp > 1 && extension != ".tif" && extension != ".tiff")
            {
                io.JpegSaveOptions = new CImageSaveOptionsJpeg() { CompressionQuality = ((byte)quality).ToCompressionQuality() };
                idFormat = ImageFormat.Jpeg;
            }
            else
            {
                // The compression the caller chose (param) for the page's depth; without one,
                // bitonal pages use Fax4 and colour pages LZW.
                var chosen = (TiffCompression)param;
                io.TiffSaveOptions = new CImageSaveOptionsTiff(false) { ColorCompression = param != 0 ? chosen : TiffCompression.Lzw, BitonalCompression = param != 0 ? chosen : TiffCompression.Fax4, JpegQuality = ((byte)quality).ToCompressionQuality() };
                idFormat = ImageFormat.Tiff;
            }

            io.SaveImage(idrsImg, filepath, idFormat);
            io.Dispose();

            Log.Stop(t);
            return true;
        }

        #endregion

        #region CIMAGE OPERATIONS

        /// <summary>
        /// Clamps rect to the rotation-aware pixel size and reports whether anything usable is
        /// left.
        /// </summary>
        public bool CanCrop(IpsRect rect)
        {
            var size = PixelSize;
            rect.Clamp(size.Width, size.Height);
            return rect.IsValid();
        }

        /// <summary>
        /// Clamps the rectangle to the image bounds before extracting it; the cropped image
        /// replaces the field and the old one is disposed here.
        /// </summary>
        public void Crop(IpsRect rect)
        {
            using (var oper = new CImageOperationUtils(Idrs.Instance))
            {
                var img = new CImage(Idrs.Instance);
                if (!(IdrsImage.Height >= rect.Bottom && IdrsImage.Width >= rect.Right && rect.Top >= 0 && rect.Left >= 0))
                    rect.Set(
                        rect.Top < 0 ? 0 : rect.Top,
                        rect.Left < 0 ? 0 : rect.Left,
                        IdrsImage.Height < rect.Bottom ? (int)IdrsImage.Height : rect.Bottom,
                        IdrsImage.Width < rect.Right ? (int)IdrsImage.Width : rect.Right);
                // The extracted area is written into the new image, and only then is the old one
                // disposed and replaced.
                oper.ExtractArea(img, rect.ToIdrs(), IdrsImage);
                idrsImage?.Dispose();
                idrsImage = img;
            }
        }

        /// <summary>
        /// Paints rect with the brush's colour through System.Drawing and then converts back to an
        /// iDRS image at the original bit depth. A bitonal page is therefore binarised again after
        /// the fill. If the colour cannot be resolved, the bitmap is discarded and the image is
        /// left unchanged.
        /// </summary>
        public void Fill(IpsRect rect, Brush brush)
        {
            var bpp = (int)IdrsImage.BitsPerPixel;
            var bitmap = Convert(IdrsImage);
            // The WPF brush is turned into its string form so the System.Drawing converter can
            // parse it into a drawing colour.
            var colorStr = new BrushConverter().ConvertToString(brush);
            var color = new ColorConverter().ConvertFromString(colorStr);
            if (color == null) { bitmap.Dispose(); return; }
            using (var graphics = Graphics.FromImage(bitmap))
            {
                graphics.SmoothingMode = SmoothingMode.AntiAlias;
                graphics.InterpolationMode = InterpolationMode.HighQualityBicubic;
                graphics.PixelOffsetMode = PixelOffsetMode.HighQuality;

                var rectF = new RectangleF(new System.Drawing.PointF(rect.Left, rect.Top), new SizeF(rect.GetWidth(), rect.GetHeight()));
                using (var br = new System.Drawing.SolidBrush((System.Drawing.Color)color))
                    graphics.FillRectangle(br, rectF);
            }

            var old = this.idrsImage;
            // The new image is installed before the old one is disposed, so idrsImage never points
            // at a disposed image.
            this.idrsImage = Create(bitmap, bpp);
            bitmap.Dispose();
            old?.Dispose();
        }

        /// <summary>
        /// Converts a bitmap to an iDRS image and then matches the requested depth: 1 binarises
        /// with UTBN into a new image and disposes the intermediate, 8 greyscales in place, and any
        /// other depth is returned as converted.
        /// </summary>
        public static IDRSNET.CImage Create(System.Drawing.Bitmap bitmap, int bpp)
        {
            var img = bitmap.ToCImage();
            if (bpp == 1)
            {
                var binarized = new CImage(Idrs.Instance);
                using (var cb = new CBinarize(Idrs.Instance) { BinarizationType = BinarizationType.Utbn })
                    binarized = cb.Binarize(img);
                img.Dispose();
                return binarized;
            }

            if (bpp == 8)
            {
                using (var cg = new CGreyscale(Idrs.Instance))
                    cg.Greyscale(img);
            }

            return img;
        }

        #endregion

        #region Resolution

        /// <summary>
        /// Combines the bytes of buffer into one number, weighting each byte by 256 per step. With
        /// bigEndian true the walk starts at the last byte, so {0x01, 0x02} gives 0x02 + 0x01 *
        /// 256 = 258; with false it starts at the first byte, giving 0x01 + 0x02 * 256 = 513. An
        /// empty buffer gives 0.
        /// </summary>
        private static long GetValue(byte[] buffer, bool bigEndian)
        {
            var length = buffer.Length;
            long returnValue = 0;
            long multi = 1;
            int direction = bigEndian ? -1 : 1;
            int startIndex = bigEndian ? length - 1 : 0;
            while (length > 0)
            {
                returnValue = returnValue + buffer[startIndex] * multi;
                multi = multi * 256;
                startIndex = startIndex + direction;
                length = length - 1;
            }
            return returnValue;
        }

        /// <summary>
        /// Reads X and Y resolution straight from a TIFF header and leaves both at 0 for non-TIFF
        /// files, missing tags or read errors. Errors are caught and logged. If the Y read fails,
        /// an X value already found is kept.
        /// </summary>
        public static void GetResolution(string imagePath, out long resolutionX, out long resolutionY)
        {
            resolutionX = 0;
            resolutionY = 0;

            BinaryReader binary = null;
            try
            {
                // FileShare.ReadWrite lets the header be read while another process has the file
                // open for writing.
                binary = new BinaryReader(File.Open(imagePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite));
                var header = binary.ReadBytes(4);

                // The TIFF byte-order marks: "II" followed by 42 for little-endian and "MM"
                // followed by 42 for big-endian. A file shorter than four bytes throws here and is
                // only logged.
                var isLittleEndian = (header[0] == 0x49 & header[1] == 0x49 & header[2] == 0x2A & header[3] == 0x00);
                var isBigEndian = (header[0] == 0x4D & header[1] == 0x4D & header[2] == 0x00 & header[3] == 0x2A);
                if (!isLittleEndian && !isBigEndian) return;

                bool bigEndian = header[0] == 0x4D;

                long[] xResolutionBuffer = new long[2] { 0, 0 };
                long[] yResolutionBuffer = new long [2]{ 0, 0 }; ;
                // The next four bytes give the offset of the first directory; only that directory
                // is searched.
                long startOffset = GetValue(binary.ReadBytes(4), bigEndian);
                binary.BaseStream.Seek(startOffset, SeekOrigin.Begin);
                long dePairCount = GetValue(binary.ReadBytes(2), bigEndian);
                // Each entry is read as a 2-byte tag, a 2-byte type, a 4-byte count and a 4-byte
                // value or offset, 12 bytes in total.
                for (var i = 0; i < dePairCount; i++)
                {
                    long[] tagIdBuffer = new long[2];
                    long[] valueBuffer = new long [2];
                    tagIdBuffer[0] = GetValue(binary.ReadBytes(2), bigEndian);
                    tagIdBuffer[1] = GetValue(binary.ReadBytes(2), bigEndian);

                    valueBuffer[0] = GetValue(binary.ReadBytes(4), bigEndian);
                    valueBuffer[1] = GetValue(binary.ReadBytes(4), bigEndian);

                    // 0x011A
                    if (tagIdBuffer[0] == 282 & tagIdBuffer[1] == 5)
                        xResolutionBuffer = valueBuffer;
                    // Tags 282 and 283 are the TIFF XResolution and YResolution fields, and type 5
                    // is a rational. The count and offset are kept for reading the value after the
                    // loop.
                    if (tagIdBuffer[0] == 283 & tagIdBuffer[1] == 5)
                        yResolutionBuffer = valueBuffer;
                }

                // The 4-byte numerator at the stored offset replaces the offset and is divided by
                // the 4-byte denominator after it. With 300 over 1 the result is 300; integer
                // division drops any remainder.
                if (xResolutionBuffer[0] > 0 & xResolutionBuffer[1] > 0)
                {
                    binary.BaseStream.Seek(xResolutionBuffer[1], SeekOrigin.Begin);
                    xResolutionBuffer[1] = GetValue(binary.ReadBytes(4), bigEndian);
                    var xDenominator = GetValue(binary.ReadBytes(4), bigEndian);
                    // When the denominator exceeds the value read, integer division gives 0, which
                    // callers see the same as a missing tag.
                    resolutionX = xDenominator > 0 ? xResolutionBuffer[1] / xDenominator : 0;
                }
                if (yResolutionBuffer[0] > 0 & yResolutionBuffer[1] > 0)
                {
                    binary.BaseStream.Seek(yResolutionBuffer[1], SeekOrigin.Begin);
                    yResolutionBuffer[1] = GetValue(binary.ReadBytes(4), bigEndian);
                    var yDenominator = GetValue(binary.ReadBytes(4), bigEndian);
                    resolutionY = yDenominator > 0 ? yResolutionBuffer[1] / yDenominator : 0;
                }
            }
            catch (Exception ex)
            {
                Log.TraceException(ex);
            }
            finally
            {
                binary?.Close();
            }
        }

        #endregion

        #region Uncommon

        /// <summary>
        /// Zero is ignored, as is an image that cannot be loaded. The helper may replace idrsImage
        /// through ref, so the size fields are read back from the field afterwards.
        /// </summary>
        public void UpdateResolution(uint resolution)
        {
            if (resolution == 0 || IdrsImage == null) return;
            IdrsExtensions.Extensions.UpdateResolution(ref idrsImage, resolution);
            Width = (int)idrsImage.Width;
            Height = (int)idrsImage.Height;
            Resolution = (int)idrsImage.Resolution;
        }

        #endregion

        #region Thumbnail

        /// <summary>
        /// Decodes a thumbnail, retrying five times 200 ms apart. The file's metadata is read first
        /// when update is set or when any size field is still below 1, and the stream is then
        /// rewound for the decoder. Only the last failure is logged.
        /// </summary>
        private BitmapImage GetThumbnail(string path, double x, double y, bool update)
        {
            BitmapImage image = null;
            var t = Log.Start("GetThumbnail");
            Exception exception = null;

            const int RETRY = 5;
            for (var i = 0; i < RETRY; i++)
            {
                try
                {
                    var fs = new FileStream(path, FileMode.Open, FileAccess.Read);
                    if (update || Width < 1 || Height < 1 || Resolution < 1)
                    {
                        using (var img = System.Drawing.Image.FromStream(fs, false, false))
                            Update(img);
                        fs.Seek(0, SeekOrigin.Begin);
                    }

                    image = new BitmapImage();
                    image.BeginInit();
                    // With both limits given, the scale comes from the longer side so the
                    // thumbnail keeps its aspect. For example, 4000 x 3000 with x = y = 200 gives
                    // 200 / 4000 = 0.05 and so 200 x 150. With one limit WPF scales the other side
                    // to keep the aspect ratio.
                    if (x > 0 && y > 0)
                    {
                        var imgDim = Width > Height ? x/Width : y/Height;
                        image.DecodePixelWidth = (int)(imgDim * Width);
                        image.DecodePixelHeight = (int)(imgDim * Height);
                    }
                    else if (x > 0)
                        image.DecodePixelWidth = (int)x;
                    else if (y > 0)
                        image.DecodePixelHeight = (int)y;
                    // OnLoad decodes everything during EndInit, so the stream or file can be
                    // closed right afterwards. IgnoreImageCache makes an overwritten file at the
                    // same path decode again.
                    image.CacheOption = BitmapCacheOption.OnLoad;
                    image.CreateOptions = BitmapCreateOptions.IgnoreImageCache;
                    // Applies only the EXIF rotation, because RotateFlipTypeToRotation drops
                    // mirroring.
                    image.Rotation = RotateFlipTypeToRotation(ExifOrientation);

                    // Stream mode decodes from the already open stream. The other branch closes
                    // the stream first and lets WPF open the path itself.
                    if (SystemVariables.StreamThumbnails)
                    {
                        image.StreamSource = fs;
                        image.EndInit();
                        if (image.CanFreeze) image.Freeze();
                        fs.Flush();
                        fs.Close();
                        fs.Dispose();
                    }
                    else
                    {
                        fs.Flush();
                        fs.Close();
                        fs.Dispose();
                        image.UriSource = new Uri(path);
                        image.EndInit();
                        if (image.CanFreeze) image.Freeze();
                    }
                    exception = null;
                    break;
                }
                catch (Exception ex)
                {
                    exception = ex;
                    Thread.Sleep(200);
                }
            }
            if (exception != null) Log.TraceException(exception);
            Log.Stop(t);
            return image;
        }

        /// <summary>
        /// While the parent is selected and the operation stack has preview on, a temp copy with
        /// the same name is shown instead of the file when it exists. If that copy is missing, the
        /// .tif and .jpg extensions are swapped, so scan.tif also finds scan.jpg.
        /// </summary>
        private BitmapImage GetThumbnail(string path, double x, double y)
        {
            if (Parent != null && Parent.IsSelected && OperationStack != null && OperationStack.PreviewEnabled())
            {
                // check ajusted version
                string imagePath = GetTempPath();
                if (!File.Exists(imagePath))
                {
                    var extension = System.IO.Path.GetExtension(imagePath);
                    var newExtension = extension.Equals(".tif", StringComparison.CurrentCultureIgnoreCase) ? ".jpg" : ".tif";
                    imagePath = imagePath.Substring(0, imagePath.Length - extension.Length) + newExtension;
                }
                // update is true for the preview file so its own size and orientation replace the
                // cached ones before scaling.
                if (File.Exists(imagePath)) return GetThumbnail(imagePath, x, y, true);
            }
            return GetThumbnail(path, x, y, false);
        }

        /// <summary>
        /// Returns null when the item has no file. FastMode skips the instance lock, so thumbnail
        /// decoding can overlap with other loads on the same item.
        /// </summary>
        public BitmapImage GetThumbnail(double x, double y)
        {
            var path = PathOnDisk;
            if (path == null || !File.Exists(path)) return null;
            if (SystemVariables.FastMode) return GetThumbnail(path, x, y);

            lock (this)
            {
                return GetThumbnail(path, x, y);
            }
        }
        #endregion
    }
}
