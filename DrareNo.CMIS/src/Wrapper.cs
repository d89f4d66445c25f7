/*
 * Connects to a CMIS repository through five SOAP service clients and offers browsing, upload,
 * download, delete and rule-driven import on top of them. Connect builds the clients from the
 * server, credential and encoding parameters and fills the repository list. Once a database is
 * chosen, Init loads the creatable document and folder types and their query names. Browsing
 * methods turn CMIS property lists into Node, ObjectType, ObjectClass and IndexField values.
 * AddObject walks a rule set in order and creates folders or documents under a current folder id
 * kept in the rule set's context, using TryToFind, check-out and check-in to handle names that
 * already exist.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Net.Security;
using System.Reflection;
using System.ServiceModel;
using System.ServiceModel.Security;
using System.Text;
using DrareNo.Base;
using DrareNo.CMIS.CMISWebServices;
using System.Security.Cryptography.X509Certificates;

namespace DrareNo.CMIS
{
    /// <summary>
    /// Holds per-connection state: the lists filled by SetDatabases and Init, the five service
    /// clients, and the chosen repository id and root folder id. Changing server, username,
    /// password or encoding clears Connected and Logged, so the next Connect rebuilds everything.
    /// </summary>
    class Wrapper : WebWrapper
    {
        /// <summary>
        /// Repositories reported by getRepositories. SetDatabases appends to this list and never
        /// clears it; only Reset replaces it.
        /// </summary>
        private List<Database> _databases;
        /// <summary>
        /// Base types (document or folder) that have at least one creatable class; filled by Init.
        /// </summary>
        private List<ObjectType> _objectTypes;
        /// <summary>
        /// Creatable classes per base type id. For example, key cmis:document holds a list that
        /// starts with cmis:document itself when that type is creatable. GetObjectClasses reads it
        /// by id.
        /// </summary>
        private Dictionary<string, List<ObjectClass>> _objectClasses;
        /// <summary>
        /// Maps a type id to the query name used in TryToFind's CMIS query. Only queryable types
        /// are entered; a type without an entry falls back to listing folder children.
        /// </summary>
        private Dictionary<string, string> _queryNames;

        private string _server = "";
        private string _username = "";
        private string _password = "";
        private string _database = "";
        /// <summary>
        /// Default message encoding. SetParameter accepts only text or mtom, and
        /// GetBasicHttpBinding treats anything other than Text as Mtom.
        /// </summary>
        private string _encoding = "Mtom";

        /// <summary>
        /// Page size, sent as the maxItems string of every paged call; GetDescendants also advances
        /// skipCount by this amount.
        /// </summary>
        private const int MaxItems = 100;

        /// <summary>
        /// Keys are the labels a caller may give as ObjectType; values are the CMIS base type ids.
        /// Init loads only types whose id is one of the values, and GetObjectClasses and
        /// GetIndexFields translate a label key to its id.
        /// </summary>
        private readonly Dictionary<string, string> _supportedBaseTypes = new Dictionary<string, string>
        {
            {"Document", "cmis:document"},
            {"Folder", "cmis:folder"}
        };

        private ObjectServicePortClient _objectService;
        private RepositoryServicePortClient _repositoryService;
        private NavigationServicePortClient _navigationService;
        private VersioningServicePortClient _versioningService;
        private DiscoveryServicePortClient _discoveryService;

        /// <summary>
        /// Object id of the repository root folder, set by Init. GetNodes uses it for an empty id,
        /// and AddObject seeds each object's context with it.
        /// </summary>
        private string _root = "";
        private string _repositoryId = "";
        /// <summary>
        /// Copy of the repository's capabilityGetDescendants flag. It decides between one
        /// getTypeDescendants call and recursive paged getTypeChildren calls.
        /// </summary>
        private bool _canGetDescendants;
        /// <summary>
        /// Set by CreateObject while a new version is being checked in. GetIndexFields reads it to
        /// drop on-create fields, so it must be set before CheckIn and cleared before
        /// CreateDocument.
        /// </summary>
        private bool _checkedOut;

        /// <summary>
        /// Static, so it is shared by every Wrapper instance; Reset sets it back to
        /// TimeSpan.MinValue.
        /// </summary>
        internal static TimeSpan JetLag = TimeSpan.MinValue;

        public Wrapper(ConfigBase config) : base(config)
        {
        }

        /// <summary>
        /// Handles the connection parameters after the base class has had its turn, and returns
        /// false for labels it doesn't know. Changing server, username, password or encoding drops
        /// both Connected and Logged, so Connect rebuilds the clients. Changing only the database
        /// drops Logged, so Connect keeps the clients and reruns Init.
        /// </summary>
        public override bool SetParameter(string label, string value)
        {
            Logger.TraceVerbose($"CMIS.Wrapper.SetParameter:: \"{label}\"");

            // Labels that the base class accepts never reach the checks below.
            if (base.SetParameter(label, value))
            {
                return true;
            }

            if (label.Equals("server", StringComparison.InvariantCultureIgnoreCase))
            {
                // A null value always counts as a change, and the stored value is still replaced
                // with null.
                if (value == null || !value.Equals(_server, StringComparison.InvariantCultureIgnoreCase))
                {
                    Connected = Logged = false;
                }
                _server = value;
                return true;
            }
            if (label.Equals("username", StringComparison.InvariantCultureIgnoreCase))
            {
                if (value == null || !value.Equals(_username, StringComparison.InvariantCultureIgnoreCase))
                {
                    Connected = Logged = false;
                }
                _username = value;
                return true;
            }
            if (label.Equals("password", StringComparison.InvariantCultureIgnoreCase))
            {
                if (value == null || !value.Equals(_password, StringComparison.InvariantCultureIgnoreCase))
                {
                    Connected = Logged = false;
                }
                _password = value;
                return true;
            }
            if (label.Equals("database", StringComparison.InvariantCultureIgnoreCase))
            {
                if (value == null || !value.Equals(_database, StringComparison.InvariantCultureIgnoreCase))
                {
                    Logged = false;
                }
                _database = value;
                return true;
            }
            // Only text and mtom (any case) are accepted. Null or any other value reports
            // ErrInvalidParameter and leaves the current encoding unchanged.
            if (label.Equals("encoding", StringComparison.InvariantCultureIgnoreCase))
            {
                if (value == null)
                {
                    Config.Err(ErrorCode.ErrInvalidParameter,
                        "Invalid parameter",
                        "Invalid Encoding");
                    return false;
                }
                if (!value.Equals("text", StringComparison.InvariantCultureIgnoreCase) &&
                    !value.Equals("mtom", StringComparison.InvariantCultureIgnoreCase))
                {
                    Config.Err(ErrorCode.ErrInvalidParameter,
                        "Invalid parameter",
                        $"Invalid Encoding: '{value}'");
                    return false;
                }
                if (!value.Equals(_encoding, StringComparison.InvariantCultureIgnoreCase))
                {
                    Connected = Logged = false;
                }
                _encoding = value;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Answers three queries. overwrite.&lt;type&gt; lists the allowed overwrite values,
        /// descriptor returns the setup steps as XML, and configuration serializes the current
        /// settings as a config element. Any other label gives an empty string.
        /// </summary>
        public override string GetParameter(string label)
        {
            Logger.TraceVerbose($"CMIS.Wrapper.GetParameter:: \"{label}\"");
            var result = "";

            if (string.IsNullOrEmpty(label))
            {
                return result;
            }

            // Lower-casing here makes the later prefix check case-insensitive.
            label = label.ToLower();

            if (label.StartsWith("overwrite."))
            {
                // The overwrite. prefix is ten characters long. So overwrite.folder yields folder
                // and returns 0;1;2, while any other type, such as overwrite.document, returns
                // 0;1;2;4.
                var wrapperType = label.Substring(10);
                if (string.IsNullOrEmpty(wrapperType))
                {
                    return result;
                }

                return wrapperType.ToLower().Equals("folder")
                    ? "0;1;2"
                    : "0;1;2;4";
            }

            // Lists the setup steps in order; only the connection step carries parameters.
            if ("descriptor".Equals(label, StringComparison.InvariantCultureIgnoreCase))
            {
                result +=
                    "<descriptor>" +
                    "<step name=\"connection\">" +
                    "<parameter name=\"server\" type=\"url\"/>" +
                    "<parameter name=\"username\" type=\"username\"/>" +
                    "<parameter name=\"password\" type=\"password\"/>" +
                    "<parameter name=\"database\" type=\"database\"/>" +
                    "</step>" +
                    "<step name=\"node\"/>" +
                    "<step name=\"objectType\"/>" +
                    "<step name=\"objectClass\"/>" +
                    "<step name=\"indexFields\"/>" +
                    "</descriptor>";
            }

            if ("configuration".Equals(label, StringComparison.InvariantCultureIgnoreCase))
            {
                // The password is written encrypted by Crypto.Encrypt; all other values are
                // inserted into the attributes as they are.
                var cryptedPassword = Crypto.Encrypt(_password);

                result +=
                    "<config target=\"DrareNo.CMIS.dll\">" +
                    "<connection name=\"(Default)\"";
                // Proxy attributes appear only when set. proxyPort is written under the same
                // ProxyHost test as proxyHost, and proxyBypass is written only when it is false.
                if (!string.IsNullOrEmpty(ProxyHost))
                {
                    result += $" proxyHost=\"{ProxyHost}\"";
                }
                if (!string.IsNullOrEmpty(ProxyHost))
                {
                    result += $" proxyPort=\"{ProxyPort}\"";
                }
                if (!ProxyBypass)
                {
                    result += $" proxyBypass=\"{ProxyBypass}\"";
                }
                if (!string.IsNullOrEmpty(ProxyBypassList))
                {
                    result += $" proxyBypassList=\"{ProxyBypassList}\"";
                }
                result += $" server=\"{_server}\"" +
                         $" username=\"{_username}\"" +
                         $" password=\"{cryptedPassword}\"" +
                         $" encoding=\"{_encoding}\"" +
                         $" database=\"{_database}\">" +
                         "<ruleset name=\"(Default)\">" +
                         "<rule";
                // The rule element gets path, type, class and overwrite attributes only for
                // non-empty values, followed by the field elements from WriteFields.
                if (!string.IsNullOrEmpty(Node))
                    result += $" path=\"{Node}\"";
                if (!string.IsNullOrEmpty(ObjectType))
                    result += $" type=\"{ObjectType}\"";
                if (!string.IsNullOrEmpty(ObjectClass))
                    result += $" class=\"{ObjectClass}\"";
                if (!string.IsNullOrEmpty(Overwrite))
                    result += $" overwrite=\"{Overwrite}\"";
                result += ">" +
                    WriteFields() +
                    "</rule>" +
                    "</ruleset>" +
                    "</connection>" +
                    "</config>";
            }

            return result;
        }

        /// <summary>
        /// Chooses the binding from the server text and the encoding. An https: prefix (any case)
        /// selects Transport security; anything else selects None. An encoding of Text (any case)
        /// selects text encoding; any other value selects Mtom. For example, a server starting with
        /// https: and encoding text gives Transport with Text.
        /// </summary>
        private BasicHttpBinding GetBasicHttpBinding(string server, string encoding)
        {
            var securityMode = BasicHttpSecurityMode.None;
            if (server.StartsWith("https:", StringComparison.InvariantCultureIgnoreCase))
            {
                securityMode = BasicHttpSecurityMode.Transport;
            }

            return GetBasicHttpBinding
                (
                encoding.Equals("Text", StringComparison.InvariantCultureIgnoreCase) ?
                    WSMessageEncoding.Text : WSMessageEncoding.Mtom,
                securityMode);
        }

        /// <summary>
        /// Builds a fresh binding on every call. Connect calls it five times, so each client gets
        /// its own instance and its own GetProxy call.
        /// </summary>
        private BasicHttpBinding GetBasicHttpBinding(WSMessageEncoding encoding, BasicHttpSecurityMode securityMode)
        {
            var binding = new BasicHttpBinding(BasicHttpSecurityMode.None)
            {
                UseDefaultWebProxy = true
            };

            // Text encoding is buffered and UTF-8; Mtom keeps the binding's defaults for transfer
            // mode and text encoding.
            if (encoding == WSMessageEncoding.Text)
            {
                binding.TransferMode = TransferMode.Buffered;
                binding.TextEncoding = Encoding.UTF8;
            }

            // GetProxy refreshes Proxy. When it yields one, its address replaces the system
            // default proxy for this binding.
            GetProxy();

            if (Proxy != null)
            {
                Config.Debug($"DrareNo.CMIS.Wrapper.Connect: Using proxy {Proxy.Address}");
                binding.UseDefaultWebProxy = false;
                binding.ProxyAddress = Proxy.Address;
            }

            binding.MessageEncoding = encoding;
            // WCF rejects replies larger than 1048576 bytes (1 MiB), and the same figure bounds
            // the buffers.
            binding.MaxReceivedMessageSize = 1048576;
            binding.MaxBufferPoolSize = 1048576;
            binding.MaxBufferSize = 1048576;
            binding.HostNameComparisonMode = HostNameComparisonMode.StrongWildcard;
            binding.BypassProxyOnLocal = false;
            binding.AllowCookies = false;
            // Sending, opening and closing may each take one minute; receiving may take ten.
            binding.SendTimeout = new TimeSpan(0, 1, 0);
            binding.ReceiveTimeout = new TimeSpan(0, 10, 0);
            binding.OpenTimeout = new TimeSpan(0, 1, 0);
            binding.CloseTimeout = new TimeSpan(0, 1, 0);
            // Reader quotas limit a single XML read to 4096 bytes, arrays to 16384 elements,
            // strings to 8192 characters and nesting to 32 levels.
            binding.ReaderQuotas.MaxBytesPerRead = 4096;
            binding.ReaderQuotas.MaxArrayLength = 16384;
            binding.ReaderQuotas.MaxStringContentLength = 8192;
            binding.ReaderQuotas.MaxDepth = 32;
            // The caller's mode is applied here, after the binding was constructed with None.
            // Credentials are not sent through HTTP transport; they go in the username token
            // behavior added in InjectSecurityHeaders.
            binding.Security.Mode = securityMode;
            binding.Security.Transport.Realm = "";
            binding.Security.Transport.ProxyCredentialType = HttpProxyCredentialType.None;
            binding.Security.Transport.ClientCredentialType = HttpClientCredentialType.None;
            binding.Security.Message.ClientCredentialType = BasicHttpMessageCredentialType.UserName;
            binding.Security.Message.AlgorithmSuite = SecurityAlgorithmSuite
                .Default;

            return binding;
        }

        public override string GetProxyUrl()
        {
            return _server;
        }

        /// <summary>
        /// Rebuilds all five clients when not connected, then logs into the chosen database if one
        /// is set. In that case it returns Logged from Init; otherwise it returns Connected.
        /// SetDatabases and Init report failures by throwing ICException rather than returning
        /// false.
        /// </summary>
        public override bool Connect()
        {
            Logger.TraceVerbose("CMIS.Wrapper.Connect::");

            if (!Connected)
            {
                Disconnect();

                // The server value is validated before any endpoint is built from it.
                Tools.ValidateUri(_server);

                // Each endpoint is the server value followed by a service name. For server S, the
                // object service is S/ObjectService, the repository service is
                // S/RepositoryService, and so on.
                _objectService = new ObjectServicePortClient(GetBasicHttpBinding(_server, _encoding),
                    new EndpointAddress(new Uri($"{_server}/ObjectService")));
                // Every client gets the same three endpoint behaviors. They must be added before
                // the client's first call opens the channel.
                InjectSecurityHeaders(_objectService, _username, _password);

                _repositoryService = new RepositoryServicePortClient(GetBasicHttpBinding(_server, _encoding),
                    new EndpointAddress(new Uri($"{_server}/RepositoryService")));
                InjectSecurityHeaders(_repositoryService, _username, _password);

                _navigationService = new NavigationServicePortClient(GetBasicHttpBinding(_server, _encoding),
                    new EndpointAddress(new Uri($"{_server}/NavigationService")));
                InjectSecurityHeaders(_navigationService, _username, _password);

                _versioningService = new VersioningServicePortClient(GetBasicHttpBinding(_server, _encoding),
                    new EndpointAddress(new Uri($"{_server}/VersioningService")));
                InjectSecurityHeaders(_versioningService, _username, _password);

                _discoveryService = new DiscoveryServicePortClient(GetBasicHttpBinding(_server, _encoding),
                    new EndpointAddress(new Uri($"{_server}/DiscoveryService")));
                InjectSecurityHeaders(_discoveryService, _username, _password);

                // Connected becomes true only when getRepositories succeeded; otherwise
                // SetDatabases throws and Connected stays false.
                Connected = SetDatabases();
            }

            // Runs on every Connect that has a database, so Init reloads the type lists even when
            // the clients were kept.
            if (Connected && !string.IsNullOrEmpty(_database))
            {
                return Logged = Init();
            }

            return Connected;
        }

        /// <summary>
        /// Fills _databases from getRepositories and maps fault codes to errors. MessageExpired is
        /// retried once, Server becomes ErrProxyAuthenticaton, and any other fault becomes
        /// ErrBadServerName. Exceptions that are not faults propagate unchanged.
        /// </summary>
        private bool SetDatabases(bool retried = false)
        {
            cmisRepositoryEntryType[] repositories;
            try
            {
                repositories = _repositoryService.getRepositories(null);
            }
            catch (FaultException err)
            {
                Logger.TraceException(err);
                if ("MessageExpired".Equals(err.Code?.Name) && !retried)
                {
                    // An expired message is retried once, counting on the clock-sync behavior on
                    // each endpoint to have corrected the timestamp from the fault's reply.
                    return SetDatabases(true);
                }
                if ("Server".Equals(err.Code?.Name))
                {
                    throw new ICException(ErrorCode.ErrProxyAuthenticaton, "Invalid credentials", err);
                }

                throw new ICException(ErrorCode.ErrBadServerName, "Invalid connection", err);
            }

            // Entries are appended to the existing list, which this method never clears.
            foreach (var repository in repositories)
            {
                var database = new Database
                {
                    Id = repository.repositoryId,
                    Name = repository.repositoryName
                };

                _databases.Add(database);
            }

            return true;
        }

        /// <summary>
        /// Selects the repository named by _database, reads its capabilities and root folder, then
        /// loads the supported base types with their creatable subclasses. Returns true or throws
        /// ICException ErrInvalidDatabase. An unknown id throws inside the try and is wrapped a
        /// second time by the catch below.
        /// </summary>
        private bool Init()
        {
            try
            {
                if (_databases.Exists(d => d.Id == _database))
                {
                    // The database value must equal a repository id exactly; a repository name
                    // does not match.
                    _repositoryId = _databases.First(d => d.Id == _database).Id;

                    var getRepositoryInfoResult = _repositoryService.getRepositoryInfo
                    (
                        _repositoryId,
                        new cmisExtensionType()
                    );

                    // The root id and the capability must be known before GetDescendantObjectTypes
                    // runs, because the capability picks its strategy.
                    _root = GetRootFolderId();
                    _canGetDescendants = getRepositoryInfoResult.capabilities.capabilityGetDescendants;
                }
                else
                {
                    throw new ICException(ErrorCode.ErrInvalidDatabase, "Invalid database");
                }
            }
            catch (Exception err)
            {
                throw new ICException(ErrorCode.ErrInvalidDatabase, "Invalid database", err);
            }

            Config.Debug($"getTypeChildren: '{_repositoryId}'");
            // Passing null as the type id asks for the base types. Only the first page of 100 is
            // read.
            var getTypeChildrenResult = _repositoryService.getTypeChildren
            (
                _repositoryId,
                null,
                false,
                MaxItems.ToString(), "0",
                null
            );

            // Cleared only at this point, after the repository checks passed. A failed Init
            // therefore leaves the previous lists in place.
            _objectTypes.Clear();
            _objectClasses.Clear();
            _queryNames.Clear();

            foreach (var type in getTypeChildrenResult.types)
            {
                // Only cmis:document and cmis:folder pass, since these are the values of
                // _supportedBaseTypes.
                if (_supportedBaseTypes.Values.Contains(type.id))
                {
                    Config.Debug($"getType: '{type.id}'");
                    // Descendants are fetched first, so their query names enter _queryNames before
                    // the base type's own.
                    var descendants = GetDescendantObjectTypes(type.id);
                    // A creatable base type goes at index 0 of its class list, ahead of its
                    // subtypes. For example, cmis:folder with subtype my:project gives
                    // [cmis:folder, my:project].
                    if (type.creatable)
                    {
                        descendants.Insert(0, new ObjectClass
                        {
                            Id = type.id,
                            Name = type.displayName,
                            Model = type.baseId.ToString()
                        });

                        if (type.queryable)
                        {
                            _queryNames.Add(type.id, type.queryName);
                        }
                    }
                    // A base type with no creatable class at all is left out of both _objectTypes
                    // and _objectClasses.
                    if (descendants != null && descendants.Count > 0)
                    {
                        _objectTypes.Add(new ObjectType
                        {
                            Id = type.id,
                            Name = type.displayName,
                            Model = type.baseId.ToString()
                        });
                        _objectClasses.Add(type.id, descendants);

                        Config.Debug(
                            $"addType: '{type.localName}' '{type.id}' '{type.queryName}' '{type.displayName}'");
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Empties every cached list and forgets the repository and root ids; Connected and Logged
        /// are not touched here.
        /// </summary>
        protected override void Reset()
        {
            _databases = new List<Database>();
            _objectTypes = new List<ObjectType>();
            _objectClasses = new Dictionary<string, List<ObjectClass>>();
            _queryNames = new Dictionary<string, string>();

            _root = "";
            _repositoryId = "";
            JetLag = TimeSpan.MinValue;
        }

        /// <summary>
        /// Asks for the object at path / with only cmis:objectId and returns that id, or null when
        /// nothing comes back. GetNode calls this again for every empty id rather than reading
        /// _root.
        /// </summary>
        private string GetRootFolderId()
        {
            cmisObjectType getObjectByPathResult = _objectService.getObjectByPath
            (
                _repositoryId, 
                "/", 
                "cmis:objectId", 
                false,
                enumIncludeRelationships.none, 
                null, 
                false, 
                false,
                new cmisExtensionType()
            );

            if (getObjectByPathResult != null && getObjectByPathResult.properties.Items.Length != 0)
                return GetIdValue(getObjectByPathResult.properties.Items.FirstOrDefault(i => i.propertyDefinitionId == "cmis:objectId"));

            return null;
        }

        /// <summary>
        /// Looks up a child called name in folder root and returns its object id, or null. When the
        /// type has a query name, one CMIS query does the search; otherwise it falls back to
        /// scanning the folder's children. A rule type of folder (the label, not cmis:folder) has
        /// no query name, so it always takes the fallback.
        /// </summary>
        private string TryToFind(string root, string objectTypeId, string name)
        {
            if (_queryNames.ContainsKey(objectTypeId))
            {
                var queryName = _queryNames[objectTypeId];

                // For root F and name a'b, the statement is: select cmis:objectId from <queryName>
                // where IN_FOLDER('F') and cmis:name = 'a\'b'. Both values pass through
                // EscapeQueryValue first.
                var queryResult = _discoveryService.query
                (
                    _repositoryId, 
                    $"select cmis:objectId from {queryName} where IN_FOLDER('{EscapeQueryValue(root)}') and cmis:name = '{EscapeQueryValue(name)}'",
                    false,
                    false,
                    enumIncludeRelationships.none,
                    null,
                    MaxItems.ToString(),
                    "0",
                    new cmisExtensionType(),
                    null
                );

                if (queryResult?.objects != null)
                {
                    // Takes the first match's first property, which is cmis:objectId because the
                    // select lists only that column.
                    return ((cmisPropertyId) queryResult.objects[0].properties.Items[0]).value[0];
                }
            }
            else
            {
                return TryToFind(root, name);
            }
            return null;
        }

        /// <summary>
        /// Escapes a value for a quoted CMIS query literal. Backslashes are doubled before quotes
        /// get a backslash; in the other order, the backslash added before a quote would itself be
        /// doubled. Example: it's\x becomes it\'s\\x. A null value returns null.
        /// </summary>
        private static string EscapeQueryValue(string value)
        {
            return value?.Replace("\\", "\\\\").Replace("'", "\\'");
        }

        /// <summary>
        /// Lists the children of root and compares each cmis:name with name using exact,
        /// case-sensitive equality. Only the first page of 100 children is searched.
        /// </summary>
        private string TryToFind(string root, string name)
        {
            var getFolderTreeResult = _navigationService.getChildren
            (
                _repositoryId,
                root,
                "cmis:name,cmis:objectId",
                null,
                false,
                enumIncludeRelationships.none,
                null,
                false,
                MaxItems.ToString(), 
                "0",
                new cmisExtensionType()
            );


            if (getFolderTreeResult.objects != null)
            {
                foreach (var tree in getFolderTreeResult.objects)
                {
                    var nameProperty = tree.@object.properties.Items.FirstOrDefault(i => i.propertyDefinitionId == "cmis:name");
                    if (GetStringValue(nameProperty) == name)
                    {
                        return GetIdValue(tree.@object.properties.Items.FirstOrDefault(i => i.propertyDefinitionId == "cmis:objectId"));
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the cmis:path property of an object. It returns an empty string when not logged
        /// in, when id is empty, when the property is missing, or when the call fails. Failures are
        /// logged, not thrown.
        /// </summary>
        public override string GetPath(string id)
        {
            if (!Logged)
            {
                return "";
            }

            if (string.IsNullOrEmpty(id))
            {
                return string.Empty;
            }

            try
            {
                var getPropertiesResult = _objectService.getProperties
                (
                    _repositoryId,
                    id,
                    "cmis:path",
                    null
                );

                if (getPropertiesResult != null && getPropertiesResult.Items.Length != 0)
                {
                    return GetStringValue(getPropertiesResult.Items.FirstOrDefault(i => i.propertyDefinitionId == "cmis:path")) ?? "";
                }
            }
            catch (Exception err)
            {
                Logger.TraceException(err);
            }
            return "";
        }

        internal string GetRoot()
        {
            return _root;
        }

        /// <summary>
        /// Uploads a file as a new major-version document into the folder that GetNode(id)
        /// resolves; an empty id means the root folder. Only cmis:objectTypeId and cmis:name are
        /// set, with no index fields.
        /// </summary>
        public override bool Upload(string id, string name, string type, string path)
        {
            Logger.TraceVerbose($"CMIS.Wrapper.Upload:: \"{id}\" \"{name}\" \"{type}\" \"{path}\"");

            if (!Prepare())
            {
                return false;
            }

            var objectNode = GetNode(id);

            var properties = new cmisPropertiesType();
            var propertyArray = new cmisProperty[2];
            propertyArray[0] = CreatePropertyFromClass(typeof(cmisPropertyId), "cmis:objectTypeId", type);
            propertyArray[1] = CreatePropertyFromClass(typeof(cmisPropertyString), "cmis:name", name);
            properties.Items = propertyArray;

            // The whole file is read into memory and sent as one byte array. The mime type is
            // picked from the lower-cased extension.
            var content = Tools.ReadContentFromFile(path);

            var contentStream = new cmisContentStreamType
            {
                filename = Path.GetFileName(path),
                length = content.Length.ToString(),
                mimeType = Tools.GetMimeTypeFromFileExtension(Path.GetExtension(path)?.ToLower()),
                stream = content
            };

            var extension = new cmisExtensionType();

            _objectService.createDocument
            (
                _repositoryId,
                properties,
                objectNode.Id,
                contentStream,
                enumVersioningState.major,
                null,
                null,
                null,
                ref extension
            );

            return true;
        }

        /// <summary>
        /// Writes an object's content to target. The length from cmis:contentStreamLength is passed
        /// with offset 0, so the whole stream is requested in one call. A null stream throws
        /// ErrCriticalError rather than returning false.
        /// </summary>
        public override bool Download(string id, string target)
        {
            Logger.TraceVerbose($"CMIS.Wrapper.Download:: \"{id}\" \"{target}\"");

            if (!Prepare())
            {
                return false;
            }

            var objectNode = GetNode(id);

            var getObjectResult = _objectService.getObject
            (
                _repositoryId, 
                objectNode.Id, null, false,
                enumIncludeRelationships.none, 
                null, 
                false,
                false,
                new cmisExtensionType()
            );

            // GetIntegerValue returns text, which is what getContentStream takes as its length
            // argument.
            var contentStreamLength = GetIntegerValue(getObjectResult.properties.Items.FirstOrDefault(i =>
                        i.propertyDefinitionId == "cmis:contentStreamLength"));
            
            var contentStreamResult = _objectService.getContentStream
            (
                _repositoryId, 
                objectNode.Id,
                null,
                "0",
                contentStreamLength,
                new cmisExtensionType()
            );

            if (contentStreamResult?.stream != null)
            {
                using (var fileStream = File.OpenWrite(target))
                {
                    byte[] document = contentStreamResult.stream;
                    fileStream.Write(document, 0, document.Length);
                }
                return true;
            }

            throw new ICException(ErrorCode.ErrCriticalError, "Download failed");
        }

        /// <summary>
        /// Deletes the object and, with the true argument, all its versions. Returns false when the
        /// id resolves to no object.
        /// </summary>
        public override bool Delete(string id)
        {
            Logger.TraceVerbose($"CMIS.Wrapper.Delete:: \"{id}\"");
            if (!Prepare())
            {
                return false;
            }

            var node = GetNode(id);
            if (string.IsNullOrEmpty(node.Id))
            {
                return false;
            }

            var extension = new cmisExtensionType();

            _objectService.deleteObject
            (
                _repositoryId, 
                node.Id, 
                true,
                ref extension
            );

            return true;
        }

        /// <summary>
        /// Builds a Node for one object id, or for the root folder when id is empty. Returns an
        /// empty Node when not prepared or when nothing is found.
        /// </summary>
        public override Node GetNode(string id)
        {
            Logger.TraceVerbose($"CMIS.Wrapper.GetNode:: \"{id}\"");
            var result = new Node();

            if (!Prepare())
            {
                return result;
            }

            if (string.IsNullOrEmpty(id))
            {
                id = GetRootFolderId();
            }

            if (string.IsNullOrEmpty(id))
            {
                return result;
            }

            var getObjectResult = _objectService.getObject
            (
                _repositoryId, 
                id, 
                null, false,
                enumIncludeRelationships.none, 
                null, 
                false, 
                false,
                new cmisExtensionType()
            );

            if (getObjectResult == null)
            {
                return result;
            }

            result.Name = GetStringValue(getObjectResult.properties.Items.FirstOrDefault(i => i.propertyDefinitionId == "cmis:name"));

            // Only an object type id of exactly cmis:folder gives folder; every other type id
            // gives document.
            result.Type = "cmis:folder".Equals(GetIdValue(getObjectResult.properties.Items.FirstOrDefault(i => i.propertyDefinitionId == "cmis:objectTypeId"))) ? "folder" : "document";

            result.Id = GetIdValue(getObjectResult.properties.Items.FirstOrDefault(i => i.propertyDefinitionId == "cmis:objectId"));
            
            if (result.Type.Equals("folder", StringComparison.InvariantCultureIgnoreCase))
            {
                result.Path = GetStringValue(getObjectResult.properties.Items.FirstOrDefault(i => i.propertyDefinitionId == "cmis:path"));
            }
            else
            {
                // Documents have no cmis:path, so the path is built from the first parent: its
                // cmis:path, a slash, and the relative path segment. For example, /Reports and
                // q1.pdf give /Reports/q1.pdf. The true argument asks the server to include that
                // segment.
                var parents = _navigationService.getObjectParents
                (
                    _repositoryId,
                    result.Id,
                    null, false,
                    enumIncludeRelationships.none,
                    null, 
                    true,
                    new cmisExtensionType()
                );

                if (parents != null && parents.Length != 0)
                {
                    result.Path =
                        $"{GetStringValue(parents[0].@object.properties.Items.FirstOrDefault(i => i.propertyDefinitionId == "cmis:path"))}/{parents[0].relativePathSegment}";
                }
            }
            
            return result;
        }

        /// <summary>
        /// Lists up to 100 children of id, or of the root folder when id is empty. Folders are
        /// always listed, documents only when ShowFiles is set, and other base types never. Each
        /// document costs an extra getObjectParents call to build its path.
        /// </summary>
        public override List<Node> GetNodes(string id)
        {
            Logger.TraceVerbose($"CMIS.Wrapper.GetNodes:: \"{id}\"");
            var result = new List<Node>();

            if (!Prepare())
            {
                return result;
            }

            var nodeId = string.IsNullOrEmpty(id) ? _root : id;

            var getChildrenResult = _navigationService.getChildren
            (
                _repositoryId, 
                nodeId, 
                null,
                null,
                false,
                enumIncludeRelationships.none, 
                null, 
                false,
                MaxItems.ToString(), 
                "0",
                new cmisExtensionType()
            );

            if (getChildrenResult?.objects == null)
            {
                return result;
            }

            foreach (var node in getChildrenResult.objects)
            {
                var baseType = GetIdValue(node.@object.properties.Items.FirstOrDefault(p => "cmis:baseTypeId".Equals(p.propertyDefinitionId)));
                // && binds tighter than ||, so this reads folder || (document && ShowFiles).
                if ("cmis:folder".Equals(baseType) || "cmis:document".Equals(baseType) && ShowFiles)
                {
                    var nodeItem = new Node
                    {
                        Type = "cmis:folder".Equals(baseType) ? "folder" : "document",
                        Id = GetIdValue(node.@object.properties.Items.FirstOrDefault(p => "cmis:objectId".Equals(p.propertyDefinitionId))),
                        Name = GetStringValue(node.@object.properties.Items.FirstOrDefault(p => "cmis:name".Equals(p.propertyDefinitionId))),
                    };

                    if ("cmis:folder".Equals(baseType))
                    {
                        nodeItem.Path =
                            GetStringValue(node.@object.properties.Items.FirstOrDefault(p =>
                                "cmis:path".Equals(p.propertyDefinitionId)));
                    }
                    else
                    {
                        var parents = _navigationService.getObjectParents
                        (
                            _repositoryId,
                            nodeItem.Id,
                            null, false,
                            enumIncludeRelationships.none,
                            null,
                            true,
                            new cmisExtensionType()
                        );

                        if (parents != null && parents.Length != 0)
                        {
                            nodeItem.Path =
                                $"{GetStringValue(parents[0].@object.properties.Items.FirstOrDefault(i => i.propertyDefinitionId == "cmis:path"))}/{parents[0].relativePathSegment}";
                        }
                    }

                    result.Add(nodeItem);
                }
            }

            return result;
        }

        /// <summary>
        /// When connected, returns the cached list itself rather than a copy; otherwise returns a
        /// new empty list.
        /// </summary>
        public override List<Database> GetDatabases()
        {
            Logger.TraceVerbose("CMIS.Wrapper.GetDatabases::");

            return IsConnected() ? _databases : new List<Database>();
        }

        /// <summary>
        /// The id is ignored; the same type list from Init is returned for any id.
        /// </summary>
        public override List<ObjectType> GetObjectTypes(string id)
        {
            Logger.TraceVerbose($"CMIS.Wrapper.GetObjectTypes:: \"{id}\"");

            if (!Prepare())
            {
                return new List<ObjectType>();
            }

            return _objectTypes;
        }

        /// <summary>
        /// Returns the creatable classes for a base type id. An empty id falls back to the
        /// ObjectType setting. That setting is translated from a label such as Document to
        /// cmis:document when it is a key of _supportedBaseTypes.
        /// </summary>
        public override List<ObjectClass> GetObjectClasses(string id)
        {
            Logger.TraceVerbose($"CMIS.Wrapper.GetObjectClasses:: \"{id}\"");

            if (!Prepare())
            {
                return new List<ObjectClass>();
            }

            // cmis:document or cmis:folder
            id = string.IsNullOrEmpty(id) ? 
                _supportedBaseTypes.Keys.Contains(ObjectType) ? _supportedBaseTypes[ObjectType] : ObjectType : 
                id;

            if (!string.IsNullOrEmpty(id))
            {
                // An id that Init did not load makes the indexer throw KeyNotFoundException.
                return _objectClasses[id] ?? new List<ObjectClass>();
            }

            throw new ICException(ErrorCode.ErrInvalidParameter, "Invalid parameter", "Object type expected");
        }

        /// <summary>
        /// Collects every creatable descendant of a type as ObjectClass values and records the
        /// query names of the queryable ones. The type itself is not included; Init adds it. An
        /// empty id returns an empty list.
        /// </summary>
        private List<ObjectClass> GetDescendantObjectTypes(string id)
        {
            var result = new List<ObjectClass>();

            if (string.IsNullOrEmpty(id))
            {
                return result;
            }

            var objectTypes = new List<cmisTypeDefinitionType>();
            if (_canGetDescendants)
            {
                Config.Debug($"GetTypeDescendants for type {id}");
                // Depth -1 asks for all levels in one call.
                var getTypeDescendantsResult = _repositoryService.getTypeDescendants
                (
                    _repositoryId,
                    id,
                    "-1",
                    false,
                    null
                );

                if (getTypeDescendantsResult != null)
                {
                    GetTypes(getTypeDescendantsResult, ref objectTypes);
                }
            }
            else
            {
                Config.Debug($"GetTypeChildren (recursively) for type {id}");
                GetDescendants(id, ref objectTypes);
            }

            // The order follows the tree walk: a creatable type comes before its descendants.
            foreach (var objectType in objectTypes)
            {
                var objectClass = new ObjectClass
                {
                    Id = objectType.id,
                    Name = objectType.displayName,
                    Model = objectType.baseId.ToString()
                };
                
                Config.Debug($"addClass: '{objectType.localName}' '{objectType.id}' '{objectType.queryName}' '{objectType.displayName}'");
                result.Add(objectClass);

                // Dictionary.Add throws if the id is already present; Init clears the dictionary
                // before loading.
                if (objectType.queryable)
                {
                    _queryNames.Add(objectType.id, objectType.queryName);
                }
            }

            return result;
        }

        /// <summary>
        /// Walks the type tree depth first. It adds only creatable types but descends into every
        /// child, so a creatable type under a non-creatable parent is still found.
        /// </summary>
        private void GetTypes(cmisTypeContainer[] typeContainers, ref List<cmisTypeDefinitionType> types)
        {
            foreach (var typeContainer in typeContainers)
            {
                Config.Debug(
                    $"Type: '{typeContainer.type.localName}' '{typeContainer.type.id}' '{typeContainer.type.queryName}' '{typeContainer.type.displayName}'" +
                    $"\n\tCreatable: '{typeContainer.type.creatable}'" +
                    $"\n\tFileable: '{typeContainer.type.fileable}'" +
                    $"\n\tQueryable: '{typeContainer.type.queryable}'" +
                    $"\n\tControllableACL: '{typeContainer.type.controllableACL}'" +
                    $"\n\tControllablePolicy: '{typeContainer.type.controllablePolicy}'");
                if (typeContainer.type.creatable)
                {
                    types.Add(typeContainer.type);
                }
                if (typeContainer.children != null && typeContainer.children.Length != 0)
                {
                    GetTypes(typeContainer.children, ref types);
                }
            }
        }

        /// <summary>
        /// Does the same walk as GetTypes using paged getTypeChildren. Each page of up to 100
        /// children is read with skipCount 0, 100, 200 and so on while hasMoreItems is set. Every
        /// child is recursed into before the next child, costing one server call per page per type.
        /// </summary>
        private void GetDescendants(string typeId, ref List<cmisTypeDefinitionType> types)
        {
            var skipCount = 0;

            cmisTypeDefinitionListType getTypeChildrenResult;
            do
            {
                getTypeChildrenResult = _repositoryService.getTypeChildren
                (
                    _repositoryId,
                    typeId,
                    false,
                    MaxItems.ToString(), 
                    skipCount.ToString(),
                    null
                );

                if (getTypeChildrenResult?.types != null)
                {
                    foreach (var type in getTypeChildrenResult.types)
                    {
                        if (type.creatable)
                        {
                            types.Add(type);
                        }
                        // Recursion happens for non-creatable types as well.
                        GetDescendants(type.id, ref types);
                    }
                }
                skipCount += MaxItems;

            } while (getTypeChildrenResult != null && getTypeChildrenResult.hasMoreItems);
        }

        /// <summary>
        /// Lists the settable properties of a type as IndexField values. The type id comes from id,
        /// else ObjectClass, else ObjectType translated through _supportedBaseTypes. Read-only and
        /// id-typed properties are dropped; while _checkedOut is set, so are properties that can
        /// only be written on create.
        /// </summary>
        public override List<IndexField> GetIndexFields(string id)
        {
            Logger.TraceVerbose($"CMIS.Wrapper.GetIndexFields:: \"{id}\"");
            var result = new List<IndexField>();

            if (!Prepare())
            {
                return result;
            }

            // For example, with id and ObjectClass empty and ObjectType Folder, the result is
            // cmis:folder. If ObjectClass is my:invoice, that class wins.
            id = string.IsNullOrEmpty(id) ?
                string.IsNullOrEmpty(ObjectClass) ?
                    _supportedBaseTypes.Keys.Contains(ObjectType) ? _supportedBaseTypes[ObjectType] : ObjectType :
                ObjectClass :
                id;

            if (string.IsNullOrEmpty(id))
            {
                throw new ICException(ErrorCode.ErrInvalidParameter, "Invalid parameter", "Object class expected");
            }

            Config.Debug($"GetIndexFields for type {id}");
            var typedef = _repositoryService.getTypeDefinition
            (
                _repositoryId,
                id,
                new cmisExtensionType()
            );

            foreach (var typedefItem in typedef.Items)
            {
                if (typedefItem.updatability != enumUpdatability.@readonly)
                {
                    // During check-in, a property that can only be set on create cannot be sent,
                    // so it is left out while _checkedOut is true.
                    if (!_checkedOut || typedefItem.updatability != enumUpdatability.oncreate)
                    {
                        // Id-typed properties such as cmis:objectTypeId are set by CreateDocument
                        // and CreateFolder themselves, not through index fields.
                        if (typedefItem.propertyType != enumPropertyType.id)
                        {
                            var item = new IndexField
                            {
                                Id = typedefItem.id,
                                Name = typedefItem.displayName
                            };

                            // String, datetime and boolean keep their kind. Every other property
                            // type, such as integer, decimal, html or uri, is reported as Integer.
                            switch (typedefItem.propertyType)
                            {
                                case enumPropertyType.@string:
                                    item.Type = "String";
                                    break;
                                case enumPropertyType.datetime:
                                    item.Type = "DateTime";
                                    break;
                                case enumPropertyType.boolean:
                                    item.Type = "Boolean";
                                    break;
                                default:
                                    item.Type = "Integer";
                                    break;
                            }
                            
                            item.Required = typedefItem.required;
                            item.Multiple = typedefItem.cardinality == enumCardinality.multi;

                            result.Add(item);
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Applies each rule of a rule set in order: folder rules create or find a folder, and
        /// other rules upload every file. CurrentNode in the rule set's context carries the folder
        /// id from one rule to the next. A folder made by one rule is therefore the parent for the
        /// following rules, unless a rule sets its own Path. A failed file stops that rule's
        /// remaining files.
        /// </summary>
        public override bool AddObject<T>(T ruleSetBase, Evaluator evaluator, Dictionary<string, string> fields, IEnumerable<string> files)
        {
            Logger.TraceVerbose("CMIS.Wrapper.AddObject::");

            var result = false;
            // Materialised once, so each document rule can enumerate the files again.
            var fileList = files as IList<string> ?? files.ToList();

            var ruleSet = ruleSetBase as Config.RuleSet;
            if (ruleSet == null)
            {
                throw new ICException(ErrorCode.ErrCriticalError, "Internal error", "Provided ruleset is incompatible");
            }

            // The root folder id seeds the context for each object, so TryToFind and
            // createFolder always get a parent and folders never nest across objects.
            ruleSet.Context.CurrentNode = _root;

            foreach (var ruleBase in ruleSet.Rules)
            {
                var rule = (Config.Rule)ruleBase;
                Config.Debug($"Wrapper.AddObject(): rule '{rule.Path}'");

                // Both the label folder (any case) and the CMIS id cmis:folder (exact) select
                // folder creation.
                if (rule.ObjectType.Equals("folder", StringComparison.InvariantCultureIgnoreCase) || rule.ObjectType == "cmis:folder")
                {
                    Config.Debug($"Wrapper.AddObject(): object type '{rule.ObjectType} -> create folder");
                    // Create folder
                    if (CreateFolder(ruleSet, rule, evaluator, fields))
                    {
                        result = true;
                    }
                }
                else
                {
                    Config.Debug($"Wrapper.AddObject(): object type '{rule.ObjectType} -> create object");
                    // Upload document and metadata
                    foreach (var path in fileList)
                    {
                        if (CreateObject(ruleSet, rule, evaluator, fields, path))
                        {
                            result = true;
                        }
                        else
                        {
                            result = false;
                            break;
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Creates or finds a folder named from the rule's cmis:name field under the current node,
        /// and makes it the new current node. Existing folders are handled by rule.Overwrite:
        /// Ignore reuses the folder, Rename picks the first free name_N, and any other value throws
        /// ErrUploadingObject. Returns true or throws.
        /// </summary>
        private bool CreateFolder(Config.RuleSet ruleSet, Config.Rule rule, Evaluator evaluator, Dictionary<string, string> fields)
        {
            // A rule path replaces the current node as given, and is then passed to TryToFind and
            // createFolder as the folder id.
            if (rule.Path.Length > 0)
            {
                ruleSet.Context.CurrentNode = rule.Path;
            }

            var objectName = GetName(rule);
            if (string.IsNullOrEmpty(objectName))
            {
                // Without a cmis:name rule field, the name expression is ObjectName, or else the
                // literal name.
                objectName = !string.IsNullOrEmpty(ObjectName) ? ObjectName : "name";
            }

            // Folders have no source file, so the file variables are cleared to keep values from
            // an earlier document rule out of the name.
            evaluator.Variables["counter"] = $"{rule.Counter}";
            evaluator.Variables["filename"] = "";
            evaluator.Variables["filepath"] = "";
            evaluator.Variables["extension"] = "";

            objectName = evaluator.Evaluate(objectName, fields);

            var objectClass = string.IsNullOrEmpty(rule.ObjectClass) ? rule.ObjectType : rule.ObjectClass;

            // The trace result counts only when there is no current node; otherwise the server
            // lookup below decides.
            bool folderExists = Config.FindTrace(ruleSet.Id, rule.Id);
            string findResult = null;
            if (ruleSet.Context.CurrentNode != null)
            {
                folderExists = (findResult = TryToFind(ruleSet.Context.CurrentNode, rule.ObjectType, objectName)) != null;
                if (folderExists)
                {
                    switch (rule.Overwrite)
                    {
                        case ConfigBase.OverWrite.Ignore:
                            Config.Debug($"Folder already exists: {objectName} -> Creation ignored");
                            break;
                        case ConfigBase.OverWrite.Rename:
                            Config.Debug($"Folder already exists: {objectName} -> Rename");
                            int i = 1;
                            string name;
                            // Numbering starts at 1 and the loop stops at the first free name:
                            // with Invoices and Invoices_1 present, Invoices_2 is used. findResult
                            // ends null and folderExists false, so a new folder is created.
                            do
                            {
                                name = $"{objectName}_{i++}";
                            } while ((findResult = TryToFind(ruleSet.Context.CurrentNode, rule.ObjectType, name)) != null);
                            objectName = name;
                            folderExists = false; 
                            break;
                        default:
                            throw new ICException(ErrorCode.ErrUploadingObject, "Folder already exists", $"{objectName} already exists");
                    }
                }
            }

            // A reused folder becomes the parent for the following rules. No trace is saved and
            // the counter is not advanced in this case.
            if (folderExists)
            {
                ruleSet.Context.CurrentNode = findResult;
                return true;
            }
            
            var properties = new cmisPropertiesType();

            var propertyList = new List<cmisProperty>();
            propertyList.Add(CreatePropertyFromClass(typeof(cmisPropertyId), "cmis:objectTypeId", objectClass));
            propertyList.Add(CreatePropertyFromClass(typeof(cmisPropertyString), "cmis:name", objectName));

            // The type id and name go in first, so CreateIndexCard skips those ids.
            CreateIndexCard(rule, evaluator, fields, ref propertyList);
            
            Config.Debug($"Properties.Count={propertyList.Count}");
            var propertyArray = new cmisProperty[propertyList.Count];
            for (var i = 0; i < propertyList.Count; i++)
            {
                propertyArray[i] = propertyList[i];
            }
            properties.Items = propertyArray;

            var extension = new cmisExtensionType();

            var createFolder = _objectService.createFolder
            (
                _repositoryId,
                properties,
                ruleSet.Context.CurrentNode,
                null, 
                null,
                null,
                ref extension
            );

            // createFolder returns the new folder's id, which becomes the parent for later rules.
            ruleSet.Context.CurrentNode = createFolder;

            // The trace and counter change only after the server has accepted the folder; a throw
            // leaves both unchanged.
            Config.SaveTrace(ruleSet.Id, rule.Id);
            rule.Counter++;

            return true;
        }

        /// <summary>
        /// Appends typed properties for each index field of the rule's class that has a matching
        /// rule field. It skips ids already present, evaluation errors (which are logged), and
        /// empty values of optional fields. The property class is chosen from the field's type
        /// name, and conversion errors are not caught here.
        /// </summary>
        private void CreateIndexCard(Config.Rule rule, Evaluator evaluator, Dictionary<string, string> fields, ref List<cmisProperty> properties)
        {
            // Add and update fields
            if (rule?.Fields == null)
            {
                return;
            }
            var objectClass = string.IsNullOrEmpty(rule.ObjectClass) ? rule.ObjectType : rule.ObjectClass;
            if (string.IsNullOrEmpty(objectClass))
            {
                return;
            }

            // GetIndexFields runs Prepare and a getTypeDefinition call for every created object,
            // and its result depends on _checkedOut.
            var indexFields = GetIndexFields(objectClass);
            foreach (var indexField in indexFields)
            {
                if (properties.Exists(p => p.propertyDefinitionId == indexField.Id))
                {
                    continue;
                }

                // A rule field label must equal the property id exactly, for example
                // cmis:description.
                var ruleField = rule.Fields.FirstOrDefault(f => f.Label.Equals(indexField.Id));
                if (ruleField == null)
                {
                    continue;
                }

                string value;
                try
                {
                    value = evaluator.Evaluate(ruleField.Value, fields);
                }
                catch (Exception err)
                {
                    Logger.TraceException(err);
                    continue;
                }
                // A required field with an empty value is still sent. For numbers, booleans and
                // dates, that empty string goes through the converters.
                if (string.IsNullOrEmpty(value) && !indexField.Required)
                {
                    continue;
                }
                Config.Debug($"CreateProperty '{indexField.Id}' '{indexField.Type}'");

                // GetIndexFields names types String, DateTime, Boolean or Integer. For example,
                // type Integer with value 42 becomes a cmisPropertyInteger holding 42, while
                // non-numeric text makes Convert.ToInt32 throw out of this method.
                if (indexField.Type.Equals("long", StringComparison.InvariantCultureIgnoreCase) ||
                    indexField.Type.Equals("number", StringComparison.InvariantCultureIgnoreCase) ||
                    indexField.Type.Equals("integer", StringComparison.InvariantCultureIgnoreCase))
                {
                    properties.Add(CreatePropertyFromClass(typeof(cmisPropertyInteger), indexField.Id, Convert.ToInt32(value)));
                }
                else if (indexField.Type.Equals("boolean", StringComparison.InvariantCultureIgnoreCase))
                {
                    properties.Add(CreatePropertyFromClass(typeof(cmisPropertyBoolean), indexField.Id, Tools.CreateLogical(value)));
                }
                else if (indexField.Type.Equals("date", StringComparison.InvariantCultureIgnoreCase) ||
                         indexField.Type.Equals("datetime", StringComparison.InvariantCultureIgnoreCase))
                {
                    properties.Add(CreatePropertyFromClass(typeof(cmisPropertyDateTime), indexField.Id, Tools.CreateDateTime(value)));
                }
                else if (indexField.Type.Equals("double", StringComparison.InvariantCultureIgnoreCase) ||
                    indexField.Type.Equals("money", StringComparison.InvariantCultureIgnoreCase) ||
                    indexField.Type.Equals("currency", StringComparison.InvariantCultureIgnoreCase))
                {
                    properties.Add(CreatePropertyFromClass(typeof(cmisPropertyDecimal), indexField.Id, Tools.CreateFloat(value, NumberStyles.Currency)));
                }
                else
                {
                    properties.Add(CreatePropertyFromClass(typeof(cmisPropertyString), indexField.Id, value));
                }
            }
        }

        /// <summary>
        /// Builds the property list for a check-in. Unlike CreateIndexCard, it skips cmis:name so
        /// the new version keeps its name, and it has no duplicate check because the list starts
        /// empty. It wraps conversion errors in an ICException that names the property and the rule
        /// field.
        /// </summary>
        private void UpdateIndexCard(Config.Rule rule, Evaluator evaluator, Dictionary<string, string> fields, ref List<cmisProperty> properties)
        {
            // Add and update fields
            if (rule?.Fields == null)
            {
                return;
            }
            var objectClass = string.IsNullOrEmpty(rule.ObjectClass) ? rule.ObjectType : rule.ObjectClass;
            if (string.IsNullOrEmpty(objectClass))
            {
                return;
            }

            var indexFields = GetIndexFields(objectClass);

            foreach (var indexField in indexFields)
            {   
                if (indexField.Id.Equals("cmis:name", StringComparison.InvariantCultureIgnoreCase))
                {
                    continue;
                }

                var ruleField = rule.Fields.FirstOrDefault(f => f.Label.Equals(indexField.Id));

                try
                {
                    // A continue inside the try still moves on to the next index field.
                    if (ruleField == null)
                    {
                        continue;
                    }

                    string value;
                    try
                    {
                        value = evaluator.Evaluate(ruleField.Value, fields);
                    }
                    catch (Exception err)
                    {
                        Logger.TraceException(err);
                        continue;
                    }

                    if (string.IsNullOrEmpty(value) && !indexField.Required)
                    {
                        continue;
                    }
                    Config.Debug($"UpdateProperty '{indexField.Id}' '{indexField.Type}'");

                    if (indexField.Type.Equals("long", StringComparison.InvariantCultureIgnoreCase) ||
                        indexField.Type.Equals("number", StringComparison.InvariantCultureIgnoreCase) ||
                        indexField.Type.Equals("integer", StringComparison.InvariantCultureIgnoreCase))
                    {
                        properties.Add(UpdatePropertyFromClass(typeof(cmisPropertyInteger), indexField.Id, Convert.ToInt32(value)));
                    }
                    else if (indexField.Type.Equals("boolean", StringComparison.InvariantCultureIgnoreCase))
                    {
                        properties.Add(UpdatePropertyFromClass(typeof(cmisPropertyBoolean), indexField.Id, Tools.CreateLogical(value)));
                    }
                    else if (indexField.Type.Equals("date", StringComparison.InvariantCultureIgnoreCase) ||
                             indexField.Type.Equals("datetime", StringComparison.InvariantCultureIgnoreCase))
                    {
                        properties.Add(UpdatePropertyFromClass(typeof(cmisPropertyDateTime), indexField.Id, Tools.CreateDateTime(value)));
                    }
                    else if (indexField.Type.Equals("double", StringComparison.InvariantCultureIgnoreCase) ||
                        indexField.Type.Equals("money", StringComparison.InvariantCultureIgnoreCase) ||
                        indexField.Type.Equals("currency", StringComparison.InvariantCultureIgnoreCase))
                    {
                        properties.Add(UpdatePropertyFromClass(typeof(cmisPropertyDecimal), indexField.Id, Tools.CreateFloat(value, NumberStyles.Currency)));
                    }
                    else
                    {
                        properties.Add(UpdatePropertyFromClass(typeof(cmisPropertyString), indexField.Id, value));
                    }
                }
                catch (Exception err)
                {
                    throw new ICException(ErrorCode.ErrCriticalError, "Internal error", $"Error during indexcard update '{indexField.Id}' '{ruleField.Label}'", err);
                }
            }
        }

        /// <summary>
        /// Uploads one file for a document rule, and returns true at once if the trace shows this
        /// rule already handled this path. Existing names are handled by rule.Overwrite: Ignore
        /// skips the file, Rename asks Renamer for names until one is free, NewVersion checks the
        /// object out and in, and anything else throws. The trace and counter are saved only for
        /// uploads and check-ins.
        /// </summary>
        private bool CreateObject(Config.RuleSet ruleSet, Config.Rule rule, Evaluator evaluator, Dictionary<string, string> fields, string path)
        {
            Config.Debug("Wrapper.CreateObject()");

            // Tracing per file lets a rerun skip files that were already sent.
            if (Config.FindTrace(ruleSet.Id, rule.Id, path))
            {
                return true;
            }

            if (rule.Path.Length > 0)
            {
                ruleSet.Context.CurrentNode = rule.Path;
            }

            var result = true;

            var objectName = GetName(rule);
            if (string.IsNullOrEmpty(objectName))
            {
                objectName = !string.IsNullOrEmpty(ObjectName) ? ObjectName : "name";
            }

            evaluator.Variables["counter"] = $"{rule.Counter}";
            evaluator.Variables["filename"] = Path.GetFileName(path);
            evaluator.Variables["filepath"] = Path.GetFullPath(path);
            evaluator.Variables["extension"] = GetFileExtension(path);

            objectName = evaluator.Evaluate(objectName, fields);

            var foundObjectId = TryToFind(ruleSet.Context.CurrentNode, rule.ObjectType, objectName);

            // Cleared before any overwrite handling, so the GetIndexFields call inside
            // CreateDocument sees create mode.
            _checkedOut = false;

            if (foundObjectId != null)
            {
                switch (rule.Overwrite)
                {
                    case ConfigBase.OverWrite.Ignore:
                        Config.Debug($"Object already exists: {objectName} -> Upload ignored");
                        // Returns without saving a trace, so the file is looked up again on the
                        // next run.
                        return true;
                    case ConfigBase.OverWrite.Rename:
                        Config.Debug($"Object already exists: {objectName} -> Rename");
                        var renamer = Renamer.Init(objectName);
                        string name;
                        do
                        {
                            name = renamer.Next();
                        } while ((TryToFind(ruleSet.Context.CurrentNode, rule.ObjectType, name)) != null);
                        objectName = name;
                        break;
                    case ConfigBase.OverWrite.NewVersion:
                        Config.Debug($"Object already exists: {objectName} -> Upload new version");
                        // CheckOut replaces foundObjectId with the id returned by the checkOut
                        // call, and CheckIn then uses that id. If CheckOut returns false, the file
                        // is created as a new document instead.
                        _checkedOut = CheckOut(_repositoryId, ref foundObjectId);
                        break;
                    default:
                        throw new ICException(ErrorCode.ErrUploadingObject, "Object already exists", $"{objectName} already exists");
                }
            }

            if (_checkedOut)
            {
                result = CheckIn(rule, evaluator, fields, path, ref foundObjectId);
            }
            else
            {
                CreateDocument(ruleSet, rule, evaluator, fields, path, objectName);
            }

            // Reached only after a successful create or check-in, since both throw on failure.
            Config.SaveTrace(ruleSet.Id, rule.Id, path);
            rule.Counter++;

            return result;
        }

        /// <summary>
        /// Creates the document in the current node as a major version, with type id, name, index
        /// fields and the file's content. Both server faults and other errors become
        /// ICInternalError carrying the original message.
        /// </summary>
        private void CreateDocument(Config.RuleSet ruleSet, Config.Rule rule, Evaluator evaluator, Dictionary<string, string> fields,
            string path, string objectName)
        {
            var properties = new cmisPropertiesType();

            var objectClass = string.IsNullOrEmpty(rule.ObjectClass) ? rule.ObjectType : rule.ObjectClass;
            var propertyList = new List<cmisProperty>();
            propertyList.Add(CreatePropertyFromClass(typeof(cmisPropertyId), "cmis:objectTypeId", objectClass));
            propertyList.Add(CreatePropertyFromClass(typeof(cmisPropertyString), "cmis:name", objectName));

            CreateIndexCard(rule, evaluator, fields, ref propertyList);
            
            Config.Debug($"Properties.Count={propertyList.Count}");
            var propertyArray = new cmisProperty[propertyList.Count];
            for (var i = 0; i < propertyList.Count; i++)
            {
                propertyArray[i] = propertyList[i];
            }
            properties.Items = propertyArray;

            var content = Tools.ReadContentFromFile(path);

            var contentStream = new cmisContentStreamType
            {
                filename = Path.GetFileName(path),
                length = content.Length.ToString(),
                mimeType = Tools.GetMimeTypeFromFileExtension(Path.GetExtension(path)?.ToLower()),
                stream = content
            };

            var extension = new cmisExtensionType();

            try
            {
                _objectService.createDocument
                (
                    _repositoryId,
                    properties,
                    ruleSet.Context.CurrentNode,
                    contentStream,
                    enumVersioningState.major,
                    null,
                    null,
                    null,
                    ref extension
                );
            }
            catch (FaultException err)
            {
                throw new ICException(ErrorCode.ICInternalError, "Unexpected error", err.Message, err);
            }
            catch (Exception err)
            {
                throw new ICException(ErrorCode.ICInternalError, "Unexpected error", err.Message, err);
            }
        }

        /// <summary>
        /// Checks the object out after confirming through its allowable actions that this is
        /// permitted; the true argument of getObject asks for those actions. If checkOut fails, it
        /// cancels the check-out and throws ErrCriticalError.
        /// </summary>
        private bool CheckOut(string repositoryId, ref string objectId)
        {
            bool result;

            var getObjectResult = _objectService.getObject
            (
                repositoryId, 
                objectId,
                null, true,
                enumIncludeRelationships.none, 
                null, false, false,
                new cmisExtensionType()
            );

            // A missing object, or canCheckOut false, throws before anything changes on the
            // server.
            if (getObjectResult == null || !getObjectResult.allowableActions.canCheckOut)
            {
                throw new ICException(ErrorCode.ErrCriticalError, "Object cannot be checked out");
            }

            try
            {
                var extension = new cmisExtensionType();
                result = _versioningService.checkOut
                (
                    repositoryId,
                    ref objectId,
                    ref extension
                );
            }
            catch (Exception err)
            {
                var extension = new cmisExtensionType();
                _versioningService.cancelCheckOut
                (
                    repositoryId,
                    objectId,
                    ref extension
                );
                throw new ICException(ErrorCode.ErrCriticalError, "Check out failed", err);
            }

            return result;
        }

        /// <summary>
        /// Sends the updated properties and the file's content as a major version with an empty
        /// comment. objectId is passed by ref so it carries the returned id. Any failure, including
        /// index-card conversion, becomes ErrCriticalError.
        /// </summary>
        private bool CheckIn(Config.Rule rule, Evaluator evaluator, Dictionary<string, string> fields, string path, ref string objectId)
        {
            try
            {
                var properties = new cmisPropertiesType();

                var propertyList = new List<cmisProperty>();
                UpdateIndexCard(rule, evaluator, fields, ref propertyList);

                Config.Debug($"Properties.Count={propertyList.Count}");
                var propertyArray = new cmisProperty[propertyList.Count];
                for (var i = 0; i < propertyList.Count; i++)
                {
                    propertyArray[i] = propertyList[i];
                }
                properties.Items = propertyArray;

                var content = Tools.ReadContentFromFile(path);

                var contentStream = new cmisContentStreamType
                {
                    filename = Path.GetFileName(path),
                    length = content.Length.ToString(),
                    mimeType = Tools.GetMimeTypeFromFileExtension(Path.GetExtension(path)?.ToLower()),
                    stream = content
                };
                var extension = new cmisExtensionType();
                _versioningService.checkIn
                (
                    _repositoryId,
                    ref objectId,
                    true, 
                    properties,
                    contentStream,
                    "",
                    null,
                    null,
                    null,
                    ref extension
                );
            }
            catch (Exception err)
            {
                throw new ICException(ErrorCode.ErrCriticalError, "Error during checkin", err);
            }
            return true;
        }

        /// <summary>
        /// Creates a cmisProperty subclass by reflection, sets its definition id, and fills its
        /// value array with one value. Booleans, dates, decimals and integers are converted with
        /// Convert into one-element arrays; other kinds use the array type of the value property. A
        /// class without a writable value property is returned with only its id.
        /// </summary>
        private static cmisProperty CreatePropertyFromClass(Type propertyType, string propertyName, object propertyValue)
        {
            if (propertyType == null)
            {
                throw new ICException(ErrorCode.ErrInvalidParameter, "Invalid parameter", "Property type cannot be null");
            }

            // An empty Type array selects the public parameterless constructor.
            var constructorInfo = propertyType.GetConstructor(new Type[0]);
            if (constructorInfo == null)
            {
                throw new ICException(ErrorCode.ErrCriticalError, "Internal error", "Failed to get constructor for property type");
            }

            var property = (cmisProperty)constructorInfo.Invoke(null);
            property.propertyDefinitionId = propertyName;

            var value = property.GetType().GetProperty("value");
            if (value == null || !value.CanWrite)
            {
                return property;
            }
            
            if (property is cmisPropertyBoolean)
            {
                try
                {
                    value.SetValue(property, new[] {Convert.ToBoolean(propertyValue)}, null);
                }
                catch (Exception err)
                {
                    throw new ICException(ErrorCode.ErrCriticalError, "Internal error", $"Can't set {value.Name} property value", err);
                }
            }
            else if (property is cmisPropertyDateTime)
            {
                try
                {
                    value.SetValue(property, new[] { Convert.ToDateTime(propertyValue) }, null);
                }
                catch (Exception err)
                {
                    throw new ICException(ErrorCode.ErrCriticalError, "Internal error", $"Can't set {value.Name} property value", err);
                }
            }
            else if (property is cmisPropertyDecimal)
            {
                try
                {
                    value.SetValue(property, new[] { Convert.ToDouble(propertyValue) }, null);
                }
                catch (Exception err)
                {
                    throw new ICException(ErrorCode.ErrCriticalError, "Internal error", $"Can't set {value.Name} property value", err);
                }
            }
            else if (property is cmisPropertyInteger)
            {
                try
                {
                    // Integers are widened to long, so 42 becomes a one-element array holding 42L.
                    value.SetValue(property, new[] { Convert.ToInt64(propertyValue) }, null);
                }
                catch (Exception err)
                {
                    throw new ICException(ErrorCode.ErrCriticalError, "Internal error", $"Can't set {value.Name} property value", err);
                }
            }
            else // cmisPropertyString, cmisPropertyUri
            {
                object[] singleValue;
                // An array value is used as it is, so a string[] with several entries gives a
                // multi-valued property. It must be castable to object[].
                if (propertyValue.GetType().IsArray)
                {
                    singleValue = (object[])propertyValue;
                }
                else
                {
                    try
                    {
                        // Array types have a constructor that takes the length. For a string[]
                        // property this yields new string[1], and the value goes at index 0, so
                        // Report gives [Report].
                        var valueArrayConstructor = value.PropertyType.GetConstructor(new[] {typeof(int)});
                        singleValue = (object[]) valueArrayConstructor.Invoke(new object[] {1});
                    }
                    catch (Exception err)
                    {
                        throw new ICException(ErrorCode.ErrCriticalError, "Internal error", $"Can't set {value.Name} property value", err);
                    }
                    singleValue[0] = propertyValue;
                }
                value.SetValue(property, singleValue, null);
            }

            return property;
        }

        /// <summary>
        /// Applies the same reflection steps as CreatePropertyFromClass to check-in properties.
        /// Numbers and dates are handed to CreatePropertyFromClass, and booleans get a bool[1] from
        /// Convert.ToBoolean. Text and ids are stored as given, without conversion.
        /// </summary>
        private static cmisProperty UpdatePropertyFromClass(Type propertyType, string propertyName, object propertyValue)
        {
            if (propertyType == null)
            {
                throw new ICException(ErrorCode.ErrInvalidParameter, "Invalid parameter", "Property type cannot be null");
            }

            var constructorInfo = propertyType.GetConstructor(new Type[0]);
            if (constructorInfo == null)
            {
                throw new ICException(ErrorCode.ErrCriticalError, "Internal error", "Failed to get constructor for property type");
            }

            var property = (cmisProperty)constructorInfo.Invoke(null);
            property.propertyDefinitionId = propertyName;

            var value = property.GetType().GetProperty("value");
            if (value == null || !value.CanWrite)
            {
                return property;
            }

            // Numbers and dates hold value-type arrays, which the object-array path below cannot
            // fill: they are converted as on create.
            if (property is cmisPropertyInteger || property is cmisPropertyDecimal || property is cmisPropertyDateTime)
                return CreatePropertyFromClass(propertyType, propertyName, propertyValue);

            // Update keeps raw values for text and ids.
            if (!(property is cmisPropertyBoolean))
            {
                object[] singleValue;
                if (propertyValue.GetType().IsArray)
                {
                    singleValue = (object[])propertyValue;
                }
                else
                {
                    try
                    {
                        var valueArrayConstructor = value.PropertyType.GetConstructor(new[] { typeof(int) });
                        singleValue = (object[])valueArrayConstructor.Invoke(new object[] { 1 });
                    }
                    catch (Exception err)
                    {
                        throw new ICException(ErrorCode.ErrCriticalError, "Internal error", $"Can't set {value.Name} property value", err);
                    }
                    singleValue[0] = propertyValue;
                }
                value.SetValue(property, singleValue, null);
            }
            else
            {
                bool[] booleanValue;
                try
                {
                    booleanValue = new bool[1];
                }
                catch (Exception err)
                {
                    throw new ICException(ErrorCode.ErrCriticalError, "Internal error", $"Can't set {value.Name} property value", err);
                }
                booleanValue[0] = Convert.ToBoolean(propertyValue);
                value.SetValue(property, booleanValue, null);
            }

            return property;
        }

        /// <summary>
        /// Returns the rule's raw cmis:name expression, not yet evaluated, or null when the rule
        /// has no such field. The label must match exactly.
        /// </summary>
        private static string GetName(RuleBase rule)
        {
            var labelField = rule.Fields.Find(f => f.Label.Equals("cmis:name"));
            return labelField?.Value;
        }

        /// <summary>
        /// Returns null when the property is missing, is of another class, or has no values;
        /// otherwise returns its first value.
        /// </summary>
        private static string GetStringValue(cmisProperty property)
        {
            var stringProperty = property as cmisPropertyString;
            return stringProperty?.value?.FirstOrDefault();
        }

        private static string GetIdValue(cmisProperty property)
        {
            var idProperty = property as cmisPropertyId;
            return idProperty?.value?.FirstOrDefault();
        }

        /// <summary>
        /// Returns null when the property is missing or is not an integer property; otherwise
        /// returns its first value as text.
        /// </summary>
        private static string GetIntegerValue(cmisProperty property)
        {
            var integerProperty = property as cmisPropertyInteger;
            return integerProperty?.value?.FirstOrDefault().ToString();
        }

        /// <summary>
        /// Adds three behaviors to a client endpoint, in this order: the username token (with the
        /// password sent as plain text), clock sync, and fault formatting.
        /// </summary>
        private static void InjectSecurityHeaders<T>(ClientBase<T> serviceClient, string username, string password) where T : class
        {
            serviceClient.Endpoint.Behaviors.Add(new SecurityMessageInspector.UsernameTokenBehavior(username, password, SecurityMessageInspector.PasswordType.Text));
            serviceClient.Endpoint.Behaviors.Add(new ClientClockSyncBehavior());
            serviceClient.Endpoint.Behaviors.Add(new FaultFormatingBehavior());
        }

        /// <summary>
        /// Per-rule-set state. CurrentNode is the folder that new folders and documents are created
        /// in. AddObject seeds it with the root id, and rule paths and created or found folders
        /// replace it.
        /// </summary>
        public class Context
        {
            public string CurrentNode;
        }
    }
}
