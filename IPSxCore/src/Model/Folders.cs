using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace IPSxCore
{
    public partial class ItemWithFields
    {
        /// <summary>
        /// Gives the item a type; its fields are made again from the type's descriptors.
        /// </summary>
        public void SetKind(IndexingType kind)
        {
            var old = _kind != null && _kind.IsAlive ? _kind.Target as IndexingType : null;
            if (old != null)
                old.Fields.CollectionChanged -= OnFieldsDefinitionChanged;
            _kind = kind != null ? new WeakReference(kind) : null;
            if (kind == null)
                return;
            kind.Fields.CollectionChanged += OnFieldsDefinitionChanged;
            Fields = kind.CreateFields(Fields);
            OnPropertyChanged(nameof(Kind));
            OnPropertyChanged(nameof(IndexingType));
            OnPropertyChanged(nameof(Fields));
        }

        /// <summary>
        /// Back to the default type of the item's kind (a restored item after a hard delete).
        /// </summary>
        public void ResetKind() => SetKind((string)null);
    }

    /// <summary>
    /// Container of documents (or of folders) with index fields.
    /// </summary>
    public class Folder : ItemWithFields
    {
        internal Folder(ItemType type) : base(type)
        {
        }

        public Folder(string name, ItemType type, bool stealth = false) : base(name, type, stealth)
        {
            Node.Stealth = stealth;
        }

        /// <summary>
        /// A new folder, batch or document named by the project's naming rule for the type (the
        /// counters read as the creation will advance them; FinalizeCreation or the run advances
        /// them); without a rule, a free name under <paramref name="parent"/>.
        /// The folder is not added to the parent.
        /// </summary>
        public static Folder Create(Node parent, ItemType type, bool stealth = false)
        {
            var variables = GlobalContext.Instance.Variables;
            return Create(parent, type, ref variables, stealth);
        }

        public static Folder Create(Node parent, ItemType type, ref VariableCollection variables, bool stealth = false)
        {
            Core.Context?.GetCounters(type, ref variables, 1);
            var name = Core.Context?.GetName(type, variables);
            Folder folder;
            switch (type)
            {
                case ItemType.Batch:
                    folder = new Batch(name, stealth);
                    break;
                case ItemType.Document:
                    folder = new Document(name, stealth);
                    break;
                default:
                    folder = new Folder(name, type, stealth);
                    break;
            }
            if (string.IsNullOrEmpty(name))
                folder.Name = parent != null ? parent.GetUniqueName(TypeNames[(int)type]) : TypeNames[(int)type];
            return folder;
        }

        /// <summary>
        /// Documents of the folder, directly below it or in sub-folders.
        /// </summary>
        public IEnumerable<Document> ContainedDocuments =>
            Node.Descendants().Skip(1).Where(n => n.Type == ItemType.Document && !n.IsDeleted).Select(n => n.Item as Document).Where(d => d != null);

        public IEnumerable<Page> Pages =>
            Node.Descendants().Skip(1).Where(n => n.Type == ItemType.Page && !n.IsDeleted).Select(n => n.Item as Page).Where(p => p != null);

        public int PageCount => Pages.Count();

        /// <summary>
        /// Moves a node (a page, a document) into the folder.
        /// </summary>
        public void Add(Node node) => Node.Add(node);

        public void Add(Item item) => Node.Add(item.Node);
    }

    /// <summary>
    /// Root of an image set: the top folder of the tree written by Storage.
    /// </summary>
    public class RootFolder : Folder
    {
        private BinaryReader _index;
        private BinaryReader _data;

        internal RootFolder() : base(ItemType.RootFolder)
        {
        }

        public RootFolder(string name, bool stealth = false) : base(name, ItemType.RootFolder, stealth)
        {
        }

        /// <summary>
        /// Starts reading an image set: the version of both files, then the scan sessions.
        /// </summary>
        public void Open(Stream streamIndex, Stream streamData)
        {
            _index = new BinaryReader(streamIndex);
            _data = streamData != null ? new BinaryReader(streamData) : null;
            _index.ReadUInt32();
            _data?.ReadUInt32();
            Node.ReadScanningContexts(_index);
        }

        /// <summary>
        /// Reads the tree opened by Open into this root.
        /// </summary>
        public void Read(bool isImporting = false)
        {
            var importing = ZoneCollection.IsImporting;
            ZoneCollection.IsImporting = isImporting;
            try
            {
                Node.ReadInto(_index, _data);
                Node.Type = ItemType.RootFolder;
                Node.PostRead();
            }
            finally
            {
                ZoneCollection.IsImporting = importing;
                _index = null;
                _data = null;
            }
        }
    }

    /// <summary>
    /// Document: the pages between two separations.
    /// </summary>
    public class Document : Folder
    {
        internal Document(ItemType type) : base(type)
        {
        }

        public Document(string name, bool stealth = false) : base(name, ItemType.Document, stealth)
        {
        }

        protected Document(string name, ItemType type, bool stealth) : base(name, type, stealth)
        {
        }
    }

    /// <summary>
    /// Batch: the unit that is scanned, indexed and exported together.
    /// </summary>
    public class Batch : Folder
    {
        internal Batch() : base(ItemType.Batch)
        {
        }

        public Batch(string name, bool stealth = false) : base(name, ItemType.Batch, stealth)
        {
        }

        public int ImageCount => Node.GetImageCount();

        /// <summary>
        /// Takes the children of another node (a stealth batch filled by the scan).
        /// </summary>
        public Node AdoptChildren(Node other, Node insertPoint = null)
        {
            if (other == null || !other.HasChildren())
                return Node;
            var index = insertPoint != null ? Node.GetLocationOf(insertPoint) : -1;
            foreach (var child in other.Children.ToArray())
            {
                if (index >= 0)
                    Node.Insert(index++, child);
                else
                    Node.Add(child);
            }
            return Node;
        }
    }

    /// <summary>
    /// Page: a sheet with its front and rear images. Each side keeps its own deleted state and the
    /// image operations applied to it.
    /// </summary>
    public class Page : ItemWithFields
    {
        /// <summary>
        /// Pixel type of the image shown for a page when it has several (colour, grey, bitonal).
        /// </summary>
        public static ImageType DefaultDisplayImageType { get; set; } = ImageType.Color;

        private readonly Side _front = new Side();
        private readonly Side _rear = new Side();

        internal Page() : base(ItemType.Page)
        {
        }

        public Page(string name) : base(name, ItemType.Page)
        {
        }

        public Side Front => _front;

        /// <summary>The page's image for a side (see Node.GetBestImage).</summary>
        public Image GetBestImage(ImageSide side = ImageSide.Front) => Node.GetBestImage(side);

        public Side Rear => _rear;

        private Side GetSide(bool rear) => rear ? _rear : _front;

        public IEnumerable<Guid> GetOperations(bool rear) => GetSide(rear).Operations ?? Enumerable.Empty<Guid>();

        public void AddOperation(Guid guid, bool rear) => GetSide(rear).AddOperation(guid);

        public bool IsSideDeleted(bool rear) => GetSide(rear).IsDeleted;

        /// <summary>
        /// Deletes or restores one side; the page is deleted once both sides are.
        /// </summary>
        public void SetDeleted(bool rear, bool value)
        {
            GetSide(rear).IsDeleted = value;
            foreach (var child in Node.Enumerate(rear ? ImageSide.Rear : ImageSide.Front))
                child.InternalIsDeleted = value;
            var hasRear = Node.HasChildren() && Node.Children.Any(n => n.IsRear);
            Node.InternalIsDeleted = _front.IsDeleted && (!hasRear || _rear.IsDeleted);
        }

        public override bool IsDeleted() => Node.IsDeleted;

        public override void SetDeleted(bool value = true)
        {
            _front.IsDeleted = value;
            _rear.IsDeleted = value;
            base.SetDeleted(value);
        }

        public IEnumerable<Image> Images => Node.HasChildren()
            ? Node.Children.Where(n => n.Type == ItemType.Image).Select(n => n.Item as Image).Where(i => i != null)
            : Enumerable.Empty<Image>();

        public IEnumerable<Image> GetImages(bool rear) => Images.Where(i => i.Node.IsRear == rear);

        /// <summary>
        /// Frees the pixels of the page's images (the page is no longer shown).
        /// </summary>
        public void FreeImages()
        {
            foreach (var image in Images)
                image.Free();
        }

        public override void Free()
        {
            FreeImages();
            base.Free();
        }

        public override void InvalidateThumbnail()
        {
            foreach (var image in Images)
                image.InvalidateThumbnail();
        }

        protected override bool WriteFields(BinaryWriter writer)
        {
            if (!base.WriteFields(writer))
                return false;
            _front.WriteFields(writer);
            _rear.WriteFields(writer);
            return true;
        }

        internal override bool ReadFields(BinaryReader reader)
        {
            if (!base.ReadFields(reader))
                return false;
            _front.ReadFields(reader, 264);
            _rear.ReadFields(reader, 264);
            return true;
        }
    }
}
