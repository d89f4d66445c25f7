using System;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Windows.Media;
using System.Xml;

namespace IPSxCore.Extensions
{
    public static class XmlExtensions
    {
        #region XML Result Special Characters and CData

        /// <summary>
        /// Any of these characters, including ':', sends WriteElement to CDATA.
        /// </summary>
        private static char[] special = new[]
        {
            '<', '>', '&',
            '"', '\'', ':',
        };

        /// <summary>
        /// Characters that are special to XML
        /// </summary>
        public static char[] SpecialCharacters {
            get { return special; }
        }

        /// <summary>
        /// Returns true if a string contains characters that are special to XML.
        /// </summary>
        /// <param name="text"></param>
        /// <returns>True if string contains special characters.</returns>
        public static bool ContainsSpecialCharacters(this string text)
        {
            return text.IndexOfAny(special) >= 0;
        }

        /// <summary>
        /// Returns true if the string has characters in it that cannot be written to the XML stream
        /// </summary>
        /// <param name="text"></param>
        /// <returns></returns>
        public static bool ContainsInvalidCharacters(this string? text)
        {
            if (text == null)
                return false;

            // Allowed are tab, LF, CR and characters from 0x20 upward, except surrogates and
            // U+FFFE/U+FFFF. Surrogates count as invalid even in valid pairs, so text containing
            // characters outside the BMP is rejected.
            return text.Any(c =>
                c != 9 &&                     // Advance character tabulator
                c != 10 &&                    // Line feed
                c != 13 &&                    // Carriage return
                (c < 0x20 ||                  // space
                 0xD800 <= c && c <= 0xDFFF ||// Surrogate code points
                 0xFFFE <= c && c <= 0xFFFF));// Other invalid characters
        }

        #endregion

        #region Write

        public static void WriteAttribute(this XmlWriter xml, string attribute, object value)
        {
            if (value == null)
                return;

            // A null value writes no attribute at all, so readers see it as missing.
            xml.WriteAttributeString(attribute, value.ToString());
        }

        public static int ReadElementAsInt(this XmlReader xml)
        {
            // Parses with Xml.Culture so values written with that culture read back.
            return int.Parse(xml.ReadElementContentAsString(), Xml.Culture);
        }

        public static double ReadElementAsDouble(this XmlReader xml)
        {
            return double.Parse(xml.ReadElementContentAsString(), Xml.Culture);
        }

        public static bool ReadElementAsBoolean(this XmlReader xml)
        {
            // Anything other than "True" in any casing, including an empty string, is read as
            // false.
            return string.Equals(xml.ReadElementContentAsString(), "True", StringComparison.InvariantCultureIgnoreCase);
        }

        public static Color ReadElementAsColor(this XmlReader xml)
        {
            // #AARRGGBB
            // 012345678

            var color = xml.ReadElementContentAsString();
            
            // Expects "#AARRGGBB": alpha at offsets 1-2 is ignored, and "#FF102030" gives red
            // 0x10. Shorter strings throw.
            var r = byte.Parse(color.Substring(3, 2), NumberStyles.HexNumber);
            var g = byte.Parse(color.Substring(5, 2), NumberStyles.HexNumber);
            var b = byte.Parse(color.Substring(7, 2), NumberStyles.HexNumber);

            return Color.FromRgb(r, g, b);
        }

        /// <summary>
        /// A missing or empty attribute gives 0. "Auto" gives NaN, mirroring how
        /// WriteAttributeString writes NaN.
        /// </summary>
        public static double GetAttributeAsSize(this XmlReader xml, string name)
        {
            string text = xml.GetAttribute(name);

            if (string.IsNullOrEmpty(text))
                return 0;
            
            if (text.Equals("Auto", StringComparison.InvariantCultureIgnoreCase))
                return double.NaN;

            return Double.Parse(text, Xml.Culture);
        }

        #endregion

        #region GetAttribute with StringComparison

#nullable enable
        public static string? GetAttribute(this XmlReader xml, string name, StringComparison stringComparison)
        {
            // Returns null if the element has no attributes, with the reader position unchanged.
            if (xml.MoveToFirstAttribute() == false)
                return null;

            do
            {
                // String comparison.
                if (xml.Name.Equals(name, stringComparison))
                {
                    string res = xml.Value;
                    // Moves back to the element so the caller's reader stays positioned on it.
                    xml.MoveToElement();
                    return res;
                }

            } while (xml.MoveToNextAttribute());

            xml.MoveToElement();
            return null;
#nullable disable
        }

        #endregion

        #region WriteElement

        public static void WriteElementString(this XmlWriter xml, string element, bool value)
        {
            xml.WriteElementString(element, value.ToString(Xml.Culture));
        }

        public static void WriteElementString(this XmlWriter xml, string element, double value)
        {
            // "R" writes the shortest text that parses back to the same value.
            xml.WriteElementString(element, value.ToString("R", Xml.Culture));
        }

        public static void WriteElementString(this XmlWriter xml, string element, System.Windows.Point value)
        {
            xml.WriteElementString(element, value.ToString(Xml.Culture));
        }

        public static void WriteAttributeString(this XmlWriter xml, string localName, int value)
        {
            xml.WriteAttributeString(localName, value.ToString());
        }

        public static void WriteAttributeString(this XmlWriter xml, string localName, double value)
        {
            // NaN.Equals(NaN) is true, unlike ==. NaN is written as "Auto" for GetAttributeAsSize.
            if (double.NaN.Equals(value))
                xml.WriteAttributeString(localName, "Auto");
            else
                xml.WriteAttributeString(localName, value.ToString("R", Xml.Culture));
        }

        /// <summary>
        /// Writes an element using a string, however if a character is considered special
        /// then we will write it as a CDATA so that the element can be read correctly when
        /// read back again.
        /// </summary>
        /// <param name="xml"></param>
        /// <param name="element">name of element</param>
        /// <param name="value">value of element</param>
        public static void WriteElement(this XmlWriter xml, string element, object? value)
        {
            if (value == null)
                return;

            string? text = value.ToString();

            // A single-byte writer encoding sends every value through CDATA, as does any value
            // with special characters.
            if (xml.Settings.Encoding.IsSingleByte || ContainsSpecialCharacters(text))
                WriteElementAsCData(xml, element, text);   // uses CDATA[ ]
            else
                xml.WriteElementString(element, text);
        }

        /// <summary>
        /// Writes element value as CDATA element.
        /// </summary>
        public static void WriteElementAsCData(this XmlWriter xml, string element, object? value)
        {
            if (value == null)
                return;

            string? text = value.ToString();

            // Text with invalid characters causes the whole element to be skipped, so readers see
            // it as missing.
            if (ContainsInvalidCharacters(text))
                return;

            xml.WriteStartElement(element);
            xml.WriteCData(text);
            xml.WriteEndElement();
        }
        #endregion
    }
}
