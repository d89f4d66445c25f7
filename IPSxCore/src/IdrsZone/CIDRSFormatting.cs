/*
 * Wraps an immutable eFormatType marker that GetChildren interleaves with text elements.
 */
namespace IdrsZone
{
    public class CIDRSFormatting
    {
        public eFormatType Format { get; private set; }

        public CIDRSFormatting(eFormatType format)
        {
            Format = format;
        }
    }
}
