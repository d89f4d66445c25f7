// Stand-in for the Therefore client API (Therefore.API): enumerations, folder and folder-item
// lists, category and case-definition descriptions with their fields, keywords, queries and the
// small value types the Therefore connector uses. Descriptions are read from the server's local
// store (see Server.cs).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using StandIn;

namespace Therefore.API
{
    /// <summary>
    /// Categories and case definitions load through TheFieldOwner.LoadFrom, so Load must run before
    /// members such as CtgryNo are read. LoadFrom picks the store item of the owner's kind whose id
    /// is the given number, throws ArgumentException when there is none, and wraps the children of
    /// kind "field" under the kind name joined with that number as TheCategoryField objects. Field
    /// properties read named attributes of that StoreItem, several with defaults. Keywords and
    /// TheKeywordDictionary both select store items of kind "keyword" whose parent is a type
    /// number, and the dictionary matches values ignoring case. TheTableDataType keeps its rows
    /// sorted by row number.
    /// </summary>
    public enum TheCategoryFieldType
    {
        StringField = 1, IntField = 2, DateField = 3, LabelField = 4, MoneyField = 5, LogicalField = 6,
        NumericCounter = 7, TextCounter = 8, TableField = 9, CustomField = 10, ImageField = 11
    }

    public enum TheTypeGroup { None = 0, UserInt = 1, UserString = 2, KeywordTypeGroup = 3, CaseDefinitionTypeGroup = 4 }

    public enum TheObjectType { CategoryObject = 1, CaseDefinition = 2 }

    public enum ThePermissionType { AccessPermission = 1, CategoryArchivePermission = 2 }

    public enum TheGetObjectFlags { GetNoFolders = 0, GetAllFolders = 1 }

    public enum TheClientType { CustomApplication = 1 }

    public enum TheQueryMode { SingleCategoryQuery = 0, CaseQuery = 1 }

    public enum TheAutoAppendMode { NoAutoAppend = 0, AppendPages = 1, AppendAsNewStreams = 2 }

    public interface ITheFolder
    {
        int FolderNo { get; }
        int ParentFolderNo { get; }
        string Name { get; }
    }

    public class TheFolder : ITheFolder
    {
        public int FolderNo { get; set; }
        public int ParentFolderNo { get; set; }
        public string Name { get; set; }
    }

    public class TheFolderList : IEnumerable
    {
        private readonly List<TheFolder> _items = new List<TheFolder>();
        public int Count => _items.Count;
        public void Add(TheFolder folder) => _items.Add(folder);
        public bool Contains(int folderNo) => _items.Any(f => f.FolderNo == folderNo);
        public TheFolder Find(int folderNo) => _items.FirstOrDefault(f => f.FolderNo == folderNo);
        public IEnumerator GetEnumerator() => _items.GetEnumerator();
    }

    public interface ITheFolderItem
    {
        int ID { get; }
        string Name { get; }
        int FolderNo { get; }
        /// <summary>For a category, the number of the case definition it belongs to (0: none).</summary>
        int Data { get; }
    }

    public class TheFolderItem : ITheFolderItem
    {
        public int ID { get; set; }
        public string Name { get; set; }
        public int FolderNo { get; set; }
        public int Data { get; set; }
    }

    public class TheFolderItemList : IEnumerable
    {
        internal readonly List<TheFolderItem> Items = new List<TheFolderItem>();
        public int Count => Items.Count;
        public TheFolderItem Find(int id) => Items.FirstOrDefault(i => i.ID == id);
        public IEnumerator GetEnumerator() => Items.GetEnumerator();
    }

    public interface ITheCategoryField
    {
        int FieldNo { get; }
        TheCategoryFieldType FieldType { get; }
        string Caption { get; }
        int BelongsTo { get; }
        int BelongsToTable { get; }
        bool IsSingleKeyword { get; }
        bool IsMultipleKeyword { get; }
        bool IsForeignDatatype { get; }
        bool Visible { get; }
        bool Mandatory { get; }
        TheTypeGroup TypeGroup { get; }
        int TypeNo { get; }
        string ColName { get; }
        string ForeignCol { get; }
        bool CaseSensitive { get; }
        int CounterMode { get; }
        string DefaultVal { get; }
        int DependencyMode { get; }
        string IndexDataFieldName { get; }
        int IndexType { get; }
    }

    /// <summary>A field of a category or case definition, as the store describes it.</summary>
    public class TheCategoryField : ITheCategoryField
    {
        internal readonly StoreItem Item;
        internal TheCategoryField(StoreItem item) { Item = item; }
        public int FieldNo => Item.GetInt("fieldNo");
        public TheCategoryFieldType FieldType => (TheCategoryFieldType)Enum.Parse(typeof(TheCategoryFieldType), Item.Get("type"));
        public string Caption => Item.Name;
        public int BelongsTo => Item.GetInt("belongsTo");
        public int BelongsToTable => Item.GetInt("table");
        public bool IsSingleKeyword => Item.GetBool("single");
        public bool IsMultipleKeyword => Item.GetBool("multiple");
        public bool IsForeignDatatype => Item.GetBool("foreign");
        public bool Visible => Item.Get("visible") != "false";
        public bool Mandatory => Item.GetBool("mandatory");
        public TheTypeGroup TypeGroup => (TheTypeGroup)Enum.Parse(typeof(TheTypeGroup), Item.Get("typeGroup", "None"));
        public int TypeNo => Item.GetInt("typeNo");
        public string ColName => Item.Get("colName", "F" + FieldNo);
        public string ForeignCol => Item.Get("foreignCol", "");
        public bool CaseSensitive => false;
        public int CounterMode => 0;
        public string DefaultVal => Item.Get("default", "");
        public int DependencyMode => BelongsTo > 0 ? 1 : 0;
        public string IndexDataFieldName => ColName;
        public int IndexType => 0;
        public override string ToString() => Caption;
    }

    /// <summary>Fields of a category or case definition, in their store order.</summary>
    public abstract class TheFieldOwner
    {
        internal LocalStore Store;
        internal StoreItem Item;
        internal List<TheCategoryField> Fields = new List<TheCategoryField>();
        protected abstract string Kind { get; }

        protected void LoadFrom(int no, TheServer server)
        {
            Store = server.Store;
            Item = Store.OfKind(Kind).FirstOrDefault(i => i.Id == no.ToString(CultureInfo.InvariantCulture))
                   ?? throw new ArgumentException($"{Kind} {no} does not exist.");
            Fields = Store.Children(Kind + no, "field").Select(f => new TheCategoryField(f)).ToList();
        }

        public string Name => Item?.Name;
        public int FolderNo => Item?.GetInt("folder") ?? 0;
        public int FieldCount => Fields.Count;
        public TheCategoryField GetFieldByIndex(int index) => Fields[index];
        public TheCategoryField GetFieldByFieldNo(int fieldNo) => Fields.FirstOrDefault(f => f.FieldNo == fieldNo);
    }

    public interface ITheCategory
    {
        string Name { get; }
        int CtgryNo { get; }
        int FieldCount { get; }
        int SubCtgryFieldIx { get; }
        TheAutoAppendMode AutoAppendMode { get; }
        void Load(int categoryNo, TheServer server);
        TheCategoryField GetFieldByIndex(int index);
        TheCategoryField GetFieldByFieldNo(int fieldNo);
        bool IsAutoAppendField(int fieldNo);
        ITheObjectList GetKeywords(int fieldNo, bool includeDisabled, TheServer server);
    }

    public class TheCategory : TheFieldOwner, ITheCategory
    {
        protected override string Kind => "category";
        internal TheServer Server;
        public void Load(int categoryNo, TheServer server) { Server = server; LoadFrom(categoryNo, server); }
        public int CtgryNo => int.Parse(Item.Id);
        public int SubCtgryFieldIx => Item.GetInt("subField");
        public TheAutoAppendMode AutoAppendMode => (TheAutoAppendMode)Item.GetInt("autoAppendMode");
        public bool IsAutoAppendField(int fieldNo) => (Item.Get("autoAppend") ?? "").Split(';').Contains(fieldNo.ToString(CultureInfo.InvariantCulture));
        public ITheObjectList GetKeywords(int fieldNo, bool includeDisabled, TheServer server) => Keywords.Of(server, GetFieldByFieldNo(fieldNo));
    }

    public interface ITheCaseDefinition
    {
        string Name { get; }
        int FolderNo { get; }
        int CaseDefinitionNo { get; }
        int FieldCount { get; }
        int SubCaseFieldIx { get; }
        void Load(int caseDefinitionNo, TheServer server);
        TheCategoryField GetFieldByIndex(int index);
        TheCategoryField GetFieldByFieldNo(int fieldNo);
    }

    public class TheCaseDefinition : TheFieldOwner, ITheCaseDefinition
    {
        protected override string Kind => "casedef";
        public void Load(int caseDefinitionNo, TheServer server) => LoadFrom(caseDefinitionNo, server);
        public int CaseDefinitionNo => Item == null ? 0 : int.Parse(Item.Id);
        public int SubCaseFieldIx => Item.GetInt("subField");
    }

    public interface ITheObjectList : IEnumerable { int Count { get; } }

    internal class Keywords : ITheObjectList
    {
        private readonly List<object> _items;
        private Keywords(List<object> items) { _items = items; }
        public int Count => _items.Count;
        public IEnumerator GetEnumerator() => _items.GetEnumerator();

        internal static Keywords Of(TheServer server, TheCategoryField field)
        {
            if (field == null) throw new ArgumentException("No such field.");
            return new Keywords(server.Store.OfKind("keyword").Where(k => k.Parent == field.TypeNo.ToString(CultureInfo.InvariantCulture))
                .Select(k => (object)k.Name).ToList());
        }
    }

    public class TheKeyword
    {
        public int ID { get; set; }
        public string Value { get; set; }
        public override string ToString() => Value;
    }

    public class TheKeywordDictionary
    {
        private List<StoreItem> _items = new List<StoreItem>();

        public void LoadByTypeNo(int typeNo, TheServer server) =>
            _items = server.Store.OfKind("keyword").Where(k => k.Parent == typeNo.ToString(CultureInfo.InvariantCulture)).ToList();

        public TheKeyword GetKeyword(string value)
        {
            var k = _items.FirstOrDefault(i => string.Equals(i.Name, value, StringComparison.OrdinalIgnoreCase));
            return k == null ? null : new TheKeyword { ID = int.Parse(k.Id), Value = k.Name };
        }
    }

    /// <summary>Rows of a table field: row number → column field number → value.</summary>
    public class TheTableDataType
    {
        internal readonly SortedDictionary<int, Dictionary<int, object>> Rows = new SortedDictionary<int, Dictionary<int, object>>();

        public void SetValue(int fieldNo, int row, object value)
        {
            if (!Rows.TryGetValue(row, out var columns)) Rows[row] = columns = new Dictionary<int, object>();
            columns[fieldNo] = value;
        }
    }

    public class TheIntArray
    {
        private readonly List<int> _items;
        internal TheIntArray(IEnumerable<int> items) { _items = items.ToList(); }
        public int Count => _items.Count;
        public int this[int index] => _items[index];
    }
}
