/*
 * Treats two project transfer objects as equal when their Id values match, and hashes on Id alone
 * to stay consistent.
 */
using System.Collections.Generic;

namespace SydaDor
{
    public class ProjectTOIdComparer : IEqualityComparer<ManagedProjectTO>
    {
        public bool Equals(ManagedProjectTO a, ManagedProjectTO b)
        {
            return a.Id == b.Id;
        }

        public int GetHashCode(ManagedProjectTO m)
        {
            return m.Id.GetHashCode();
        }
    }
}
