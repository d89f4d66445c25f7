/*
 * Holds a bindable, observable list of named data types, each pairing a display name with a
 * BaseType. Two static lists, Default and DefaultNoTable, are built when the class initializes.
 * Both list the same eight Type objects, which are exposed as static properties. Lookups by name
 * and the combined collection for binding both read the list supplied by TypesContext, not Default
 * directly.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows.Data;

namespace IPSxCore
{
    public class Types : ObservableCollection<Type>
    {
        public static Types Default
        {
            get { return defaultType; }
        }

        public static Types DefaultNoTable
        {
            get { return defaultTypeNoTable; }
        }

        /// <summary>
        /// Creates an empty list; only the private constructor fills in the built-in entries.
        /// </summary>
        public Types()
        {
            ;
        }

        /// <summary>
        /// The first call (Default, built first) creates the static Type properties; later lists
        /// hold the same entries, so the static properties are entries of Default.
        /// </summary>
        private Types(bool withTableField)
        {
            // The order of these Add calls fixes the order in which the types appear in bound
            // lists.
            this.Add( String   ??= new Type( "String"   , BaseType.String   ) );
            this.Add( Boolean  ??= new Type( "Boolean"  , BaseType.Bool     ) );
            this.Add( Integer  ??= new Type( "Integer"  , BaseType.Int32    ) );
            this.Add( Double   ??= new Type( "Double"   , BaseType.Double   ) );
            this.Add( Number   ??= new Type( "Number"   , BaseType.Number   ) );
            this.Add( Currency ??= new Type( "Currency" , BaseType.Currency ) );
            this.Add( Percentage ??= new Type( "Percentage" , BaseType.Percentage ) );
            this.Add( DateTime ??= new Type( "DateTime" , BaseType.DateTime ) );
        }

        /// <summary>
        /// Static initializers run in textual order, so this list creates the shared Type objects
        /// and the next one reuses them.
        /// </summary>
        private static readonly Types defaultType = new Types(true);

        private static readonly Types defaultTypeNoTable = new Types(false);

        public static Type String { get; private set; }

        public static Type Integer { get; private set; }

        public static Type Double { get; private set; }

        public static Type Number { get; private set; }

        public static Type Currency { get; private set; }

        public static Type Percentage { get; private set; }

        public static Type Boolean { get; private set; }

        public static Type DateTime { get; private set; }

        public static Types Instance
        {
            get { return TypesContext.Types; }
        }

        public static CompositeCollection GetAll(bool hasOrganize = false)
        {
            CompositeCollection items = new CompositeCollection();
            // The CollectionContainer passes on the ObservableCollection's change notifications,
            // so bound views update when the list changes.
            items.Add(new CollectionContainer { Collection = TypesContext.Types });
            return items;
        }

        public static Type Find(string name)
        {
            return TypesContext.Types.LocalFind(name, StringComparison.InvariantCultureIgnoreCase);
        }

        /// <summary>
        /// Scans in list order and returns the first match, or null when none matches. For example,
        /// "currency" matches "Currency" under the default ignore-case comparison.
        /// </summary>
        public Type LocalFind(string name, StringComparison comparison = StringComparison.InvariantCultureIgnoreCase)
        {
            foreach (var type in this)
                if (type.Name.Equals(name, comparison))
                    return type;

            return null;
        }
    }
}
