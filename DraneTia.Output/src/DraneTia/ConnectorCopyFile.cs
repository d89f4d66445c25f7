/*
 * Copies exported output files (an image, a batch or a document output) to a destination path
 * built from the configured Filename and Filepath expressions, then can drop a signal file when
 * the export ends. The plugin's Begin creates a Context. Its Run and End call Push to queue
 * CopyOperation entries and Copy to carry them out. The shared list copyOperations, the last-seen
 * guids and the per-extension collision choices link these calls. Copy raises "showCollision",
 * "showSaveAs" and "showCancel" events through the plugin, OnAppEvent routes them back to the
 * Context, and the handlers read _source and _target, which Copy sets just before raising them.
 * Appending into an existing file is done per format, with Aspose for spreadsheets, PDF and
 * word-processing files, plain text for CSV and a page-by-page loop for TIF.
 */
using System.Collections.Generic;
using System;
using System.Linq;
using System.Text;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows;
using Microsoft.Win32;
using IPSxCore;
using DraneTia.Output.Helpers;
using gutil = IPSxCore.GlobalContext;
using Aspose.Pdf.Facades;
using Aspose.Cells;
using Aspose.Words;
using WPFLocalizeExtension.Engine;

namespace DraneTia
{
    using IPSxCore.Exceptions;
    using IPSxCore.Expression;

    partial class ConnectorCopyFile : Plugin
    {
        partial class Context : IPluginContext
        {
            /// <summary>
            /// One queued copy: the source output file, the full target path (which may still hold
            /// a counter placeholder), and the guid of the page, batch or document that the summary
            /// files it under. The values are fixed at construction.
            /// </summary>
            class CopyOperation
            {
                public string Source { get; private set; }
                public string Target { get; private set; }
                public string Guid { get; private set; }

                public CopyOperation(string source, string target, string guid)
                {
                    Source = source;
                    Target = target;
                    Guid = guid;
                }
            }

            /// <summary>
            /// Counter substituted into ${counter} placeholders by GetFilename. It starts at 1,
            /// only ever increases, and is not reset by Begin.
            /// </summary>
            private int fileIndex;
            /// <summary>
            /// Guid of the last batch that Push queued, compared so the same batch is not queued
            /// again on a later Push.
            /// </summary>
            private string btcLast       = null;
            /// <summary>
            /// Guid of the last queued document, used the same way as btcLast.
            /// </summary>
            private string docLast       = null;
            /// <summary>
            /// Source path of the last queued image copy, so repeated pushes of the same
            /// OutImagePath add nothing.
            /// </summary>
            private string imgLast       = null;
            /// <summary>
            /// Filled by Push and drained by Copy, which clears it in its finally block; Push also
            /// clears it before queuing a batch or document copy.
            /// </summary>
            private List<CopyOperation> copyOperations = new List<CopyOperation>();
            /// <summary>
            /// Fallback used when the stream has no current document; reset to null once a document
            /// copy has been queued.
            /// </summary>
            private Folder lastDoc       = null;
            /// <summary>
            /// Fallback used when the document has no batch ancestor; reset to null once a batch
            /// copy has been queued.
            /// </summary>
            private IPSxCore.Node lastBatch = null;
            /// <summary>
            /// When non-empty, copy opens a network connection to the target with these credentials
            /// before writing.
            /// </summary>
            private string login         = string.Empty;
            private string password      = string.Empty;
            /// <summary>
            /// Source of the operation Copy is handling, read by OnShowCollision.
            /// </summary>
            private string _source;
            /// <summary>
            /// Target of the operation Copy is handling; an empty value makes OnShowSaveAs return
            /// without handling the event.
            /// </summary>
            private string _target;
            /// <summary>
            /// Collision choice per lowercased extension such as ".pdf". Copy writes to it after
            /// each operation, and Run replaces it with the stream's global table when that table
            /// is non-empty.
            /// </summary>
            private Dictionary<string, CollisionHandling> _collisionHandling;
            /// <summary>
            /// Set by Abort and HandleException; once true, Run and End return at once and Copy
            /// stops its loop.
            /// </summary>
            private bool cancelled = false;
            /// <summary>
            /// ORed with the result of every Copy call; End writes the signal file only when it is
            /// true.
            /// </summary>
            private bool copied = false;
            /// <summary>
            /// Static, so the Aspose.Words license is set once for all contexts rather than once
            /// per append.
            /// </summary>
            private static bool _registered = false;

            /// <summary>
            /// Settings must be a ConnectorCopyFileSettings; with any other type cfs is null and
            /// reading Login throws.
            /// </summary>
            public Context(Settings settings)
                : base(settings)
            {
                var cfs = settings as ConnectorCopyFileSettings;
                login = cfs.Login;
                password = cfs.Password;
                fileIndex = 1;
            }

            /// <summary>
            /// Static because it needs no context state. The dialog's result is stored as the event
            /// result, and HandleException treats a bool true as a request to cancel every
            /// remaining destination.
            /// </summary>
            public static void OnShowCancel(AppEvent appEvent)
            {
                appEvent.Result = ShowCancel(
                    LocalizeDictionary.GetString("InternalError"),
                    LocalizeDictionary.GetString("CannotCopyFile"),
                    LocalizeDictionary.GetString("CancelOtherDestinations"),
                    appEvent.Exception);
                appEvent.IsHandled = true;
            }

            /// <summary>
            /// Offers a save dialog for _target after expanding its counter, which advances
            /// fileIndex. Copy treats a null result as the user cancelling.
            /// </summary>
            public void OnShowSaveAs(AppEvent appEvent)
            {
                if (string.IsNullOrEmpty(_target))
                    return;

                var filepath = GetFilename(_target, Settings as ConnectorCopyFileSettings);
                var filter = LocalizeDictionary.GetString("FileFilterAny");
                var ext =  Path.GetExtension(filepath);

                // The file filter follows the target's extension, matched without regard to case
                // (".PDF" selects the PDF filter); any extension not listed keeps the "any file"
                // filter.
                if (ext != null)
                {
                    if (ext.Equals(".pdf", StringComparison.InvariantCultureIgnoreCase))
                        filter = LocalizeDictionary.GetString("FileFilterPDF");
                    else if (ext.Equals(".doc", StringComparison.InvariantCultureIgnoreCase))
                        filter = LocalizeDictionary.GetString("FileFilterDOC");
                    else if (ext.Equals(".docx", StringComparison.InvariantCultureIgnoreCase))
                        filter = LocalizeDictionary.GetString("FileFilterDOCX");
                    else if (ext.Equals(".tif", StringComparison.InvariantCultureIgnoreCase))
                        filter = LocalizeDictionary.GetString("FileFilterTIF");
                    else if (ext.Equals(".tiff", StringComparison.InvariantCultureIgnoreCase))
                        filter = LocalizeDictionary.GetString("FileFilterTIFF");
                    else if (ext.Equals(".jpg", StringComparison.InvariantCultureIgnoreCase))
                        filter = LocalizeDictionary.GetString("FileFilterJPG");
                    else if (ext.Equals(".jpeg", StringComparison.InvariantCultureIgnoreCase))
                        filter = LocalizeDictionary.GetString("FileFilterJPEG");
                    else if (ext.Equals(".png", StringComparison.InvariantCultureIgnoreCase))
                        filter = LocalizeDictionary.GetString("FileFilterPNG");
                    else if (ext.Equals(".bmp", StringComparison.InvariantCultureIgnoreCase))
                        filter = LocalizeDictionary.GetString("FileFilterBMP");
                    else if (ext.Equals(".xps", StringComparison.InvariantCultureIgnoreCase))
                        filter = LocalizeDictionary.GetString("FileFilterXPS");
                    else if (ext.Equals(".rtf", StringComparison.InvariantCultureIgnoreCase))
                        filter = LocalizeDictionary.GetString("FileFilterRTF");
                    else if (ext.Equals(".txt", StringComparison.InvariantCultureIgnoreCase))
                        filter = LocalizeDictionary.GetString("FileFilterTXT");
                }
                

                // The dialog opens in the target's folder with its base name filled in, and
                // DefaultExt carries the original extension.
                var dlg = new SaveFileDialog
                { 
                    CreatePrompt = false,
                    Title = LocalizeDictionary.GetString("SaveAs"),
                    InitialDirectory = Path.GetDirectoryName(filepath),
                    FileName = Path.GetFileNameWithoutExtension(filepath),
                    Filter = filter,
				    DefaultExt = ext
                };
                // An accepted path becomes the event result and replaces the target in Copy; a
                // cancel yields null.
                if (dlg.ShowDialog(System.Windows.Application.Current.MainWindow).Value) {
                    appEvent.Result = dlg.FileName;
                } else {
                    appEvent.Result = null;
                }
                appEvent.IsHandled = true;
            }

            /// <summary>
            /// Asks the user how to resolve an existing target. The answer is returned to Copy and
            /// is also stored in the stream's global table under the lowercased extension, so a
            /// later Run seeds _collisionHandling with it.
            /// </summary>
            public void OnShowCollision(AppEvent appEvent)
            {
                var result = CollisionControl.ShowDialog(_source, _target);
                appEvent.Result = result;
                appEvent.IsHandled = true;

                // Lowercased so the key matches the one Copy uses, e.g. "Report.PDF" gives ".pdf".
                string ext = Path.GetExtension(_target).ToLower();
                Stream.Global.CollisionHandling[ext] = result;
            }

            /// <summary>
            /// Expands a ${counter} or ${counter_FORMAT} placeholder. Example:
            /// "C:\out\inv_${counter_000}.pdf" with fileIndex 7 gives "C:\out\inv_007.pdf" and
            /// leaves fileIndex at 8. When EliminateCounter is set, the placeholder and the single
            /// character before it are removed instead, so "inv_${counter_000}.pdf" becomes
            /// "inv.pdf". A path with no placeholder comes back unchanged.
            /// </summary>
            private string GetFilename(string path, ConnectorCopyFileSettings settings)
            {
                string counterFormat = null;
                // Only the first "${counter_" occurrence supplies the format text, which runs up
                // to the next closing brace.
                int index = path.IndexOf("${counter_");
                if (index > -1)
                {
                    index += "${counter_".Length;
                    var closeIndex = path.IndexOf("}", index);
                    if (closeIndex > -1)
                    {
                        counterFormat = path.Substring(index, closeIndex - index);
                    }
                }

                // True either for a parsed format or for the plain "${counter}" form.
                if (!string.IsNullOrEmpty(counterFormat) || path.Contains("${counter"))
                {
                    if (settings.EliminateCounter)
                    {
                        string deletingDelimiter = "";
                        // The character just before the placeholder, such as "_" or "-", is
                        // removed with it so no dangling separator is left.
                        if ((index = path.IndexOf("${counter")) > -1)
                        {
                            deletingDelimiter = path.Substring(index - 1, 1);
                        }

                        if (!string.IsNullOrEmpty(counterFormat))
                        {
                            path = path.Replace(deletingDelimiter + "${counter_" + counterFormat + "}", "");
                        }
                        else
                        {
                            path = path.Replace(deletingDelimiter + "${counter}", "");
                        }

                        return path;
                    }

                    // Each attempt substitutes into the untouched pattern, so a retry replaces the
                    // placeholder again rather than editing the previous result.
                    var pattern = path;
                    try
                    {
                        do
                        {
                            if (!string.IsNullOrEmpty(counterFormat))
                            {
                                // The format text becomes a composite format item, so "000" builds
                                // "{0:000}" and 7 becomes "007".
                                var formattedCounter = string.Format("{0:" + counterFormat + "}", fileIndex);
                                path = pattern.Replace("${counter_" + counterFormat + "}", formattedCounter);
                            }
                            else
                            {
                                path = pattern.Replace("${counter}", fileIndex.ToString());
                            }


                            // Each attempt uses up one number, even when the first candidate is
                            // free. The loop only moves on to the next number while the candidate
                            // already exists and the settings allow neither overwrite nor append.
                            fileIndex++;
                        } while (File.Exists(path) && !settings.OverwriteExistingFiles && !settings.AppendExistingFiles);

                        return path;
                    }
                    catch (Exception ex)
                    {
                        // A failure, for instance a format string that string.Format rejects, is
                        // only logged, and the method returns whatever value path last received.
                        Log.TraceException(ex);
                    }
                }

                return path;
            }

            /// <summary>
            /// Queues a copy unless an operation with the same source and target, compared without
            /// regard to case, is already queued. A new entry is also registered in the summary
            /// under its guid.
            /// </summary>
            private void AddCopyOperation(string source, string target, string guid)
            {
                foreach (var op in copyOperations)
                {
                    if (op.Source.Equals(source, StringComparison.InvariantCultureIgnoreCase) &&
                        op.Target.Equals(target, StringComparison.InvariantCultureIgnoreCase))
                    {
                        return;
                    }
                }

                copyOperations.Add(new CopyOperation(source, target, guid));
                Stream.Global.Summary.AddFile(target, guid);
            }

            /// <summary>
            /// Throws a UserException naming the path if it holds any character that
            /// Path.GetInvalidPathChars reports.
            /// </summary>
            static private void CheckPath(string path)
            {
                foreach (char invalidChar in Path.GetInvalidPathChars())
                {
                    if (path.Contains(invalidChar))
                    {
                        throw new UserException(
                            string.Format(LocalizeDictionary.GetString("InvalidPath0"), path));
                    }
                }
            }

            /// <summary>
            /// The same check against the invalid file-name characters, which include the directory
            /// separators, so a Filename expression cannot supply a subfolder.
            /// </summary>
            static private void CheckFileName(string name)
            {
                foreach (char invalidChar in Path.GetInvalidFileNameChars())
                {
                    if (name.Contains(invalidChar))
                    {
                        throw new UserException(
                            string.Format(LocalizeDictionary.GetString("InvalidFilename0"), name));
                    }
                }
            }

            /// <summary>
            /// Decides whether an output path may serve as a copy source: it must be non-empty,
            /// start with settings.Output when that is set, and contain "\" + OutputType + "_" when
            /// that is set. Example: OutputType "PDF" accepts "C:\exp\PDF_b1\a.pdf" and rejects
            /// "C:\exp\TIF_b1\a.tif".
            /// </summary>
            static private bool CheckPath(string path, ConnectorCopyFileSettings settings)
            {
                if (string.IsNullOrEmpty(path))
                {
                    return false;
                }

                if (!string.IsNullOrEmpty(settings.Output) &&
                    !path.StartsWith(settings.Output, StringComparison.InvariantCultureIgnoreCase))
                {
                    return false;
                }

                if (!string.IsNullOrEmpty(settings.OutputType) &&
                    !path.Contains(@"\" + settings.OutputType + "_"))
                {
                    return false;
                }

                return true;
            }

            /// <summary>
            /// Chooses one source and queues its copy. An OutImagePath variable wins first, then
            /// the batch output path, then the document output path. The target is built from the
            /// Filename and Filepath expressions, and an empty result from either expression, or no
            /// document at all, queues nothing.
            /// </summary>
            private void Push(ConnectorCopyFileSettings settings)
            {
                // The expression variables start from the stream's global variables; document and
                // batch fields are added below.
                var vars = new VariableCollection(Stream.Global.Variables);

                // Carries over the global System.FileName, which copy sets to the last target's
                // base name, when the stream has none.
                if (!vars.ContainsKey("System.FileName") && gutil.Instance.Variables.ContainsKey("System.FileName"))
                {
                    vars["System.FileName"] = gutil.Instance.Variables["System.FileName"];
                }

                var page = Stream.Global.Page;
                Folder doc = Stream.Global.Document;

                // Falls back to the document seen on an earlier Push; with neither, nothing can be
                // queued.
                if (doc == null)
                    doc = lastDoc;

                if (doc == null)
                    return;
                else lastDoc = doc;

                // Each document field is exposed as Kind.FieldName, e.g. kind "Invoice" and field
                // "Total" give "Invoice.Total".
                foreach (IPSxCore.Field field in doc.Fields)
                {
                    vars[doc.Kind + "." + field.Name] = field.Value;
                }

                vars["Document.Name"] = doc.Name;

                // Uses the remembered batch when the document has no batch ancestor; without any
                // batch, control goes straight to the document branch.
                var batch = doc.Node.GetAncestor(IPSxCore.ItemType.Batch);
                if (batch == null)
                    batch = lastBatch;

                if (batch != null)
                {
                    lastBatch = batch;

                    Folder fld = batch.Item as Folder;

                    foreach (IPSxCore.Field field in fld.Fields)
                    {
                        vars[fld.Kind + "." + field.Name] = field.Value;
                    }

                    vars["Batch.Name"] = fld.Name;

                    // Image branch: it is used only when OutImagePath exists and passes the
                    // Output/OutputType filter.
                    var outimagepath = vars.ContainsKey("OutImagePath") ? vars["OutImagePath"] as string : null;

                    if (!CheckPath(outimagepath, settings))
                    {
                        outimagepath = null;
                    }

                    if (!string.IsNullOrEmpty(outimagepath))
                    {
                        // The target name defaults to the source file name unless a Filename
                        // expression is configured.
                        var filename = Path.GetFileName(outimagepath);
                        var filepath = "";

                        if (settings.Filename != null && !settings.Filename.HasError &&
                            !string.IsNullOrEmpty(settings.Filename.Expression))
                        {
                            filename = settings.Filename.Evaluate(vars, false) as string;

                            if (string.IsNullOrEmpty(filename))
                            {
                                return;
                            }

                            CheckFileName(filename);

                            // The source extension is forced onto the name. "scan" from source
                            // "a.tif" becomes "scan.tif", while "scan.jpg" becomes "scan.jpg.tif".
                            var filenameExt = System.IO.Path.GetExtension(filename);
                            var ext = System.IO.Path.GetExtension(outimagepath);
                            if (string.IsNullOrEmpty(filenameExt) || !string.Equals(ext, filenameExt, StringComparison.InvariantCultureIgnoreCase))
                            {
                                filename += ext;
                            }
                        }

                        // Set to the source file name, with its extension, before Filepath is
                        // evaluated, so the path expression can refer to it.
                        vars["System.FileName"] = System.IO.Path.GetFileName(outimagepath);
                        gutil.Instance.Variables["System.FileName"] = vars["System.FileName"];

                        if (settings.Filepath != null && !settings.Filepath.HasError &&
                            !string.IsNullOrEmpty(settings.Filepath.Expression))
                        {
                            filepath = settings.Filepath.Evaluate(vars, false) as string;
                        }

                        // A Filepath expression is required; without one, nothing is queued.
                        if (string.IsNullOrEmpty(filepath))
                        {
                            return;
                        }

                        CheckPath(filepath);

                        filepath = System.IO.Path.Combine(filepath, filename);

                        // Consecutive pushes of the same image path queue it only once. Page is
                        // null outside page context, so the guid is then empty.
                        if (string.IsNullOrEmpty(imgLast) || !imgLast.Equals(outimagepath))
                        {
                            AddCopyOperation(outimagepath, filepath, page != null ? page.Guid.ToString() : string.Empty);
                        }

                        imgLast = outimagepath;

                        // The image branch always ends here, so batch and document outputs are not
                        // also queued on this push.
                        return;
                    }

                    // The batch's own OutputPath is tried first and the OutBatchPath variable
                    // second, each passing the same filter.
                    var outbatchpath = batch.Item.OutputPath;

                    if (!CheckPath(outbatchpath, settings))
                    {
                        outbatchpath = null;
                    }

                    if (string.IsNullOrEmpty(outbatchpath))
                    {
                        outbatchpath = Stream.Global.Variables.ContainsKey("OutBatchPath") ? Stream.Global.Variables["OutBatchPath"] as string : null;

                        if (!CheckPath(outbatchpath, settings))
                        {
                            outbatchpath = null;
                        }
                    }

                    if (!string.IsNullOrEmpty(outbatchpath))
                    {
                        var name = batch.Item.Name;

                        var btcGuid = batch.Item.Guid.ToString();

                        // Unless the batch name is fixed, EliminateCounter drops the last
                        // delimiter and what follows it, e.g. "Batch_0003" with delimiter "_"
                        // becomes "Batch". The check i > 0 leaves the name alone when the
                        // delimiter is missing or at position 0.
                        if (!batch.Item.Node.HasFixedName() && settings.EliminateCounter)
                        {
                            int i = name.LastIndexOf(settings.Delimiter);
                            if (i > 0)
                            {
                                name = name.Substring(0, i);
                            }
                        }

                        // The source extension is added only when the batch name has none.
                        if (!Path.HasExtension(name))
                        {
                            name += Path.GetExtension(outbatchpath);
                        }

                        // A batch copy replaces whatever was queued before it and has not yet been
                        // copied.
                        copyOperations.Clear();

                        if (settings.Filename != null && !settings.Filename.HasError &&
                            !string.IsNullOrEmpty(settings.Filename.Expression))
                        {
                            name = settings.Filename.Evaluate(vars, false) as string;

                            if (string.IsNullOrEmpty(name))
                            {
                                return;
                            }

                            CheckFileName(name);

                            var filenameExt = System.IO.Path.GetExtension(name);
                            var ext = System.IO.Path.GetExtension(outbatchpath);
                            if (string.IsNullOrEmpty(filenameExt) || !string.Equals(ext, filenameExt, StringComparison.InvariantCultureIgnoreCase))
                            {
                                name += ext;
                            }
                        }

                        vars["System.FileName"] = System.IO.Path.GetFileName(outbatchpath);
                        gutil.Instance.Variables["System.FileName"] = vars["System.FileName"];
                        
                        var filepath = "";

                        if (settings.Filepath != null && !settings.Filepath.HasError && !string.IsNullOrEmpty(settings.Filepath.Expression))
                        {
                            filepath = settings.Filepath.Evaluate(vars, false) as string;
                        }

                        if (string.IsNullOrEmpty(filepath))
                        {
                            return;
                        }

                        CheckPath(filepath);

                        filepath = System.IO.Path.Combine(filepath, name);

                        // Queued only when this batch differs from the last one queued.
                        if (string.IsNullOrEmpty(btcLast) || !btcLast.Equals(btcGuid))
                        {
                            AddCopyOperation(outbatchpath, filepath, batch.Item.Guid.ToString());
                        }

                        btcLast = btcGuid;
                        // Cleared so a later document without a batch ancestor does not fall back
                        // to this already-queued batch.
                        lastBatch = null;

                        return;
                    }
                }

                // Document branch: it is reached when no batch is known or the batch yielded no
                // usable output path.
                var outdocpath = doc.OutputPath;

                if (!CheckPath(outdocpath, settings))
                {
                    outdocpath = null;
                }

                if (string.IsNullOrEmpty(outdocpath))
                {
                    outdocpath = Stream.Global.Variables.ContainsKey("OutDocumentPath") ? Stream.Global.Variables["OutDocumentPath"] as string : null;

                    if (!CheckPath(outdocpath, settings))
                    {
                        outdocpath = null;
                    }
                }

                if (!string.IsNullOrEmpty(outdocpath))
                {
                    var name = doc.Name;

                    var docGuid = doc.Guid.ToString();

                    // The same delimiter trimming as for batch names, applied to the document
                    // name.
                    if (!doc.Node.HasFixedName() && settings.EliminateCounter)
                    {
                        var i = name.LastIndexOf(settings.Delimiter);
                        if (i > 0)
                        {
                            name = name.Substring(0, i);
                        }
                    }

                    // Unlike the batch branch, the extension from FileIO.GetExtension is appended
                    // without first checking whether the name already has one.
                    name += FileIO.GetExtension(outdocpath);

                    copyOperations.Clear();

                    if (settings.Filename != null && !settings.Filename.HasError && !string.IsNullOrEmpty(settings.Filename.Expression))
                    {
                        name = settings.Filename.Evaluate(vars, false) as string;
                        if (string.IsNullOrEmpty(name))
                        {
                            return;
                        }

                        CheckFileName(name);

                        string filenameExt = System.IO.Path.GetExtension(name);
                        string ext = System.IO.Path.GetExtension(outdocpath);
                        if (string.IsNullOrEmpty(filenameExt) || !string.Equals(ext, filenameExt, StringComparison.InvariantCultureIgnoreCase))
                        {
                            name += ext;
                        }
                    }

                    // Here System.FileName is set to the target name, not to the source file name
                    // as in the other two branches.
                    vars["System.FileName"] = name;
                    gutil.Instance.Variables["System.FileName"] = vars["System.FileName"];

                    var filepath = "";

                    if (settings.Filepath != null && !settings.Filepath.HasError && !string.IsNullOrEmpty(settings.Filepath.Expression))
                    {
                        filepath = settings.Filepath.Evaluate(vars, false) as string;
                    }

                    if (string.IsNullOrEmpty(filepath))
                    {
                        return;
                    }

                    CheckPath(filepath);

                    filepath = System.IO.Path.Combine(filepath, name);

                    // Skips the document whose guid was queued last, so pushes for several images
                    // of one document add it once.
                    if (string.IsNullOrEmpty(docLast) || !docLast.Equals(docGuid))
                    {
                        AddCopyOperation(outdocpath, filepath, doc.Guid.ToString());
                    }

                    docLast = docGuid;
                    // Cleared so the next Push without a current document does not reuse this one.
                    lastDoc = null;
                }
            }

            /// <summary>
            /// Copies one file, overwriting the target. It returns true or throws, mapping each
            /// failure to a UserException that carries the target path. On success it publishes the
            /// target's base name, without extension, as the global System.FileName.
            /// </summary>
            private bool copy(string source, string target)
            {
                try
                {
                    if (!string.IsNullOrEmpty(login))
                    {
                        NetworkConnections.Create(target, login, password);
                    }

                    FileIO.PrepareWrite(target, CopyFlags.CreateDirectory | CopyFlags.AppendToFile);
                    System.IO.File.Copy(source, target, true);

                    gutil.Instance.Variables["System.FileName"] = System.IO.Path.GetFileNameWithoutExtension(target);

                    return true;
                }
                catch (UnauthorizedAccessException ex)
                {
                    throw new UserException(
                            string.Format(LocalizeDictionary.GetString("UnauthorizedAccess0"), target),
                            null,
                            null,
                            target,
                            ex);
                }
                catch (System.IO.DriveNotFoundException ex)
                {
                    throw new UserException(
                            string.Format(LocalizeDictionary.GetString("InvalidPath0"), target),
                            null,
                            null,
                            target,
                            ex);
                }
                catch (System.IO.DirectoryNotFoundException ex)
                {
                    throw new UserException(
                            string.Format(LocalizeDictionary.GetString("InvalidPath0"), target),
                            null,
                            null,
                            target,
                            ex);
                }
                catch (System.IO.IOException ex)
                {
                    // The low 16 bits of the HRESULT hold the Win32 error code.
                    var error = Marshal.GetHRForException(ex) & ((1 << 16) - 1);
                    if (error == 0x27 || error == 0x70)
                    {
                        // Eroros 0x27 & 0x70 are about lack of disk space
                        throw new UserException(LocalizeDictionary.GetString("DiskFull"), ex);
                    }

                    throw new UserException(
                            string.Format(LocalizeDictionary.GetString("CannotCopyFile0"), target),
                            null,
                            null,
                            target,
                            ex);
                }
                catch (UserException)
                {
                    // A UserException raised inside the try, for instance by the network or
                    // preparation helpers, is rethrown as is instead of being wrapped by the
                    // catch-all below.
                    throw;
                }
                catch (Exception ex)
                {
                    throw new UserException(
                            string.Format(LocalizeDictionary.GetString("CannotCopyFile0"), target),
                            null,
                            null,
                            target,
                            ex);
                }
            }

            /// <summary>
            /// Works through the queue. Each target is expanded, a collision handling is resolved
            /// (from the stored per-extension choice, the settings or a dialog), and the file is
            /// then copied or appended and recorded in the summary. The result is true after a
            /// plain copy, while an append sets it to whatever Append returned.
            /// </summary>
            private bool Copy(ConnectorCopyFileSettings settings, Plugin plugin)
            {
                bool anyCopied = false;
                // Starts at Skip. Between operations the value is carried over, reset at the end
                // of each iteration, or replaced by the dictionary lookup.
                var handling = CollisionHandling.Skip;

                try
                {
                    foreach (var op in copyOperations)
                    {
                        // Expands the counter; this and the call below each advance fileIndex when
                        // a placeholder is present.
                        var target = GetFilename(op.Target, settings);

                        var ext = Path.GetExtension(target).ToLower();
                        // When the dictionary exists but lacks this extension, TryGetValue writes
                        // the enum's default value into handling, replacing the carried value.
                        // When the dictionary is null the call is skipped and handling is kept.
                        _collisionHandling?.TryGetValue(ext, out handling);

                        // With AppendExistingFiles set, a Skip choice becomes AppendDiff, so
                        // existing targets are appended to.
                        if ((handling == CollisionHandling.Skip) && settings.AppendExistingFiles)
                        {
                            handling = CollisionHandling.AppendDiff;
                        }

                        // Set before any event is raised, because the dialog handlers read these
                        // fields.
                        _source = op.Source;
                        // After the first expansion no placeholder normally remains, so this call
                        // returns the target unchanged.
                        _target = target = GetFilename(target, settings);

                        if (!string.IsNullOrEmpty(target))
                        {
                            // Cancellation stops the remaining operations, and the finally block
                            // still empties the queue.
                            if (cancelled || Stream.Global.IsCancelling)
                            {
                                break;
                            }

                            var collision = false;
                            var saveShow = settings.ShowSaveAsDialog;

                            // A collision exists only when the target exists and the settings
                            // allow neither overwrite nor append. Without a user interface, that
                            // case fails at once.
                            if (File.Exists(target) && !settings.OverwriteExistingFiles && !settings.AppendExistingFiles)
                            {
                                if (gutil.BackgroundProcessing)
                                {
                                    throw new UserException(
                                            string.Format(LocalizeDictionary.GetString("CannotCopyFile0"), target) + " " +
                                            LocalizeDictionary.GetString("CopyFileAlreadyExists"));
                                }

                                // A previous "replace all" answer settles the collision; any other
                                // choice forces the save-as dialog.
                                if (handling != CollisionHandling.ReplaceAll)
                                {
                                    collision = true;

                                    // force saveas dialog
                                    saveShow = true;
                                }
                            }

                            // The user is asked only when no answer that covers every file, and no
                            // AppendDiff, is already in force. A result that is not a
                            // CollisionHandling leaves handling unchanged, and Cancel aborts the
                            // whole copy.
                            if (collision &&
                                handling != CollisionHandling.RenameAll &&
                                handling != CollisionHandling.ReplaceAll &&
                                handling != CollisionHandling.SaveAll &&
                                handling != CollisionHandling.AppendDiff)
                            {
                                var args = new AppEvent("showCollision", this);
                                plugin.SendEvent(args);

                                if (args.Result != null && args.Result is CollisionHandling)
                                {
                                    handling = (CollisionHandling)args.Result;

                                    if (handling == CollisionHandling.Cancel)
                                    {
                                        throw new UserException(LocalizeDictionary.GetString("UserCancelled"));
                                    }
                                }
                            }

                            // With Rename or RenameAll the whole block is skipped, so this
                            // operation writes nothing.
                            if (handling != CollisionHandling.Rename &&
                                handling != CollisionHandling.RenameAll)
                            {
                                if (handling != CollisionHandling.Replace &&
                                    handling != CollisionHandling.ReplaceAll)
                                {
                                    // Only the Save choices open the save-as dialog, and only when
                                    // the setting asks for it or a collision forced it. A null
                                    // answer aborts, and a string replaces the target.
                                    if (handling == CollisionHandling.Save ||
                                        handling == CollisionHandling.SaveAll)
                                    {
                                        if (saveShow)
                                        {
                                            _target = target;

                                            var argsSaveAs = new AppEvent("showSaveAs", this);
                                            plugin.SendEvent(argsSaveAs);

                                            if (argsSaveAs.Result == null)
                                            {
                                                throw new UserException(LocalizeDictionary.GetString("UserCancelled"));
                                            }

                                            if (argsSaveAs.Result is string)
                                            {
                                                target = argsSaveAs.Result as string;
                                            }
                                        }
                                    }
                                }

                                if (!string.IsNullOrEmpty(target))
                                {
                                    // Append is used only when the target exists and an append
                                    // handling is chosen; otherwise copy overwrites the target.
                                    if (File.Exists(target) && (handling == CollisionHandling.AppendDiffFiles || handling == CollisionHandling.AppendDiff))
                                    {
                                        anyCopied = Append(op.Source, target);
                                    }
                                    else if (copy(op.Source, target))
                                    {
                                        anyCopied = true;
                                        // CreatedFiles counts fresh copies only, never appends.
                                        Stream.Global.Summary.CreatedFiles++;
                                    }

                                    // Reads the running flag, so after one success the later
                                    // operations are also recorded unless an append returned
                                    // false.
                                    if (anyCopied)
                                    {
                                        Stream.Global.Summary.AddFile(target, op.Guid);
                                        Stream.Global.Summary.AddDirectory(target);
                                    }
                                }
                            }
                        }

                        // The dictionary is created lazily, because the per-extension choice must
                        // be stored after the first operation even when Run found no global table.
                        if (_collisionHandling == null)
                        {
                            _collisionHandling = new Dictionary<string, CollisionHandling>();
                        }

                        // Stores this operation's choice before the reset below, so the next
                        // target with the same extension starts from it.
                        _collisionHandling[ext] = handling;

                        // Only the answers that apply to all files and AppendDiff stay in effect
                        // for the next operation; one-off answers drop back to Skip.
                        if (handling != CollisionHandling.RenameAll &&
                            handling != CollisionHandling.ReplaceAll &&
                            handling != CollisionHandling.SaveAll &&
                            handling != CollisionHandling.AppendDiff)
                        {
                            handling = CollisionHandling.Skip;
                        }
                    }
                }
                catch (UserException)
                {
                    // User-facing and ignore exceptions pass through unchanged, and anything else
                    // becomes a generic internal error.
                    throw;
                }
                catch (IgnoreException)
                {
                    throw;
                }
                catch (Exception ex)
                {
                    throw new UserException(LocalizeDictionary.GetString("InternalError"), ex);
                }
                finally
                {
                    // The queue is emptied even after a failure, so a failed operation is not
                    // retried by a later Copy call.
                    copyOperations.Clear();
                }

                return anyCopied;
            }

            /// <summary>
            /// Clears per-run state right after construction. fileIndex, the queue and the
            /// collision table are left as they are.
            /// </summary>
            public void Begin(Plugin plugin)
            {
                lastDoc = null;
                btcLast = null;
                docLast = null;
                imgLast = null;
                cancelled = false;
                copied = false;
            }

            /// <summary>
            /// Called per image. The first image pushes and copies, any image with an OutImagePath
            /// pushes its copy so that it waits for the next Copy, and the last image pushes and
            /// copies again. The guid and path checks in Push keep these repeated pushes from
            /// queuing the same output twice.
            /// </summary>
            public void Run(Plugin plugin)
            {
                if (cancelled)
                    return;

                try
                {
                    // Adopts the collision answers kept in the stream's global table, which
                    // OnShowCollision fills.
                    if (Stream.Global.CollisionHandling != null && Stream.Global.CollisionHandling.Count > 0)
                    {
                        _collisionHandling = Stream.Global.CollisionHandling;
                    }

                    var settings = Settings as ConnectorCopyFileSettings;
                    // Counters are eliminated only for a stream with fewer than two documents and
                    // the single-document option on; the setting is rewritten on each Run.
                    settings.EliminateCounter = Stream.DocumentCount < 2 && settings.EliminateCounterForSingleDocument;

                    if (Stream.ImageIndex <= GlobalContext.FirstIndex)
                    {
                        Push(settings);
                        copied |= Copy(settings, plugin);
                    }

                    if (Stream.Global.Variables.ContainsKey("OutImagePath") && !string.IsNullOrEmpty(Stream.Global.Variables["OutImagePath"] as string))
                    {
                        Push(settings);
                    }

                    if (Stream.IsLastImage() && !cancelled)
                    {
                        Push(settings);
                        copied |= Copy(settings, plugin);
                    }
                }
                catch (Exception ex)
                {
                    Stream.Global.ResetExport();
                    HandleException(plugin, ex);
                }
            }

            /// <summary>
            /// Performs a final Copy for anything still queued, e.g. an image pushed after the last
            /// Copy. If anything was copied during the run, it then creates an empty signal file at
            /// the path the Signal expression yields.
            /// </summary>
            public void End(Plugin plugin)
            {
                if (cancelled)
                    return;

                var settings = Settings as ConnectorCopyFileSettings;

                try
                {
                    copied |= Copy(settings, plugin);
                }
                catch (Exception ex)
                {
                    Stream.Global.ResetExport();
                    HandleException(plugin, ex);
                }

                if (!copied)
                    return;

                try
                {
                    var signaldict = new VariableCollection(Stream.Global.Variables);

                    string signalFile = null;
                    if (settings.Signal != null)
                    {
                        // A non-string result makes the cast throw, which the catch below only
                        // logs.
                        signalFile = (string)settings.Signal.Evaluate(signaldict, false);
                    }

                    if (string.IsNullOrEmpty(signalFile))
                        return;

                    var signalDir = Path.GetDirectoryName(signalFile);

                    // GetDirectoryName returns null for a root path, so no signal file is written
                    // in that case.
                    if (signalDir == null)
                        return;

                    if (!Directory.Exists(signalDir))
                        Directory.CreateDirectory(signalDir);

                    // File.Create creates the file, or empties an existing one, and Close releases
                    // the handle at once.
                    File.Create(signalFile).Close();
                }
                catch (Exception ex)
                {
                    // A signal-file failure is logged only and does not fail the destination.
                    Log.TraceException(ex);
                }
            }

            /// <summary>
            /// Only marks the context cancelled; Run and End then return early, so queued copies
            /// are never made.
            /// </summary>
            public void Abort(Plugin plugin)
            {
                cancelled = true;
            }

            /// <summary>
            /// Marks this destination cancelled and decrements the destination count. Example: with
            /// three destinations, one failure leaves two, and the user is asked whether to cancel
            /// the rest. True throws UserCancelled, while false, or a result that is not a bool,
            /// lets the others go on. If no destination remains, the original exception is
            /// rethrown.
            /// </summary>
            void HandleException(Plugin plugin, Exception ex)
            {
                cancelled = true;

                Stream.Global.Summary.DestinationsCount--;

                if (Stream.Global.Summary.DestinationsCount > 0)
                {
                    var evt = new AppEvent("showCancel", this);

                    // A UserException is replaced in the dialog by a plain "user cancelled"
                    // message, while other exceptions are passed on as they are.
                    evt.Exception = (ex is UserException) ? new UserException(LocalizeDictionary.GetString("UserCancelled")) : ex;
                    plugin.SendEvent(evt);

                    if (evt.Result is bool)
                    {
                        if ((bool)evt.Result)
                        {
                            throw new UserException(LocalizeDictionary.GetString("UserCancelled"));
                        }

                        return;
                    }
                }
                else
                {
                    throw ex;
                }
            }

            /// <summary>
            /// Merges source into an existing target when both have the same supported extension.
            /// It returns false for any other pair, for instance ".pdf" into ".docx" or ".tiff"
            /// files, since only ".tif" is matched. Any failure is wrapped in a UserException with
            /// the same message.
            /// </summary>
            private bool Append(string source, string target)
            {
                try
                {
                    FileInfo src = new FileInfo(source);
                    FileInfo dst = new FileInfo(target);

                    /*
                     * Excel
                     */
                    if (src.Extension.Equals(".xlsx", StringComparison.InvariantCultureIgnoreCase) && dst.Extension.Equals(".xlsx", StringComparison.InvariantCultureIgnoreCase))
                    {
                        // Rows from every source sheet that has data are added to the first
                        // worksheet of the target, and columns are matched by their header text in
                        // row 0.
                        Workbook srcBook = new Workbook(source);
                        Workbook dstBook = new Workbook(target);

                        Worksheet dstSheet = dstBook.Worksheets[0];
                        // Row count of the target's displayed range, which marks where appended
                        // rows start.
                        int index_dst = dstSheet.Cells.MaxDisplayRange.RowCount;

                        foreach (Worksheet sheet in srcBook.Worksheets)
                        {
                            // A range of one row holds only the header, so the sheet has no data
                            // to add.
                            if (sheet.Cells.MaxDisplayRange.RowCount == 1)
                            {
                                continue; //Skip empty sheets
                            }

                            sheet.Cells.CreateRange(sheet.Cells.MaxDisplayRange.FirstRow, 1, false);
                            dstSheet.Cells.CreateRange(dstSheet.Cells.MaxDisplayRange.FirstRow, 1, false);
                            int column_dst = 0, max_row_src = 0;


                            for (int i = sheet.Cells.MaxDisplayRange.FirstColumn; i <= sheet.Cells.MaxDisplayRange.FirstColumn + sheet.Cells.MaxDisplayRange.ColumnCount - 1; ++i)
                            {
                                // Find the column
                                string name_column_src = sheet.Cells[0, i].Value.ToString();
                                // Looks up the source header among the target's cells; null means
                                // the target has no such column yet.
                                Cell col = AsposeHelper.FindColumn(dstSheet.Cells, name_column_src);

                                if (col == null)
                                {
                                    column_dst = 0;
                                    // A missing column is inserted just right of the target's
                                    // displayed range, and its header is written in row 0.
                                    column_dst = dstSheet.Cells.MaxDisplayRange.FirstColumn + dstSheet.Cells.MaxDisplayRange.ColumnCount;
                                    dstSheet.Cells.InsertColumn(column_dst);

                                    // The column does not exist -> Create it
                                    dstSheet.Cells[0, column_dst].Value = name_column_src;
                                }
                                else
                                {
                                    // The column does exist
                                    column_dst = col.Column;
                                }

                                // The data cells of one source column, without the header.
                                // Example: displayed rows 0 to 4 give a range that starts at row 1
                                // and spans 4 rows.
                                Range rangesrc = sheet.Cells.CreateRange(sheet.Cells.MaxDisplayRange.FirstRow + 1, i, sheet.Cells.MaxDisplayRange.RowCount - 1 /* First row */, 1);
                                // Placed below the existing rows. Example: with 10 target rows and
                                // a source FirstRow of 1, the copy starts at row 1 + 10 - 1 = 10.
                                Range rangedest = dstSheet.Cells.CreateRange(rangesrc.FirstRow + index_dst - 1, column_dst, rangesrc.RowCount, 1);
                                rangedest.Copy(rangesrc);
                                max_row_src = Math.Max(max_row_src, rangesrc.RowCount);
                            }

                            // Advances by the tallest copied column, so the next sheet's rows land
                            // below all of this sheet's rows.
                            index_dst = max_row_src + index_dst;
                        }

                        dstBook.Save(target);
                        return true;
                    }

                    /*
                     * CSV
                     */
                    if (src.Extension.Equals(".csv", StringComparison.InvariantCultureIgnoreCase) && dst.Extension.Equals(".csv", StringComparison.InvariantCultureIgnoreCase))
                    {
                        // The header line is skipped, and the data lines are appended using the
                        // encoding FileIO detects for the source. Example: a three-line source
                        // adds two lines.
                        var enc = FileIO.GetFileEncoding(src.FullName);

                        var lines = File.ReadAllLines(src.FullName);
                        // A source holding only a header, or nothing, appends nothing but still
                        // reports success.
                        if (lines.Length > 1)
                        {
                            File.AppendAllLines(dst.FullName, lines.Skip(1), enc);
                        }

                        return true;
                    }

                    /*
                     * PDF
                     */
                    if (src.Extension.Equals(".pdf", StringComparison.InvariantCultureIgnoreCase) && dst.Extension.Equals(".pdf", StringComparison.InvariantCultureIgnoreCase))
                    {
                        return AppendPDF(src.FullName, dst.FullName);
                    }

                    /*
                     * RTF
                     */
                    if (src.Extension.Equals(".rtf", StringComparison.InvariantCultureIgnoreCase) && dst.Extension.Equals(".rtf", StringComparison.InvariantCultureIgnoreCase))
                    {
                        return Append(src.FullName, dst.FullName, Aspose.Words.LoadFormat.Rtf, Aspose.Words.SaveFormat.Rtf);
                    }

                    /*
                     * DOC
                     */
                    if (src.Extension.Equals(".doc", StringComparison.InvariantCultureIgnoreCase) && dst.Extension.Equals(".doc", StringComparison.InvariantCultureIgnoreCase))
                    {
                        return Append(src.FullName, dst.FullName, Aspose.Words.LoadFormat.Doc, Aspose.Words.SaveFormat.Doc);
                    }

                    /*
                     * DOCX
                     */
                    if (src.Extension.Equals(".docx", StringComparison.InvariantCultureIgnoreCase) && dst.Extension.Equals(".docx", StringComparison.InvariantCultureIgnoreCase))
                    {
                        return Append(src.FullName, dst.FullName, Aspose.Words.LoadFormat.Docx, Aspose.Words.SaveFormat.Docx);
                    }

                    /*
                     * TIF
                     */
                    if (src.Extension.Equals(".tif", StringComparison.InvariantCultureIgnoreCase) && dst.Extension.Equals(".tif", StringComparison.InvariantCultureIgnoreCase))
                    {
                        AppendTif(src.FullName, dst.FullName);
                        return true;
                    }
                }
                catch (Exception ex)
                {
                    throw new UserException(ex.Message, ex);
                }

                // Reached only for an unsupported extension pair; Copy then records nothing for
                // this operation.
                return false;
            }

            /// <summary>
            /// Takes a snapshot of the current target in the source's folder, under the target's
            /// file name or a new GUID name if that name is taken. It then concatenates snapshot
            /// and source back into the target. The snapshot is needed because the target is
            /// rewritten through outputStream while its old content must still be read.
            /// </summary>
            private bool AppendPDF(string source, string target)
            {
                var license = new Aspose.Pdf.License();
                license.SetLicense("Aspose.Pdf.lic");

                FileStream outputStream = null;
                FileStream sourceStream = null;
                FileStream snapshotStream = null;

                try
                {
                    var path = Path.GetDirectoryName(source);
                    if (string.IsNullOrEmpty(path) || string.IsNullOrEmpty(target))
                        return false;

                    // Temp file
                    string tempFile = Path.Combine(path, Path.GetFileName(target));
                    if (File.Exists(tempFile))
                    {
                        tempFile = Path.Combine(path, Guid.NewGuid().ToString() + ".pdf");
                    }

                    FileIO.CopyFile(target, tempFile);

                    outputStream = new System.IO.FileStream(target, System.IO.FileMode.OpenOrCreate);
                    sourceStream = new System.IO.FileStream(source, System.IO.FileMode.Open);
                    snapshotStream = new System.IO.FileStream(tempFile, System.IO.FileMode.Open);

                    PdfFileEditor pdfEditor = new PdfFileEditor();
                    // A failed concatenation throws, and the finally block still closes all three
                    // streams.
                    if (!pdfEditor.Concatenate(snapshotStream, sourceStream, outputStream))
                    {
                        // Close outputStream in finally
                        throw new UserException(LocalizeDictionary.GetString("OpenFileError") + target);
                    }

                    OpenBookmarkPanelIfAny(outputStream);
                    return true;
                }
                finally
                {
                    // Each stream is checked for null because opening any of them can fail before
                    // the later ones are assigned.
                    if (outputStream != null)
                        outputStream.Close();
                    if (sourceStream != null)
                        sourceStream.Close();
                    if (snapshotStream != null)
                        snapshotStream.Close();
                }
            }

            /// <summary>
            /// Loads each page of the source TIFF in turn and saves it into the target. Binary
            /// pages are compressed with CCITT Group 4 and all other pages with LZW.
            /// </summary>
            private void AppendTif(string source, string target)
            {
                TIFFConverter converter = new TIFFConverter { Filename = source };
                var pages = converter.GetPageCount();

                IDRSNET.CPage page = new IDRSNET.CPage(Idrs.Instance);

                for (int i = 0; i < pages; ++i)
                {
                    page.LoadSourceImage(source, true, (UInt32)i);
                    page.SaveSourceImage(target,
                                         IDRSNET.FileFormat.TIFF,
                                         new IDRSNET.CImageOptionsTiff((page.SourceColorMode == IDRSNET.ColorMode.Binary)
                                                                           ? IDRSNET.CImageOptionsTiff.TiffCompression.CcittGroup4
                                                                           : IDRSNET.CImageOptionsTiff.TiffCompression.Lzw,
                                                                       true));
                }
            }

            /// <summary>
            /// Appends one word-processing document to another in the given format. The license is
            /// set on the first call only, and the merged result overwrites the target.
            /// </summary>
            static private bool Append(string source, string target, Aspose.Words.LoadFormat loadFormat, Aspose.Words.SaveFormat saveFormat)
            {
                if (!_registered)
                {
                    var license = new Aspose.Words.License();
                    license.SetLicense("Aspose.Words.lic");
                    _registered = true;
                }

                var loadOptions = new Aspose.Words.LoadOptions { LoadFormat = loadFormat };
                var srcDoc = new Aspose.Words.Document(source, loadOptions);
                var dstDoc = new Aspose.Words.Document(target, loadOptions);
                // Makes the appended content begin on a new page instead of running on from the
                // target's last page.
                srcDoc.FirstSection.PageSetup.SectionStart = SectionStart.NewPage;

                // KeepSourceFormatting keeps the appended text's own styles instead of taking on
                // the target's styles.
                dstDoc.AppendDocument(srcDoc, ImportFormatMode.KeepSourceFormatting);
                dstDoc.Save(target, saveFormat);

                return true;
            }
        }

        /// <summary>
        /// Subscribes to application events so the dialog requests raised by a Context are answered
        /// here; no subscription happens when Application is null.
        /// </summary>
        internal ConnectorCopyFile()
        {
            if (Application != null)
            {
                Application.Event += OnAppEvent;
            }
        }

        /// <summary>
        /// Ignores events that are already handled or whose Sender is not this plugin, and takes
        /// the Context from the event's Parameter. Each event name goes to its own handler.
        /// </summary>
        private void OnAppEvent(AppEvent appEvent)
        {
            if (appEvent.Sender != this || appEvent.IsHandled)
            {
                return;
            }

            // Parameter must be a Context or null; any other type makes this cast throw.
            var context = (Context)appEvent.Parameter;
            if (context == null)
            {
                return;
            }

            if (appEvent.Name == "showCancel")
            {
                Context.OnShowCancel(appEvent);
            }

            if (appEvent.Name == "showSaveAs")
            {
                context.OnShowSaveAs(appEvent);
            }

            if (appEvent.Name == "showCollision")
            {
                context.OnShowCollision(appEvent);
            }
        }

        public override PluginFactory Factory
        {
            get { return ConnectorCopyFileFactory.Instance; }
        }

        /// <summary>
        /// Each Begin creates a fresh Context and resets its run state before returning it, so
        /// every export keeps its own queue and counter.
        /// </summary>
        public override IPluginContext Begin(Settings settings)
        {
            Context context = new Context(settings);
            context.Begin(this);
            return context;
        }

        /// <summary>
        /// The context must be the Context returned by Begin; any other type makes the as-cast
        /// yield null, and the call then throws.
        /// </summary>
        public override void Run(IPluginContext context)
        {
            (context as Context).Run(this);
        }

        public override void End(IPluginContext context)
        {
            (context as Context).End(this);
        }

        public override void Abort(IPluginContext context)
        {
            (context as Context).Abort(this);
        }
    }
}
