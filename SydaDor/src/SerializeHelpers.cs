/*
 * Reads a boolean attribute from the current element, using defaultValue when the attribute is
 * absent, blank or not parseable text such as "yes".
 */
using System.Xml;

namespace SydaDor
{
    public static class SerializeHelpers
    {
        public static void Attribute(XmlReader xml, string name, out bool result, bool defaultValue)
        {
            string attributeValue = xml.GetAttribute(name);
            if (string.IsNullOrWhiteSpace(attributeValue) ||
                !bool.TryParse(attributeValue, out result))
            {
                result = defaultValue;
            }
        }
    }
}
