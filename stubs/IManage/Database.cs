// Stand-in for the WorkSite (iManage) client COM library (IManage): a database with its profile
// schema (attribute definitions, document types, classes, custom values, users), its workspaces,
// tabs, folders and documents, kept in the database's local store; plus the schema a new database
// starts with.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using StandIn;

namespace IManage
{
    /// <summary>
    /// Keeps a database's schema and content as LocalStore items, each with a kind, id, parent,
    /// name and string properties, and wraps them on demand as workspaces, tabs, folders or
    /// documents. A new store is seeded with attributes, document types, classes and custom values,
    /// and the session user is added when missing. Folders hold name and description edits, and
    /// documents hold profile values, in memory until Update or check-in writes them under a lock
    /// on the store and saves. Check-in first validates the merged profile against the schema and
    /// then adds or replaces the stored file.
    /// </summary>
    internal class AttributeDefinition : IManAttributeDefinition
    {
        public imProfileAttributeID AttrID { get; set; }
        public string Caption { get; set; }
        public imAttributeType Type { get; set; }
    }

    internal class AttributeDefinitions : List<IManAttributeDefinition>, IManAttributeDefinitions { }

    internal class Named : IManCustomAttribute, IManDocumentType, IManUser
    {
        public string Name { get; set; }
        public string Description { get; set; }
        public string ApplicationExtension { get; set; }
    }

    internal class DocumentClasses : List<IManDocumentClass>, IManDocumentClasses { }

    internal class DocumentClass : IManDocumentClass
    {
        private readonly Database _db;
        private readonly StoreItem _item;
        public DocumentClass(Database db, StoreItem item) { _db = db; _item = item; }
        public string ID => _item.Id;
        public string Name => _item.Name;
        public bool SubClassRequired => _item.GetBool("subRequired");
        public IEnumerable RequiredFields => (_item.Get("required") ?? "").Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries)
            .Select(int.Parse).ToList();
        public IManDocumentClasses GetSubClasses(string pattern, imSearchAttributeType type, bool returnAll) => _db.Classes(_item.Id, pattern);
    }

    internal class Database : IManDatabase
    {
        internal readonly Session Session;
        internal readonly LocalStore Store;

        public Database(Session session, string name)
        {
            Session = session;
            Name = name;
            Store = LocalStore.Open(Path.Combine(session.Folder, name));
            lock (Store)
            {
                if (Store.IsNew) Seed(Store);
                if (!Store.OfKind("user").Any(u => u.Name == session.User))
                {
                    Store.Add("user").Name = session.User;
                    Store.Save();
                }
            }
        }

        public string Name { get; }
        public string ObjectID => Session.Prefix + $"!database:{Name}:!database::";
        public IManObjectType ObjectType => new ObjType(imObjectType.imTypeDatabase);
        internal string Prefix => Session.Prefix + $"!database:{Name}:";

        public IManWorkspaces Workspaces => new WorkspaceList(this);

        public IManDocumentFolder Root => (IManDocumentFolder)Wrap(Store.OfKind("folder").First(f => f.GetBool("root")));

        public IManAttributeDefinitions AttributeDefinitions
        {
            get
            {
                var list = new AttributeDefinitions();
                list.AddRange(Store.OfKind("attr").Select(a => new AttributeDefinition
                {
                    AttrID = (imProfileAttributeID)int.Parse(a.Id),
                    Caption = a.Name,
                    Type = (imAttributeType)Enum.Parse(typeof(imAttributeType), a.Get("type"))
                }));
                return list;
            }
        }

        internal imAttributeType TypeOf(int attr) =>
            (imAttributeType)Enum.Parse(typeof(imAttributeType), Store.Find(attr.ToString(CultureInfo.InvariantCulture))?.Get("type") ?? "imString");

        private static bool Match(string value, string pattern) => string.IsNullOrEmpty(pattern) || SearchParameters.Like(value, pattern);

        public IEnumerable SearchCustomAttributes(string pattern, imProfileAttributeID attribute, imSearchAttributeType type, imSearchEnabledDisabled enabled, bool returnAll) =>
            Store.OfKind("custom").Where(c => c.Parent == ((int)attribute).ToString(CultureInfo.InvariantCulture) && Match(c.Name, pattern))
                .Select(c => new Named { Name = c.Name, Description = c.Get("description") }).ToList();

        public IEnumerable SearchDocumentTypes(string pattern, imSearchAttributeType type, bool returnAll) =>
            Store.OfKind("doctype").Where(c => Match(c.Name, pattern)).Select(c => new Named { Name = c.Name, ApplicationExtension = c.Get("ext") }).ToList();

        public IEnumerable SearchUsers(string pattern, imSearchAttributeType type, bool returnAll) =>
            Store.OfKind("user").Where(c => Match(c.Name, pattern)).Select(c => new Named { Name = c.Name }).ToList();

        internal DocumentClasses Classes(string parent, string pattern)
        {
            var list = new DocumentClasses();
            list.AddRange(Store.OfKind("class").Where(c => c.Parent == parent && Match(c.Name, pattern)).Select(c => new DocumentClass(this, c)));
            return list;
        }

        public IManDocumentClasses SearchDocumentClasses(string pattern, imSearchAttributeType type, bool returnAll) => Classes("", pattern);

        public IManDocument CreateDocument() => new Document(this, new StoreItem { Kind = "document", Id = "" }, true);

        public IManContents SearchDocuments(IManProfileSearchParameters parameters, bool searchSubfolders)
        {
            var p = (SearchParameters)parameters;
            var docs = Store.OfKind("document").Where(d => p.MatchesProfile(d, id =>
            {
                if (id == (int)imProfileAttributeID.imProfileDocNum) return d.Id;
                return d.Get("a:" + id);
            }));
            foreach (var c in p.Profile.Where(x => x.id == (int)imProfileAttributeID.imProfileContainerID).ToList())
                docs = docs.Where(d => In(d, c.value, searchSubfolders));
            return new ContentList(docs.Select(d => (IManContent)Wrap(d)), Session.MaxRowsForSearch);
        }

        private bool In(StoreItem item, string folder, bool deep)
        {
            var parent = Store.Find(item.Parent);
            if (parent == null) return false;
            return parent.Id == folder || (deep && In(parent, folder, true));
        }

        internal IManObject Wrap(StoreItem item)
        {
            switch (item.Kind)
            {
                case "workspace": return new Workspace(this, item);
                case "tab": return new Tab(this, item);
                case "document": return new Document(this, item, false);
                default: return new DocumentFolder(this, item);
            }
        }

        /// <summary>Adds a folder or tab under a parent; an inheriting child takes the parent's properties.</summary>
        internal IManFolder AddChild(StoreItem parent, string kind, string name, string description, bool inherit)
        {
            lock (Store)
            {
                if (string.IsNullOrEmpty(name) || name.Length > 254)
                    throw new ArgumentException("Invalid folder name.");
                var item = Store.Add(kind);
                item.Parent = parent.Id;
                item.Name = name;
                item.Props["description"] = description ?? "";
                item.Props["owner"] = Session.User;
                if (inherit)
                    foreach (var p in parent.Props.Where(p => p.Key.StartsWith("ap:")).ToList())
                        item.Props[p.Key] = p.Value;
                Store.Save();
                return (IManFolder)Wrap(item);
            }
        }

        private static void Seed(LocalStore s)
        {
            void Attr(int id, string caption, imAttributeType type)
            {
                var a = s.Add("attr", id.ToString(CultureInfo.InvariantCulture));
                a.Name = caption;
                a.Props["type"] = type.ToString();
            }
            Attr(3, "Description", imAttributeType.imString);
            Attr(4, "Name", imAttributeType.imString);
            Attr(5, "Author", imAttributeType.imString);
            Attr(6, "Operator", imAttributeType.imString);
            Attr(7, "Type", imAttributeType.imString);
            Attr(8, "Class", imAttributeType.imString);
            Attr(9, "Subclass", imAttributeType.imString);
            Attr(25, "Client", imAttributeType.imString);
            Attr(26, "Matter", imAttributeType.imString);
            Attr(37, "Reference", imAttributeType.imString);
            Attr(41, "Invoice number", imAttributeType.imLong);
            Attr(45, "Document date", imAttributeType.imDate);
            Attr(49, "Confidential", imAttributeType.imBoolean);
            s.NextNumber = 1000;
            foreach (var (name, ext) in new[] { ("ACROBAT", "pdf"), ("TIFF", "tif"), ("WORDX", "docx"), ("ANSI", "txt") })
            {
                var t = s.Add("doctype");
                t.Name = name;
                t.Props["ext"] = ext;
            }
            StoreItem Class(string name, string parent, bool subRequired, string required)
            {
                var c = s.Add("class");
                c.Name = name;
                c.Parent = parent;
                c.Props["subRequired"] = subRequired ? "true" : "false";
                c.Props["required"] = required;
                return c;
            }
            Class("DOC", "", false, "");
            Class("INVOICE", "", false, "25;41");
            var letter = Class("LETTER", "", true, "");
            Class("IN", letter.Id, false, "");
            Class("OUT", letter.Id, false, "");
            foreach (var (attr, value) in new[] { (25, "ACME"), (25, "GLOBEX"), (26, "M-001") })
            {
                var c = s.Add("custom");
                c.Parent = attr.ToString(CultureInfo.InvariantCulture);
                c.Name = value;
            }
            var root = s.Add("folder");
            root.Props["root"] = "true";
            s.Save();
        }
    }

    internal class WorkspaceList : IManWorkspaces
    {
        private readonly Database _db;
        public WorkspaceList(Database db) { _db = db; }
        public string ObjectID => _db.Prefix + "!workspaces::";
        public IManObjectType ObjectType => new ObjType(imObjectType.imTypeWorkspaces);
        public IEnumerator GetEnumerator() => _db.Store.OfKind("workspace").Select(w => _db.Wrap(w)).ToList().GetEnumerator();
    }

    internal abstract class FolderBase : IManFolder
    {
        internal readonly Database Db;
        internal readonly StoreItem Item;
        private string _name, _description;

        protected FolderBase(Database db, StoreItem item)
        {
            Db = db;
            Item = item;
        }

        public string ObjectID => Db.Prefix + $"!folder:{Item.Id}:";
        public abstract IManObjectType ObjectType { get; }
        public string Name { get => _name ?? Item.Name; set => _name = value; }
        public string Description { get => _description ?? Item.Get("description", ""); set => _description = value; }
        public bool Hidden => Item.GetBool("hidden");
        public int FolderID => int.Parse(Item.Id);
        public IManDatabase Database => Db;
        public IManObject Parent => Item.Parent == "" ? null : Db.Wrap(Db.Store.Find(Item.Parent));
        public IManAdditionalProperties AdditionalProperties => new AdditionalProperties(Item, Db.Store);

        protected IEnumerable<IManFolder> Children(params string[] kinds) =>
            Db.Store.Children(Item.Id).Where(c => kinds.Contains(c.Kind)).Select(c => (IManFolder)Db.Wrap(c)).ToList();

        public virtual IManFolders SubFolders => new FolderList(Children("folder", "tab"), 0);

        public IManContents Contents => new ContentList(Db.Store.Children(Item.Id, "document").Select(d => (IManContent)Db.Wrap(d)), 0);

        protected IManDocumentFolders NewFolders(bool root) =>
            new FolderList(Children("folder"), 0, (n, d, inherit) => Db.AddChild(Item, "folder", n, d, inherit && !root));

        /// <summary>Writes name, description and additional properties.</summary>
        public void Update()
        {
            lock (Db.Store)
            {
                if (string.IsNullOrEmpty(Name))
                    throw new ArgumentException("A folder needs a name.");
                Item.Name = Name;
                Item.Props["description"] = Description ?? "";
                _name = _description = null;
                Db.Store.Save();
            }
        }
    }

    internal class DocumentFolder : FolderBase, IManDocumentFolder
    {
        public DocumentFolder(Database db, StoreItem item) : base(db, item) { }
        public override IManObjectType ObjectType => new ObjType(imObjectType.imTypeDocumentFolder);
        public bool IsRoot => Item.GetBool("root");
        public override IManFolders SubFolders => NewFolders(IsRoot);
    }

    internal class Tab : FolderBase, IManTab
    {
        public Tab(Database db, StoreItem item) : base(db, item) { }
        public override IManObjectType ObjectType => new ObjType(imObjectType.imTypeTab);
        public IManDocumentFolders DocumentFolders => NewFolders(false);
    }

    internal class Workspace : FolderBase, IManWorkspace
    {
        public Workspace(Database db, StoreItem item) : base(db, item) { }
        public override IManObjectType ObjectType => new ObjType(imObjectType.imTypeWorkspace);
        public IManDocumentFolders DocumentFolders => NewFolders(false);
        public IManTabs Tabs => new FolderList(Children("tab"), 0, (n, d, inherit) => Db.AddChild(Item, "tab", n, d, inherit));
    }

    internal class CheckinResult : IManCheckinResult
    {
        public bool Succeeded { get; set; }
        public string ErrorMessage { get; set; }
    }

    internal class Document : IManDocument4
    {
        private readonly Database _db;
        private StoreItem _item;
        private readonly bool _new;
        private readonly Dictionary<int, object> _pending = new Dictionary<int, object>();

        public Document(Database db, StoreItem item, bool isNew)
        {
            _db = db;
            _item = item;
            _new = isNew;
        }

        public string ObjectID => _db.Prefix + $"!document:{_item.Id}:";
        public IManObjectType ObjectType => new ObjType(imObjectType.imTypeDocument);
        public string Name => _item.Get("a:4");
        public string Description => _item.Get("a:3");
        public int Number => _new ? 0 : int.Parse(_item.Id);
        public bool Locked => !string.IsNullOrEmpty(_item.CheckedOutBy);
        public IManDatabase Database => _db;
        public IManObject Parent => _item.Parent == "" ? null : _db.Wrap(_db.Store.Find(_item.Parent));
        private string ContentPath => _item.Files.Count == 0 ? null : _db.Store.FilePath(_item.Files.Last());

        public object GetAttributeByID(imProfileAttributeID id)
        {
            if (_pending.TryGetValue((int)id, out var v)) return v;
            var text = _item.Get("a:" + (int)id);
            if (text == null) return null;
            switch (_db.TypeOf((int)id))
            {
                case imAttributeType.imLong: return int.Parse(text, CultureInfo.InvariantCulture);
                case imAttributeType.imDate: return DateTime.Parse(text, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
                case imAttributeType.imBoolean: return text == "true";
                default: return text;
            }
        }

        public void SetAttributeByID(imProfileAttributeID id, object value)
        {
            if (!_new && !Locked)
                throw new InvalidOperationException("The document must be checked out to change its profile.");
            _pending[(int)id] = value;
        }

        private string Text(int id, object value)
        {
            if (value == null) return "";
            switch (_db.TypeOf(id))
            {
                case imAttributeType.imLong: return Convert.ToInt32(value, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture);
                case imAttributeType.imDate: return Convert.ToDateTime(value, CultureInfo.InvariantCulture).ToString("o", CultureInfo.InvariantCulture);
                case imAttributeType.imBoolean: return Convert.ToBoolean(value, CultureInfo.InvariantCulture) ? "true" : "false";
                default: return value.ToString();
            }
        }

        /// <summary>Checks the pending profile against the database schema; null when it is valid.</summary>
        private string Validate(Dictionary<string, string> a)
        {
            string Get(int id) => a.TryGetValue("a:" + id, out var v) ? v : "";
            if (Get(4).Length == 0) return "The document name is missing.";
            if (!_db.Store.OfKind("user").Any(u => u.Name == Get(5))) return $"Unknown author '{Get(5)}'.";
            if (!_db.Store.OfKind("doctype").Any(t => t.Name == Get(7))) return $"Unknown document type '{Get(7)}'.";
            var cls = _db.Store.OfKind("class").FirstOrDefault(c => c.Parent == "" && c.Name == Get(8));
            if (cls == null) return $"Unknown class '{Get(8)}'.";
            if (cls.GetBool("subRequired") && !_db.Store.OfKind("class").Any(c => c.Parent == cls.Id && c.Name == Get(9)))
                return $"Class '{cls.Name}' needs a valid subclass.";
            foreach (var r in (cls.Get("required") ?? "").Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
                if (Get(int.Parse(r)).Length == 0) return $"Required field {r} is missing.";
            foreach (var custom in a.Keys.Where(k => k.StartsWith("a:")).Select(k => int.Parse(k.Substring(2))))
                if (((custom >= 25 && custom <= 36) || custom == 53 || custom == 54) && Get(custom).Length > 0 &&
                    !_db.Store.OfKind("custom").Any(c => c.Parent == custom.ToString(CultureInfo.InvariantCulture) && c.Name == Get(custom)))
                    return $"'{Get(custom)}' is not a value of field {custom}.";
            return null;
        }

        private Dictionary<string, string> Merged()
        {
            var merged = new Dictionary<string, string>(_item.Props);
            foreach (var p in _pending) merged["a:" + p.Key] = Text(p.Key, p.Value);
            return merged;
        }

        public IManCheckinResult CheckInToFolderAsNewDocumentWithResults(string path, imCheckinOptions options, IManFolder folder)
        {
            lock (_db.Store)
            {
                if (!_new) return new CheckinResult { ErrorMessage = "The document already exists." };
                if (!(folder is FolderBase parent) || parent.Db.Store != _db.Store || folder is Workspace)
                    return new CheckinResult { ErrorMessage = "Documents are filed in a document folder of the same database." };
                if (!File.Exists(path)) return new CheckinResult { ErrorMessage = $"File not found: {path}" };
                var merged = Merged();
                var error = Validate(merged);
                if (error != null) return new CheckinResult { ErrorMessage = error };
                var item = _db.Store.Add("document");
                foreach (var p in merged) item.Props[p.Key] = p.Value;
                item.Parent = parent.Item.Id;
                item.Version = 1;
                item.Files.Add(_db.Store.PutFile(path));
                Dates(item, path);
                if (options == imCheckinOptions.imKeepCheckedOut) item.CheckedOutBy = _db.Session.User;
                _item = item;
                _pending.Clear();
                _db.Store.Save();
                return new CheckinResult { Succeeded = true };
            }
        }

        private void Dates(StoreItem item, string path)
        {
            if (!_pending.ContainsKey((int)imProfileAttributeID.imProfileFileCreateDate) || item.Get("a:61") == null)
                item.Props["a:61"] = File.GetCreationTime(path).ToString("o", CultureInfo.InvariantCulture);
            if (!_pending.ContainsKey((int)imProfileAttributeID.imProfileFileModifyDate))
                item.Props["a:62"] = File.GetLastWriteTime(path).ToString("o", CultureInfo.InvariantCulture);
        }

        public void CheckOut(string path, imCheckOutOptions options, DateTime dueDate, string comments)
        {
            lock (_db.Store)
            {
                if (_new) throw new InvalidOperationException("The document is not checked in yet.");
                if (Locked) throw new InvalidOperationException($"The document is checked out by {_item.CheckedOutBy}.");
                if (File.Exists(path) && options != imCheckOutOptions.imReplaceExistingFile)
                    throw new IOException($"{path} exists.");
                File.Copy(ContentPath, path, true);
                _item.CheckedOutBy = _db.Session.User;
                _db.Store.Save();
            }
        }

        public IManCheckinResult CheckInWithResults(string path, imCheckinDisposition disposition, imCheckinOptions options)
        {
            lock (_db.Store)
            {
                if (_item.CheckedOutBy != _db.Session.User) return new CheckinResult { ErrorMessage = "The document is not checked out to you." };
                if (!File.Exists(path)) return new CheckinResult { ErrorMessage = $"File not found: {path}" };
                var merged = Merged();
                var error = Validate(merged);
                if (error != null) return new CheckinResult { ErrorMessage = error };
                foreach (var p in merged) _item.Props[p.Key] = p.Value;
                var stored = _db.Store.PutFile(path);
                if (disposition == imCheckinDisposition.imCheckinReplaceOriginal) _item.Files[_item.Files.Count - 1] = stored;
                else
                {
                    _item.Files.Add(stored);
                    _item.Version++;
                }
                Dates(_item, path);
                if (options == imCheckinOptions.imDontKeepCheckedOut) _item.CheckedOutBy = "";
                _pending.Clear();
                _db.Store.Save();
                return new CheckinResult { Succeeded = true };
            }
        }

        public void UnlockContent()
        {
            lock (_db.Store)
            {
                _pending.Clear();
                _item.CheckedOutBy = "";
                if (!_new) _db.Store.Save();
            }
        }
    }
}
