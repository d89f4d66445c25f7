namespace ImfForInvoices.BootstrapperApplication.Utilities
{
    using System.IO;
    using System.Reflection;
    using System.Xml;
    using System.Xml.Serialization;

    /// <summary>
    /// BundleInfoLoader is a Utility Class providing methods to read the Bundle Attributes from the
    /// serialized XML file.
    /// </summary>
    public class BundleInfoLoader
    {
        /// <summary>
        /// The Load method reads the XML file and deserializes its contents into a new BundleInfo object.
        /// </summary>
        /// <returns>The bundle information read from the file.</returns>
        public static BundleInfo Load()
        {
            // The data file is looked up next to this assembly rather than in the current working
            // directory.
            string xmlFilePath = @"BootstrapperApplicationData.xml";
            string filePath =
                Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), xmlFilePath);
            var xmlSerializer = new XmlSerializer(typeof(BundleInfo));

            // FileMode.Open throws if the file is missing, so Load never returns null for a
            // missing file.
            using (FileStream stream = new FileStream(filePath, FileMode.Open))
            {
                // Deserialization happens inside the using block, so the stream stays open until
                // the object is fully read.
                XmlReader reader = XmlReader.Create(stream);
                return (BundleInfo)xmlSerializer.Deserialize(reader);
            }
        }
    }
}
