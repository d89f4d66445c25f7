/*
 * Tracks the image currently being imported or scanned for one input stream, and publishes its
 * properties as expression variables on a GlobalContext that may be shared. Incoming paths go
 * through PushImage. When the arrangement splits pages, each sheet is buffered per side and color
 * class in Buffer, cut into halves, and the halves are queued in Images with page and side
 * prefixes. When the arrangement merges pages, two sheets are buffered and joined into one file.
 * SetImage() takes entries back off that queue, and Flush releases whatever is still buffered. The
 * SetImage overloads then register the image with the global context and refresh the Image.* and
 * Input.* variables.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using StringExpression = IPSxCore.Expression.StringExpression;
using BooleanExpression = IPSxCore.Expression.BooleanExpression;

namespace IPSxCore
{
    /// <summary>
    /// Image state for one stream. Most properties read Global.Image first, then the local Node,
    /// then the IDRS image.
    /// </summary>
    public class StreamContext
    {
        #region constructor/destructor

        /// <summary>
        /// Resets the static split-separation page counter to -1, so creating any context restarts
        /// numbering for every instance.
        /// </summary>
        public StreamContext(GlobalContext global)
        {
            IsImporting = true;
            _pageIndex = -1;
            // When GlobalContext.ShareContext is set, the passed context is ignored and all
            // streams share the singleton.
            this.global = GlobalContext.ShareContext ? GlobalContext.Instance : global;
        }
        
        /// <summary>
        /// A child context reuses its parent's global context and records the parent as Root, which
        /// makes IsRoot false.
        /// </summary>
        public StreamContext(StreamContext parent) : this(parent.global)
        {
            Root = parent;
        }
        
        /// <summary>
        /// Only drops the references held here; no image object is disposed.
        /// </summary>
        ~StreamContext()
        {
            Invalidate();
        }

        #endregion

        #region member access

        public GlobalContext Global { get { return global; } }
        public bool Duplex { get { return global.Duplex; } }
        public bool IsRoot { get { return Root == null; } }
        private bool HasPath { get { return !String.IsNullOrEmpty(imagePath); } }
        public bool HasImage { get { return HasIpsxImage || HasIdrsImage; } }
        public bool HasIdrsImage { get { return idrsImage != null; } }
        /// <summary>
        /// A Node whose PixelSize is empty counts as no image, so HasImage then depends on the IDRS
        /// image alone.
        /// </summary>
        private bool HasIpsxImage { get { return ipsxImage != null && !IpsxImage.PixelSize.IsEmpty; } }

        /// <summary>
        /// False only when there is neither an image nor a path. With a path but no loaded image,
        /// it is true only if Global.Image is set.
        /// </summary>
        private bool ReadHeader()
        {
            if (!HasImage && !HasPath)
                return false;
            return (HasIpsxImage ||
                    HasIdrsImage ||
                    Global.Image != null);
        }

        /// <summary>
        /// Like the other image properties, returns 0 when no image source exists, rather than
        /// throwing.
        /// </summary>
        private int BitsPerPixel
        {
            get
            {
                if (Global.Image != null)
                    return Global.Image.BitsPerPixel;
                return (HasIpsxImage ? IpsxImage.BitsPerPixel :
                       (HasIdrsImage ? (int)idrsImage.BitsPerPixel : 0));
            }
        }

        /// <summary>
        /// A missing Global.Image or Node makes both IsRear and IsFront false, so an image can be
        /// neither side.
        /// </summary>
        private bool IsRear { get { return Global.Image?.Node != null && Global.Image.Node.IsRear; } }
        private bool IsFront { get { return Global.Image?.Node != null && Global.Image.Node.IsFront; } }
        public bool IsOriginal { get { return Global.Image != null && Global.Image.IsOriginal; } }

        /// <summary>
        /// The fallback checks the Node's ImageType first, and only then treats 1 bpp as bitonal.
        /// </summary>
        public bool IsBitonal
        {
            get
            {
                if (Global.Image != null)
                    return Global.Image.Node.IsBitonal;
                return (HasIpsxImage ? ipsxImage.ImageType == ImageType.Bitonal : BitsPerPixel == 1);
            }
        }

        public bool IsGrayscale
        {
            get
            {
                if (Global.Image != null)
                    return Global.Image.Node.IsGrayscale;
                return (HasIpsxImage ? ipsxImage.ImageType == ImageType.Gray8 :
                       (HasIdrsImage && idrsImage.ColorMode == IDRSNET.ColorMode.Grayscale));
            }
        }

        public bool IsTrueColor
        {
            get
            {
                if (Global.Image != null)
                    return Global.Image.Node.IsTrueColor;
                return (HasIpsxImage ? ipsxImage.ImageType == ImageType.Rgb24 :
                       (HasIdrsImage && idrsImage.BitsPerPixel == 24));
            }
        }

        private int Width
        {
            get
            {
                if (Global.Image != null)
                    return Global.Image.Width;
                return (HasIpsxImage ? IpsxImage.PixelSize.Width :
                       (HasIdrsImage ? (int)idrsImage.Width : 0));
            }
        }

        private int Height
        {
            get
            {
                if (Global.Image != null)
                    return Global.Image.Height;
                return (HasIpsxImage ? IpsxImage.PixelSize.Height :
                       (HasIdrsImage ? (int)idrsImage.Height : 0));
            }
        }
        
        /// <summary>
        /// When nothing is loaded, ReadHeader is called and its result is discarded; the resolution
        /// is reported as 0.
        /// </summary>
        private int Resolution
        {
            get
            {
                if (Global.Image != null)
                    return Global.Image.Resolution;
                if (HasIpsxImage)
                    return IpsxImage.Resolution;
                if (HasIdrsImage)
                    return (int)idrsImage.Resolution;
                ReadHeader();
                return 0;
            }
        }

        /// <summary>
        /// Front is simply the negation of the global Rear flag, so it is true whenever Rear is
        /// false.
        /// </summary>
        public bool Front { get { return !Rear; } }
        public bool Rear { get { return global.Rear; } }
        public bool Deleted { get { return global.Deleted; } }
        public int DocumentCount { get { return global.DocumentCount; } }
        public int PageIndex { get { return global.PageIndex; } }
        public int ImageIndex { get { return global.ImageIndex; } }

        public string DocumentPath
        {
            get
            {
                return global.DocumentPath;
            }
            set
            {
                global.DocumentPath = value;
            }
        }
        
        /// <summary>
        /// Check if the current context is a new document
        /// </summary>
        /// <returns>Returns true if the context is a new document</returns>
        public bool IsNewDocument()
        {
            return global.IsNewDocument();
        }

        /// <summary>
        /// Check if the current context is the last image of the current document
        /// </summary>
        /// <returns>Returns true if the context is the last image of the document, else false</returns>
        public bool IsLastImage()
        {
            // The larger of ImageCount and ImageTotalCount is used; -1 for the total means
            // unknown. Example: count 3, total 5 and ImageIndex 5 give true; ImageIndex 3 gives
            // false.
            int count = Global.ImageCount;
            int totalCount = Global.ImageTotalCount;
            if (totalCount > -1 && totalCount > count) count = totalCount;
            return (count > 0 && count == ImageIndex);
        }

        public void StopReadingStorage()
        {
            // Importing is switched back on before the global stops reading, so later SetImage
            // calls create new images again.
            IsImporting = true;
            Global.StopReadingStorage();
        }

        #endregion

        // === scanning ================================================

        #region members

        public bool IsImporting { get; set; }
        public bool IsRescaning { get; protected set; }
        public bool PageIsComplete { get; set; } = true;

        /// <summary>
        /// Values for the public Status field; only StatusOk is assigned here.
        /// </summary>
        public static readonly int StatusOk = 0;
        public static readonly int StatusStop = 1;
        public static readonly int StatusAbort = 2;
        
        public int Status = IPSxCore.StreamContext.StatusOk;
        /// <summary>
        /// Queue of pending paths. An entry may carry an "N$" page prefix, an "F#"/"R#" side prefix
        /// and an "X#" marker meaning the path must be buffered again when dequeued.
        /// </summary>
        public List< string> Images = new List< string>();

        /// <summary>
        /// The context's GlobalContext, possibly the shared singleton; every variable write goes
        /// here.
        /// </summary>
        protected GlobalContext global;
        /// <summary>
        /// The parent context, or null for a context built directly from a GlobalContext.
        /// </summary>
        protected StreamContext Root;

        private string imagePath;
        /// <summary>
        /// Only one of idrsImage and ipsxImage is normally set after SetImage, and Invalidate
        /// clears both together with imagePath.
        /// </summary>
        private IDRSNET.CImage idrsImage;
        private Node ipsxImage;

        /// <summary>
        /// Holds sheets awaiting split or merge, keyed by side, color class and, for merges, a 1/2
        /// suffix (for example "FC" or "RB2").
        /// </summary>
        private readonly Dictionary< string, string> Buffer =
        new Dictionary< string, string>();
        /// <summary>
        /// The order matters: Split uses each key's position, with 0-2 for front and 3-5 for rear,
        /// to place halves on output pages.
        /// </summary>
        private readonly static string[] _keys = {"FB", "FC", "FG", "RB", "RC", "RG"};

        /// <summary>
        /// Counts images received since the last completed page; SetScannedImage resets it when a
        /// page is complete.
        /// </summary>
        private int _nbScannedImages = 0;

		// Variables for SplitMultipageSeparation
        private static int _pageIndex = -1;
    
        #endregion

        // === document operation ======================================

        #region member access

        /// <summary>
        /// Create a new document and return the new document index
        /// </summary>
        public int NewDocument()
        {
            return global.NewDocument();
        }

		/// <summary>
		/// Create a new document using the provided path and return new document index.
		/// </summary>
		public int NewDocument(string docPath)
		{
			return global.NewDocument(docPath, null, false);
		}

        #endregion

        #region image operation

        /// <summary>
        /// Clears the cached path and both image references; the IpsxImage getter then falls back
        /// to Global.Image.
        /// </summary>
        public void Invalidate()
        {
            ipsxImage = null;
            idrsImage = null;
            imagePath = null;
        }

        /// <summary>
        /// Shares references with the other context rather than copying image data; anything the
        /// other context lacks stays null here.
        /// </summary>
        public void CopyImage(StreamContext other)
        {
            Invalidate();
            if (other.HasPath)
                imagePath = other.imagePath;
            if (other.HasIdrsImage)
                idrsImage = other.idrsImage;
            if (other.HasIpsxImage)
                ipsxImage = other.ipsxImage;
        }

        /// <summary>
        /// The file size is read from disk and is 0 when there is no path or the file is missing.
        /// Portrait and landscape are both false for a square or 0x0 image.
        /// </summary>
        public void UpdateVariables(VariableCollection variables)
        {
            int size = 0;
            if (!String.IsNullOrEmpty(imagePath) && System.IO.File.Exists(imagePath))
            {
                var fi = new System.IO.FileInfo(imagePath);
                size = (int)fi.Length;
            }
            variables["Image.Size"] =           size;
            variables["Image.Width"] =          Width;
            variables["Image.Height"] =         Height;
            variables["Image.Resolution"] =     Resolution;
            variables["Image.Bpp"] =            BitsPerPixel;
            variables["Image.IsOriginal"] =     IsOriginal;
            variables["Image.IsBitonal"] =      IsBitonal;
            variables["Image.IsBlackAndWhite"] =IsBitonal;
            variables["Image.IsColor"] =        IsTrueColor;
            variables["Image.IsGrayscale"] =    IsGrayscale;
            variables["Image.IsTrueColor"] =    IsTrueColor;
            variables["Image.IsPortrait"] =     Height > Width;
            variables["Image.IsLandscape"] =    Width  > Height;
        }

        /// <summary>
        /// When ReadHeader fails, nothing is written, so the variables keep their previous image's
        /// values.
        /// </summary>
        private void UpdateInfo(string barcode = null)
        {
            if (!ReadHeader())
                return;
            global.Variables["Image.Rear"] = IsRear;
            global.Variables["Image.Front"] = IsFront;
            global.Variables["Image.IsRear"] = IsRear;
            global.Variables["Image.IsFront"] = IsFront;
            UpdateVariables(global.Variables);
            UpdateInputBarcode(barcode);
        }

        /// <summary>
        /// Fills exactly four slots from newline-separated text. Extra lines are ignored. Example:
        /// "A\nB" gives Barcode[1]="A", [2]="B", and [3] and [4] empty.
        /// </summary>
        private void UpdateInputBarcode(string barcode)
        {
            var barcodes = new string[] { "", "", "", "" };
            if (!String.IsNullOrEmpty(barcode))
                barcodes = barcode.Split('\n');
            for (int i = 1; i <= 4; ++i)
                global.Variables["Input.Barcode[" + i + "]"] =
                    (i <= barcodes.Length ? barcodes[i - 1] : "");
        }

        /// <summary>
        /// Called at the end of a stream to release buffered sheets. Pending splits are cut first.
        /// Only if nothing was split are single merge halves (suffix 1) queued unmerged.
        /// </summary>
        public bool Flush()
        {
            var status = Split();
            if (!status)
            {
                foreach (var key in _keys)
                {
                    // Builds the merge-half key, for example "FC" + 1 = "FC1".
                    var other = key + 1;
                    if (Buffer.ContainsKey(other))
                    {
                        Images.Add(Buffer[other]);
                        Buffer.Remove(other);
                        status = true;
                    }
                }
            }
            global.Variables["Buffering"] = status;
            return status;
        }

        /// <summary>
        /// Disables the arrangement for this image when its longest side falls outside
        /// MinSize/MaxSize. Nothing changes when both limits are 0 or less, or the arrangement is
        /// already disabled.
        /// </summary>
        private void UpdateArrangement(string path, ref Arrangement arrangement)
        {
            if ((global.MinSize <= 0 && (global.MaxSize <= 0) || arrangement == Arrangement.Disabled))
                return;
            var image = new Image(path);
            image.Update();
            int size = (image.Width > image.Height) ? image.Width : image.Height;
            // The inch value is truncated before scaling. Example: 2480 px at 300 dpi is 8.27 in,
            // which becomes 8 and then 800.
            size = (int)((double)size / image.Resolution) * 100;
            if ((global.MinSize > 0 && global.MinSize > size))
                arrangement = Arrangement.Disabled;
            else if ((global.MaxSize > 0 && global.MaxSize < size))
                arrangement = Arrangement.Disabled;
        }

        /// <summary>
        /// Returns true when the caller must stop because the image was skipped, buffered or
        /// queued. Returns false when path, page and isRear now describe an image to import, which
        /// may have been taken from the queue instead of the argument.
        /// </summary>
        private bool PushImage(ref string path,
                               ref int page,
                               ref bool isRear,
                               ref Arrangement arrangement,
                               bool isRoot)
        {
            // Root contexts never process images; the caller returns immediately.
            if (isRoot)
                return true;

            bool buffering = false;

            // Check for valid header
            if (!string.IsNullOrEmpty(System.IO.Path.GetPathRoot(path))
                && !Image.CheckImage(path, out var error))
            {
                // An unreadable image with a rooted path is counted as skipped, and true is
                // returned so the caller drops it.
                global.InvalidImageSkipped = true;
                global.Summary.Skipped++;
                global.Summary.SkippedReason = error;
                global.Variables["Buffering"] = true;
                return true;
            }

			// A "_page1" file arriving with an empty buffer starts the static page counter, which
			// then numbers the following dequeued images.
			if (SystemVariables.ImageSplitMultipageSeparation)
			{
				bool isFirstBuffered = path.EndsWith("_page1.jpg") || path.EndsWith("_page1.tif");
				if (Buffer.Count == 0 && isFirstBuffered)
					_pageIndex = 1;
			}

            arrangement = global.Arrangement;
            // When entries are queued, the oldest one replaces the incoming path. The caller's
            // image waits in Images only if PushImage queued it.
            if (Images.Count > 0)
            {
                path = Images[0];
                Images.RemoveAt(0);
                int index = path.IndexOf( "$", StringComparison.Ordinal);
                if (index > 0)
                {
                    if (int.TryParse(path.Substring(0, index), out var id))
                    {
                        page = id;
                        // If another queued entry has the same page prefix, more halves of this
                        // page are still pending.
                        if (Images.ToList().Any(c => c.Substring(0, index + 1) == id + "$"))
                            PageIsComplete = false;
                    }
                    path = path.Substring(index + 1);
                }
                if (path.StartsWith("F#") || path.StartsWith("R#"))
                {
                    isRear = path.StartsWith("R#");
                    path = path.Substring(2);
                }
                // Entries without "X#" are final split, merge or pass-through results and go
                // straight to import.
                if (!path.StartsWith("X#"))
                {
                    global.Variables["Buffering"] = false;
					if (SystemVariables.ImageSplitMultipageSeparation)
					{
						if (_pageIndex > 0)
							global.Variables["Input.PageIndex"] = _pageIndex++;
					}

                    UpdateArrangement(path, ref arrangement);
                    return false;
                }
                // "X#" entries are sheets that found their buffer slot taken; they are buffered
                // now as if freshly received.
                path = path.Substring(2);
                buffering = true;
            }

            UpdateArrangement(path, ref arrangement);
            // The size check disabled the arrangement while sheets are buffered. Those sheets are
            // released first, and the current image is queued without "X#" so it is imported
            // unchanged.
            if (global.Arrangement != arrangement && Buffer != null && Buffer.Keys.Count > 0)
            {
                if (global.Arrangement == Arrangement.SplitAuto ||
                    global.Arrangement == Arrangement.SplitVertically ||
                    global.Arrangement == Arrangement.SplitHorizontally ||
                    global.Arrangement == Arrangement.FoldHorizontally)
                {
                    buffering = true;
                    Split();
                    Images.Add((isRear ? "R#" : "F#") + path);
                }
                if (global.Arrangement == Arrangement.MergeAuto ||
                    global.Arrangement == Arrangement.MergeVertically ||
                    global.Arrangement == Arrangement.MergeHorizontally)
                {
                    buffering = true;
                    Clear();
                    Images.Add((isRear ? "R#" : "F#") + path);
                }
            }
            // Split mode: the first sheet per key waits in Buffer. A second sheet with the same
            // key triggers cutting of the buffered one and is requeued with "X#" to take the freed
            // slot.
            if (arrangement == Arrangement.SplitAuto ||
                arrangement == Arrangement.SplitVertically ||
                arrangement == Arrangement.SplitHorizontally ||
                arrangement == Arrangement.FoldHorizontally)
            {
                buffering = true;
                var key = GetKey(path, isRear);
                PageIsComplete = false;
                if (!Buffer.ContainsKey(key))
                    Buffer[key] = path;
                else
                {
                    Split();
                    Images.Add((isRear ? "R#" : "F#") + "X#" + path);
                }
            }
            if (arrangement == Arrangement.MergeAuto ||
                arrangement == Arrangement.MergeVertically ||
                arrangement == Arrangement.MergeHorizontally)
            {
                buffering = true;
                var key = GetKey(path, isRear);
                PageIsComplete = false;
                // The first sheet of a side and color class goes to suffix 1 and the next to
                // suffix 2. Example: with "FC1" present, a new front color sheet is stored as
                // "FC2" and Merge joins the pair.
                key = key + (Buffer.ContainsKey(key + 1) ? 2 : 1);
                Buffer[key] = path;
                Merge();
            }
            global.Variables["Buffering"] = buffering;
            return buffering;
        }

        /// <summary>
        /// Gray2 to Gray16 map to G, Bitonal maps to B, and every other type, including color and
        /// unknown, maps to C. Example: a rear grayscale file gives "RG".
        /// </summary>
        private static string GetKey(string path, bool isRear)
        {
            var type = Image.GetFromPath(path);
            var key = isRear ? "R" : "F";
            switch (type)
            {
                case ImageType.Bitonal: key += 'B'; break;
                case ImageType.Gray2:
                case ImageType.Gray4:
                case ImageType.Gray8:
                case ImageType.Gray16: key += 'G'; break;
                default: key += 'C'; break;
            }
            return key;
        }

        /// <summary>
        /// Queues the buffered path for one key with its side prefix, cutting the text at its last
        /// '#' when that is not the first character.
        /// </summary>
        private void Clear(string key)
        {
            if (string.IsNullOrEmpty(key) || !Buffer.ContainsKey(key))
                return;
            var temp = Buffer[key];
            if (string.IsNullOrEmpty(temp))
                return;
            var index = temp.LastIndexOf("#", StringComparison.Ordinal);
            if (index > 0)
                temp = temp.Substring(0, index);
            Images.Add(key[0] + "#" + temp);
        }

        /// <summary>
        /// Releases every buffered sheet, whole or half, unprocessed, then empties Buffer.
        /// </summary>
        private void Clear()
        {
            foreach (var key in _keys)
            {
                Clear(key);
                Clear(key + 1);
                Clear(key + 2);
            }
            Buffer.Clear();
        }

        /// <summary>
        /// Cuts each buffered sheet into two new cache files and queues them as "page$side#path".
        /// Returns true if at least one cut succeeded. A sheet that fails to cut is dropped from
        /// the buffer.
        /// </summary>
        private bool Split()
        {
            var status = false;
            // Twelve slots: front halves at 0-2 and 6-8, rear halves at 3-5 and 9-11. The emit
            // loop turns slots 0-2, 3-5, 6-8 and 9-11 into page prefixes 0, 1, 2 and 3.
            var temp = new string[2*6];
            foreach (var key in _keys)
            {
                if (!Buffer.ContainsKey(key))
                    continue;
                var extension = Path.GetExtension(Buffer[key]);
                var output1 = Path.Combine(SystemVariables.CacheDirectory, Guid.NewGuid().ToString())+extension;
                var output2 = Path.Combine(SystemVariables.CacheDirectory, Guid.NewGuid().ToString())+extension;
                var isHorizontal = false;
                if (!Image.Split(Buffer[key], output1, output2, global.Arrangement, ref isHorizontal))
                {
                    Buffer.Remove(key);
                    continue;
                }
                var index = _keys.IndexOf(key);
                // Folding turns one sheet into a front and a rear. A front sheet puts its second
                // half as page 0 front and its first half as page 3 rear. A rear sheet gives page
                // 1 rear from its first half and page 2 front from its second.
                if (global.Arrangement == Arrangement.FoldHorizontally)
                {
                    var newKey1 = index < 3 ? 0 : 3;
                    var newKey2 = index < 3 ? 9 : 0;
                    temp[newKey1 + index] = "F#" + output2;
                    temp[newKey2 + index] = "R#" + output1;
                }
                else
                {
                    // For horizontal cuts of rear sheets the halves are swapped. Example: RB's
                    // output2 goes to page 1 and output1 to page 3, while FB's output1 goes to
                    // page 0.
                    var horizontal = (global.Arrangement == Arrangement.SplitHorizontally);
                    if (global.Arrangement == Arrangement.SplitAuto)
                        horizontal = isHorizontal;
                    if (horizontal)
                    {
                        temp[index + 0] = key[0] + "#" + (index < 3 ? output1 : output2);
                        temp[index + 6] = key[0] + "#" + (index < 3 ? output2 : output1);
                    }
                    else
                    {
                        temp[index + 0] = key[0] + "#" + output1;
                        temp[index + 6] = key[0] + "#" + output2;
                    }
                }
                status = true;
                Buffer.Remove(key);
            }
            var index2 = 0;
            for (int i = 0; i < 4; ++i)
            {
                for (int j = 0; j < 3; ++j)
                {
                    var value = temp[index2++];
                    if (value == null)
                        continue;
                    Images.Add($"{i}${value}");
                }
            }
            return status;
        }

        /// <summary>
        /// Joins each complete 1/2 pair into one cache file, TIFF for bitonal keys and JPEG
        /// otherwise. Both halves leave the buffer even when the merge fails, and the result is
        /// queued without prefixes.
        /// </summary>
        private void Merge()
        {
            foreach (var key in _keys)
            {
                var key1 = key + 1;
                var key2 = key + 2;
                if (!Buffer.ContainsKey(key1) || !Buffer.ContainsKey(key2))
                    continue;
                var extension = Path.GetExtension(key[1] == 'B' ? ".tif" : ".jpg");
                var output = Path.Combine(SystemVariables.CacheDirectory, Guid.NewGuid().ToString()) + extension;
                if (Image.Merge(output, Buffer[key1], Buffer[key2], global.Arrangement))
                    Images.Add(output);
                Buffer.Remove(key1);
                Buffer.Remove(key2);
            }
        }

        /// <summary>
        /// Dequeue step: imports the oldest queued entry. Returns false when the queue is empty so
        /// callers can loop until then.
        /// </summary>
        public bool SetImage()
        {
            if (Images.Count < 1)
                return false;
            SetImage(Images[0], null, false);
            return true;
        }

        /// <summary>
        /// Registers an already built image. Orientation is read before Global.SetImage, and a
        /// non-zero value is baked into the pixels and then reset to 0 degrees.
        /// </summary>
        public void SetImage(Image image, bool isDequeuing,
                             string barcode = null)
        {
            if (image.Width == 0 || image.Height == 0 ||
                            image.Resolution == 0 || image.BitsPerPixel == 0)
                image.Update();
            var orientationDeg = image.Node.OrientationInDegrees;

			// Only dequeued images count toward the summary: one page, plus the original images
			// among the parent's children.
			if( isDequeuing )
			{
				Global.Summary?.AddScannedPage();
				Global.Summary?.AddScannedImage(image.Parent.Children.Count(c => c.Item.IsOriginal));
				Global.Increment( "Scan.Count" );
			}

			Global.SetImage(image, IsRescaning, isDequeuing);
            if (orientationDeg != 0)
            {
                image.Rotate(orientationDeg);
                image.Node.IsDirtyExternal = true;
                image.Node.Orientation = Orientation.Degree0;
                image.SaveExternal();
                image.Update();
                image.InvalidateThumbnail();
                IdrsImage = image.IdrsImage;
            }
            IpsxImage = image;
            Global.Image = image;
            // Rescans set the image's scan variables. The page is marked deleted only when
            // rescanning a rear side with DeletePage enabled.
            if (IsRescaning)
            {
                image.Scan(Global.Variables, true);
                // Only delete page when rescaning back
                if (GlobalContext.DeletePage && Global.Rear && Global.Page.Node != null)
                    Global.Page.Node.IsDeleted = true;
            }
            UpdateInfo(barcode);
            global.ScanDateTime = File.GetLastWriteTimeUtc(imagePath);
        }

        /// <summary>
        /// Missing files are ignored silently. Existing ones take the normal non-root import path
        /// with no IDRS image.
        /// </summary>
        public void SetImage(string path, bool isRear)
        {
            if(!File.Exists( path ))
				return;

            IPSxCore.FileIO.Wait(path);
            SetImage(path, null, isRear);
        }
		
        public void SetImage(string path, IDRSNET.CImage image, bool isRear)
        {
            SetImage(path, image, isRear, false);
        }

        /// <summary>
        /// Main import path. PushImage may redirect to a queued path. In import mode a new global
        /// image is created, using in-place import for split arrangements. In Replace mode the
        /// current global image receives the new pixels.
        /// </summary>
        public void SetImage(string path, IDRSNET.CImage image,
                      bool isRear, bool isRoot)
        {
            var page = -1;
            var arrangement = global.Arrangement;
            PageIsComplete = true;
            if (PushImage(ref path, ref page, ref isRear, ref arrangement, isRoot))
                return;

            // The current image is closed before a new one is created. The import mode is restored
            // right after, so the in-place setting applies only to this image.
            if (IsImporting)
            {
                Global.CloseImage(this);
                var importMode = Global.ImportMode;
                if (arrangement == Arrangement.SplitAuto ||
                    arrangement == Arrangement.SplitVertically ||
                    arrangement == Arrangement.SplitHorizontally)
                    Global.ImportMode = HardwareMode.InPlace;
                Global.NewImage(path, ImageType.None, isRear, page, this);
                Global.ImportMode = importMode;
                path = Global.Image.PathOnDisk;
            }
            Invalidate();
            // PrivateImagePath keeps this path even after the IpsxImage setter below replaces
            // imagePath.
            PrivateImagePath = imagePath = path;
            if (global.Operation == ScanOperation.Replace)
            {
                IpsxImage = Global.Image;
                IpsxImage.Scan(Global.Variables, true);
                var temp = IpsxImage.PathOnDisk;
                if (image != null)
                    IpsxImage.Adopt(image, true);
                else
                {
                    // Without an IDRS image, the file is copied over the existing image file and
                    // reloaded, so the replaced image keeps its own path.
                    FileIO.CopyFile(path, temp, CopyFlags.Overwrite, null, 5);
                    IpsxImage.LoadExternal();
                }
                path = temp;
                IpsxImage.InvalidateThumbnail();
            }
            else if (image != null)
                idrsImage = image;
            else
                IpsxImage = Global.Image;
            UpdateInfo();
            // The scan time falls back to the current local time when the final path is empty or
            // missing.
            global.ScanDateTime = string.IsNullOrEmpty(path) || !File.Exists(path) ? DateTime.Now : File.GetLastWriteTimeUtc(path);
        }

		/// <summary>
		/// Handles one image delivered by a scanner. It derives the image type and page, tracks
		/// multi-stream page completion, routes the image through PushImage, then creates a new
		/// image or updates the current one in Replace mode.
		/// </summary>
		public void SetScannedImage(string path, ScanImageInfo info, IInputScanSettings scanSettings)
		{
			if(info == null)
				return;

            _nbScannedImages++;

            var type = info.ImageInfo != null ? Image.GetFromBpp(info.ImageInfo.BitsPerPixel) : Image.GetFromPath( path );
            // A 24-bit report whose TWAIN pixel type is BW with one sample is treated as bitonal.
            if (type == ImageType.Rgb24 && info.ImageInfo != null && 
				info.ImageInfo.PixelType == 0 /* TWPT_BW */ && info.ImageInfo.SamplesPerPixel == 1)
                type = ImageType.Bitonal;

			// Get Page number for inserting in context
			int page = -1;
            var isRear = false;
            if (global.Operation != ScanOperation.Replace)
			{
				// Forced simplex turns each side into its own front page. Example: PageID 3 rear
				// gives page 7 with isRear false. Replace mode keeps page -1.
				if (scanSettings.ForceSimplex)
				{
					page = info.PageID * 2;
					if (info.IsRear)
						page += 1;
				}
				else
				{
					page = info.PageID;
					isRear = info.IsRear;
				}
			}

            // A page is complete once the count reaches the stream count for this image's side.
            // Example: with FrontStreams 2, the first front image is incomplete and the second
            // completes the page and resets the count.
            PageIsComplete = _nbScannedImages >= (info.IsRear ? scanSettings.RearStreams : scanSettings.FrontStreams);

            Log.TraceInformation(string.Format("SetScannedImage - Path: {0} / Front: {1} / Rear: {2} /PageIsComplete: {3} / _nbScannedImages: {4} / FStreams: {5} / RStreams: {6}", path, info.IsFront, info.IsRear, PageIsComplete, _nbScannedImages, scanSettings.FrontStreams, scanSettings.RearStreams));
            Log.TraceInformation(string.Format("SetScannedImage - LayoutInfo - DocNum: {0} - PageNum: {1} FrameNum: {2}", info.ImageLayout.DocumentNumber, info.ImageLayout.PageNumber, info.ImageLayout.FrameNumber));

            if (PageIsComplete)
                _nbScannedImages = 0;
			
            var actualPage = -1;
            var arrangement = global.Arrangement;
            if (PushImage(ref path, ref actualPage, ref isRear, ref arrangement, false))
                return;

            // A page taken from a queued "N$" prefix overrides the page computed from the scanner.
            if (global.Operation != ScanOperation.Replace)
                global.NewImage(path, type, isRear, actualPage != -1 ? actualPage : page, this);
            else
            {
                Invalidate();
                ipsxImage = global.Image.Node;
                IpsxImage.Scan(global.Variables, true);
                // In Replace mode the stored type follows the scanner's type, and the file
                // extension is updated to match.
                if (type != ipsxImage.ImageType)
                {
                    ipsxImage.SetImageType(type);
                    IpsxImage.UpdateExtension();
                }
            }

            imagePath = IpsxImage.PathOnDisk;
            UpdateInfo(info.BarcodeText);
		}
		
		private string PrivateImagePath { get; set; }

        /// <summary>
        /// Falls back to the last path passed to SetImage once imagePath has been invalidated.
        /// Setting it imports through the full SetImage path.
        /// </summary>
        public string ImagePath
        {
            get
            {
                return imagePath ?? PrivateImagePath;
            }
            set
            {
                PrivateImagePath = value;
                SetImage(value, null, false);
            }
        }

        /// <summary>
        /// Loads lazily from Global.Image when no IDRS image is held; that can still return null.
        /// </summary>
        public IDRSNET.CImage IdrsImage
        {
            get
            {
                if (!HasIdrsImage)
                    LoadIdrsImage();
                return idrsImage;
            }
            set
            {
                if (!ReferenceEquals(value, idrsImage))
                    idrsImage = value;
                RefreshIdrsImage();
            }
        }

        public Image IpsxImage
        {
            get
            {
                // Without a local Node this returns Global.Image, so it may reflect a different
                // image than imagePath.
                return ipsxImage != null ? ipsxImage.Item as Image : Global.Image;
            }
            set
            {
                // Setting a value clears both image references first; null leaves the context
                // empty.
                Invalidate();
                if (value == null) return;
                imagePath = value.PathOnDisk;
                ipsxImage = value.Node;
            }
        }

        private void LoadIdrsImage()
        {
            var image = Global.Image;
            if (image == null) return;
            idrsImage = image.IdrsImage;
        }

        private void RefreshIdrsImage()
        {
            var image = ipsxImage?.Item as Image;
            if (idrsImage != null) return;
            image?.Adopt(idrsImage, true);
        }

        /// <summary>
        /// Check if image must be skipped depending on settings
        /// </summary>
        /// <returns>Returns true if image must be skipped</returns>
        public bool IsSkipped()
        {
            // SkipPage counts only when stored as the exact string "True".
            var deleted = false;
            if (Global.Variables.ContainsKey("SkipPage"))
                deleted = ((string)Global.Variables["SkipPage"]).Equals("True");
            deleted |= Deleted;
            var side = Front ? ImageSide.Front : ImageSide.Rear;
            // An original is skipped when the page has a derived image on the same side with the
            // same color class, unless ExportAll is set.
            if (!deleted && !SystemVariables.ExportAll && IsOriginal && Global.Page != null)
                deleted = Global.Page.Node.Children.Any(node => !node.Item.IsOriginal && node.Side == side && node.IsBitonal == IsBitonal && node.IsGrayscale == IsGrayscale && node.IsTrueColor == IsTrueColor);
            // Any deleted child on the same side also causes the image to be skipped.
            if (!deleted && Global.Page != null)
                deleted = Global.Page.Node.Children.Any(node => node.IsDeleted && node.Side == side);
            return deleted;
        }

        /// <summary>
        /// Publishes the candidate's Image.* variables, deriving color flags from bits per pixel
        /// (1, 8, 24). addImage runs only when the condition evaluates true, with false as the
        /// default.
        /// </summary>
        private bool AddImage(Func<Image, bool> addImage,
                              BooleanExpression condition, Image image)
        {
            if (image == null || image.IsDeleted())
                return false;
            var path = image.PathOnDisk;
            var size = 0;
            if (!String.IsNullOrEmpty(path) && System.IO.File.Exists(path))
            {
                var fi = new System.IO.FileInfo(path);
                size = (int)fi.Length;
            }
            Global.Variables["Image.Size"] =    size;
            Global.Variables["Image.Width"] =   image.Width;
            Global.Variables["Image.Height"] =  image.Height;
            Global.Variables["Image.Resolution"] = image.Resolution;
            Global.Variables["Image.Bpp"] =     image.BitsPerPixel;
            Global.Variables["Image.IsOriginal"] = image.IsOriginal;
            Global.Variables["Image.IsBitonal"] = image.BitsPerPixel == 1;
            Global.Variables["Image.IsBlackAndWhite"] = image.BitsPerPixel == 1;
            Global.Variables["Image.IsColor"] = image.BitsPerPixel == 24;
            Global.Variables["Image.IsTrueColor"] = image.BitsPerPixel == 24;
            Global.Variables["Image.IsGrayscale"] = image.BitsPerPixel == 8;
            Global.Variables["Image.IsPortrait"] = image.Height > image.Width;
            Global.Variables["Image.IsLandscape"] =image.Width  > image.Height;
            Global.SetVariables(image);
            return ((bool)condition.Evaluate(Global.Variables, false) && addImage(image));
        }

        /// <summary>
        /// With a condition and ExportAll, only the first output image matching the current image's
        /// bits per pixel is tried. Otherwise each non-deleted output image is passed to addImage,
        /// and Global.Image is tried when none was accepted.
        /// </summary>
        public bool AddImage(Func< Image, bool>  addImage,
                             BooleanExpression condition = null)
        {
            var status = false;
            var images = Global.GetOutputImages();
            if (condition != null && SystemVariables.ExportAll)
                return AddImage(addImage, condition, images.FirstOrDefault(image => image != null && image.BitsPerPixel == Global.Image.BitsPerPixel));
            foreach (var image in images)
                if (image != null && !image.IsDeleted())
                    status |= addImage(image);
            return (status || addImage(Global.Image));
        }

        #endregion
    }
}
