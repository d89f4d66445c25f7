/*
 * Reads the file name from a Content-Disposition header value. An RFC 5987 filename* parameter is
 * looked for first and percent-decoded with its own charset; otherwise
 * System.Net.Mime.ContentDisposition parses the header.
 */
using System.Net.Mime;

namespace TorroVan.Types.Utils
{
    /// <summary>
    /// Helpers on HTTP headers.
    /// </summary>
    public static class HttpTools
    {
        /// <summary>
        /// The file name given by a Content-Disposition header (filename* first), or null.
        /// </summary>
        public static string ExtractFilenameFromContentDisposition(string contentDisposition)
        {
            // A null header throws here, before any check.
            foreach (string part in contentDisposition.Split(';')) {
                string item = part.Trim();
                if (item.StartsWith("filename*=", System.StringComparison.OrdinalIgnoreCase)) {
                    // RFC 5987: charset'language'percent-encoded-value
                    string value = item.Substring("filename*=".Length).Trim('"');
                    // For utf-8''na%C3%AFve.txt the first quote is at 5, giving charset utf-8, and
                    // the last is at 6, so na%C3%AFve.txt decodes to naïve.txt. With no quote this
                    // is -1 and the whole value is decoded.
                    int quote = value.LastIndexOf('\'');
                    // A leading quote gives index 0, so an empty charset also falls back to utf-8.
                    string charset = value.IndexOf('\'') > 0 ? value.Substring(0, value.IndexOf('\'')) : "utf-8";
                    return System.Web.HttpUtility.UrlDecode(value.Substring(quote + 1), System.Text.Encoding.GetEncoding(charset));
                }
            }
            try {
                // Reached only when no part starts with filename*=; a header the parser rejects
                // gives null.
                return new ContentDisposition(contentDisposition).FileName;
            } catch (System.FormatException) {
                return null;
            }
        }
    }
}
