/*
 * Provides three WCF endpoint behaviors, each registering a client message inspector. One adds a
 * WS-Security header with a timestamp and username token to each outgoing request. The second
 * reads the Created time from each reply's security header to measure the server's clock offset.
 * The third rewrites fault replies so their reason text comes from the fault detail. The first two
 * share the static Wrapper.JetLag, which the clock behavior writes and the header reads, with
 * TimeSpan.MinValue meaning no offset is known yet.
 */
using System;
using System.Security.Cryptography;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;
using System.Text;
using System.Xml;

namespace DrareNo.CMIS
{
    /// <summary>
    /// Puts a WS-Security header (timestamp and username token) on every request, the way the
    /// repository's web services expect their credentials. Times are corrected by the server's
    /// clock offset once <see cref="ClientClockSyncBehavior"/> has measured it.
    /// </summary>
    public class SecurityMessageInspector : IClientMessageInspector
    {
        /// <summary>
        /// ClientClockSyncBehavior looks up the reply's header and its Created element by these
        /// same two namespaces.
        /// </summary>
        internal const string WsseNs = "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-secext-1.0.xsd";
        internal const string WsuNs = "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd";
        /// <summary>
        /// Prefix for the Password element's Type attribute; PasswordText or PasswordDigest is
        /// appended to it.
        /// </summary>
        private const string PasswordTypeNs = "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-username-token-profile-1.0#";

        public enum PasswordType
        {
            Text,
            Digest
        }

        private readonly string _username;
        private readonly string _password;
        private readonly PasswordType _passwordType;

        public SecurityMessageInspector(string username, string password, PasswordType passwordType)
        {
            _username = username;
            _password = password;
            _passwordType = passwordType;
        }

        /// <summary>
        /// A new header is stamped on each request, so every message gets its own creation time
        /// and, in digest mode, its own nonce.
        /// </summary>
        public object BeforeSendRequest(ref Message request, IClientChannel channel)
        {
            var now = DateTime.UtcNow;
            // The MinValue check skips correction before any offset is measured. It also avoids
            // adding TimeSpan.MinValue, which would push the DateTime out of range and throw.
            // Example: an offset of +90 s turns a local 12:00:00 into a Created of 12:01:30.
            if (Wrapper.JetLag != TimeSpan.MinValue) now += Wrapper.JetLag;
            request.Headers.Add(new SecurityHeader(this, now));
            // No correlation state is needed, because AfterReceiveReply does nothing.
            return null;
        }

        public void AfterReceiveReply(ref Message reply, object correlationState)
        {
        }

        /// <summary>
        /// Writes only the header's inner XML; MessageHeader writes the enclosing Security element,
        /// named by Name and Namespace, around it.
        /// </summary>
        private class SecurityHeader : MessageHeader
        {
            private readonly SecurityMessageInspector _inspector;
            private readonly DateTime _created;

            public SecurityHeader(SecurityMessageInspector inspector, DateTime created)
            {
                _inspector = inspector;
                _created = created;
            }

            public override string Name => "Security";
            public override string Namespace => WsseNs;

            protected override void OnWriteHeaderContents(XmlDictionaryWriter writer, MessageVersion messageVersion)
            {
                // One formatted string serves both Created elements and the digest input, so all
                // three agree to the millisecond. The literal Z holds because _created comes from
                // DateTime.UtcNow.
                var created = XmlConvert.ToString(_created, "yyyy-MM-ddTHH:mm:ss.fffZ");
                writer.WriteStartElement("wsu", "Timestamp", WsuNs);
                writer.WriteElementString("wsu", "Created", WsuNs, created);
                // Expires is five minutes after Created, so a server clock running ahead by more
                // than that sees the request as already expired; shifting Created by the measured
                // offset avoids this.
                writer.WriteElementString("wsu", "Expires", WsuNs, XmlConvert.ToString(_created.AddMinutes(5), "yyyy-MM-ddTHH:mm:ss.fffZ"));
                writer.WriteEndElement();

                writer.WriteStartElement("wsse", "UsernameToken", WsseNs);
                writer.WriteElementString("wsse", "Username", WsseNs, _inspector._username ?? "");
                writer.WriteStartElement("wsse", "Password", WsseNs);
                if (_inspector._passwordType == PasswordType.Digest)
                {
                    // Sixteen fresh random bytes each time the header is written; the same bytes
                    // feed the hash and go out Base64-encoded in Nonce so the server can repeat
                    // the computation.
                    var nonce = new byte[16];
                    using (var random = RandomNumberGenerator.Create()) random.GetBytes(nonce);
                    writer.WriteAttributeString("Type", PasswordTypeNs + "PasswordDigest");
                    using (var sha1 = SHA1.Create())
                    {
                        // The digest is SHA-1 over the nonce bytes followed by the UTF-8 bytes of
                        // Created plus password, then Base64-encoded. Changing that order or the
                        // Created string makes the server's recomputed digest differ.
                        var text = Encoding.UTF8.GetBytes(created + (_inspector._password ?? ""));
                        var buffer = new byte[nonce.Length + text.Length];
                        nonce.CopyTo(buffer, 0);
                        text.CopyTo(buffer, nonce.Length);
                        writer.WriteString(Convert.ToBase64String(sha1.ComputeHash(buffer)));
                    }
                    // Password is closed before Nonce is written, because Nonce is a sibling
                    // inside UsernameToken, not a child of Password.
                    writer.WriteEndElement();
                    writer.WriteElementString("wsse", "Nonce", WsseNs, Convert.ToBase64String(nonce));
                }
                else
                {
                    // In text mode the password goes into the element as written, and no nonce is
                    // sent.
                    writer.WriteAttributeString("Type", PasswordTypeNs + "PasswordText");
                    writer.WriteString(_inspector._password ?? "");
                    writer.WriteEndElement();
                }
                // Created is repeated inside UsernameToken, using the same string that was hashed
                // above.
                writer.WriteElementString("wsu", "Created", WsuNs, created);
                writer.WriteEndElement();
            }
        }

        /// <summary>
        /// Adds the inspector to a client endpoint.
        /// </summary>
        public class UsernameTokenBehavior : IEndpointBehavior
        {
            /// <summary>
            /// One inspector per behavior, built once from the credentials and used for every
            /// request sent through the endpoint.
            /// </summary>
            private readonly SecurityMessageInspector _inspector;

            public UsernameTokenBehavior(string username, string password, PasswordType passwordType)
            {
                _inspector = new SecurityMessageInspector(username, password, passwordType);
            }

            public void ApplyClientBehavior(ServiceEndpoint endpoint, ClientRuntime clientRuntime)
            {
                clientRuntime.MessageInspectors.Add(_inspector);
            }

            public void AddBindingParameters(ServiceEndpoint endpoint, BindingParameterCollection bindingParameters) { }
            public void ApplyDispatchBehavior(ServiceEndpoint endpoint, EndpointDispatcher endpointDispatcher) { }
            public void Validate(ServiceEndpoint endpoint) { }
        }
    }

    /// <summary>
    /// Measures the server's clock offset from the timestamp in the replies' security header
    /// (faults included), so that a request refused as expired can be sent again with times the
    /// server accepts. The offset is kept until the wrapper resets.
    /// </summary>
    public class ClientClockSyncBehavior : IEndpointBehavior, IClientMessageInspector
    {
        public object BeforeSendRequest(ref Message request, IClientChannel channel)
        {
            // Returns the send time; WCF hands it back as correlationState to AfterReceiveReply
            // for the same request.
            return DateTime.UtcNow;
        }

        public void AfterReceiveReply(ref Message reply, object correlationState)
        {
            var index = reply.Headers.FindHeader("Security", SecurityMessageInspector.WsseNs);
            // A reply without a security header leaves the offset unchanged.
            if (index < 0) return;
            using (var reader = reply.Headers.GetReaderAtHeader(index))
            {
                while (reader.Read())
                {
                    // Takes the first wsu:Created element in the header and stops there.
                    if (reader.NodeType == XmlNodeType.Element && reader.LocalName == "Created" && reader.NamespaceURI == SecurityMessageInspector.WsuNs)
                    {
                        var serverTime = XmlConvert.ToDateTime(reader.ReadElementContentAsString(), XmlDateTimeSerializationMode.Utc);
                        var sent = (DateTime)correlationState;
                        // The server stamped its reply between sending and now: take the middle.
                        var localTime = sent + TimeSpan.FromTicks((DateTime.UtcNow - sent).Ticks / 2);
                        // Example: a request sent at 10:00:00.000 and answered at 10:00:00.400
                        // gives a local midpoint of 10:00:00.200. A server Created of 10:00:05.200
                        // then sets JetLag to +5 s, which later headers add to UtcNow.
                        Wrapper.JetLag = serverTime - localTime;
                        return;
                    }
                }
            }
        }

        public void ApplyClientBehavior(ServiceEndpoint endpoint, ClientRuntime clientRuntime)
        {
            clientRuntime.MessageInspectors.Add(this);
        }

        public void AddBindingParameters(ServiceEndpoint endpoint, BindingParameterCollection bindingParameters) { }
        public void ApplyDispatchBehavior(ServiceEndpoint endpoint, EndpointDispatcher endpointDispatcher) { }
        public void Validate(ServiceEndpoint endpoint) { }
    }

    /// <summary>
    /// Makes a fault's text readable: a CMIS fault carries its type and message in the detail,
    /// which then becomes the fault's reason (the code is kept).
    /// </summary>
    public class FaultFormatingBehavior : IEndpointBehavior, IClientMessageInspector
    {
        public object BeforeSendRequest(ref Message request, IClientChannel channel)
        {
            return null;
        }

        public void AfterReceiveReply(ref Message reply, object correlationState)
        {
            if (!reply.IsFault) return;
            // A message can be read only once, so it is buffered first. One copy is consumed to
            // build the MessageFault, and a fresh copy replaces reply so the rest of the pipeline
            // gets an unread message. int.MaxValue sets no size limit.
            var buffer = reply.CreateBufferedCopy(int.MaxValue);
            var fault = MessageFault.CreateFault(buffer.CreateMessage(), int.MaxValue);
            reply = buffer.CreateMessage();
            if (!fault.HasDetail) return;

            string type = null, message = null;
            using (var reader = fault.GetReaderAtDetailContents())
            {
                while (reader.Read())
                {
                    if (reader.NodeType != XmlNodeType.Element) continue;
                    // Matches any element named type or message at any depth of the detail,
                    // regardless of namespace; a later match overwrites an earlier one.
                    if (reader.LocalName == "type") type = reader.ReadElementContentAsString();
                    else if (reader.LocalName == "message") message = reader.ReadElementContentAsString();
                }
            }
            // Without a message, the buffered copy is kept as is.
            if (message == null) return;

            // Example: type objectNotFound with message no such path gives the reason
            // objectNotFound: no such path; when there is no type, the message alone is used.
            var formatted = MessageFault.CreateFault(fault.Code, new FaultReason(type != null ? $"{type}: {message}" : message));
            // The headers are taken from the buffered copy before reply is replaced, then copied
            // onto the new message, which keeps the copy's version and action.
            var headers = reply.Headers;
            reply = Message.CreateMessage(reply.Version, formatted, reply.Headers.Action);
            reply.Headers.CopyHeadersFrom(headers);
        }

        public void ApplyClientBehavior(ServiceEndpoint endpoint, ClientRuntime clientRuntime)
        {
            clientRuntime.MessageInspectors.Add(this);
        }

        public void AddBindingParameters(ServiceEndpoint endpoint, BindingParameterCollection bindingParameters) { }
        public void ApplyDispatchBehavior(ServiceEndpoint endpoint, EndpointDispatcher endpointDispatcher) { }
        public void Validate(ServiceEndpoint endpoint) { }
    }
}
