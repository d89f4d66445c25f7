/*
 * Multiplies by the resolution before dividing by 100, so 150 at 96 gives 144, truncated.
 */
namespace IPSxCore.Extensions
{
    public static class IntExtension
    {
        public static int ConvertCentiInchToPixel(this int cinch, int resolution)
        {
            int result = cinch;
            result *= resolution;
            result /= 100;
            return result;
        }
    }
}
