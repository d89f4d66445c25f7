using System.Collections;
using System.Xml;

using Newtonsoft.Json;

using TorroVan.Types;

namespace TorroVan.LowLevel
{
    /// <summary>
    /// Serialization context.
    /// </summary>
    public class SerializationContext
    {
        public JsonTextWriter JsonTextWriter;
        public XmlTextWriter XmlTextWriter;

        /// <summary>
        /// Maps attachment ids to BinaryData.
        /// </summary>
        private Hashtable hashTable;

        /// <summary>
        /// Init.
        /// </summary>
        /// <param name="xmlTextWriter">Xml text writer.</param>
        public SerializationContext(XmlTextWriter xmlTextWriter)
        {
            XmlTextWriter = xmlTextWriter;
            hashTable = new Hashtable();
        }

        /// <summary>
        /// Init.
        /// </summary>
        /// <param name="jsonTextWriter">Json text writer.</param>
        public SerializationContext(JsonTextWriter jsonTextWriter)
        {
            JsonTextWriter = jsonTextWriter;
            hashTable = new Hashtable();
        }

        /// <summary>
        /// Adds the attachment.
        /// </summary>
        /// <param name="binaryData">Attachment to add</param>
        /// <returns>An attachment identifier.</returns>
        public int AddAttachment(BinaryData binaryData)
        {
            // Ids run 1, 2, 3 in order added, so the third attachment gets 3.
            int attachId = this.hashTable.Count + 1;
            this.hashTable.Add(attachId, binaryData);
            return attachId;
        }

        public Hashtable GetAttachments()
        {
            // Returns the live table, not a copy, so entries added or removed by the caller shift
            // the next id.
            return hashTable;
        }
    }
}
