/*
 * Helpers for WPF colors that derive a darker or lighter shade of a color and convert between RGB
 * channels and hue, saturation and value. ToHSV returns hue in degrees from 0 to 360, with
 * saturation and value from 0 to 1. GetColorFromHSV and FromHSV take the same ranges, so the two
 * directions can be chained.
 */
using System;
using System.Windows.Media;

namespace IPSxCore.Extensions
{
    public static class ColorExtensions
    {
        /// <summary>
        /// A negative factor scales every channel toward 0 by 1 + factor. A zero or positive factor
        /// moves each channel that fraction of the way toward 255. Alpha is kept, and the byte
        /// casts drop fractions. For example, -0.25 turns a channel of 200 into 150, and 0.5 turns
        /// 100 into 177.5, which is stored as 177.
        /// </summary>
        public static Color GetSecondaryColor(this Color color, float correctionFactor)
        {
            float red = color.R;
            float green = color.G;
            float blue = color.B;

            if (correctionFactor < 0)
            {
                correctionFactor = 1 + correctionFactor;
                red *= correctionFactor;
                green *= correctionFactor;
                blue *= correctionFactor;
            }
            else
            {
                red = (255f - red) * correctionFactor + red;
                green = (255f - green) * correctionFactor + green;
                blue = (255f - blue) * correctionFactor + blue;
            }

            return Color.FromArgb(color.A, (byte)red, (byte)green, (byte)blue);
        }

        public static void ToHSV(this Color color, out double h, out double s, out double v)
        {
            ToHSV(color.R, color.G, color.B, out h, out s, out v);
        }

        /// <summary>
        /// Takes channels from 0 to 255. v is the largest normalized channel and s is the spread
        /// divided by it. Hue comes from whichever channel is largest, is wrapped into 0..1 and is
        /// then scaled to degrees. A spread under 0.001, which is smaller than one channel step,
        /// counts as gray with hue and saturation 0. For example, (0, 255, 0) gives h 120, s 1 and
        /// v 1.
        /// </summary>
        public static void ToHSV(double r, double g, double b, out double h, out double s, out double v)
        {
            var red = r / 255d;
            var green = g / 255d;
            var blue = b / 255d;

            var min = Math.Min(Math.Min(red, green), blue);
            var max = Math.Max(Math.Max(red, green), blue);
            var deltaMax = max - min;

            v = max;
            h = 0.0;

            if (Math.Abs(deltaMax - 0.0) < 0.001)
            {
                h = 0;
                s = 0;
            }
            else
            {
                s = deltaMax / max;
                var deltaRed = ((max - red) / 6d + deltaMax / 2d) / deltaMax;
                var deltaGreen = ((max - green) / 6d + deltaMax / 2d) / deltaMax;
                var deltaBlue = ((max - @blue) / 6d + deltaMax / 2d) / deltaMax;

                if (red == max)
                    h = deltaBlue - deltaGreen;
                else if (green == max)
                    h = (1.0 / 3.0) + deltaRed - deltaBlue;
                else if (blue == max)
                    h = (2.0 / 3.0) + deltaGreen - deltaRed;

                if (h < 0)
                    h = h + 1;

                if (h > 1)
                    h = h - 1;
            }

            h = h * 360d;
        }

        public static Color GetColorFromHSV(double hue, double saturation, double value)
        {
            // Convert.ToByte rounds halves to even and throws OverflowException for results
            // outside 0..255.
            value = value * 255d;

            byte converted = Convert.ToByte(value);
            if (saturation == 0)
                return Color.FromArgb(255, converted, converted, converted);

            // Splits hue into a 60-degree sector i and a fraction f, and 360 wraps to sector 0.
            // For example, hue 90 with s 1 and v 1 gives i 1 and f 0.5, and q and t are 127.5,
            // which rounds to 128. The result is (128, 255, 0).
            hue /= 60;
            int i = Convert.ToInt32(Math.Floor(hue)) % 6;
            double f = hue - Math.Floor(hue);
            byte p = Convert.ToByte(value * (1d - saturation));
            byte q = Convert.ToByte(value * (1d - f * saturation));
            byte t = Convert.ToByte(value * (1d - (1d - f) * saturation));

            if (i == 0)
                return Color.FromArgb(255, converted, t, p);
            else if (i == 1)
                return Color.FromArgb(255, q, converted, p);
            else if (i == 2)
                return Color.FromArgb(255, p, converted, t);
            else if (i == 3)
                return Color.FromArgb(255, p, q, converted);
            else if (i == 4)
                return Color.FromArgb(255, t, p, converted);
            else
                return Color.FromArgb(255, converted, p, q);

        }

        /// <summary>
        /// Replaces the caller's variable through ref, and alpha becomes 255 whatever it was
        /// before.
        /// </summary>
        public static void FromHSV(ref this Color color, double hue, double saturation, double value)
        {
            color = GetColorFromHSV(hue, saturation, value);
        }
    }
}
