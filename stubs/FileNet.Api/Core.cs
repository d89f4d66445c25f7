// Stand-in for the FileNet P8 Content Engine .NET client (FileNet.Api): connection, domain,
// object stores, folders, documents, content and batches, as far as the FileNet connector calls
// them. Instead of a Content Engine server, the connection URL names a folder on disk
// ("file:///path" or a plain path): the domain. Each subfolder is one object store (a fresh
// domain gets "DocumentStore"), kept as a StandIn.LocalStore (items.xml plus content/).
// A "users.txt" in the domain folder ("user:password" a line) limits who may log in; without it
// every user is accepted. No call goes on the network.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using FileNet.Api.Constants;
using FileNet.Api.Exception;
using FileNet.Api.Meta;
using FileNet.Api.Property;
using FileNet.Api.Util;
using StandIn;

namespace FileNet.Api.Property
{
    /// <summary>Stand-in: the property bag of an object; values are kept until Save.</summary>
    public interface IProperties
    {
        object this[string name] { get; set; }
    }
}

namespace FileNet.Api.Collection
{
    public interface IObjectStoreSet : IEnumerable { }
    public interface IFolderSet : IEnumerable { }
    public interface IDocumentSet : IEnumerable { }
    public interface IClassDescriptionList : IEnumerable { }
    public interface IContentElementList : IList { }
    public interface IInteger32List : IList { }
    public interface IDateTimeList : IList { }
    public interface IFloat64List : IList { }
    public interface IBooleanList : IList { }
    public interface IIdList : IList { }
    public interface IStringList : IList { }

    internal class ItemList : ArrayList, IObjectStoreSet, IFolderSet, IDocumentSet, IClassDescriptionList,
        IContentElementList, IInteger32List, IDateTimeList, IFloat64List, IBooleanList, IIdList, IStringList
    {
        public ItemList() { }
        public ItemList(ICollection items) : base(items) { }
    }
}

namespace FileNet.Api.Core
{
    using FileNet.Api.Collection;

    public interface IConnection
    {
    }

    public interface IDomain
    {
        IObjectStoreSet ObjectStores { get; }
    }

    public interface IObjectStore
    {
        string Name { get; }
        string DisplayName { get; }
        IClassDescriptionList ClassDescriptions { get; }
    }

    public interface IEngineObject
    {
        IProperties Properties { get; }
        IClassDescription ClassDescription { get; }
    }

    public interface IIndependentlyPersistableObject : IEngineObject
    {
        void Save(RefreshMode refreshMode);
        void Delete();
    }

    public interface IReferentialContainmentRelationship : IIndependentlyPersistableObject { }

    public interface IContainable : IIndependentlyPersistableObject
    {
        Id Id { get; }
        string Name { get; }
    }

    public interface IFolder : IContainable
    {
        string FolderName { get; set; }
        string PathName { get; }
        IFolder Parent { get; set; }
        IFolderSet SubFolders { get; }
        IDocumentSet ContainedDocuments { get; }
        IReferentialContainmentRelationship File(IContainable containee, AutoUniqueName autoUniqueName, string containmentName, DefineSecurityParentage defineSecurityParentage);
    }

    public interface IDocument : IContainable
    {
        IContentElementList ContentElements { get; set; }
        CompoundDocumentState CompoundDocumentState { get; set; }
        object Reservation { get; }
        void Checkin(AutoClassify autoClassify, CheckinType checkinType);
        void Checkout(ReservationType type, Id reservationId, string reservationClass, IProperties reservationProperties);
    }

    public interface IContentElement { }

    public interface IContentTransfer : IContentElement
    {
        string RetrievalName { get; set; }
        string ContentType { get; set; }
        void SetCaptureSource(Stream stream);
        Stream AccessContentStream();
    }

    // ------------------------------------------------------------------ implementation

    internal class Connection : IConnection
    {
        internal string Folder;
    }

    internal class Domain : IDomain
    {
        internal string Folder;
        internal string User;

        public IObjectStoreSet ObjectStores
        {
            get
            {
                if (!Directory.Exists(Folder))
                    throw new EngineRuntimeException("The domain is not available.");
                var dirs = Directory.GetDirectories(Folder).OrderBy(d => d, StringComparer.Ordinal).ToList();
                if (dirs.Count == 0)
                {
                    var first = Path.Combine(Folder, "DocumentStore");
                    Directory.CreateDirectory(first);
                    dirs.Add(first);
                }
                return new ItemList(dirs.Select(d => (object)ObjectStore.Open(d, User)).ToList());
            }
        }
    }

    internal class ObjectStore : IObjectStore
    {
        internal LocalStore Store;
        internal string User;

        internal static ObjectStore Open(string folder, string user)
        {
            var os = new ObjectStore { Store = LocalStore.Open(folder), User = user };
            lock (os.Store)
                if (os.Store.IsNew)
                    Seed(os.Store);
            return os;
        }

        public string Name => Path.GetFileName(Store.Folder);
        public string DisplayName => Name;

        public IClassDescriptionList ClassDescriptions =>
            new ItemList(Store.OfKind("class").Select(c => (object)new ClassDescription(Store, c)).ToList());

        /// <summary>The classes and properties a new object store starts with, and its root folder.</summary>
        private static void Seed(LocalStore s)
        {
            void Class(string name, string display, string super, bool instances = true, bool hidden = false)
            {
                var c = s.Add("class", name);
                c.Name = display;
                c.Props["guid"] = Guid.NewGuid().ToString("B").ToUpperInvariant();
                c.Props["super"] = super ?? "";
                c.Props["allowsInstances"] = instances ? "true" : "false";
                c.Props["persistent"] = "true";
                c.Props["hidden"] = hidden ? "true" : "false";
            }
            void Prop(string cls, string name, string display, TypeID type, Cardinality card = Cardinality.SINGLE,
                bool required = false, bool readOnly = false, bool system = false)
            {
                var p = s.Add("prop", cls + "." + name);
                p.Parent = cls;
                p.Name = name;
                p.Props["displayName"] = display;
                p.Props["type"] = type.ToString();
                p.Props["cardinality"] = card.ToString();
                p.Props["required"] = required ? "true" : "false";
                p.Props["readOnly"] = readOnly || system ? "true" : "false";
                p.Props["systemOwned"] = system ? "true" : "false";
                p.Props["systemGenerated"] = system ? "true" : "false";
                p.Props["hidden"] = "false";
            }
            Class("CmObject", "Object", null, false);
            Prop("CmObject", "Id", "ID", TypeID.GUID, system: true);
            Prop("CmObject", "Creator", "Creator", TypeID.STRING, system: true);
            Prop("CmObject", "DateCreated", "Date Created", TypeID.DATE, system: true);
            Class("Folder", "Folder", "CmObject");
            Class("Document", "Document", "CmObject");
            Prop("Document", "DocumentTitle", "Document Title", TypeID.STRING);
            Class("CodeModule", "Code Module", "Document", true, true);
            Class("Invoice", "Invoice", "Document");
            Prop("Invoice", "InvoiceNumber", "Invoice Number", TypeID.LONG, required: true);
            Prop("Invoice", "InvoiceDate", "Invoice Date", TypeID.DATE);
            Prop("Invoice", "Amount", "Amount", TypeID.DOUBLE);
            Prop("Invoice", "Paid", "Paid", TypeID.BOOLEAN);
            Prop("Invoice", "Keywords", "Keywords", TypeID.STRING, Cardinality.LIST);
            Class("Project", "Project", "Folder");
            Prop("Project", "ProjectCode", "Project Code", TypeID.STRING);
            var root = s.Add("folder", new Id(Guid.NewGuid()).ToString());
            root.Class = "Folder";
            s.Save();
        }

        internal StoreItem Root => Store.OfKind("folder").First(f => f.Parent == "");

        /// <summary>Follows a "/a/b" path from the root, ignoring case; null when a step is missing.</summary>
        internal StoreItem ByPath(string path, string kind)
        {
            var parts = (path ?? "").Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
            var current = Root;
            for (int i = 0; i < parts.Length && current != null; i++)
            {
                var last = i == parts.Length - 1;
                current = Store.Children(current.Id).FirstOrDefault(c =>
                    (last ? c.Kind == kind : c.Kind == "folder") &&
                    string.Equals(c.Name, parts[i], StringComparison.OrdinalIgnoreCase));
            }
            return current != null && current.Kind == kind ? current : null;
        }

        internal string PathOf(StoreItem item)
        {
            var names = new List<string>();
            while (item != null && item.Parent != "")
            {
                names.Insert(0, item.Name);
                item = Store.Find(item.Parent);
            }
            return "/" + string.Join("/", names);
        }
    }

    internal class Properties : IProperties
    {
        internal readonly Dictionary<string, object> Pending = new Dictionary<string, object>();
        internal StoreItem Owner;

        public object this[string name]
        {
            get
            {
                object v;
                if (Pending.TryGetValue(name, out v)) return v;
                return Owner?.Get("p:" + name);
            }
            set { Pending[name] = value; }
        }
    }

    internal abstract class EngineObject : IIndependentlyPersistableObject
    {
        internal ObjectStore Os;
        internal StoreItem Item;
        internal bool IsNew;
        internal readonly Properties Props = new Properties();

        public IProperties Properties { get { Props.Owner = Item; return Props; } }

        public IClassDescription ClassDescription => Meta.ClassDescription.Find(Os.Store, Item.Class);

        public Id Id => new Id(Item.Id);

        /// <summary>
        /// Every Save override here ignores the refresh mode. In the real library, REFRESH also
        /// fetches the object's properties back from the server after saving.
        /// </summary>
        public abstract void Save(RefreshMode refreshMode);

        public virtual void Delete()
        {
            lock (Os.Store)
            {
                Item.Deleted = true;
                Os.Store.Save();
            }
        }

        /// <summary>Writes the pending property values, checked against the class's descriptions.</summary>
        protected void ApplyProperties()
        {
            var cd = (ClassDescription)ClassDescription;
            var descriptions = cd.All;
            foreach (var p in Props.Pending)
            {
                var pd = descriptions.FirstOrDefault(d => d.SymbolicName == p.Key);
                if (pd == null)
                    throw new EngineRuntimeException($"The property {p.Key} does not exist in class {cd.SymbolicName}.");
                if (pd.IsReadOnly == true)
                    throw new EngineRuntimeException($"The property {p.Key} is read-only.");
                Item.Props["p:" + p.Key] = Format(pd, p.Value);
            }
            Props.Pending.Clear();
            if (IsNew)
            {
                foreach (var pd in descriptions.Where(d => d.IsValueRequired == true))
                    if (string.IsNullOrEmpty(Item.Get("p:" + pd.SymbolicName)))
                        throw new EngineRuntimeException($"The required property {pd.SymbolicName} has no value.");
                Item.Props["p:Id"] = Item.Id;
                Item.Props["p:Creator"] = Util.UserContext.Token?.Username ?? "";
                Item.Props["p:DateCreated"] = DateTime.Now.ToString("o", CultureInfo.InvariantCulture);
            }
        }

        private static string Format(PropertyDescription pd, object value)
        {
            if (value == null) return "";
            if (value is IList list && !(value is string))
            {
                if (pd.Cardinality == Cardinality.SINGLE)
                    throw new EngineRuntimeException($"The property {pd.SymbolicName} takes a single value.");
                return string.Join("\n", list.Cast<object>().Select(v => One(pd, v)));
            }
            if (pd.Cardinality != Cardinality.SINGLE)
                throw new EngineRuntimeException($"The property {pd.SymbolicName} takes a list.");
            return One(pd, value);
        }

        private static string One(PropertyDescription pd, object value)
        {
            bool ok;
            switch (pd.DataType)
            {
                case TypeID.LONG: ok = value is int; break;
                case TypeID.DATE: ok = value is DateTime; break;
                case TypeID.DOUBLE: ok = value is double; break;
                case TypeID.BOOLEAN: ok = value is bool; break;
                case TypeID.GUID: ok = value is Id || value is Guid; break;
                default: ok = value is string; break;
            }
            if (!ok)
                throw new EngineRuntimeException($"The value for {pd.SymbolicName} is not of type {pd.DataType}.");
            if (value is DateTime d) return d.ToString("o", CultureInfo.InvariantCulture);
            if (value is IFormattable f) return f.ToString(null, CultureInfo.InvariantCulture);
            return value.ToString();
        }

        protected string NewId() => new Id(Guid.NewGuid()).ToString();
    }

    internal class Folder : EngineObject, IFolder
    {
        private string _name;
        private IFolder _parent;

        public string Name => Item.Name;

        public string FolderName
        {
            get => _name ?? Item.Name;
            set => _name = value;
        }

        public string PathName => Os.PathOf(Item);

        public IFolder Parent
        {
            get => _parent ?? (Item.Parent == "" ? null : new Folder { Os = Os, Item = Os.Store.Find(Item.Parent) });
            set => _parent = value;
        }

        public IFolderSet SubFolders => new ItemList(Os.Store.Children(Item.Id, "folder")
            .Select(f => (object)new Folder { Os = Os, Item = f }).ToList());

        public IDocumentSet ContainedDocuments => new ItemList(Os.Store.Children(Item.Id, "document")
            .Select(f => (object)new Document { Os = Os, Item = f }).ToList());

        public override void Save(RefreshMode refreshMode)
        {
            lock (Os.Store)
            {
                var parent = _parent as Folder;
                if (IsNew && parent == null)
                    throw new EngineRuntimeException("A new folder needs a parent.");
                var name = FolderName;
                if (string.IsNullOrEmpty(name) || name.IndexOfAny(new[] { '/', '\\', ':', '*', '?', '"', '<', '>', '|' }) >= 0)
                    throw new EngineRuntimeException($"Invalid folder name '{name}'.");
                var parentId = parent?.Item.Id ?? Item.Parent;
                if (Os.Store.Children(parentId, "folder").Any(f => f != Item && string.Equals(f.Name, name, StringComparison.OrdinalIgnoreCase)))
                    throw new EngineRuntimeException($"A folder named {name} already exists.");
                ApplyProperties();
                Item.Name = name;
                Item.Parent = parentId;
                if (IsNew) Os.Store.Items.Add(Item);
                IsNew = false;
                _name = null;
                _parent = null;
                Os.Store.Save();
            }
        }

        public override void Delete()
        {
            if (Item.Parent == "" || Os.Store.Children(Item.Id).Any())
                throw new EngineRuntimeException($"The folder {PathName} cannot be deleted: it is the root or not empty.");
            base.Delete();
        }

        /// <summary>
        /// The containment name and the AUTO_UNIQUE choice are kept for Save, but the
        /// security-parentage argument is ignored. In the real library, DEFINE_SECURITY_PARENTAGE
        /// makes the folder the containee's security parent.
        /// </summary>
        public IReferentialContainmentRelationship File(IContainable containee, AutoUniqueName autoUniqueName, string containmentName, DefineSecurityParentage defineSecurityParentage)
        {
            return new Containment { Os = Os, Folder = this, Containee = (EngineObject)containee, Name = containmentName, Unique = autoUniqueName == AutoUniqueName.AUTO_UNIQUE, Item = Item };
        }
    }

    internal class Containment : EngineObject, IReferentialContainmentRelationship
    {
        internal Folder Folder;
        internal EngineObject Containee;
        internal string Name;
        internal bool Unique;

        public override void Save(RefreshMode refreshMode)
        {
            lock (Os.Store)
            {
                if (Containee.IsNew)
                    throw new EngineRuntimeException("Only a saved object can be filed.");
                var name = string.IsNullOrEmpty(Name) ? Containee.Item.Name : Name;
                var taken = new HashSet<string>(Os.Store.Children(Folder.Item.Id).Where(c => c != Containee.Item).Select(c => c.Name), StringComparer.OrdinalIgnoreCase);
                if (taken.Contains(name))
                {
                    if (!Unique)
                        throw new EngineRuntimeException($"{name} already exists in {Folder.PathName}.");
                    var stem = Path.GetFileNameWithoutExtension(name);
                    var ext = Path.GetExtension(name);
                    for (int n = 1; taken.Contains(name); n++)
                        name = $"{stem}({n}){ext}";
                }
                // Filing here overwrites the containee's single parent, so filing an object again
                // moves it out of its former folder. The real Content Engine instead adds a
                // separate containment relationship, so one document can be filed in several
                // folders.
                Containee.Item.Parent = Folder.Item.Id;
                Containee.Item.Name = name;
                Os.Store.Save();
            }
        }
    }

    internal class Document : EngineObject, IDocument
    {
        private IContentElementList _content;
        private CheckinType? _checkin;
        private bool _checkout;
        internal Document Original;

        public string Name => Item.Get("p:DocumentTitle") is string t && t.Length > 0 && Item.Name == "" ? t : Item.Name;

        public CompoundDocumentState CompoundDocumentState
        {
            get => Item.Get("compound") == "true" ? CompoundDocumentState.COMPOUND_DOCUMENT : CompoundDocumentState.STANDARD_DOCUMENT;
            set => Item.Props["compound"] = value == CompoundDocumentState.COMPOUND_DOCUMENT ? "true" : "false";
        }

        public IContentElementList ContentElements
        {
            get
            {
                if (_content != null) return _content;
                var list = new ItemList();
                foreach (var f in Item.Files)
                {
                    var parts = f.Split('|');
                    list.Add(new ContentTransfer { Stored = Os.Store.FilePath(parts[0]), RetrievalName = parts.ElementAtOrDefault(1), ContentType = parts.ElementAtOrDefault(2) });
                }
                return list;
            }
            set => _content = value;
        }

        public object Reservation
        {
            get
            {
                if (string.IsNullOrEmpty(Item.CheckedOutBy))
                    throw new EngineRuntimeException("The document is not checked out.");
                // The reservation shares the document's store item and Id, so saving it changes
                // the same record. In the real library a reservation is a separate version object
                // with its own Id.
                return new Document { Os = Os, Item = Item, Original = this };
            }
        }

        public void Checkin(AutoClassify autoClassify, CheckinType checkinType)
        {
            // The auto-classify argument is ignored here.
            if (!IsNew && Original == null)
                throw new EngineRuntimeException("Only a new document or a reservation can be checked in.");
            _checkin = checkinType;
        }

        public void Checkout(ReservationType type, Id reservationId, string reservationClass, IProperties reservationProperties)
        {
            if (IsNew || !string.IsNullOrEmpty(Item.CheckedOutBy))
                throw new EngineRuntimeException("The document is new or already checked out.");
            // The reservation type, Id, class and properties are ignored here. The real call uses
            // them for the reservation object it creates.
            _checkout = true;
        }

        public override void Save(RefreshMode refreshMode)
        {
            lock (Os.Store)
            {
                if (Item.Deleted)
                    return;
                ApplyProperties();
                if (_content != null)
                {
                    if (Original == null && !IsNew)
                        throw new EngineRuntimeException("Content can only be changed on a new document or a reservation.");
                    Item.Files.Clear();
                    foreach (ContentTransfer t in _content)
                    {
                        var stored = Os.Store.PutBytes(t.Data ?? new byte[0], Path.GetExtension(t.RetrievalName ?? ""));
                        Item.Files.Add($"{stored}|{t.RetrievalName}|{t.ContentType}");
                    }
                    _content = null;
                }
                if (_checkin != null)
                {
                    int major = Item.GetInt("major"), minor = Item.GetInt("minor");
                    if (_checkin == CheckinType.MAJOR_VERSION) { major++; minor = 0; } else minor++;
                    Item.Props["major"] = major.ToString();
                    Item.Props["minor"] = minor.ToString();
                    Item.Version = Item.Version + (IsNew ? 0 : 1);
                    Item.CheckedOutBy = "";
                    _checkin = null;
                }
                if (_checkout)
                {
                    Item.CheckedOutBy = Util.UserContext.Token?.Username ?? "?";
                    _checkout = false;
                }
                if (IsNew) Os.Store.Items.Add(Item);
                IsNew = false;
                Os.Store.Save();
            }
        }
    }

    internal class ContentTransfer : IContentTransfer
    {
        internal byte[] Data;
        internal string Stored;

        public string RetrievalName { get; set; }
        public string ContentType { get; set; }

        /// <summary>
        /// The whole stream is copied into memory at once. The real content transfer reads its
        /// capture source only when the document is saved.
        /// </summary>
        public void SetCaptureSource(Stream stream)
        {
            using (var ms = new MemoryStream())
            {
                stream.CopyTo(ms);
                Data = ms.ToArray();
            }
        }

        public Stream AccessContentStream()
        {
            if (Data != null) return new MemoryStream(Data);
            return File.OpenRead(Stored);
        }
    }

    /// <summary>Stand-in: a batch of saved objects; UpdateBatch writes the store out once more.</summary>
    public class UpdatingBatch
    {
        private readonly List<IIndependentlyPersistableObject> _items = new List<IIndependentlyPersistableObject>();

        /// <summary>
        /// The domain and the refresh mode are ignored, and Add below ignores the property filter.
        /// </summary>
        public static UpdatingBatch CreateUpdatingBatchInstance(IDomain domain, RefreshMode refreshMode) => new UpdatingBatch();

        public void Add(IIndependentlyPersistableObject item, object propertyFilter)
        {
            _items.Add(item);
        }

        /// <summary>
        /// The real UpdateBatch sends every added object's pending changes to the server in one
        /// transaction. This stub only writes the added objects' stores to disk again. Pending
        /// properties, content, check-ins and check-outs of an object that was never saved on its
        /// own stay unwritten.
        /// </summary>
        public void UpdateBatch()
        {
            foreach (var store in _items.OfType<EngineObject>().Select(o => o.Os.Store).Distinct())
                lock (store) store.Save();
            _items.Clear();
        }
    }

    /// <summary>Stand-in: the factory methods the connector calls.</summary>
    public static class Factory
    {
        private static ObjectStore Os(IObjectStore os) => (ObjectStore)os;

        public static class Connection
        {
            public static IConnection GetConnection(string uri)
            {
                string folder;
                Uri u;
                // Only a rooted path or a file: URI is accepted here. Any other absolute URI, such
                // as the http address of a Content Engine, throws at once. The real GetConnection
                // makes no server call, so it fails only on later use.
                if (Path.IsPathRooted(uri ?? ""))
                    folder = uri;
                else if (Uri.TryCreate(uri, UriKind.Absolute, out u) && u.IsFile)
                    folder = u.LocalPath;
                else if (u != null)
                    throw new EngineRuntimeException("The server cannot be reached.", new WebException("Only local (file:) domains are served by this stand-in.", WebExceptionStatus.NameResolutionFailure));
                else
                    throw new EngineRuntimeException("Invalid URI.", new UriFormatException(uri));
                return new Core.Connection { Folder = folder };
            }
        }

        public static class Domain
        {
            /// <summary>
            /// The domain name and the filter are ignored here. The real call fetches the named
            /// domain from the server, with null naming the default domain.
            /// </summary>
            public static IDomain FetchInstance(IConnection connection, string name, object filter)
            {
                var c = (Core.Connection)connection;
                if (!Directory.Exists(c.Folder))
                    throw new EngineRuntimeException("The server cannot be reached.", new WebException("No domain at " + c.Folder));
                var token = UserContext.Token;
                var users = Path.Combine(c.Folder, "users.txt");
                if (token == null || (File.Exists(users) && !File.ReadAllLines(users).Contains(token.Username + ":" + token.Password)))
                    throw new EngineRuntimeException("The user is not authenticated.");
                return new Core.Domain { Folder = c.Folder, User = token.Username };
            }
        }

        public static class Folder
        {
            /// <summary>
            /// The property filter is ignored, so every value stored for the folder is readable
            /// through its Properties.
            /// </summary>
            public static IFolder FetchInstance(IObjectStore os, string path, object filter)
            {
                var item = Os(os).ByPath(path, "folder");
                if (item == null)
                    throw new EngineRuntimeException($"The folder {path} was not found.");
                return new Core.Folder { Os = Os(os), Item = item };
            }

            public static IFolder FetchInstance(IObjectStore os, Id id, object filter)
            {
                var item = Os(os).Store.Find(id.ToString());
                if (item == null || item.Kind != "folder")
                    throw new EngineRuntimeException($"The folder {id} was not found.");
                return new Core.Folder { Os = Os(os), Item = item };
            }

            public static IFolder GetInstance(IObjectStore os, string className, Id id)
            {
                // A missing id, or an item of another kind, gives null here. The real GetInstance
                // makes no server call and returns a reference whether or not the object exists;
                // the error shows only on first use.
                var item = Os(os).Store.Find(id.ToString());
                return item == null || item.Kind != "folder" ? null : new Core.Folder { Os = Os(os), Item = item };
            }

            public static IFolder CreateInstance(IObjectStore os, string className)
            {
                return new Core.Folder { Os = Os(os), Item = New(os, className, "folder", "Folder"), IsNew = true };
            }
        }

        public static class Document
        {
            public static IDocument FetchInstance(IObjectStore os, string path, object filter)
            {
                var item = Os(os).ByPath(path, "document");
                if (item == null)
                    throw new EngineRuntimeException($"The document {path} was not found.");
                return new Core.Document { Os = Os(os), Item = item };
            }

            public static IDocument FetchInstance(IObjectStore os, Id id, object filter)
            {
                var item = Os(os).Store.Find(id.ToString());
                if (item == null || item.Kind != "document")
                    throw new EngineRuntimeException($"The document {id} was not found.");
                return new Core.Document { Os = Os(os), Item = item };
            }

            public static IDocument GetInstance(IObjectStore os, string className, Id id)
            {
                // As with folders, a missing id gives null here rather than an unchecked
                // reference.
                var item = Os(os).Store.Find(id.ToString());
                return item == null || item.Kind != "document" ? null : new Core.Document { Os = Os(os), Item = item };
            }

            public static IDocument CreateInstance(IObjectStore os, string className)
            {
                return new Core.Document { Os = Os(os), Item = New(os, className, "document", "Document"), IsNew = true };
            }
        }

        /// <summary>A new, unsaved item of a class that allows instances and descends from the base kind.</summary>
        private static StoreItem New(IObjectStore os, string className, string kind, string baseClass)
        {
            var cd = Meta.ClassDescription.Find(Os(os).Store, className);
            if (cd == null || cd.AllowsInstances != true || !cd.IsA(baseClass))
                throw new EngineRuntimeException($"The class '{className}' is not a {baseClass} class that allows instances.");
            return new StoreItem { Id = new Id(Guid.NewGuid()).ToString(), Kind = kind, Class = cd.SymbolicName };
        }

        public static class ClassDescription
        {
            public static IClassDescription FetchInstance(IObjectStore os, string name, object filter)
            {
                return Meta.ClassDescription.Find(Os(os).Store, name) ?? throw new EngineRuntimeException($"The class {name} was not found.");
            }

            public static IClassDescription FetchInstance(IObjectStore os, Id id, object filter)
            {
                return FetchInstance(os, id.ToString(), filter);
            }
        }

        public static class ContentElement
        {
            public static IContentElementList CreateList() => new ItemList();
        }

        public static class ContentTransfer
        {
            public static IContentTransfer CreateInstance() => new Core.ContentTransfer();
        }

        public static class Integer32List { public static IInteger32List CreateList() => new ItemList(); }
        public static class DateTimeList { public static IDateTimeList CreateList() => new ItemList(); }
        public static class Float64List { public static IFloat64List CreateList() => new ItemList(); }
        public static class BooleanList { public static IBooleanList CreateList() => new ItemList(); }
        public static class IdList { public static IIdList CreateList() => new ItemList(); }
        public static class StringList { public static IStringList CreateList() => new ItemList(); }
    }
}
