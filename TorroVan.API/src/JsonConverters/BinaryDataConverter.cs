using System;
using System.Linq;
using System.Collections.Generic;

using Newtonsoft.Json;
using TorroVan.LowLevel;
using TorroVan.Types;
using System.Text;

namespace TorroVan.JsonConverters
{
    /// <summary>
    /// JSON converter for BinaryData type.
    /// </summary>
    public class BinaryDataConverter : JsonConverter
    {
        /// <summary>
        /// Parts from every WriteJson call pile up here until ClearPartsCollection runs. Names are
        /// unique only within this list.
        /// </summary>
        private readonly List<PostMultiPartItem> parts = new List<PostMultiPartItem>();

        /// <summary>
        /// Init.
        /// </summary>
        public BinaryDataConverter()
        {
            this.EncodingToUse = Encoding.UTF8;
        }

        /// <summary>
        /// Init.
        /// </summary>
        /// <param name="selectedEncoding">Selected encoding.</param>
        public BinaryDataConverter(Encoding selectedEncoding) : this()
        {
            this.EncodingToUse = selectedEncoding;
        }

        /// <summary>
        /// Gets or sets the encoding to use.
        /// </summary>
        /// <value>The encoding to use.</value>
        public Encoding EncodingToUse { get; set; }

        /// <summary>
        /// Gets the parts.
        /// </summary>
        /// <value>The parts.</value>
        public PostMultiPartItem[] Parts
        {
            get
            {
                // Returns a copy, so callers cannot add or remove parts in the converter's own
                // list.
                return this.parts.ToArray();
            }
        }

        /// <summary>
        /// Clears the parts collection.
        /// </summary>
        public void ClearPartsCollection()
        {
            this.parts.Clear();
        }

        /// <summary>
        /// Writes the json to internal PostMultipartItem container.
        /// </summary>
        /// <param name="writer">Writer.</param>
        /// <param name="value">Value.</param>
        /// <param name="serializer">Serializer.</param>
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            PostMultiPartItem part = new PostMultiPartItem();
            var multimediaObject = value as BinaryData;

            // A value that is not BinaryData writes nothing to the JSON and adds no part.
            if (multimediaObject == null)
            {
				return;
            }

			// The part holds the stream from GetReadingStream, and disposing the part closes that
			// stream.
			part.Content = multimediaObject.GetReadingStream();
			part.FileName = multimediaObject.OriginalFileName;

			// we only offer two way to be most permissive (e.g extends in the future)
			if (!string.IsNullOrEmpty(multimediaObject.ContentType))
            {
				part.ContentType = multimediaObject.ContentType;
            }
            else if(!string.IsNullOrEmpty(part.FileName))
            {
				// if content type is not defined from the object
				part.ContentType = MimeMapping.MimeUtility.GetMimeMapping(part.FileName);
            }

            // Picks the lowest free name "fileN", compared without case: with "file1" and "file2"
            // taken, this part becomes "file3".
            int suffix = 1;
            const string PART_NAME = "file";
			while (this.parts.Any(p => string.Equals(p.Name, PART_NAME + suffix, StringComparison.OrdinalIgnoreCase)))
                ++suffix;

			part.Name = PART_NAME + suffix;
            this.parts.Add(part);

            // The JSON value is only the part name, which points to the content kept in Parts.
            writer.WriteValue(part.Name);
        }

        /// <summary>
        /// Reading binary data from JSON is not supported.
        /// </summary>
        /// <returns>Never returns.</returns>
        /// <param name="reader">Reader.</param>
        /// <param name="objectType">Object type.</param>
        /// <param name="existingValue">Existing value.</param>
        /// <param name="serializer">Serializer.</param>
        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            throw new NotSupportedException("Reading binary data from JSON is not supported.");
        }


        /// <summary>
        /// Determines whether this instance can convert the specified objectType.
        /// </summary>
        /// <returns><c>true</c> if this instance can convert the specified objectType; otherwise, <c>false</c>.</returns>
		/// <param name="objectType">Object type.</param>
        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(BinaryData);
        }
    }
}
