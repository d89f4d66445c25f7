/*
 * Gives an item an indexing type and the set of fields that type defines, and keeps their
 * confidence, validity and persistence together. The type is held through a weak reference. When
 * no type is held, or it has been collected, the IndexingType getter falls back to a default
 * chosen by the item's runtime class. Field values come in from variables through SetDefaultValue
 * and then SetFormattedValue, which validates them and raises FieldsChangedEvent only between
 * BeginEdit and EndEdit. WriteFields and ReadFields store the base data, then the type name, then
 * the fields, and the two must keep that order.
 */
using IPSxCore.Exceptions;
using IPSxCore.Extensions;
using NLog;
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;

namespace IPSxCore
{
    public partial class ItemWithFields : Item, IEditableObject
    {
        private readonly static VariableCollection EmptyCollection = new VariableCollection();

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private WeakReference _kind;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool _isEditing;

        internal ItemWithFields(ItemType type)
            : base(type)
        {
        }

        protected ItemWithFields(string name, ItemType type, bool stealth = false)
            : base(name, type)
        {
            // Root folders get no indexing type. Stealth documents and batches get the empty types
            // instead of the defaults, and the default branch draws its types from TypesContext
            // rather than IndexingTypeCollection.
            switch (type)
            {
                case ItemType.RootFolder:
                    {
                        return;
                    }
                case ItemType.Page:
                    {
                        // Without a project type the collection default (no fields) is taken, so
                        // Fields is never null.
                        IndexingType = IndexingTypeCollection.DefaultPageType;
                        break;
                    }
                case ItemType.Document:
                    {
                        IndexingType = stealth ? IndexingTypeCollection.EmptyDocumentType : IndexingTypeCollection.DefaultDocumentType;
                        break;
                    }
                case ItemType.Batch:
                    IndexingType = stealth ? IndexingTypeCollection.EmptyBatchType : IndexingTypeCollection.DefaultBatchType;
                    break;
                default:
                    {
                        IndexingType = stealth ? TypesContext.EmptyDocumentType : TypesContext.DefaultDocumentType;
                        break;
                    }
            }
        }

        public event FieldsChangedHandler FieldsChangedEvent;

        public event FieldsChangedHandler FieldsDefinitionChangedEvent;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FieldCollection Fields
        {
            get;
            protected set;
        }

        public bool HasInvalidFields => Fields != null && Fields.IsInvalid();

        public override bool ToBeChecked
        {
            // The checks run in order. First, the type's confidence is compared with the item's
            // own: a type at 80 against an item at 60 gives true. Next, only for batches and
            // documents, any field flagged to be checked gives true. Otherwise the base result is
            // returned.
            get
            {
                var kind = IndexingType;
                if (kind != null && kind.Confidence > Confidence)
                    return true;
                if (Fields != null && (Type == ItemType.Batch || Type == ItemType.Document))
                {
                    foreach (Field f in Fields)
                        if (f.ToBeChecked)
                            return true;
                }
                return base.ToBeChecked;
            }
        }

        public override bool IsInvalid()
        {
            return HasInvalidFields || ToBeChecked;
        }

        public override string InvalidText
        {
            get
            {
                // Low confidence takes precedence over invalid fields, and invalid fields over an
                // error comment; a valid item with no error returns an empty string.
                if (ToBeChecked)
                    return "Confidence is too low";
                if (HasInvalidFields)
                    return "Invalid field(s)";
                return ActivityStatus == ActivityStatus.OnError ? ActivityStatusComment : string.Empty;
            }
        }

        public IndexingType IndexingType
        {
            get
            {
                // The fallback goes by runtime class, not by Type: a Batch gets the batch default,
                // a Page gets the page default, and anything else, root folders included, gets the
                // document default.
                var kind = _kind != null && _kind.IsAlive ? _kind.Target as IndexingType : null;
                if (kind == null)
                {
                    if (this is Batch)
                        kind = IndexingTypeCollection.DefaultBatchType;
                    else
                        if (this is Page)
                        kind = IndexingTypeCollection.DefaultPageType;
                    else
                        kind = IndexingTypeCollection.DefaultDocumentType;
                }
                return kind;
            }
            set => SetKind(value);
        }

        public string Kind
        {
            get => IndexingType.DisplayName;
            set => SetKind(value);
        }

        public override string PathOnDisk => VariablesOnDisk;

        public string VariablesOnDiskCopy { get; set; }

        public string VariablesOnDisk
        {
            // Unless a copy path is set, the variables file sits in the scanning directory and is
            // named after the item's Guid with ".var" appended. Setting null or empty brings the
            // derived path back.
            get => string.IsNullOrEmpty(VariablesOnDiskCopy)
                    ? Path.Combine(ScanningContext.DirectoryName, Guid.ToString() + ".var")
                    : VariablesOnDiskCopy;
            set => VariablesOnDiskCopy = value;
        }

        public void SetKind(string name)
        {
            // Null or empty picks the default type for the runtime class, checking Page before
            // Batch. Any other name must resolve for this item's Type, or a UserException is
            // thrown.
            if (string.IsNullOrEmpty(name))
            {
                if (this is Page)
                    SetKind(IndexingTypeCollection.DefaultPageType);
                else
                    if (this is Batch)
                    SetKind(IndexingTypeCollection.DefaultBatchType);
                else
                    SetKind(IndexingTypeCollection.DefaultDocumentType);
            }
            else
                SetKind(IndexingTypeCollection.Get(name, Type) ?? throw new UserException("Unknown type " + name));
        }

        protected void OnFieldsDefinitionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Fields are rebuilt only when this item's node is the selected node, or when the
            // selection is a page that has this node among its ancestors. The definition event is
            // raised in every case.
            if (Node != null && NodeSelection.SelectedNode != null)
            {
                var selected = NodeSelection.SelectedNode;
                var reg = Node == selected;
                if (!reg)
                {
                    reg = selected.Type == ItemType.Page;
                    reg &= selected.Ancestors.Contains(Node);
                }
                if (reg)
                    CreateFields();
            }

            FieldsDefinitionChangedEvent?.Invoke(this);
        }

        public void BeginEdit()
        {
            _isEditing = true;
        }

        public void EndEdit()
        {
            _isEditing = false;
        }

        public void CancelEdit()
        {
            // Only ends editing; field values changed during the edit are left as they are.
            EndEdit();
        }

        protected void AppendType(StringBuilder text)
        {
            var kind = IndexingType;
            // Nothing is appended when the type is missing or when its IsSingle reports true.
            if (kind == null || kind.IsSingle())
                return;
            text.AppendLine();
            text.AppendFormat("{0} {1}", WPFLocalizeExtension.Engine.LocalizeDictionary.GetString("Type"), kind.DisplayName);
        }

        protected override bool WriteFields(BinaryWriter writer)
        {
            // If the base write fails, nothing of this class is written. On success the type name
            // is written before the fields, the same order in which ReadFields reads them back.
            if (!base.WriteFields(writer))
                return false;
            writer.Write(Kind);
            FieldCollection.Write(writer, Fields);
            return true;
        }

        protected override void OnRescan(VariableCollection variables)
        {
            base.OnRescan(variables);
            // A rescan passes keepData as false, unlike the default of true that CreateFields
            // relies on.
            SetDefaultValue(variables, Node, false);
        }

        public void SetDefaultValue(VariableCollection variables, Node node, bool keepData = true, IContext context = null)
        {
            if (Fields != null)
                Fields.SetDefaultValue(variables, node, keepData, context);
            SetFormattedValue(node, null);
        }

        internal void SetFormattedValue(Node node, string propertyName)
        {
            if (Fields != null)
                Fields.SetFormattedValue(node, propertyName);
            // Validation runs even when there are no fields; the change event needs both fields
            // and an open edit.
            Validate(false);
            if (FieldsChangedEvent != null && Fields != null && _isEditing)
                FieldsChangedEvent(this);
        }

        public void CreateFields()
        {
            // Replaces the whole collection with a fresh one built from the current type, then
            // fills defaults from the global variables for this item's node.
            Fields = IndexingType.CreateFields(null);
            SetDefaultValue(GlobalContext.Instance.Variables, Node);
        }

        public void ResetFields()
        {
            // Requires Fields to be set; a null collection makes this loop throw
            // NullReferenceException.
            foreach (Field f in Fields)
                f.Value = null;
        }

        internal override bool ReadFields(BinaryReader reader)
        {
            if (!base.ReadFields(reader))
                return false;
            // An unknown stored type name makes SetKind throw UserException. The exception is
            // swallowed here, so the item keeps its current type and reading continues with the
            // fields.
            try { Kind = reader.ReadString(); }
            catch (UserException) { }
            if (Fields == null)
                SetKind(IndexingType);
            if (IndexingType != null)
                Fields.Read(reader, IndexingType.Fields);
            // Under light serialization the fields are read but not validated.
            if (Serialization != Serialization.Light)
                Validate(false);
            return true;
        }

        internal override void PostRead(Node parent)
        {
            if (Fields == null)
                return;
            // Each field is given this item's own Node; the parent argument is not passed on.
            foreach (Field t in Fields)
                t.PostRead(Node);
        }

        public delegate void FieldsChangedHandler(ItemWithFields sender);

        public delegate void FieldsUpdatedHandler(ItemWithFields sender);
    }
}
