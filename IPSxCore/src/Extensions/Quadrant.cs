/*
 * Maps angles in degrees onto the four right-angle quadrants, returning an index 0 to 3 that
 * matches the positions in Integers and Reals. GetNearest rounds any angle to the nearest index.
 * The Get overloads return an index only for an angle on or near a multiple of 90, and -1
 * otherwise, taking their tolerance from Values.AreClose.
 */
using System;

namespace IPSxCore.Extensions
{
    public static class Quadrant
    {
        public static int[] Integers           = { 0,  90,  180,  270 };
        public static int[] IntegersWithout0   = {     90,  180,  270 };
        public static double[] Reals              = { 0.0,  90.0, 180.0, 270.0 };

        public static uint GetNearest(uint degree)
        {
            // Adding 45 before dividing rounds to the nearest quarter: 44 gives 0, 46 gives 1, and
            // 350 wraps to 35 and gives 0.
            degree += 45;
            degree %= 360;

            return degree / 90;
        }

        public static uint GetNearest(int degree)
        {
            degree += 45;
            degree %= 360;
            // The C# remainder keeps the sign, so -100 becomes -55, then 305, giving 3.
            if (degree < 0) degree += 360;

            return (uint)degree / 90;
        }

        /// <summary>
        /// The cast truncates toward zero before rounding, so 44.9 counts as 44.
        /// </summary>
        public static uint GetNearest(double degree) => GetNearest((int)degree);

        public static uint GetNearest(float degree) => GetNearest((int)degree);

        /// <summary>
        /// Gets nearest quadrant from degree
        /// </summary>
        /// <param name="degree">-31, 90, 456.77, -1111</param>
        /// <returns>-1 if not belongs to 0, 90, 180, 270</returns>
        public static int Get(int degree)
        {
            degree %= 360;
            if (degree < 0) degree += 360;

            int result = Math.DivRem(degree, 90, out int remainder);

            return remainder == 0 ? result : -1;
        }

        /// <summary>
        /// Gets nearest quadrant from degree
        /// </summary>
        /// <param name="degree">-31, 90, 456.77, -1111</param>
        /// <param name="smallDegree">if close integer of degree less or equal smallDegree, result equal integer</param>
        /// <returns>-1 if not belongs to 0, 90, 180, 270</returns>
        public static int Get(int degree, int smallDegree)
        {
            int result = -1;

            degree %= 360;
            if (degree < 0) degree += 360;

            // The int AreClose is strict, so a smallDegree of 1 accepts only exact multiples. With
            // 5, 356 lies within 5 of 360 and gives 0.
            if (Values.AreClose(degree, 0, smallDegree) || Values.AreClose(degree, 360, smallDegree)) result = 0;
            else if (Values.AreClose(degree, 90, smallDegree)) result = 1;
            else if (Values.AreClose(degree, 180, smallDegree)) result = 2;
            else if (Values.AreClose(degree, 270, smallDegree)) result = 3;
            
            return result;
        }

        public static int Get(double degree, double smallDegree = .06) 
        {
            int result = -1;

            // IEEERemainder yields a value from -180 to 180, so 450.03 becomes 90.03 and gives 1,
            // and -0.03 becomes 359.97, close to 360.
            degree = Math.IEEERemainder(degree, 360);
            if (degree < 0) degree += 360;

            if (Values.AreClose(degree, 0, smallDegree) || Values.AreClose(degree, 360, smallDegree)) result = 0;
            else if (Values.AreClose(degree, 90, smallDegree)) result = 1;
            else if (Values.AreClose(degree, 180, smallDegree)) result = 2;
            else if (Values.AreClose(degree, 270, smallDegree)) result = 3;

            return result;
        }
    }
}
