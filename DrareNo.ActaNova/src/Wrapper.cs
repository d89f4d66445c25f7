/*
 * Connects to an ActaNova SOAP service and files documents there as incoming records. Connection
 * parameters arrive through SetParameter, and any change clears Connected and Logged. Connect then
 * builds a stub that creates the SOAP client, authenticates either with Windows or with user name
 * and password, and caches the user's groups, which GetObjectTypes lists. AddObject loads each
 * input file into the stub's attachment list and, once per rule, registers an incoming record
 * whose fields come from evaluating the rule's field expressions. The attachment list is emptied
 * after every registration.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.Text;
using DrareNo.ActaNova.ActaNova2;
using DrareNo.Base;

namespace DrareNo.ActaNova
{
    internal class Wrapper : Base.Wrapper
    {
        private ScanProcessService2Stub _stub;
        private string _url;
        private string _username;
        private string _password;
        private string _authMode;
        /// <summary>
        /// Stays at 100 seconds until a timeout parameter parses; Connect turns 0 into two hours
        /// and negative values into 100 seconds.
        /// </summary>
        private int _timeout = 100;

        public Wrapper(ConfigBase config)
            : base(config)
        {
            _stub = null;
        }

        public override bool SetParameter(string label, string value)
        {
            Logger.TraceVerbose(String.Format("ActaNova.Wrapper.SetParameter:: \"{0}\"", label));
            // Labels the base class handles are consumed there first, so the checks below only see
            // the remaining ones.
            if (base.SetParameter(label, value)) return true;

            if (label.Equals("url", StringComparison.InvariantCultureIgnoreCase))
            {
                // A null value, or a value differing ignoring case, marks the wrapper as neither
                // connected nor logged in. "url" and "server" both set the same field.
                if (value == null || !value.Equals(_url, StringComparison.InvariantCultureIgnoreCase)) Connected = Logged = false;
                _url = value;
                return true;
            }

            if (label.Equals("server", StringComparison.InvariantCultureIgnoreCase))
            {
                if (value == null || !value.Equals(_url, StringComparison.InvariantCultureIgnoreCase)) Connected = Logged = false;
                _url = value;
                return true;
            }

            if (label.Equals("authmode", StringComparison.InvariantCultureIgnoreCase))
            {
                if (value == null || !value.Equals(_authMode, StringComparison.InvariantCultureIgnoreCase)) Connected = Logged = false;
                _authMode = value;
                return true;
            }

            if (label.Equals("username", StringComparison.InvariantCultureIgnoreCase))
            {
                if (value == null || !value.Equals(_username, StringComparison.InvariantCultureIgnoreCase)) Connected = Logged = false;
                _username = value;
                return true;
            }

            if (label.Equals("password", StringComparison.InvariantCultureIgnoreCase))
            {
                if (value == null || !value.Equals(_password, StringComparison.InvariantCultureIgnoreCase)) Connected = Logged = false;
                _password = value;
                return true;
            }

            if (label.Equals("timeout", StringComparison.InvariantCultureIgnoreCase))
            {
                int newTimeout;
                if (int.TryParse(value, out newTimeout))
                {
                    if (newTimeout != _timeout) Connected = Logged = false;
                    _timeout = newTimeout;
                }
                // A value that does not parse is ignored and the old timeout kept, yet the label
                // still counts as handled.
                return true;
            }

            // Returning false tells the caller the label was not consumed.
            return false;
        }

        public override string GetParameter(string label)
        {
            Logger.TraceVerbose(String.Format("ActaNova.Wrapper.GetParameter:: \"{0}\"", label));
            var result = "";
            // A null or empty label yields an empty string, as does any label other than the two
            // below.
            if (String.IsNullOrEmpty(label)) return result;

            label = label.ToLower();
            if ("descriptor".Equals(label, StringComparison.InvariantCultureIgnoreCase))
            {
                // The descriptor lists the setup steps and the connection parameters shown in
                // them; its parameter names are labels SetParameter accepts.
                result += "<descriptor>";
                result += "<step name=\"connection\">";
                result += "<parameter name=\"server\" type=\"url\"/>";
                result += "<parameter name=\"username\" type=\"username\"/>";
                result += "<parameter name=\"password\" type=\"password\"/>";
                result += "<parameter name=\"authmode\" type=\"authmode\"/>";
                result += "<parameter name=\"timeout\" type=\"timeout\"/>";
                result += "</step>";
                result += "<step name=\"objectType\"/>";
                result += "<step name=\"objectClass\"/>";
                result += "<step name=\"indexFields\"/>";
                result += "</descriptor>";
            }
            else if ("configuration".Equals(label, StringComparison.InvariantCultureIgnoreCase))
            {
                // The export carries the password encrypted, while the other values are inserted
                // as stored. Type and class are written only when non-empty.
                var encryptedPassword = Crypto.Encrypt(_password);
                result += "<config target=\"DrareNo.Actanova.dll\">";
                result += "<connection name=\"(Default)\"";
                result += string.Format(" server=\"{0}\"", _url);
                result += string.Format(" username=\"{0}\"", _username);
                result += string.Format(" password=\"{0}\"", encryptedPassword);
                result += string.Format(" authmode=\"{0}\"", _authMode);
                result += string.Format(" timeout=\"{0}\">", _timeout);
                result += "<ruleset name=\"(Default)\">";
                result += "<rule";
                if (!string.IsNullOrEmpty(ObjectType)) result += String.Format(" type=\"{0}\"", ObjectType);
                if (!string.IsNullOrEmpty(ObjectClass)) result += String.Format(" class=\"{0}\"", ObjectClass);
                result += ">";
                result += WriteFields();
                result += "</rule>";
                result += "</ruleset>";
                result += "</connection>";
                result += "</config>";
            }

            return result;
        }

        private System.ServiceModel.BasicHttpBinding GetBasicHttpBinding(string server, string encoding)
        {
            var securityMode = BasicHttpSecurityMode.None;
            // An "https:" prefix in any case selects transport security, and other schemes get
            // none. "Text" selects text encoding, and any other value selects MTOM.
            if (server.StartsWith("https:", StringComparison.InvariantCultureIgnoreCase))
            {
                securityMode = BasicHttpSecurityMode.Transport;
            }

            return GetBasicHttpBinding(encoding.Equals("Text", StringComparison.InvariantCultureIgnoreCase) ? WSMessageEncoding.Text : WSMessageEncoding.Mtom, securityMode);
        }

        private System.ServiceModel.BasicHttpBinding GetBasicHttpBinding(WSMessageEncoding encoding, BasicHttpSecurityMode securityMode)
        {
            // Security starts as None and is set from securityMode near the end, so the binding
            // ends up with the requested mode.
            var ws = new BasicHttpBinding(BasicHttpSecurityMode.None)
            {
                UseDefaultWebProxy = true
            };
            if (encoding == WSMessageEncoding.Text)
            {
                // Text messages are buffered and UTF-8; for MTOM the binding keeps its default
                // transfer mode and text encoding.
                ws.TransferMode = TransferMode.Buffered;
                ws.TextEncoding = Encoding.UTF8;
            }
            ws.MessageEncoding = encoding;
            // 0x10000 is 65536 bytes. In buffered mode WCF requires MaxBufferSize to equal
            // MaxReceivedMessageSize, and larger responses are rejected.
            ws.MaxReceivedMessageSize = 0x10000L;
            ws.MaxBufferPoolSize = 0x80000L;
            ws.MaxBufferSize = 0x10000;
            ws.HostNameComparisonMode = HostNameComparisonMode.StrongWildcard;
            ws.BypassProxyOnLocal = false;
            ws.AllowCookies = false;
            // These one-minute and ten-minute timeouts are overwritten in GetStub with the value
            // computed by Connect.
            ws.SendTimeout = new TimeSpan(0, 1, 0);
            ws.OpenTimeout = new TimeSpan(0, 1, 0);
            ws.CloseTimeout = new TimeSpan(0, 1, 0);
            ws.ReceiveTimeout = new TimeSpan(0, 10, 0);
            ws.ReaderQuotas.MaxBytesPerRead = 4096;
            ws.ReaderQuotas.MaxArrayLength = 16384;
            ws.ReaderQuotas.MaxStringContentLength = 8192;
            ws.ReaderQuotas.MaxDepth = 32;
            ws.Security.Mode = securityMode;
            ws.Security.Transport.Realm = "";
            ws.Security.Transport.ProxyCredentialType = HttpProxyCredentialType.None;
            ws.Security.Transport.ClientCredentialType = HttpClientCredentialType.None;
            ws.Security.Message.ClientCredentialType = BasicHttpMessageCredentialType.UserName;
            ws.Security.Message.AlgorithmSuite = System.ServiceModel.Security.SecurityAlgorithmSuite.Default;
            return ws;
        }

        public override bool Connect()
        {
            Logger.TraceVerbose("ActaNova.Wrapper.Connect::");
            Disconnect();

            System.TimeSpan receiveTimeout;
            // For example, a timeout of 30 gives 30 seconds, 0 gives two hours, and -1, the
            // Connection default, gives 100 seconds. GetStub applies the result to send, open,
            // close and receive.
            if (_timeout == 0)
            {
                receiveTimeout = new TimeSpan(2, 0, 0);
            }
            else if (_timeout < 0)
            {
                receiveTimeout = new TimeSpan(0, 0, 100);
            }
            else
            {
                receiveTimeout = new TimeSpan(0, 0, _timeout);
            }

            _stub = ScanProcessService2Stub.GetStub(this, receiveTimeout);
            // GetStub either returns a new stub or throws, so success sets Connected and Logged to
            // true, and an exception leaves them as they were.
            Connected = Logged = (_stub != null);
            return Connected;
        }

        protected override void Reset()
        {
            // Only drops the stub; a later Connect builds a new one.
            _stub = null;
        }

        public override string GetPath(string id)
        {
            // Maps an object type id to its display name by scanning GetObjectTypes. An unknown
            // id, or an empty list when Prepare fails, returns the id itself, and an empty id maps
            // to "None".
            var objectTypes = GetObjectTypes();
            foreach (var item in objectTypes)
            {
                if (item.Id.Equals(id)) return item.Name;
            }

            return id;
        }

        public override List<ObjectClass> GetObjectClasses(string id)
        {
            Logger.TraceVerbose(String.Format("ActaNova.Wrapper.GetObjectClasses:: \"{0}\"", id));
            // The id is not used: once Prepare succeeds the same two classes are returned.
            // RegisterIncoming compares the rule's class against the "Burgeranliegen" Id.
            if (!Prepare()) return new List<ObjectClass>();
            return new List<ObjectClass>()
            {
                new ObjectClass {Id = "Incoming", Name = "Incoming"},
                new ObjectClass {Id = "Burgeranliegen", Name = "Bürgeranliegen"}
            };
        }
            
        public override List<ObjectType> GetObjectTypes(string id = null)
        {
            Logger.TraceVerbose(String.Format("ActaNova.Wrapper.GetObjectTypes:: \"{0}\"", id));
            if (!Prepare()) return new List<ObjectType>();
            var result = new List<ObjectType>
            {
                new ObjectType
                {
                    // The empty Id named "None" lets a rule choose no type; RegisterIncoming sends
                    // no type proxy for an empty type.
                    Id = "", 
                    Name = "None"
                }
            };
            
            // The groups come from the list GetStub cached while connecting, not from a new
            // service call.
            var types = _stub.GetGroups();
            foreach (var type in types)
            {
                result.Add(new ObjectType
                {
                    Id = type.UniqueIdentifier,
                    Name = type.DisplayName
                });
            }

            // Ordinal sorting by name places "None" among the groups by its name rather than
            // first.
            result.Sort((x, y) => string.Compare(x.Name, y.Name, StringComparison.Ordinal));

            return result;
        }

        public override List<IndexField> GetIndexFields(string id)
        {
            Logger.TraceVerbose(String.Format("ActaNova.Wrapper.GetIndexFields:: \"{0}\"", id));
            if (!Prepare()) return new List<IndexField>();
            var result = new List<IndexField>()
            {
                new IndexField
                {
                    // A fixed list whose Ids are the labels RegisterIncoming recognises. The first
                    // seven set properties of the incoming record, while Description and Barcode
                    // apply to every attachment. The id argument is not used.
                    Id = "Subject", 
                    Name = "Incoming-Subject", 
                    Type = "string"
                },
                new IndexField
                {
                    Id = "Sender", 
                    Name = "Incoming-Sender", 
                    Type = "string"
                },
                new IndexField
                {
                    Id = "IncomingType",
                    Name = "Incoming-IncomingType",
                    Type = "string"
                },
                new IndexField
                {
                    Id = "DefaultProcessTemplateID",
                    Name = "Incoming-DefaultProcessTemplateID",
                    Type = "string"
                },
                new IndexField
                {
                    Id = "ApplicationContextID",
                    Name = "Incoming-ApplicationContextID",
                    Type = "string"
                },
                new IndexField
                {
                    Id = "SubjectAreaID",
                    Name = "Incoming-SubjectAreaID",
                    Type = "string"
                },
                new IndexField
                {
                    Id = "TenantID",
                    Name = "Incoming-TenantID",
                    Type = "string"
                },
                new IndexField
                {
                    Id = "Description",
                    Name = "Attachment-Description",
                    Type = "string"
                },
                new IndexField
                {
                    Id = "Barcode",
                    Name = "Attachment-Barcode",
                    Type = "string"
                }
            };
            
            return result;
        }

        public class Context
        {
        }

        /// <summary>
        /// Requires a prior Connect, since _stub is used without a check.
        /// </summary>
        public override bool AddObject<T>(T ruleSetBase, Evaluator evaluator, Dictionary<string, string> fields, IEnumerable<string> files)
        {
            Logger.TraceVerbose("ActaNova.Wrapper.AddObject::");
            // The files are materialised once because they are enumerated again for every rule.
            var inputFiles = files as IList<string> ?? files.ToList();

            var ruleSet = ruleSetBase as Config.RuleSet;
            // Only rule sets created by this Config are accepted; any other kind raises an
            // internal ICException.
            if (ruleSet == null) throw new ICException(ErrorCode.Internal, "Internal error", "Provided ruleset is incompatible");

            foreach (var _rule in ruleSet.Rules)
            {
                var rule = (Config.Rule)_rule;
                foreach (var inputFile in inputFiles)
                {
                    // Each file is read fully into memory and attached with an empty barcode and
                    // description, which RegisterIncoming may fill from the rule's fields. Read
                    // errors propagate directly from here.
                    _stub.AddAttachment(inputFile, Path.GetFileName(inputFile), "", "");
                }

                // Every rule registers its own incoming record with its own copy of all files.
                // RegisterIncoming clears the attachments afterwards, so files are not carried
                // into the next rule.
                _stub.RegisterIncoming(rule, evaluator, fields);
            }

            // Returns true whenever no exception was thrown; failures surface only as exceptions.
            return true;
        }

        private class ScanProcessService2Stub
        {
            /// <summary>
            /// Attachments collected since the last registration; filled by AddAttachment and
            /// emptied by ClearAttachments.
            /// </summary>
            readonly ArrayList _attachments;
            /// <summary>
            /// Header sent on every call: user name and password for form authentication, or a
            /// header marked unused for Windows authentication.
            /// </summary>
            private UserSoapHeader _soapHeader;
            /// <summary>
            /// The type proxy passed with the next registration; null when the rule has no type.
            /// </summary>
            private DomainObjectProxy _proxy;
            /// <summary>
            /// Groups of the authenticated user, fetched once during GetStub and returned by
            /// GetGroups.
            /// </summary>
            private DomainObjectProxy[] _proxies;
            private ScanProcessService2SoapClient _mySoapClient;

            private ScanProcessService2Stub()
            {
                _attachments = new ArrayList();
                _proxy = new DomainObjectProxy();
            }

            public static ScanProcessService2Stub GetStub(Wrapper wrapper, System.TimeSpan timeout)
            {
                ScanProcessService2Stub stub = new ScanProcessService2Stub();
                try
                {
                    // A malformed URL raises UriFormatException, which the catch below turns into
                    // an InvalidUrl ICException. Other failures, including service errors and
                    // rejected credentials, propagate unchanged.
                    var wsEp = new EndpointAddress(new Uri(wrapper._url));
                    // The binding always uses text encoding, with transport security when the URL
                    // starts with https.
                    stub._mySoapClient = new ScanProcessService2SoapClient(wrapper.GetBasicHttpBinding(wrapper._url, "Text"), wsEp);
                    if(stub._mySoapClient == null) throw new ICException(ErrorCode.Unavailable, "Unavailable server", "GetStub:: Unable to create SoapClient");
                    // Turns off the HTTP 100-Continue handshake; this ServicePointManager setting
                    // applies to the whole process.
                    System.Net.ServicePointManager.Expect100Continue = false;
                    
                    System.ServiceModel.Channels.Binding binding = stub._mySoapClient.Endpoint.Binding;
                    // The timeout from Connect replaces all four binding timeouts set by
                    // GetBasicHttpBinding.
                    binding.SendTimeout = binding.OpenTimeout = binding.CloseTimeout = binding.ReceiveTimeout = timeout;

                    var authenticated = false;
                    // authMode "0" requires Windows authentication, and "2" tries it and falls
                    // back to user name and password. Any other value, such as the default "1",
                    // goes straight to user name and password.
                    if (wrapper._authMode == "0" || wrapper._authMode == "2")
                    {
                        PrepareBindingForWindowsAuthentication(stub._mySoapClient.Endpoint.Binding as BasicHttpBinding);
                        var ok = stub._mySoapClient.UsesWindowsAuthentication();
                        if (ok)
                        {
                            // With Windows authentication the header is marked unused and carries
                            // no credentials.
                            stub._soapHeader = new UserSoapHeader() { UseSoapHeader = false };
                            stub._proxies = stub._mySoapClient.GetGroupsForRequestingUser(stub._soapHeader);
                            authenticated = true;
                        }
                        else if (wrapper._authMode == "0")
                        {
                            throw new ICException(ErrorCode.NotSupported, "Not supported", "GetStub:: WindowsAuthentification is not supported by server");
                        }
                    }

                    if (!authenticated)
                    {
                        // This resets the security mode and credential types, replacing the
                        // Windows settings left by a failed "2" attempt.
                        PrepareBindingForFormAuthentication(stub._mySoapClient.Endpoint.Binding as BasicHttpBinding, wrapper._url.StartsWith("https:"));
                        stub._soapHeader = new UserSoapHeader()
                        {
                            Name = wrapper._username,
                            Password = wrapper._password,
                            UseSoapHeader = true
                        };
                        
                        var ok = stub._mySoapClient.ExistsUserForRequest(stub._soapHeader);
                        // The credentials are checked before the groups are fetched; an unknown
                        // user raises AccessDenied.
                        if(!ok) throw new ICException(ErrorCode.AccessDenied, "Invalid credentials", "GetStub:: User doesn't exist for request");

                        stub._proxies = stub._mySoapClient.GetGroupsForRequestingUser(stub._soapHeader);
                    }
                }
                catch (UriFormatException uriFormatException)
                {
                    throw new ICException(ErrorCode.InvalidUrl, "Invalid URL", uriFormatException);
                }
                return stub;
            }

            private static void PrepareBindingForWindowsAuthentication(BasicHttpBinding binding)
            {
                if (binding == null) throw new ICException(ErrorCode.BadParameter, "Invalid parameter", "PrepareBindingForWindowsAuthentication:: Binding is null");
                // TransportCredentialOnly sends Windows credentials over HTTP without requiring
                // TLS.
                binding.Security.Mode = BasicHttpSecurityMode.TransportCredentialOnly;
                binding.Security.Transport.ClientCredentialType = HttpClientCredentialType.Windows;
                binding.Security.Transport.ProxyCredentialType = HttpProxyCredentialType.None;
                binding.Security.Transport.Realm = "";
                binding.Security.Message.ClientCredentialType = BasicHttpMessageCredentialType.UserName;
                binding.Security.Message.AlgorithmSuite = System.ServiceModel.Security.SecurityAlgorithmSuite.Default;
            }

            private static void PrepareBindingForFormAuthentication(BasicHttpBinding binding, bool secureTransport)
            {
                if (binding == null) throw new ICException(ErrorCode.Internal, "Invalid parameter", "PrepareBindingForFormAuthentication:: Binding is null");
                // Credentials travel in the SOAP header, so the transport carries none; TLS is
                // used only for https URLs.
                binding.Security.Mode = secureTransport ? BasicHttpSecurityMode.Transport : BasicHttpSecurityMode.None;
                binding.Security.Transport.ProxyCredentialType = HttpProxyCredentialType.None;
                binding.Security.Transport.ClientCredentialType = HttpClientCredentialType.None;
                binding.Security.Transport.Realm = "";
                binding.Security.Message.ClientCredentialType = BasicHttpMessageCredentialType.UserName;
                binding.Security.Message.AlgorithmSuite = System.ServiceModel.Security.SecurityAlgorithmSuite.Default;
            }


            public DomainObjectProxy[] GetGroups()
            {
                return _proxies;
            }

            public void AddAttachment(string filePath, string fileName, string barcode, string description)
            {
                Attachment attachment = new Attachment() { Barcode = barcode, Description = description, FileName = fileName };
                // ReadAllBytes loads the whole file into memory; a missing or unreadable file
                // throws here, before anything is added.
                byte[] content = System.IO.File.ReadAllBytes(filePath);
                attachment.Content = content;
                _attachments.Add(attachment);
            }

            private void ClearAttachments()
            {
                if (_attachments.Count > 0) _attachments.Clear();
            }

            public void RegisterIncoming(Config.Rule rule, Evaluator evaluator, Dictionary<string, string> fields)
            {
                try
                {
                    // Builds an incoming record from defaults and the rule's evaluated fields,
                    // attaches every collected file and sends it with the type proxy. Any failure
                    // is wrapped in an internal ICException, and the attachments are cleared in
                    // every case.
                    var incoming2 = new Incoming2();
                    _proxy = null;
                    // A type that is empty or "None" sends no proxy; otherwise the rule's type
                    // serves as both identifier and display name.
                    if (!string.IsNullOrEmpty(rule.ObjectType) && !rule.ObjectType.Equals("None"))
                    {
                        _proxy = new DomainObjectProxy();
                        _proxy.DisplayName = _proxy.UniqueIdentifier = rule.ObjectType;
                    }

                    incoming2.Subject = null;
                    incoming2.Sender = null;
                    // ReceivingDate is always the local time of registration; no field overrides
                    // it.
                    incoming2.ReceivingDate = DateTime.Now;

                    Logger.TraceVerbose(String.Format("ActaNova.Wrapper.ScanProcessService2Stub.RegisterIncoming:: IncomingType {0}", rule.ObjectClass));
                    // The class sets the default: "Burgeranliegen" in any case gives
                    // CitizenConcern, and everything else gives General. A null ObjectClass throws
                    // here and is reported as an internal error.
                    incoming2.IncomingType = rule.ObjectClass.Equals("Burgeranliegen", StringComparison.InvariantCultureIgnoreCase) ? IncomingTypeType.CitizenConcern : IncomingTypeType.General;
                    incoming2.DefaultProcessTemplateID = null;
                    incoming2.ApplicationContextID = null;
                    incoming2.SubjectAreaID = null;
                    incoming2.TenantID = null;

                    string barcode = null;
                    string description = null;
                    foreach (var field in rule.Fields)
                    {
                        string value = null;

                        try
                        {
                            // An expression that fails to evaluate is logged, and its field then
                            // gets null, clearing the property rather than aborting the
                            // registration.
                            value = evaluator.Evaluate(field.Value, fields);
                        }
                        catch (Exception e)
                        {
                            Logger.TraceException(e);
                        }

                        // Labels are compared case-sensitively with the IndexField Ids, and
                        // unmatched labels are ignored.
                        if (field.Label == "Subject")
                        {
                            incoming2.Subject = value;
                        }
                        else if (field.Label == "Sender")
                        {
                            incoming2.Sender = value;
                        }
                        else if (field.Label == "IncomingType")
                        {
                            // A null result keeps the class default; "CitizenConcern" in any case
                            // gives CitizenConcern, and any other text gives General. For example,
                            // class "Incoming" with an IncomingType field of "citizenconcern" ends
                            // as CitizenConcern.
                            if (value != null) incoming2.IncomingType = value.Equals("CitizenConcern", StringComparison.InvariantCultureIgnoreCase) ? IncomingTypeType.CitizenConcern : IncomingTypeType.General;
                        }
                        else if (field.Label == "DefaultProcessTemplateID")
                        {
                            incoming2.DefaultProcessTemplateID = value;
                        }
                        else if (field.Label == "ApplicationContextID")
                        {
                            incoming2.ApplicationContextID = value;
                        }
                        else if (field.Label == "SubjectAreaID")
                        {
                            incoming2.SubjectAreaID = value;
                        }
                        else if (field.Label == "TenantID")
                        {
                            incoming2.TenantID = value;
                        }
                        else if (field.Label == "Description")
                        {
                            // Description and barcode are kept aside and applied to the
                            // attachments after the loop.
                            description = value;
                        }
                        else if (field.Label == "Barcode")
                        {
                            barcode = value;
                        }
                    }

                    incoming2.Attachments = (Attachment[])_attachments.ToArray(typeof(Attachment));
                    foreach (var attachment in incoming2.Attachments)
                    {
                        // Only non-null values overwrite the empty strings set by AddAttachment,
                        // and the same value goes to every attachment.
                        if(description != null) attachment.Description = description;
                        if(barcode != null) attachment.Barcode = barcode;
                    }

                    // Passes null for the type when the rule has none.
                    _mySoapClient.RegisterIncomingFromScan(_soapHeader, incoming2, _proxy);
                }
                catch (Exception exception)
                {
                    throw new ICException(ErrorCode.Internal, "Internal error", "RegisterIncoming:: Unable to register incoming", exception);
                }
                finally
                {
                    // Clearing in finally keeps files from one rule, or from a failed call, out of
                    // the next registration.
                    ClearAttachments();
                }
            }
        }
    }
}
