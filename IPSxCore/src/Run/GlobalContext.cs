using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using IPSx.Api;
using IPSxCore.Expression;
using IPSxCore.Threading;

namespace IPSxCore
{
    /// <summary>
    /// What a run of a flow works on: where the pages go (output node, insert point, operation),
    /// the batch, document, page and image being made, the variables the plug-ins read and set,
    /// the counters and the summary of the run.
    /// </summary>
    public class GlobalContext
    {
        private static GlobalContext _instance;
        private static readonly List<WeakReference> _listeners = new List<WeakReference>();

        private readonly Dictionary<FeatureType, int> _featureUsage = new Dictionary<FeatureType, int>();
        private readonly List<string> _outputImages = new List<string>();
        private readonly List<string> _outputDocuments = new List<string>();
        private Node _insertPoint;
        private Page _firstPageOfDocument;

        public GlobalContext()
        {
            Variables = new VariableCollection();
            Summary = SharedSummary ?? new Summary();
        }

        #region Shared state

        /// <summary>
        /// The context of the application (and of every flow when ShareContext is set).
        /// </summary>
        public static GlobalContext Instance => _instance ?? (_instance = new GlobalContext());

        /// <summary>
        /// Every flow runs on Instance instead of a context of its own.
        /// </summary>
        public static bool ShareContext { get; set; }

        /// <summary>
        /// A document is made at the start of a run when none is given.
        /// </summary>
        public static bool AutoCreateDocument { get; set; }

        public static bool AutoCreateFolder { get; set; }

        /// <summary>
        /// A batch is made for the pages when the output node is no batch.
        /// </summary>
        public static bool AutoCreateBatch { get; set; }

        /// <summary>
        /// A rescanned rear side deletes its page.
        /// </summary>
        public static bool DeletePage { get; set; }

        /// <summary>
        /// The scanned files stay where they are (import in place) and are kept after the run.
        /// </summary>
        public static bool KeepOriginal { get; set; }

        public static bool TemporaryStorage { get; set; }

        public static bool BackgroundProcessing { get; set; }

        public static bool InDesign { get; set; }

        public static bool DisableBarcode { get; set; }

        public static DateTime StartTime { get; set; } = DateTime.UtcNow;

        /// <summary>
        /// Index of the first image of a document (the images before it belong to the previous
        /// one).
        /// </summary>
        public static int FirstIndex { get; set; } = 1;

        /// <summary>
        /// A summary shared by the contexts made from now on.
        /// </summary>
        public static Summary SharedSummary { get; set; }

        /// <summary>
        /// A stream context on a context of its own, for work outside a flow.
        /// </summary>
        public static StreamContext NewTemporaryStreamContext() => new StreamContext(new GlobalContext());

        /// <summary>
        /// Adds a listener of the application events (an IEventListener, or a script type whose
        /// class is one).
        /// </summary>
        public static void Register(object listener)
        {
            lock (_listeners)
            {
                if (!_listeners.Any(r => r.Target == listener))
                    _listeners.Add(new WeakReference(listener));
            }
        }

        public static void Unregister(object listener)
        {
            lock (_listeners)
                _listeners.RemoveAll(r => r.Target == null || r.Target == listener);
        }

        /// <summary>
        /// Tells every listener an event; false when one of them refused it.
        /// </summary>
        public static bool SendEvent(string name, object parameter = null)
        {
            object[] listeners;
            lock (_listeners)
                listeners = _listeners.Select(r => r.Target).Where(t => t != null).ToArray();
            var result = true;
            foreach (var target in listeners)
            {
                var listener = target as IEventListener ?? (target as ScriptType)?.EventListener;
                if (listener == null)
                    continue;
                try
                {
                    result &= listener.OnEvent(name, parameter);
                }
                catch (Exception e)
                {
                    Log.TraceException(e, name);
                }
            }
            return result;
        }

        #endregion

        #region Run

        public VariableCollection Variables { get; private set; }

        public Summary Summary { get; set; }

        public Node Input { get; private set; }

        /// <summary>
        /// Where the new batches (or documents, pages) go.
        /// </summary>
        public Node Output { get; private set; }

        public ScanOperation Operation { get; set; }

        public bool IsRescanning { get; private set; }

        public bool IsAttaching { get; private set; }

        public Batch Batch { get; set; }

        public Folder Document { get; set; }

        /// <summary>
        /// The document the next pages go to once the current one is closed.
        /// </summary>
        public Folder PendingDocument { get; set; }

        public Page Page { get; set; }

        public Image Image { get; set; }

        public bool Duplex { get; set; }

        /// <summary>
        /// Sides fed by the scanner (1 or 2).
        /// </summary>
        public int Sides { get; set; } = 1;

        /// <summary>
        /// The current image is a rear side.
        /// </summary>
        public bool Rear { get; set; }

        /// <summary>
        /// The current image was deleted by a plug-in.
        /// </summary>
        public bool Deleted { get; set; }

        public bool PageDeleted { get; set; }

        public bool ImageDeleted { get; set; }

        /// <summary>
        /// A separation plug-in closed the document on this page.
        /// </summary>
        public bool Separator { get; set; }

        public int DocumentCount { get; private set; }

        public int PageIndex { get; private set; }

        public int PageCount { get; set; }

        public int ImageIndex { get; private set; }

        public int ImageCount { get; private set; }

        /// <summary>
        /// Number of images the input announced (-1: unknown).
        /// </summary>
        public int ImageTotalCount { get; set; } = -1;

        public string DocumentPath { get; set; }

        public Arrangement Arrangement { get; set; }

        /// <summary>
        /// Smallest and largest accepted file size in bytes (0: no limit).
        /// </summary>
        public int MinSize { get; set; }

        public int MaxSize { get; set; }

        public HardwareMode ImportMode { get; set; } = HardwareMode.CopyOnly;

        public bool IsScanning { get; set; }

        public bool IsExporting { get; set; }

        public bool IsCancelling { get; set; }

        public bool EndInError { get; set; }

        /// <summary>
        /// The exported flag of the nodes is cleared when the export ends.
        /// </summary>
        public bool ResetExportFlag { get; set; }

        public bool InvalidImageSkipped { get; set; }

        public bool IsReadingStorage { get; set; }

        public bool IsProcessingStorage { get; set; }

        public DateTime ScanDateTime { get; set; }

        public string Caption { get; set; }

        public Dictionary<string, CollisionHandling> CollisionHandling { get; set; } = new Dictionary<string, CollisionHandling>();

        /// <summary>
        /// Expression of the first imprinter index ("1" or empty: the print code).
        /// </summary>
        public string ImprinterStartIndex { get; set; }

        public string FastlinkIndex { get; private set; }

        public string EndorserText { get; private set; }

        public OrderedTasks<ImageContract> OrderedScanTasks { get; set; }

        /// <summary>
        /// Makes the context ready for a run: where the pages go and how.
        /// </summary>
        public bool Prepare(Node input, Node output, Node insertPoint, bool isRescanning, bool isAttaching,
            ScanOperation operation, IInputScanSettings inputScanSettings = null)
        {
            Input = input;
            // A run with neither input nor output (the console's -execute) puts its batches in
            // the run's tree, as the desktop does.
            Output = output ?? (input == null ? Node.Master : null);
            _insertPoint = insertPoint;
            IsRescanning = isRescanning;
            IsAttaching = isAttaching;
            Operation = operation;
            IsCancelling = false;
            InvalidImageSkipped = false;
            DocumentCount = 0;
            PageIndex = 0;
            ImageIndex = 0;
            ImageCount = 0;
            Image = null;
            Page = null;
            Batch = null;
            Document = null;
            DocumentPath = null;
            PendingDocument = null;
            _outputImages.Clear();
            _outputDocuments.Clear();
            if (inputScanSettings != null)
                Duplex = inputScanSettings.Duplex;
            var start = insertPoint ?? output;
            if (start != null)
            {
                Batch = start.GetBatch();
                var folder = start.Type == ItemType.Page || start.Type == ItemType.Image ? start.GetFolder() : start.Item as Folder;
                if (folder != null && folder.Type == ItemType.Document)
                    Document = folder;
                // A batch without pages yet (a new one holds the document it was created with)
                // fills its last document rather than starting another.
                else if (folder != null && folder.Type == ItemType.Batch && folder.Node.HasChildren() && !folder.Node.HasPages())
                    Document = folder.Node.Children.Last().Item as Folder;
                if (start.Type == ItemType.Page)
                    Page = start.Item as Page;
            }
            SetSystemVariables(inputScanSettings);
            return Output != null || input != null;
        }

        /// <summary>
        /// Starts afresh: variables, counters and summary.
        /// </summary>
        public void Initialize()
        {
            ClearVariables();
            ResetSummary();
            ResetFeatureUsage();
            CollisionHandling.Clear();
            Prepare(null, null, null, false, false, ScanOperation.InsertBefore);
        }

        #endregion

        #region Variables

        public void SetSystemVariables(IInputScanSettings inputScanSettings = null)
        {
            SystemVariables.Get(Variables, inputScanSettings);
        }

        public void SetNowVariable()
        {
            Variables["System.Now"] = SystemVariables.Now;
        }

        public void ClearVariables()
        {
            Variables.Clear();
            SetSystemVariables();
        }

        /// <summary>
        /// Forgets the variables of the previous batch and document.
        /// </summary>
        public void ClearBatchVariables()
        {
            foreach (var name in Variables.Keys.ToArray())
                if (name.StartsWith("Batch.", StringComparison.InvariantCultureIgnoreCase) ||
                    name.StartsWith("Document.", StringComparison.InvariantCultureIgnoreCase) ||
                    name.StartsWith("Page.", StringComparison.InvariantCultureIgnoreCase))
                    Variables.Remove(name);
        }

        /// <summary>
        /// Adds one to a counter variable (0 when it is not set yet).
        /// </summary>
        public void Increment(string name)
        {
            Variables.TryGetValue(name, out var value);
            Variables[name] = (value is int i ? i : 0) + 1;
        }

        /// <summary>
        /// Variables of the image and of the page, document and batch holding it.
        /// </summary>
        public void SetVariables(Image image)
        {
            if (image == null)
                return;
            Variables["Image.Rear"] = image.Node.IsRear;
            Variables["Image.Front"] = image.Node.IsFront;
            Variables["Image.Index"] = ImageIndex;
            Variables["Page.Index"] = PageIndex;
            if (Page != null)
                Variables["Page.Name"] = Page.Name;
            if (Document != null)
            {
                Variables["Document.Name"] = Document.Name;
                Variables["Document.Type"] = Document.Kind;
                Variables["Document.GUID"] = Document.Guid;
                Variables["Document.IsExported"] = Document.Node.IsExported;
            }
            if (Batch != null)
            {
                Variables["Batch.Name"] = Batch.Name;
                Variables["Batch.Type"] = Batch.Kind;
                Variables["Batch.IsExported"] = Batch.Node.IsExported;
            }
            Variables["Document.Count"] = DocumentCount;
        }

        /// <summary>
        /// Gives the fields of the batch and document their values and puts them in the
        /// variables ("Batch.&lt;field&gt;", "Document.&lt;field&gt;"); then the imprinter index.
        /// </summary>
        public void EvaluateFields()
        {
            foreach (var pair in new[] { Tuple.Create("Batch.", (ItemWithFields)Batch), Tuple.Create("Document.", (ItemWithFields)Document) })
            {
                var item = pair.Item2;
                if (item?.Fields == null)
                    continue;
                item.SetDefaultValue(Variables, item.Node);
                foreach (Field field in item.Fields)
                    Variables[pair.Item1 + field.Name] = field.Value;
            }
            FastlinkIndex = string.IsNullOrEmpty(ImprinterStartIndex)
                ? null
                : new StringExpression(ImprinterStartIndex).Evaluate(Variables)?.ToString();
        }

        /// <summary>
        /// Text the scanner's endorser prints on the next sheet.
        /// </summary>
        public void SetEndorserText(string text)
        {
            EndorserText = text ?? string.Empty;
            Variables["Endorser.Text"] = EndorserText;
        }

        #endregion

        #region Building the tree

        /// <summary>
        /// Places a new node under its parent following the operation of the run.
        /// </summary>
        private void Place(Node parent, Node node)
        {
            var insertPoint = _insertPoint != null && _insertPoint.RealParent == parent ? _insertPoint : null;
            if (insertPoint == null || Operation == ScanOperation.Append)
            {
                parent.Add(node);
                return;
            }
            var index = parent.GetLocationOf(insertPoint);
            if (Operation == ScanOperation.InsertAfter)
            {
                index++;
                _insertPoint = node;
            }
            parent.Insert(index, node);
        }

        public bool IsNewBatchRequired() => Batch == null || Batch.Pages.Any(p => p != Page);

        public bool IsNewDocumentRequired() => Document == null || Document.Node.Children.Any(n => n.Type == ItemType.Page && n.Item != Page);

        /// <summary>
        /// The current page opened the current document.
        /// </summary>
        public bool IsNewDocument() => Document != null && (Page == null || Page == _firstPageOfDocument);

        /// <summary>
        /// A new batch under the output node, named by the project's rule for batches.
        /// </summary>
        public Batch NewBatch(string name = null, IndexingType kind = null, bool rename = false)
        {
            var parent = Output ?? Node.Master;
            if (parent.Type == ItemType.Batch || parent.Type == ItemType.Document)
                parent = parent.RealParent ?? parent;
            // The batch before ends here (the console's capture releases it, per-batch counters reset).
            if (Batch != null)
                SendEvent("closePreviousBatch", Batch);
            ClearBatchVariables();
            var variables = Variables;
            var batch = (Batch)Folder.Create(parent, ItemType.Batch, ref variables, parent.Stealth);
            if (kind != null)
                batch.SetKind(kind);
            // The run's batches advance the counters and are named with the count they took, as
            // the desktop's FinalizeCreation does for those it creates.
            if (!batch.Node.Stealth)
                Core.Context?.IncrementCounter(ItemType.Batch, batch.Kind);
            Core.Context?.GetCounters(ItemType.Batch, ref variables);
            if (!string.IsNullOrEmpty(name))
                batch.Node.Rename(name, true, true);
            else if (Core.Context != null)
            {
                var batchName = Core.Context.GetName(ItemType.Batch, Variables, rename ? batch.Kind : null);
                if (!string.IsNullOrEmpty(batchName))
                    batch.Node.Rename(batchName, true, true);
            }
            Batch = batch;
            Document = null;
            Variables["Batch.Name"] = batch.Name;
            Variables["Batch.GUID"] = batch.Guid;
            // The page that starts the batch lands in it (its first document) before the batch is
            // placed, so the batch before ends, and the console's capture releases it, without it.
            if (Page != null)
            {
                NewDocument();
                Document.Add(Page);
            }
            Place(parent, batch.Node);
            if (!batch.Node.Stealth)
                Core.Context?.UpdateBatch(batch.Guid, batch.Name, false);
            return batch;
        }

        public int NewDocument() => NewDocument(null, null, false);

        public int NewDocument(string docPath, IndexingType kind = null, bool rename = false)
        {
            if (Batch == null)
            {
                if (Output != null && (Output.Type == ItemType.Batch))
                    Batch = Output.Item as Batch;
                else
                    NewBatch();
            }
            var variables = Variables;
            var document = (Document)Folder.Create(Batch.Node, ItemType.Document, ref variables, Batch.Node.Stealth);
            if (kind != null)
                document.SetKind(kind);
            if (!document.Node.Stealth)
                Core.Context?.IncrementCounter(ItemType.Document, document.Kind);
            Core.Context?.GetCounters(ItemType.Document, ref variables);
            if (Core.Context != null)
            {
                var documentName = Core.Context.GetName(ItemType.Document, Variables, rename ? document.Kind : null);
                if (!string.IsNullOrEmpty(documentName))
                    document.Node.Rename(documentName, true, true);
            }
            Place(Batch.Node, document.Node);
            Document = document;
            _firstPageOfDocument = null;
            DocumentPath = docPath ?? document.Node.PathName;
            DocumentCount++;
            Variables["Document.Name"] = document.Name;
            Variables["Document.GUID"] = document.Guid;
            Variables["Document.Index"] = DocumentCount;
            return DocumentCount;
        }

        /// <summary>
        /// The run ended: the batch ends with it (the console's capture releases it).
        /// </summary>
        public void End()
        {
            if (Batch != null)
                SendEvent("closeBatch", Batch);
        }

        /// <summary>
        /// A new image of a scanned or imported file: a front side starts a new page (in the
        /// current document), a rear side goes on the current page. The file is copied or moved
        /// beside the image set, or used in place, as ImportMode says.
        /// </summary>
        public Image NewImage(string path, ImageType type, bool isRear, int page, StreamContext stream)
        {
            if (type == ImageType.None && File.Exists(path))
                type = Image.GetFromPath(path);
            var side = isRear ? ImageSide.Rear : ImageSide.Front;
            if (!isRear || Page == null)
            {
                if (Document == null)
                {
                    if (Batch == null && Output != null && Output.Type == ItemType.Document)
                        Document = Output.Item as Folder;
                    else
                        NewDocument();
                }
                var newPage = new Page(Document.Node.GetUniqueName("Page"));
                newPage.Node.IsAttached = IsAttaching;
                Place(Document.Node, newPage.Node);
                Page = newPage;
                if (_firstPageOfDocument == null)
                    _firstPageOfDocument = newPage;
                PageIndex++;
                PageCount++;
                // The capture's summary counts its pages (OnFinishScanning processes when it has some).
                Summary?.AddScannedPage();
                if (Summary != null)
                    Summary.PageCount++;
                Variables["Page.Index"] = PageIndex;
            }
            Image image;
            if (ImportMode == HardwareMode.InPlace)
                image = new Image(path, type, side);
            else
            {
                // The file goes beside the image set, named from the image's Guid in the
                // directory of its scan session (so it moves with the session on import).
                image = new Image(Path.GetExtension(path), type, side);
                var target = image.PathOnDisk;
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                if (File.Exists(path))
                {
                    if (ImportMode == HardwareMode.PlainMove || ImportMode == HardwareMode.CopyDelete || ImportMode == HardwareMode.SmartMove)
                        File.Move(path, target);
                    else
                        File.Copy(path, target, true);
                }
                image.Update();
            }
            image.IsOriginal = true;
            image.FirstScan = DateTime.UtcNow;
            Page.Node.Add(image.Node);
            Image = image;
            Rear = isRear;
            Deleted = false;
            ImageIndex++;
            ImageCount++;
            Summary?.AddScannedImage();
            Variables["Image.Index"] = ImageIndex;
            return image;
        }

        /// <summary>
        /// Done with the current image: its changes are written and its pixels freed.
        /// </summary>
        public void CloseImage(StreamContext stream)
        {
            var image = Image;
            if (image == null)
                return;
            if (image.IsDirty || image.Node.IsDirtyExternal)
                image.SaveExternal();
            image.Free();
        }

        /// <summary>
        /// Makes an image (and its page, document and batch) the current one.
        /// </summary>
        public void SetImage(Image image, bool isRescanning, bool isDequeuing)
        {
            Image = image;
            if (image == null)
                return;
            Rear = image.Node.IsRear;
            Deleted = image.Node.IsDeleted;
            var page = image.Node.RealParent?.Item as Page;
            if (page != null && page != Page)
            {
                Page = page;
                PageIndex++;
                Summary?.AddProcessedPage();
            }
            var folder = image.Node.GetFolder();
            if (folder != null && folder.Type != ItemType.Batch && folder != Document)
            {
                Document = folder;
                _firstPageOfDocument = page;
                if (!isRescanning)
                    DocumentCount++;
            }
            Batch = image.Node.GetBatch() ?? Batch;
            if (isDequeuing)
            {
                ImageIndex++;
                ImageCount++;
            }
            SetVariables(image);
        }

        /// <summary>
        /// The images written by the outputs for the current page, else the page's own images.
        /// </summary>
        public IEnumerable<Image> GetOutputImages()
        {
            if (Page == null)
                return Enumerable.Empty<Image>();
            return Page.Images.Where(i => !i.Node.IsDeleted);
        }

        public void AddOutputImage(string path)
        {
            _outputImages.Add(path);
            Variables["OutImagePath"] = path;
            Summary?.AddFile(path, Image?.Guid.ToString());
            Summary?.AddSavedPage();
            SetExported();
        }

        public void AddOutputDocument(string path)
        {
            _outputDocuments.Add(path);
            if (Document != null)
                Document.OutputPath = path;
            Summary?.AddFile(path, Document?.Guid.ToString());
            SetExported();
        }

        /// <summary>
        /// What the export writes marks its document and batch exported (a failed destination and
        /// ResetExport clear the flags); "Document.IsExported" and "Batch.IsExported" read them.
        /// </summary>
        private void SetExported()
        {
            if (Document != null)
                Variables["Document.IsExported"] = Document.Node.IsExported = true;
            if (Batch != null)
                Variables["Batch.IsExported"] = Batch.Node.IsExported = true;
        }

        public IEnumerable<string> OutputDocuments => _outputDocuments;

        public void StopReadingStorage()
        {
            IsReadingStorage = false;
            IsProcessingStorage = false;
        }

        /// <summary>
        /// The export ended: the exported flags are cleared when the project asks for it.
        /// </summary>
        public void ResetExport()
        {
            IsExporting = false;
            if (ResetExportFlag)
                (Batch?.Node ?? Output)?.ResetExportFlag();
        }

        #endregion

        #region Summary and usage

        public void ResetSummary()
        {
            if (SharedSummary != null)
                Summary = SharedSummary;
            else if (Summary != null)
                Summary.Reset();
            else
                Summary = new Summary();
        }

        public void ResetFeatureUsage() => _featureUsage.Clear();

        /// <summary>
        /// Counts the use of a licensed feature by the run.
        /// </summary>
        public void ReportFeatureUsage(FeatureType feature, bool isPage, int count)
        {
            _featureUsage.TryGetValue(feature, out var used);
            _featureUsage[feature] = used + count;
        }

        public int GetFeatureUsage(FeatureType feature) => _featureUsage.TryGetValue(feature, out var used) ? used : 0;

        /// <summary>
        /// Writes the summary of the run as an HTML page.
        /// </summary>
        public void GenerateReport(string path)
        {
            if (Summary == null || string.IsNullOrEmpty(path))
                return;
            using (var text = new StringWriter())
            {
                Summary.Log(text);
                var report = "<html><head><meta charset=\"utf-8\"/><title>" + WebUtility.HtmlEncode(Caption ?? "Summary") +
                             "</title></head><body><pre>" + WebUtility.HtmlEncode(text.ToString()) + "</pre></body></html>";
                FileIO.PrepareWrite(path);
                File.WriteAllText(path, report);
                Summary.Report = path;
            }
        }

        #endregion
    }
}
