// Stand-in for the WorkSite (iManage) client COM library (IManage): the DMS, session, work area,
// databases, workspaces, tabs, folders and documents the WorkSite connector uses. Instead of a
// WorkSite server, the server name given to Sessions.Add is a folder on disk; each subfolder is a
// database (a fresh server gets "WORKSITE"), kept as a StandIn.LocalStore with the profile
// attributes, document types, classes, custom values, users, workspaces, folders and documents
// (every version's file under content/). A "users.txt" in the server folder ("user:password" a
// line) lists who may log in; without it every user is accepted. A missing folder is a server that
// cannot be located. Object ids read "!session:<user>:!database:<db>:!<kind>:<number>:".
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using StandIn;

namespace IManage
{
    /// <summary>
    /// Builds WorkSite-style objects over on-disk stores: ManDMS keeps the single Session, and that
    /// Session resolves databases by name and runs searches. Almost every other object is a fresh
    /// wrapper made on each property read, so changes persist only through Session fields or the
    /// database stores. Object ids from GetObjectByID follow the stub's own pattern, and the
    /// work-area kinds (favorites, subscriptions, recent, worklist) resolve before any database
    /// lookup, so their ids need no database part. Lists trimmed to the row limit report Overflow.
    /// </summary>
    internal class ObjType : IManObjectType
    {
        public ObjType(imObjectType t) { ObjectType = t; }
        public imObjectType ObjectType { get; }
    }

    public class ManDMS : IManDMS
    {
        internal Session Session;

        public IManSessions Sessions => new SessionsImpl(this);

        public void Close() => Session = null;

        public IManDateRange CreateDateRange() => new DateRange();

        public IManProfileSearchParameters CreateProfileSearchParameters() => new SearchParameters();

        public IManWorkspaceSearchParameters CreateWorkspaceSearchParameters() => new SearchParameters();

        public IManFolderSearchParameters CreateFolderSearchParameters() => new SearchParameters();

        public object GetObjectByID(string objectID)
        {
            var s = Session ?? throw new InvalidOperationException("No session.");
            var m = Regex.Match(objectID ?? "", @"^!session:([^:]*):(?:!database:([^:]*):)?!(\w+):([^:]*):$");
            if (!m.Success)
                throw new ArgumentException($"Invalid object id '{objectID}'.");
            var kind = m.Groups[3].Value;
            switch (kind)
            {
                case "favorites": return new WorkAreaFolder(s, "favorites");
                case "subscriptions": return new SubscriptionFolder(s);
                case "recent": return new RecentWorkspaces(s);
                case "worklist": return new WorkAreaFolder(s, "worklist");
            }
            var db = s.Database(m.Groups[2].Value) ?? throw new ArgumentException($"Database '{m.Groups[2].Value}' not found.");
            switch (kind)
            {
                case "database": return db;
                case "workspaces": return db.Workspaces;
                case "folder":
                case "document":
                    var item = db.Store.Find(m.Groups[4].Value);
                    if (item == null || (kind == "document") != (item.Kind == "document"))
                        throw new ArgumentException($"Object '{objectID}' not found.");
                    return db.Wrap(item);
            }
            throw new ArgumentException($"Invalid object id '{objectID}'.");
        }
    }

    internal class SessionsImpl : IManSessions
    {
        private readonly ManDMS _dms;
        public SessionsImpl(ManDMS dms) { _dms = dms; }
        /// <summary>
        /// Add replaces the DMS's one session instead of adding to a collection, so a second Add
        /// drops the first, unlike WorkSite, whose Sessions collection keeps every session added.
        /// </summary>
        public IManSession Add(string serverName) => _dms.Session = new Session(_dms, serverName);
    }

    internal class Session : IManSession
    {
        internal readonly ManDMS Dms;
        internal readonly string Folder;
        internal string User;

        public Session(ManDMS dms, string folder)
        {
            Dms = dms;
            Folder = folder;
        }

        public void Login(string userID, string password)
        {
            if (!Directory.Exists(Folder))
                throw new IOException("The remote computer cannot be located.");
            var users = Path.Combine(Folder, "users.txt");
            if (File.Exists(users) && !File.ReadAllLines(users).Contains(userID + ":" + password))
                throw new UnauthorizedAccessException("Access denied: unknown user or wrong password.");
            User = userID;
            if (!Directory.GetDirectories(Folder).Any())
                Directory.CreateDirectory(Path.Combine(Folder, "WORKSITE"));
        }

        public void Logout() => User = null;

        public bool Connected => User != null;
        /// <summary>
        /// Both row limits are fixed values in this stub, whereas WorkSite lets the caller set
        /// MaxRowsForSearch and MaxRowsNonSearch on the session.
        /// </summary>
        public int MaxRowsForSearch => 500;
        public int MaxRowsNonSearch => 1000;
        public IManDMS DMS => Dms;
        public IManWorkArea WorkArea => new WorkArea(this);

        internal List<Database> All =>
            User == null ? new List<Database>() : Directory.GetDirectories(Folder).OrderBy(d => d, StringComparer.Ordinal)
                .Select(d => new Database(this, Path.GetFileName(d))).ToList();

        public IManDatabases Databases => new DatabaseList(All);

        internal Database Database(string name) => All.FirstOrDefault(d => d.Name == name);

        internal string Prefix => $"!session:{User}:";

        public IManFolders SearchWorkspaces(ManStrings databases, IManProfileSearchParameters profileParameters, IManWorkspaceSearchParameters workspaceParameters)
        {
            var psp = (SearchParameters)profileParameters;
            var wsp = (SearchParameters)workspaceParameters;
            var hits = All.Where(d => databases.Items.Contains(d.Name))
                .SelectMany(d => d.Store.OfKind("workspace").Where(w => psp.MatchesProfile(w) && wsp.MatchesFolder(w, d)).Select(w => (IManFolder)d.Wrap(w)));
            return new FolderList(hits, MaxRowsForSearch);
        }
    }

    internal class DatabaseList : IManDatabases
    {
        private readonly List<Database> _items;
        public DatabaseList(List<Database> items) { _items = items; }
        public int Count => _items.Count;
        public IEnumerator GetEnumerator() => _items.GetEnumerator();
    }

    internal class Preferences : IManPreferences
    {
        public string GetCaptionByID(imPreferenceType type)
        {
            switch (type)
            {
                case imPreferenceType.imPreferenceFavorites: return "My Favorites";
                case imPreferenceType.imPreferenceSubscriptions: return "Subscriptions";
                case imPreferenceType.imPreferenceRecentWorkspaces: return "Recent Workspaces";
                default: return "Worklist";
            }
        }
    }

    internal class WorkArea : IManWorkArea
    {
        private readonly Session _s;
        public WorkArea(Session s) { _s = s; }
        public string ObjectID => _s.Prefix + "!workarea::";
        public IManObjectType ObjectType => new ObjType(imObjectType.imTypeWorkArea);
        public IManFolder FavoritesFolder => new WorkAreaFolder(_s, "favorites");
        public IManSubscriptionFolder SubscriptionFolder => new SubscriptionFolder(_s);
        public IManWorkspaces RecentWorkspaces => new RecentWorkspaces(_s);
        public IManObject Worklist => new WorkAreaFolder(_s, "worklist");
        public IManPreferences UserPreferences => new Preferences();
        public IManSession Session => _s;

        public IManFolders SearchFolders(ManStrings databases, IManFolderSearchParameters parameters)
        {
            var fsp = (SearchParameters)parameters;
            var hits = _s.All.Where(d => databases.Items.Contains(d.Name))
                .SelectMany(d => d.Store.Items.Where(i => !i.Deleted && (i.Kind == "folder" || i.Kind == "tab") && !i.GetBool("root") && fsp.MatchesFolder(i, d))
                    .Select(i => (IManFolder)d.Wrap(i)));
            return new FolderList(hits, _s.MaxRowsForSearch);
        }
    }

    /// <summary>Favorites and the worklist: per-user folders that hold nothing here.</summary>
    internal class WorkAreaFolder : IManFolder
    {
        protected readonly Session S;
        private readonly string _kind;
        public WorkAreaFolder(Session s, string kind) { S = s; _kind = kind; }
        public string ObjectID => S.Prefix + $"!{_kind}::";
        public virtual IManObjectType ObjectType => new ObjType(imObjectType.imTypeFolder);
        /// <summary>
        /// The Name setter ignores its value and Update does nothing here, so a rename of favorites
        /// or the worklist is silently lost, unlike a WorkSite folder, which saves changes on
        /// Update.
        /// </summary>
        public string Name { get => new Preferences().GetCaptionByID(_kind == "favorites" ? imPreferenceType.imPreferenceFavorites : imPreferenceType.imPreferenceWorklist); set { } }
        public string Description { get => ""; set { } }
        public bool Hidden => false;
        public int FolderID => 0;
        public IManDatabase Database => null;
        public IManFolders SubFolders => new FolderList(Enumerable.Empty<IManFolder>(), 0);
        public IManContents Contents => new ContentList(Enumerable.Empty<IManContent>(), 0);
        public IManObject Parent => null;
        public IManAdditionalProperties AdditionalProperties => new AdditionalProperties(null, null);
        public void Update() { }
    }

    internal class SubscriptionFolder : WorkAreaFolder, IManSubscriptionFolder
    {
        public SubscriptionFolder(Session s) : base(s, "subscriptions") { }
        public override IManObjectType ObjectType => new ObjType(imObjectType.imTypeSubscriptionFolder);
    }

    /// <summary>The workspaces the user owns, in every database.</summary>
    internal class RecentWorkspaces : IManWorkspaces
    {
        private readonly Session _s;
        public RecentWorkspaces(Session s) { _s = s; }
        public string ObjectID => _s.Prefix + "!recent::";
        public IManObjectType ObjectType => new ObjType(imObjectType.imTypeWorkspaces);
        public IEnumerator GetEnumerator() =>
            _s.All.SelectMany(d => d.Store.OfKind("workspace").Where(w => w.Get("owner") == _s.User).Select(w => d.Wrap(w))).GetEnumerator();
    }

    internal class DateValue : IManDateValue { public DateTime Value { get; set; } }

    internal class DateRange : IManDateRange { public IManDateValue AbsoluteStartDate { get; } = new DateValue(); }

    internal class SearchParameters : IManProfileSearchParameters, IManWorkspaceSearchParameters, IManFolderSearchParameters
    {
        private readonly List<(int id, string value)> _profile = new List<(int, string)>();
        private readonly List<(imFolderAttributeID id, string value)> _folder = new List<(imFolderAttributeID, string)>();

        public void Add(imProfileAttributeID id, string value) => _profile.Add(((int)id, value ?? ""));

        public void Add(imFolderAttributeID id, string value) => _folder.Add((id, value ?? ""));

        /// <summary>"*" and "?" are wildcards, "&gt;n"/"&lt;n" compare numbers, anything else is equality ignoring case.</summary>
        internal static bool Like(string actual, string pattern)
        {
            actual = actual ?? "";
            if ((pattern.StartsWith(">") || pattern.StartsWith("<")) && double.TryParse(pattern.Substring(1), NumberStyles.Float, CultureInfo.InvariantCulture, out var n))
                return double.TryParse(actual, NumberStyles.Float, CultureInfo.InvariantCulture, out var a) && (pattern[0] == '>' ? a > n : a < n);
            var re = "^" + Regex.Escape(pattern).Replace("\\*", ".*").Replace("\\?", ".") + "$";
            return Regex.IsMatch(actual, re, RegexOptions.IgnoreCase);
        }

        internal bool MatchesProfile(StoreItem item, Func<int, string> value = null)
        {
            value = value ?? (id => item.Get("a:" + id));
            // The container is no profile value: the database filters on it by the folder tree.
            return _profile.Where(p => p.id != (int)imProfileAttributeID.imProfileContainerID).All(p => Like(value(p.id), p.value));
        }

        internal bool MatchesFolder(StoreItem item, Database db) => _folder.All(f =>
        {
            switch (f.id)
            {
                case imFolderAttributeID.imFolderName: return Like(item.Name, f.value);
                case imFolderAttributeID.imFolderDescription: return Like(item.Get("description"), f.value);
                case imFolderAttributeID.imFolderOwner: return Like(item.Get("owner"), f.value);
                case imFolderAttributeID.imFolderSubtype: return (item.Kind == "tab" ? "Q" : "F") == f.value;
                default: return item.Parent == f.value;
            }
        });

        internal IEnumerable<(int id, string value)> Profile => _profile;
    }

    internal class FolderList : IManDocumentFolders, IManTabs
    {
        private List<IManFolder> _items;
        private readonly Func<string, string, bool, IManFolder> _add;

        public FolderList(IEnumerable<IManFolder> items, int max, Func<string, string, bool, IManFolder> add = null)
        {
            _items = items.ToList();
            if (max > 0 && _items.Count > max)
            {
                _items = _items.Take(max).ToList();
                Overflow = true;
            }
            _add = add;
        }

        public int Count => _items.Count;
        public bool Overflow { get; }
        public IManFolder ItemByIndex(int index) => _items[index - 1];
        public void Sort(IComparer comparer) => _items.Sort((a, b) => comparer.Compare(a, b));
        public IEnumerator GetEnumerator() => _items.GetEnumerator();

        private IManFolder Add(string name, string description, bool inherit) =>
            (_add ?? throw new InvalidOperationException("Nothing can be added here."))(name, description, inherit);

        public IManDocumentFolder AddNewDocumentFolder(string name, string description) => (IManDocumentFolder)Add(name, description, false);
        public IManDocumentFolder AddNewDocumentFolderInheriting(string name, string description) => (IManDocumentFolder)Add(name, description, true);
        public IManTab AddNewTabInheriting(string name, string description) => (IManTab)Add(name, description, true);
    }

    internal class ContentList : IManContents
    {
        private List<IManContent> _items;

        public ContentList(IEnumerable<IManContent> items, int max)
        {
            _items = items.ToList();
            if (max > 0 && _items.Count > max)
            {
                _items = _items.Take(max).ToList();
                Overflow = true;
            }
        }

        public int Count => _items.Count;
        public bool Overflow { get; }
        public void Sort(IComparer comparer) => _items.Sort((a, b) => comparer.Compare(a, b));
        public IEnumerator GetEnumerator() => _items.GetEnumerator();
    }

    internal class AdditionalProperty : IManAdditionalProperty
    {
        private readonly StoreItem _item;
        public AdditionalProperty(StoreItem item, string name) { _item = item; Name = name; }
        public string Name { get; }
        public string Value { get => _item.Get("ap:" + Name); set => _item.Props["ap:" + Name] = value ?? ""; }
    }

    /// <summary>Name/value pairs kept on a folder; written with the folder's Update.</summary>
    internal class AdditionalProperties : IManAdditionalProperties
    {
        private readonly StoreItem _item;
        public AdditionalProperties(StoreItem item, LocalStore store) { _item = item; }
        private IEnumerable<string> Names => _item == null ? Enumerable.Empty<string>() : _item.Props.Keys.Where(k => k.StartsWith("ap:")).Select(k => k.Substring(3)).ToList();
        public bool ContainsByName(string name) => Names.Contains(name);
        public IManAdditionalProperty ItemByName(string name) => ContainsByName(name) ? new AdditionalProperty(_item, name) : throw new ArgumentException($"No property {name}.");
        public IManAdditionalProperty Add(string name, string value)
        {
            if (_item == null) throw new InvalidOperationException("This folder takes no properties.");
            var p = new AdditionalProperty(_item, name) { Value = value };
            return p;
        }
        public IEnumerator GetEnumerator() => Names.Select(n => (IManAdditionalProperty)new AdditionalProperty(_item, n)).GetEnumerator();
    }
}
