/*
 * Drives scanning, rescanning, export and discard for the main window. Scan compiles the project's
 * data flows and keeps exactly one input enabled. It then starts two STA threads: one runs the
 * scanning flow into Node.StealthMaster, and the other runs the first post-scanning flow into a
 * chosen target node. OnFinishScanning joins the scanning thread, cleans up global variables,
 * reports capture results for the batches in _captureBatches to the managed-batch service,
 * releases the flows and may export automatically. Export and Discard map the selected nodes to
 * their batch nodes, then use each managed batch's activities to choose local export
 * (PrivateExport), check-in (DoCheckIn) or DoDiscard. Rescan stores _startRescan, which
 * DeleteNewerFiles later compares against when Revert reloads the tree.
 */
using RenvaVel;
using IPSxCore;
using IPSxCore.Threading;
using IPSxDesigner;
using NorbeTo;
using DraneTia;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.ServiceProcess;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Threading;
using WPFLocalizeExtension.Engine;
using NodeList = System.Collections.ObjectModel.Collection<IPSxCore.Node>;
using Path = System.IO.Path;
using TreeView = System.Windows.Controls.TreeView;
using DraneTia.Utils;
using SydaDor;
using SydaDor.IPSxServiceReference;
using IPSx.Api;
using IPSxCore.Logging;

namespace IPSxRibbon
{
    public partial class MainWindow
    {
        #region Scanning

        /// <summary>
        /// Tears down a scan in a fixed order. It must join scanThread before nulling it. It must
        /// read _flow.Summary and _scanFlow.Summary before both flows are freed and nulled further
        /// down. It must walk _captureBatches before clearing that list.
        /// </summary>
        private void OnFinishScanning()
        {
            // The report goes to scanning.html in the project folder; the null-conditional skips
            // it when the flow has no global context.
            _flow.GlobalContext?.GenerateReport(Project.Current.Path + "\\scanning.html");
            // With ResetVariables, per-image and document GUID variables are dropped; otherwise
            // the post-scanning flow's variables are passed to Add on the global variable set.
            if (Project.Current.ResetVariables)
            {
                // The keys are copied with ToList so that removing entries doesn't change the
                // collection being enumerated.
                foreach (string key in GlobalContext.Instance.Variables.Keys.ToList())
                {
                    if (key.StartsWith("Image.") || key.StartsWith("Document.GUID"))
                    {
                        GlobalContext.Instance.Variables.Remove(key);
                    }

                }
            }
            else
            {
                GlobalContext.Instance.Variables.Add(_flow.GlobalContext?.Variables);
            }
            // This runs in both branches and drops nested image variables. "Image.Front.Image" (17
            // characters) matches and is removed, while "Image.Image" is exactly 11 characters,
            // fails the length test and is kept.
            foreach (string key in GlobalContext.Instance.Variables.Keys.Where(x => x.StartsWith("Image.") && x.EndsWith(".Image") && x.Length > 11).ToList())
            {
                GlobalContext.Instance.Variables.Remove(key);
            }

            Tree.Update();
            List.Update();
            // Undoes Scan setting FieldsetUI.IsInputDisabled to true before the threads started.
            Field.IsIgnoringValidation = false;
            FieldsetUI.IsInputDisabled = false;
            // doPause was set in Scan only for scanner inputs with pause enabled and no feeder, so
            // the countdown window exists only in that case.
            if (doPause)
            {
                countDownControl.OnFinishScanning();
            }
            // Blocks the UI thread until the scanning thread has ended, so that the references
            // below are cleared only after its work is done.
            scanThread.Join();
            Speedo.Stop();
            scanThread = null;
            postScanThread = null;

            // For each batch captured in this run that has a managed counterpart still in its
            // capture activity, the image count is set from the batch's external files and capture
            // is reported as finished. If the next activity is manual and authorized, the batch is
            // also set to NotStarted, without a message.
            foreach (var batch in _captureBatches)
            {
                ManagedBatch managedBatch = GetManagedBatch(batch);
                if (managedBatch != null)
                {
                    var currentActivity = managedBatch.CurrentActivity;
                    var nextActivity = managedBatch.NextActivity;
                    if (currentActivity.IsCapture)
                    {
                        managedBatch.ImageCount = batch.CountExternalFiles();
                        ManagedProjectServiceFacade.UpdateManagedBatch(managedBatch, ActivityStatus.EnumActivityStatusFinished, ProjectManager.CurrentUser.Id, LocalizeDictionary.GetString("Finish"), silentUpdate: false);
                        if (nextActivity != null && nextActivity.IsManual && nextActivity.IsAuthorized)
                        {
                            ManagedProjectServiceFacade.UpdateManagedBatch(managedBatch, ActivityStatus.EnumActivityStatusNotStarted, ProjectManager.CurrentUser.Id, "", silentUpdate: true);
                        }
                    }
                }
            }

            // Cleared after the loop so that the next scan collects only its own batches.
            _captureBatches.Clear();

            CommandManager.InvalidateRequerySuggested();

            // Pages are counted from the post-scanning flow, but the skipped-image warning uses
            // the scanning flow's summary.
            UserSettings.Current.AddScannedPages(_flow.Summary.ScannedPages);
            if (_scanFlow.Summary.Skipped > 0)
            {
                CMessageBox.Show(this, string.Format(LocalizeDictionary.GetString("SkippedImages"), _scanFlow.Summary.Skipped), LocalizeDictionary.GetString("Warning"), eMessageBoxButton.OK, eMessageBoxImage.Warning, eMessageBoxResult.None);
            }

            var project = Project.Current;
            bool hasPages = false;
            if (project != null)
            {
                // Auto-learning takes precedence over the scan summary. The wizard opens only if
                // it has pages, and the flag is reset so it runs once. hasPages stays false in
                // this branch, so no automatic export follows.
                if (project.AutoLearning)
                {
                    var autolearning = new WizardControl(new AutoLearningContext(_flow.Summary, root));
                    if (autolearning.HasPages)
                    {
                        autolearning.ShowDialog(640, 540);
                    }
                    project.AutoLearning = false;
                }
                else if (_flow.Summary != null)
                {
                    // hasPages gates the AutoProcess export below; a summary with zero pages never
                    // triggers it.
                    hasPages = _flow.Summary.PageCount > 0;
                    if (project.ShowScanSummary)
                    {
                        SummaryControl.ShowDialog(_flow.Summary, this, null, null, true);
                    }
                }
                // Runs after the summary and wizard, which still read flow data.
                project.ClearFlows();
            }
            IsScanning = false;
            btnDesigner.IsEnabled = true;
            // IsCancelling is reset while _flow is still assigned, because _flow is nulled a few
            // lines down.
            if (_flow.GlobalContext != null)
            {
                _flow.GlobalContext.IsCancelling = false;
            }
            processingFlow = null;
            _scanFlow.Free(true);
            _scanFlow = null;
            _flow = null;
            // The hidden master node received the scanning thread's output; its children are
            // cleaned up once post-scanning has taken them over.
            if (Node.StealthMaster.HasChildren())
            {
                Node.StealthMaster.CleanUpChildren(true, true);
            }

            UpdateInputs();

            // Automatic export covers every child of the root (see ExportAll), not only the pages
            // from this scan.
            if (hasPages && Project.Current != null && Project.Current.AutoProcess)
            {
                ExportAll();
            }
            SendEvent(ScriptEvent.EventScanEnd);

            // Matches Scan: when FieldsPanelRefresh is off, the right panel was emptied before
            // scanning, so the selected item is shown again in full; otherwise only the details
            // are refreshed.
            if (!SystemVariables.FieldsPanelRefresh)
            {
                Show(SelectedItem, false, true, true, true);
            }
            else
            {
                UpdateDetails();
            }
            Fields0?.Refresh();
            Fields1?.Refresh();
            Fields2?.Refresh();
            // If AutoSelectInvalid is set, focus moves to an invalid field of the selected item so
            // the user can correct it first.
            if (Project.Current.AutoSelectInvalid)
            {
                FocusInvalidNodeField(SelectedItem);
            }
            CommandManager.InvalidateRequerySuggested();

            // Per-scan print and endorser values are cleared before the temporary scan folder is
            // removed.
            FastLink.PrintCode = string.Empty;
            GlobalContext.Instance.SetEndorserText(string.Empty);
            CleanTemporaryScanFolder();
        }

        /// <summary>
        /// Creates the countdown control lazily, once per window. It is re-initialised with the
        /// current scanSettings on every call, and the parameterless Scan is passed to it as the
        /// callback. Dispatcher.Invoke runs the Show call synchronously on the window's thread.
        /// </summary>
        private void ShowCountDownWindow()
        {
            if (countDownControl == null)
            {
                countDownControl = CountDownControl.InitDialog("");
            }
            countDownControl.Init(scanSettings, Scan);
            Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() =>
                {
                    CountDownControl.Show();
                }));
        }

        /// <summary>
        /// Returns true only when a project is loaded and generating its data flow produces no
        /// errors. The optional files are handed on to GenerateDataFlow. Any error is shown in the
        /// summary dialog, and the result is false.
        /// </summary>
        private bool Compile(string[] files = null)
        {
            var project = Project.Current;
            if (project == null)
            {
                MessageBox.Show(LocalizeDictionary.GetString("LoadProject"));
                return false;
            }
            project.GenerateDataFlow(files);
            if (!project.Errors.Any())
            {
                return true;
            }

            SummaryControl.ShowErrors(project, this);
            return false;
        }

        private void Scan()
        {
            Scan(false);
        }

        /// <summary>
        /// Prepares and starts a scan, returning early if compilation fails, no input exists, the
        /// user declines to enable one, or file-input settings are cancelled or invalid.
        /// isAttaching and CurrentScanMode.Mode are copied into both execution contexts. The method
        /// returns as soon as the threads start, and OnFinishScanning completes the run.
        /// </summary>
        private void Scan(bool isAttaching, string[] files = null)
        {
            SystemVariables.ShowLogsForced = false;
            SystemVariables.IsMultiThreadFlow = true;
            if (!Compile(files))
            {
                return;
            }
            GlobalContext.Instance.ResetSummary();
            SetState(MainWindowState.Navigator);
            btnDesigner.IsEnabled = false;
            expOperations.Visibility = expProperties.Visibility = Visibility.Collapsed;

            var project = Project.Current;
            if (project == null)
            {
                MessageBox.Show(LocalizeDictionary.GetString("LoadProject"));
                return;
            }

            // First throws if the project has no post-scanning flow.
            _flow = project.PostScanning.First();

            _scanFlow = project.ScanningFlow;
            ScanFlow scanFlow = project.ScanningFlow;
            Settings source = null;
            Settings enabledInput = null;

            // Keeps the first input as a fallback (source) and the first enabled one as
            // enabledInput, and disables any later enabled input so exactly one runs. Example: A
            // (disabled), B (enabled), C (enabled) gives source A, enabledInput B, and C disabled.
            // Connectors are examined only when the flow has no Input-category entry at all.
            if (scanFlow != null)
            {
                foreach (Settings input in scanFlow.EnumerateAllInCategory("Input"))
                {
                    source ??= input;
                    if (input.IsDisabled)
                    {
                        continue;
                    }
                    if (enabledInput == null)
                    {
                        enabledInput = input;
                    }
                    else
                    {
                        input.IsDisabled = true;
                    }
                }
                if (source == null)
                {
                    foreach (Settings connector in scanFlow.EnumerateAllInCategory("Connector"))
                    {
                        source ??= connector;
                        if (connector.IsDisabled)
                        {
                            continue;
                        }
                        if (enabledInput == null)
                        {
                            enabledInput = connector;
                        }
                        else
                        {
                            connector.IsDisabled = true;
                        }
                    }
                }
            }
            if (source == null)
            {
                CMessageBox.Show(LocalizeDictionary.GetString("NoInputError"), "", eMessageBoxButton.OK, eMessageBoxImage.Error, eMessageBoxResult.None);
                return;
            }
            // All candidates are disabled, so the user is asked to enable the fallback source.
            if (enabledInput == null)
            {
                if (MessageBox.Show(string.Format(LocalizeDictionary.GetString("NoInputMessage"), source.Name), LocalizeDictionary.GetString("ScanningSimple"), MessageBoxButton.YesNo) !=
                    MessageBoxResult.Yes)
                {
                    return;
                }

                source.IsDisabled = false;
                enabledInput = source;
                try
                {
                    // The enabled state is saved to a sibling ".scan" file (scan1.xml becomes
                    // scan1.scan) and reloaded. Reloading replaces the settings objects, so the
                    // input is found again by its GUID.
                    string tempFlowDefinition = Path.ChangeExtension(scanFlow.DefinitionPath, ".scan");
                    scanFlow.SaveSettings(tempFlowDefinition, true, true);
                    if (!File.Exists(tempFlowDefinition))
                    {
                        return;
                    }
                    var guid = enabledInput.Guid;
                    scanFlow.LoadSettings(tempFlowDefinition, false);
                    enabledInput = scanFlow.Find(guid);
                }
                catch (Exception exception)
                {
                    MessageBox.Show(exception.ToString());
                    return;
                }
            }

            // The project's JPEG quality is set both as the image default and on the chosen input;
            // duplex is copied from the project's input type.
            var quality = project.JpegQuality;
            Image.SetDefaultJpegQuality(quality);
            enabledInput.SetOption("jpegQuality", quality.ToString());
            enabledInput.SetOption("duplex", Project.Current.InputType.Settings.GetOption("duplex"));

            string name = "";
            // For scanner input, the scanner name is recorded and options are pushed to the
            // device. Pausing is used only when PauseEnabled is set and the scanning side doesn't
            // use the feeder.
            if (enabledInput is InputScanSettings)
            {
                scanSettings = enabledInput as InputScanSettings;
                Scanner scanner = scanSettings!.Scanner;

                if (scanner != null)
                {
                    name = scanner.Name;
                }

                scanSettings.SendOptionsToScanner();
                doPause = scanSettings.PauseEnabled;
                doPause &= !ScanningSideHelper.FeederEnabled(scanSettings.ScanningSide);
            }

            if (enabledInput is InputFileSettings inputFile)
            {
                name = "Files";
                // An interactive or currently invalid file input opens the settings editor.
                // Cancelling the editor, or leaving the settings still invalid, aborts the scan.
                if (inputFile.IsInteractive || !inputFile.Validate(true))
                {
                    if (!EditSettings(enabledInput))
                    {
                        return;
                    }
                    if (!inputFile.Validate())
                    {
                        return;
                    }
                }
            }
            
            SystemVariables.ScannerName = name;
            if (doPause)
            {
                ShowCountDownWindow();
                countDownControl.StartScanning();
            }

            // Shared state is reset before the threads start. AbortEvent is reset so that a stop
            // left over from an earlier run doesn't end this one.
            Field.IsIgnoringValidation = false;
            FieldsetUI.IsInputDisabled = true;
            hasError = false;
            IsScanning = true;
            isStopping = false;
            AbortEvent.Reset();
            Speedo.Start();

            // Chooses where post-scanned pages go. The selected folder is used if it isn't deleted
            // and the flow has no Sorting operation. If that folder is checked in, a new folder is
            // created under root and navigated to instead. Otherwise the selected item is used.
            Node current = null;
            if (SelectedFolder != null)
            {
                Node folder = SelectedFolder.Node;
                if (!folder.IsDeleted)
                {
                    folder.IsExpanded = true;
                    if (_scanFlow.FindByCategory("Sorting") == null)
                    {
                        current = folder;
                    }
                    if (folder.IsCheckedIn)
                    {
                        current = root.Add(Folder.Create(root), false);
                        Goto(current, true);
                    }
                }
            }
            if (current == null)
            {
                current = SelectedItem;
            }

            project.Dispatcher = Dispatcher;
            if (project.ShowLogs)
            {
                SummaryControl.ShowLogs(project, this);
            }

            GlobalContext.TemporaryStorage = false;
            if (!SystemVariables.FieldsPanelRefresh)
            {
                UpdateRightPanel(null);
            }
            // The scanning context is passed only to the post-scanning thread; the scanning
            // thread's context gets null in that position.
            var globalScanContext = Node.NewScanningContext();

            // Each scan gets a fresh CancellationTokenSource, and the previous one is disposed.
            // The ordered task queue is rebuilt with SystemVariables.Threads workers on the new
            // token.
            _tokenSource?.Dispose();
            _tokenSource = new CancellationTokenSource();
            GlobalContext.Instance.OrderedScanTasks = new OrderedTasks<ImageContract>(SystemVariables.Threads, _tokenSource.Token, -1);
            GlobalContext.StartTime = DateTime.UtcNow;
            // The scanning thread runs the scanning flow into the hidden master node. The
            // post-scanning thread runs the first post-scanning flow, with current as the target
            // and SelectedItem as the selection. Both threads are STA and above normal priority.
            scanThread = new Thread(Scanning) { Name = "Scanning", Priority = ThreadPriority.AboveNormal };
            scanThread.SetApartmentState(ApartmentState.STA);
            scanThread.Start(new ExecutionScanContext(scanFlow, null, Node.StealthMaster, Node.StealthMaster, false, false, isAttaching, CurrentScanMode.Mode, uint.MaxValue, null));

            postScanThread = new Thread(PostScanning) { Name = "PostScanning", Priority = ThreadPriority.AboveNormal };
            DataFlow postScanning = project.PostScanning.First();
            postScanThread.SetApartmentState(ApartmentState.STA);
            postScanThread.Start(new ExecutionContext(postScanning, null, current, SelectedItem, false, false, isAttaching, CurrentScanMode.Mode, uint.MaxValue, globalScanContext));
        }

        /// <summary>
        /// A ScanMode parameter scans once in that mode and then restores Append. This works
        /// because Scan copies the mode into the thread contexts before returning. A Settings
        /// parameter only enables that input and disables every other one; any other parameter does
        /// nothing.
        /// </summary>
        private void OnSetSource(object sender, ExecutedRoutedEventArgs e)
        {
            if (e.Parameter is ScanMode cmode)
            {
                CurrentScanMode = cmode;
                Scan();
                CurrentScanMode = ScanMode.Append;
                return;
            }

            Settings settings = e.Parameter as Settings;
            if (settings == null)
            {
                return;
            }
            foreach (var input in Inputs)
            {
                input.IsEnabled = input == settings;
            }
        }

        private void OnScan(object sender, ExecutedRoutedEventArgs e)
        {
            Scan();
        }

        private void Scan(ScanOperation scanMode)
        {
            // Looks up the ScanMode whose Mode equals the operation, scans, and restores Append as
            // in OnSetSource.
            CurrentScanMode = ScanMode.All.FirstOrDefault(m => m.Mode == scanMode);
            Scan();
            CurrentScanMode = ScanMode.Append;
        }

        private void OnInsertAfter(object sender, ExecutedRoutedEventArgs e)
        {
            Scan(ScanOperation.InsertAfter);
        }

        private void OnInsertBefore(object sender, ExecutedRoutedEventArgs e)
        {
            Scan(ScanOperation.InsertBefore);
        }

        /// <summary>
        /// Attaching passes isAttaching = true into both execution contexts.
        /// </summary>
        private void OnAttachCmd_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            Scan(true);
        }

        /// <summary>
        /// Skips blank paths and uncompiled projects. It records the UTC start time that
        /// DeleteNewerFiles compares against, then processes the single file.
        /// </summary>
        private void Rescan(string file)
        {
            SystemVariables.ShowLogsForced = false;
            if (String.IsNullOrWhiteSpace(file))
            {
                return;
            }

            if (!Compile())
            {
                return;
            }

            SetState(MainWindowState.Navigator);
            _startRescan = DateTime.UtcNow;
            IsScanning = true;
            Process(file, true);
        }

        /// <summary>
        /// Walks the subtree children first. Each node's file, and its companion with "bak"
        /// appended (page.tif gives page.tifbak), is deleted if it was written at or after
        /// _startRescan. A missing file reports the very early time that .NET returns for absent
        /// paths, so it is never deleted. Exceptions are logged per node, so the walk continues.
        /// </summary>
        private void DeleteNewerFiles(Node node)
        {
            if (node.HasChildren())
            {
                foreach (var child in node.Children)
                {
                    DeleteNewerFiles(child);
                }
            }
            try
            {
                var pathOnDisk = node.Item.PathOnDisk;
                if (string.IsNullOrEmpty(pathOnDisk))
                {
                    return;
                }
                if (File.GetLastWriteTimeUtc(pathOnDisk) >= _startRescan)
                {
                    FileIO.TryDelete(pathOnDisk);
                }
                pathOnDisk = pathOnDisk + "bak";
                if (File.GetLastWriteTimeUtc(pathOnDisk) >= _startRescan)
                {
                    FileIO.TryDelete(pathOnDisk);
                }
            }
            catch (Exception ex)
            {
                Log.TraceException(ex);
            }
        }

        /// <summary>
        /// Walks children first and restores a node's file from its "bak" companion only when the
        /// file itself is missing; an existing file is left untouched.
        /// </summary>
        private void RevertFiles(Node node)
        {
            if (node.HasChildren())
            {
                foreach (var child in node.Children)
                {
                    RevertFiles(child);
                }
            }
            string pathOnDisk;
            try
            {
                pathOnDisk = node.Item.PathOnDisk;
                if (string.IsNullOrEmpty(pathOnDisk))
                {
                    return;
                }
                if (File.Exists(pathOnDisk))
                {
                    return;
                }
                string pathBackup = pathOnDisk + "bak";
                if (File.Exists(pathBackup))
                {
                    File.Move(pathBackup, pathOnDisk);
                }
            }
            catch (Exception ex)
            {
                Log.TraceException(ex);
            }
        }

        /// <summary>
        /// The order matters. Newer files are deleted while the tree still holds the rescanned
        /// items; then the tree is cleared and reloaded from the project cache, and backups are
        /// restored for the reloaded items. Only FileNotFoundException from loading is caught and
        /// logged.
        /// </summary>
        private void Revert()
        {
            DeleteNewerFiles(root);
            root.ClearChildren();
            try
            {
                Storage.Load(root, Project.Current.Cache);
                RevertFiles(root);
            }
            catch (FileNotFoundException ex)
            {
                Log.TraceException(ex, LocalizeDictionary.GetString("Reverting"));
            }
        }

        private void Export(List<Node> nodes, DataFlow flow)
        {
            // The global context is switched to temporary storage before the export flow processes
            // the nodes.
            GlobalContext.TemporaryStorage = true;
            Process(flow, false, (string)null, nodes);
        }

        /// <summary>
        /// _final is forced true for a final export. Otherwise it is true only when no output type
        /// has an enabled "Delete" operation. The export flow is generated only when output types
        /// exist, and the export runs only without errors and when exactly one exportation flow
        /// results; in every other case the method returns silently.
        /// </summary>
        private void PrivateExport(List<Node> nodes, bool final = false)
        {
            _final = true;
            if (!final)
            {
                _final = !Project.Current.OutputTypes.Any(t => t.Operations.Any(o => o.Name == "Delete" && o.IsEnabled));
            }
            _nodes = nodes;
            string directoryName = Path.GetDirectoryName(Project.Current.FilePath);

            var project = Project.Current;
            if (project == null)
            {
                return;
            }
            if (project.OutputTypes.Count > 0)
            {
                project.GenerateDataFlowForExportation(directoryName, _final);
            }
            else
            {
                return;
            }

            if (project.Errors.Count > 0)
            {
                SummaryControl.ShowErrors(project, this);
                return;
            }

            var flows = project.Exportation.ToList();
            if (flows.Count != 1)
            {
                return;
            }

            if (project.ShowLogs)
            {
                SummaryControl.ShowLogs(project, this);
            }
            Export(nodes, flows.First());
        }

        private void OnExportAll(object o, ExecutedRoutedEventArgs e)
        {
            ExportAll();
        }

        /// <summary>
        /// Passes every top-level node to Export, which resolves each one to its batch.
        /// </summary>
        private void ExportAll()
        {
            Export(ItemPath.Root.Children);
        }

        /// <summary>
        /// Sorts the given nodes into whole batches. Batches without pages go to emptyBatches, and
        /// a batch reached through several nodes is handled once. Batches without a managed batch
        /// are ignored.
        /// </summary>
        private void Export(IEnumerable<Node> nodes)
        {
            GlobalContext.Instance.ResetSummary();
            var validation = new List<Node>();
            var exportation = new List<Node>();
            emptyBatches.Clear();
            DeleteSettings.First = true;
            foreach (Node node in nodes)
            {
                Batch batch = node.GetBatch();
                if (batch == null)
                {
                    continue;
                }
                Node batchNode = batch.Node;
                if (!batchNode.HasPages())
                {
                    emptyBatches.Add(batchNode);
                    continue;
                }
                if (validation.Contains(batchNode))
                {
                    continue;
                }
                if (exportation.Contains(batchNode))
                {
                    continue;
                }
                var managedBatch = GetManagedBatch(batchNode);
                if (managedBatch == null)
                {
                    continue;
                }
                // A next validation activity that is automatic or not authorized sends the batch
                // to check-in instead of local export.
                if (managedBatch.NextActivity != null && managedBatch.NextActivity.IsValidation)
                {
                    //validation activity
                    if (managedBatch.NextActivity.IsAutomatic || !managedBatch.NextActivity.IsAuthorized)
                    {
                        validation.Add(batchNode);
                        continue;
                    }
                }
                // For a manual next validation, the project's exportation activity decides; First
                // throws if the project has none. If that activity is automatic or unauthorized,
                // the batch is checked in.
                if (managedBatch.NextActivity != null && managedBatch.NextActivity.IsValidation && managedBatch.NextActivity.IsManual)
                {
                    var exportationActivityReference = managedBatch.ProjectActivities.First(x => x.IsExportation);
                    if (exportationActivityReference.IsAutomatic || !exportationActivityReference.IsAuthorized)
                    {
                        validation.Add(batchNode);
                        continue;
                    }
                }
                // Remaining batches are exported locally if allowed, otherwise checked in if they
                // can be submitted, and otherwise skipped.
                if (managedBatch.CanExport())
                {
                    exportation.Add(batchNode);
                    continue;
                }

                if (managedBatch.CanSubmit())
                {
                    validation.Add(batchNode);
                }
            }
            bool invalid = false;
            string caption = $"{LocalizeDictionary.GetString("Confirm")} {LocalizeDictionary.GetString("ActivityValidation")}";
            List<Tuple<Node, bool, long>> list = new List<Tuple<Node, bool, long>>();
            foreach (Node node in validation)
            {
                bool markToCapture = false;
                ManagedBatch managedBatch = GetManagedBatch(node);
                if (managedBatch == null)
                {
                    throw new Exception(LocalizeDictionary.GetString("ManagedBatchNodeError"));
                }
                // The activity checked is the current one, or the next one when the current one is
                // finished or is capture. markToCapture is set only in that case, when the next
                // activity isn't validation or is a manual authorized one.
                Activity activity = managedBatch.CurrentActivity;
                if (managedBatch.CurrentActivityStatus == ActivityStatus.EnumActivityStatusFinished || managedBatch.CurrentActivity.IsCapture)
                {
                    activity = managedBatch.NextActivity;
                    markToCapture = !activity.IsValidation || (activity.IsManual && activity.IsAuthorized);
                }
                // Invalid nodes need confirmation only when the batch enters a manual authorized
                // validation followed by an automatic or unauthorized activity. A batch marked for
                // deletion is warned about and never needs confirmation.
                bool needToCheckIn = activity != null && activity.IsValidation && activity.IsAuthorized && activity.IsManual;
                if (managedBatch.ContentState == ContentState.EnumContentStateMarkedForDeletion)
                {
                    Show(LocalizeDictionary.GetString("MarkedForDeletion"), LocalizeDictionary.GetString("Warning"), eMessageBoxButton.OK,
                        eMessageBoxImage.Error, eMessageBoxResult.None);
                    needToCheckIn = false;
                }

                Activity activityReference = managedBatch.ProjectActivities.NextActivity(activity);
                if (needToCheckIn)
                {
                    needToCheckIn = activityReference.IsAutomatic || !activityReference.IsAuthorized;
                }

                // Only the node and its direct children are checked for invalid state.
                invalid = node.IsInvalid || (node.HasChildren() && node.Children.Any(child => child.IsInvalid));

                // With strict index validation, an invalid batch is skipped after a warning.
                // Otherwise the user may include it, carrying markToCapture. Batches without the
                // condition are always added, with the flag false.
                if (needToCheckIn & invalid)
                {
                    if (SystemVariables.StrictIndexValidation)
                    {
                        Show(LocalizeDictionary.GetString("ExportInvalidDocuments"), caption, eMessageBoxButton.OK,
                            eMessageBoxImage.Warning, eMessageBoxResult.OK);
                        continue;
                    }

                    if (Show(LocalizeDictionary.GetString("ExportInvalidDocumentsQuestion"), caption, eMessageBoxButton.YesNo,
                            eMessageBoxImage.Question, eMessageBoxResult.Yes) == eMessageBoxResult.Yes)
                    {
                        list.Add(new Tuple<Node, bool, long>(node, markToCapture, managedBatch.LastMod));
                    }
                }
                else
                {
                    list.Add(new Tuple<Node, bool, long>(node, false, managedBatch.LastMod));
                }
            }
            // The export set is judged as a whole: one invalid batch blocks all of them under
            // strict validation, or triggers a single question. Either return also skips the
            // check-ins collected above.
            if (exportation.Count > 0)
            {
                invalid = false;
                if (exportation.Any(node => node.IsInvalid || (node.HasChildren() && node.Children.Any(child => child.IsInvalid))))
                {
                    invalid = true;
                }
                if (invalid)
                {
                    if (SystemVariables.StrictIndexValidation)
                    {
                        Show(LocalizeDictionary.GetString("ExportInvalidDocuments"), caption, eMessageBoxButton.OK,
                            eMessageBoxImage.Warning, eMessageBoxResult.OK);
                        return;
                    }

                    if (Show(LocalizeDictionary.GetString("ExportInvalidDocumentsQuestion"), caption, eMessageBoxButton.YesNo,
                            eMessageBoxImage.Question, eMessageBoxResult.Yes) != eMessageBoxResult.Yes)
                    {
                        return;
                    }
                }
                // The first export batch is shown before PrivateExport runs.
                Show(exportation.First(), true, true, false, false);
                PrivateExport(exportation);
            }

            // Each entry carries the node, the capture flag and the managed batch's LastMod value.
            if (list.Count > 0)
            {
                DoCheckIn(list.ToArray());
            }
        }

        /// <summary>
        /// Discard filters batches the same way as Export, keeping those whose managed batch allows
        /// discarding. Each batch is confirmed separately, and one marked for deletion gets an
        /// extra warning but can still be discarded. Confirmed batches go to DoDiscard with their
        /// LastMod.
        /// </summary>
        private void Discard(IEnumerable<Node> nodes)
        {
            GlobalContext.Instance.ResetSummary();
            DeleteSettings.First = true;
            var discarding = new List<Node>();
            emptyBatches.Clear();
            foreach (Node node in nodes)
            {
                Batch batch = node.GetBatch();
                if (batch == null)
                {
                    continue;
                }
                Node batchNode = batch.Node;
                if (!batchNode.HasPages())
                {
                    emptyBatches.Add(batchNode);
                    continue;
                }
                if (discarding.Contains(batchNode))
                {
                    continue;
                }
                var managedBatch = GetManagedBatch(batchNode);
                if (managedBatch == null)
                {
                    continue;
                }
                if (managedBatch.CanDiscard())
                {
                    discarding.Add(batchNode);
                }
            }

            string caption = $"{LocalizeDictionary.GetString("Confirm")} {LocalizeDictionary.GetString("Discard")}";
            List<Tuple<Node, long>> list = new List<Tuple<Node, long>>();
            foreach (Node node in discarding)
            {
                ManagedBatch managedBatch = GetManagedBatch(node);
                if (managedBatch == null)
                {
                    throw new Exception(LocalizeDictionary.GetString("ManagedBatchNodeError"));
                }
                if (managedBatch.ContentState == ContentState.EnumContentStateMarkedForDeletion)
                {
                    Show(LocalizeDictionary.GetString("MarkedForDeletion"), LocalizeDictionary.GetString("Warning"), eMessageBoxButton.OK,
                        eMessageBoxImage.Error, eMessageBoxResult.None);
                }
                if (Show(LocalizeDictionary.GetString("DiscardBatchQuestion"), caption, eMessageBoxButton.YesNo, eMessageBoxImage.Question, eMessageBoxResult.Yes) == eMessageBoxResult.Yes)
                {
                    list.Add(new Tuple<Node, long>(node, managedBatch.LastMod));
                }
            }
            if (list.Count > 0)
            {
                DoDiscard(list.ToArray());
            }
        }

        /// <summary>
        /// Lists the empty batches collected by Export or Discard as one line each and does nothing
        /// when there are none. Dispatcher.Invoke lets it be called from a non-UI thread.
        /// </summary>
        private void ShowBatchErrors()
        {
            if (!emptyBatches.Any())
            {
                return;
            }

            StringBuilder message = new StringBuilder();
            string text = LocalizeDictionary.GetString("BatchEmptyError0");
            foreach (Node emptyBatch in emptyBatches)
            {
                message.AppendLine(string.Format(text, emptyBatch.Name));
            }

            Dispatcher.Invoke(() =>
            {
                Show(message.ToString(), LocalizeDictionary.GetString("Error"), eMessageBoxButton.OK, eMessageBoxImage.Error, eMessageBoxResult.None);
            });
        }

        /// <summary>
        /// Ignored in design mode or when nothing is selected. Focus moves to the process button
        /// while exporting and back to the window afterwards.
        /// </summary>
        private void OnExport(object o, ExecutedRoutedEventArgs e)
        {
            if (IsInDesignMode)
            {
                return;
            }

            var nodes = SelectedItems;
            if (nodes == null || !nodes.Any())
            {
                return;
            }

            btnProcess.Focus();
            Export(nodes);
            Focus();
        }

        /// <summary>
        /// Like OnExport, but sends the selection to Discard, with no focus changes.
        /// </summary>
        private void OnDiscard(object o, ExecutedRoutedEventArgs e)
        {
            if (IsInDesignMode)
            {
                return;
            }

            var nodes = SelectedItems;
            if (nodes == null || !nodes.Any())
            {
                return;
            }

            Discard(nodes);
        }
        #endregion Scanning
    }
}
