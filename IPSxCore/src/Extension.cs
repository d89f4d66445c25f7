using System.Collections.Generic;

namespace IPSxCore
{
    /// <summary>Helpers on sequences.</summary>
    public static class Extension
    {
        /// <summary>Position of the first element equal to item; -1 when there is none.</summary>
        public static int IndexOf<T>(IEnumerable<T> source, T item)
        {
            int index = 0;
            foreach (var element in source)
            {
                if (EqualityComparer<T>.Default.Equals(element, item))
                    return index;
                index++;
            }
            return -1;
        }
    }
}
