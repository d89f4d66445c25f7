namespace TorroVan.JsonAttributes
{
    /// <summary>
    /// The discriminator converter the messages name as TorroVan.JsonAttributes.JsonSubtypes
    /// ([JsonConverter(typeof(JsonSubtypes), "sdstype")]): the JsonSubTypes package's converter
    /// under that name. The "sdstype" value is the class name of the subclass, which the package
    /// resolves in the namespace of the annotated base class.
    /// </summary>
    public class JsonSubtypes : global::JsonSubTypes.JsonSubtypes
    {
        public JsonSubtypes()
        {
        }

        public JsonSubtypes(string typeMappingPropertyName)
            : base(typeMappingPropertyName)
        {
        }
    }
}
