/*
 * Models a project server reached over TCP by a name, a host address and a port (default 8080),
 * and raises PropertyChanged when Port, Host or Name change through their setters. The
 * single-string constructor splits a "name:port" string. Init then settles Host on an IPv4
 * address, preferring a dotted numeric address the caller gave over one found by DNS.
 * CheckAvailability needs both Name and Host set: it pings the host and then opens a TCP
 * connection to the port. It writes the outcome to Available and ConnectionError, resetting both
 * at the start of each check.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Text;
using WPFLocalizeExtension.Engine;

namespace SydaDor
{
    public class ManagedProjectServer : INotifyPropertyChanged
    {

        /// <summary>
        /// Port keeps the field default of 8080 here.
        /// </summary>
        public ManagedProjectServer(string host, string name)
        {
            ConnectionError = string.Empty;
            Available = false;
            _name = name;
            _host = host;
        }
        public ManagedProjectServer(string host, int port, string name)
        {
            ConnectionError = string.Empty;
            Available = false;
            _name = name;
            _host = host;
            _port = port;

        }
        /// <summary>
        /// Any exception from the DNS lookup is swallowed and null returned, so callers test for
        /// null instead of catching.
        /// </summary>
        private IPHostEntry tryResolve(string nameOrHost)
        {
            IPHostEntry hentry = null;
            try
            {
                hentry = Dns.GetHostEntry(nameOrHost);
            }
            catch (Exception)
            {

            }
            return hentry;
        }
        /// <summary>
        /// Is the server available?
        /// </summary>
        public bool Available { get; private set; }
       
        /// <summary>
        /// Error description when availability is false
        /// </summary>
        public string ConnectionError { get; private set; }
        /// <summary>
        /// Pings the server host and attempts to create a socket at server port, sets Available and ConnectionError accordingly 
        /// </summary>
        public void CheckAvailability()
        {
            Available = false;
            ConnectionError = string.Empty;

            // Host is normally filled by Init, so checking before Init, or after Init found no
            // address, stops here with InvalidHostNameError.
            if (string.IsNullOrEmpty(_name))
            {
                ConnectionError = LocalizeDictionary.GetString("InvalidHostNameError");
                return;
            }

            if (string.IsNullOrEmpty(_host))
            {
                ConnectionError = LocalizeDictionary.GetString("InvalidHostNameError");
                return;
            }

            Ping ping = new Ping();
            PingReply reply;
            // Each ping waits up to 500 ms. A failed status or an exception records the latest
            // error and uses one try, while a success breaks out with tries left. Three failures
            // therefore end the check with the last ping error.
            int triesLeft = 3;
            while (triesLeft > 0)
            {
                try
                {
                    reply = ping.Send(_host, 500);
                    if (reply.Status == IPStatus.Success)
                        break;
                    else
                    {
                        ConnectionError = $"{LocalizeDictionary.GetString("ConnectionFail")} ({reply.Status})";
                        --triesLeft;
                    }
                }
                catch (Exception e)
                {
                    ConnectionError = $"{LocalizeDictionary.GetString("ConnectionFail")} ({e.Message})";
                    --triesLeft;
                }
            }

            if (triesLeft == 0)            
                return;

            try
            {
                // The connection only proves something accepts on the port, and the socket is
                // closed at once. Any exception leaves Available false with the message in
                // ConnectionError.
                Socket sock = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                sock.Connect(_host, _port);
                sock.Close();
            }
            catch (Exception e)
            {
                ConnectionError = $"{LocalizeDictionary.GetString("ConnectionFail")} ({e.Message})";
                return;
            }

            Available = true;
        }

        private bool AddrIsNumeric(string addr)
        {
            var segments = addr.Split('.');
            if (segments.Length < 4)
                return false;
            foreach (var item in segments)
            {
                byte b = 0;
                if (!byte.TryParse(item, out b)) return false;
            }
            return true;
        }
        /// <summary>
        /// The candidate is Host if set, otherwise Name. Init writes _host and _name directly,
        /// bypassing the setters, so no PropertyChanged events are raised.
        /// </summary>
        public void Init()
        {
            string addr = null;
            var name = string.IsNullOrEmpty(_host) ? _name : _host;
            if(AddrIsNumeric(name))
            {
                addr = name;
            }
            // Returning early below leaves Host null unless a numeric address was given, so
            // CheckAvailability then fails with InvalidHostNameError.
            _host = addr;
            
            if (string.IsNullOrWhiteSpace(_name))
                return;
            var iphe = tryResolve(_name);
            if (iphe == null)
                return;
            foreach (var item in iphe.AddressList)
            {
                var val = item.ToString();
                if(item.AddressFamily == AddressFamily.InterNetwork && ! val.StartsWith("169.254."))
                {
                    _host = item.ToString();
                    _name = iphe.HostName;
                    break;
                }
            }
            // A numeric address the caller gave overrides the resolved one, though Name keeps the
            // DNS host name.
            if(addr != null && !string.Equals(addr, _host, StringComparison.InvariantCultureIgnoreCase))
            {
                _host = addr;
            }
        }

        /// <summary>
        /// Instantiate from a host or name string
        /// </summary>
        /// <param name="nameOrHost">A host or nickname</param>

        public ManagedProjectServer(string nameOrHost)
        {
            // "srv:9000" gives Name "srv" and Port 9000. "srv:abc" and "srv" give Port 8080. Text
            // with more than one colon stays whole as Name. Host stays null until Init.
            ConnectionError = string.Empty;
            Available = false;
            _name = nameOrHost;
            _host = null;
            if (string.IsNullOrWhiteSpace(nameOrHost))
                return;
            var splt = nameOrHost.Split(':');
            _port = 8080;
            if (splt.Length == 2)
            {
                _name = splt[0];
                int port = 0;
                if (int.TryParse(splt[1], out port))
                    _port = port;
            }
        }

        public int Port
        {
            get { return _port; }
            set
            {
                // Setters return early on an equal value, so PropertyChanged fires only on a real
                // change.
                if (value == _port)
                    return;
                _port = value;
                OnPropertyChanged("Port");
            }
        }

        public string Host
        {
            get { return _host; }
            set
            {
                if (value == _host)
                    return;

                _host = value;
                OnPropertyChanged("Host");
            }
        }

        public string Name
        {
            get { return _name; }
            set
            {
                if (value == _name)
                    return;
                _name = value;
                OnPropertyChanged("Name");
            }
        }

        int _port = 8080;
        string _host;
        string _name;

        /// <summary>
        /// Returns true if Host is a loopback ip
        /// </summary>
        public bool IsLocal
        {
            get
            {
                if (!string.IsNullOrEmpty(Host))
                {
                    IPAddress addr = null;
                    // Only an IP literal parses, so a name such as "localhost" yields false.
                    IPAddress.TryParse(Host, out addr);
                    if (addr != null && IPAddress.IsLoopback(addr))
                        return true;
                }
                return false;
            }
        }
        /// <summary>
        /// Returns either Name if Port == 8080 or Name : Port otherwise.
        /// </summary>
        public string DisplayName
        {
            get
            {
                // 8080 is the default port and is left out, e.g. "srv" versus "srv:9000".
                if (_port == 8080)
                    return _name;
                return $"{_name}:{_port}";
            }
        }
        /// <summary>
        /// Shared static instance with an empty Host and Name "Local".
        /// </summary>
        public static ManagedProjectServer LocalServer = new ManagedProjectServer("", "Local");

        public event PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged(string propertyName)
        {
            // Copying the delegate before the null check keeps a handler that unsubscribes in
            // between from causing a null invocation.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

       
    }
}
