// Stand-in for the content server's three web services (Authentication.svc,
// DocumentManagement.svc, ContentService.svc; data-contract messages, text or MTOM requests),
// which cannot be had here: sign-in with a token, the enterprise and personal workspaces,
// folders and documents with versions, comments, nicknames and category attributes, and uploads
// into a document or version context. Users and categories are given by the code starting it;
// everything else is kept in memory.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Xml;
using System.Xml.Linq;

namespace SoapServers
{
    public class ContentServer : SoapServer
    {
        private static readonly XNamespace AuthNs = "urn:contentserver:authentication";
        private static readonly XNamespace DmNs = "urn:contentserver:documentmanagement";
        private static readonly XNamespace CsNs = "urn:contentserver:content";
        private static readonly XNamespace Arrays = "http://schemas.microsoft.com/2003/10/Serialization/Arrays";
        // Arrays of nullable values name their items in this namespace.
        private static readonly XNamespace SystemNs = "http://schemas.datacontract.org/2004/07/System";
        private static readonly XNamespace Xsi = "http://www.w3.org/2001/XMLSchema-instance";

        public class AttributeDefinition
        {
            public int Id;
            public string DisplayName, Type, Kind;
            public bool Required;
            public int MaxValues = 1;
            public List<string> ValidValues = new List<string>();
        }

        /// <summary>
        /// Values of one category on a node: key "category.version", value key "category.version.attribute".
        /// </summary>
        public class AttributeGroup
        {
            public string Key, Type = "Category";
            public List<(string Key, string Kind, List<string> Values)> Values = new List<(string, string, List<string>)>();
        }

        public class Version
        {
            public string FileName;
            public byte[] Content;
        }

        public class CsNode
        {
            public int Id, ParentId;
            public string Name, Type, Comment, Nickname;
            public long CategoryVersion = 1;
            public List<AttributeGroup> Metadata = new List<AttributeGroup>();
            public List<AttributeDefinition> Attributes = new List<AttributeDefinition>();
            public List<Version> Versions = new List<Version>();
        }

        private class UploadContext
        {
            public int ParentId, NodeId;
            public string Name, Comment;
            public List<AttributeGroup> Metadata;
        }

        private readonly Dictionary<string, string> _users = new Dictionary<string, string>();
        private readonly Dictionary<string, int> _personal = new Dictionary<string, int>();
        private readonly Dictionary<string, string> _tokens = new Dictionary<string, string>();
        private readonly Dictionary<string, UploadContext> _contexts = new Dictionary<string, UploadContext>();
        private int _nextId = 2000;

        public Dictionary<int, CsNode> Nodes { get; } = new Dictionary<int, CsNode>();

        public int EnterpriseId { get; }

        public ContentServer(int port = 0) : base(port)
        {
            EnterpriseId = Add(new CsNode { ParentId = -1, Name = "Enterprise", Type = "EnterpriseWS" }).Id;
        }

        private CsNode Add(CsNode node)
        {
            node.Id = _nextId++;
            Nodes[node.Id] = node;
            return node;
        }

        public void AddUser(string name, string password)
        {
            lock (Sync)
            {
                _users[name] = password;
                _personal[name] = Add(new CsNode { ParentId = -1, Name = name + " Home", Type = "PersonalWS" }).Id;
            }
        }

        /// <summary>
        /// Adds a category; attributes are given as "display name:type[:required][:multi][:a|b|c]"
        /// with types String, MultiLine, Integer, Date, Boolean, Real.
        /// </summary>
        public CsNode AddCategory(string name, params string[] attributes)
        {
            lock (Sync)
            {
                var category = Add(new CsNode { ParentId = -1, Name = name, Type = "Category" });
                var id = 2;
                foreach (var spec in attributes.Select(a => a.Split(':')))
                {
                    var kind = spec[1] == "MultiLine" ? "MultiLineAttribute" : spec[1] == "Boolean" || spec[1] == "Real" ? "Attribute" : spec[1] + "Attribute";
                    var definition = new AttributeDefinition
                    {
                        Id = id++, DisplayName = spec[0], Type = spec[1] == "MultiLine" ? "String" : spec[1], Kind = kind,
                        Required = spec.Contains("required"), MaxValues = spec.Contains("multi") ? 10 : 1
                    };
                    var list = spec.Skip(2).FirstOrDefault(s => s.Contains("|"));
                    if (list != null) definition.ValidValues.AddRange(list.Split('|'));
                    category.Attributes.Add(definition);
                }
                return category;
            }
        }

        /// <summary>
        /// Adds a folder carrying the given categories (with no values yet).
        /// </summary>
        public CsNode AddFolder(int parentId, string name, params int[] categories)
        {
            lock (Sync)
            {
                var folder = Add(new CsNode { ParentId = parentId, Name = name, Type = "Folder" });
                folder.Metadata.AddRange(categories.Select(c => Template(Nodes[c])));
                return folder;
            }
        }

        private static string KeyOf(CsNode category) => $"{category.Id}.{category.CategoryVersion}";

        private static AttributeGroup Template(CsNode category)
        {
            var group = new AttributeGroup { Key = KeyOf(category) };
            foreach (var a in category.Attributes)
            {
                var kind = a.Type == "String" ? "StringValue" : a.Type + "Value";
                group.Values.Add(($"{group.Key}.{a.Id}", kind, new List<string>()));
            }
            return group;
        }

        private CsNode Category(string key)
        {
            var parts = (key ?? "").Split('.');
            if (parts.Length < 2 || !int.TryParse(parts[0], out var id) || !Nodes.TryGetValue(id, out var category) || category.Type != "Category" || parts[1] != category.CategoryVersion.ToString())
            {
                throw new SoapFault("Client", $"Unknown category {key}");
            }
            return category;
        }

        protected override XElement Handle(string path, XElement request, XElement header, HttpListenerContext context)
        {
            var op = request.Name.LocalName;
            if (op == "AuthenticateUser")
            {
                var user = Value(request, "userName") ?? "";
                if (!_users.TryGetValue(user, out var password) || password != Value(request, "userPassword")) throw new SoapFault("Client", "Invalid username/password specified.");
                var token = Guid.NewGuid().ToString("N");
                _tokens[token] = user;
                return new XElement(AuthNs + "AuthenticateUserResponse", new XElement(AuthNs + "AuthenticateUserResult", token));
            }

            if (request.Name.Namespace == CsNs || op == "Envelope")
            {
                return Upload(request, header);
            }

            var auth = Value(Child(request, "OTAuthentication"), "AuthenticationToken") ?? "";
            if (!_tokens.TryGetValue(auth, out var userName)) throw new SoapFault("Client", "Your session has timed-out.");
            var result = Dm(op, request, userName);
            return new XElement(DmNs + (op + "Response"), new XAttribute(XNamespace.Xmlns + "d", DmNs.NamespaceName), new XAttribute(XNamespace.Xmlns + "i", Xsi.NamespaceName),
                op == "UpdateNode" ? null : new XElement(DmNs + (op + "Result"), result),
                new XElement(DmNs + "OTAuthentication", new XElement(DmNs + "AuthenticationToken", auth)));
        }

        private object Dm(string op, XElement request, string userName)
        {
            switch (op)
            {
                case "GetNode":
                    return NodeContent(Nodes.TryGetValue(int.Parse(Value(request, "ID")), out var node) ? node : null);
                case "GetRootNode":
                    var root = Value(request, "rootName") == "PersonalWS" ? Nodes[_personal[userName]] : Nodes[EnterpriseId];
                    return NodeContent(root);
                case "ListNodes":
                    var parentId = int.Parse(Value(request, "parentID"));
                    return Nodes.Values.Where(n => n.ParentId == parentId && n.ParentId != -1).OrderBy(n => n.Id).Select(n => new XElement(DmNs + "Node", NodeContent(n)));
                case "GetNodeByName":
                    parentId = int.Parse(Value(request, "parentID"));
                    return NodeContent(Nodes.Values.FirstOrDefault(n => n.ParentId == parentId && n.Name == Value(request, "name")));
                case "GetNodeByNickname":
                    var nickname = Value(request, "nickname");
                    return NodeContent(Nodes.Values.FirstOrDefault(n => !string.IsNullOrEmpty(nickname) && n.Nickname == nickname));
                case "UpdateNode":
                {
                    var sent = Child(request, "node");
                    if (!Nodes.TryGetValue(int.Parse(Value(sent, "ID")), out node)) throw new SoapFault("Client", "Node not found");
                    var name = Value(sent, "Name");
                    if (string.IsNullOrEmpty(name) || Nodes.Values.Any(n => n != node && n.ParentId == node.ParentId && n.Name == name)) throw new SoapFault("Client", $"An item with the name '{name}' already exists.");
                    var newNickname = Nil(sent, "Nickname") ? null : Value(sent, "Nickname");
                    if (!string.IsNullOrEmpty(newNickname) && newNickname != node.Nickname)
                    {
                        if (newNickname.IndexOfAny("!%()-{}[] ;\"'<>?,./\\".ToCharArray()) >= 0) throw new SoapFault("Client", "The nickname cannot contain the following characters: !%()-{}[] ;\"'<>?,./\\");
                        if (Nodes.Values.Any(n => n.Nickname == newNickname)) throw new SoapFault("Client", "Nicknames must be unique.");
                    }
                    node.Name = name;
                    node.Comment = Nil(sent, "Comment") ? null : Value(sent, "Comment");
                    node.Nickname = newNickname;
                    if (!Nil(sent, "Metadata")) node.Metadata = ReadMetadata(Child(sent, "Metadata"));
                    return null;
                }
                case "CreateFolder":
                {
                    var parent = Container(int.Parse(Value(request, "parentID")));
                    var name = Value(request, "name");
                    Unique(parent.Id, name);
                    var folder = Add(new CsNode { ParentId = parent.Id, Name = name, Type = "Folder", Comment = Value(request, "comment"), Metadata = ReadMetadata(Child(request, "metadata")) });
                    return NodeContent(folder);
                }
                case "CreateDocumentContext":
                {
                    var parent = Container(int.Parse(Value(request, "parentID")));
                    var name = Value(request, "name");
                    Unique(parent.Id, name);
                    var key = Guid.NewGuid().ToString("N");
                    _contexts[key] = new UploadContext { ParentId = parent.Id, Name = name, Comment = Value(request, "comment"), Metadata = ReadMetadata(Child(request, "metadata")) };
                    return key;
                }
                case "AddVersionContext":
                {
                    if (!Nodes.TryGetValue(int.Parse(Value(request, "ID")), out node) || node.Type != "Document") throw new SoapFault("Client", "Not a document");
                    var key = Guid.NewGuid().ToString("N");
                    _contexts[key] = new UploadContext { NodeId = node.Id, Metadata = ReadMetadata(Child(request, "metadata")) };
                    return key;
                }
                case "GetCategoryDefinitions":
                    return Child(request, "categoryIDs").Elements().Select(e => new XElement(DmNs + "AttributeGroupDefinition", Definition(Category(Nodes.TryGetValue(int.Parse(e.Value), out var c) ? KeyOf(c) : e.Value))));
                case "GetCategoryDefinition":
                    return Definition(Category(Nodes.TryGetValue(int.Parse(Value(request, "categoryID")), out var cat) ? KeyOf(cat) : ""));
                case "GetAttributeGroupDefinition":
                    return Definition(Category(Value(request, "key")));
                case "GetAttributeGroupTemplate":
                    return GroupContent(Template(Category(Value(request, "key"))));
                default:
                    throw new SoapFault("Client", $"Unknown operation {op}");
            }
        }

        private XElement Upload(XElement request, XElement header)
        {
            var auth = Value(Child(header, "OTAuthentication"), "AuthenticationToken") ?? "";
            if (!_tokens.ContainsKey(auth)) throw new SoapFault("Client", "Your session has timed-out.");
            var key = Value(header, "contextID") ?? "";
            if (!_contexts.TryGetValue(key, out var upload)) throw new SoapFault("Client", "Invalid upload context");
            _contexts.Remove(key);
            var version = new Version { FileName = Value(Child(header, "fileAtts"), "FileName"), Content = Convert.FromBase64String(request.Value) };
            CsNode document;
            if (upload.NodeId != 0)
            {
                document = Nodes[upload.NodeId];
                document.Metadata = upload.Metadata;
            }
            else
            {
                Unique(upload.ParentId, upload.Name);
                document = Add(new CsNode { ParentId = upload.ParentId, Name = upload.Name, Type = "Document", Comment = upload.Comment, Metadata = upload.Metadata });
            }
            document.Versions.Add(version);
            return new XElement(CsNs + "UploadContentResponse", new XElement(CsNs + "UploadContentResult", document.Id));
        }

        public override string ToString() => BaseUrl;

        protected override IEnumerable<XElement> ReplyHeaders() => Enumerable.Empty<XElement>();

        private CsNode Container(int id)
        {
            if (!Nodes.TryGetValue(id, out var node) || (node.Type != "Folder" && !node.Type.EndsWith("WS"))) throw new SoapFault("Client", $"Not a container: {id}");
            return node;
        }

        private void Unique(int parentId, string name)
        {
            if (string.IsNullOrEmpty(name)) throw new SoapFault("Client", "A name is required.");
            if (Nodes.Values.Any(n => n.ParentId == parentId && n.Name == name)) throw new SoapFault("Client", $"An item with the name '{name}' already exists.");
        }

        private static bool Nil(XElement parent, string name) => (string)Child(parent, name)?.Attribute(Xsi + "nil") == "true";

        private List<AttributeGroup> ReadMetadata(XElement metadata)
        {
            var groups = new List<AttributeGroup>();
            foreach (var g in Child(metadata, "AttributeGroups")?.Elements() ?? Enumerable.Empty<XElement>())
            {
                var group = new AttributeGroup { Key = Value(g, "Key"), Type = Value(g, "Type") };
                var category = Category(group.Key);
                foreach (var v in Child(g, "Values")?.Elements() ?? Enumerable.Empty<XElement>())
                {
                    var kind = ((string)v.Attribute(Xsi + "type") ?? "").Split(':').Last();
                    var values = Child(v, "Values")?.Elements().Select(e => (string)e.Attribute(Xsi + "nil") == "true" ? null : e.Value).ToList() ?? new List<string>();
                    var attributeId = Value(v, "Key").Split('.').Last();
                    var definition = category.Attributes.FirstOrDefault(a => a.Id.ToString() == attributeId) ?? throw new SoapFault("Client", $"Unknown attribute {Value(v, "Key")}");
                    if (values.Count(x => x != null) > definition.MaxValues) throw new SoapFault("Client", $"Too many values for {definition.DisplayName}");
                    if (definition.ValidValues.Count > 0 && values.Any(x => x != null && !definition.ValidValues.Contains(x))) throw new SoapFault("Client", $"Invalid value for {definition.DisplayName}");
                    group.Values.Add((Value(v, "Key"), kind, values));
                }
                groups.Add(group);
            }
            return groups;
        }

        private static XElement E(string name, object content) => new XElement(DmNs + name, content);

        private static XElement NilE(string name) => new XElement(DmNs + name, new XAttribute(Xsi + "nil", "true"));

        private static object GroupContent(AttributeGroup g)
        {
            return new object[]
            {
                E("Key", g.Key), E("Type", g.Type),
                E("Values", g.Values.Select(v => new XElement(DmNs + "DataValue", new XAttribute(Xsi + "type", "d:" + v.Kind),
                    E("Key", v.Key),
                    v.Values.Count == 0 ? NilE("Values") : E("Values", v.Values.Select(x => x == null
                        ? new XElement((v.Kind == "StringValue" ? Arrays : SystemNs) + ItemName(v.Kind), new XAttribute(Xsi + "nil", "true"))
                        : new XElement((v.Kind == "StringValue" ? Arrays : SystemNs) + ItemName(v.Kind), x))))))
            };
        }

        private static string ItemName(string kind)
        {
            switch (kind)
            {
                case "BooleanValue": return "boolean";
                case "IntegerValue": return "int";
                case "RealValue": return "double";
                case "DateValue": return "dateTime";
                default: return "string";
            }
        }

        /// <summary>
        /// A node's members in the order the serializer reads them; null for no node.
        /// </summary>
        private static object NodeContent(CsNode n)
        {
            if (n == null) return new XAttribute(Xsi + "nil", "true");
            return new object[]
            {
                n.Comment == null ? NilE("Comment") : E("Comment", n.Comment),
                E("ID", n.Id),
                E("Metadata", E("AttributeGroups", n.Metadata.Select(g => new XElement(DmNs + "AttributeGroup", GroupContent(g))))),
                E("Name", n.Name),
                n.Nickname == null ? NilE("Nickname") : E("Nickname", n.Nickname),
                E("ParentID", n.ParentId),
                E("Type", n.Type),
                E("VersionInfo", E("VersionNum", n.Type == "Category" ? n.CategoryVersion : n.Versions.Count))
            };
        }

        private static object Definition(CsNode category)
        {
            var key = KeyOf(category);
            return new object[]
            {
                E("Attributes", category.Attributes.Select(a => new XElement(DmNs + "Attribute", a.Kind == "Attribute" ? null : new XAttribute(Xsi + "type", "d:" + a.Kind),
                    E("DisplayName", a.DisplayName), E("ID", a.Id), E("Key", $"{key}.{a.Id}"), E("MaxValues", a.MaxValues),
                    E("Required", a.Required ? "true" : "false"), E("Type", a.Type),
                    a.Kind == "StringAttribute" || a.Kind == "MultiLineAttribute" || a.Kind == "IntegerAttribute" || a.Kind == "DateAttribute"
                        ? (a.ValidValues.Count == 0 ? NilE("ValidValues") : E("ValidValues", a.ValidValues.Select(v => new XElement(Arrays + (a.Kind == "IntegerAttribute" ? "long" : a.Kind == "DateAttribute" ? "dateTime" : "string"), v))))
                        : null))),
                E("DisplayName", category.Name), E("ID", category.Id), E("Key", key)
            };
        }
    }
}
