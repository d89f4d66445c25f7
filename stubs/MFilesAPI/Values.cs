// Stand-in for the M-Files client COM API (MFilesAPI): the value, search and collection types the
// M-Files connector builds and reads. Collections are 1-based, as the connector indexes them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace MFilesAPI
{
    public class MFCollection<T> : IEnumerable
    {
        internal readonly List<T> Items = new List<T>();

        public int Count => Items.Count;

        public T this[int index] => Items[index - 1];

        /// <summary>Index -1 appends; any other index inserts before that 1-based place (0 = first).</summary>
        public void Add(int index, T item)
        {
            if (index < 0 || index >= Items.Count) Items.Add(item);
            else Items.Insert(Math.Max(0, index - 1), item);
        }

        public IEnumerator GetEnumerator() => Items.GetEnumerator();

        internal static TC Of<TC>(IEnumerable<T> items) where TC : MFCollection<T>, new()
        {
            var c = new TC();
            c.Items.AddRange(items);
            return c;
        }
    }

    public class TypedValue
    {
        public MFDataType DataType { get; private set; }
        public object Value { get; private set; }

        public void SetValue(MFDataType dataType, object value)
        {
            DataType = dataType;
            Value = value;
        }

        public void SetValueToNULL(MFDataType dataType)
        {
            DataType = dataType;
            Value = null;
        }

        public bool IsNULL() => Value == null;

        /// <summary>The stored form of the value (lookups as IDs, several joined with ';').</summary>
        internal string Text => ToText(DataType, Value);

        internal static string ToText(MFDataType type, object value)
        {
            if (value == null) return "";
            var inv = CultureInfo.InvariantCulture;
            switch (type)
            {
                case MFDataType.MFDatatypeInteger:
                case MFDataType.MFDatatypeLookup:
                    return Convert.ToInt32(value, inv).ToString(inv);
                case MFDataType.MFDatatypeFloating:
                    return Convert.ToDouble(value, inv).ToString("R", inv);
                case MFDataType.MFDatatypeBoolean:
                    return Convert.ToBoolean(value, inv) ? "true" : "false";
                case MFDataType.MFDatatypeDate:
                    return Convert.ToDateTime(value, inv).ToString("yyyy-MM-dd", inv);
                case MFDataType.MFDatatypeTime:
                    return Convert.ToDateTime(value, inv).ToString("HH:mm:ss", inv);
                case MFDataType.MFDatatypeTimestamp:
                    return Convert.ToDateTime(value, inv).ToString("yyyy-MM-ddTHH:mm:ss", inv);
                case MFDataType.MFDatatypeMultiSelectLookup:
                    var e = value as IEnumerable ?? throw new ArgumentException("A multi-select lookup takes a list of IDs.");
                    return string.Join(";", e.Cast<object>().Select(v => Convert.ToInt32(v, inv).ToString(inv)));
                default:
                    return value.ToString();
            }
        }
    }

    public class PropertyValue
    {
        public int PropertyDef { get; set; }
        public TypedValue TypedValue { get; set; } = new TypedValue();
        public TypedValue Value => TypedValue;
    }

    public class PropertyValues : MFCollection<PropertyValue> { }

    public class Expression
    {
        internal MFStatusType? Status;
        internal MFValueListItemPropertyDef? ItemProperty;

        public int DataPropertyValuePropertyDef { get; set; } = -1;

        /// <summary>
        /// The dataFunctionCall argument is dropped and only the status type is kept, whereas in
        /// M-Files that argument applies a data function to the status value before it is compared.
        /// </summary>
        public void SetStatusValueExpression(MFStatusType statusType, object dataFunctionCall)
        {
            Status = statusType;
        }

        /// <summary>
        /// The parent-child behavior argument is dropped and only the property is kept, whereas in
        /// M-Files it decides whether parent or child items of the value list also match.
        /// </summary>
        public void SetValueListItemExpression(MFValueListItemPropertyDef propertyDef, MFParentChildBehavior behavior)
        {
            ItemProperty = propertyDef;
        }
    }

    public class SearchCondition
    {
        public MFConditionType ConditionType { get; set; }
        public Expression Expression { get; } = new Expression();
        public TypedValue TypedValue { get; } = new TypedValue();
    }

    public class SearchConditions : MFCollection<SearchCondition> { }

    public class ObjID
    {
        public int Type { get; set; }
        public int ID { get; set; }
    }

    public class ObjVer
    {
        public ObjID ObjID { get; set; }
        public int Version { get; set; }
        public int ID => ObjID.ID;
        public int Type => ObjID.Type;
    }

    public class FileVer
    {
        public int ID { get; set; }
        public int Version { get; set; }
    }

    public class ObjectVersion
    {
        public ObjVer ObjVer { get; set; }
        public string Title { get; set; }
        public bool ObjectCheckedOut { get; set; }
    }

    public class ObjectVersionAndProperties
    {
        public ObjectVersion VersionData { get; set; }
        public ObjVer ObjVer => VersionData.ObjVer;
        public PropertyValues Properties { get; set; }
    }

    public class ObjectSearchResults : MFCollection<ObjectVersion> { }

    public class ObjectFile
    {
        public int ID { get; set; }
        public string Title { get; set; }
        public string Extension { get; set; }
        public FileVer FileVer { get; set; }
    }

    public class ObjectFiles : MFCollection<ObjectFile> { }

    public class SourceObjectFile
    {
        public string SourceFilePath { get; set; }
        public string Title { get; set; }
        public string Extension { get; set; }
    }

    public class SourceObjectFiles : MFCollection<SourceObjectFile> { }

    public class AccessControlList
    {
        /// <summary>Users allowed; empty means everyone.</summary>
        internal string[] Users = new string[0];
    }

    public class ObjType
    {
        public int ID { get; set; }
        public string NameSingular { get; set; }
        public string NamePlural { get; set; }
        public bool HasOwnerType { get; set; }
        public int OwnerType { get; set; }
        public int OwnerPropertyDef { get; set; }
        public bool CanHaveFiles { get; set; }
        public bool AllowAdding { get; set; }
        public bool RealObjectType { get; set; }
        public AccessControlList AccessControlList { get; set; } = new AccessControlList();
    }

    public class ObjTypes : MFCollection<ObjType> { }

    public class PropertyDef
    {
        public int ID { get; set; }
        public string Name { get; set; }
        public MFDataType DataType { get; set; }
        public MFDependencyRelation DependencyRelation { get; set; }
        public MFAutomaticValueType AutomaticValueType { get; set; }
        public MFUpdateType UpdateType { get; set; }
        public bool BasedOnValueList { get; set; }
        public int ValueList { get; set; }
        /// <summary>The property this one depends on (ID 0 when none).</summary>
        public PropertyDef OwnerPropertyDef { get; set; }
        public AccessControlList AccessControlList { get; set; } = new AccessControlList();
    }

    public class PropertyDefs : MFCollection<PropertyDef> { }

    public class AssociatedPropertyDef
    {
        public int PropertyDef { get; set; }
        public bool Required { get; set; }
    }

    public class AssociatedPropertyDefs : MFCollection<AssociatedPropertyDef> { }

    public class ObjectClass
    {
        public int ID { get; set; }
        public string Name { get; set; }
        public int ObjectType { get; set; }
        public int NamePropertyDef { get; set; }
        public int Workflow { get; set; }
        public AssociatedPropertyDefs AssociatedPropertyDefs { get; set; } = new AssociatedPropertyDefs();
    }

    public class ObjectClasses : MFCollection<ObjectClass> { }

    public class ValueListItem
    {
        public int ID { get; set; }
        public string Name { get; set; }
        public int OwnerID { get; set; }
    }

    public class ValueListItems : MFCollection<ValueListItem> { }

    public class ValueListItemSearchResults : MFCollection<ValueListItem> { }

    public class State
    {
        public int ID { get; set; }
        public string Name { get; set; }

        public TypedValue GetAsTypedValue()
        {
            var v = new TypedValue();
            v.SetValue(MFDataType.MFDatatypeLookup, ID);
            return v;
        }
    }

    public class States : MFCollection<State> { }

    public class ObjectVersionWorkflowState
    {
        public PropertyValue Workflow { get; set; }
        public PropertyValue State { get; set; }
        public PropertyValue VersionComment { get; set; }
    }

    public class VaultsOnServer : MFCollection<VaultOnServer> { }
}
