/*
 * Treats two batches as equal when their Id values match, and hashes on Id alone to stay
 * consistent with that.
 */
using System.Collections.Generic;

namespace SydaDor
{
    public class BatchIdComparer : IEqualityComparer<ManagedBatch>
    {
        public bool Equals(ManagedBatch a, ManagedBatch b)
        {
            return a.Id == b.Id;
        }

        public int GetHashCode(ManagedBatch m)
        {
            return m.Id.GetHashCode();
        }
    }
}
