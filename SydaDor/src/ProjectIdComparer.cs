/*
 * Treats two projects as equal when their Id values match, and hashes on Id alone to stay
 * consistent with that.
 */
using System.Collections.Generic;

namespace SydaDor
{
    public class ProjectIdComparer : IEqualityComparer<ManagedProject>
    {
        public bool Equals(ManagedProject a, ManagedProject b)
        {
            return a.Id == b.Id;
        }

        public int GetHashCode(ManagedProject m)
        {
            return m.Id.GetHashCode();
        }
    }
}
