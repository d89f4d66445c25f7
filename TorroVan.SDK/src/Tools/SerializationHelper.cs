using System;
using System.IO;
using System.Xml.Serialization;

namespace TorroVan.SDK.Tools
{
    /// <summary>
    /// XML (de)serialization of the saved settings.
    /// </summary>
    public static class SerializationHelper
    {
        /// <summary>
        /// The object read from the XML text, or null when the text is not one.
        /// </summary>
        public static T DeserializeStringToObject<T>(string xml) where T : class
        {
            try {
                using (var reader = new StringReader(xml)) {
                    return (T)new XmlSerializer(typeof(T)).Deserialize(reader);
                }
            } catch (InvalidOperationException) {
                return null;
            }
        }
    }
}
