/*
 * Holds shared settings for the XML helpers: an English culture for parsing and formatting
 * numbers, and writer settings for indented UTF-16 output with each attribute on its own line.
 */
using System.Globalization;
using System.Text;
using System.Xml;

#pragma warning disable CA1002

namespace IPSxCore.Extensions
{
    public static class Xml
    {
        public static CultureInfo Culture { get; private set; }
        public static XmlWriterSettings Settings { get; private set; }

        static Xml()
        {
            Culture = new CultureInfo("en");
            Settings = new XmlWriterSettings()
            {
                Encoding = Encoding.Unicode,
                Indent = true,
                NewLineOnAttributes = true,
                ConformanceLevel = ConformanceLevel.Auto,
            };
        }
    }
}
