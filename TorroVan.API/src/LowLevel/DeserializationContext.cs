using System.Collections;
using System.Xml;

using Newtonsoft.Json;

using TorroVan.Types;

namespace TorroVan.LowLevel
{
    /// <summary>
    /// Deserialization context.
    /// </summary>
    public class DeserializationContext
    {
        /// <summary>
        /// Keyed by integer attachment id. Each instance is built for either XML or JSON, and the
        /// other reader field stays null.
        /// </summary>
        private Hashtable attachments;
        public JsonTextReader JsonTextReader;
        public XmlTextReader XmlTextReader;
        public ErrorBag ErrorBag;

        /// <summary>
        /// Init.
        /// </summary>
        /// <param name="xmlTextReader">XML Text Reader.</param>
        /// <param name="errorBag">Error Bag.</param>
        public DeserializationContext(XmlTextReader xmlTextReader, ErrorBag errorBag)
        {
            XmlTextReader = xmlTextReader;
            ErrorBag = errorBag;
            attachments = new Hashtable();
        }

        /// <summary>
        /// Init.
        /// </summary>
        /// <param name="jsonTextReader">JSON Text Reader.</param>
        /// <param name="errorBag">Error Bag.</param>
        public DeserializationContext(JsonTextReader jsonTextReader, ErrorBag errorBag)
        {
            JsonTextReader = jsonTextReader;
            ErrorBag = errorBag;
            attachments = new Hashtable();
        }

        /// <summary>
        /// Adds the attachment.
        /// </summary>
        /// <param name="id">Identifier.</param>
        /// <param name="binaryData">Binary data.</param>
        public void AddAttachment(int id, BinaryData binaryData)
        {
            // Hashtable.Add throws ArgumentException on an id already present, so each id can be
            // added only once.
            attachments.Add(id, binaryData);
        }

        /// <summary>
        /// Gets the attachment.
        /// </summary>
        /// <returns>The attachment.</returns>
        /// <param name="id">Identifier.</param>
        public BinaryData GetAttachment(int id)
        {
            // The Hashtable indexer gives null for an unknown id, so this returns null rather than
            // throwing.
            return (BinaryData)attachments[id];
        }
    }
}
