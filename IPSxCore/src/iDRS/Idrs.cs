using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using IDRSNET;
using ColorMode = IDRSNET.ColorMode;

namespace IPSxCore
{
    /// <summary>The one OCR engine handle of the process, made on first use.</summary>
    public static class Idrs
    {
        private static readonly object _lock = new object();
        private static CIDRS _instance;

        public static CIDRS Instance
        {
            get
            {
                if (_instance == null)
                    lock (_lock)
                        if (_instance == null)
                            _instance = new CIDRS();
                return _instance;
            }
        }

        /// <summary>Frees the engine handle; the next use of Instance makes a new one (e.g. after the language modules changed).</summary>
        public static void Reset()
        {
            lock (_lock)
            {
                _instance?.Dispose();
                _instance = null;
            }
        }
    }

    /// <summary>How recognized text is copied: minimum line height, the mark for rejected characters, and the blobs (words) met.</summary>
    public class CaptureOptions : INotifyPropertyChanged
    {
        private int _minimumLineHeight;
        private string _unrecognizedCharacter;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>Lines lower than this (pixels) are skipped; 0 keeps every line.</summary>
        public int MinimumLineHeight
        {
            get => _minimumLineHeight;
            set
            {
                if (_minimumLineHeight == value) return;
                _minimumLineHeight = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(MinimumLineHeight)));
            }
        }

        /// <summary>Written instead of a character whose confidence is 0 (null keeps the engine's guess).</summary>
        public string UnrecognizedCharacter
        {
            get => _unrecognizedCharacter;
            set
            {
                if (_unrecognizedCharacter == value) return;
                _unrecognizedCharacter = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(UnrecognizedCharacter)));
            }
        }

        /// <summary>The words of the last zone walked, with their box and style.</summary>
        public List<Blob> Blobs { get; } = new List<Blob>();
    }

    /// <summary>Copies the recognized text of zones and barcodes into a StringBuilder.</summary>
    public static class Capture
    {
        /// <summary>All the text of a zone: words separated by spaces, lines by new lines.</summary>
        public static void CopyText(CPageZone zone, StringBuilder text, CaptureOptions options, Flag flags, int minimumLineHeight)
        {
            CopyText(zone, text, 0, -1, options, flags, minimumLineHeight);
        }

        /// <summary>
        /// The text of a zone from character start to end (-1: to the end), counted over the
        /// characters written.
        /// </summary>
        public static void CopyText(CPageZone zone, StringBuilder text, int start, int end, CaptureOptions options, Flag flags, int minimumLineHeight = 0)
        {
            if (zone == null) return;
            if (minimumLineHeight <= 0 && options != null) minimumLineHeight = options.MinimumLineHeight;
            var all = new StringBuilder();
            if (zone is CPageZoneText textZone)
            {
                foreach (var group in textZone.ParagraphsGroups)
                    foreach (var paragraph in group.Paragraphs)
                        foreach (var line in paragraph.TextLines)
                        {
                            var box = line.BoundingPolygon?.BoundingBox;
                            if (minimumLineHeight > 0 && box != null && box.Bottom - box.Top < minimumLineHeight)
                                continue;
                            int lineStart = all.Length;
                            foreach (var word in line.Words)
                            {
                                if (all.Length > lineStart) all.Append(' ');
                                foreach (var element in word.TextElements)
                                {
                                    if (element.OcrConfidence == 0 && options?.UnrecognizedCharacter != null)
                                        all.Append(options.UnrecognizedCharacter);
                                    else if (element.OcrConfidence > 0 || (flags & Flag.SkipRejected) == 0)
                                        all.Append(element.TextValue);
                                }
                            }
                            if (all.Length > lineStart)
                                all.Append((flags & Flag.KeepLines) != 0 ? '\n' : ' ');
                        }
            }
            else if (zone is CPageZoneTable table)
            {
                foreach (var cell in table.Cells)
                    foreach (var inner in cell.Zones)
                    {
                        int before = all.Length;
                        CopyText(inner, all, 0, -1, options, flags, minimumLineHeight);
                        if (all.Length > before) all.Append(' ');
                    }
            }
            Append(text, all.ToString().TrimEnd(' ', '\n'), start, end);
        }

        /// <summary>The values of barcodes, separated by spaces, from character start to end.</summary>
        public static void CopyText(List<CBarcode> barcodes, StringBuilder text, int start, int end, CaptureOptions options, Flag flags, int minimumLineHeight = 0)
        {
            if (barcodes == null) return;
            var all = new StringBuilder();
            foreach (var barcode in barcodes)
            {
                if (string.IsNullOrEmpty(barcode?.Value)) continue;
                if (all.Length > 0) all.Append(' ');
                all.Append(barcode.Value);
            }
            Append(text, all.ToString(), start, end);
        }

        private static void Append(StringBuilder text, string value, int start, int end)
        {
            if (start < 0) start = 0;
            if (start >= value.Length) return;
            int stop = end < 0 || end > value.Length ? value.Length : end;
            if (stop > start) text.Append(value, start, stop - start);
        }
    }

    public static class ImageFileFormats
    {
        public static int GetBpp(ColorMode colorMode)
        {
            switch (colorMode)
            {
                case ColorMode.BlackWhite_1: return 1;
                case ColorMode.GrayScale_8: return 8;
                default: return 24;
            }
        }
    }

    /// <summary>Engine images to GDI+ bitmaps.</summary>
    public static class ImageConverter
    {
        public static Bitmap Convert(CImage source)
        {
            if (source == null || source.IsEmpty) return null;
            int width = (int)source.Width, height = (int)source.Height, stride = (int)source.ByteWidth;
            var format = source.ColorMode == ColorMode.BlackWhite_1 ? PixelFormat.Format1bppIndexed
                : source.ColorMode == ColorMode.GrayScale_8 ? PixelFormat.Format8bppIndexed : PixelFormat.Format24bppRgb;
            var bitmap = new Bitmap(width, height, format);
            if (source.Resolution > 0) bitmap.SetResolution(source.Resolution, source.Resolution);
            if (format != PixelFormat.Format24bppRgb)
            {
                var palette = bitmap.Palette;
                if (format == PixelFormat.Format1bppIndexed)
                {
                    // Engine bit 1 is black.
                    palette.Entries[0] = Color.White;
                    palette.Entries[1] = Color.Black;
                }
                else
                    for (int i = 0; i < 256; i++) palette.Entries[i] = Color.FromArgb(i, i, i);
                bitmap.Palette = palette;
            }
            var data = bitmap.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.WriteOnly, format);
            try
            {
                var buffer = source.ImagePixels.PixelsBuffer;
                var row = new byte[Math.Abs(data.Stride)];
                for (int y = 0; y < height; y++)
                {
                    Array.Clear(row, 0, row.Length);
                    if (format == PixelFormat.Format24bppRgb)
                        for (int x = 0; x < width; x++)
                        {
                            // GDI+ keeps 24-bit pixels as BGR.
                            row[3 * x] = buffer[y * stride + 3 * x + 2];
                            row[3 * x + 1] = buffer[y * stride + 3 * x + 1];
                            row[3 * x + 2] = buffer[y * stride + 3 * x];
                        }
                    else
                        Buffer.BlockCopy(buffer, y * stride, row, 0, Math.Min(stride, row.Length));
                    Marshal.Copy(row, 0, data.Scan0 + y * data.Stride, row.Length);
                }
            }
            finally
            {
                bitmap.UnlockBits(data);
            }
            return bitmap;
        }
    }
}

namespace IPSxCore.iDRS
{
    public static class CompressionQualityExtensions
    {
        /// <summary>A 0..255 quality byte as the engine's JPEG quality 1..100.</summary>
        public static int ToCompressionQuality(this byte quality) => Math.Max(1, (int)Math.Round(quality * 100 / 255.0));
    }

    /// <summary>
    /// Points the native DLL search path at a folder (the OCR engine's language modules) while
    /// alive; Dispose restores the default search path. Outside Windows there is nothing to set.
    /// </summary>
    public class SwapDLLDirectory : IDisposable
    {
        [DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern bool SetDllDirectory(string path);

        private bool _set;

        public SwapDLLDirectory(string directory)
        {
            if (Environment.OSVersion.Platform == PlatformID.Win32NT && Directory.Exists(directory))
                _set = SetDllDirectory(directory);
        }

        public void Dispose()
        {
            if (_set) SetDllDirectory(null);
            _set = false;
        }
    }
}
