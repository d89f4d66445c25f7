/*
 * Declares three enums whose XmlEnum attributes map each member to a one-letter XML value, so
 * load-task settings serialize as single capitals.
 */
using System.Xml.Serialization;

using Microsoft.Win32;

using TorroVan.SDK.ExceptionHandling;
using TorroVan.Services;
using TorroVan.Services.Cache;
using TorroVan.Tools;

namespace TorroVan.SDK
{
    #region XML generation from Load tasks

    /// <summary>
    /// Uses the same A, Y, N letters as StandardOptions, but under XML type name Standard.
    /// </summary>
    [XmlType("Standard")]
    public enum Enum73Standard
    {
        [XmlEnum(Name = "A")]
        a,
        [XmlEnum(Name = "Y")]
        y,
        [XmlEnum(Name = "N")]
        n,
    }

    /// <summary>
    /// Uses the same letters as MailFormatOptions, but the XML type name here is Message.
    /// </summary>
    [XmlType("Message")]
    public enum Enum73MailFormatMessage
    {
        [XmlEnum(Name = "A")]
        a,
        [XmlEnum(Name = "M")]
        m,
        [XmlEnum(Name = "E")]
        e,
        [XmlEnum(Name = "B")]
        b,
        [XmlEnum(Name = "S")]
        s
    }

    [XmlType("Versions")]
    public enum Enum73Versions
    {
        /// <summary>
        /// The serializer writes each member as its capital letter, so i becomes I.
        /// </summary>
        [XmlEnum(Name = "A")]
        a,
        [XmlEnum(Name = "I")]
        i,
        [XmlEnum(Name = "J")]
        j,
        [XmlEnum(Name = "B")]
        b,
        [XmlEnum(Name = "R")]
        r,
        [XmlEnum(Name = "T")]
        t
    }

    #endregion 
}
