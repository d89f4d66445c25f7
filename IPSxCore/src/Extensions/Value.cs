/*
 * Extension helpers for doubles, floats and ints: tolerance-based tests for zero and one, a
 * bit-level NaN test, rounding to int and byte, and clamping to ranges, including percent ranges.
 * Every percent clamp funnels into one two-bound overload per type. NaN is found by reading the
 * raw IEEE 754 bits through the overlaid NanUnion struct.
 */
using System;

namespace IPSxCore.Extensions
{
    public static class Value
    {
        public const double SmallDegree = 0.06;

        // 1.53e-06 double
        public const float FloatEpsilon = 1.53e-06f;
        public const double DoubleEpsilon = 1.53e-06;

        internal const double DBL_EPSILON = 2.220446049250313e-16;
        internal const float FLT_MIN = 1.175494351e-38F;

        public static bool IsInfinity(this double value)
        {
            return double.IsInfinity(value);
        }

        public static bool IsPositiveInfinity(this double value)
        {
            return double.IsPositiveInfinity(value);
        }

        public static bool IsNaN(this double value)
        {
            // Reads the raw bits through the overlaid struct. The top 12 bits hold the sign and
            // exponent, and the low 52 hold the mantissa. NaN needs an all-ones exponent, with
            // either sign, and a nonzero mantissa. Infinity has the same exponent but a zero
            // mantissa, so it returns false.
            NanUnion v = new NanUnion { DoubleValue = value };
            UInt64 signif = v.UintValue & 0xFFF0000000000000UL;
            UInt64 payload = (v.UintValue & 0x000FFFFFFFFFFFFFUL);
            return ((signif == 0x7FF0000000000000UL || signif == 0xFFF0000000000000UL) &&
                payload != 0);
        }

        public static bool IsZero(this double value)
        {
            // The tolerance is ten machine epsilons, about 2.2e-15, so 1e-15 counts as zero while
            // 1e-14 does not.
            return Math.Abs(value) < DBL_EPSILON * 10.0;
        }

        public static bool IsOne(this double value)
        {
            return Math.Abs(value - 1.0) < DBL_EPSILON * 10.0;
        }

        public static bool IsBetweenZeroAndOne(this double val)
        {
            return Values.GreaterThanOrClose(val, 0.0) && Values.LessThanOrClose(val, 1.0);
        }

        public static int ToInt(this double val)
        {
            // Rounds half away from zero: 2.5 becomes 3.0 and truncates to 3, while -2.5 becomes
            // -3.0 and truncates to -3.
            return (int)(0 < val ? val + 0.5 : val - 0.5);
        }

        public static int ToInt(this float val)
        {
            return (int)(0 < val ? val + 0.5f : val - 0.5f);
        }

        public static byte ToByte(this double val)
        {
            return (byte)(0 < val ? val + 0.5 : val - 0.5);
        }

        public static byte ToByte(this float val)
        {
            return (byte)(0 < val ? val + 0.5f : val - 0.5f);
        }

        public static float Clamp(this float value, float min, float max)
        {
            // If min exceeds max, the result is min, because Math.Max is applied last.
            return Math.Max(min, Math.Min(value, max));
        }

        public static double Clamp(this double value, double min, double max)
        {
            return Math.Max(min, Math.Min(value, max));
        }

        static public double ClampPercent(double value, double min, double max)
        {
            // In-range values are rounded up, so 42.1 gives 43 and -3.7 gives -3. Values outside
            // the bounds return the bound itself, unrounded.
            return (value < min) ? min : (value > max) ? max : Math.Ceiling(value);
        }

        static public double ClampPercent(this double value)
        {
            return ClampPercent(value, -100, 100);
        }

        static public double ClampPositivePercent(double value)
        {
            return ClampPercent(value, 0, 100);
        }

        static public float ClampPercent(this float value, float min, float max)
        {
            return (value < min) ? min : (value > max) ? max : (float)Math.Ceiling(value);
        }

        /// <summary>
        /// Clamp percent in [-100, 100]
        /// </summary>
        static public float ClampPercent(this float value)
        {
            return ClampPercent(value, -100, 100);
        }

        /// <summary>
        /// Clamp percent in [0, 100]
        /// </summary>
        static public float ClampPositivePercent(this float value)
        {
            return ClampPercent(value, 0, 100);
        }

        static public int Clamp(this int value, int min, int max)
        {
            return Math.Max(min, Math.Min(value, max));
        }

        static public int ClampPercent(this int value)
        {
            // Integers need no rounding, so the int percent clamps go straight to Clamp.
            return Clamp(value, -100, 100);
        }

        static public int ClampPositivePercent(this int value)
        {
            return Clamp(value, 0, 100);
        }

        /// <summary>
        /// Explicit layout puts both fields at offset 0, so after DoubleValue is written, UintValue
        /// returns the same 64 bits as an unsigned integer.
        /// </summary>
        [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Explicit)]
        private struct NanUnion
        {
            [System.Runtime.InteropServices.FieldOffset(0)]
            internal double DoubleValue;
            [System.Runtime.InteropServices.FieldOffset(0)]
            internal UInt64 UintValue;
        };
    };
};
