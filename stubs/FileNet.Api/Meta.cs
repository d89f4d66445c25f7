// Stand-in for the FileNet P8 Content Engine .NET client (FileNet.Api): class and property
// descriptions, read from the class and property items of the local object store.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using FileNet.Api.Constants;
using StandIn;

namespace FileNet.Api.Meta
{
    public interface IClassDescription
    {
        string SymbolicName { get; }
        string Name { get; }
        string DisplayName { get; }
        IClassDescription SuperclassDescription { get; }
        bool? IsHidden { get; }
        bool? AllowsInstances { get; }
        bool? IsPersistent { get; }
        /// <summary>
        /// Typed here as a plain IEnumerable; the FileNet .NET API types this property as
        /// IPropertyDescriptionList. In this stub it yields the inherited properties first and
        /// builds the list anew from the store on every read.
        /// </summary>
        IEnumerable PropertyDescriptions { get; }
    }

    public interface IPropertyDescription
    {
        string SymbolicName { get; }
        string DisplayName { get; }
        TypeID DataType { get; }
        Cardinality Cardinality { get; }
        bool? IsHidden { get; }
        bool? IsReadOnly { get; }
        bool? IsSystemOwned { get; }
        bool? IsSystemGenerated { get; }
        bool? IsValueRequired { get; }
    }

    internal class ClassDescription : IClassDescription
    {
        internal readonly LocalStore Store;
        internal readonly StoreItem Item;

        internal ClassDescription(LocalStore store, StoreItem item)
        {
            Store = store;
            Item = item;
        }

        internal static ClassDescription Find(LocalStore store, string name)
        {
            if (string.IsNullOrEmpty(name))
                return null;
            var item = store.OfKind("class").FirstOrDefault(c =>
                string.Equals(c.Id, name, System.StringComparison.OrdinalIgnoreCase) ||
                string.Equals(c.Get("guid"), name, System.StringComparison.OrdinalIgnoreCase));
            return item == null ? null : new ClassDescription(store, item);
        }

        public string SymbolicName => Item.Id;
        public string Name => Item.Name;
        /// <summary>
        /// Gives the same stored name as Name, so there is no separate localized label, unlike
        /// FileNet, where the display name is localized apart from the symbolic name.
        /// </summary>
        public string DisplayName => Item.Name;
        public IClassDescription SuperclassDescription => Find(Store, Item.Get("super"));
        public bool? IsHidden => Item.GetBool("hidden");
        public bool? AllowsInstances => Item.GetBool("allowsInstances");
        public bool? IsPersistent => Item.GetBool("persistent");

        /// <summary>The class's own properties after those it inherits.</summary>
        internal List<PropertyDescription> All
        {
            get
            {
                var list = ((ClassDescription)SuperclassDescription)?.All ?? new List<PropertyDescription>();
                list.AddRange(Store.Children(Item.Id, "prop").Select(p => new PropertyDescription(p)));
                return list;
            }
        }

        public IEnumerable PropertyDescriptions => All;

        internal bool IsA(string name) =>
            string.Equals(SymbolicName, name, System.StringComparison.OrdinalIgnoreCase) ||
            ((ClassDescription)SuperclassDescription)?.IsA(name) == true;
    }

    internal class PropertyDescription : IPropertyDescription
    {
        internal readonly StoreItem Item;

        internal PropertyDescription(StoreItem item)
        {
            Item = item;
        }

        public string SymbolicName => Item.Name;
        public string DisplayName => Item.Get("displayName", Item.Name);
        public TypeID DataType => (TypeID)System.Enum.Parse(typeof(TypeID), Item.Get("type", "STRING"));
        public Cardinality Cardinality => (Cardinality)System.Enum.Parse(typeof(Cardinality), Item.Get("cardinality", "SINGLE"));
        public bool? IsHidden => Item.GetBool("hidden");
        public bool? IsReadOnly => Item.GetBool("readOnly");
        public bool? IsSystemOwned => Item.GetBool("systemOwned");
        public bool? IsSystemGenerated => Item.GetBool("systemGenerated");
        public bool? IsValueRequired => Item.GetBool("required");
    }
}
