using System.Collections.Generic;
using System.Linq;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using TorroVan.JsonValidators;

namespace TorroVan.LowLevel
{
    /// <summary>
    /// JSON form of the messages: request bodies, answers and the values put in URLs.
    /// </summary>
    public class TorroVanMessageSerializer
    {
        private static readonly IJsonValidator[] validators = { new MServerErrorJsonValidator() };

        private static JsonSerializerSettings CreateSettings(JsonConverter converter)
        {
            var settings = new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore };
            if (converter != null) {
                settings.Converters.Add(converter);
            }
            return settings;
        }

        public string SerializeObject(object value)
        {
            return SerializeObject(value, null);
        }

        /// <summary>
        /// The converter sees every BinaryData of the message (multipart parts or large uploads).
        /// </summary>
        public string SerializeObject(object value, JsonConverter converter)
        {
            return JsonConvert.SerializeObject(value, CreateSettings(converter));
        }

        /// <summary>
        /// Deserializes an answer; the validators of the type check the JSON first and throw a
        /// JsonSerializationException when it is not of that type.
        /// </summary>
        public T DeserializeObject<T>(string json)
        {
            foreach (var validator in validators.Where(v => v.CanValidate(typeof(T)))) {
                validator.Validate(json);
            }
            return JsonConvert.DeserializeObject<T>(json, CreateSettings(null));
        }

        public string SerializeUrlParameter(IMessage value, bool urlEncode)
        {
            return SerializeUrlParameter(value, urlEncode, Encoding.UTF8);
        }

        /// <summary>
        /// A message holding a single plain value (a code, a string, a number...) is given as that
        /// value; any other message as its JSON text. Null stays null.
        /// </summary>
        public string SerializeUrlParameter(IMessage value, bool urlEncode, Encoding encoding)
        {
            if (value == null) {
                return null;
            }
            JToken token = JToken.Parse(SerializeObject(value));
            string text;
            var jsonObject = token as JObject;
            if (jsonObject != null && jsonObject.Count == 1 && jsonObject.Properties().First().Value is JValue) {
                var single = (JValue)jsonObject.Properties().First().Value;
                text = single.Type == JTokenType.String ? (string)single.Value : single.ToString(Formatting.None);
            } else if (token is JValue) {
                text = ((JValue)token).Type == JTokenType.String ? (string)((JValue)token).Value : token.ToString(Formatting.None);
            } else {
                text = token.ToString(Formatting.None);
            }
            return urlEncode ? System.Web.HttpUtility.UrlEncode(text, encoding) : text;
        }
    }
}
