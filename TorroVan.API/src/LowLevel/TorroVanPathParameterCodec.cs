using System.Text;

namespace TorroVan.LowLevel
{
    /// <summary>
    /// Encodes a value put in a REST path: every byte outside the unreserved characters is
    /// percent-encoded, so a value cannot add path segments.
    /// </summary>
    public static class TorroVanPathParameterCodec
    {
        public static string EncodePathParameter(string value, Encoding encoding)
        {
            if (value == null) {
                return null;
            }
            var result = new StringBuilder();
            foreach (byte b in encoding.GetBytes(value)) {
                char c = (char)b;
                if ((c >= 'a' && c <= 'z') || (c >= 'A' && c <= 'Z') || (c >= '0' && c <= '9') || c == '-' || c == '_' || c == '.' || c == '~') {
                    result.Append(c);
                } else {
                    result.Append('%').Append(b.ToString("X2"));
                }
            }
            return result.ToString();
        }
    }
}
