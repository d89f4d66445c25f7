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

        /// <summary>Copies every value of other into this collection (replacing values of the same name).</summary>
        public void Add(VariableCollection other)
        {
            foreach (var pair in other)
                this[pair.Key] = pair.Value;
        }

        /// <summary>Sets name.Top, .Left, .Bottom, .Right, .Width and .Height from rect (null rect sets nothing).</summary>
        public void AddRectangle(string name, IpsRect rect)
        {
            if (rect == null) return;
            this[name + ".Top"] = rect.Top;
            this[name + ".Left"] = rect.Left;
            this[name + ".Bottom"] = rect.Bottom;
            this[name + ".Right"] = rect.Right;
            this[name + ".Width"] = rect.Right - rect.Left;
            this[name + ".Height"] = rect.Bottom - rect.Top;
        }

        public new object this[string name]
        {
            get { return TryGetValue(name, out object value) ? value : null; }
            set { base[name] = value; }
        }
    }
}
