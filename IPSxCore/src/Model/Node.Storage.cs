using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Media.Imaging;

namespace IPSxCore
{
    /// <summary>
    /// Reading and writing of the node tree. The index file holds the tree (type, name, flags and
    /// where the item data starts), the data file holds the items; items of a tree read without a
    /// data file stay unloaded (delayed) until ReadItems.
    /// </summary>
    public partial class Node
    {
        private static readonly List<ScanningContext> _contextList = new List<ScanningContext>();

        /// <summary>
        /// Offset of the item in the data file, for delayed nodes.
        /// </summary>
        private long _dataOffset = -1;

        /// <summary>
        /// Data file the delayed item is read from on first use.
        /// </summary>
        private BinaryReader _delayedReader;

        #region Scanning contexts

        public static IEnumerable<ScanningContext> ContextList => _contextList;

        public static int ContextCount => _contextList.Count;

        public static ScanningContext CurrentScanningContext { get; private set; }

        public static ScanningContext GetContext(int index) => index >= 0 && index < _contextList.Count ? _contextList[index] : null;

        public static int GetContextIndex(ScanningContext context) => context == null ? -1 : _contextList.IndexOf(context);

        public static void ClearContextList()
        {
            _contextList.Clear();
        }

        /// <summary>
        /// Starts a scan session: its images go to a directory of their own in the cache.
        /// </summary>
        public static ScanningContext NewScanningContext()
        {
            var context = new ScanningContext();
            _contextList.Add(context);
            CurrentScanningContext = context;
            return context;
        }

        public static void StopScanningContext(ScanningContext context)
        {
            context?.Stop();
            if (CurrentScanningContext == context)
                CurrentScanningContext = null;
        }

        internal static void AddContext(ScanningContext context)
        {
            if (context != null && !_contextList.Contains(context))
                _contextList.Add(context);
        }

        public static void WriteScanningContexts(BinaryWriter writer)
        {
            // The sessions of the items in the trees are listed (again, after a load cleared the
            // list) before they are written.
            foreach (var root in new[] { _master, Storage.Root, _stealthMaster })
                if (root != null)
                    foreach (var node in root.Descendants())
                        AddContext(node.LoadedItem?.ScanningContext);
            writer.Write(ScanningContext.Version);
            writer.Write(_contextList.Count);
            foreach (var context in _contextList)
                context.Write(writer);
        }

        /// <summary>
        /// Appends the contexts of a file to the list (Storage.Import counts the added ones);
        /// items refer to them by their position counted from the first one read here.
        /// </summary>
        public static void ReadScanningContexts(BinaryReader reader)
        {
            var version = reader.ReadInt32();
            var count = reader.ReadInt32();
            _contextBase = _contextList.Count;
            for (var i = 0; i < count; i++)
                _contextList.Add(new ScanningContext(reader, version));
        }

        /// <summary>
        /// Position in ContextList of the first context of the file being read.
        /// </summary>
        [ThreadStatic]
        private static int _contextBase;

        internal static ScanningContext GetReadContext(int index) => index < 0 ? null : GetContext(_contextBase + index);

        #endregion

        #region Writing

        /// <summary>
        /// Writes the node and its subtree: the tree to the index, the items to the data file.
        /// </summary>
        public void Write(BinaryWriter index, BinaryWriter data)
        {
            var item = Item;
            index.Write((byte)Type);
            index.Write(_name ?? string.Empty);
            index.Write(_flags & ~VolatileFlags);
            index.Write((byte)_imageType);
            index.Write((byte)_side);
            index.Write(_rotation);
            if (item != null)
            {
                index.Write(data.BaseStream.Position);
                item.Write(data);
            }
            else
                index.Write(-1L);
            var children = HasChildren() ? _children.ToArray() : new Node[0];
            index.Write(children.Length);
            foreach (var child in children)
                child.Write(index, data);
        }

        /// <summary>
        /// Saves the image files of the subtree into <paramref name="path"/> and points the items
        /// at the copies (export of a part of the tree).
        /// </summary>
        public void DoExternalExport(string path, bool overwrite)
        {
            foreach (var node in Descendants())
                (node.Item as ExternalFile)?.Export(path, overwrite);
        }

        #endregion

        #region Reading

        /// <summary>
        /// Reads a node and its subtree and appends it to the children of this node.
        /// </summary>
        public void Read(BinaryReader index, BinaryReader data)
        {
            var node = ReadNode(index, data);
            Add(node);
            node.PostRead();
        }

        /// <summary>
        /// Reads the record of this node from the index (its item from the data file, or later
        /// when there is none), then its children.
        /// </summary>
        internal void ReadInto(BinaryReader index, BinaryReader data)
        {
            var type = (ItemType)index.ReadByte();
            _name = index.ReadString();
            _flags = index.ReadUInt32();
            _imageType = (ImageType)index.ReadByte();
            _side = (ImageSide)index.ReadByte();
            _rotation = index.ReadInt32();
            _dataOffset = index.ReadInt64();
            if (_item == null)
                Type = type;
            if (_dataOffset >= 0 && data != null && _item == null)
                ReadItem(data);
            else if (_dataOffset >= 0 && data != null)
            {
                data.BaseStream.Position = _dataOffset;
                _item.Read(data);
                _dataOffset = -1;
            }
            var count = index.ReadInt32();
            ClearChildren();
            for (var i = 0; i < count; i++)
            {
                var child = ReadNode(index, data);
                Children.Add(child);
            }
        }

        private static Node ReadNode(BinaryReader index, BinaryReader data)
        {
            var node = new Node(ItemType.None);
            node.ReadInto(index, data);
            return node;
        }

        private void ReadItem(BinaryReader data)
        {
            data.BaseStream.Position = _dataOffset;
            var item = Item.Create(data, this);
            _dataOffset = -1;
            _item = item;
        }

        internal void PostRead()
        {
            foreach (var node in Descendants())
                node._item?.PostRead(node._parent);
        }

        /// <summary>
        /// A node read without its data: its item is read on first use.
        /// </summary>
        public bool IsDelayed => _item == null && _dataOffset >= 0;

        private void LoadDelayed()
        {
            if (_delayedReader == null)
                return;
            var reader = _delayedReader;
            _delayedReader = null;
            lock (reader)
                ReadItem(reader);
        }

        /// <summary>
        /// Reads the items of every delayed node of the tree from the data file.
        /// </summary>
        public void ReadItems(BinaryReader reader)
        {
            foreach (var node in Descendants().ToArray())
            {
                if (!node.IsDelayed)
                    continue;
                node._delayedReader = null;
                node.ReadItem(reader);
                node._item.PostRead(node._parent);
            }
        }

        #endregion
    }
}
