// Stand-in for the old synchronous Apache Thrift C# runtime (Thrift.Transport / Thrift.Protocol)
// as the Evernote connector sets it up: an HTTP client transport carrying its URL, timeouts and
// proxy, wrapped in a binary protocol. It opens no connection: the service stand-in behind it
// (the Evernote SDK stand-in) reads the URL and serves the calls from local storage.
using System;
using System.Net;

namespace Thrift.Transport
{
    public abstract class TTransport
    {
    }

    public class THttpClient : TTransport
    {
        public THttpClient(Uri uri)
        {
            Url = uri ?? throw new ArgumentNullException(nameof(uri));
        }

        public THttpClient(string url) : this(new Uri(url)) { }

        public Uri Url { get; }

        public IWebProxy proxy;

        public int ConnectTimeout { get; private set; }

        public int ReadTimeout { get; private set; }

        public void SetConnectTimeout(int timeout) => ConnectTimeout = timeout;

        public void SetReadTimeout(int timeout) => ReadTimeout = timeout;
    }
}

namespace Thrift.Protocol
{
    using Thrift.Transport;

    public abstract class TProtocol
    {
        protected TProtocol(TTransport transport)
        {
            Transport = transport;
        }

        public TTransport Transport { get; }
    }

    public class TBinaryProtocol : TProtocol
    {
        public TBinaryProtocol(TTransport transport) : base(transport) { }
    }
}
