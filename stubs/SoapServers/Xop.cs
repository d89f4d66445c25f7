// Part of the SOAP stand-ins: reads an MTOM (XOP) request, a MIME multipart/related message whose
// root part is the envelope and whose other parts are binary contents the envelope refers to.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml.Linq;

namespace SoapServers
{
    internal static class Xop
    {
        private static readonly XNamespace XopNs = "http://www.w3.org/2004/08/xop/include";

        /// <summary>
        /// The envelope with each xop:Include replaced by its part's bytes in base64.
        /// </summary>
        public static XDocument Read(byte[] body, string contentType)
        {
            var boundary = Parameter(contentType, "boundary");
            if (boundary == null)
            {
                // Some clients put the MIME headers, with the boundary, at the start of the body.
                var end = IndexOf(body, Encoding.ASCII.GetBytes("\r\n\r\n"), 0);
                contentType = Encoding.ASCII.GetString(body, 0, end).Split(new[] { "\r\n" }, StringSplitOptions.None)
                    .First(h => h.StartsWith("Content-Type:", StringComparison.OrdinalIgnoreCase)).Substring(13);
                boundary = Parameter(contentType, "boundary");
            }
            var start = Parameter(contentType, "start");
            var delimiter = Encoding.ASCII.GetBytes("--" + boundary);
            var parts = new Dictionary<string, byte[]>();
            string first = null;
            var position = IndexOf(body, delimiter, 0);
            while (position >= 0)
            {
                position += delimiter.Length;
                if (position + 1 < body.Length && body[position] == '-' && body[position + 1] == '-') break;
                var headersEnd = IndexOf(body, Encoding.ASCII.GetBytes("\r\n\r\n"), position);
                var headers = Encoding.ASCII.GetString(body, position, headersEnd - position);
                var next = IndexOf(body, delimiter, headersEnd + 4);
                var length = next - 2 - (headersEnd + 4);
                var content = new byte[length];
                Array.Copy(body, headersEnd + 4, content, 0, length);
                var id = headers.Split(new[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries)
                    .Where(h => h.StartsWith("Content-ID:", StringComparison.OrdinalIgnoreCase))
                    .Select(h => h.Substring(11).Trim().Trim('<', '>')).FirstOrDefault() ?? "";
                parts[id] = content;
                first = first ?? id;
                position = next;
            }
            var root = parts[start != null ? start.Trim('<', '>') : first];
            var envelope = XDocument.Parse(new System.IO.StreamReader(new System.IO.MemoryStream(root), Encoding.UTF8).ReadToEnd());
            foreach (var include in envelope.Descendants(XopNs + "Include").ToList())
            {
                var href = Uri.UnescapeDataString(((string)include.Attribute("href")).Substring(4));
                include.ReplaceWith(Convert.ToBase64String(parts[href]));
            }
            return envelope;
        }

        private static string Parameter(string contentType, string name)
        {
            foreach (var part in contentType.Split(';').Select(p => p.Trim()))
            {
                if (part.StartsWith(name + "=", StringComparison.OrdinalIgnoreCase)) return part.Substring(name.Length + 1).Trim('"');
            }
            return null;
        }

        private static int IndexOf(byte[] data, byte[] pattern, int from)
        {
            for (var i = from; i <= data.Length - pattern.Length; i++)
            {
                var j = 0;
                while (j < pattern.Length && data[i + j] == pattern[j]) j++;
                if (j == pattern.Length) return i;
            }
            return -1;
        }
    }
}
