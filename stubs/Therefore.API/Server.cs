// Stand-in for the Therefore client API (Therefore.API): the server connection, index data,
// documents with their streams, cases and queries the Therefore connector uses. Like the real
// client, TheServer takes the server from the client settings in the registry
// (HKCU\SOFTWARE\Therefore\Client: DCOMEnabled/DCOMServer, XMLEnabled/XMLServer), which the
// connector writes in interactive runs. Instead of a Therefore server, the DCOM server name is a
// folder on disk (a tenant is a subfolder of it), kept as a StandIn.LocalStore holding folders,
// categories and case definitions with their fields, keyword dictionaries, documents (streams
// under content/) and cases. A "users.txt" in the server folder ("user:password" a line) lists who
// may log on; without it every user is accepted. An XML web-service address (http/https) is not
// served: the stand-in goes on no network. Failures are COM errors, as the real client raises them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using Microsoft.Win32;
using StandIn;

namespace Therefore.API
{
    public class TheServer
    {
        internal const int LogonFailed = -1073741823;
        internal const int Unavailable = unchecked((int)0x800706BA);
        private string _tenant = "";

        internal LocalStore Store;
        internal string User;

        public bool Connected { get; private set; }

        public void SetTenant(string tenant) => _tenant = tenant ?? "";

        public void Connect(TheClientType clientType) => Connect(clientType, Environment.UserName, null, "", "", false, false);

        public void Connect(TheClientType clientType, string user, string password, string domain, string reserved, bool useWindowsAuthentication, bool forceLogon)
        {
            string folder = null;
            using (var key = Registry.CurrentUser.OpenSubKey("SOFTWARE\\Therefore\\Client"))
            {
                if (key != null)
                {
                    if (Convert.ToInt32(key.GetValue("XMLEnabled", 0)) == 1)
                        throw new COMException($"The web service {key.GetValue("XMLServer")} cannot be reached.", Unavailable);
                    if (Convert.ToInt32(key.GetValue("DCOMEnabled", 0)) == 1)
                        folder = key.GetValue("DCOMServer") as string;
                }
            }
            if (string.IsNullOrEmpty(folder) || !Directory.Exists(folder))
                throw new COMException($"The server '{folder}' is not available.", Unavailable);
            var users = Path.Combine(folder, "users.txt");
            if (password != null && File.Exists(users) && !File.ReadAllLines(users).Contains(user + ":" + password))
                throw new COMException("Logon failed: unknown user name or bad password.", LogonFailed);
            if (_tenant.Length > 0)
            {
                folder = Path.Combine(folder, _tenant);
                if (!Directory.Exists(folder))
                    throw new COMException($"Unknown tenant '{_tenant}'.", Unavailable);
            }
            Store = LocalStore.Open(folder);
            lock (Store)
                if (Store.IsNew)
                    Seed(Store);
            User = user;
            Connected = true;
        }

        public void Disconnect() => Connected = false;

        internal LocalStore Open => Connected ? Store : throw new COMException("Not connected.", Unavailable);

        /// <summary>
        /// The version is fixed at 12.0.0 in this stub, unlike the real client, which reports the
        /// actual version.
        /// </summary>
        public void GetVersion(out int major, out int minor, out int build)
        {
            major = 12;
            minor = 0;
            build = 0;
        }

        public void GetObjects(TheObjectType type, ThePermissionType permission, TheGetObjectFlags flags, out TheFolderItemList items, out TheFolderList folders)
        {
            var s = Open;
            items = new TheFolderItemList();
            var kind = type == TheObjectType.CaseDefinition ? "casedef" : "category";
            items.Items.AddRange(s.OfKind(kind).Select(i => new TheFolderItem
            {
                ID = int.Parse(i.Id), Name = i.Name, FolderNo = i.GetInt("folder"), Data = i.GetInt("caseDef")
            }));
            folders = new TheFolderList();
            if (flags == TheGetObjectFlags.GetAllFolders)
                foreach (var f in s.OfKind("folder"))
                    folders.Add(new TheFolder { FolderNo = int.Parse(f.Id), ParentFolderNo = f.GetInt("parent", -1), Name = f.Name });
        }

        /// <summary>
        /// The permission argument is ignored in this stub: an object is refused only when the
        /// user's name is in the item's comma-separated "deny:&lt;keywordId&gt;" list, and an
        /// unknown object gives false. The real call checks the asked permission for the user.
        /// </summary>
        public bool HasPermission(TheObjectType type, int objectNo, int keywordId, ThePermissionType permission)
        {
            var item = Open.OfKind(type == TheObjectType.CaseDefinition ? "casedef" : "category").FirstOrDefault(i => i.Id == objectNo.ToString(CultureInfo.InvariantCulture));
            return item != null && !(item.Get("deny:" + keywordId) ?? "").Split(',').Contains(User);
        }

        public void DeleteDoc(int docNo)
        {
            var s = Open;
            lock (s)
            {
                var doc = s.OfKind("document").FirstOrDefault(d => d.Id == docNo.ToString(CultureInfo.InvariantCulture))
                          ?? throw new COMException($"Document {docNo} does not exist.", -1073741800);
                doc.Deleted = true;
                s.Save();
            }
        }

        internal StoreItem Document(int docNo) =>
            Open.OfKind("document").FirstOrDefault(d => d.Id == docNo.ToString(CultureInfo.InvariantCulture))
            ?? throw new COMException($"Document {docNo} does not exist.", -1073741800);

        /// <summary>The folders, categories, fields and keywords a new server starts with.</summary>
        private static void Seed(LocalStore s)
        {
            void Folder(int no, int parent, string name)
            {
                var f = s.Add("folder", no.ToString(CultureInfo.InvariantCulture));
                f.Name = name;
                f.Props["parent"] = parent.ToString(CultureInfo.InvariantCulture);
            }
            StoreItem Category(int no, string name, int folder, string autoAppend = "")
            {
                var c = s.Add("category", no.ToString(CultureInfo.InvariantCulture));
                c.Name = name;
                c.Props["folder"] = folder.ToString(CultureInfo.InvariantCulture);
                c.Props["autoAppend"] = autoAppend;
                c.Props["autoAppendMode"] = autoAppend.Length > 0 ? "2" : "0";
                return c;
            }
            void Field(string owner, int no, string caption, TheCategoryFieldType type, bool mandatory = false,
                int belongsTo = 0, int typeNo = 0, string foreignCol = null, string colName = null, string dflt = null)
            {
                var f = s.Add("field");
                f.Parent = owner;
                f.Name = caption;
                f.Props["fieldNo"] = no.ToString(CultureInfo.InvariantCulture);
                f.Props["type"] = type.ToString();
                if (mandatory) f.Props["mandatory"] = "true";
                if (belongsTo > 0) f.Props["belongsTo"] = belongsTo.ToString(CultureInfo.InvariantCulture);
                if (typeNo > 0)
                {
                    f.Props["typeNo"] = typeNo.ToString(CultureInfo.InvariantCulture);
                    f.Props["single"] = "true";
                    f.Props["typeGroup"] = TheTypeGroup.KeywordTypeGroup.ToString();
                }
                if (foreignCol != null) f.Props["foreignCol"] = foreignCol;
                if (colName != null) f.Props["colName"] = colName;
                if (dflt != null) f.Props["default"] = dflt;
            }
            Folder(0, -1, "Therefore");
            Folder(1, 0, "Finance");
            Category(1, "Invoices", 1);
            Field("category1", 1, "Invoice No", TheCategoryFieldType.StringField, mandatory: true, colName: "InvoiceNo");
            Field("category1", 2, "Invoice Date", TheCategoryFieldType.DateField);
            Field("category1", 3, "Amount", TheCategoryFieldType.MoneyField);
            Field("category1", 4, "Paid", TheCategoryFieldType.LogicalField, dflt: "0");
            Field("category1", 5, "Customer", TheCategoryFieldType.StringField, typeNo: 100, colName: "Customer");
            Field("category1", 6, "Customer City", TheCategoryFieldType.StringField, belongsTo: 5, foreignCol: "City");
            Field("category1", 7, "Counter", TheCategoryFieldType.NumericCounter);
            Field("category1", 8, "Quantity", TheCategoryFieldType.IntField);
            Field("category1", 9, "Header", TheCategoryFieldType.LabelField);
            Category(2, "Contracts", 1, "1");
            Field("category2", 1, "Contract No", TheCategoryFieldType.StringField, mandatory: true);
            Field("category2", 2, "Party", TheCategoryFieldType.StringField);
            foreach (var (name, city) in new[] { ("Acme", "Springfield"), ("Globex", "Cypress Creek") })
            {
                var k = s.Add("keyword");
                k.Parent = "100";
                k.Name = name;
                k.Props["col:City"] = city;
            }
            s.NextNumber = 1000;
            s.Save();
        }
    }

    public interface ITheIndexData
    {
        void SetValueByFieldNo(int fieldNo, object value);
        object GetValueByFieldNo(int fieldNo);
        TheTableDataType GetTableValue(int tableFieldNo);
        void SetTableValue(int tableFieldNo, TheTableDataType value);
        void FillDependentFields(TheServer server);
    }

    /// <summary>Index values of a document (by its category) or of a case (by its case definition).</summary>
    public class TheIndexData : ITheIndexData
    {
        internal TheFieldOwner Owner;
        internal readonly Dictionary<int, object> Values = new Dictionary<int, object>();
        internal readonly Dictionary<int, TheTableDataType> Tables = new Dictionary<int, TheTableDataType>();
        internal bool FillFromExisting;

        public TheAutoAppendMode AutoAppendMode { get; set; }

        public TheCaseDefinition CaseDefinition
        {
            get => Owner as TheCaseDefinition;
            set => Owner = value;
        }

        public void SetCategory(TheCategory category) => Owner = category;

        public void SetCategory(int categoryNo, TheServer server)
        {
            var c = new TheCategory();
            c.Load(categoryNo, server);
            Owner = c;
        }

        public void SetCaseDefinition(int caseDefinitionNo, TheServer server)
        {
            var c = new TheCaseDefinition();
            c.Load(caseDefinitionNo, server);
            Owner = c;
        }

        private TheCategoryField Field(int fieldNo) =>
            (Owner ?? throw new InvalidOperationException("No category set."))
            .GetFieldByFieldNo(fieldNo) ?? throw new ArgumentException($"Field {fieldNo} does not exist.");

        public void SetValueByFieldNo(int fieldNo, object value)
        {
            var f = Field(fieldNo);
            if (value != null)
            {
                bool ok;
                switch (f.FieldType)
                {
                    case TheCategoryFieldType.IntField:
                    case TheCategoryFieldType.NumericCounter:
                    case TheCategoryFieldType.LogicalField: ok = value is int; break;
                    case TheCategoryFieldType.DateField: ok = value is DateTime; break;
                    case TheCategoryFieldType.MoneyField: ok = value is double; break;
                    default: ok = value is string || (f.IsMultipleKeyword && value is object[]); break;
                }
                if (!ok) throw new ArgumentException($"Wrong value type for field '{f.Caption}'.");
            }
            Values[fieldNo] = value;
        }

        public object GetValueByFieldNo(int fieldNo)
        {
            Field(fieldNo);
            return Values.TryGetValue(fieldNo, out var v) ? v : null;
        }

        public void SetValueByColName(string colName, object value)
        {
            var f = Owner.Fields.FirstOrDefault(x => x.ColName == colName) ?? throw new ArgumentException($"No field with column {colName}.");
            Values[f.FieldNo] = value;
        }

        public TheTableDataType GetTableValue(int tableFieldNo)
        {
            if (Field(tableFieldNo).FieldType != TheCategoryFieldType.TableField)
                throw new ArgumentException($"Field {tableFieldNo} is no table.");
            return Tables.TryGetValue(tableFieldNo, out var t) ? t : new TheTableDataType();
        }

        public void SetTableValue(int tableFieldNo, TheTableDataType value)
        {
            GetTableValue(tableFieldNo);
            Tables[tableFieldNo] = value;
        }

        public void ResetToCategoryDefaults(TheServer server)
        {
            foreach (var f in Owner.Fields.Where(f => f.DefaultVal.Length > 0))
                Values[f.FieldNo] = Parse(f, f.DefaultVal);
        }

        /// <summary>Fields that belong to a single keyword take the keyword's value of their foreign column.</summary>
        public void FillDependentFields(TheServer server)
        {
            foreach (var f in Owner.Fields.Where(f => f.BelongsTo > 0 && f.ForeignCol.Length > 0))
            {
                var parent = Owner.GetFieldByFieldNo(f.BelongsTo);
                if (parent == null || !parent.IsSingleKeyword || !Values.TryGetValue(parent.FieldNo, out var chosen) || chosen == null)
                    continue;
                var keyword = server.Open.OfKind("keyword").FirstOrDefault(k => k.Parent == parent.TypeNo.ToString(CultureInfo.InvariantCulture) &&
                                                                             string.Equals(k.Name, chosen.ToString(), StringComparison.OrdinalIgnoreCase));
                if (keyword != null)
                    Values[f.FieldNo] = keyword.Get("col:" + f.ForeignCol);
            }
        }

        public void FillAutoAppendFields(TheServer server) => FillFromExisting = true;

        /// <summary>
        /// The includeDisabled argument is ignored in this stub and every keyword of the field is
        /// listed, unlike the real call, which leaves out disabled keywords unless it is asked for
        /// them.
        /// </summary>
        public ITheObjectList GetKeywords(int fieldNo, bool includeDisabled, TheServer server) => Keywords.Of(server, Field(fieldNo));

        internal static object Parse(TheCategoryField f, string text)
        {
            if (string.IsNullOrEmpty(text)) return null;
            var inv = CultureInfo.InvariantCulture;
            switch (f.FieldType)
            {
                case TheCategoryFieldType.IntField:
                case TheCategoryFieldType.NumericCounter:
                case TheCategoryFieldType.LogicalField: return int.Parse(text, inv);
                case TheCategoryFieldType.DateField: return DateTime.ParseExact(text, "yyyy-MM-dd", inv);
                case TheCategoryFieldType.MoneyField: return double.Parse(text, inv);
                default: return f.IsMultipleKeyword ? (object)text.Split('\n').Cast<object>().ToArray() : text;
            }
        }

        internal static string Format(object value)
        {
            var inv = CultureInfo.InvariantCulture;
            switch (value)
            {
                case null: return "";
                case DateTime d: return d.ToString("yyyy-MM-dd", inv);
                case double m: return m.ToString("R", inv);
                case object[] many: return string.Join("\n", many.Select(Format));
                case IFormattable x: return x.ToString(null, inv);
                default: return value.ToString();
            }
        }

        /// <summary>
        /// Checks mandatory fields and keyword values, numbers the counters, and writes the values
        /// into the item ("f:&lt;field&gt;", table cells "t:&lt;table&gt;:&lt;row&gt;:&lt;field&gt;").
        /// </summary>
        internal void WriteTo(StoreItem item, LocalStore s, bool isNew)
        {
            foreach (var f in Owner.Fields)
            {
                if (f.FieldType == TheCategoryFieldType.NumericCounter || f.FieldType == TheCategoryFieldType.TextCounter)
                {
                    if (isNew)
                    {
                        var key = $"counter:{Owner.GetType().Name}{Owner.Item.Id}:{f.FieldNo}";
                        var next = Owner.Item.GetInt(key) + 1;
                        Owner.Item.Props[key] = next.ToString(CultureInfo.InvariantCulture);
                        Values[f.FieldNo] = f.FieldType == TheCategoryFieldType.NumericCounter ? (object)next : next.ToString(CultureInfo.InvariantCulture);
                    }
                    continue;
                }
                Values.TryGetValue(f.FieldNo, out var value);
                if (value == null && !isNew && FillFromExisting) continue;
                if (f.Mandatory && (value == null || Format(value).Length == 0) && string.IsNullOrEmpty(item.Get("f:" + f.FieldNo)))
                    throw new COMException($"The mandatory field '{f.Caption}' has no value.", -1073741790);
                if (f.IsSingleKeyword && value != null && !s.OfKind("keyword").Any(k => k.Parent == f.TypeNo.ToString(CultureInfo.InvariantCulture) &&
                                                                                           string.Equals(k.Name, value.ToString(), StringComparison.OrdinalIgnoreCase)))
                    throw new COMException($"'{value}' is not a keyword of field '{f.Caption}'.", -1073741789);
            }
            foreach (var v in Values)
                item.Props["f:" + v.Key] = Format(v.Value);
            foreach (var t in Tables)
                foreach (var row in t.Value.Rows)
                    foreach (var cell in row.Value)
                        item.Props[$"t:{t.Key}:{row.Key}:{cell.Key}"] = Format(cell.Value);
        }

        internal void ReadFrom(StoreItem item)
        {
            foreach (var f in Owner.Fields)
                if (item.Props.TryGetValue("f:" + f.FieldNo, out var text))
                    Values[f.FieldNo] = Parse(f, text);
        }
    }

    public interface ITheDocument
    {
        string Retrieve(int docNo, string fileName, TheServer server);
        int StreamCount { get; }
        void GetStreamInfo(int streamNo, out string streamName);
        void ExtractStream(int streamNo, string target);
        void Close();
    }

    public class TheDocument : ITheDocument
    {
        private readonly List<(string path, string name)> _newStreams = new List<(string, string)>();
        private List<(string stored, string name)> _streams = new List<(string, string)>();
        private LocalStore _store;

        public TheIndexData IndexData { get; } = new TheIndexData();

        /// <summary>Starts a new document; fileName receives its local working file.</summary>
        public void Create(ref string fileName)
        {
            fileName = Path.Combine(Path.GetTempPath(), "the" + Guid.NewGuid().ToString("N") + ".thex");
            File.WriteAllText(fileName, "");
        }

        public void AddStream(string path, string streamName, int streamNo)
        {
            if (!File.Exists(path)) throw new COMException($"File not found: {path}", -1073741788);
            _newStreams.Add((path, streamName));
        }

        public int Archive(TheServer server, int docNo) => Archive(server, docNo, "", false);

        /// <summary>Archives a new document, or with a number above 0 appends the streams to that document.</summary>
        public int Archive(TheServer server, int docNo, string comment, bool keepCheckedOut)
        {
            var s = server.Open;
            lock (s)
            {
                if (!(IndexData.Owner is TheCategory category))
                    throw new COMException("No category set.", -1073741787);
                var isNew = docNo <= 0;
                StoreItem item;
                if (isNew)
                {
                    if (_newStreams.Count == 0) throw new COMException("A document needs at least one stream.", -1073741786);
                    item = new StoreItem { Kind = "document", Id = s.Number().ToString(CultureInfo.InvariantCulture) };
                    item.Props["category"] = category.Item.Id;
                    item.Props["createdBy"] = server.User ?? "";
                    item.Props["created"] = DateTime.Now.ToString("o", CultureInfo.InvariantCulture);
                }
                else
                {
                    item = server.Document(docNo);
                    if (item.Get("category") != category.Item.Id)
                        throw new COMException($"Document {docNo} is in another category.", -1073741785);
                }
                IndexData.WriteTo(item, s, isNew);
                foreach (var (path, name) in _newStreams)
                    item.Files.Add($"{s.PutFile(path)}|{name}");
                if (isNew) s.Items.Add(item);
                else item.Version++;
                s.Save();
                _newStreams.Clear();
                return int.Parse(item.Id);
            }
        }

        /// <summary>Loads a document; the answer is its local working file.</summary>
        public string Retrieve(int docNo, string fileName, TheServer server)
        {
            var item = server.Document(docNo);
            _store = server.Open;
            var category = new TheCategory();
            category.Load(item.GetInt("category"), server);
            IndexData.SetCategory(category);
            IndexData.ReadFrom(item);
            _streams = item.Files.Select(f => f.Split('|')).Select(p => (p[0], p[1])).ToList();
            var local = string.IsNullOrEmpty(fileName) ? Path.Combine(Path.GetTempPath(), $"the{docNo}_{Guid.NewGuid():N}.thex") : fileName;
            File.WriteAllLines(local, _streams.Select(x => x.name));
            return local;
        }

        public int StreamCount => _streams.Count;

        public void GetStreamInfo(int streamNo, out string streamName) => streamName = _streams[streamNo].name;

        /// <summary>Writes a stream into a folder (under its name) or to a file path.</summary>
        public void ExtractStream(int streamNo, string target)
        {
            var (stored, name) = _streams[streamNo];
            var path = Directory.Exists(target) ? Path.Combine(target, name) : target;
            File.Copy(_store.FilePath(stored), path, true);
        }

        public void Close()
        {
            _streams = new List<(string, string)>();
        }
    }

    public interface ITheDocumentProperties
    {
        void Load(int docNo, int version, TheServer server);
        int DocNo { get; }
    }

    public class TheDocumentProperties : ITheDocumentProperties
    {
        /// <summary>
        /// The version argument is not used in this stub and only the document's existence is
        /// checked, unlike the real call, which loads the properties of the given version of the
        /// document.
        /// </summary>
        public void Load(int docNo, int version, TheServer server)
        {
            var item = server.Document(docNo);
            DocNo = int.Parse(item.Id);
        }

        public int DocNo { get; private set; }
    }

    public interface ITheCase
    {
        void Load(int caseNo, TheServer server);
        TheIntArray GetDocuments(int categoryNo);
    }

    public class TheCase : ITheCase
    {
        private StoreItem _item;
        private LocalStore _store;

        public TheIndexData IndexData { get; } = new TheIndexData();

        public TheCaseDefinition CaseDefinition { get; } = new TheCaseDefinition();

        public void Load(int caseNo, TheServer server)
        {
            _store = server.Open;
            _item = _store.OfKind("case").FirstOrDefault(c => c.Id == caseNo.ToString(CultureInfo.InvariantCulture))
                    ?? throw new COMException($"Case {caseNo} does not exist.", -1073741784);
            CaseDefinition.Load(_item.GetInt("caseDef"), server);
            IndexData.CaseDefinition = CaseDefinition;
            IndexData.ReadFrom(_item);
        }

        public int Create(TheServer server)
        {
            var s = server.Open;
            lock (s)
            {
                var def = IndexData.CaseDefinition ?? throw new COMException("No case definition set.", -1073741787);
                var item = new StoreItem { Kind = "case", Id = s.Number().ToString(CultureInfo.InvariantCulture) };
                item.Props["caseDef"] = def.Item.Id;
                IndexData.WriteTo(item, s, true);
                s.Items.Add(item);
                s.Save();
                _item = item;
                _store = s;
                return int.Parse(item.Id);
            }
        }

        public TheIntArray GetDocuments(int categoryNo) =>
            new TheIntArray(_store.OfKind("document").Where(d => d.Get("f:" + CaseNoField(categoryNo)) == _item.Id && d.GetInt("category") == categoryNo)
                .Select(d => int.Parse(d.Id)));

        private string CaseNoField(int categoryNo) =>
            _store.Children("category" + categoryNo, "field").FirstOrDefault(f => f.Get("colName") == "CaseNo")?.Get("fieldNo") ?? "-";
    }

    public interface ITheQueryResultRow { int DocNo { get; } }

    public class TheQueryResultRow : ITheQueryResultRow
    {
        public int DocNo { get; internal set; }
    }

    public interface ITheQueryResult : IEnumerable { int Count { get; } }

    public class TheQueryResult : ITheQueryResult
    {
        internal readonly List<TheQueryResultRow> Rows = new List<TheQueryResultRow>();
        public int Count => Rows.Count;
        public TheQueryResultRow this[int index] => Rows[index];
        public IEnumerator GetEnumerator() => Rows.GetEnumerator();
    }

    public class TheConditionList
    {
        internal readonly List<(int fieldNo, string value)> Items = new List<(int, string)>();
        public int Count => Items.Count;
        public void Add(int fieldNo, string condition) => Items.Add((fieldNo, condition ?? ""));
    }

    public class TheSelectFieldList
    {
        internal readonly List<TheCategoryField> Items = new List<TheCategoryField>();
        public void Add(TheCategoryField field) => Items.Add(field);
    }

    public interface ITheQuery
    {
        TheQueryMode Mode { get; set; }
        TheCategory Category { get; }
        TheCaseDefinition CaseDefinition { get; }
        TheQueryResult Execute(TheServer server);
    }

    /// <summary>
    /// Finds the documents of a category (or, in case mode, the cases of a case definition)
    /// whose fields meet every condition: "EMPTY" for no value, "&lt;n"/"&gt;n" for numbers,
    /// "*" as wildcard, otherwise equality (dates and amounts as the client's culture writes them).
    /// </summary>
    public class TheQuery : ITheQuery
    {
        public TheQueryMode Mode { get; set; }
        public TheCategory Category { get; } = new TheCategory();
        public TheCaseDefinition CaseDefinition { get; } = new TheCaseDefinition();
        public TheConditionList Conditions { get; } = new TheConditionList();
        public TheSelectFieldList SelectFields { get; } = new TheSelectFieldList();

        public TheQueryResult Execute(TheServer server)
        {
            var s = server.Open;
            TheFieldOwner owner = Mode == TheQueryMode.CaseQuery ? (TheFieldOwner)CaseDefinition : Category;
            if (owner.Item == null) throw new COMException("The query has no category.", -1073741783);
            var items = Mode == TheQueryMode.CaseQuery
                ? s.OfKind("case").Where(c => c.Get("caseDef") == owner.Item.Id)
                : s.OfKind("document").Where(d => d.Get("category") == owner.Item.Id);
            var result = new TheQueryResult();
            foreach (var item in items.Where(i => Conditions.Items.All(c => Matches(owner.GetFieldByFieldNo(c.fieldNo), i.Get("f:" + c.fieldNo, ""), c.value))))
                result.Rows.Add(new TheQueryResultRow { DocNo = int.Parse(item.Id) });
            return result;
        }

        private static bool Matches(TheCategoryField field, string stored, string condition)
        {
            if (field == null) throw new COMException("Unknown query field.", -1073741782);
            if (condition == "EMPTY") return stored.Length == 0;
            var value = stored.Length == 0 ? null : TheIndexData.Parse(field, stored);
            if ((condition.StartsWith("<") || condition.StartsWith(">")) && double.TryParse(condition.Substring(1), NumberStyles.Float, CultureInfo.InvariantCulture, out var n))
                return value != null && double.TryParse(TheIndexData.Format(value), NumberStyles.Float, CultureInfo.InvariantCulture, out var a) && (condition[0] == '<' ? a < n : a > n);
            switch (value)
            {
                case null: return condition.Length == 0;
                case DateTime d: return DateTime.TryParse(condition, CultureInfo.CurrentCulture, DateTimeStyles.None, out var c) && c.Date == d.Date;
                case double m: return double.TryParse(condition, NumberStyles.Any, CultureInfo.CurrentCulture, out var x) && x == m;
                case int i when field.FieldType == TheCategoryFieldType.LogicalField:
                    return (i != 0) == (condition == "1" || condition.Equals("true", StringComparison.OrdinalIgnoreCase));
            }
            var pattern = "^" + System.Text.RegularExpressions.Regex.Escape(condition).Replace("\\*", ".*") + "$";
            return System.Text.RegularExpressions.Regex.IsMatch(TheIndexData.Format(value), pattern, System.Text.RegularExpressions.RegexOptions.IgnoreCase);
        }
    }
}
