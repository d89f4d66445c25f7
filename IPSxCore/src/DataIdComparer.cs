/*
 * Compares HierarchicalData items only by Id, and hashes by Id, so hash-based collections treat
 * items with equal Ids as the same.
 */
using System.Collections.Generic;

namespace IPSxCore
{
    public class DataIdComparer : IEqualityComparer<HierarchicalData>
    {
        public bool Equals(HierarchicalData a, HierarchicalData b)
        {
            return (a.Id == b.Id);
        }

        public int GetHashCode(HierarchicalData m)
        {
            return m.Id.GetHashCode();
        }
    }
}
