using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;

namespace IPSxCore
{
    /// <summary>
    /// Content of a node of the image set: batch, folder, document, page, image... Every item has
    /// its node; the item is written to the data file, the node to the index.
    /// </summary>
    public abstract class Item : INotifyPropertyChanged, ICloneable
    {
        /// <summary>
        /// Names of the item types, indexed by the byte value of ItemType.
        /// </summary>
        public static readonly string[] TypeNames =
        {
            "None", "RootFolder", "Folder", "Batch", "Document", "Divider", "Page", "Image", "Layout",
            "RecycleBin", "XFolder", "Application", "Project", "Group", "Table", "Zone", "Field"
        };

        /// <summary>
        /// Names of the item types in the user's language (SetCulture).
        /// </summary>
        public static string[] LocalizedTypeNames { get; private set; } = TypeNames;

        public static void SetCulture()
        {
            LocalizedTypeNames = TypeNames.Select(n => WPFLocalizeExtension.Engine.LocalizeDictionary.TryGetString(n, out var text) ? text : n).ToArray();
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private Node _node;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private ScanningContext _scanningContext;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool _isInvalid;

        internal Item(ItemType type)
        {
            Type = type;
            Guid = Guid.NewGuid();
            _node = new Node(this);
            _scanningContext = Node.CurrentScanningContext;
        }

        protected Item(string name, ItemType type) : this(type)
        {
            if (name != null)
                _node.Name = name;
        }

        public ItemType Type { get; protected set; }

        public Guid Guid { get; set; }

        public Node Node => _node;

        public string Name
        {
            get => _node.Name;
            set => _node.Name = value;
        }

        public string DisplayName => _node.DisplayName;

        public Node Parent => _node.Parent;

        public virtual string Description => Name;

        /// <summary>
        /// The scan session the item was created in; its directory holds the item's files.
        /// </summary>
        public ScanningContext ScanningContext
        {
            get => _scanningContext;
            set
            {
                _scanningContext = value;
                Node.AddContext(value);
                OnPropertyChanged(nameof(ScanningContext));
            }
        }

        public virtual int Confidence { get; set; } = 100;

        public ActivityStatus ActivityStatus { get; set; }

        public string ActivityStatusComment { get; set; }

        /// <summary>
        /// The item failed in its activity (a processing or export error is recorded on it).
        /// </summary>
        public bool HasError => ActivityStatus == ActivityStatus.OnError;

        /// <summary>
        /// How items are read from a store: Light reads the field values without validating them
        /// (a cache of the image set is shown as it was left).
        /// </summary>
        public static Serialization Serialization { get; set; } = Serialization.Full;

        public virtual bool IsOriginal
        {
            get => false;
            set { }
        }

        public bool IsAttached => Node.IsAttached;

        public virtual string PathOnDisk => null;

        /// <summary>
        /// Path where the item's outputs were written (set by the output plug-ins).
        /// </summary>
        public string OutputPath { get; set; }

        #region Validity

        public virtual bool ToBeChecked => false;

        public virtual bool IsInvalid() => false;

        public virtual string InvalidText => ActivityStatus == ActivityStatus.OnError ? ActivityStatusComment : string.Empty;

        /// <summary>
        /// Computes the validity again and tells the tree when it changed.
        /// </summary>
        public virtual bool Validate(bool notify)
        {
            var invalid = IsInvalid();
            if (invalid != _isInvalid || notify)
            {
                _isInvalid = invalid;
                Node.OnPropertyChanged(nameof(Node.IsInvalid));
                OnPropertyChanged(nameof(InvalidText));
            }
            return !invalid;
        }

        #endregion

        #region Deletion

        public virtual bool IsDeleted() => Node.IsDeleted;

        public virtual void SetDeleted(bool value = true)
        {
            Node.InternalIsDeleted = value;
        }

        #endregion

        #region Resources

        /// <summary>
        /// Frees what the item holds in memory (pixels, layouts).
        /// </summary>
        public virtual void Free()
        {
        }

        public virtual void InvalidateThumbnail()
        {
        }

        /// <summary>
        /// Called when the item is scanned again: it takes the new variables.
        /// </summary>
        protected virtual void OnRescan(VariableCollection variables)
        {
        }

        public void Rescan(VariableCollection variables) => OnRescan(variables);

        #endregion

        #region Serialization

        /// <summary>
        /// Writes the item: its type, Guid, scan session, then its fields.
        /// </summary>
        public void Write(BinaryWriter writer)
        {
            writer.Write((byte)Type);
            writer.Write(Guid.ToByteArray());
            writer.Write(Node.GetContextIndex(_scanningContext));
            WriteFields(writer);
        }

        /// <summary>
        /// Reads an item written by Write into this item (its type is already known).
        /// </summary>
        internal void Read(BinaryReader reader)
        {
            reader.ReadByte();
            ReadHeader(reader);
            ReadFields(reader);
        }

        private void ReadHeader(BinaryReader reader)
        {
            Guid = new Guid(reader.ReadBytes(16));
            _scanningContext = Node.GetReadContext(reader.ReadInt32());
        }

        protected virtual bool WriteFields(BinaryWriter writer)
        {
            writer.Write(Confidence);
            writer.Write((int)ActivityStatus);
            writer.Write(ActivityStatusComment ?? string.Empty);
            return true;
        }

        internal virtual bool ReadFields(BinaryReader reader)
        {
            Confidence = reader.ReadInt32();
            ActivityStatus = (ActivityStatus)reader.ReadInt32();
            ActivityStatusComment = reader.ReadString();
            return true;
        }

        /// <summary>
        /// Called once the whole tree is read, so the item can resolve what refers to other nodes.
        /// </summary>
        internal virtual void PostRead(Node parent)
        {
        }

        /// <summary>
        /// Creates the item of the type written at the reader's position, for an existing node.
        /// </summary>
        internal static Item Create(BinaryReader reader, Node node)
        {
            var type = (ItemType)reader.ReadByte();
            var item = Create(type);
            item.SetNode(node);
            item.ReadHeader(reader);
            item.ReadFields(reader);
            return item;
        }

        internal static Item Create(ItemType type)
        {
            switch (type)
            {
                case ItemType.RootFolder:
                    return new RootFolder();
                case ItemType.Folder:
                    return new Folder(ItemType.Folder);
                case ItemType.Batch:
                    return new Batch();
                case ItemType.Document:
                    return new Document(ItemType.Document);
                case ItemType.Divider:
                    return new Divider();
                case ItemType.Page:
                    return new Page();
                case ItemType.Image:
                    return new Image();
                case ItemType.Layout:
                    return new Layout();
                default:
                    throw new InvalidDataException("Unknown item type " + type);
            }
        }

        /// <summary>
        /// Moves the item onto another node (the one read from the index).
        /// </summary>
        internal void SetNode(Node node)
        {
            _node = node;
            node.Item = this;
        }

        /// <summary>
        /// A copy of the item with a new Guid, on a node of its own (made by writing the item and
        /// reading it back).
        /// </summary>
        public virtual object Clone()
        {
            using (var stream = new MemoryStream())
            {
                var writer = new BinaryWriter(stream);
                WriteFields(writer);
                writer.Flush();
                stream.Position = 0;
                var copy = Create(Type);
                copy._scanningContext = _scanningContext;
                copy.ReadFields(new BinaryReader(stream));
                copy.Name = Name;
                return copy;
            }
        }

        #endregion

        #region Tree view state (IPSxDesigner TreeView)

        private bool _isExpanded;
        private bool _isSelected;

        /// <summary>Children shown in the tree views.</summary>
        public bool IsExpanded
        {
            get => _isExpanded;
            set { if (_isExpanded == value) return; _isExpanded = value; OnPropertyChanged(nameof(IsExpanded)); }
        }

        public bool IsSelected
        {
            get => _isSelected;
            set { if (_isSelected == value) return; _isSelected = value; OnPropertyChanged(nameof(IsSelected)); }
        }

        /// <summary>Row of the item in the tree's visible top-down order.</summary>
        public long NextIndex { get; set; }

        #endregion

        public override string ToString() => Name;

        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
