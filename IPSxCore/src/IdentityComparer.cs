/*
 * Compares IIdentified items by Id only; any null argument makes them unequal, even when both are
 * null.
 */
using System.Collections.Generic;

namespace IPSxCore
{
    public class IdentityComparer<T> : IEqualityComparer<T> where T : IIdentified
    {
        public bool Equals(T a, T b)
        {
            return ((b != null) && (a != null) && (a.Id == b.Id));
        }

        public int GetHashCode(T m)
        {
            return m.Id.GetHashCode();
        }
    }
}
