using System;
using Newtonsoft.Json;
using TorroVan.Types;

namespace TorroVan.JsonConverters
{
    /// <summary>
    /// JSON converter for BinaryData with the large file protocol: each file is uploaded while
    /// the message is serialized, and the JSON holds the identifier the upload returned.
    /// </summary>
    public class BinaryDataConverterLargeFileProtocol : JsonConverter
    {
        private readonly Func<BinaryData, string> upload;

        /// <param name="upload">Uploads one file and returns its identifier</param>
        public BinaryDataConverterLargeFileProtocol(Func<BinaryData, string> upload)
        {
            this.upload = upload;
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            var binaryData = value as BinaryData;
            if (binaryData == null) {
                writer.WriteNull();
                return;
            }
            writer.WriteValue(upload(binaryData));
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            throw new NotSupportedException("Reading binary data from JSON is not supported.");
        }

        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(BinaryData);
        }
    }
}
