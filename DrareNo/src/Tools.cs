using System;
using System.Globalization;
using System.IO;

namespace DrareNo
{
    /// <summary>
    /// Conversions of field text into typed values, and small helpers shared by the host and the
    /// connectors.
    /// </summary>
    public static class Tools
    {
        /// <summary>
        /// Encrypts a password the way the connectors' Base.Crypto.Decrypt reads it back.
        /// </summary>
        public static string Encrypt(string value) => Base.Crypto.Encrypt(value);

        public static string Decrypt(string value) => Base.Crypto.Decrypt(value);

        /// <summary>
        /// Reads a date in the current culture, then in the invariant one (ISO 8601 included).
        /// </summary>
        public static DateTime CreateDateTime(string value)
        {
            if (DateTime.TryParse(value, CultureInfo.CurrentCulture, DateTimeStyles.None, out var result))
                return result;
            return DateTime.Parse(value, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
        }

        public static double CreateDouble(string value, NumberStyles styles)
        {
            if (double.TryParse(value, styles, CultureInfo.CurrentCulture, out var result))
                return result;
            return double.Parse(value, styles, CultureInfo.InvariantCulture);
        }

        public static double CreateFloat(string value, NumberStyles styles) => CreateDouble(value, styles);

        /// <summary>
        /// "true", "yes", "on" and any non-zero number are true; anything else is false.
        /// </summary>
        public static bool CreateLogical(string value)
        {
            if (string.IsNullOrWhiteSpace(value))
                return false;
            value = value.Trim();
            if (bool.TryParse(value, out var result))
                return result;
            if (double.TryParse(value, NumberStyles.Any, CultureInfo.InvariantCulture, out var number))
                return number != 0;
            return value.Equals("yes", StringComparison.OrdinalIgnoreCase)
                   || value.Equals("y", StringComparison.OrdinalIgnoreCase)
                   || value.Equals("on", StringComparison.OrdinalIgnoreCase);
        }

        public static Guid CreateGuid(string value) => new Guid(value.Trim());

        public static bool IsGuid(string value) => Guid.TryParse(value, out _);

        /// <summary>
        /// Throws UriFormatException when the text is not an absolute URI.
        /// </summary>
        public static Uri ValidateUri(string value) => new Uri(value, UriKind.Absolute);

        public static byte[] ReadContentFromFile(string path) => File.ReadAllBytes(path);

        /// <summary>
        /// Maps an extension, with or without its dot, to a MIME type;
        /// application/octet-stream when unknown.
        /// </summary>
        public static string GetMimeTypeFromFileExtension(string extension)
        {
            switch ((extension ?? "").TrimStart('.').ToLowerInvariant())
            {
                case "pdf": return "application/pdf";
                case "tif":
                case "tiff": return "image/tiff";
                case "jpg":
                case "jpeg": return "image/jpeg";
                case "png": return "image/png";
                case "bmp": return "image/bmp";
                case "gif": return "image/gif";
                case "txt": return "text/plain";
                case "csv": return "text/csv";
                case "xml": return "text/xml";
                case "htm":
                case "html": return "text/html";
                case "json": return "application/json";
                case "zip": return "application/zip";
                case "doc": return "application/msword";
                case "docx": return "application/vnd.openxmlformats-officedocument.wordprocessingml.document";
                case "xls": return "application/vnd.ms-excel";
                case "xlsx": return "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet";
                case "ppt": return "application/vnd.ms-powerpoint";
                case "pptx": return "application/vnd.openxmlformats-officedocument.presentationml.presentation";
                case "xps": return "application/vnd.ms-xpsdocument";
                case "rtf": return "application/rtf";
                default: return "application/octet-stream";
            }
        }
    }
}
