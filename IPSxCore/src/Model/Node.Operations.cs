using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Media.Imaging;

namespace IPSxCore
{
    /// <summary>
    /// Operations on several nodes at once (undoable changes call them twice to undo, so each one
    /// undoes itself when run again on the same list).
    /// </summary>
    public partial class Node
    {
        internal const uint DropMarkFlag = 0x10000;
        internal const uint AttachedFlag = 0x20000;

        /// <summary>
        /// A placeholder shown where dragged nodes would be dropped.
        /// </summary>
        public bool IsDropMark
        {
            get => GetBoolean(DropMarkFlag);
            set => SetBoolean(DropMarkFlag, value);
        }

        /// <summary>
        /// A page attached to the page before it (they are exported as one).
        /// </summary>
        public bool IsAttached
        {
            get => GetBoolean(AttachedFlag);
            set => SetBoolean(AttachedFlag, value);
        }

        /// <summary>
        /// The front side of a page.
        /// </summary>
        public Side Front => (Item as Page)?.Front;

        public void SetImageType(ImageType type) => ImageType = type;

        internal const uint SealedFlag = 0x40000;

        /// <summary>
        /// Closed for changes (an exported or released batch).
        /// </summary>
        public bool IsSealed
        {
            get => GetBoolean(SealedFlag);
            set => SetBoolean(SealedFlag, value);
        }

        /// <summary>
        /// Pixel type of the image shown for the page (ImageType.None: Page.DefaultDisplayImageType).
        /// </summary>
        public ImageType DisplayType { get; set; }

        public static void SetDisplayType(IEnumerable<Node> nodes, ImageType type)
        {
            if (nodes == null)
                return;
            foreach (var node in nodes)
            {
                node.DisplayType = type;
                node.OnPropertyChanged(nameof(DisplayType));
                node._item?.InvalidateThumbnail();
            }
        }

        /// <summary>
        /// The nearest parent of a type (the node itself excluded).
        /// </summary>
        public Node GetParent(ItemType type) => GetRealAncestors().Where(n => n != this).LastOrDefault(n => n.Type == type);

        /// <summary>
        /// Whether a node like <paramref name="child"/> may be put under this one: folders hold
        /// folders and batches, batches hold documents (and loose pages), documents hold pages and
        /// dividers, pages hold images and layouts.
        /// </summary>
        public bool CanContains(Node child)
        {
            if (child == null || child == this || child.Contains(this))
                return false;
            switch (Type)
            {
                case ItemType.RootFolder:
                case ItemType.Folder:
                    return child.Type == ItemType.Folder || child.Type == ItemType.Batch;
                case ItemType.Batch:
                    return child.Type == ItemType.Document || child.Type == ItemType.Page || child.Type == ItemType.Divider;
                case ItemType.Document:
                    return child.Type == ItemType.Page || child.Type == ItemType.Divider;
                case ItemType.Page:
                    return child.Type == ItemType.Image || child.Type == ItemType.Layout;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Gives a new node its first child: a batch in a folder, a document in a batch.
        /// </summary>
        public void CreateChildren()
        {
            if (HasChildren())
                return;
            ItemType type;
            switch (Type)
            {
                case ItemType.RootFolder:
                case ItemType.Folder:
                    type = ItemType.Batch;
                    break;
                case ItemType.Batch:
                    type = ItemType.Document;
                    break;
                default:
                    return;
            }
            Add(Folder.Create(this, type, Stealth).Node);
        }

        /// <summary>
        /// Validates every item of the subtree again and refreshes them.
        /// </summary>
        public void UpdateAll()
        {
            foreach (var node in Descendants())
            {
                node._item?.Validate(true);
                node.OnPropertyChanged(nameof(DisplayName));
            }
        }

        /// <summary>
        /// The language of the user interface changed: the names made from it are refreshed.
        /// </summary>
        public static void SetCulture()
        {
            foreach (var root in new[] { _master, _stealthMaster, _pending })
                if (root != null)
                    foreach (var node in root.Descendants())
                        node.OnPropertyChanged(nameof(DisplayName));
        }

        /// <summary>
        /// Takes every child out (unloading their items).
        /// </summary>
        public void Clear()
        {
            if (!HasChildren())
                return;
            foreach (var child in _children.ToArray())
                child.UnloadItem(UnloadLevel.Level1, true);
            ClearChildren();
        }

        /// <summary>
        /// Takes the given nodes out of the tree, wherever they are below this node; their files
        /// go too.
        /// </summary>
        public void DeleteChildren(IEnumerable<Node> nodes)
        {
            foreach (var node in nodes.ToArray())
                if (node != this && Contains(node))
                    node.Delete(true);
        }

        /// <summary>
        /// Number of image files below the node (deleted images excluded).
        /// </summary>
        public int CountExternalFiles() =>
            Descendants().Count(n => n.Type == ItemType.Image && !n.IsDeleted && n.LoadedItem is ExternalFile file && file.HasPath && File.Exists(file.Link));

        /// <summary>
        /// The colour image of a page (or the image itself), null when there is none.
        /// </summary>
        public Image GetColor() => FindImage(n => n.IsTrueColor);

        public Image GetGrayscale() => FindImage(n => n.IsGrayscale);

        public Image GetBitonal() => FindImage(n => n.IsBitonal);

        private Image FindImage(Func<Node, bool> predicate)
        {
            if (Type == ItemType.Image)
                return predicate(this) ? Item as Image : null;
            if (!HasChildren())
                return null;
            return _children.Where(n => n.Type == ItemType.Image && !n.IsDeleted && predicate(n)).Select(n => n.Item as Image).FirstOrDefault();
        }

        /// <summary>
        /// Computes the validity of the item again and shows it.
        /// </summary>
        public void UpdateValidity() => Item?.Validate(true);

        /// <summary>
        /// The name with the names of its parents (root excluded).
        /// </summary>
        public string LongName => PathName;

        /// <summary>
        /// Writes the images of the node to the log, with a message (to follow a batch).
        /// </summary>
        public void TraceImage(string message)
        {
            var images = Descendants().Where(n => n.Type == ItemType.Image).ToArray();
            Log.TraceInformation(string.Format("{0}: {1} image(s)", message, images.Length));
            foreach (var image in images)
                Log.TraceInformation(string.Format("  {0} {1}{2}", (image.LoadedItem as ExternalFile)?.PathOnDisk, image.Side, image.IsDeleted ? " deleted" : string.Empty));
        }

        /// <summary>
        /// Lets go of the parent that a node taken out of its children still names (a hard delete
        /// keeps it for undo); a node its parent holds again (an undone delete) stays in place.
        /// </summary>
        public void Detatch()
        {
            if (_parent != null && !_parent.Children.Contains(this))
                SetParent(null);
        }

        /// <summary>
        /// Takes the node out of the tree; with <paramref name="deleteFiles"/> the files of its
        /// images go too.
        /// </summary>
        public void Delete(bool deleteFiles)
        {
            if (deleteFiles)
            {
                foreach (var node in Descendants())
                {
                    if (!(node.LoadedItem is ExternalFile file) || file.IsSample || !file.HasPath)
                        continue;
                    file.Free();
                    FileIO.TryDelete(file.Link);
                }
            }
            Delete();
        }

        /// <summary>
        /// Identifier of the node for the activity log: the Guids of its items from the root down.
        /// </summary>
        public string ToPathId()
        {
            var ids = new List<string>();
            for (var node = this; node != null; node = node._parent)
                ids.Insert(0, node.Id.ToString("N"));
            return string.Join("/", ids);
        }

        /// <summary>
        /// Turns the images of the node (the node itself, or the images of a page, document...)
        /// by a number of degrees; the turn is applied to the pixels when the image is processed.
        /// </summary>
        public void RotateStream(int degree)
        {
            foreach (var node in Descendants().Where(n => n.Type == ItemType.Image))
                node.OrientationInDegrees += degree;
        }

        private static void Exchange(Node a, Node b)
        {
            if (a == null || b == null || a == b)
                return;
            var parentA = a._parent;
            var parentB = b._parent;
            var indexA = parentA?.GetLocationOf(a) ?? -1;
            var indexB = parentB?.GetLocationOf(b) ?? -1;
            if (parentA == null || parentB == null)
                return;
            if (parentA == parentB)
            {
                var first = Math.Min(indexA, indexB);
                var second = Math.Max(indexA, indexB);
                parentA.Children.Move(second, first);
                parentA.Children.Move(first + 1, second);
                return;
            }
            parentA.Detatch(a);
            parentB.Detatch(b);
            parentA.Insert(indexA, b);
            parentB.Insert(indexB, a);
        }

        /// <summary>
        /// Exchanges the places of the nodes two by two.
        /// </summary>
        public static void Swap(List<Node> nodes)
        {
            for (var i = 0; i + 1 < nodes.Count; i += 2)
                Exchange(nodes[i], nodes[i + 1]);
        }

        /// <summary>
        /// Exchanges the images of the pages two by two (the pages and their fields stay).
        /// </summary>
        public static void SwapPages(List<Node> nodes)
        {
            for (var i = 0; i + 1 < nodes.Count; i += 2)
            {
                var a = nodes[i];
                var b = nodes[i + 1];
                var imagesA = a.HasChildren() ? a.Children.ToArray() : new Node[0];
                var imagesB = b.HasChildren() ? b.Children.ToArray() : new Node[0];
                a.Add(imagesB);
                b.Add(imagesA);
            }
        }

        /// <summary>
        /// Makes the front images of each page rear ones and the reverse.
        /// </summary>
        public static void SwapSides(List<Node> nodes)
        {
            foreach (var page in nodes)
            {
                if (!page.HasChildren())
                    continue;
                foreach (var image in page.Children.Where(n => n.Type == ItemType.Image))
                    image.Side = image.Side == ImageSide.Rear ? ImageSide.Front : ImageSide.Rear;
                if (page.Item is Page item)
                {
                    var front = new Side();
                    front.Copy(item.Front);
                    item.Front.Copy(item.Rear);
                    item.Rear.Copy(front);
                }
            }
        }

        /// <summary>
        /// Puts the nodes, in the order of the list, in the places they hold; the list then holds
        /// their former order, so sorting again on it puts them back.
        /// </summary>
        public static void Sort(List<Node> nodes)
        {
            var slots = nodes.Where(n => n._parent != null)
                .GroupBy(n => n._parent)
                .SelectMany(g => g.Select(n => g.Key.GetLocationOf(n)).OrderBy(i => i).Select(i => Tuple.Create(g.Key, i)))
                .ToList();
            var former = slots.Select(s => s.Item1.Children[s.Item2]).ToList();
            var placed = nodes.Where(n => n._parent != null).GroupBy(n => n._parent).SelectMany(g => g).ToList();
            foreach (var node in placed)
                node._parent.Detatch(node);
            for (var i = 0; i < placed.Count; i++)
                slots[i].Item1.Insert(slots[i].Item2, placed[i]);
            nodes.Clear();
            nodes.AddRange(former);
        }

        /// <summary>
        /// Attaches each page to the page before it.
        /// </summary>
        public static void AttachPages(List<Node> nodes)
        {
            foreach (var node in nodes)
                node.IsAttached = true;
        }

        public static void DetachPages(List<Node> nodes)
        {
            foreach (var node in nodes)
                node.IsAttached = false;
        }
    }
}
