// Stand-in for the outside barcode library "Aspose.BarCode": the barcode image builder its callers
// use, drawing through ZXing.Net. The callers name symbologies only by number; the numbers they
// treat as two-dimensional (bits 33 to 37 and 55) are drawn as QR Code, all others as Code 128.
// Sizes are in millimetres at the builder's resolution. The licence call is kept and changes
// nothing.
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using ZXing;
using ZXing.Common;

namespace Aspose.BarCode
{
    public class License
    {
        /// <summary>Nothing to license here: the call is accepted and has no effect.</summary>
        public void SetLicense(string licenseName) { }
    }

    /// <summary>Barcode symbologies, as the bit values the callers give.</summary>
    [Flags]
    public enum Symbology : long { }

    public enum ResolutionMode { Graphics = 0, Printer = 1, Customized = 2 }

    /// <summary>Where the code text goes: in the callers' order top, bottom, hidden.</summary>
    public enum CodeLocation { Above = 0, Below = 1, None = 2 }

    public class Resolution
    {
        public Resolution(float horizontal, float vertical, ResolutionMode mode)
        {
            Horizontal = horizontal;
            Vertical = vertical;
            Mode = mode;
        }

        public float Horizontal { get; }
        public float Vertical { get; }
        public ResolutionMode Mode { get; }
    }

    public class BarCodeBuilder
    {
        private const long TwoDimensional = (0x1FL << 33) | (1L << 55);

        public string CodeText { get; set; }
        public Symbology SymbologyType { get; set; }
        public Resolution Resolution { get; set; } = new Resolution(96, 96, ResolutionMode.Graphics);
        public Font CodeTextFont { get; set; } = new Font(FontFamily.GenericSansSerif, 8);
        public CodeLocation CodeLocation { get; set; } = CodeLocation.Below;
        public bool ThrowExceptionWhenCodeTextIncorrect { get; set; } = true;
        public bool AutoSize { get; set; } = true;
        /// <summary>Width of the narrowest bar or of a 2D module, in millimetres.</summary>
        public float xDimension { get; set; } = 0.5f;
        /// <summary>Height of a 2D module, in millimetres.</summary>
        public float yDimension { get; set; } = 0.5f;
        public float WideNarrowRatio { get; set; } = 3f;
        /// <summary>Height of the bars of a linear code, in millimetres.</summary>
        public float BarHeight { get; set; } = 15f;

        private bool IsTwoDimensional
        {
            get { return ((long)SymbologyType & TwoDimensional) != 0; }
        }

        private int Pixels(float millimetres, float dpi)
        {
            return Math.Max(1, (int)Math.Round(millimetres * dpi / 25.4));
        }

        public Bitmap GenerateBarCodeImage()
        {
            var dpiX = Resolution.Horizontal > 0 ? Resolution.Horizontal : 96;
            var dpiY = Resolution.Vertical > 0 ? Resolution.Vertical : 96;
            var twoD = IsTwoDimensional;
            var format = twoD ? BarcodeFormat.QR_CODE : BarcodeFormat.CODE_128;
            BitMatrix matrix;
            try
            {
                matrix = new MultiFormatWriter().encode(CodeText ?? string.Empty, format, 0, 0);
            }
            catch (Exception)
            {
                if (ThrowExceptionWhenCodeTextIncorrect) throw;
                return null;
            }

            var module = Pixels(xDimension, dpiX);
            var moduleHeight = twoD ? Pixels(yDimension, dpiY) : Pixels(BarHeight, dpiY);
            var rows = twoD ? matrix.Height : 1;
            var codeWidth = matrix.Width * module;
            var codeHeight = rows * moduleHeight;
            var showText = CodeLocation != CodeLocation.None && !string.IsNullOrEmpty(CodeText);
            var textHeight = showText ? (int)Math.Ceiling(CodeTextFont.GetHeight(dpiY)) + 2 : 0;

            var bitmap = new Bitmap(codeWidth, codeHeight + textHeight, PixelFormat.Format24bppRgb);
            bitmap.SetResolution(dpiX, dpiY);
            using (var g = Graphics.FromImage(bitmap))
            {
                g.Clear(Color.White);
                var top = CodeLocation == CodeLocation.Above ? textHeight : 0;
                for (int y = 0; y < rows; y++)
                    for (int x = 0; x < matrix.Width; x++)
                        if (matrix[x, twoD ? y : matrix.Height / 2])
                            g.FillRectangle(Brushes.Black, x * module, top + y * moduleHeight, module, moduleHeight);
                if (showText)
                {
                    var textTop = CodeLocation == CodeLocation.Above ? 0 : codeHeight;
                    using (var centre = new StringFormat { Alignment = StringAlignment.Center })
                        g.DrawString(CodeText, CodeTextFont, Brushes.Black, new RectangleF(0, textTop, codeWidth, textHeight), centre);
                }
            }
            return bitmap;
        }
    }
}
