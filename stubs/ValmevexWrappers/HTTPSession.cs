// Stand-in for the licence back-office client SDK's HTTP session (ValmevexWrappers.Http.HTTPSession<T>):
// one request of EMSWrapper to the entitlement server. The server address comes from the
// application settings "httpPath" / "httpsPath" (by useSSL); the path of the call is appended to it.
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Web;
using System.Xml.Serialization;
using ValmevexWrappers.Http.Resource;
using ValmevexWrappers.Util.ExceptionHandling;

namespace ValmevexWrappers.Http
{
    public class HTTPSession<T>
    {
        private readonly string path;
        private readonly Dictionary<string, string> parameters;
        private readonly EMSToken token;
        private readonly string method;
        private readonly bool useSSL;

        public HTTPSession(string path, Dictionary<string, string> parameters, EMSToken token, string method, bool useSSL)
        {
            this.path = path;
            this.parameters = parameters;
            this.token = token;
            this.method = method;
            this.useSSL = useSSL;
        }

        /// <summary>Sends the request; returns the HTTP status code as text, the parsed answer in response.</summary>
        public string processRequest(out T response)
        {
            string body;
            int status = Send(null, out body);
            response = status >= 200 && status < 300 ? Parse(body) : default(T);
            return status.ToString();
        }

        /// <summary>Sends the request; an answer other than 2xx throws EMSException.</summary>
        public T processRequest()
        {
            return processRequest((string)null);
        }

        /// <summary>Sends xml as the request body (the parameters go into the query).</summary>
        public T processRequest(string xml)
        {
            string body;
            int status = Send(xml, out body);
            if (status < 200 || status >= 300)
                throw new EMSException(status.ToString(), body);
            return Parse(body);
        }

        private int Send(string xml, out string answer)
        {
            string baseUrl = ConfigurationManager.AppSettings[useSSL ? "httpsPath" : "httpPath"];
            string query = string.Join("&", parameters.Select(p => HttpUtility.UrlEncode(p.Key) + "=" + HttpUtility.UrlEncode(p.Value ?? "")));
            bool inBody = xml == null && (method == "POST" || method == "PUT");
            string url = baseUrl.TrimEnd('/') + "/" + path + (!inBody && query.Length > 0 ? "?" + query : "");

            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
            request.Method = method;
            if (token != null)
                request.Headers.Add(HttpRequestHeader.Cookie, "JSESSIONID=" + token.SessionId);
            if (inBody || xml != null)
            {
                byte[] data = Encoding.UTF8.GetBytes(inBody ? query : xml);
                request.ContentType = inBody ? "application/x-www-form-urlencoded" : "application/xml";
                using (Stream s = request.GetRequestStream())
                    s.Write(data, 0, data.Length);
            }

            HttpWebResponse response;
            try
            {
                response = (HttpWebResponse)request.GetResponse();
            }
            catch (WebException e) when (e.Response is HttpWebResponse)
            {
                response = (HttpWebResponse)e.Response;
            }
            using (response)
            using (StreamReader reader = new StreamReader(response.GetResponseStream()))
            {
                answer = reader.ReadToEnd();
                return (int)response.StatusCode;
            }
        }

        private static T Parse(string body)
        {
            if (typeof(T) == typeof(string))
                return (T)(object)body;
            if (string.IsNullOrEmpty(body))
                return default(T);
            return (T)new XmlSerializer(typeof(T)).Deserialize(new StringReader(body));
        }
    }
}
