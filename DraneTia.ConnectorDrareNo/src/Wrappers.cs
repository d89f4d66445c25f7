using System;

namespace DraneTia
{
    /// <summary>
    /// The connector's browse results as the settings keep them (the DrareNo API's own types are
    /// structs or API-side classes; these are what the pages bind to and the XML stores).
    /// </summary>
    public class Database
    {
        public Database(string id, string name) { Id = id; Name = name; }
        public string Id { get; set; }
        public string Name { get; set; }
        public override string ToString() => Name;
    }

    public class ObjectType
    {
        public ObjectType(string id, string name) { Id = id; Name = name; }
        public string Id { get; set; }
        public string Name { get; set; }
        public override string ToString() => Name;
    }

    public class ObjectClass
    {
        public ObjectClass(string id, string name) { Id = id; Name = name; }
        public string Id { get; set; }
        public string Name { get; set; }
        public override string ToString() => Name;
    }

    public class DataSource
    {
        public DataSource(string id, string name) { Id = id; Name = name; }
        public string Id { get; set; }
        public string Name { get; set; }
        public override string ToString() => Name;
    }

    /// <summary>An index field of the target's object type.</summary>
    public class IndexField
    {
        public IndexField(string id, string name, string type, bool required)
        {
            Id = id;
            Name = name;
            Type = type;
            Required = required;
        }
        public string Id { get; set; }
        public string Name { get; set; }
        public string Type { get; set; }
        public bool Required { get; set; }
        public override string ToString() => Name;
    }

    /// <summary>
    /// Which project value (Source, e.g. "Invoice.Number") goes to which index field of the
    /// target (Target, its id); Provider names the value list, Link the list it depends on.
    /// </summary>
    public class FieldMapping : ICloneable
    {
        public FieldMapping(string source, string target)
        {
            Source = source;
            Target = target;
        }
        public string Name { get; set; }
        public string Type { get; set; }
        public string Link { get; set; }
        public string Source { get; set; }
        public string Target { get; set; }
        public string Provider { get; set; }
        public bool Required { get; set; }
        public bool Multiple { get; set; }
        public bool IsChecked { get; set; }
        public object Clone() => MemberwiseClone();
    }
}
