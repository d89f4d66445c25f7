using System.Xml.Serialization;

namespace TorroVan.SDK
{
    /// <summary>
    /// Standard Yes No Ask enumarion for the multiple load actions that determine whether to override existing items and whether 
    /// to continue in case or error  
    /// </summary>
    [XmlType("StandardOption")]
    public enum StandardOptions
    {
        /// <summary>
        /// Serialized as single letters, so renaming a member does not change stored XML, but
        /// changing a letter does.
        /// </summary>
        [XmlEnum(Name = "A")]
        Ask,
        [XmlEnum(Name = "Y")]
        Yes,
        [XmlEnum(Name = "N")]
        No
    }
    /// <summary>
    /// Enumaration for the multiple load action mail format option 
    /// </summary>
    [XmlType("MailFormatOption")]
    public enum MailFormatOptions
    {
        /// <summary>
        /// The single-letter XML names are the stored form; changing a letter breaks XML that is
        /// already saved.
        /// </summary>
        [XmlEnum(Name = "A")]
        Ask,
        [XmlEnum(Name = "M")]
        Msg,
        [XmlEnum(Name = "E")]
        Eml,
        [XmlEnum(Name = "B")]
        Body,
        [XmlEnum(Name = "S")]
        Split
    }
}
