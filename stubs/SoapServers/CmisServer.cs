// Stand-in for a CMIS repository's web services (repository, object, navigation, versioning
// and discovery services; data-contract messages, text encoding), which cannot be had here.
// Requests carry a WS-Security username token and timestamp; a timestamp off the server clock
// by more than five minutes is refused as expired, and every answer carries the server's time.
// Repositories, types and users are given by the code starting it; folders and documents
// (properties, content, versions) are kept in memory.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using System.Xml.Linq;

namespace SoapServers
{
    public class CmisServer : SoapServer
    {
        private static readonly XNamespace Ns = "http://docs.oasis-open.org/ns/cmis/ws/200908/";
        private static readonly XNamespace Arrays = "http://schemas.microsoft.com/2003/10/Serialization/Arrays";
        private static readonly XNamespace Xsi = "http://www.w3.org/2001/XMLSchema-instance";
        private static readonly XNamespace Wsse = "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-secext-1.0.xsd";
        private static readonly XNamespace Wsu = "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd";

        public class PropertyDefinition
        {
            public string Id, DisplayName, Type = "string", Cardinality = "single", Updatability = "readwrite";
            public bool Required;
        }

        public class TypeDefinition
        {
            public string Id, DisplayName, BaseId, ParentId;
            public bool Creatable = true, Queryable = true;
            public List<PropertyDefinition> Properties = new List<PropertyDefinition>();
        }

        public class Property
        {
            public string Kind;
            public List<string> Values = new List<string>();
        }

        public class CmisObject
        {
            public string Id, TypeId, BaseId, Name, ParentId, MimeType, FileName, CheckedOutAs;
            public int Version = 1;
            public byte[] Content;
            public Dictionary<string, Property> Properties = new Dictionary<string, Property>();
        }

        public class Repository
        {
            public string Id, Name, RootId;
            public bool CanGetDescendants = true;
            public Dictionary<string, TypeDefinition> Types = new Dictionary<string, TypeDefinition>();
            public Dictionary<string, CmisObject> Objects = new Dictionary<string, CmisObject>();
            internal int NextId;

            /// <summary>
            /// Adds a type below <paramref name="parentId"/>; properties are given as
            /// "id:display name:type[:required][:multi]" (types string, integer, decimal, datetime,
            /// boolean, id).
            /// </summary>
            public TypeDefinition AddType(string id, string displayName, string parentId, params string[] properties)
            {
                var parent = Types[parentId];
                var type = new TypeDefinition { Id = id, DisplayName = displayName, ParentId = parentId, BaseId = parent.BaseId };
                type.Properties.AddRange(parent.Properties);
                foreach (var p in properties.Select(p => p.Split(':')))
                {
                    type.Properties.Add(new PropertyDefinition { Id = p[0] + ":" + p[1], DisplayName = p[2], Type = p[3], Required = p.Contains("required"), Cardinality = p.Contains("multi") ? "multi" : "single" });
                }
                Types[id] = type;
                return type;
            }

            public CmisObject Find(string path)
            {
                var current = Objects[RootId];
                foreach (var segment in path.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    current = Objects.Values.FirstOrDefault(o => o.ParentId == current.Id && o.Name == segment);
                    if (current == null) return null;
                }
                return current;
            }
        }

        private readonly Dictionary<string, string> _users = new Dictionary<string, string>();
        private readonly List<Repository> _repositories = new List<Repository>();

        /// <summary>
        /// How far the server's clock is ahead of this machine's.
        /// </summary>
        public TimeSpan ClockOffset { get; set; }

        public CmisServer(int port = 0) : base(port)
        {
        }

        private DateTime Now => DateTime.UtcNow + ClockOffset;

        public void AddUser(string name, string password)
        {
            lock (Sync) _users[name] = password;
        }

        /// <summary>
        /// Adds a repository with the base types cmis:document and cmis:folder and a root folder.
        /// </summary>
        public Repository AddRepository(string id, string name)
        {
            var repository = new Repository { Id = id, Name = name };
            var common = new[]
            {
                new PropertyDefinition { Id = "cmis:name", DisplayName = "Name", Required = true },
                new PropertyDefinition { Id = "cmis:objectId", DisplayName = "Object Id", Type = "id", Updatability = "readonly" },
                new PropertyDefinition { Id = "cmis:objectTypeId", DisplayName = "Object Type Id", Type = "id", Updatability = "oncreate", Required = true },
                new PropertyDefinition { Id = "cmis:baseTypeId", DisplayName = "Base Type Id", Type = "id", Updatability = "readonly" },
                new PropertyDefinition { Id = "cmis:creationDate", DisplayName = "Creation Date", Type = "datetime", Updatability = "readonly" }
            };
            var document = new TypeDefinition { Id = "cmis:document", DisplayName = "Document", BaseId = "cmis:document" };
            document.Properties.AddRange(common);
            document.Properties.Add(new PropertyDefinition { Id = "cmis:contentStreamLength", DisplayName = "Content Stream Length", Type = "integer", Updatability = "readonly" });
            document.Properties.Add(new PropertyDefinition { Id = "cmis:contentStreamMimeType", DisplayName = "Mime Type", Updatability = "readonly" });
            document.Properties.Add(new PropertyDefinition { Id = "cmis:versionLabel", DisplayName = "Version Label", Updatability = "readonly" });
            var folder = new TypeDefinition { Id = "cmis:folder", DisplayName = "Folder", BaseId = "cmis:folder" };
            folder.Properties.AddRange(common);
            folder.Properties.Add(new PropertyDefinition { Id = "cmis:path", DisplayName = "Path", Updatability = "readonly" });
            repository.Types[document.Id] = document;
            repository.Types[folder.Id] = folder;
            var root = new CmisObject { Id = "100", TypeId = "cmis:folder", BaseId = "cmis:folder", Name = "" };
            repository.Objects[root.Id] = root;
            repository.RootId = root.Id;
            repository.NextId = 101;
            lock (Sync) _repositories.Add(repository);
            return repository;
        }

        protected override IEnumerable<XElement> ReplyHeaders()
        {
            yield return new XElement(Wsse + "Security", new XAttribute(XNamespace.Xmlns + "wsse", Wsse.NamespaceName), new XAttribute(XNamespace.Xmlns + "wsu", Wsu.NamespaceName),
                new XElement(Wsu + "Timestamp", new XElement(Wsu + "Created", XmlConvert.ToString(Now, "yyyy-MM-ddTHH:mm:ss.fffZ"))));
        }

        private void Authenticate(XElement header)
        {
            var security = header?.Element(Wsse + "Security");
            var created = security?.Element(Wsu + "Timestamp")?.Element(Wsu + "Created")?.Value;
            if (created == null || (XmlConvert.ToDateTime(created, XmlDateTimeSerializationMode.Utc) - Now).Duration() > TimeSpan.FromMinutes(5))
            {
                throw new SoapFault("MessageExpired", "The message has expired") { CodeNamespace = Wsse.NamespaceName };
            }
            var token = security.Element(Wsse + "UsernameToken");
            var user = token?.Element(Wsse + "Username")?.Value ?? "";
            var password = token?.Element(Wsse + "Password");
            if (password == null || !_users.TryGetValue(user, out var expected)) throw new SoapFault("Server", "Authentication failed");
            var valid = (string)password.Attribute("Type") == null || ((string)password.Attribute("Type")).EndsWith("#PasswordText")
                ? password.Value == expected
                : password.Value == Digest(token.Element(Wsse + "Nonce")?.Value, token.Element(Wsu + "Created")?.Value, expected);
            if (!valid) throw new SoapFault("Server", "Authentication failed");
        }

        private static string Digest(string nonce, string created, string password)
        {
            var n = Convert.FromBase64String(nonce ?? "");
            var text = Encoding.UTF8.GetBytes((created ?? "") + password);
            using (var sha1 = SHA1.Create()) return Convert.ToBase64String(sha1.ComputeHash(n.Concat(text).ToArray()));
        }

        private static SoapFault CmisFault(string type, string message)
        {
            return new SoapFault("Server", message) { Detail = new XElement(Ns + "cmisFault", new XElement(Ns + "type", type), new XElement(Ns + "code", 0), new XElement(Ns + "message", message)) };
        }

        /// <summary>
        /// Text of a parameter; null when absent or nil.
        /// </summary>
        private static string Str(XElement parent, string name)
        {
            var element = Child(parent, name);
            return element == null || (string)element.Attribute(Xsi + "nil") == "true" ? null : element.Value;
        }

        private static bool Bool(XElement parent, string name) => Str(parent, name) == "true";

        private static int Int(XElement parent, string name, int fallback) => int.TryParse(Str(parent, name), out var value) ? value : fallback;

        /// <summary>
        /// An element with data-contract members, written in the order the serializer reads them
        /// (ordinal order of the names).
        /// </summary>
        private static XElement Dc(XName name, params (string Name, object Content)[] members)
        {
            return new XElement(name, members.Where(m => m.Content != null).OrderBy(m => m.Name, StringComparer.Ordinal).Select(m => new XElement(Ns + m.Name, m.Content)));
        }

        private static string B(bool value) => value ? "true" : "false";

        protected override XElement Handle(string path, XElement request, XElement header, HttpListenerContext context)
        {
            Authenticate(header);
            var op = request.Name.LocalName;
            if (op == "getRepositories")
            {
                return Answer(op, _repositories.Select(r => Dc(Ns + "cmisRepositoryEntryType", ("repositoryId", r.Id), ("repositoryName", r.Name))));
            }

            var repository = _repositories.FirstOrDefault(r => r.Id == Str(request, "repositoryId")) ?? throw CmisFault("invalidArgument", "Unknown repository");
            switch (op)
            {
                case "getRepositoryInfo":
                    return Answer(op, ("capabilities", Dc(Ns + "capabilities", ("capabilityGetDescendants", B(repository.CanGetDescendants))).Elements()),
                        ("repositoryId", repository.Id), ("repositoryName", repository.Name), ("rootFolderId", repository.RootId));
                case "getTypeChildren":
                {
                    var typeId = Str(request, "typeId");
                    var children = repository.Types.Values.Where(t => t.ParentId == typeId).ToList();
                    var skip = Int(request, "skipCount", 0);
                    var max = Int(request, "maxItems", 100);
                    var includeProperties = Bool(request, "includePropertyDefinitions");
                    return Answer(op, ("hasMoreItems", B(children.Count > skip + max)),
                        ("types", children.Skip(skip).Take(max).Select(t => TypeElement(Ns + "cmisTypeDefinitionType", t, includeProperties))));
                }
                case "getTypeDescendants":
                    return Answer(op, Descendants(repository, Str(request, "typeId"), Int(request, "depth", -1), Bool(request, "includePropertyDefinitions")));
                case "getTypeDefinition":
                    if (!repository.Types.TryGetValue(Str(request, "typeId") ?? "", out var definition)) throw CmisFault("objectNotFound", "Unknown type");
                    return Answer(op, TypeElement(Ns + "getTypeDefinitionResult", definition, true).Elements());
                case "getObjectByPath":
                    return Answer(op, ObjectElement(Ns + "getObjectByPathResult", repository, repository.Find(Str(request, "path") ?? "") ?? throw CmisFault("objectNotFound", "No such path"),
                        Str(request, "filter"), Bool(request, "includeAllowableActions")).Elements());
                case "getObject":
                    return Answer(op, ObjectElement(Ns + "getObjectResult", repository, Get(repository, Str(request, "objectId")), Str(request, "filter"), Bool(request, "includeAllowableActions")).Elements());
                case "getProperties":
                    return Answer(op, PropertiesElement(Ns + "getPropertiesResult", repository, Get(repository, Str(request, "objectId")), Str(request, "filter")).Elements());
                case "getContentStream":
                {
                    var document = Get(repository, Str(request, "objectId"));
                    if (document.Content == null) throw CmisFault("constraint", "No content");
                    var offset = Int(request, "offset", 0);
                    var length = Math.Min(Int(request, "length", document.Content.Length), document.Content.Length - offset);
                    return Answer(op, ("filename", document.FileName), ("length", length.ToString()), ("mimeType", document.MimeType),
                        ("stream", Convert.ToBase64String(document.Content, offset, length)));
                }
                case "createDocument":
                case "createFolder":
                {
                    var parent = Get(repository, Str(request, "folderId"));
                    if (parent.BaseId != "cmis:folder") throw CmisFault("invalidArgument", "Not a folder");
                    var created = Create(repository, ReadProperties(Child(request, "properties")), op == "createDocument" ? "cmis:document" : "cmis:folder", parent);
                    if (op == "createDocument") SetContent(created, Child(request, "contentStream"));
                    return new XElement(Ns + (op + "Response"), new XElement(Ns + (op + "Result"), created.Id), new XElement(Ns + "extension"));
                }
                case "deleteObject":
                {
                    var target = Get(repository, Str(request, "objectId"));
                    if (target.Id == repository.RootId || repository.Objects.Values.Any(o => o.ParentId == target.Id)) throw CmisFault("constraint", "Folder not empty");
                    repository.Objects.Remove(target.Id);
                    return new XElement(Ns + (op + "Response"), new XElement(Ns + "extension"));
                }
                case "getChildren":
                {
                    var folder = Get(repository, Str(request, "folderId"));
                    var children = repository.Objects.Values.Where(o => o.ParentId == folder.Id).OrderBy(o => o.Name, StringComparer.Ordinal).ToList();
                    var skip = Int(request, "skipCount", 0);
                    var max = Int(request, "maxItems", 100);
                    var filter = Str(request, "filter");
                    var page = children.Skip(skip).Take(max).Select(o => new XElement(Ns + "cmisObjectInFolderType",
                        ObjectElement(Ns + "object", repository, o, filter, Bool(request, "includeAllowableActions")),
                        Bool(request, "includePathSegment") ? new XElement(Ns + "pathSegment", o.Name) : null)).ToList();
                    return Answer(op, ("hasMoreItems", B(children.Count > skip + max)), ("objects", page.Count == 0 ? null : page));
                }
                case "getObjectParents":
                {
                    var target = Get(repository, Str(request, "objectId"));
                    if (target.ParentId == null) return new XElement(Ns + (op + "Response"), new XElement(Ns + (op + "Result")));
                    return Answer(op, new XElement(Ns + "cmisObjectParentsType",
                        ObjectElement(Ns + "object", repository, repository.Objects[target.ParentId], Str(request, "filter"), false),
                        Bool(request, "includeRelativePathSegment") ? new XElement(Ns + "relativePathSegment", target.Name) : null));
                }
                case "checkOut":
                {
                    var document = Get(repository, Str(request, "objectId"));
                    if (document.BaseId != "cmis:document" || document.CheckedOutAs != null) throw CmisFault("constraint", "Cannot be checked out");
                    // Here the private working copy is only this marker ID on the document, so
                    // getObject and getProperties cannot find it and only cancelCheckOut and
                    // checkIn accept it; in a CMIS repository the working copy is an object of its
                    // own that those services can read.
                    document.CheckedOutAs = document.Id + ";pwc";
                    return new XElement(Ns + "checkOutResponse", new XElement(Ns + "checkOutResult", "true"), new XElement(Ns + "objectId", document.CheckedOutAs), new XElement(Ns + "extension"));
                }
                case "cancelCheckOut":
                {
                    var document = CheckedOut(repository, Str(request, "objectId"));
                    document.CheckedOutAs = null;
                    return new XElement(Ns + "cancelCheckOutResponse", new XElement(Ns + "extension"));
                }
                case "checkIn":
                {
                    var document = CheckedOut(repository, Str(request, "objectId"));
                    var type = repository.Types[document.TypeId];
                    foreach (var property in ReadProperties(Child(request, "properties")))
                    {
                        var propertyDefinition = type.Properties.FirstOrDefault(p => p.Id == property.Key) ?? throw CmisFault("constraint", $"Unknown property {property.Key}");
                        if (propertyDefinition.Updatability != "readwrite" && propertyDefinition.Updatability != "whencheckedout") throw CmisFault("constraint", $"Property {property.Key} cannot be updated");
                        document.Properties[property.Key] = property.Value;
                    }
                    if (Child(request, "contentStream") != null && Str(request, "contentStream") != null) SetContent(document, Child(request, "contentStream"));
                    document.Version++;
                    document.CheckedOutAs = null;
                    return new XElement(Ns + "checkInResponse", new XElement(Ns + "objectId", document.Id), new XElement(Ns + "extension"));
                }
                case "query":
                    return Answer(op, Query(repository, Str(request, "statement") ?? "", Int(request, "maxItems", 100), Int(request, "skipCount", 0)));
                default:
                    throw new SoapFault("Client", $"Unknown operation {op}");
            }
        }

        private static XElement Answer(string op, params (string Name, object Content)[] result)
        {
            return new XElement(Ns + (op + "Response"), Dc(Ns + (op + "Result"), result));
        }

        private static XElement Answer(string op, params object[] result)
        {
            return new XElement(Ns + (op + "Response"), new XElement(Ns + (op + "Result"), result));
        }

        private static CmisObject Get(Repository repository, string id)
        {
            if (id == null || !repository.Objects.TryGetValue(id, out var found)) throw CmisFault("objectNotFound", $"Object not found: {id}");
            return found;
        }

        private static CmisObject CheckedOut(Repository repository, string pwcId)
        {
            return repository.Objects.Values.FirstOrDefault(o => o.CheckedOutAs != null && o.CheckedOutAs == pwcId) ?? throw CmisFault("objectNotFound", $"No private working copy {pwcId}");
        }

        private CmisObject Create(Repository repository, Dictionary<string, Property> properties, string baseId, CmisObject parent)
        {
            var typeId = properties.TryGetValue("cmis:objectTypeId", out var t) ? t.Values.FirstOrDefault() : null;
            if (typeId == null || !repository.Types.TryGetValue(typeId, out var type) || type.BaseId != baseId || !type.Creatable) throw CmisFault("constraint", $"Type {typeId} cannot be created here");
            var name = properties.TryGetValue("cmis:name", out var n) ? n.Values.FirstOrDefault() : null;
            if (string.IsNullOrEmpty(name)) throw CmisFault("constraint", "Name required");
            if (repository.Objects.Values.Any(o => o.ParentId == parent.Id && o.Name == name)) throw CmisFault("nameConstraintViolation", $"{name} already exists");
            var created = new CmisObject { Id = (repository.NextId++).ToString(), TypeId = typeId, BaseId = baseId, Name = name, ParentId = parent.Id };
            foreach (var property in properties)
            {
                var definition = type.Properties.FirstOrDefault(p => p.Id == property.Key) ?? throw CmisFault("constraint", $"Unknown property {property.Key}");
                if (property.Key == "cmis:name" || property.Key == "cmis:objectTypeId") continue;
                if (definition.Updatability == "readonly") throw CmisFault("constraint", $"Property {property.Key} is read-only");
                created.Properties[property.Key] = property.Value;
            }
            foreach (var required in type.Properties.Where(p => p.Required && p.Updatability != "readonly"))
            {
                if (required.Id != "cmis:name" && required.Id != "cmis:objectTypeId" && !created.Properties.ContainsKey(required.Id)) throw CmisFault("constraint", $"Property {required.Id} required");
            }
            created.Properties["cmis:creationDate"] = new Property { Kind = "cmisPropertyDateTime", Values = { XmlConvert.ToString(Now, XmlDateTimeSerializationMode.Utc) } };
            repository.Objects[created.Id] = created;
            return created;
        }

        private static void SetContent(CmisObject document, XElement stream)
        {
            if (stream == null || (string)stream.Attribute(Xsi + "nil") == "true") return;
            document.Content = Convert.FromBase64String(Str(stream, "stream") ?? "");
            document.MimeType = Str(stream, "mimeType");
            document.FileName = Str(stream, "filename");
        }

        private static Dictionary<string, Property> ReadProperties(XElement properties)
        {
            var result = new Dictionary<string, Property>();
            foreach (var item in Child(properties, "Items")?.Elements() ?? Enumerable.Empty<XElement>())
            {
                var kind = ((string)item.Attribute(Xsi + "type") ?? "").Split(':').Last();
                var property = new Property { Kind = kind };
                property.Values.AddRange(Child(item, "value")?.Elements().Select(v => v.Value) ?? Enumerable.Empty<string>());
                result[Str(item, "propertyDefinitionId")] = property;
            }
            return result;
        }

        private static string Kind(string type)
        {
            switch (type)
            {
                case "id": return "cmisPropertyId";
                case "integer": return "cmisPropertyInteger";
                case "decimal": return "cmisPropertyDecimal";
                case "datetime": return "cmisPropertyDateTime";
                case "boolean": return "cmisPropertyBoolean";
                default: return "cmisPropertyString";
            }
        }

        private static string ArrayItem(string kind)
        {
            switch (kind)
            {
                case "cmisPropertyInteger": return "long";
                case "cmisPropertyDecimal": return "double";
                case "cmisPropertyDateTime": return "dateTime";
                case "cmisPropertyBoolean": return "boolean";
                default: return "string";
            }
        }

        /// <summary>
        /// All properties of an object: the ones it was given and the ones the repository keeps.
        /// </summary>
        private static Dictionary<string, Property> AllProperties(Repository repository, CmisObject o)
        {
            var all = new Dictionary<string, Property>(o.Properties);
            void Set(string id, string kind, string value) => all[id] = new Property { Kind = kind, Values = { value } };
            Set("cmis:objectId", "cmisPropertyId", o.Id);
            Set("cmis:objectTypeId", "cmisPropertyId", o.TypeId);
            Set("cmis:baseTypeId", "cmisPropertyId", o.BaseId);
            Set("cmis:name", "cmisPropertyString", o.Name);
            if (o.BaseId == "cmis:folder")
            {
                Set("cmis:path", "cmisPropertyString", FolderPath(repository, o));
            }
            else
            {
                Set("cmis:versionLabel", "cmisPropertyString", $"{o.Version}.0");
                if (o.Content != null)
                {
                    Set("cmis:contentStreamLength", "cmisPropertyInteger", o.Content.Length.ToString());
                    Set("cmis:contentStreamMimeType", "cmisPropertyString", o.MimeType);
                }
            }
            return all;
        }

        private static string FolderPath(Repository repository, CmisObject folder)
        {
            if (folder.ParentId == null) return "/";
            var parent = FolderPath(repository, repository.Objects[folder.ParentId]);
            return (parent == "/" ? "" : parent) + "/" + folder.Name;
        }

        private static XElement PropertiesElement(XName name, Repository repository, CmisObject o, string filter)
        {
            var wanted = string.IsNullOrEmpty(filter) || filter == "*" ? null : new HashSet<string>(filter.Split(',').Select(f => f.Trim()));
            var items = AllProperties(repository, o).Where(p => wanted == null || wanted.Contains(p.Key)).Select(p => new XElement(Ns + "cmisProperty",
                new XAttribute(Xsi + "type", "c:" + p.Value.Kind),
                new XElement(Ns + "propertyDefinitionId", p.Key),
                new XElement(Ns + "value", p.Value.Values.Select(v => new XElement(Arrays + ArrayItem(p.Value.Kind), v)))));
            return new XElement(name, new XElement(Ns + "Items", new XAttribute(XNamespace.Xmlns + "c", Ns.NamespaceName), new XAttribute(XNamespace.Xmlns + "i", Xsi.NamespaceName), items));
        }

        private static XElement ObjectElement(XName name, Repository repository, CmisObject o, string filter, bool includeAllowableActions)
        {
            return Dc(name,
                ("allowableActions", includeAllowableActions ? Dc(Ns + "allowableActions", ("canCheckOut", B(o.BaseId == "cmis:document" && o.CheckedOutAs == null))).Elements() : null),
                ("properties", PropertiesElement(Ns + "properties", repository, o, filter).Elements()));
        }

        private static XElement TypeElement(XName name, TypeDefinition t, bool includeProperties)
        {
            return Dc(name,
                ("Items", includeProperties ? t.Properties.Select(p => Dc(Ns + "cmisPropertyDefinitionType",
                    ("cardinality", p.Cardinality), ("displayName", p.DisplayName), ("id", p.Id), ("propertyType", p.Type),
                    ("required", B(p.Required)), ("updatability", p.Updatability))) : null),
                ("baseId", t.BaseId), ("controllableACL", "false"), ("controllablePolicy", "false"), ("creatable", B(t.Creatable)),
                ("displayName", t.DisplayName), ("fileable", "true"), ("id", t.Id), ("localName", t.Id.Split(':').Last()),
                ("queryName", t.Id), ("queryable", B(t.Queryable)));
        }

        private static IEnumerable<XElement> Descendants(Repository repository, string typeId, int depth, bool includeProperties)
        {
            if (depth == 0) yield break;
            foreach (var t in repository.Types.Values.Where(t => t.ParentId == typeId))
            {
                yield return new XElement(Ns + "cmisTypeContainer",
                    new XElement(Ns + "children", Descendants(repository, t.Id, depth - 1, includeProperties)),
                    TypeElement(Ns + "type", t, includeProperties));
            }
        }

        private static readonly Regex QueryPattern = new Regex(
            @"^select\s+(?<select>.+?)\s+from\s+(?<type>\S+)\s+where\s+IN_FOLDER\('(?<folder>(?:[^'\\]|\\.)*)'\)\s+and\s+cmis:name\s*=\s*'(?<name>(?:[^'\\]|\\.)*)'\s*$",
            RegexOptions.IgnoreCase);

        /// <summary>
        /// Answers the one query form the connector sends: objects of a type (or its subtypes) in
        /// a folder with a given name.
        /// </summary>
        private static XElement[] Query(Repository repository, string statement, int max, int skip)
        {
            var match = QueryPattern.Match(statement);
            if (!match.Success) throw CmisFault("invalidArgument", $"Query not understood: {statement}");
            var type = repository.Types.Values.FirstOrDefault(t => t.Id == match.Groups["type"].Value && t.Queryable) ?? throw CmisFault("invalidArgument", "Type not queryable");
            string Unescape(string s) => Regex.Replace(s, @"\\(.)", "$1");
            var folder = Unescape(match.Groups["folder"].Value);
            var name = Unescape(match.Groups["name"].Value);
            bool IsA(string typeId) => typeId == type.Id || (repository.Types[typeId].ParentId is string parent && IsA(parent));
            var found = repository.Objects.Values.Where(o => o.ParentId == folder && o.Name == name && IsA(o.TypeId)).ToList();
            var objects = found.Skip(skip).Take(max).Select(o => ObjectElement(Ns + "cmisObjectType", repository, o, match.Groups["select"].Value.Replace(" ", ""), false)).ToList();
            return new[] { new XElement(Ns + "hasMoreItems", B(found.Count > skip + max)), objects.Count == 0 ? null : new XElement(Ns + "objects", objects) };
        }
    }
}
