// Stand-in helper shared by the stand-ins for the vendor document-management client libraries
// (FileNet.Api, MFilesAPI, Therefore.API, IManage, the Evernote SDK). It stands in for the
// server-side repository those libraries talk to: a folder on disk holding items.xml (every
// object, folder, class and property definition as an item) and content/ (the stored files).
// Each folder is opened once per process and saved after every change, so what a connector
// creates can be browsed and read back by the same or another process.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace StandIn
{
    internal class StoreItem
    {
        public string Id;
        public string Parent = "";
        public string Kind = "";
        public string Class = "";
        public string Name = "";
        public int Version = 1;
        public bool Deleted;
        public string CheckedOutBy = "";
        public Dictionary<string, string> Props = new Dictionary<string, string>();
        public List<string> Files = new List<string>();

        public string Get(string name, string fallback = null)
        {
            string v;
            return Props.TryGetValue(name, out v) ? v : fallback;
        }

        public bool GetBool(string name) => string.Equals(Get(name), "true", StringComparison.OrdinalIgnoreCase);

        public int GetInt(string name, int fallback = 0)
        {
            int v;
            return int.TryParse(Get(name), out v) ? v : fallback;
        }
    }

    internal class LocalStore
    {
        private static readonly Dictionary<string, LocalStore> Open_ = new Dictionary<string, LocalStore>(StringComparer.Ordinal);

        public readonly string Folder;
        public readonly List<StoreItem> Items = new List<StoreItem>();
        public int NextNumber = 1;
        public bool IsNew;

        private LocalStore(string folder)
        {
            Folder = folder;
        }

        /// <summary>Opens (or creates) the store in the folder; one instance per folder and process.</summary>
        public static LocalStore Open(string folder)
        {
            folder = Path.GetFullPath(folder);
            lock (Open_)
            {
                LocalStore store;
                if (Open_.TryGetValue(folder, out store))
                    return store;
                store = new LocalStore(folder);
                store.Load();
                Open_[folder] = store;
                return store;
            }
        }

        private string File_ => Path.Combine(Folder, "items.xml");

        private void Load()
        {
            if (!File.Exists(File_))
            {
                IsNew = true;
                return;
            }
            var doc = XDocument.Load(File_);
            NextNumber = (int?)doc.Root.Attribute("next") ?? 1;
            foreach (var e in doc.Root.Elements("item"))
            {
                var item = new StoreItem
                {
                    Id = (string)e.Attribute("id"),
                    Parent = (string)e.Attribute("parent") ?? "",
                    Kind = (string)e.Attribute("kind") ?? "",
                    Class = (string)e.Attribute("class") ?? "",
                    Name = (string)e.Attribute("name") ?? "",
                    Version = (int?)e.Attribute("version") ?? 1,
                    Deleted = (bool?)e.Attribute("deleted") ?? false,
                    CheckedOutBy = (string)e.Attribute("checkedOutBy") ?? ""
                };
                foreach (var p in e.Elements("prop"))
                    item.Props[(string)p.Attribute("name")] = p.Value;
                foreach (var f in e.Elements("file"))
                    item.Files.Add(f.Value);
                Items.Add(item);
            }
        }

        public void Save()
        {
            lock (this)
            {
                Directory.CreateDirectory(Folder);
                var root = new XElement("store", new XAttribute("next", NextNumber));
                foreach (var i in Items)
                {
                    var e = new XElement("item",
                        new XAttribute("id", i.Id), new XAttribute("parent", i.Parent ?? ""),
                        new XAttribute("kind", i.Kind ?? ""), new XAttribute("class", i.Class ?? ""),
                        new XAttribute("name", i.Name ?? ""), new XAttribute("version", i.Version));
                    if (i.Deleted) e.Add(new XAttribute("deleted", true));
                    if (!string.IsNullOrEmpty(i.CheckedOutBy)) e.Add(new XAttribute("checkedOutBy", i.CheckedOutBy));
                    foreach (var p in i.Props)
                        e.Add(new XElement("prop", new XAttribute("name", p.Key), p.Value ?? ""));
                    foreach (var f in i.Files)
                        e.Add(new XElement("file", f));
                    root.Add(e);
                }
                var tmp = File_ + ".tmp";
                new XDocument(root).Save(tmp);
                if (File.Exists(File_)) File.Delete(File_);
                File.Move(tmp, File_);
                IsNew = false;
            }
        }

        public StoreItem Add(string kind, string id = null)
        {
            var item = new StoreItem { Kind = kind, Id = id ?? (NextNumber++).ToString() };
            Items.Add(item);
            return item;
        }

        public int Number() => NextNumber++;

        public StoreItem Find(string id) => Items.FirstOrDefault(i => i.Id == id && !i.Deleted);

        public IEnumerable<StoreItem> OfKind(string kind) => Items.Where(i => i.Kind == kind && !i.Deleted);

        public IEnumerable<StoreItem> Children(string parent, string kind = null) =>
            Items.Where(i => i.Parent == parent && !i.Deleted && (kind == null || i.Kind == kind));

        /// <summary>Copies a file into content/ and returns the stored name (original extension kept).</summary>
        public string PutFile(string source)
        {
            var dir = Path.Combine(Folder, "content");
            Directory.CreateDirectory(dir);
            var name = Guid.NewGuid().ToString("N") + Path.GetExtension(source);
            File.Copy(source, Path.Combine(dir, name));
            return name;
        }

        public string PutBytes(byte[] data, string extension)
        {
            var dir = Path.Combine(Folder, "content");
            Directory.CreateDirectory(dir);
            var name = Guid.NewGuid().ToString("N") + (extension ?? "");
            File.WriteAllBytes(Path.Combine(dir, name), data);
            return name;
        }

        public string FilePath(string storedName) => Path.Combine(Folder, "content", storedName);
    }
}
