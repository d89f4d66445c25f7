/*
 * Connects the shared wrapper base to a document-management web service through three SOAP
 * clients: one for authentication, one for document management and one for content upload. Connect
 * builds the clients and fetches a token, and every later call passes that token by reference in a
 * per-service header. The browsing methods (GetNodes, GetPath, GetObjectTypes, GetIndexFields,
 * GetList) supply data for configuration. AddObject runs a rule set in which folder rules create
 * or update folders and document rules upload files with metadata. The rule set's
 * Context.CurrentNode carries the current location from one rule to the next and from one lookup
 * to the next.
 */
using DrareNo.Base;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Security;
using System.Text;
using DrareNo.ContentServer.AuthRef;
using DrareNo.ContentServer.DmRef;
using DrareNo.ContentServer.CSRef;
using Attribute = DrareNo.ContentServer.DmRef.Attribute;
using Node = DrareNo.Base.Node;

namespace DrareNo.ContentServer
{
    /// <summary>
    /// Keeps the connection settings, the three service clients and their token headers as instance
    /// state. Connect fills the clients and headers, Reset clears them, and every repository call
    /// in the class reads them, so they must be set before any browse or upload method is used.
    /// </summary>
    class Wrapper : WebWrapper
    {
        /// <summary>
        /// Used as a plain prefix for the endpoint addresses, so it must already end with the
        /// separator: a value ending in "/" yields ".../Authentication.svc".
        /// </summary>
        string _server;
        string _username;
        string _password;

        /// <summary>
        /// All three clients are created together in Connect and set back to null together in
        /// Reset.
        /// </summary>
        AuthenticationClient _fAuthService = null;
        DocumentManagementClient _fDocManService = null;
        ContentServiceClient _fCsService = null;

        /// <summary>
        /// The token returned by AuthenticateUser is copied into three header objects, one per
        /// generated service reference, because each reference defines its own OTAuthentication
        /// type. The headers are passed by ref, so a call may hand back a replacement header, which
        /// then lands in these fields.
        /// </summary>
        string _szToken = "";
        AuthRef.OTAuthentication _fAuthenticationAuth;
        DmRef.OTAuthentication _fDocManAuth;
        CSRef.OTAuthentication _fCsAuth;

        public Wrapper(ConfigBase config)
            : base(config)
        { }

        /// <summary>
        /// Walks from the given node up through its parents, putting each name in front, so node
        /// "C" under "B" under root "A" (whose ParentID is -1) gives "A:B:C". The walk stops at
        /// ParentID -1, on a null node or on any exception, and whatever was built so far is
        /// returned. An empty id gives an empty string.
        /// </summary>
        public override string GetPath(string id)
        {
            if (String.IsNullOrEmpty(id))
                return string.Empty;

            var ok = true;
            var value = string.Empty;
            int nodeId;
            // A non-numeric id leaves nodeId at 0, and the first lookup is then made for node 0.
            int.TryParse(id, out nodeId);
            // walk up the parent nodes to build the path
            do
            {
                try
                {
                    // Math.Abs means a negative id is looked up as its positive value.
                    var node = _fDocManService.GetNode(ref _fDocManAuth, Math.Abs(nodeId));
                    if (node != null)
                    {
                        // The colon is added only once a name is already present, so the result
                        // never starts or ends with a separator.
                        if (value.Length > 0)
                            value = string.Format(":{0}", value);

                        value = node.Name + value;
                        nodeId = node.ParentID;
                    }
                    else
                    {
                        ok = false;
                    }
                }
                catch
                {
                    // A failed lookup ends the walk quietly; callers get a partial path, or an
                    // empty one, rather than an exception.
                    ok = false;
                }
            } while (ok && nodeId != -1);

            return value;
        }

        /// <summary>
        /// The base class gets the first chance at each label. After that, only "server",
        /// "username" and "password" are accepted, matched without regard to case, and any other
        /// label returns false.
        /// </summary>
        public override bool SetParameter(string label, string value)
        {
            Logger.TraceVerbose(String.Format("ContentServer.Wrapper.SetParameter:: \"{0}\"", label));

            // root class takes care of basic 'server' settings
            if (base.SetParameter(label, value))
                return true;

            if (label.Equals("server", StringComparison.InvariantCultureIgnoreCase))
            {
                // A null value, or one that differs from the stored value (compared
                // case-insensitively), marks the wrapper as disconnected, so new connection
                // settings are not used with an old session.
                if ((value == null) || !value.Equals(_server, StringComparison.InvariantCultureIgnoreCase))
                {
                    base.Connected = false;
                }
                _server = value;
                return true;
            }
            else if (label.Equals("username", StringComparison.InvariantCultureIgnoreCase))
            {
                if ((value == null) || !value.Equals(_username, StringComparison.InvariantCultureIgnoreCase))
                {
                    base.Connected = false;
                }
                _username = value;
                return true;
            }
            else if (label.Equals("password", StringComparison.InvariantCultureIgnoreCase))
            {
                if ((value == null) || !value.Equals(_password, StringComparison.InvariantCultureIgnoreCase))
                {
                    base.Connected = false;
                }
                _password = value;
                return true;
            }

            return false;
        }

        /// <summary>
        /// The label is lowercased and then answered in one of three ways. "overwrite.folder" and
        /// "overwrite.document" return fixed option lists, "descriptor" returns the XML steps for
        /// configuration, and "configuration" returns this wrapper's settings as XML. Any other
        /// label, including an unknown "overwrite." suffix, returns an empty string.
        /// </summary>
        public override string GetParameter(string label)
        {
            Logger.TraceVerbose(String.Format("ContentServer.Wrapper.GetParameter:: \"{0}\"", label));
            var value = "";
            if (String.IsNullOrEmpty(label))
                return value;

            label = label.ToLower();
            if (label.StartsWith("overwrite."))
            {
                // 10 is the length of "overwrite.", so "overwrite.folder" leaves "folder".
                var wrapperType = label.Substring(10);
                if (String.IsNullOrEmpty(wrapperType))
                    return value;

                if (wrapperType.ToLower().Equals("folder"))
                {
                    // Folders return "0;1;2;3" and documents return "0;1;2;3;4", as
                    // semicolon-separated lists.
                    return new StringBuilder()
                        .Append("0;")
                        .Append("1;")
                        .Append("2;")
                        .Append("3")
                        .ToString();
                }

                if (wrapperType.ToLower().Equals("document"))
                {
                    return new StringBuilder()
                        .Append("0;")
                        .Append("1;")
                        .Append("2;")
                        .Append("3;")
                        .Append("4")
                        .ToString();
                }
            }

            // The descriptor has a connection step with server, username and password parameters,
            // then node, objectType and indexFields steps. Only objectType is marked optional.
            if ("descriptor".Equals(label, StringComparison.InvariantCultureIgnoreCase))
            {
                // return the descriptor
                value += "<descriptor>";
                value += "<step name=\"connection\">";
                value += "<parameter name=\"server\" type=\"url\"/>";
                value += "<parameter name=\"username\" type=\"username\"/>";
                value += "<parameter name=\"password\" type=\"password\"/>";
                value += "</step>";
                value += "<step name=\"node\"/>";
                value += "<step name=\"objectType\" optional=\"true\"/>";
                value += "<step name=\"indexFields\"/>";
                value += "</descriptor>";
            }

            if ("configuration".Equals(label, StringComparison.InvariantCultureIgnoreCase))
            {
                // return the configuration
                var password = Crypto.Encrypt(_password);

                // The password is written in its encrypted form, while server, username, node,
                // name and type go through SecurityElement.Escape so that quotes and angle
                // brackets become XML entities inside the attribute values.
                value += "<config target=\"DrareNo.ContentServer.dll\">";
                value += "<connection name=\"(Default)\"";
                if(!string.IsNullOrEmpty(ProxyHost))
                    value += string.Format(" proxyHost=\"{0}\"", ProxyHost);
                if(!string.IsNullOrEmpty(ProxyHost))
                    value += string.Format(" proxyPort=\"{0}\"", ProxyPort);
                if(!ProxyBypass)
                    value += string.Format(" proxyBypass=\"{0}\"", ProxyBypass);
                if(!string.IsNullOrEmpty(ProxyBypassList))
                    value += string.Format(" proxyBypassList=\"{0}\"", ProxyBypassList);
                value += string.Format(" server=\"{0}\"", SecurityElement.Escape(_server));
                value += string.Format(" username=\"{0}\"", SecurityElement.Escape(_username));
                value += string.Format(" password=\"{0}\">", password);
                value += "<ruleset name=\"(Default)\">";

                // bad choice of tag, but we need to support legacy, where
                // validation happened based on this tag
                value += "<rule";
                // Optional rule attributes are written only when they have a value. The name
                // attribute is left out when ObjectName is the default "name" in any casing.
                if (!string.IsNullOrEmpty(Node))
                    value += string.Format(" path=\"{0}\"", SecurityElement.Escape(Node));

                if (!ObjectName.Equals("name", StringComparison.InvariantCultureIgnoreCase))
                    value += string.Format(" name=\"{0}\"", SecurityElement.Escape(ObjectName));

                if (!string.IsNullOrEmpty(ObjectType))
                    value += string.Format(" type=\"{0}\"", SecurityElement.Escape(ObjectType));

                if (!string.IsNullOrEmpty(Overwrite))
                    value += string.Format(" overwrite=\"{0}\"", Overwrite);

                value += ">";
                value += WriteFields();
                value += "</rule>";
                value += "</ruleset>";
                value += "</connection>";
                value += "</config>";
            }

            return value;
        }
#region Public Methods

        /// <summary>
        /// Always starts by disconnecting, and then builds three basic HTTP bindings, applies the
        /// proxy if GetProxy set one, creates the clients and logs in. Any failure along the way,
        /// including a rejected login, becomes an ICException with UnavailableServer, so in
        /// practice the method either returns true or throws.
        /// </summary>
        public override bool Connect()
        {
            Logger.TraceVerbose("ContentServer.Wrapper.Connect::");
            Disconnect();

            try
            {
                var auth = new BasicHttpBinding();
                var dm = new BasicHttpBinding();
                // The content binding uses MTOM because UploadContent sends the file as a stream.
                var cs = new BasicHttpBinding { MessageEncoding = WSMessageEncoding.Mtom };

                GetProxy();
                // ProxyAddress only takes effect when UseDefaultWebProxy is false, so both are set
                // on each of the three bindings.
                if (Proxy != null)
                {
                    Config.Debug(String.Format("DrareNo.ContentServer.Wrapper.Connect: Using proxy {0}", Proxy.Address), null);

                    auth.UseDefaultWebProxy = false;
                    dm.UseDefaultWebProxy = false;
                    cs.UseDefaultWebProxy = false;

                    auth.ProxyAddress = Proxy.Address;
                    dm.ProxyAddress = Proxy.Address;
                    cs.ProxyAddress = Proxy.Address;
                }

                // The endpoint addresses are _server followed directly by the service file name.
                EndpointAddress endAuth = new EndpointAddress(String.Format("{0}Authentication.svc", _server));
                EndpointAddress endDM = new EndpointAddress(String.Format("{0}DocumentManagement.svc", _server));
                EndpointAddress endCS = new EndpointAddress(String.Format("{0}ContentService.svc", _server));

                _fAuthService = new AuthenticationClient(auth, endAuth);
                _fDocManService = new DocumentManagementClient(dm, endDM);
                _fCsService = new ContentServiceClient(cs, endCS);
                // Connected is set only after this call returns a token, so a failed login throws
                // before the wrapper ever reports itself as connected.
                _szToken = _fAuthService.AuthenticateUser(_username, _password);

                _fAuthenticationAuth = new AuthRef.OTAuthentication { AuthenticationToken = _szToken };
                _fDocManAuth = new DmRef.OTAuthentication { AuthenticationToken = _szToken };
                _fCsAuth = new CSRef.OTAuthentication { AuthenticationToken = _szToken };

                Connected = true;
            }
            catch (Exception ex)
            {
                throw new ICException(ErrorCode.UnavailableServer, "Unavailable server", ex);
            }

            return Connected;
        }

        /// <summary>
        /// Clears the token and the clients. The three header objects keep the old token until the
        /// next Connect replaces them.
        /// </summary>
        protected override void Reset()
        {
            _szToken = "";
            _fAuthService = null;
            _fDocManService = null;
            _fCsService = null;
        }

        /// <summary>
        /// An empty id returns the two workspace roots fetched under "EnterpriseWS" and
        /// "PersonalWS". Any other id returns only the children of that node whose Type is exactly
        /// "Folder". Node.Path holds the parent id as a string, not a readable path. If Prepare
        /// fails, the list comes back empty.
        /// </summary>
        public override List<Node> GetNodes(string id)
        {
            Logger.TraceVerbose(String.Format("ContentServer.Wrapper.GetNodes:: \"{0}\"", id));
            var nodes = new List<Node>();
            if (!Prepare())
                return nodes;

            Node fNode;

            if (String.IsNullOrEmpty(id))
            {
                // creates the virtual root node (view order is significant, don't change)
                var rootnode = _fDocManService.GetRootNode(ref _fDocManAuth, "EnterpriseWS");
                fNode = new Node
                {
                    Id = rootnode.ID.ToString(),
                    Name = rootnode.Name,
                    Type = "Folder",
                    Path = rootnode.ParentID.ToString()
                };
                nodes.Add(fNode);

                rootnode = _fDocManService.GetRootNode(ref _fDocManAuth, "PersonalWS");
                fNode = new Node
                {
                    Id = rootnode.ID.ToString(),
                    Name = rootnode.Name,
                    Type = "Folder",
                    Path = rootnode.ParentID.ToString()
                };
                nodes.Add(fNode);
            }
            else
            {
                // child nodes
                int nodeId;
                // A non-numeric id parses to 0, so the children of node 0 are listed.
                int.TryParse(id, out nodeId);
                var children = _fDocManService.ListNodes(ref _fDocManAuth, nodeId, true);
                // A null child array gives an empty list, not an error.
                if (children != null)
                {
                    foreach (var child in children)
                    {
                        // we do not want to show all the unwanted items (doc, table, ...)
                        if (child.Type != "Folder")
                            continue;
                        
                        fNode = new Node
                        {
                            Id = child.ID.ToString(),
                            Name = child.Name,
                            Type = child.Type,
                            Path = child.ParentID.ToString()
                        };
                        // Only folders get this far, so Type is always "Folder" here.
                        nodes.Add(fNode);
                    }
                }
            }

            // the component expects an alphabetically sorted list
            var comparer = new NodeComparer { SortBy = "name" };
            // The list from either branch is sorted by name before it is returned.
            nodes.Sort(comparer);
            return nodes;
        }

        /// <summary>
        /// Returns the same two types whatever id is given; the id is only logged. AddObject treats
        /// a rule whose ObjectType is "Folder" or "0" as a folder rule and every other type as a
        /// document rule.
        /// </summary>
        public override List<ObjectType> GetObjectTypes(string id)
        {
            Logger.TraceVerbose(String.Format("ContentServer.Wrapper.GetObjectTypes:: \"{0}\"", id));
            if (!Prepare())
                return new List<ObjectType>();

            return new List<ObjectType>
            {
                new ObjectType { Id = "0", Name = "Folder" },
                new ObjectType { Id = "144", Name = "Document" }
            };
        }

        /// <summary>
        /// Finds the metadata fields for a node, falling back to the configured Node when id is
        /// empty and throwing if both are empty. A Category node gives its own definitions; any
        /// other node gives the definitions of the attribute groups already on it. Every attribute
        /// except a "set" becomes an IndexField whose Id is "groupKey.attributeID". The method
        /// always finishes by adding "comment" and "nickname" pseudo-fields, which EvaluateFields
        /// handles and GetMetadata skips.
        /// </summary>
        public override List<IndexField> GetIndexFields(string id)
        {
            Logger.TraceVerbose(String.Format("ContentServer.Wrapper.GetIndexFields:: \"{0}\"", id));
            var fields = new List<IndexField>();

            if (!Prepare())
                return fields;

            // SortedList.Add throws on a duplicate key. Two groups whose keys share the same first
            // part therefore end the call with an exception.
            var categoryIds = new SortedList();
            var attributeGroups = new List<AttributeGroupDefinition>();

            if (String.IsNullOrEmpty(id))
            {
                // take the id of the path, in which we should create an item
                id = Node;
            }
            if(String.IsNullOrEmpty(id))
            {
                throw new ICException(ErrorCode.InvalidParameter, "Invalid parameter", "Id expected");
            }

            // from the id, return the metadata to configure
            int nodeId;
            // A non-numeric id parses to 0 before the node is fetched.
            int.TryParse(id, out nodeId);
            var node = _fDocManService.GetNode(ref _fDocManAuth, nodeId);

            // The type is compared exactly and with case, so only "Category" takes this branch.
            if (node.Type.Equals("Category"))
            {
                var cats = _fDocManService.GetCategoryDefinitions(ref _fDocManAuth, new[] { nodeId });
                attributeGroups = cats.ToList();
            }
            else
            {
                var metadata = node.Metadata;
                if (metadata.AttributeGroups != null)
                {
                    foreach (var attributeGroup in metadata.AttributeGroups)
                    {
                        // Group keys contain dots. The part before the first dot is used as the
                        // key of categoryIds.
                        var keys = attributeGroup.Key.Split('.');
                        categoryIds.Add(keys[0], keys[0]);
                        // Each group's full definition is fetched by its type and key, which costs
                        // one service call per group on the node.
                        attributeGroups.Add(_fDocManService.GetAttributeGroupDefinition(ref _fDocManAuth, attributeGroup.Type, attributeGroup.Key));
                    }
                }
            }
                
            foreach (var attributeGroup in attributeGroups)
            {
                foreach (var attribute in attributeGroup.Attributes)
                {
                    // Set attributes are skipped entirely and produce no field.
                    if (attribute.Type.ToLower() == "set")
                    {
                        continue;
                    }
                    // A null Required counts as false. Multiple is true only when the attribute
                    // allows more than one value.
                    var field = new IndexField
                        {
                            Id = String.Format("{0}.{1}", attributeGroup.Key, attribute.ID),
                            Name = attribute.DisplayName,
                            Type = attribute.Type,
                            Required = attribute.Required ?? false,
                            Multiple = attribute.MaxValues > 1
                        };

                    // check if we have some validvalues
                    if (attribute.Type.ToLower() == "string")
                    {
                        // A multi-line string is flagged as Multiline and never becomes a list,
                        // even if it has valid values.
                        if (attribute is MultiLineAttribute)
                            field.Multiline = true;
                        else
                        {
                            var values = ((StringAttribute)attribute).ValidValues;
                            // A list is offered only for more than one valid value, so an
                            // attribute with exactly one valid value stays a plain field.
                            if (values != null && values.Length > 1)
                            {
                                field.Type = "List";
                                // This List id uses the group ID, not its key. For group ID 123
                                // and attribute 5 it is "123.5", which GetList splits back into
                                // category and attribute.
                                field.List = String.Format("{0}.{1}", attributeGroup.ID, attribute.ID);
                            }
                        }
                    }
                    else if (attribute.Type.ToLower() == "date")
                    {
                        var values = ((DateAttribute)attribute).ValidValues;
                        if (values != null && values.Length > 1)
                        {
                            field.Type = "List";
                            field.List = String.Format("{0}.{1}", attributeGroup.ID, attribute.ID);
                        }
                    }
                    else if (attribute.Type.ToLower() == "integer")
                    {
                        var values = ((IntegerAttribute)attribute).ValidValues;
                        if (values != null && values.Length > 1)
                        {
                            field.Type = "List";
                            field.List = String.Format("{0}.{1}", attributeGroup.ID, attribute.ID);
                        }
                    }

                    fields.Add(field);
                }
            }

            // this part is not mandatory, but it's good to return comment and nickname as well
            fields.Add(new IndexField { Id = "comment", Name = "Comment", Type = "String", Required = false, Multiple = false });

            fields.Add(new IndexField { Id = "nickname", Name = "Nickname", Type = "String", Required = false, Multiple = false });

            return fields;
        }

        /// <summary>
        /// Expects an id of the form "category.attribute", as made by GetIndexFields. It loads that
        /// category's definition and returns the valid values of the matching attribute as strings.
        /// An id without a dot makes idParts[1] throw IndexOutOfRangeException.
        /// </summary>
        public override List<string> GetList(string id)
        {
            Logger.TraceVerbose(String.Format("ContentServer.Wrapper.GetList:: \"{0}\"", id));
            var list = new List<string>();
            if (!Prepare())
                return list;

            var idParts = id.Split('.');
            var catId = idParts[0];

            var attId = idParts[1];

            // from the id, return the metadata to configure
            int nodeId;
            // A non-numeric category part parses to 0.
            int.TryParse(catId, out nodeId);
            var attributeGroup = _fDocManService.GetCategoryDefinition(ref _fDocManAuth, nodeId);

            foreach (var attribute in attributeGroup.Attributes)
            {
                // Attributes are matched on the string form of their ID, so "5" matches ID 5 but
                // "05" matches nothing.
                if (attribute.ID.ToString() != attId)
                    continue;

                if (attribute.Type.ToLower() == "string")
                {
                    var values = ((StringAttribute)attribute).ValidValues;
                    // Unlike GetIndexFields, a single valid value is still returned here.
                    if (values != null && values.Length != 0)
                    {
                        list.AddRange(values);
                    }
                }
                else if (attribute.Type.ToLower() == "date")
                {
                    var values = ((DateAttribute)attribute).ValidValues;
                    if (values != null && values.Length != 0)
                    {
                        // Dates are formatted with the invariant culture, so the text does not
                        // depend on the machine's regional settings.
                        list.AddRange(values.Select(value => value.ToString(CultureInfo.InvariantCulture)));
                    }
                }
                else if (attribute.Type.ToLower() == "integer")
                {
                    var values = ((IntegerAttribute)attribute).ValidValues;
                    if (values != null && values.Length != 0)
                    {
                        list.AddRange(values.Select(value => value.ToString()));
                    }
                }
            }

            return list;
        }

        /// <summary>
        /// The files are collected into a list once, so they can be enumerated again for each
        /// document rule. Rules run in order and share ruleSet.Context.CurrentNode, so a folder
        /// rule placed before a document rule makes the documents land in that folder. The method
        /// returns true whenever it finishes; every failure reaches the caller as an exception.
        /// </summary>
        public override bool AddObject<T>(T ruleSetBase, Evaluator evaluator, Dictionary<string, string> fields, IEnumerable<string> files)
        {
            Logger.TraceVerbose("ContentServer.Wrapper.AdObject::");

            var fileList = files as IList<string> ?? files.ToList();

            // verify type
            var ruleSet = ruleSetBase as Config.RuleSet;
            // Any rule set that is not a Config.RuleSet is rejected before any repository call is
            // made.
            if (ruleSet == null)
                throw new ICException(ErrorCode.InternalError, "Internal error", "Provided ruleset is incompatible");

            // we should loop on every rule, as a rule can be folder or doc
            foreach (var item in ruleSet.Rules)
            {
                var rule = (Config.Rule)item;
                // The single | evaluates both comparisons. A rule with ObjectType "Folder" or "0"
                // creates a folder; every other type uploads documents.
                if (rule.ObjectType.Equals("Folder") | rule.ObjectType.Equals("0"))
                {
                    // we create a new folder
                    CreateFolder(ruleSet, rule, evaluator, fields);
                }
                else
                {
                    CreateDocument(ruleSet, rule, evaluator, fields, fileList);
                }
            }

            return true;
        }

        /// <summary>
        /// An optional rule.Path first moves the context to that node id. Then, for each file:
        /// evaluate the name, comment and nickname; find any existing item; and build metadata from
        /// the context node. A file with no existing item is created and uploaded, and an existing
        /// item gets a new version when Overwrite is New. With any other Overwrite value an
        /// existing item is left untouched, with no upload and no update of comment or nickname.
        /// </summary>
        private void CreateDocument(Config.RuleSet ruleSet, Config.Rule rule, Evaluator evaluator, Dictionary<string, string> fields, IEnumerable<string> files)
        {
            // Declared outside the file loop, so the value carries over from one file to the next;
            // each upload or version branch assigns it again.
            long resultId = 0;

            // for static typing of objects
            var fileType = "filename";
            // fileType holds the object name, not a type: it starts as "filename", and
            // EvaluateFields replaces it with rule.Name whenever that is non-empty.
            string comment = "";
            string nickname = "";

            // For Folder type, check if the path was provided. In that case go and fetch it...
            if (!String.IsNullOrEmpty(rule.Path))
            {
                int nodeId;
                // A non-numeric Path parses to 0, and node 0 becomes the context.
                int.TryParse(rule.Path, out nodeId);
                ruleSet.Context.CurrentNode = _fDocManService.GetNode(ref _fDocManAuth, nodeId);
            }

            foreach (var fName in files)
            {
                // Runs once per file, so the filename, filepath, extension and counter variables
                // reflect the current file and the count so far.
                EvaluateFields(rule, evaluator, fields, fName, ref fileType, ref comment, ref nickname);

                // filename length must be limited to 200 characters
                if (fileType.Length > 200)
                {
                    // The evaluated name is checked before any service call, so an over-long name
                    // stops the whole run without creating anything.
                    throw new ICException(ErrorCode.InvalidFilename, "Invalid filename", "Object name is too long");
                }

                // check if the item exists in the context path
                var reference = GetReferenceItem(ruleSet, ref rule, ref fileType);

                // With an anchor, GetReferenceItem has just moved the context to the found item,
                // so the metadata is then built from that item's own metadata.
                var metaData = GetMetadata(ruleSet.Context.CurrentNode, rule, evaluator, fields);
                if (reference == null)
                {
                    // create a context to the new version within the repository, pass the name of the file as the source of
                    // the file content
                    string contextUrl;
                    try
                    {
                        // The comment is sent when the document is created and then cleared, so
                        // the UpdateNode call that follows only applies the nickname. On the
                        // version path the comment is not cleared, and UpdateNode applies it
                        // there.
                        contextUrl = _fDocManService.CreateDocumentContext(ref _fDocManAuth, ruleSet.Context.CurrentNode.ID, fileType, comment, false, metaData);
                        comment = "";
                    }
                    catch (Exception ex)
                    {
                        // Only the message of the inner exception is kept; the original exception
                        // object is not attached.
                        throw new Exception(String.Format("Could not create document context: {0}", ex.Message));
                    }

                    // The upload attributes come from the local file: its name without the folder,
                    // its size and its creation and write times.
                    var fileAtts = new FileAtts();
                    var info = new FileInfo(fName);
                    fileAtts.CreatedDate = info.CreationTime;
                    fileAtts.FileName = info.Name;
                    fileAtts.FileSize = info.Length;
                    fileAtts.ModifiedDate = info.LastWriteTime;

                    // The stream is closed in the finally block whether or not the upload throws.
                    var fStream = new FileStream(info.FullName, FileMode.Open, FileAccess.Read);
                    try
                    {
                        try
                        {
                            // The upload result is read as the new node id. A non-numeric result
                            // leaves resultId at 0, and node 0 is then fetched below.
                            long.TryParse(_fCsService.UploadContent(ref _fCsAuth, contextUrl, fileAtts, fStream), out resultId);
                            // The counter rises only after a successful first upload, so the
                            // "counter" variable for the next file's name reflects documents
                            // created so far; new versions do not raise it.
                            rule.Counter++;
                        }
                        catch (Exception ex)
                        {
                            throw new Exception(String.Format("Could not upload document: {0}", ex.Message));
                        }
                    }
                    finally
                    {
                        fStream.Close();
                    }
                }
                else if (rule.Overwrite == ConfigBase.OverWrite.New)
                {
                    // get the new version context, similar to above cycle
                    string contextUrl;
                    try
                    {
                        // The existing item's id is cast to int for the version call and again for
                        // the GetNode call below.
                        resultId = reference.ID;
                        contextUrl = _fDocManService.AddVersionContext(ref _fDocManAuth, (int)resultId, metaData);
                    }
                    catch (Exception ex)
                    {
                        throw new Exception(String.Format("Could not create version context: {0}", ex.Message));
                    }

                    var fileAtts = new FileAtts();
                    var info = new FileInfo(fName);
                    fileAtts.CreatedDate = info.CreationTime;
                    fileAtts.FileName = info.Name;
                    fileAtts.FileSize = info.Length;
                    fileAtts.ModifiedDate = info.LastWriteTime;

                    var fStream = new FileStream(info.FullName, FileMode.Open, FileAccess.Read);
                    try
                    {
                        try
                        {
                            // The result is not parsed here because resultId already holds the
                            // existing item's id.
                            _fCsService.UploadContent(ref _fCsAuth, contextUrl, fileAtts, fStream);
                        }
                        catch (Exception ex)
                        {
                            throw new Exception(String.Format("Could not upload version: {0}", ex.Message));
                        }
                    }
                    finally
                    {
                        fStream.Close();
                    }
                }

                // this is a new version, so we need to treat comment and nickname through the UpdateNode metadata
                // if it's a new file, reference will be null (resultId still has to be retrieved)
                // if the file exists but inject mode is NEW, resultId is already set
                if (reference == null || rule.Overwrite == ConfigBase.OverWrite.New)
                {
                    // The node is fetched again so comment and nickname can be applied to its
                    // current state. For a new document resultId comes from the upload; for a new
                    // version it is the existing item's id.
                    reference = _fDocManService.GetNode(ref _fDocManAuth, (int)resultId);
                    // If the node cannot be found, the file's comment and nickname are skipped and
                    // the loop moves on to the next file.
                    if (reference == null)
                    {
                        // the file should be there but it's not...
                        continue;
                    }

                    try
                    {
                        UpdateNode(reference, comment, nickname);
                    }
                    catch (FaultException ex)
                    {
                        // Invalid Nickname could happen sometimes; revert to default nickname
                        // (empty) to avoid this file to be re-injected
                        if (ex.Message.Contains("Nicknames must be unique"))
                        {
                            // Nickname faults are matched on the message text. Both known texts
                            // are only logged as warnings, so the run continues, and any other
                            // fault is rethrown.
                            Config.Warn(ErrorCode.Error, string.Format("DrareNo.ContentServer.Wrapper.CreateDocument. Invalid nickname '{0}': Nicknames must be unique, nickname reverted to item id", nickname), null);
                        }
                        else if (ex.Message.Contains("The nickname cannot contain the following characters"))
                        {
                            Config.Warn(ErrorCode.Error, string.Format("DrareNo.ContentServer.Wrapper.CreateDocument. Invalid nickname '{0}': Nicknames cannot contain the following characters: !%()-{{}}[] ;\"'<>?,./\\ , nickname reverted to item id", nickname), null);
                        }
                        else
                        {
                            // A bare throw keeps the original fault and its stack trace.
                            throw;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Creates new folder in the Content Server repository or updates existing depending on the rule.
        /// </summary>
        /// <param name="ruleSet">Collection of rules</param>
        /// <param name="rule">Single rule</param>
        /// <param name="fields">Dictionary of field names and values for the content being sent</param>
        private void CreateFolder(Config.RuleSet ruleSet, Config.Rule rule, Evaluator evaluator, Dictionary<string, string> fields)
        {
            // for static typing of objects
            var name = "name";
            // name starts as "name" and is kept only when rule.Name is empty and the evaluation
            // leaves it unchanged.
            string comment = "";
            string nickname = "";

            // For Folder type, check if the path was provided. In that case go and fetch it...
            if (!String.IsNullOrEmpty(rule.Path))
            {
                int nodeId;
                // A non-numeric Path parses to 0, and node 0 becomes the context.
                int.TryParse(rule.Path, out nodeId);
                ruleSet.Context.CurrentNode = _fDocManService.GetNode(ref _fDocManAuth, nodeId);
            }

            // The file argument is null, so filename, filepath and extension are all empty while a
            // folder name is evaluated.
            EvaluateFields(rule, evaluator, fields, null, ref name, ref comment, ref nickname);

            // check if the item exists in the context path
            var node = GetReferenceItem(ruleSet, ref rule, ref name);

            // can reuse the metadata and set them on the existing node
            DmRef.Metadata metaData = GetMetadata(ruleSet.Context.CurrentNode, rule, evaluator, fields);

            // With no existing item a folder is created; an existing one is updated only when
            // Overwrite is New. In every case the resulting node becomes the context for the rules
            // that follow.
            if (node == null)
            {
                // The comment and metadata are sent at creation, so UpdateNode is called with an
                // empty comment and only the nickname is applied afterwards.
                node = _fDocManService.CreateFolder(ref _fDocManAuth, ruleSet.Context.CurrentNode.ID, name, comment, metaData);
                try
                {
                    // we created a new node, so we need to re-attach the metadata it via update
                    UpdateNode(node, "", nickname);
                    // The counter rises only if UpdateNode succeeds. A nickname fault throws
                    // before this line, so the folder exists but is not counted.
                    rule.Counter++;
                }
                catch (FaultException ex)
                {
                    // Invalid Nickname could happen sometimes; revert to default nickname
                    // (empty) to avoid this file to be re-injected
                    if (ex.Message.Contains("Nicknames must be unique"))
                    {
                        Config.Warn(ErrorCode.Error, string.Format("DrareNo.ContentServer.Wrapper.CreateFolder. Invalid nickname '{0}': Nicknames must be unique, nickname reverted to item id", nickname), null);
                    }
                    else if (ex.Message.Contains("The nickname cannot contain the following characters"))
                    {
                        Config.Warn(ErrorCode.Error, string.Format("DrareNo.ContentServer.Wrapper.CreateFolder. Invalid nickname '{0}': Nicknames cannot contain the following characters: !%()-{{}}[] ;\"'<>?,./\\ , nickname reverted to item id", nickname), null);
                    }
                    else
                    {
                        throw;
                    }
                }

            }
            else
            {
                // Any Overwrite value other than New leaves an existing folder unchanged.
                if (rule.Overwrite == ConfigBase.OverWrite.New)
                {
                    // assume the folder was already existing: we just update it
                    node.Name = name;
                    node.Metadata = metaData;
                    node.Comment = comment;
                    // The comment is always replaced, even by an empty string, while the nickname
                    // is replaced only when one was evaluated.
                    if (! String.IsNullOrEmpty(nickname))
                        node.Nickname = nickname;

                    try
                    {
                        _fDocManService.UpdateNode(ref _fDocManAuth, node);
                    }
                    catch (FaultException ex)
                    {
                        // Invalid Nickname could happen sometimes; revert to default nickname
                        // (empty) to avoid this file to be re-injected
                        if (ex.Message.Contains("Nicknames must be unique"))
                        {
                            // Only the uniqueness message is turned into a warning here; a fault
                            // about invalid nickname characters is rethrown.
                            Config.Warn(ErrorCode.Error, string.Format("DrareNo.ContentServer.Wrapper.CreateFolder. Invalid nickname '{0}': Nicknames must be unique, nickname reverted to item id", nickname), null);
                        }
                        else
                        {
                            throw;
                        }
                    }

                }
            }

            // make this folder the current context location for the next folder creation...
            ruleSet.Context.CurrentNode = node;
        }

        /// <summary>
        /// Fills name, comment and nickname from the rule, sets the counter, filename, filepath and
        /// extension variables, and evaluates each value as an expression over fields. A failed
        /// evaluation is logged and leaves the raw template text in place. A field labelled
        /// "comment" or "nickname" is used only when the rule-level value is empty or failed to
        /// evaluate.
        /// </summary>
        private void EvaluateFields(Config.Rule rule, Evaluator evaluator, Dictionary<string, string> fields, string file, ref string name, ref string comment, ref string nickname)
        {
            // An empty rule.Name keeps whatever default the caller passed in, such as "filename"
            // or "name".
            name = rule.Name.Length > 0 ? rule.Name : name;
            comment = rule.Comment;
            nickname = rule.Nickname;

            // setup the variables as required
            evaluator.Variables["counter"] = String.Format("{0}", rule.Counter);
            // For a file "in/a.pdf" filename is "a.pdf", and filepath is its absolute path
            // resolved against the current directory.
            evaluator.Variables["filename"] = String.IsNullOrEmpty(file) ? "" : Path.GetFileName(file);
            evaluator.Variables["filepath"] = String.IsNullOrEmpty(file) ? "" : Path.GetFullPath(file);
            evaluator.Variables["extension"] = String.IsNullOrEmpty(file) ? "" : GetFileExtension(file);

            try
            {
                name = evaluator.Evaluate(name, fields);
            }
            catch (Exception ex)
            {
                Logger.TraceException(ex);
            }
            var setCommentAttribute = true;
            try
            {
                if (comment.Length > 0)
                {
                    comment = evaluator.Evaluate(comment, fields);
                    // The flag is cleared only after the evaluation succeeds. An expression that
                    // throws leaves it true, so a "comment" field can still supply the value.
                    setCommentAttribute = false;
                }
            }
            catch (Exception ex)
            {
                Logger.TraceException(ex);
            }
            var setNicknameAttribute = true;
            try
            {
                if (nickname.Length > 0)
                {
                    nickname = evaluator.Evaluate(nickname, fields);
                    setNicknameAttribute = false;
                }
            }
            catch (Exception ex)
            {
                Logger.TraceException(ex);
            }

            // evaluate the expressions for the supplied fields...
            foreach (Field field in rule.Fields)
            {
                // Labels are matched exactly and with case. If several fields share a label, the
                // last one that evaluates wins.
                if (field.Label== "comment" && setCommentAttribute)
                {
                    // we first testdefined comment in the rule's fields.
                    // if not specified a `comment` index, the comment defined at rule level is used. If not defined either => empty comment.
                    try
                    {
                        comment = evaluator.Evaluate(field.Value, fields);
                    }
                    catch (Exception ex)
                    {
                        Logger.TraceException(ex);
                    }
                }
                if (field.Label == "nickname" && setNicknameAttribute)
                {
                    // we first testdefined comment in the rule's fields
                    // if not specified a `nickname` index, the comment defined at rule level is used. If not defined either => empty nickname.
                    try
                    {
                        nickname = evaluator.Evaluate(field.Value, fields);
                    }
                    catch (Exception ex)
                    {
                        Logger.TraceException(ex);
                    }
                }
            }
        }

        /// <summary>
        /// Searches for an eligible existing object with the context of a ruleset.
        /// </summary>
        /// <param name="rule">Rule containing some optional router parameters, dictating how to find existing content.</param>
        /// <param name="name">Will eventually be modified from ObjectId to the actual object name, and is returned by reference as such.</param>
        /// <returns>An existing content node matching various criterias, or NULL if it doesn't find one.</returns>
        DmRef.Node GetReferenceItem(Config.RuleSet ruleset, ref Config.Rule rule, ref string name)
        {
            // With no anchor, the name is looked up under the current context node and null is
            // returned when nothing matches, which leads to creation. With an anchor, a match is
            // required, so a missing item throws. A found item's real name replaces name, and the
            // context moves to that item.
            DmRef.Node node = null;
            if (String.IsNullOrEmpty(rule.Anchor))
            {
                // if no anchoring dictionary exist, add a value anchoring by name
                node = Find(ruleset.Context.CurrentNode, name);
                return node;
            }

            // The evaluated name is taken as a node id; a non-numeric name parses to 0.
            if (rule.Anchor == "ObjectId")
            {
                //try to retrieve the object from the id
                try
                {
                    int anchorNodeId;
                    int.TryParse(name, out anchorNodeId);
                    node = _fDocManService.GetNode(ref _fDocManAuth, anchorNodeId);
                }
                catch (Exception ex)
                {
                    Logger.TraceException(ex);
                    throw new Exception(String.Format("Item not found with {0} anchor: '{1}'", rule.Anchor, name));
                }
            }
            else if (rule.Anchor == "Nickname")
            {
                // The evaluated name is taken as a nickname.
                try
                {
                    node = _fDocManService.GetNodeByNickname(ref _fDocManAuth, name);
                }
                catch (Exception ex)
                {
                    Logger.TraceException(ex);
                    throw new Exception(String.Format("Item not found with {0} anchor: '{1}'", rule.Anchor, name));
                }
            }
            // Any other anchor value leaves node null and ends up here, so an unknown anchor
            // always throws.
            if (node == null)
            {
                throw new Exception(String.Format("Item not found with {0} anchor: '{1}'", rule.Anchor, name));
            }
            // The found name replaces the evaluated one, so later updates keep the item's real
            // name.
            name = node.Name;
            // Moving the context means that metadata is built from this item, and a folder rule
            // leaves it as the parent for the rules that follow.
            ruleset.Context.CurrentNode = node;
            return node;
        }

        // search a node by its name in the current context
        public DmRef.Node Find(DmRef.Node root, string name)
        {
            // root must not be null, so the context must hold a node, set by rule.Path or by an
            // earlier rule, before an unanchored lookup.
            return _fDocManService.GetNodeByName(ref _fDocManAuth, root.ID, name);
        }

        /// <summary>
        /// Sets the nickname and comment only when they are non-empty, and calls the service only
        /// if at least one of them changed, so two empty strings cost no request. Errors are logged
        /// and rethrown unchanged, which keeps the callers' FaultException handlers working.
        /// </summary>
        private void UpdateNode(DmRef.Node node, string comment, string nickname)
        {
            try
            {
                var updated = false;

                // maybe sending an empty nickname removes clears the property... so we avoid this situation
                if (!String.IsNullOrEmpty(nickname))
                {
                    node.Nickname = nickname;
                    updated = true;
                }
                // maybe also avoiding comment property to be reset...
                if (!String.IsNullOrEmpty(comment))
                {
                    node.Comment = comment;
                    updated = true;
                }

                if (updated)
                {
                    _fDocManService.UpdateNode(ref _fDocManAuth, node);
                }
            }
            catch (Exception ex)
            {
                Logger.TraceException(ex);
                throw;
            }
        }


        /// <summary>
        /// enumerate the fields and compute the metadata
        /// </summary>
        private DmRef.Metadata GetMetadata(DmRef.Node parent, Config.Rule rule, Evaluator evaluator, Dictionary<string, string> fields)
        {
            // Caches the attribute group chosen for each category id, so several fields of the
            // same category write into a single group.
            var groups = new SortedList();
             
            // When parent.Metadata is not null, this is the same object, so the context node's own
            // metadata is changed in place and returned.
            var parentMetadata = parent.Metadata ?? new DmRef.Metadata();

            // With no fields, the metadata goes back unchanged, or as a new empty object when the
            // parent had none.
            if (rule.Fields.Count > 0)
            {
                foreach (Field field in rule.Fields)
                {
                    // Comment and nickname are handled by EvaluateFields and are not stored as
                    // attributes.
                    if (field.Label == "comment" | field.Label == "nickname")
                        continue;

                    // A label such as "123.2.5", in the form GetIndexFields builds, gives category
                    // "123" and attribute "5"; the middle part is not used here. A label with
                    // fewer than three parts throws IndexOutOfRangeException.
                    var names = field.Label.Split('.');
                    var categoryId = names[0];    // Category Id
                    var attributeId = names[2];     // actual attribute Id

                    // retrieve the existing metadata of the category (during the process, it's possible
                    // that the same category be reused several times)
                    DmRef.AttributeGroup currentAttributeGroup;
                    try
                    {
                        // The non-generic SortedList indexer returns null for a missing key, which
                        // makes the lookup below run the first time a category is met.
                        currentAttributeGroup = (DmRef.AttributeGroup)groups[categoryId];
                    }
                    catch (Exception ex)
                    {
                        currentAttributeGroup = null;
                        Logger.TraceException(ex);
                    }
                    if (currentAttributeGroup == null)
                    {
                        // the category may already exists with several children attributes filled
                        // in that case we need to copy the values
                        DmRef.AttributeGroup existingAttributeGroup = null;

                        // As of CS Version 16 we cannot use the template gathered by GetMetadata() call, but 
                        // need to create a new object with the same type, and copy historical values to it...
                        
                        // we will not create secondary category! or attribute with non-compatible type (!= existing metadata)

                        // retrieve the version number of the category
                        int nodeId;
                        // A non-numeric category part parses to 0. categoryVersion joins the id
                        // and version, as in "123.2".
                        int.TryParse(categoryId, out nodeId);
                        var categoryNode = _fDocManService.GetNode(ref _fDocManAuth, nodeId);
                        var categoryVersion = String.Format("{0}.{1}", categoryNode.ID, categoryNode.VersionInfo.VersionNum);

                        // check through all existing categories the ones already present on the item
                        if (parentMetadata.AttributeGroups != null)
                        {
                            foreach (var parentGroup in parentMetadata.AttributeGroups)
                            {
                                var aggrKeys = parentGroup.Key.Split('.');
                                // Groups are matched on the category id alone. A version mismatch
                                // only logs a warning and the group is still used, and if several
                                // groups match, the last one wins.
                                if (aggrKeys[0] == categoryNode.ID.ToString())
                                {
                                    // category already exists at the top list of metadata bound to the item
                                    existingAttributeGroup = parentGroup;

                                    if (aggrKeys[1] != categoryNode.VersionInfo.VersionNum.ToString())
                                    {
                                        Config.Warn(ErrorCode.Error, string.Format("Category '{0}' from rule is found on the object but has not the correct version: {1}", aggrKeys[0], aggrKeys[1]), null);
                                    }
                                }
                            }
                        }
                        // When the item does not yet carry the category, a fresh template is
                        // fetched and appended to the item's group array.
                        if (existingAttributeGroup == null)
                        {
                            // the category does not exists on the item,
                            // so we need to copy the template the the targetted category,
                            // add it to the list of categories on the item
                            existingAttributeGroup = _fDocManService.GetAttributeGroupTemplate(ref _fDocManAuth, "Category", categoryVersion);
                            var attributeGroups = parentMetadata.AttributeGroups;
                            var length = attributeGroups?.Length ?? 0;
                            // Array.Resize also works on a null array: with no groups, a one-slot
                            // array is created and the template goes in slot 0; with 2 groups, it
                            // goes in slot 2.
                            Array.Resize(ref attributeGroups, length + 1);
                            attributeGroups[length] = existingAttributeGroup;
                            parentMetadata.AttributeGroups = attributeGroups;
                        }
                        
                        // change the current Attribute Group ID
                        groups.Add(categoryId, existingAttributeGroup);
                        currentAttributeGroup = existingAttributeGroup;
                    }
                    
                    // Only the value whose key equals the group key, a dot and the attribute id is
                    // filled in: group "123.2" with attribute "5" matches key "123.2.5".
                    if (currentAttributeGroup != null) foreach (var attributeValue in currentAttributeGroup.Values)
                    {
                        if (attributeValue.Key != string.Format("{0}.{1}", currentAttributeGroup.Key, attributeId))
                            continue;

                        // convert the field to a list of values:
                        var fieldType = attributeValue.GetType().Name;

                        // evaluate the expressions...
                        string fieldValue = null;
                        // A failed evaluation gives null, and that attribute keeps the values it
                        // already had.
                        try
                        {
                            fieldValue = evaluator.Evaluate(field.Value, fields);
                        }
                        catch (Exception ex)
                        {
                            Logger.TraceException(ex);
                        }
                        
                        // treat evaluator errors as no result: we do not want to treat empty string as a 
                        // value to inject
                        if (fieldValue == null)
                        {
                            continue;
                        }

                        // accept multiple input values
                        var values = fieldValue.Split(';');
                        // The evaluated text is split on ';', so "a;b" gives two values, and j is
                        // the slot each one goes into.
                        var j = 0;
                        foreach (var value in values)
                        {
                            switch (fieldType.ToLower())
                            {
                                case "stringvalue":
                                    var stringAttribute = (StringValue)attributeValue;
                                    // A new array is allocated only when the count differs, so
                                    // earlier values are dropped; with the same count they are
                                    // overwritten in place.
                                    if (stringAttribute.Values == null || stringAttribute.Values.Length != values.Length)
                                    {
                                        // A Values array is allocated when none exists or its size
                                        // differs, sized to the number of values given.
                                        stringAttribute.Values = new String[values.Length];
                                    }
                                    var stringValue = value;
                                    // Empty parts are stored as null, so "a;;b" becomes a, null,
                                    // b.
                                    if (stringValue.Length == 0)
                                    {
                                        stringAttribute.Values[j] = null;
                                    }
                                    else
                                    {
                                        stringAttribute.Values[j] = stringValue;
                                    }
                                    break;
                                case "booleanvalue":
                                    var boolAttribute = (BooleanValue)attributeValue;
                                    if (boolAttribute.Values == null || boolAttribute.Values.Length != values.Length)
                                    {
                                        boolAttribute.Values = new bool?[values.Length];
                                    }
                                    bool boolValue;
                                    // Any part other than "true" or "false" (in any casing)
                                    // throws, and the message shows the whole field value.
                                    if (Boolean.TryParse(value, out boolValue))
                                    {
                                        boolAttribute.Values[j] = boolValue;
                                    }
                                    else
                                    {
                                        throw new Exception(String.Format("Invalid boolean property value: {0}", fieldValue));
                                    }
                                    break;
                                case "integervalue":
                                    var intAttribute = (IntegerValue)attributeValue;
                                    if (intAttribute.Values == null || intAttribute.Values.Length != values.Length)
                                    {
                                        intAttribute.Values = new int?[values.Length];
                                    }
                                    int intValue;
                                    // Parsing uses the current culture, as does the real-number
                                    // case below, so separators follow the machine's regional
                                    // settings.
                                    if (int.TryParse(value, out intValue))
                                    {
                                        intAttribute.Values[j] = intValue;
                                    }
                                    else
                                    {
                                        throw new Exception(String.Format("Invalid integer property value: {0}", fieldValue));
                                    }
                                    break;
                                case "realvalue":
                                    var realAttribute = (RealValue)attributeValue;
                                    if (realAttribute.Values == null || realAttribute.Values.Length != values.Length)
                                    {
                                        realAttribute.Values = new double?[values.Length];
                                    }

                                    double floatValue;
                                    if (double.TryParse(value, out floatValue))
                                    {
                                        // note: stored as double since soap element limitation
                                        realAttribute.Values[j] = floatValue;
                                    }
                                    else
                                    {
                                        throw new Exception(String.Format("Invalid real property value: {0}", fieldValue));
                                    }
                                    break;
                                case "datevalue":
                                    // Each part is turned into a date on its own by
                                    // Tools.CreateDateTime, one per slot.
                                    var dateAttribute = (DateValue)attributeValue;
                                    if (dateAttribute.Values == null || dateAttribute.Values.Length != values.Length)
                                    {
                                        dateAttribute.Values = new DateTime?[values.Length];
                                    }
                                    // Each individual part is converted on its own.
                                    dateAttribute.Values[j] = Tools.CreateDateTime(value);
                                    break;
                                default:
                                    // Value types with no case above stop the whole run with an
                                    // exception.
                                    throw new Exception(String.Format("Attribute type is not supported: {0}", fieldType));
                            }

                            j++;
                        }
                        // Only the first matching value is filled for each field.
                        break;
                    }
                }
            }
            // The same object that came from the parent, or a new one, now holds the updated
            // groups.
            return parentMetadata;
        }

#endregion

        /// <summary>
        /// Holds one mutable node reference.
        /// </summary>
        public class Context
        {
            public DmRef.Node CurrentNode;
        }
    }
}
