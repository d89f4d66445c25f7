// Stand-in plumbing for the SOAP servers the ActaNova, EasyDocuments, CMIS and ContentServer
// connectors talk to, which cannot be had here: an HTTP listener on 127.0.0.1 (free port) that
// reads SOAP 1.1/1.2 envelopes (text encoding) and hands the first body element to the service.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Xml.Linq;

namespace SoapServers
{
    /// <summary>
    /// A SOAP fault the service answers with.
    /// </summary>
    public class SoapFault : Exception
    {
        public string Code { get; }

        /// <summary>
        /// Namespace of the code; null for the envelope's own codes (Client, Server).
        /// </summary>
        public string CodeNamespace { get; set; }

        public XElement Detail { get; set; }

        public SoapFault(string code, string message) : base(message)
        {
            Code = code;
        }
    }

    public abstract class SoapServer : IDisposable
    {
        public static readonly XNamespace Soap11 = "http://schemas.xmlsoap.org/soap/envelope/";
        public static readonly XNamespace Soap12 = "http://www.w3.org/2003/05/soap-envelope";

        protected readonly object Sync = new object();
        private readonly HttpListener _listener = new HttpListener();
        private readonly Thread _loop;

        /// <summary>
        /// Address of the server, ending in a slash.
        /// </summary>
        public string BaseUrl { get; }

        protected SoapServer(int port = 0)
        {
            if (port == 0)
            {
                var probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
            }
            BaseUrl = $"http://127.0.0.1:{port}/";
            _listener.Prefixes.Add(BaseUrl);
            _listener.Start();
            _loop = new Thread(Loop) { IsBackground = true };
            _loop.Start();
        }

        private void Loop()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = _listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                ThreadPool.QueueUserWorkItem(_ => Serve(context));
            }
        }

        private void Serve(HttpListenerContext context)
        {
            var envelopeNs = Soap11;
            XElement answer;
            XElement header = null;
            var mtom = false;
            var status = 200;
            try
            {
                XDocument request;
                var raw = new MemoryStream();
                context.Request.InputStream.CopyTo(raw);
                var contentType = context.Request.ContentType ?? "";
                mtom = contentType.StartsWith("multipart/related", StringComparison.OrdinalIgnoreCase);
                // The body is decoded as UTF-8 whatever charset the Content-Type names, and the
                // SOAPAction header is never read: the operation is chosen only by the URL path
                // and the first body element.
                request = mtom
                    ? Xop.Read(raw.ToArray(), contentType)
                    : XDocument.Parse(new StreamReader(new MemoryStream(raw.ToArray()), Encoding.UTF8).ReadToEnd());
                envelopeNs = request.Root.Name.Namespace;
                header = request.Root.Element(envelopeNs + "Header");
                var body = request.Root.Element(envelopeNs + "Body").Elements().First();
                var path = context.Request.Url.AbsolutePath.Trim('/');
                XElement result;
                lock (Sync)
                {
                    result = Handle(path, body, header, context);
                }
                answer = new XElement(envelopeNs + "Envelope", new XElement(envelopeNs + "Header", ReplyHeaders()), new XElement(envelopeNs + "Body", result));
            }
            catch (Exception e)
            {
                status = 500;
                var fault = e as SoapFault ?? new SoapFault("Server", e.Message);
                var code = (fault.CodeNamespace != null ? "f:" : "soap:") + fault.Code;
                var body = envelopeNs == Soap12
                    ? new XElement(envelopeNs + "Fault",
                        new XElement(envelopeNs + "Code", new XElement(envelopeNs + "Value", fault.Code == "Client" ? "soap:Sender" : "soap:Receiver"),
                            new XElement(envelopeNs + "Subcode", new XElement(envelopeNs + "Value", code))),
                        new XElement(envelopeNs + "Reason", new XElement(envelopeNs + "Text", new XAttribute(XNamespace.Xml + "lang", "en"), fault.Message)),
                        fault.Detail == null ? null : new XElement(envelopeNs + "Detail", fault.Detail))
                    : new XElement(envelopeNs + "Fault",
                        new XElement("faultcode", code), new XElement("faultstring", fault.Message),
                        fault.Detail == null ? null : new XElement("detail", fault.Detail));
                if (fault.CodeNamespace != null) body.SetAttributeValue(XNamespace.Xmlns + "f", fault.CodeNamespace);
                answer = new XElement(envelopeNs + "Envelope", new XElement(envelopeNs + "Header", ReplyHeaders()), new XElement(envelopeNs + "Body", body));
                answer.SetAttributeValue(XNamespace.Xmlns + "soap", envelopeNs.NamespaceName);
            }
            try
            {
                var text = answer.ToString(SaveOptions.DisableFormatting);
                var type = envelopeNs == Soap12 ? "application/soap+xml" : "text/xml";
                if (mtom)
                {
                    // An MTOM client reads only MTOM: the envelope goes back as the root part.
                    const string boundary = "uuid:soapservers-reply";
                    // Unlike a full MTOM service, the reply holds only the root part: no binary
                    // content goes back as an attachment, even when the request carried some.
                    text = $"--{boundary}\r\nContent-ID: <root>\r\nContent-Transfer-Encoding: 8bit\r\n" +
                           $"Content-Type: application/xop+xml;charset=utf-8;type=\"{type}\"\r\n\r\n{text}\r\n--{boundary}--\r\n";
                    type = $"multipart/related;type=\"application/xop+xml\";boundary=\"{boundary}\";start=\"<root>\";start-info=\"{type}\"";
                }
                else
                {
                    type += "; charset=utf-8";
                }
                var bytes = new UTF8Encoding(false).GetBytes(text);
                context.Response.StatusCode = status;
                context.Response.ContentType = type;
                context.Response.ContentLength64 = bytes.Length;
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
            catch (Exception)
            {
                // The client went away.
            }
        }

        /// <summary>
        /// Answers one operation: <paramref name="request"/> is the first element of the body, the
        /// result is the element to put in the answer's body.
        /// </summary>
        protected abstract XElement Handle(string path, XElement request, XElement header, HttpListenerContext context);

        /// <summary>
        /// Headers to put on every answer, faults included.
        /// </summary>
        protected virtual IEnumerable<XElement> ReplyHeaders()
        {
            return Enumerable.Empty<XElement>();
        }

        /// <summary>
        /// Text of a child element by local name, null when absent.
        /// </summary>
        protected static string Value(XElement parent, string name)
        {
            return parent?.Elements().FirstOrDefault(e => e.Name.LocalName == name)?.Value;
        }

        protected static XElement Child(XElement parent, string name)
        {
            return parent?.Elements().FirstOrDefault(e => e.Name.LocalName == name);
        }

        public void Dispose()
        {
            _listener.Close();
        }
    }
}
