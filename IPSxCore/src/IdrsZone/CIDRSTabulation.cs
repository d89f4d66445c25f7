/*
 * Carries an immutable tab-stop count emitted before a word in zone child lists.
 */
namespace IdrsZone
{
    public class CIDRSTabulation
    {
        public int Count { get; private set; }

        public CIDRSTabulation(int count)
        {
            Count = count;
        }
    }
}
