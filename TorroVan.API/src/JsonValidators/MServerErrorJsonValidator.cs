using System.Linq;
using System.Collections.Generic;

using Newtonsoft.Json;
using TorroVan.Messages;

namespace TorroVan.JsonValidators
{
    /// <summary>
    /// Serialized server error sent by server should contains at least required field
    /// </summary>
    public class MServerErrorJsonValidator : IJsonValidator
    {
        /// <summary>
        /// Keys every serialized server error must have, matched exactly by the dictionary's
        /// default comparer.
        /// </summary>
        private static readonly string[] requiredField = new[] { "nature", "message", };

        /// <summary>
        /// Validate the server error serialized.
        /// </summary>
        /// <param name="json">Json to validate.</param>
        public void Validate(string json)
        {
            Dictionary<string, string> keyValuePairCollection = null;
            try
            {
                keyValuePairCollection = JsonConvert.DeserializeObject<Dictionary<string, string>>(json);
            }
            catch (JsonException ex)
            {
                // Any parse failure is rethrown as JsonSerializationException, so callers catch
                // one type.
                throw new JsonSerializationException("Serialized server error sent by server is invalid.", ex);
            }

            // Every key must be present, but its value may be empty.
            if (!requiredField.All(rf => keyValuePairCollection.ContainsKey(rf)))
            {
                throw new JsonSerializationException("Json string not contains all required fields: " + string.Join(", ", requiredField));
            }
        }

        /// <summary>
        /// Determines whether this <see cref="T:TorroVan.JsonValidators.MServerErrorJsonValidator"/> can validate data for the given type.
        /// </summary>
        /// <param name="type">Type.</param>
        public bool CanValidate(System.Type type)
        {
            return type == typeof(MServerError);
        }
    }
}
