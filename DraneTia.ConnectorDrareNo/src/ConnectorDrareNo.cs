/*
 * Exports captured batches, documents, pages and images through a DrareNo output target, or
 * imports remote files into the capture stream when the settings are in Input mode. The plugin
 * passes each lifecycle call (Begin, Run, End, Abort, Free) to a nested Context that holds all
 * per-run state. In export mode, Run follows batch, document and page changes to send start and
 * end signals with index fields. It collects image files as name/path pairs, and on the last image
 * Push and Copy send them as objects. In Input mode, Run asks Download for one local file per
 * call, and page files split from multi-page TIFFs or from PDFs and converted office files are
 * queued. On failure, export flags are reset through the current batch, the current document and
 * the static _last document.
 */
using DrareNo;
using IPSxCore;
using IPSxCore.Exceptions;
using IPSxCore.Expression;
using DraneTia.Input;
using SydaDor;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using WPFLocalizeExtension.Engine;
using Api = DrareNo.Api;

namespace DraneTia
{
    /// <summary>
    /// Plugin that, per stream item, either imports remote files into the capture stream (Input
    /// mode) or exports batches, documents, pages and files with their index fields through a
    /// DrareNo output target.
    /// </summary>
    class ConnectorDrareNo : Plugin
    {
        // static us to minimize reset export on batch and start batch re-treatment

        private static Folder _last;

        /// <summary>
        /// Subscribes only when an Application instance exists; without it, no AppEvent reaches
        /// OnAppEvent.
        /// </summary>
        internal ConnectorDrareNo()
        {
            if (Application != null)
            {
                Application.Event += OnAppEvent;
            }
        }

        /// <summary>
        /// Acts only on an unhandled "showCancel" event whose Sender is this plugin instance. Other
        /// events, and events already handled elsewhere, pass through untouched.
        /// </summary>
        private void OnAppEvent(AppEvent appEvent)
        {
            if (appEvent.IsHandled || appEvent.Sender != this || appEvent.Name != "showCancel")
                return;
            // The result of the localized cancel prompt goes back to the sender through
            // appEvent.Result, and IsHandled stops any further handler from answering it.
            appEvent.Result = ShowCancel(LocalizeDictionary.GetString("InternalError"), LocalizeDictionary.GetString("CannotSendFile"), LocalizeDictionary.GetString("CancelOtherDestinations"), appEvent.Exception);
            appEvent.IsHandled = true;
        }

        public override PluginFactory Factory => ConnectorDrareNoFactory.Instance;

        /// <summary>
        /// Each run gets a fresh Context. _last is static, so it is cleared here; otherwise a
        /// document recorded by an earlier run would still get its export flag reset when this run
        /// fails.
        /// </summary>
        public override IPluginContext Begin(Settings settings)
        {
            var ctx = new Context(settings);
            ctx.Begin(this);
            _last = null;
            return ctx;
        }

        public override void Run(IPluginContext context)
        {
            // Records the stream's current document before the work starts, so ResetExportFlag can
            // still reach it and its parent if a later step fails.
            _last = context.Stream.Global.Document;
            ((Context)context).Run(this);
        }

        /// <summary>
        /// End, Abort and Free rely on Begin having created the context, because each call casts to
        /// the nested Context type.
        /// </summary>
        public override void End(IPluginContext context)
        {
            ((Context)context).End(this);
        }

        public override void Abort(IPluginContext context)
        {
            ((Context)context).Abort(this);
        }

        public override void Free(IPluginContext context)
        {
            ((Context)context).Free();
        }

        /// <summary>
        /// Holds all state for one run of the plugin. The fields are shared between the signal
        /// methods, Download, Push and Copy, and Run and End call them in a fixed order.
        /// </summary>
        private class Context : IPluginContext
        {
            /// <summary>
            /// Resolved by settings.GetTarget in Initialize. Copy and the Evva/Calde checks compare
            /// it case-insensitively with literal DLL names, so it stays null until Initialize has
            /// run.
            /// </summary>
            private string _target;
            /// <summary>
            /// Stays null until Initialize runs. Initialize(settings, plugin) and Copy both create
            /// it on first use.
            /// </summary>
            private Api.Output _output;
            /// <summary>
            /// Temporary file that _output.Initialize gets as its trace path. Copy scans it for
            /// created URLs and deletes it when a send finishes with no error.
            /// </summary>
            private string _trace;
            /// <summary>
            /// Set only after a StartBatch signal succeeds, so EndBatch adds its signal only for a
            /// batch that was actually started.
            /// </summary>
            private bool _isBatchStarted;
            /// <summary>
            /// Comes from the project parameter "MultilineExportSeparator". GetFieldValue uses it
            /// in place of ";" for multi-line fields when it is not empty.
            /// </summary>
            private string _multilinesSeparator;
            /// <summary>
            /// Position of the next entry of _nodes to download. It moves forward only after a node
            /// has been downloaded and, where needed, split into pages.
            /// </summary>
            private int _nodesIndex;
            /// <summary>
            /// Filled once, on the first Download call, with the importable file entries. Being
            /// non-null is the sign that the remote listing was already fetched.
            /// </summary>
            private List<DrareNo.Node> _nodes;
            /// <summary>
            /// Converters are created on first use and reused for every later file in the run.
            /// </summary>
            private PDFConverter _pdfConverter;
            private TIFFConverter _tiffConverter;
            /// <summary>
            /// Set by Abort and by HandleException. Once set, Run returns at once and End only
            /// disconnects.
            /// </summary>
            private bool _cancelled;
            /// <summary>
            /// Side of the last page that got a StartPage signal. Run compares a new page's side
            /// with it.
            /// </summary>
            private ImageSide _pagSide;
            /// <summary>
            /// Filename/path pairs waiting to be sent by Copy. Run adds one pair per image, Push
            /// replaces them with a single pair for the whole document, and Copy always empties the
            /// list.
            /// </summary>
            private readonly List<Parameter> _parameters = new List<Parameter>();
            /// <summary>
            /// Page files produced by splitting a multi-page file. Download hands them out one per
            /// call, in page order, before it moves to the next node.
            /// </summary>
            private readonly List<string> _queue = new List<string>();
            /// <summary>
            /// The document Push last queued, so End does not send it a second time.
            /// </summary>
            private Folder _pushed;

            /// <summary>
            /// Name of the open batch, document and page (the page is held as its Guid string). An
            /// empty string means none is open, and Run compares the stream's current items with
            /// these values to detect a change.
            /// </summary>
            private string _btcName = "";
            /// <summary>
            /// Object type for batch and document signals. The defaults apply until StartBatch or
            /// StartDocument replaces them with the item's IndexingType display name.
            /// </summary>
            private string _btcType = "Batch";
            private string _docName = "";
            private string _docType = "Document";
            private string _pagName = "";

            public Context(Settings settings) : base(settings)
            {
            }

            public void Free()
            {
            }

            #region Private Methods

            /// <summary>
            /// Prepares _output. It writes or reads the configuration, loads the target, sets the
            /// magic key and interactive flags, checks registration, starts tracing, and sets the
            /// OAuth token location. When Load returns false, the method returns at once and every
            /// later step, Initialize included, is skipped.
            /// </summary>
            private void Initialize()
            {
                var settings = ((ConnectorDrareNoSettings)Settings);
                _multilinesSeparator = Project.Current.GetParameter("MultilineExportSeparator");

                string makePath = null;
                // The comparison ignores case, so any casing of the SharePoint DLL name triggers a
                // connect before the configuration is written.
                if (settings.Target != null && settings.Target.Equals("drareno.SharePoint.dll", StringComparison.InvariantCultureIgnoreCase))
                    settings.Connect(false);
                // With no configuration file, the configuration text is generated from the
                // settings and written as UTF-16 to a temporary file. ConfigData is also kept,
                // because External mode in Copy writes it again for each file it sends.
                if (string.IsNullOrEmpty(settings.ConfigFile))
                {
                    makePath = Path.GetTempFileName();

                    settings.ConfigData = settings.WriteConfig();

                    File.WriteAllText(makePath, settings.ConfigData, System.Text.Encoding.Unicode);
                }
                // With a configuration file, External mode hands its text to DrareNo.exe.
                else if (settings.External)
                    settings.ConfigData = File.ReadAllText(settings.GetConfigFile());
                // The temporary file wins when one was written; otherwise the configured file is
                // used both to resolve the target and to initialize the output.
                string path = string.IsNullOrEmpty(makePath) ? settings.GetConfigFile() : makePath;
                _target = settings.GetTarget(path);

                _output = new Api.Output();

                // The base directory is passed on only when it names a directory that exists.
                if (!string.IsNullOrEmpty(settings.BaseDirectory) && Directory.Exists(settings.BaseDirectory))
                    _output.SetParameter("baseDirectory", settings.BaseDirectory);

                if (!_output.Load(_target))
                    return;

                // The magic key is looked up for the resolved target and set only when one exists.
                var magicKey = settings.GetMagicKey(_target);
                if (!string.IsNullOrEmpty(magicKey))
                    _output.SetParameter("magickey", magicKey);

                // Registration is checked only after the target has loaded, and an unregistered
                // install stops the export with a UserException.
                if (!settings.IsRegistered())
                    throw new UserException("Not registered", LocalizeDictionary.GetString("CannotSendFile"));

                _trace = Path.GetTempFileName();

                // Service and server runs turn off interactive prompts in the output.
                if (SystemVariables.IsService || SystemVariables.IsServer)
                    _output.SetParameter("interactive", "false");

                _output.Initialize(path, string.Empty, _trace);

                // The OAuth token file sits in the project directory, or in the data directory's
                // "temp" folder for wizard-based projects. For a non-wizard project, a token found
                // in temp is copied over the project copy and then removed from temp. Example:
                // project path P and token T give P\T, and the file temp\T is moved there.
                if (settings.OAuthBased)
                {
                    var project = Project.Current;
                    if (_output != null && project is not null)
                    {
                        var temp = Path.Combine(SystemVariables.GetDataDir(), "temp");
                        var oauthPath = project.WizardBased ? temp : project.GetProjectPath();
                        // Creates the chosen directory so that the token path built from it can be
                        // written.
                        if (!Directory.Exists(oauthPath))
                        {
                            Directory.CreateDirectory(oauthPath);
                        }
                        oauthPath = Path.Combine(oauthPath, settings.Token);
                        temp = Path.Combine(temp, settings.Token);
                        if (!project.WizardBased && File.Exists(temp))
                        {
                            FileIO.CopyFile(temp, oauthPath, CopyFlags.ReplaceExisting, null, 5);
                            FileIO.TryDelete(temp);
                        }
                        _output.SetParameter("oauthPath", oauthPath);
                    }
                }

                // The generated configuration file is deleted only after _output.Initialize has
                // read it.
                if (!string.IsNullOrEmpty(makePath))
                    FileIO.TryDelete(makePath);
            }

            /// <summary>
            /// Returns the project directory joined with Token plus ".dif", creating the directory
            /// if needed. It returns null when no project is current. Download diffs against a
            /// ".tmp" copy of this file and End promotes that copy.
            /// </summary>
            private string GetDiffPath()
            {
                var settings = ((ConnectorDrareNoSettings)Settings);
                var project = SydaDor.Project.Current;
                if (project is null) return null;
                var path = project.GetProjectPath();
                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }
                return Path.Combine(path, settings.Token + ".dif");
            }

            /// <summary>
            /// Returns the next local file to import, or null when nothing is left. The first call
            /// fetches the remote listing. After that, queued page files go out first, then the
            /// next listed node is downloaded, converted if it is an office file, and split if it
            /// has several pages.
            /// </summary>
            private string Download()
            {
                var settings = ((ConnectorDrareNoSettings)Settings);
                // first time, Get node list
                if (_nodes == null)
                {
                    // SendException throws only for errors at Error level. For a lesser problem,
                    // the method returns null and Run stops the stream.
                    if (!settings.Connect(false))
                    {
                        var err = settings.Config.GetLastError();
                        SendException(err, "Diff Error");
                        return null;
                    }
                    // These targets are addressed by FolderId; all others use Folder.
                    var node = settings.Folder;
                    if (settings.Target.Equals("drareno.box.dll", StringComparison.InvariantCultureIgnoreCase) ||
                        settings.Target.Equals("drareno.skydrive.dll", StringComparison.InvariantCultureIgnoreCase) ||
                        settings.Target.Equals("drareno.googledocs.dll", StringComparison.InvariantCultureIgnoreCase) ||
                        settings.Target.Equals("drareno.cmis.dll", StringComparison.InvariantCultureIgnoreCase) ||
                        settings.Target.Equals("drareno.mfiles.dll", StringComparison.InvariantCultureIgnoreCase) ||
                        settings.Target.Equals("drareno.evernote.dll", StringComparison.InvariantCultureIgnoreCase) ||
                        settings.Target.Equals("drareno.torrovan.dll", StringComparison.InvariantCultureIgnoreCase) ||
                        settings.Target.Equals("drareno.lanvalio.dll", StringComparison.InvariantCultureIgnoreCase))
                        node = settings.FolderId;
                    _nodes = new List<DrareNo.Node>();
                    // showFiles makes the listing include files, not only folders.
                    settings.Config.SetParameter("showFiles", "true");

                    DrareNo.Node[] changes;
                    // A service compares the folder with the saved state. It works on a ".tmp"
                    // copy of the .dif file, so the saved state changes only when End moves the
                    // copy over it after a full run. Interactive runs list the whole folder every
                    // time.
                    if (SystemVariables.IsService)
                    {
                        var source = GetDiffPath();
                        var diffTemp = source + ".tmp";
                        if (File.Exists(source))
                            File.Copy(source, diffTemp, true);
                        settings.Config.SetParameter("diffPath", diffTemp);
                        changes = settings.Config.Diff(node);
                        var err = settings.Config.GetLastError();
                        SendException(err, "Diff Error");
                    }
                    else
                        changes = settings.Config.GetNodes(node);
                    foreach (var change in changes)
                    {
                        // Folder and Collection entries are skipped. The extension check
                        // lowercases the name, so "Scan.TIF" counts as ".tif". Because && binds
                        // tighter than ||, office extensions pass only when ImportOffice is set,
                        // while PDF and image types always pass.
                        if (change.Type.Equals("Folder") || change.Type.Equals("Collection")) 
                            continue;
                        var ext = Path.GetExtension(change.Name.ToLower());
                        if (ext == ".pdf" || ext == ".jpg" || ext == ".jpeg" ||
                            ext == ".tif" || ext == ".tiff" || ext == ".png" || ext == ".bmp" ||
                            (ext == ".doc" || ext == ".docx" || ext == ".xls" || ext == ".xlsx" || ext == ".ppt" || ext == ".pptx") &&
                                SystemVariables.ImportOffice)
                            _nodes.Add(change);
                    }
                }

                // Pages left over from an earlier split are returned before any new download. The
                // call waits for the page file to appear and throws if it does not.
                if (_queue.Count > 0)
                {
                    var queueFile = _queue[0];
                    _queue.RemoveAt(0);
                    if (!FileIO.Wait(queueFile, 15000))
                    {
                        throw new FormatException(LocalizeDictionary.GetString("ErrExtract"));
                    }
                    return queueFile;
                }

                if (_nodesIndex < _nodes.Count)
                {
                    var file = Path.GetTempFileName();
                    var id = _nodes[_nodesIndex].Id;
                    // The SharePoint DLL target addresses files by Path instead of Id.
                    if (settings.Target.Equals("drareno.sharepoint.dll", StringComparison.InvariantCultureIgnoreCase))
                        id = _nodes[_nodesIndex].Path;
                    var ext = Path.GetExtension(_nodes[_nodesIndex].Name.ToLower());
                    // A TIFF is downloaded to a path ending in ".tif" rather than ".tmp", so the
                    // TIFF converter gets a file with a TIFF extension.
                    if (ext == ".tif" || ext == ".tiff")
                        file = file.Replace(".tmp", ".tif");
                    settings.Config.Download(id, file);
                    // Office files are replaced by the path the converter returns, and that path
                    // then goes through the page-splitting branch below.
                    if (ext == ".doc" || ext == ".docx")
                        file = Converter.ConvertWords(file);
                    if (ext == ".xls" || ext == ".xlsx")
                        file = Converter.ConvertCells(file);
                    if (ext == ".ppt" || ext == ".pptx")
                        file = Converter.ConvertSlides(file);
                    // A single-page TIFF is returned as downloaded, because nothing is queued for
                    // it. With more than one page, every allowed page gets a queued file name
                    // built on the prefix given to ConvertTIFF.
                    if (ext == ".tif" || ext == ".tiff")
                    {
                        _tiffConverter ??= new TIFFConverter();
                        string first = null;
                        _tiffConverter.Filename = file;
                        var count = _tiffConverter.GetPageCount();
                        var temp = Path.GetTempFileName();
                        if (count > 1)
                        {
                            for (var page = 1; page <= count; page++)
                            {
                                // Pages the converter rejects are left out of the queue, so the
                                // numbers in the queued names can have gaps.
                                if (!_tiffConverter.IsPageAllowed(count, page))
                                    continue;
                                var pagePath = $"{temp}_tiff_page{page}.tif";
                                // Each page name is checked up front (the probe leaves no file) and
                                // _queue keeps page order before the converter writes it.
                                if (!FileIO.TryWrite(pagePath, CopyFlags.ReplaceExisting | CopyFlags.AccessShared, 5))
                                {
                                    throw new FormatException(LocalizeDictionary.GetString("CannotGenerateTemporary") + " " + pagePath);
                                }
                                _queue.Add(pagePath);
                                first ??= pagePath;
                            }
                            // The call waits only for the first page file, since that is the one
                            // returned right away. Later pages are waited for when they leave the
                            // queue.
                            _tiffConverter.ConvertTIFF(count, temp + "_tiff_page");
                            if (!FileIO.Wait(first, 15000))
                            {
                                throw new FormatException(LocalizeDictionary.GetString("ErrExtractTiff"));
                            }
                        }
                    }
                    else if (IsDocumentExtension(ext))
                    {
                        _pdfConverter ??= new PDFConverter();
                        string first = null;
                        _pdfConverter.Filename = file;
                        var count = _pdfConverter.GetPageCount();
                        if (count <= 0)
                            throw new FormatException(LocalizeDictionary.GetString("ErrExtractPDF") + " - " + LocalizeDictionary.GetString("InvalidFileFormat") + " \"" + file + "\"");
                        var temp = Path.GetTempFileName();
                        // Every page is queued as a JPEG, without the page filter used for TIFF.
                        // The %d in the pattern given to ConvertPDF stands where the queued names
                        // have the page number.
                        for (var page = 1; page <= count; page++)
                        {
                            var pagePath = $"{temp}_pdf_page{page}.jpg";
                            if (!FileIO.TryWrite(pagePath, CopyFlags.ReplaceExisting | CopyFlags.AccessShared, 5))
                            {
                                throw new FormatException(LocalizeDictionary.GetString("CannotGenerateTemporary") + " " + pagePath);
                            }
                            _queue.Add(pagePath);
                            first ??= pagePath;
                        }
                        _pdfConverter.ConvertPDF(count, temp + "_pdf_page%d.jpg");
                        if (!FileIO.Wait(first, 15000))
                        {
                            throw new FormatException(LocalizeDictionary.GetString("ErrExtractPDF"));
                        }
                    }
                    // Example: a 3-page PDF queues three page files. This call returns page 1, the
                    // next two calls return pages 2 and 3 from the queue, and then the next node
                    // is downloaded.
                    _nodesIndex++;
                    if (_queue.Count <= 0)
                        return file;
                    file = _queue[0];
                    _queue.RemoveAt(0);
                    return file;
                }
                return null;
            }

            /// <summary>
            /// Matches PDF and office extensions, ignoring case. Office files reach this test after
            /// conversion, so they share the PDF splitting path.
            /// </summary>
            private bool IsDocumentExtension(string ext)
            {
                return
                   string.Equals(ext, ".pdf", StringComparison.InvariantCultureIgnoreCase) ||
                   string.Equals(ext, ".doc", StringComparison.InvariantCultureIgnoreCase) ||
                   string.Equals(ext, ".xls", StringComparison.InvariantCultureIgnoreCase) ||
                   string.Equals(ext, ".ppt", StringComparison.InvariantCultureIgnoreCase) ||
                   string.Equals(ext, ".docx", StringComparison.InvariantCultureIgnoreCase) ||
                   string.Equals(ext, ".xlsx", StringComparison.InvariantCultureIgnoreCase) ||
                   string.Equals(ext, ".pptx", StringComparison.InvariantCultureIgnoreCase);
            }

            /// <summary>
            /// Accepts a path only when it is not empty, starts with settings.Output (case
            /// ignored), and contains "\" + OutputType + "_" (case-sensitive). A rule is skipped
            /// when its setting is empty. Example: Output "C:\Out" and OutputType "PDF" accept
            /// "C:\Out\b\PDF_1.pdf" but reject "C:\Out\b\TIF_1.tif".
            /// </summary>
            private static bool CheckPath(string path, ConnectorDrareNoSettings settings)
            {
                if (string.IsNullOrEmpty(path))
                    return false;
                if (!string.IsNullOrEmpty(settings.Output) && !path.StartsWith(settings.Output, StringComparison.InvariantCultureIgnoreCase))
                    return false;
                if (!string.IsNullOrEmpty(settings.OutputType) && !path.Contains("\\" + settings.OutputType + "_"))
                    return false;
                return true;
            }

            /// <summary>
            /// Adds each field under "Kind.FieldName". A key already in the collection is
            /// overwritten.
            /// </summary>
            private static void SetVariables(ItemWithFields folder, ref VariableCollection variables)
            {
                foreach (var field in folder.Fields)
                    variables[folder.Kind + "." + field.Name] = field.Value;
            }

            /// <summary>
            /// Replaces the pending files with one entry for the whole current document. The
            /// destination is the document's OutputPath, then the batch's OutputPath, then the
            /// global "OutBatchPath"; each candidate must pass CheckPath. Nothing changes when
            /// there is no document, when the document was already pushed, or when no path is
            /// found. Errors are only logged.
            /// </summary>
            private void Push(ConnectorDrareNoSettings settings)
            {
                try
                {
                    var document = GetCurrentDocument();
                    if (document == null || document == _pushed)
                        return;

                    string path;
                    path = document.OutputPath;
                    if (!CheckPath(path, settings))
                        path = null;
                    // Expression variables are built in this order: global variables, the
                    // document's fields and name, then the batch's fields and name. Later writes
                    // win for equal keys.
                    var variables = new VariableCollection();
                    foreach (var key in Stream.Global.Variables.Keys)
                        variables[key] = Stream.Global.Variables[key];
                    SetVariables(document, ref variables);
                    variables["Document.Name"] = document.Name;

                    var batch = GetCurrentBatch();
                    if (batch != null)
                    {
                        SetVariables(batch, ref variables);
                        variables["Batch.Name"] = batch.Name;
                        if (string.IsNullOrEmpty(path))
                        {
                            path = batch.OutputPath;
                            if (!CheckPath(path, settings))
                                path = null;
                            if (string.IsNullOrEmpty(path))
                                path = Stream.Global.Variables.ContainsKey("OutBatchPath") ? Stream.Global.Variables["OutBatchPath"] as string : null;
                        }
                    }
                    // The "OutBatchPath" value is checked here too, because it was not checked
                    // when it was read.
                    if (!CheckPath(path, settings))
                        path = null;

                    if (string.IsNullOrEmpty(path))
                        return;

                    var filename = document.Name;
                    // Items with a fixed name keep it. Otherwise the part from the last delimiter
                    // on is removed. Example: "Invoice_0003" with delimiter "_" becomes "Invoice".
                    // A delimiter at index 0 is kept, because index must be positive.
                    if (!document.Node.HasFixedName())
                    {
                        if (settings.EliminateCounter)
                        {
                            // Eliminate counter
                            int index = filename.LastIndexOf(settings.Delimiter, StringComparison.Ordinal);
                            if (index > 0)
                                filename = filename.Substring(0, index);
                        }
                    }

                    // Custom pattern
                    if (settings.Filename != null && settings.Filename.HasError == false && !string.IsNullOrEmpty(settings.Filename.Expression))
                    {
                        // A pattern that evaluates to an empty string stops the push, so whatever
                        // Run queued in _parameters stays unchanged.
                        filename = settings.Filename.Evaluate(variables, false) as string;

                        if (string.IsNullOrEmpty(filename))
                            return;

                        if (string.IsNullOrEmpty(Path.GetExtension(filename)))
                            filename += Path.GetExtension(filename);
                    }

                    // eliminate remaining counter
                    if (settings.EliminateCounter)
                    {
                        string pattern = null;
                        int index = filename.IndexOf("${counter_", StringComparison.Ordinal);
                        if (index > -1)
                        {
                            index += 10;
                            var closeIndex = filename.IndexOf("}", index, StringComparison.Ordinal);
                            if (closeIndex > -1)
                                pattern = filename.Substring(index, closeIndex - index);
                        }
                        if (!string.IsNullOrEmpty(pattern) || filename.Contains("${counter"))
                        {
                            var sep = "";
                            if ((index = filename.IndexOf("${counter", StringComparison.Ordinal)) > -1)
                                sep = filename.Substring(index - 1, 1);
                            filename = filename.Replace(!string.IsNullOrEmpty(pattern) ? $"{sep}${{counter_{pattern}}}" : $"{sep}${{counter}}", "");
                        }
                    }
                    // The single entry replaces any per-image entries, and recording _pushed lets
                    // the Push call in End skip a document that was already sent here.
                    _parameters.Clear();
                    _parameters.Add(new Parameter(filename, path));
                    _pushed = document;
                }
                catch (Exception ex)
                {
                    Log.TraceException(ex);
                }
            }

            /// <summary>
            /// Copies each custom project variable that exists in the global context to the output.
            /// The field is named by the variable's ShortName and holds its ToString value.
            /// </summary>
            private void SetFields()
            {
                var project = SydaDor.Project.Current;
                foreach (Variable variable in project.GetVariablesCustom())
                {
                    if (GlobalContext.Instance.Variables.ContainsKey(variable.ShortName))
                    {
                        var value = GlobalContext.Instance.Variables[variable.ShortName].ToString();
                        _output.SetField(variable.ShortName, value);
                    }
                }
            }

            /// <summary>
            /// Each ordinary field is set under three names: "TypeDisplayName.Field", "Field", and
            /// "extra.Field" when extra is given. Table fields with Count above zero and a
            /// List&lt;List&lt;Field&gt;&gt; value instead set every cell as "Table.Column#row".
            /// They also set each column's values joined by ";", under the first two prefixes only.
            /// </summary>
            private void SetFields(ConnectorDrareNoSettings settings, Folder folder, string extra = null)
            {
                if (folder?.Fields == null)
                    return;
                foreach (var field in folder.Fields)
                {
                    string value;
                    if (field.Descriptor.Type.Name != "TableField")
                    {
                        value = GetFieldValue(field, settings);
                        _output.SetField(folder.IndexingType.DisplayName + "." + field.Name, value);
                        _output.SetField(field.Name, value);
                        if (!string.IsNullOrEmpty(extra))
                            _output.SetField(extra + "." + field.Name, value);
                    }
                    if (field.Descriptor.Type.Name != "TableField" || field.Descriptor.Count <= 0)
                        continue;
                    // Table fields whose value is not a list of rows are skipped, because the
                    // pattern match fails.
                    if (!(field.Value is List<List<Field>> lst))
                        continue;
                    var multies = new Dictionary<string, string>();
                    for (var i = 0; i < lst.Count; i++)
                    {
                        foreach (var field2 in lst[i])
                        {
                            value = GetFieldValue(field2, settings);
                            var name = $"{field2.Name}#{i}";
                            _output.SetField(folder.IndexingType.DisplayName + "." + field.Name + "." + name, value);
                            _output.SetField(field.Name + "." + name, value);
                            if (!string.IsNullOrEmpty(extra))
                                _output.SetField(extra + "." + field.Name + "." + name, value);
                            // Builds the joined column. Example: rows 10, "", 30 give "10", then
                            // "10;", then "10;;30". A separator is added only once the joined text
                            // is not empty, so leading empty cells leave no trace: "", 20 gives
                            // "20".
                            if (!multies.ContainsKey(field2.Name))
                                multies.Add(field2.Name, "");
                            if (!string.IsNullOrEmpty(multies[field2.Name]))
                                multies[field2.Name] = multies[field2.Name] + ";";
                            if (!string.IsNullOrEmpty(value))
                                multies[field2.Name] += value;
                        }
                    }
                    foreach (var key in multies.Keys)
                    {
                        _output.SetField(folder.IndexingType.DisplayName + "." + field.Name + "." + key, multies[key]);
                        _output.SetField(field.Name + "." + key, multies[key]);
                    }
                }
            }

            /// <summary>
            /// Uses the stream's batch when there is one; otherwise it looks for a Batch ancestor
            /// of the current document's node. The result is null when neither exists or the
            /// ancestor is not a Folder.
            /// </summary>
            private Folder GetCurrentBatch()
            {
                var batch = Stream.Global.Batch;
                if (batch != null)
                    return batch;
                return GetCurrentDocument()?.Node.GetAncestor(ItemType.Batch)?.Item as Folder;
            }

            private Folder GetCurrentDocument()
            {
                return Stream.Global.Document;
            }

            /// <summary>
            /// Connects first when settings must be prompted for. On a failed connect it asks for a
            /// login through a "showLogin" event and tries again. It returns false when the login
            /// is declined or still fails, and otherwise creates _output if needed.
            /// </summary>
            private bool Initialize(ConnectorDrareNoSettings settings, Plugin plugin) // return false if user cancel
            {
                /// We need at this stage to check if we have a valid connection.
                /// If there is a prompt for settings in the description and if the prompt
                /// for settings has not been shown already, then we should show it now.
                if (settings.PromptForSettings && !settings.Connected)
                {
                    if (!settings.Connect(false))
                    {
                        var evt = new AppEvent("showLogin", settings);
                        plugin.SendEvent(evt);
                        if ((bool)evt.Result != true)
                            return false;
                        if (!settings.Connect(false))
                            return false;
                    }
                }

                if (_output == null)
                    Initialize();
                return true;
            }

            /// <summary>
            /// Always clears _btcName, so the next Run item with a batch starts a new one. The
            /// EndBatch signal goes out only if StartBatch succeeded, and it uses the type that
            /// StartBatch recorded.
            /// </summary>
            private void EndBatch(ConnectorDrareNoSettings settings, Plugin plugin)
            {
                Initialize(settings, plugin);
                _btcName = "";
                if (_isBatchStarted)
                {
                    // EvvaTro gets the batch type cleared before the end signal so it does not
                    // carry over to later objects.
                    if (_target != null && _target.Equals("DrareNo.EvvaTro.dll", StringComparison.InvariantCultureIgnoreCase))
                        _output.SetField("Batch.Type", null);
                    _output.AddSignal(_btcType, "EndBatch");
                }

                _isBatchStarted = false;
            }

            /// <summary>
            /// A batch without Fields is skipped and _btcName stays as it was, so Run tries again
            /// on the next item. Clearing _pagName makes the first page of the new batch start a
            /// page of its own. All fields are set before the signal is added.
            /// </summary>
            private void StartBatch(ConnectorDrareNoSettings settings, Plugin plugin)
            {
                string error = null;
                Initialize(settings, plugin);
                var batch = GetCurrentBatch();
                if (batch?.Fields == null)
                    return;
                _pagName = "";
                _btcName = batch.Name;
                _btcType = batch.IndexingType.DisplayName;
                try
                {
                    _output.SetField(_btcType + ".Name", _btcName);
                    _output.SetField("Batch.Type", _btcType);
                    SetFields(settings, batch);
                    SetFields();
                    // A rejected signal or any exception becomes a message that is thrown as a
                    // UserException once the try block ends, and Run passes it to HandleException.
                    if (_output.AddSignal(_btcType, "StartBatch"))
                    {
                        _isBatchStarted = true;
                    }
                    else
                    {
                        var err = _output.GetLastError();
                        error = settings.GetErrorMessage(err);
                    }
                }
                catch (Exception ex)
                {
                    error = ex.ToString();
                    Log.TraceException(ex);
                }

                if (!string.IsNullOrEmpty(error))
                {
                    throw new UserException(error);
                }
            }

            /// <summary>
            /// Clears _docName and sends EndDocument with the last recorded document type, the
            /// default "Document" if none was recorded. No check is made that a document was
            /// started.
            /// </summary>
            private void EndDocument(ConnectorDrareNoSettings settings, Plugin plugin)
            {
                Initialize(settings, plugin);
                _docName = "";
                if (_target != null && _target.Equals("DrareNo.EvvaTro.dll", StringComparison.InvariantCultureIgnoreCase))
                    _output.SetField("Document.Type", null);
                _output.AddSignal(_docType, "EndDocument");
            }

            /// <summary>
            /// Like StartBatch, but AddSignal's result is not checked. A document without Fields
            /// leaves _docName unchanged, so Run tries again on the next item.
            /// </summary>
            private void StartDocument(ConnectorDrareNoSettings settings, Plugin plugin)
            {
                Initialize(settings, plugin);
                var doc = GetCurrentDocument();
                if (doc?.Fields == null)
                    return;
                _pagName = "";
                _docName = doc.Name;
                _docType = doc.IndexingType.DisplayName;
                _output.SetField(_docType + ".Name", _docName);
                _output.SetField("Document.Type", _docType);
                SetFields(settings, doc);
                SetFields();
                _output.AddSignal(_docType, "StartDocument");
            }

            /// <summary>
            /// Page signals always use the object type "Page".
            /// </summary>
            private void EndPage(ConnectorDrareNoSettings settings, Plugin plugin)
            {
                Initialize(settings, plugin);
                _output.AddSignal("Page", "EndPage");
            }

            private void StartPage(ConnectorDrareNoSettings settings, Plugin plugin)
            {
                Initialize(settings, plugin);
                _output.AddSignal("Page", "StartPage");
            }

            /// <summary>
            /// Returns the text sent for a field, using the first rule that applies. An empty value
            /// gives "". Otherwise the rules are, in order: a key/value lookup for the M-Files DLL
            /// target, ";" to "," for multi-value fields on the Therefore DLL target, ";" to the
            /// multi-line separator, the raw Value's ToString for Currency on the SharePoint DLL
            /// target, and otherwise ValueAsString.
            /// </summary>
            private string GetFieldValue(Field f, ConnectorDrareNoSettings settings)
            {
                if (string.IsNullOrEmpty(f.ValueAsString))
                    return string.Empty;
                if (f.Descriptor.HasKeyValuePairs && settings.Target.Equals("drareno.MFiles.dll", StringComparison.InvariantCultureIgnoreCase))
                {
                    // Example: with pairs ("2", "Invoice"), a stored "2" is sent as "Invoice". A
                    // key with no match falls through to the later rules.
                    var lst = f.Descriptor.GetValues();
                    if (lst != null && lst.Count > 0)
                    {
                        foreach (KeyValuePair<string, string> kv in lst)
                        {
                            if (kv.Key == f.ValueAsString)
                                return kv.Value;
                        }
                    }
                }
                if (f.Descriptor.IsMultiValues && settings.Target.Equals("drareno.therefore.dll", StringComparison.InvariantCultureIgnoreCase)) // multivalues uses ";" as default value separator !
                    return f.ValueAsString.Replace(";", ",");
                if (f.Descriptor.IsMultiLines && !string.IsNullOrEmpty(_multilinesSeparator)) // multilines uses ";" as default value separator !
                    return f.ValueAsString.Replace(";", _multilinesSeparator);
                if ("Currency".Equals(f.Descriptor.Type.Name, StringComparison.InvariantCultureIgnoreCase) &&
                    settings.Target.Equals("drareno.sharepoint.dll", StringComparison.InvariantCultureIgnoreCase))
                    return f.Value.ToString();
                return f.ValueAsString;
            }

            /// <summary>
            /// Sends every queued file, either by running the external DrareNo.exe or through the
            /// loaded output. Any failure resets the export flags and raises one UserException with
            /// a diagnostic.
            /// </summary>
            private void Copy(ConnectorDrareNoSettings settings, Plugin plugin)
            {
                string error = null;
                try
                {
                    // With nothing pending, the method returns before any login, so an empty call
                    // costs nothing.
                    if (_parameters.Count < 1)
                        return;
                    // UpdateUI is false while connecting and set to true once the output exists.
                    settings.UpdateUI = false;
                    // When the login is declined or still fails, the pending files are dropped
                    // without an error.
                    if (settings.PromptForSettings && !settings.Connected)
                    {
                        if (!settings.Connect(false))
                        {
                            var evt = new AppEvent("showLogin", settings);
                            plugin.SendEvent(evt);
                            if ((bool)evt.Result != true)
                            {
                                _parameters.Clear();
                                return;
                            }
                            if (!settings.Connect(false))
                            {
                                _parameters.Clear();
                                return;
                            }
                        }
                    }
                    if (_output == null)
                        Initialize();
                    settings.UpdateUI = true;

                    // The object name is the document name, or the batch name when there is no
                    // document. Fields are also set under the "DocumentType." and "BatchType."
                    // prefixes.
                    string objectName = null;
                    var doc = GetCurrentDocument();
                    if (doc?.Fields != null)
                    {
                        objectName = doc.Name;
                        _docName = doc.Name;
                        _docType = doc.IndexingType.DisplayName;
                        _output.SetField(_docType + ".Name", _docName);
                        _output.SetField("Document.Name", doc.Name);
                        _output.SetField("Document.Type", _docType);
                        SetFields(settings, doc, "DocumentType");
                    }
                    var batch = GetCurrentBatch();
                    if (batch?.Fields != null)
                    {
                        if (string.IsNullOrEmpty(objectName))
                            objectName = batch.Name;
                        _btcName = batch.Name;
                        _btcType = batch.IndexingType.DisplayName;
                        _output.SetField(_btcType + ".Name", _btcName);
                        _output.SetField("Batch.Name", batch.Name);
                        _output.SetField("Batch.Type", _btcType);
                        SetFields(settings, batch, "BatchType");
                    }

                    SetFields();

                    // EvvaTro and CaldeTia already got their images in Run, so no files are sent
                    // here.
                    if (!(_target.Equals("DrareNo.EvvaTro.dll", StringComparison.InvariantCultureIgnoreCase) || _target.Equals("DrareNo.CaldeTia.dll", StringComparison.InvariantCultureIgnoreCase)))
                    {
                        // External mode runs DrareNo.exe once for each pending file. The
                        // executable is looked up in BaseDirectory, falling back to the install
                        // directory when that setting is empty or the directory is missing.
                        if (settings.External)
                        {
                            var baseDir = string.IsNullOrEmpty(settings.BaseDirectory)
                                ? SystemVariables.InstallDir
                                : settings.BaseDirectory;
                            if (!Directory.Exists(baseDir))
                                baseDir = SystemVariables.InstallDir;
                            var drareNoExe = Path.Combine(baseDir, "DrareNo.exe");
                            if (File.Exists(drareNoExe))
                            {
                                foreach (var p in _parameters)
                                {
                                    // Each run gets its own error file, configuration copy and
                                    // input file. WriteInput records the batch, the document, the
                                    // object name and the file path.
                                    var configError = Path.GetTempFileName();
                                    var configPath = Path.GetTempFileName();

                                    // write temp configuration file
                                    File.WriteAllText(configPath, settings.ConfigData, System.Text.Encoding.Unicode);

                                    var inputPath = Path.GetTempFileName();

                                    settings.WriteInput(inputPath, batch, doc, "Document", objectName, p.Path);

                                    // send input
                                    var args = "\"" + configPath + "\" \"/execute:" + inputPath + "\"" +
                                               " /target:" +
                                               settings.Target + " \"/error:" + configError + "\"";
                                    var info = new ProcessStartInfo
                                    {
                                        FileName = drareNoExe,
                                        Arguments = args,
                                        CreateNoWindow = true,
                                        UseShellExecute = false,
                                        WindowStyle = ProcessWindowStyle.Hidden,
                                        RedirectStandardOutput = true,
                                    };

                                    using var process = Process.Start(info);
                                    // Standard output is drained before WaitForExit, so the child
                                    // cannot block writing to a full redirected pipe.
                                    process.StandardOutput.ReadToEnd();
                                    // wait for termination
                                    process.WaitForExit();
                                    // A non-zero exit reports "send fail", or the error file's
                                    // text when it has any. The break skips the files that remain.
                                    if (process.ExitCode != 0)
                                    {
                                        error = "send fail";
                                        try
                                        {
                                            var errorText = File.ReadAllText(configError);
                                            if (!string.IsNullOrEmpty(errorText))
                                                error = errorText;
                                        }
                                        catch (Exception ex)
                                        {
                                            Log.TraceException(ex);
                                        }
                                        break;
                                    }
                                    // Each successful run counts one created file and removes its
                                    // error file and configuration copy.
                                    Stream.Global.Summary.CreatedFiles++;
                                    File.Delete(configError);
                                    File.Delete(configPath);
                                }
                            }
                        }
                        else
                        {
                            // On the M-Files or Therefore DLL targets, several pending images go
                            // out as one object. There are several only when Run added per-image
                            // entries and Push returned without replacing them. Each image is
                            // copied next to its source under the entry's name; the M-Files target
                            // appends "_1", "_2" and so on. Example: name "Scan" and path
                            // "C:\o\p.tif" give "C:\o\Scan_1.tif" when objectName has no
                            // extension.
                            if ((_target.Equals("DrareNo.MFiles.dll", StringComparison.InvariantCultureIgnoreCase) ||
                                _target.Equals("DrareNo.Therefore.dll",StringComparison.InvariantCultureIgnoreCase)) && _parameters.Count > 1)
                            { 
                                // multi images document, try keep name and directory, even if no extension existing, rename with "_XX" and ".ext"
                                // - force configuration Eliminate Counter to false to keep all images
                                // bind multi images to same node (one node have multiple images as object)
                                var names = new List<string>();
                                var i = 0;
                                foreach (var p in _parameters)
                                {
                                    var name = p.Name;
                                    if (_target.Equals("DrareNo.MFiles.dll", StringComparison.InvariantCultureIgnoreCase))
                                        name = $"{name}_{++i}";
                                    try
                                    {
                                        name = Path.Combine(Path.GetDirectoryName(p.Path), name);
                                        if (string.IsNullOrEmpty(Path.GetExtension(objectName)))
                                            name += Path.GetExtension(p.Path);
                                        // A file that already exists under the new name is reused,
                                        // not overwritten. If the copy fails, the original path is
                                        // sent.
                                        if (!File.Exists(name))
                                            File.Copy(p.Path, name);
                                    }
                                    catch { name = null; }
                                    names.Add(name ?? p.Path);
                                }
                                // MFiles do not allow dots in object (file) name, replace by files names
                                if (names.Count > 0)
                                { 
                                    // Success counts every image and sends one "addLocation"
                                    // event. Failure turns the output's last error into the
                                    // message.
                                    if (_output.AddObject(doc.IndexingType.Name, objectName, names))
                                    {
                                        Stream.Global.Summary.CreatedFiles += names.Count;
                                        var evt = new AppEvent("addLocation", settings);
                                        plugin.SendEvent(evt);
                                    }
                                    else
                                    {
                                        var err = _output.GetLastError();
                                        error = settings.GetErrorMessage(err);
                                    }
                                }
                            }
                            else
                            {
                                // for other destinations configuration Eliminate Counter is forced to true
                                foreach (var p in _parameters)
                                {
                                    var name = p.Name;
                                    Progress.SetPageIndex($"{name}{(Path.HasExtension(p.Path) ? Path.GetExtension(p.Path) : "")}", 0);
                                    Progress.Notify(ProgressPhase.Image);
                                    objectName = name;
                                    if (Path.GetInvalidFileNameChars().Any(c => objectName.Contains($"{c}")))
                                    {
                                        throw new UserException(string.Format(LocalizeDictionary.GetString("InvalidFilename0"), objectName));
                                    } 
                                    string filePath;
                                    try
                                    {
                                        // The file is copied next to its source under the object
                                        // name. File.Copy fails if the target exists, and on any
                                        // failure the source path is sent instead.
                                        filePath = Path.Combine(Path.GetDirectoryName(p.Path), objectName);
                                        if (string.IsNullOrEmpty(Path.GetExtension(objectName)))
                                            filePath += Path.GetExtension(p.Path);
                                        File.Copy(p.Path, filePath);
                                    }
                                    catch
                                    {
                                        filePath = null;
                                    }
                                    // formatId is set again before every AddObject call.
                                    _output.SetParameter("option.formatId", settings.FormatId);
                                    if (_output.AddObject(doc.IndexingType.Name, objectName, filePath ?? p.Path))
                                    {
                                        Stream.Global.Summary.CreatedFiles++;
                                        var evt = new AppEvent("addLocation", settings);
                                        plugin.SendEvent(evt);
                                        // Targets other than the four DLLs listed here, when a
                                        // trace file exists, have created URLs read back from the
                                        // trace after each successful send.
                                        if (!_target.Equals("drareno.cmis.dll", StringComparison.InvariantCultureIgnoreCase) &&
                                            !_target.Equals("drareno.filenet.dll", StringComparison.InvariantCultureIgnoreCase) &&
                                            !_target.Equals("drareno.torrovan.dll", StringComparison.InvariantCultureIgnoreCase) &&
                                            !_target.Equals("drareno.lanvalio.dll", StringComparison.InvariantCultureIgnoreCase) &&
                                            !string.IsNullOrEmpty(_trace))
                                        {
                                            StreamReader sr = null;
                                            try
                                            {
                                                // Extract URL from the trace file
                                                sr = new StreamReader(_trace);
                                                // For a trace line "A#B#U", U is taken after the
                                                // second "#", spaces become "%20", and the result is
                                                // recorded only if it is a well-formed absolute URI.
                                                // Reading errors are ignored and the reader is
                                                // closed afterwards.
                                                do
                                                {
                                                    string line = sr.ReadLine();
                                                    if (line != null)
                                                    {
                                                        int index = line.IndexOf("#", StringComparison.Ordinal); // url starts here
                                                        if (index > -1)
                                                        {
                                                            index = line.IndexOf("#", index += 1, StringComparison.Ordinal); // At this position we find the url
                                                            if (index > -1)
                                                            {
                                                                var url = line.Substring(index += 1);
                                                                url = url.Replace(" ", "%20");
                                                                if (Uri.IsWellFormedUriString(url, UriKind.Absolute))
                                                                    Stream.Global.Summary.AddCreatedUrl(url);
                                                            }
                                                        }
                                                    }
                                                }
                                                while (sr.Peek() != -1);
                                            }
                                            catch
                                            {
                                            }
                                            sr?.Close();
                                        }
                                    }
                                    else
                                    {
                                        // The first failed object stops the loop, and the files
                                        // still pending are not sent.
                                        var err = _output.GetLastError();
                                        error = settings.GetErrorMessage(err);
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    error = ex.ToString();
                    Log.TraceException(ex);
                }
                // Pending files are cleared whether or not the send succeeded.
                _parameters.Clear();

                // Only the Box, SharePoint and Google Docs DLL targets get a destination-specific
                // diagnostic; for other targets it stays null. Export flags are reset before the
                // UserException is thrown, so the items can be exported again.
                if (!string.IsNullOrEmpty(error))
                {
                    // we need to reset the batch and document so that the diagnostic message contains reasonnable parameters
                    var diag = LocalizeDictionary.GetString("DestinationDiagnostic");
                    string diagnostic = null;
                    if (_target.Equals("drareno.box.dll", StringComparison.InvariantCultureIgnoreCase))
                        diagnostic = string.Format(diag, LocalizeDictionary.GetString("BoxDestination"));
                    else if (_target.Equals("drareno.sharepoint.dll", StringComparison.InvariantCultureIgnoreCase))
                        diagnostic = string.Format(diag, LocalizeDictionary.GetString("SharePointDestination"));
                    else if (_target.Equals("drareno.googledocs.dll", StringComparison.InvariantCultureIgnoreCase))
                        diagnostic = string.Format(diag, LocalizeDictionary.GetString("GoogleDriveDestination"));
                    ResetExportFlag();
                    throw new UserException(
                        error,
                        LocalizeDictionary.GetString("CannotSendFile"),
                        diagnostic);
                }
                // The trace file is deleted only when no error was raised.
                if (_trace != null)
                    FileIO.TryDelete(_trace);
            }
            #endregion

            #region IContext members implementation

            /// <summary>
            /// Starts DrareNo logging at 1 for Debug, 2 for Normal, 3 otherwise, and clears the
            /// per-run state.
            /// </summary>
            public void Begin(Plugin plugin)
            {
                int traceLevel = Log.LogLevel == LogLevel.Debug ? 1 : (Log.LogLevel == LogLevel.Normal ? 2 : 3);
                // The trace goes to "DrareNo.log" under TempDir\Logs.
                Logger.StartTracing(SystemVariables.ApplicationName, SourceLevels.All, Path.Combine(SystemVariables.TempDir, "Logs"), "DrareNo.log", "export", traceLevel);
                _btcName = "";
                _docName = "";
                _pagName = "";
                _pagSide = ImageSide.Undefined;
                _cancelled = false;
            }

            /// <summary>
            /// Handles one stream item. Input mode puts the next downloaded file on the stream, or
            /// stops the stream when none is left. Export mode sends batch, document and page
            /// signals on changes and sends images directly for the Evva/Calde DLL targets. It
            /// queues the item's output image, and on the last image it pushes and copies.
            /// </summary>
            public void Run(Plugin plugin)
            {
                if (_cancelled)
                    return;

                var settings = ((ConnectorDrareNoSettings)Settings);
                if (!Stream.IsSkipped())
                {
                    try
                    {
                        if (settings.Input)
                        {
                            var path = Download();
                            if (string.IsNullOrEmpty(path))
                            {
                                // No more files ends the input run through the stream status.
                                Stream.Status = StreamContext.StatusStop;
                                return;
                            }
                            Stream.SetImage(path, false);
                            return;
                        }

                        var variables = new VariableCollection();
                        foreach (var key in Stream.Global.Variables.Keys)
                            variables[key] = Stream.Global.Variables[key];

                        // A batch counts as new when its name differs from the open one, so two
                        // consecutive batches with the same name share one start and end pair.
                        var batch = GetCurrentBatch();
                        if (batch != null && batch.Name != _btcName)
                        {
                            if (!string.IsNullOrEmpty(_btcName))
                                EndBatch(settings, plugin);
                            StartBatch(settings, plugin);
                            foreach (var field in batch.Fields)
                                variables[batch.Kind + "." + field.Name] = field.Value;
                            variables["Batch.Name"] = batch.Name;
                        }

                        var doc = GetCurrentDocument();
                        // A document counts as empty when there is no page or every child node of
                        // the page is deleted. A page with no child nodes also counts as empty.
                        var empty = (Stream.Global.Page is null || Stream.Global.Page.Node.Children.All(node => node.IsDeleted));
                        // Resolved again with no configuration path, separately from _target.
                        var target = settings.GetTarget(null);

                        if (doc != null && doc.Name != _docName)
                        {
                            // EvvaTro gets no StartDocument for a document with no pages.
                            if (empty && target.Equals("DrareNo.EvvaTro.dll", StringComparison.InvariantCultureIgnoreCase))
                            {
                                // do not call StartDocument if no page inside (deleted pages mode)
                            }
                            else
                            {
                                if (!string.IsNullOrEmpty(_docName))
                                    EndDocument(settings, plugin);
                                StartDocument(settings, plugin);
                                foreach (var field in doc.Fields)
                                    variables[doc.Kind + "." + field.Name] = field.Value;
                                variables["Document.Name"] = doc.Name;
                            }
                        }

                        var attach = false;
                        if (Stream.Global.Page != null)
                        {
                            // A new page Guid starts a page only when the document is not empty
                            // and this is the first page or its side matches the last started
                            // page's side. Otherwise no page signal is sent and _pagName and
                            // _pagSide keep their values.
                            if (Stream.Global.Page.Guid.ToString() != _pagName)
                            {
                                var samePage = string.IsNullOrEmpty(_pagName) || Stream.Global.Page.Node.Side == _pagSide;

                                if (!empty && samePage)
                                {
                                    if (!string.IsNullOrEmpty(_pagName))
                                        EndPage(settings, plugin);
                                    StartPage(settings, plugin);
                                    _pagName = Stream.Global.Page.Guid.ToString();
                                    _pagSide = Stream.Global.Page.Node.Side;
                                }
                                // EvvaTro sends attached pages as "AttachedImage" objects.
                                attach = target.Equals("DrareNo.EvvaTro.dll", StringComparison.InvariantCultureIgnoreCase) && Stream.Global.Page.IsAttached;
                            }
                        }

                        var sendsImageObject = target.Equals("DrareNo.EvvaTro.dll", StringComparison.InvariantCultureIgnoreCase) || target.Equals("DrareNo.CaldeTia.dll", StringComparison.InvariantCultureIgnoreCase);

                        if (!string.IsNullOrEmpty(target) && sendsImageObject)
                        {
                            var image = Stream.Global.Image;
                            if (image != null && !image.Node.IsDeleted)
                            {
                                // Send the image as an object

                                var objectType = "FX";
                                if (image.Node.IsTrueColor)
                                    objectType = image.Node.IsFront ? "FC" : "RC";
                                else if (image.Node.IsBitonal)
                                    objectType = image.Node.IsFront ? "FB" : "RB";
                                else if (image.Node.IsGrayscale)
                                    objectType = image.Node.IsFront ? "FG" : "RG";

                                var path = image.PathOnDisk;
                                // On failure, the EvvaTro DLL target raises a path or file-exists
                                // message chosen by the error text. Other targets go through
                                // SendException, which throws only for errors at Error level.
                                if (!_output.AddObject(objectType, attach ? "AttachedImage" : "Image", path))
                                {
                                    if (target.Equals("drareno.evvatro.dll", StringComparison.InvariantCultureIgnoreCase))
                                    {
                                        var err = _output.GetLastError();
                                        // These two EvvaTro errors mean a bad path; any other
                                        // failure is reported as an existing file.
                                        if (err.Message.StartsWith("System.IO.DirectoryNotFoundException") || err.Message.StartsWith("System.ArgumentException: Illegal characters in path"))
                                            throw new UserException(LocalizeDictionary.GetString("InvalidPath"));
                                        throw new UserException(LocalizeDictionary.GetString("FileExists"));
                                    }
                                    SendException(_output.GetLastError(), "AddObject Error");
                                }
                            }
                        }

                        // Recomputed on every item and stored in the settings: true only when the
                        // stream has fewer than 2 documents and the single-document option is
                        // enabled.
                        settings.EliminateCounter = Stream.DocumentCount < 2 && settings.EliminateCounterForSingleDocument;

                        // The output image path from "OutImagePath" becomes a pending entry only
                        // when it passes CheckPath.
                        if (Stream.Global.Variables.ContainsKey("OutImagePath"))
                        {
                            // send to output plugin
                            var path = Stream.Global.Variables["OutImagePath"] as string;

                            if (!CheckPath(path, settings))
                                path = null;

                            if (!string.IsNullOrEmpty(path))
                            {
                                var fileName = Path.GetFileNameWithoutExtension(path);

                                // Custom pattern
                                if (settings.Filename != null && settings.Filename.HasError == false && !string.IsNullOrEmpty(settings.Filename.Expression))
                                {
                                    // An empty pattern result returns from Run, so the Push and
                                    // Copy below are also skipped for this item.
                                    fileName = settings.Filename.Evaluate(variables, false) as string;
                                    if (string.IsNullOrEmpty(fileName)) return;
                                }

                                // Eliminate prefix of file coming from input
                                doc = settings.ImageMode ? Stream.Global.Document : Stream.Global.PendingDocument;
                                if (doc is not null && !doc.Node.HasFixedName() && settings.EliminateCounter)
                                {
                                    string docName = doc.Name;
                                    int docIndex = docName.LastIndexOf(settings.Delimiter, StringComparison.Ordinal);
                                    if (docIndex > 0)
                                    {
                                        docName = docName.Substring(0, docIndex);
                                        //Check if there's a prefix in fileName
                                        int fnIndex = fileName.LastIndexOf(settings.Delimiter, StringComparison.Ordinal);
                                        if (fnIndex > 0)
                                            fileName = docName + fileName.Substring(fnIndex);
                                    }
                                }

                                _parameters.Add(new Parameter(fileName, path));
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Tracing is stopped and the stream's export state reset before
                        // HandleException, which either rethrows or leaves _cancelled set, so the
                        // check below returns.
                        Logger.StopTracing(SystemVariables.ApplicationName);
                        Stream.Global.ResetExport();
                        HandleException(plugin, ex);
                    }
                }

                // Pending files are sent only on the last image and only when the run was not
                // cancelled.
                if (!Stream.IsLastImage() || _cancelled)
                    return;

                //last image of multipage, send object data with the 'real' document.name
                Push(settings);
                Copy(settings, plugin);
            }

            /// <summary>
            /// A cancelled run only disconnects and stops tracing. Input mode in a service moves
            /// the ".tmp" diff over the saved .dif file. Export mode pushes and copies what is
            /// still pending, closes the document and the batch, disconnects, and releases the
            /// output for the ODBC and Laserfiche DLL targets.
            /// </summary>
            public void End(Plugin plugin)
            {
                var settings = ((ConnectorDrareNoSettings)Settings);
                if (_cancelled)
                {
                    settings.Disconnect();
                    Logger.StopTracing(SystemVariables.ApplicationName);
                    return;
                }
                try
                {
                    if (settings.Input)
                    {
                        if (!SystemVariables.IsService)
                            return;
                        // When the service run produced no diff copy, the saved .dif is left
                        // unchanged.
                        var path = GetDiffPath() + ".tmp";
                        var target = GetDiffPath();
                        if (!File.Exists(path))
                            return;
                        if (File.Exists(target))
                            File.Delete(target);
                        File.Move(path, target);
                        return;
                    }

                    // Push skips a document already pushed in Run, so Copy then finds nothing
                    // pending and returns.
                    Push(settings);
                    Copy(settings, plugin);
                    EndDocument(settings, plugin);
                    EndBatch(settings, plugin);
                    settings.Disconnect();

                    if (settings.GetTarget(null).Equals("DrareNo.ODBC.dll", StringComparison.InvariantCultureIgnoreCase)
                        || settings.GetTarget(null).Equals("DrareNo.Laserfiche.dll", StringComparison.InvariantCultureIgnoreCase)) // release parameters in ODBC for scenario if the image input continues after the export
                        _output.Release();
                }
                catch (Exception ex)
                {
                    Stream.Global.ResetExport();
                    HandleException(plugin, ex);
                }
                finally
                {
                    Logger.StopTracing(SystemVariables.ApplicationName);
                }
            }

            /// <summary>
            /// Sets the flag only. Run and End check it, and no signal or file is sent after it is
            /// set.
            /// </summary>
            public void Abort(Plugin plugin)
            {
                _cancelled = true;
            }

            #endregion

            #region Private

            /// <summary>
            /// Throws only when err has a code other than None at Error level. The output's own
            /// message is preferred over the fallback, and the numeric code is appended. Example:
            /// an empty message with code 5 and fallback "Diff Error" gives "Diff Error (5)".
            /// </summary>
            private void SendException(ErrorMessage err, string message)
            {
                if (err.Code == ErrorCode.None || err.Level != ErrorLevel.Error) return;
                string msg = message;
                if (!string.IsNullOrEmpty(err.Message)) msg = err.Message;
                throw new UserException($"{msg} ({(int)err.Code})");
            }

            /// <summary>
            /// Marks the run cancelled and decrements DestinationsCount. While other destinations
            /// remain, it sends a "showCancel" event, turning an IgnoreException into a "user
            /// cancelled" UserException for display. A true result throws IgnoreException;
            /// otherwise it returns. When this was the last destination, it resets export flags and
            /// rethrows the original exception.
            /// </summary>
            private void HandleException(Plugin plugin, Exception ex)
            {
                Log.TraceException(ex);
                _cancelled = true;
                Stream.Global.Summary.DestinationsCount--;
                if (Stream.Global.Summary.DestinationsCount > 0)
                {
                    var evt = new AppEvent("showCancel", this) { Exception = ex is IgnoreException ? new UserException(LocalizeDictionary.GetString("UserCancelled")) : ex };
                    plugin.SendEvent(evt);
                    if (evt.Result is bool && (bool)evt.Result)
                        throw new IgnoreException(LocalizeDictionary.GetString("UserCancelled"));
                }
                else
                {
                    ResetExportFlag();
                    throw ex;
                }
            }

            /// <summary>
            /// Resets the batch without its children and the current document with its children. It
            /// also resets the static _last document and, without children, its parent.
            /// </summary>
            private void ResetExportFlag()
            {
                ResetExportFlag(GetCurrentBatch(), false);
                ResetExportFlag(GetCurrentDocument(), true);
                if (_last != null)
                {
                    if (_last.Parent != null)
                        ResetExportFlag(_last.Parent, false);
                    ResetExportFlag(_last, true);
                }
            }

            private static void ResetExportFlag(Item item, bool recursive = true)
            {
                if (item == null) return;
                ResetExportFlag(item.Node, recursive);
            }

            /// <summary>
            /// A null node is ignored.
            /// </summary>
            private static void ResetExportFlag(IPSxCore.Node node, bool recursive = true)
            {
                node?.ResetExportFlag(recursive);
            }

            /// <summary>
            /// Immutable pair of the object name and the local file path that Copy sends.
            /// </summary>
            private class Parameter
            {
                public string Name { get; }
                public string Path { get; }

                public Parameter(string name, string path)
                {
                    Name = name;
                    Path = path;
                }
            }
            #endregion
        }
    }
}
