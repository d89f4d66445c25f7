namespace ImfForInvoices.BootstrapperApplication.Utilities
{
    using System.Xml.Serialization;

    /// <summary>
    /// BundleAttributes holds the information for the desired bundle attributes.
    /// </summary>
    public class BundleAttributes
    {
        // Name of the Bundle
        [XmlAttribute("DisplayName")]
        public string DisplayName { get; set; }
    }
}
