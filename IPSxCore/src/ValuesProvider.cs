/*
 * An observable list of values; Generate clears the dirty flag and returns the list itself.
 */
namespace IPSxCore
{
    using System.Collections;
    using System.Collections.Generic;

    public class ValuesProvider<T> : ObservableCollectionEx<T>, IValueProvider
    {
        public ValuesProvider()
        {
        }

        public ValuesProvider(IEnumerable<T> collection) : base(collection)
        {
        }

        public ValuesProvider(List<T> list) : base(list)
        {
        }

        public virtual bool IsDirty { get; protected set; }

        /// <summary>
        /// This implementation ignores parameter; derived types can override it to build values.
        /// </summary>
        public virtual IEnumerable Generate(string parameter)
        {
            // No longer dirty
            IsDirty = false;
            return this;
        }
    }
}
