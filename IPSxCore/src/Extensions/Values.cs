/*
 * Compares numbers with a tolerance and finds a value's position among sorted thresholds. Quadrant
 * relies on the AreClose overloads that take an explicit tolerance.
 */
using System;
using System.Collections.Generic;

namespace IPSxCore.Extensions
{ 
    public static class Values
    {
        public static bool AreClose(double value1, double value2, double epsilon) => Math.Abs(value1 - value2) < epsilon;

        public static bool AreClose(double value1, double value2)
        {
            //equality check first because of infinity values
            if (value1 == value2) return true;

            // The tolerance grows with magnitude: the double machine epsilon times the sum of both
            // absolute values plus 10, so values near zero still get an absolute margin.
            var eps = (Math.Abs(value1) + Math.Abs(value2) + 10.0) * 2.220446049250313E-16;
            var delta = value1 - value2;
            
            return (-eps < delta) && (eps > delta);
        }

        public static bool LessThan(double value1, double value2) => value1 < value2 && !AreClose(value1, value2);
        public static bool GreaterThan(double value1, double value2) => value1 > value2 && !AreClose(value1, value2);
        public static bool LessThanOrClose(double value1, double value2) => value1 < value2 || AreClose(value1, value2);
        public static bool GreaterThanOrClose(double value1, double value2) => value1 > value2 || AreClose(value1, value2);

        public static bool AreClose(float value1, float value2, float epsilon = 1.53E-06f) => Math.Abs(value1 - value2) < epsilon;

        public static bool AreClose(int value1, int value2, int epsilon = 1) => Math.Abs(value1 - value2) < epsilon;

        /// <summary>
        /// Counts the leading items not greater than value, so the input must be ascending: 100
        /// against 0, 90, 180, 270 gives 2.
        /// </summary>
        public static int GetNearest(this int value, IEnumerable<int> values)
        {
            int result = 0;

            foreach (int item in values) {
                if (item > value)
                    break;

                result++;
            }

            return result;
        }
    }
}
