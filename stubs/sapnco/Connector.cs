// Stand-in for the SAP .NET Connector 3 client library (sapnco, namespace SAP.Middleware.Connector).
// Only the members the SAP connector calls. No SAP system can be reached here: a destination is
// checked like the library checks its parameters, and invoking a function module does the module's
// work locally: each call of /PSIDDI/CONNECT or /PSIDC/IRIS_EXPORT_FINAL is stored as a document
// (call.xml with the IT_FIELDS rows, plus the IT_FILES contents) in a folder per destination and
// call under SAPNCO_STORE (default: <temp>/sapnco).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;

namespace SAP.Middleware.Connector
{
    public class RfcConfigParameters : Dictionary<string, string>
    {
        public RfcConfigParameters() : base(StringComparer.OrdinalIgnoreCase)
        {
        }
    }

    public static class RfcDestinationManager
    {
        /// <summary>
        /// Application-server destinations need ASHOST and SYSNR, message-server ones MSHOST and
        /// SYSID or MSSERV; USER and PASSWD are needed to log on.
        /// </summary>
        public static RfcDestination GetDestination(RfcConfigParameters parameters)
        {
            if (!parameters.TryGetValue("NAME", out var name) || string.IsNullOrEmpty(name))
                throw new RfcConfigurationException("Destination has no NAME");
            var applicationServer = parameters.ContainsKey("ASHOST");
            if (applicationServer && !parameters.ContainsKey("SYSNR"))
                throw new RfcConfigurationException("SYSNR missing for ASHOST destination " + name);
            if (!applicationServer && !(parameters.ContainsKey("MSHOST") && (parameters.ContainsKey("SYSID") || parameters.ContainsKey("MSSERV"))))
                throw new RfcConfigurationException("ASHOST/SYSNR or MSHOST/SYSID missing for destination " + name);
            return new RfcDestination(name, new Dictionary<string, string>(parameters, StringComparer.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Destinations by name are defined in the application's configuration, which this
        /// stand-in has none of.
        /// </summary>
        public static RfcDestination GetDestination(string name)
        {
            throw new RfcConfigurationException("Destination " + name + " is not configured");
        }
    }

    public class RfcDestination
    {
        internal RfcDestination(string name, Dictionary<string, string> parameters)
        {
            Name = name;
            Parameters = parameters;
            Repository = new RfcRepository();
        }

        public string Name { get; }

        internal Dictionary<string, string> Parameters { get; }

        public RfcRepository Repository { get; }
    }

    public class RfcRepository
    {
        private static readonly string[] Modules = { "/PSIDDI/CONNECT", "/PSIDC/IRIS_EXPORT_FINAL" };

        public IRfcFunction CreateFunction(string name)
        {
            // The real repository fetches a module's metadata from the connected SAP system, while
            // this stub reaches no system, knows only these two names and fails on any other.
            if (!Modules.Contains(name))
                throw new RfcFunctionNotFoundException("Function module " + name + " not found");
            return new RfcFunction(name);
        }
    }

    public interface IRfcFunction
    {
        IRfcTable GetTable(string name);
        void Invoke(RfcDestination destination);
    }

    public interface IRfcTable
    {
        void Append();
        void SetValue(string name, object value);
        int RowCount { get; }
    }

    internal class RfcTable : IRfcTable
    {
        private readonly string[] _columns;
        internal readonly List<Dictionary<string, object>> Rows = new List<Dictionary<string, object>>();

        public RfcTable(params string[] columns)
        {
            _columns = columns;
        }

        public int RowCount => Rows.Count;

        public void Append()
        {
            Rows.Add(new Dictionary<string, object>());
        }

        public void SetValue(string name, object value)
        {
            if (!_columns.Contains(name))
                throw new RfcInvalidParameterException("Field " + name + " not found");
            if (Rows.Count == 0)
                throw new RfcInvalidStateException("Table has no current row");
            Rows[Rows.Count - 1][name] = value;
        }
    }

    internal class RfcFunction : IRfcFunction
    {
        private readonly string _name;
        private readonly RfcTable _fields = new RfcTable("KEY", "VALUE");
        private readonly RfcTable _files = new RfcTable("NAME", "CONTENT");

        public RfcFunction(string name)
        {
            _name = name;
        }

        public IRfcTable GetTable(string name)
        {
            if (name == "IT_FIELDS") return _fields;
            if (name == "IT_FILES") return _files;
            throw new RfcInvalidParameterException("Table " + name + " not found");
        }

        /// <summary>
        /// Logs on with USER/PASSWD, then files the document: call.xml plus the file contents.
        /// </summary>
        public void Invoke(RfcDestination destination)
        {
            // Only the presence of USER and PASSWD is checked here, so any non-empty pair logs on;
            // the real library sends them to the SAP system, which rejects wrong ones.
            if (!destination.Parameters.TryGetValue("USER", out var user) || string.IsNullOrEmpty(user)
                || !destination.Parameters.TryGetValue("PASSWD", out var password) || string.IsNullOrEmpty(password))
                throw new RfcLogonException("Name or password is incorrect");
            // The stub raises this error itself, whereas with the real library an ABAP exception
            // comes only from the module running on the server.
            if (_files.Rows.Count == 0)
                throw new RfcAbapException("NO_FILES", "E", "001", "/PSIDDI/", new string[0], "No document files given");

            var root = Environment.GetEnvironmentVariable("SAPNCO_STORE");
            if (string.IsNullOrEmpty(root))
                root = Path.Combine(Path.GetTempPath(), "sapnco");
            var folder = Path.Combine(root, destination.Name, _name.Trim('/').Replace('/', '_'));
            Directory.CreateDirectory(folder);
            // Calls are numbered by counting the subfolders already there. For example,
            // destination PRD calling /PSIDDI/CONNECT files under <root>/PRD/PSIDDI_CONNECT; with
            // 000001 and 000002 present the count gives 3, so this call is stored in 000003.
            var number = Directory.GetDirectories(folder).Length + 1;
            var call = Path.Combine(folder, number.ToString("D6"));
            Directory.CreateDirectory(call);

            using (var xml = XmlWriter.Create(Path.Combine(call, "call.xml"), new XmlWriterSettings { Indent = true }))
            {
                xml.WriteStartElement("call");
                xml.WriteAttributeString("function", _name);
                xml.WriteAttributeString("user", user);
                foreach (var row in _fields.Rows)
                {
                    xml.WriteStartElement("field");
                    xml.WriteAttributeString("key", Convert.ToString(row.TryGetValue("KEY", out var k) ? k : ""));
                    xml.WriteAttributeString("value", Convert.ToString(row.TryGetValue("VALUE", out var v) ? v : ""));
                    xml.WriteEndElement();
                }
                foreach (var row in _files.Rows)
                {
                    var name = Path.GetFileName(Convert.ToString(row["NAME"]));
                    File.WriteAllBytes(Path.Combine(call, name), (byte[])row["CONTENT"]);
                    xml.WriteStartElement("file");
                    xml.WriteAttributeString("name", name);
                    xml.WriteEndElement();
                }
                xml.WriteEndElement();
            }
        }
    }

    public class RfcBaseException : Exception
    {
        public RfcBaseException(string message) : base(message) { }
    }

    public class RfcConfigurationException : RfcBaseException
    {
        public RfcConfigurationException(string message) : base(message) { }
    }

    public class RfcFunctionNotFoundException : RfcBaseException
    {
        public RfcFunctionNotFoundException(string message) : base(message) { }
    }

    public class RfcInvalidParameterException : RfcBaseException
    {
        public RfcInvalidParameterException(string message) : base(message) { }
    }

    public class RfcInvalidStateException : RfcBaseException
    {
        public RfcInvalidStateException(string message) : base(message) { }
    }

    public class RfcLogonException : RfcBaseException
    {
        public RfcLogonException(string message) : base(message) { }
    }

    public class RfcUnsupportedPartnerException : RfcBaseException
    {
        public RfcUnsupportedPartnerException(string message) : base(message) { }
    }

    public class RfcCommunicationException : RfcBaseException
    {
        public RfcCommunicationException(string message) : base(message) { }
    }

    public class RfcCommunicationCanceledException : RfcBaseException
    {
        public RfcCommunicationCanceledException(string message) : base(message) { }
    }

    public class RfcAbapClassicException : RfcBaseException
    {
        public RfcAbapClassicException(string key, string type, string number, string messageClass, string[] parameters, string text)
            : base(key)
        {
            AbapMessageType = type;
            AbapMessageNumber = number;
            AbapMessageClass = messageClass;
            AbapMessageParameters = parameters;
            AbapT100Message = text;
        }

        public string AbapMessageType { get; }
        public string AbapMessageNumber { get; }
        public string AbapMessageClass { get; }
        public string[] AbapMessageParameters { get; }
        public string AbapT100Message { get; }
    }

    public class RfcAbapException : RfcAbapClassicException
    {
        public RfcAbapException(string key, string type, string number, string messageClass, string[] parameters, string text)
            : base(key, type, number, messageClass, parameters, text) { }
    }

    public class RfcAbapMessageException : RfcAbapClassicException
    {
        public RfcAbapMessageException(string key, string type, string number, string messageClass, string[] parameters, string text)
            : base(key, type, number, messageClass, parameters, text) { }
    }

    public class RfcAbapClassException : RfcBaseException
    {
        public RfcAbapClassException(string message) : base(message) { }
    }

    public class RfcAbapRuntimeException : RfcBaseException
    {
        public RfcAbapRuntimeException(string message) : base(message) { }
    }
}
