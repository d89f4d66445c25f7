namespace ImfForInvoices.BootstrapperApplication.Utilities
{
    using System.Xml.Serialization;

    /// <summary>
    /// BundleInfo is the root of BootstrapperApplicationData.xml, the file the bootstrapper engine
    /// writes next to this assembly; it carries the bundle's properties.
    /// </summary>
    [XmlRoot("BootstrapperApplicationData", Namespace = "http://schemas.microsoft.com/wix/2010/BootstrapperApplicationData")]
    public class BundleInfo
    {
        // The bundle's own properties (display name).
        [XmlElement("WixBundleProperties")]
        public BundleAttributes Bundle { get; set; }
    }
}
