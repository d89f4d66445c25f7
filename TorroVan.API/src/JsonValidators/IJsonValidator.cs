namespace TorroVan.JsonValidators
{
    /// <summary>
    /// Checks a JSON text before it is read as a given type.
    /// </summary>
    public interface IJsonValidator
    {
        /// <summary>
        /// Throws a JsonSerializationException when the JSON is not valid.
        /// </summary>
        void Validate(string json);

        bool CanValidate(System.Type type);
    }
}
