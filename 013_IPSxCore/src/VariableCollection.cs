using System;
using System.Collections.Generic;

namespace IPSxCore
{
    /// <summary>
    /// Values of the variables an expression reads, by name (case-insensitive). Reading a name
    /// that is not set gives null.
    /// </summary>
    public class VariableCollection : Dictionary<string, object>
    {
        public VariableCollection() : base(StringComparer.InvariantCultureIgnoreCase) { }

        /// <summary>A copy of other (null gives an empty collection).</summary>
        public VariableCollection(IDictionary<string, object> other)
            : base(other ?? new Dictionary<string, object>(), StringComparer.InvariantCultureIgnoreCase) { }

        public new object this[string name]
        {
            get { return TryGetValue(name, out object value) ? value : null; }
            set { base[name] = value; }
        }
    }
}
