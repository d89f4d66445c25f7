using System.Collections.Generic;

namespace DrareNo
{
    /// <summary>
    /// A type of object the target stores (document type, table, category).
    /// </summary>
    public class ObjectType
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string Model { get; set; }

        public override string ToString() => Name;
    }

    /// <summary>
    /// A class of object inside a type.
    /// </summary>
    public class ObjectClass
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string Model { get; set; }

        public override string ToString() => Name;
    }

    /// <summary>
    /// A database, vault, repository or data source name the target offers. A value type: a
    /// search that finds none gives default(Database).
    /// </summary>
    public struct Database
    {
        public string Id { get; set; }
        public string Name { get; set; }

        public Database(string id, string name)
        {
            Id = id;
            Name = name;
        }

        public override string ToString() => Name;
    }

    /// <summary>
    /// A value list (lookup table) offered by the target.
    /// </summary>
    public class DataSource
    {
        public string Id { get; set; }
        public string Name { get; set; }

        public override string ToString() => Name;
    }

    /// <summary>
    /// A folder, document or other item of the target's tree.
    /// </summary>
    public class Node
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string Type { get; set; }
        public string Path { get; set; }

        /// <summary>
        /// Icon name a browser shows for the item ("Folder", "Category", "File"...).
        /// </summary>
        public string Icon { get; set; }

        /// <summary>
        /// Whether the item may be chosen as a target; category entries are not.
        /// </summary>
        public bool Selectable { get; set; } = true;

        public override string ToString() => Name;
    }

    /// <summary>
    /// A field of an object type. Connectors derive from it to carry their own mapping data.
    /// </summary>
    public class IndexField
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string Type { get; set; }
        public string Value { get; set; }
        public string Link { get; set; }
        public string Key { get; set; }
        public string List { get; set; }
        public bool Required { get; set; }
        public bool Multiple { get; set; }
        public bool Multiline { get; set; }
        public bool Forbidden { get; set; }
        public bool Hidden { get; set; }
        public bool Unique { get; set; }
        public bool External { get; set; }
        public bool Dependent { get; set; }
        public string Language { get; set; }

        public bool IsRequired() => Required;
        public bool IsForbidden() => Forbidden;
        public bool IsUnique() => Unique;

        public override string ToString() => Name;
    }
}
