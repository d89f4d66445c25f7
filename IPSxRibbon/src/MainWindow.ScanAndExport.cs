/*
 * Runs capture, reprocessing, export and discard of batches from the main window. Scan picks a
 * single enabled input plugin from the project's scanning flow, configures it, resets the shared
 * run flags and starts Scanning on a background STA thread. Process does the same for export or
 * rescan flows on a Processing thread. Export and Discard group the selected nodes by batch,
 * classify them by their managed batch's activities and ask for confirmation. They then hand the
 * batches on to PrivateExport, DoCheckIn or DoDiscard. Rescan, Process and Revert share
 * _startRescan, and Export and Discard fill emptyBatches, which ShowBatchErrors reports.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using System.Xml.XPath;
using IPSx.Api;
using RenvaVel;
using IPSxCore;
using IPSxDesigner;
using NorbeTo;
using DraneTia;
using SydaDor;
using WPFLocalizeExtension.Engine;
using Expression = IPSxCore.Expression;

namespace IPSxRibbon
{
    public partial class MainWindow
    {
        #region Private Function
        /// <summary>
        /// Nothing changes when Compile fails for the given files. isAttaching is not used here and
        /// is only passed to the scanning thread inside its ExecutionContext.
        /// </summary>
        private void Scan(bool isAttaching, [SuppressMessage("Microsoft.Design", "CA1062:ValidateArgumentsOfPublicMethods", MessageId = "0", Justification = "Parameter of internal method.")] string[]? files = null)
        {
            if (!Compile(files))
                return;
            // These UI changes happen before the project check, so they stay in effect even when
            // no project is loaded and the method returns below.
            GlobalContext.Instance.ResetSummary();
            SetState(MainWindowState.Navigator);
            btnDesigner.IsEnabled = false;
            expOperations.Visibility = Visibility.Collapsed;
            expProperties.Visibility = Visibility.Collapsed;


            var project = Project.Current;
            if (project == null)
            {
                MessageBox.Show(LocalizeDictionary.GetString("LoadProject"));
                return;
            }

            // _flow keeps the scanning flow as a field; the Sorting lookup further down reads it
            // from there.
            _flow = project.Scanning.First();
            var scanning = _flow;
            Settings? inputSettings = null;
            Settings? inputInUse = null;

            if (scanning != null)
            {
                // inputSettings ends up as the first Input plugin, whether or not it is disabled.
                // inputInUse is the first enabled one, and every later enabled input is disabled,
                // so at most one stays active. Example: A disabled, B enabled, C enabled gives
                // inputSettings A, inputInUse B, and C becomes disabled.
                foreach (var input in scanning.EnumerateAllInCategory("Input"))
                {
                    if (inputSettings == null)
                        inputSettings = input;

                    if (!input.IsDisabled)
                    {
                        if (inputInUse == null)
                            inputInUse = input;
                        else
                            input.IsDisabled = true;
                    }
                }

                // Connector plugins are only considered when the flow has no Input plugin at all,
                // and they follow the same one-enabled rule.
                if (inputSettings == null)
                {
                    foreach (var input in scanning.EnumerateAllInCategory("Connector"))
                    {
                        if (inputSettings == null)
                            inputSettings = input;

                        if (!input.IsDisabled)
                        {
                            if (inputInUse == null)
                                inputInUse = input;
                            else
                                input.IsDisabled = true;
                        }
                    }
                }
            }

            if (inputSettings == null)
            {
                CMessageBox.Show(LocalizeDictionary.GetString("NoInputError"));
                return;
            }

            // No input is enabled, so the user is asked whether to enable the first one found; its
            // name fills the localized format string. Any answer other than Yes ends the scan.
            if (inputInUse == null)
            {
                if (MessageBox.Show(string.Format(LocalizeDictionary.GetString("NoInputMessage"), inputSettings.Name), LocalizeDictionary.GetString("ScanningSimple"), MessageBoxButton.YesNo) != MessageBoxResult.Yes)
                {
                    return;
                }

                inputSettings.IsDisabled = false;
                inputInUse = inputSettings;

                // After enabling, the settings are written to a ".scan" file next to the flow
                // definition and loaded back. The input is then looked up again by its Guid so
                // that inputInUse refers to an entry of the reloaded flow. If the file was not
                // written, the scan ends silently.
                try
                {
                    string path = Path.ChangeExtension(scanning.DefinitionPath, ".scan");
                    scanning.SaveSettings(path);
                    if (!File.Exists(path))
                        return;

                    Guid guid = inputInUse.Guid;
                    scanning.LoadSettings(path, false);
                    inputInUse = scanning.Find(guid);
                }
                catch (Exception ex)
                {
                    // Any failure while saving or reloading is shown to the user and ends the
                    // scan.
                    MessageBox.Show(ex.ToString());
                    return;
                }
            }

            // The project's JPEG quality is applied both as the global image default and as an
            // option on the input. The duplex option is copied from the project's input type
            // settings.
            int jpegQuality = project.JpegQuality;
            Image.SetDefaultJpegQuality(jpegQuality);
            inputInUse.SetOption("jpegQuality", jpegQuality.ToString());
            inputInUse.SetOption("duplex", Project.Current.InputType.Settings.GetOption("duplex"));
            string scannerName = "";

            // Try casting the setting to either InputScanSettings or InputFileSettings
            if (inputInUse is InputScanSettings)
            {
                // scanSettings and doPause are fields that stay set for the scanning run. Pausing
                // is kept only when the scanning side does not use the feeder. Example:
                // PauseEnabled true with a feeder side gives doPause false.
                scanSettings = inputInUse as InputScanSettings;
                Scanner scanner = scanSettings.Scanner;
                if (scanner != null)
                {
                    scannerName = scanner.Name;
                }
                scanSettings.SendOptionsToScanner();
                doPause = scanSettings.PauseEnabled;
                doPause &= !ScanningSideHelper.FeederEnabled(scanSettings.ScanningSide);
            }
            else if (inputInUse is InputFileSettings)
            {
                // A file input that is interactive, or fails the first Validate(true) call, opens
                // the settings editor. Cancelling the editor, or failing validation a second time,
                // ends the scan.
                InputFileSettings inputFile = inputInUse as InputFileSettings;
                scannerName = "Files";

                if (inputFile.IsInteractive || !inputFile.Validate(true))
                {
                    if (!EditSettings(inputInUse))
                        return;
                    if (!inputFile.Validate())
                        return;
                }
            }

            // scannerName is "Files" for file input, the scanner's name when one is attached, and
            // empty otherwise.
            SystemVariables.ScannerName = scannerName;
            // doPause is only assigned for scanner inputs, so for any other input it keeps
            // whatever value it held before this call.
            if (doPause)
            {
                this.ShowCountDownWindow();
                countDownControl.StartScanning();
            }


            // These shared flags are reset before the thread starts. Validation is not ignored
            // during capture, while Process sets it to ignored. AbortEvent is reset so that a stop
            // request from an earlier run does not end the new one.
            Field.IsIgnoringValidation = false;
            FieldsetUI.IsInputDisabled = true;
            UndoManager.Clear();
            hasError = false;
            IsScanning = true;
            isStopping = false;
            AbortEvent.Reset();

            // The selected folder becomes the target only when the flow has no Sorting plugin. A
            // checked-in folder overrides this: a new batch is created under root and selected.
            // Otherwise the target falls back to SelectedItem.
            Speedo.Start();
            Node node = null;
            if (SelectedFolder != null)
            {
                Node selectedNode = SelectedFolder.Node;
                if (!selectedNode.IsDeleted)
                {
                    selectedNode.IsExpanded = true;
                    if (_flow.FindByCategory("Sorting") == null)
                        node = selectedNode;
                    if (selectedNode.IsCheckedIn)
                    {
                        node = root.Add(Folder.Create(root, ItemType.Batch), false);
                        Goto(node);
                    }
                }
            }
            if (node == null)
                node = SelectedItem;

            // The project receives the window's Dispatcher before the background thread starts.
            project.Dispatcher = Dispatcher;

            if (project.ShowLogs)
            {
                SummaryControl.ShowLogs(project);
            }

            // The target node's managed batch is marked InProgress for the Capture activity under
            // the current user.
            ManagedProjectServiceFacade.UpdateManagedBatch(GetManagedBatch(node),
                ActivityStatus.InProgress, ProjectManager.CurrentUser.Id,
                LocalizeDictionary.GetString("ActivityStatusInProgress"), "Capture",
                false);

            // Capture writes to normal storage; Export switches TemporaryStorage on. Barcodes are
            // disabled only when stamping is off and the assembly name matches the compared value.
            GlobalContext.TemporaryStorage = false;
            GlobalContext.DisableBarcode =
                !Project.Current.EnableStamp && SystemVariables.AssemblyName == "VelvaNia File";


            if (!SystemVariables.FieldsPanelRefresh)
            {
                UpdateRightPanel(null);
            }

            // Scanning runs on a named, above-normal-priority STA thread. Scan returns right after
            // Start, so the scan itself completes asynchronously.
            scanThread = new Thread(Scanning)
            { Name = "Scanning", Priority = ThreadPriority.AboveNormal };
            scanThread.SetApartmentState(ApartmentState.STA);
            // The scan mode is read here as CurrentScanMode.Mode when Start is called. Callers
            // that reset CurrentScanMode to Append after Scan returns do not change the running
            // scan.
            scanThread.Start(new SydaDor.ExecutionContext(scanning, null, node, SelectedItem, false, false, isAttaching, CurrentScanMode.Mode));
        }

        /// <summary>
        /// A ScanMode parameter runs one scan in that mode and then restores Append. A Settings
        /// parameter enables only that input; the object cast makes the comparison a reference
        /// comparison.
        /// </summary>
        private void OnSetSource(object sender, ExecutedRoutedEventArgs e)
        {
            if (e.Parameter is ScanMode)
            {
                CurrentScanMode = e.Parameter as ScanMode;
                Scan();
                CurrentScanMode = ScanMode.Append;
            }
            else
            {
                var source = e.Parameter as Settings;
                if (source == null)
                    return;

                foreach (var settings in Inputs)
                {
                    settings.IsEnabled = (object)settings == source;
                }
            }
        }

        private void OnScan(object sender, ExecutedRoutedEventArgs e)
        {
            Scan(false);
        }

        /// <summary>
        /// Looks up the ScanMode entry whose Mode matches the requested operation and uses it for a
        /// single scan.
        /// </summary>
        private void Scan(ScanOperation scanMode)
        {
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

        private void OnAttachCmd_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            Scan(true);
        }

        /// <summary>
        /// Blank paths are ignored. _startRescan marks the time from which written files count as
        /// produced by this rescan; Process sets it again just before saving the tree.
        /// </summary>
        private void Rescan(string file)
        {
            if (String.IsNullOrWhiteSpace(file))
                return;

            if (!Compile())
                return;

            SetState(MainWindowState.Navigator);
            _startRescan = DateTime.UtcNow;
            IsScanning = true;
            Process(file, true);
        }

        /// <summary>
        /// Walks depth-first, children before their parent. It deletes the item's file, and the
        /// same path with "bak" appended, when either was written at or after _startRescan.
        /// Example: "p1.tif" also checks "p1.tifbak". A missing file reports the earliest file
        /// time, so it is never counted as newer. Exceptions are logged for each node, and the walk
        /// continues.
        /// </summary>
        private void DeleteNewerFiles(Node node)
        {
            if (node.HasChildren())
            {
                foreach (Node child in node.Children)
                {
                    DeleteNewerFiles(child);
                }
            }
            try
            {
                string path = node.Item.PathOnDisk;
                if (String.IsNullOrEmpty(path))
                    return;
                if (File.GetLastWriteTimeUtc(path) >= _startRescan)
                    FileIO.TryDelete(path);
                path += "bak";
                if (File.GetLastWriteTimeUtc(path) >= _startRescan)
                    FileIO.TryDelete(path);
            }
            catch (Exception ex)
            {
                Log.TraceException(ex);
            }
        }

        /// <summary>
        /// Depth-first like DeleteNewerFiles. The "bak" backup is moved back only where the item's
        /// own file is missing, so existing files are never overwritten.
        /// </summary>
        private void RevertFiles(Node node)
        {
            if (node.HasChildren())
            {
                foreach (Node child in node.Children)
                {
                    RevertFiles(child);
                }
            }
            try
            {
                string path = node.Item.PathOnDisk;
                if (String.IsNullOrEmpty(path))
                    return;
                if (File.Exists(path))
                    return;
                string backup = path + "bak";
                if (File.Exists(backup))
                    File.Move(backup, path);
            }
            catch (Exception ex)
            {
                Log.TraceException(ex);
            }
        }

        /// <summary>
        /// The order matters. Newer files are deleted while the tree still holds the rescanned
        /// items. Then the tree is reloaded from the cache saved before the rescan, and backups are
        /// restored for the reloaded items. Only FileNotFoundException is caught.
        /// </summary>
        private void Revert()
        {
            DeleteNewerFiles(root);

            root.ClearChildren();
            try
            {
                Storage.Load(root, Project.Current.Cache, false);
                RevertFiles(root);
            }
            catch (FileNotFoundException ex)
            {
                Log.TraceException(ex, LocalizeDictionary.GetString("Reverting"));
            }
        }

        /// <summary>
        /// Runs the given export flow as a normal, non-rescan processing pass over the given nodes,
        /// with temporary storage switched on.
        /// </summary>
        private void Export(List<Node> nodes, DataFlow flow)
        {
            GlobalContext.TemporaryStorage = true;
            Process(flow, false, null, nodes);
        }

        /// <summary>
        /// _final is true when final is requested. Otherwise it is true only when no output type
        /// has an enabled "Delete" operation. Example: one output type with an enabled Delete and
        /// final false gives _final false.
        /// </summary>
        private void PrivateExport(List<Node> nodes, bool final = false)
        {
            _final = true;
            if (!final) _final = !Project.Current.OutputTypes.Any(t => t.Operations.Any(o => o.Name == "Delete" && o.IsEnabled));
            _nodes = nodes;
            var basePath = Path.GetDirectoryName(Project.Current.FilePath);
            var project = Project.Current;
            if (project == null)
                return;
            // The export flow is generated only when output types exist. Generation errors are
            // shown instead of exporting, and exactly one generated flow is required; any other
            // count returns silently.
            if (project.OutputTypes.Count > 0)
                project.GenerateDataFlowForExportation(basePath, _final);
            else
                return;
            if (project.Errors.Count > 0)
            {
                SummaryControl.ShowErrors(project);
                return;
            }
            var flows = project.Exportation.ToList();
            if (flows.Count != 1)
                return;
            if (project.ShowLogs)
                SummaryControl.ShowLogs(project);
            Export(nodes, flows.First());
        }

        private void OnExportAll(object o, ExecutedRoutedEventArgs e)
        {
            ExportAll();
        }

        private void ExportAll()
        {
            Export(ItemPath.Root.Children);
        }

        /// <summary>
        /// Each selected node is mapped to its batch container. Batches without pages go to
        /// emptyBatches, repeated containers are skipped, and batches without a managed batch are
        /// ignored. nodesToCheckIn is later exported through PrivateExport, while the nodesToExport
        /// entries that are confirmed end up in DoCheckIn.
        /// </summary>
        private void Export(IEnumerable<Node> nodes)
        {
            GlobalContext.Instance.ResetSummary();
            DeleteSettings.First = true;

            var nodesToExport = new List<Node>();
            var nodesToCheckIn = new List<Node>();

            string messageValidation = LocalizeDictionary.GetString("Confirm") + " " + LocalizeDictionary.GetString("ActivityValidation");
            var batchList = new List<Tuple<Node, bool, long>>();

            emptyBatches.Clear();
            foreach (var node in nodes)
            {
                Batch batch = node.GetBatch();
                if (batch == null)
                    continue;
                Node containerNode = batch.Node;
                if (!containerNode.HasPages())
                {
                    emptyBatches.Add(containerNode);
                    continue;
                }
                if (nodesToExport.Contains(containerNode) || nodesToCheckIn.Contains(containerNode))
                    continue;
                ManagedBatch managedBatch = GetManagedBatch(containerNode);
                if (managedBatch == null)
                    continue;

                // Sends the batch to the DoCheckIn path when the next activity is a validation
                // that is automatic or not authorized.
                if (managedBatch.NextActivity != null && managedBatch.NextActivity.IsValidation)
                {
                    // If the next activity is an automatic or unauthorized validation
                    if (managedBatch.NextActivity.IsAutomatic || (!managedBatch.NextActivity.IsAutomatic && !managedBatch.NextActivity.IsAuthorized))
                    {
                        nodesToExport.Add(containerNode);
                        continue;
                    }
                }
                // Reaching this point with a validation next means that validation is neither
                // automatic nor unauthorized. First throws when the project defines no exportation
                // activity.
                if (managedBatch.NextActivity != null && managedBatch.NextActivity.IsValidation && managedBatch.NextActivity.IsManual)
                {
                    // If the next activity is an authorized manual validation, we need to check the state of the exportation activity.
                    var exportActivity = managedBatch.ProjectActivities.First(x => x.IsExportation);
                    // This because exportation doesn't have the same sequence as defined in the configuration!
                    if (exportActivity.IsAutomatic || (!exportActivity.IsAutomatic && !exportActivity.IsAuthorized))
                    {
                        // If the export activity is not authorized or if it's automatic, checkin and export the doc
                        nodesToExport.Add(containerNode);
                        continue;
                    }
                }

                // Default case, we export the content.
                if (managedBatch.CanExport())
                    nodesToCheckIn.Add(containerNode);
                else if (managedBatch.CanSubmit())
                    nodesToExport.Add(containerNode);
            }
            // Separate batch we check in from the batch we export

            // Export batch
            bool isInvalidBatch = false;

            // Confirmed batches collect in batchList with their validation flag and LastMod. The
            // only prompt here is for invalid batches where the user is the assigned validator.
            foreach (var batch in nodesToExport)
            {
                bool doExport = false;
                bool isConfigureToValidate = false;

                // Is the node a batch and it must be checkin?
                ManagedBatch managedBatch = GetManagedBatch(batch);
                if (managedBatch == null)
                    throw new Exception(LocalizeDictionary.GetString("ManagedBatchNodeError"));

                // an activity has been sent or a last activity is a capture, we want the next to configure validator
                // manually for the next activity
                Activity activity = managedBatch.CurrentActivity;
                // The activity examined moves to the next one when the current activity was
                // submitted or is the capture. isConfigureToValidate is then true unless the next
                // step is a validation that is not manual and authorized.
                if (managedBatch.CurrentActivityStatus == ActivityStatus.Submitted || managedBatch.CurrentActivity.IsCapture)
                {
                    activity = managedBatch.NextActivity;
                    isConfigureToValidate = !activity.IsValidation || (activity.IsManual && activity.IsAuthorized);
                }

                // Are we assigned to the next activity?
                bool isAssignedValidator = activity != null && activity.IsValidation && activity.IsAuthorized && activity.IsManual;
                // A batch marked for deletion only produces a warning, and it is treated as having
                // no assigned validator.
                if (managedBatch.ContentState == ContentState.MarkForDeletion)
                {
                    Show(LocalizeDictionary.GetString("MarkedForDeletion"), LocalizeDictionary.GetString("Warning"), eMessageBoxButton.OK,
                        eMessageBoxImage.Error, eMessageBoxResult.None);
                    isAssignedValidator = false;
                }

                Activity nextActivity = managedBatch.ProjectActivities.NextActivity(activity);

                // The assignment only counts when the activity after it is automatic or not
                // authorized.
                if (isAssignedValidator)
                {
                    isAssignedValidator = nextActivity.IsAutomatic || !nextActivity.IsAuthorized;
                }

                bool isThisBatchInvalid = batch.IsInvalid || (batch.HasChildren() && batch.Children.Any(child => child.IsInvalid));
                if (isThisBatchInvalid)
                {
                    isInvalidBatch = true;
                }

                // Example: an assigned validator with an invalid batch under strict validation is
                // only warned, doExport stays false, and the batch is dropped. Without strict
                // validation, answering Yes keeps the batch with its flag. In all other cases the
                // batch is exported without validation configuration.
                if (isAssignedValidator && isThisBatchInvalid)
                {
                    if (SystemVariables.StrictIndexValidation)
                    {
                        Show(LocalizeDictionary.GetString("ExportInvalidDocuments"), messageValidation, eMessageBoxButton.OK, eMessageBoxImage.Warning, eMessageBoxResult.OK);
                    }
                    else
                    {
                        doExport = Show(LocalizeDictionary.GetString("ExportInvalidDocumentsQuestion"), messageValidation, eMessageBoxButton.YesNo, eMessageBoxImage.Question, eMessageBoxResult.Yes) == eMessageBoxResult.Yes;
                    }
                }
                else
                {
                    doExport = true;
                    isConfigureToValidate = false;
                }

                // If the export is not canceled, we add item to check in
                if (doExport)
                    batchList.Add(new Tuple<Node, bool, long>(batch, isConfigureToValidate, managedBatch.LastMod));
            }

            // CheckIn Batch
            if (nodesToCheckIn.Count > 0)
            {
                isInvalidBatch = false;
                if (nodesToCheckIn.Any(node => node.IsInvalid || (node.HasChildren() && node.Children.Any(child => child.IsInvalid))))
                {
                    isInvalidBatch = true;
                }

                // Only the batches exported here decide this prompt; those of the loop above were
                // asked about each. Returning here also skips DoCheckIn below for the batches
                // already confirmed.
                if (isInvalidBatch)
                {
                    if (SystemVariables.StrictIndexValidation)
                    {
                        Show(LocalizeDictionary.GetString("ExportInvalidDocuments"), messageValidation, eMessageBoxButton.OK, eMessageBoxImage.Warning, eMessageBoxResult.OK);
                        return;
                    }

                    if (Show(LocalizeDictionary.GetString("ExportInvalidDocumentsQuestion"), messageValidation, eMessageBoxButton.YesNo, eMessageBoxImage.Question, eMessageBoxResult.Yes) != eMessageBoxResult.Yes)
                        return;
                }

                // The exported batches are passed to PrivateExport before DoCheckIn runs on the
                // rest.
                Show(nodesToCheckIn.First(), true);

                PrivateExport(nodesToCheckIn);
            }

            // DoCheckIn
            if (batchList.Count > 0)
                DoCheckIn(batchList.ToArray());
        }

        /// <summary>
        /// Groups nodes by batch exactly as Export does and keeps only batches whose managed batch
        /// allows discarding. Each batch is confirmed on its own. Marked-for-deletion batches are
        /// warned about but still offered for discard, and the confirmed ones go to DoDiscard with
        /// their LastMod.
        /// </summary>
        private void Discard(IEnumerable<Node> nodes)
        {
            GlobalContext.Instance.ResetSummary();
            DeleteSettings.First = true;
            var nodesToDiscard = new List<Node>();
            emptyBatches.Clear();
            foreach (var node in nodes)
            {
                Batch batch = node.GetBatch();
                if (batch == null)
                    continue;

                Node containerNode = batch.Node;
                if (!containerNode.HasPages())
                {
                    emptyBatches.Add(containerNode);
                    continue;
                }
                if (nodesToDiscard.Contains(containerNode))
                    continue;

                // Is the node a batch and it must be checkin?
                ManagedBatch managedBatch = GetManagedBatch(containerNode);
                if (managedBatch != null && managedBatch.CanDiscard())
                    nodesToDiscard.Add(containerNode);
            }
            // Discard Batch

            string message = LocalizeDictionary.GetString("Confirm") + " " + LocalizeDictionary.GetString("Discard");
            var batchList = new List<Tuple<Node, long>>();
            foreach (var batch in nodesToDiscard)
            {
                ManagedBatch managedBatch = GetManagedBatch(batch);
                if (managedBatch == null)
                    throw new Exception(LocalizeDictionary.GetString("ManagedBatchNodeError"));

                if (managedBatch.ContentState == ContentState.MarkForDeletion)
                {
                    Show(LocalizeDictionary.GetString("MarkedForDeletion"), LocalizeDictionary.GetString("Warning"), eMessageBoxButton.OK,
                        eMessageBoxImage.Error, eMessageBoxResult.None);
                }

                if (Show(LocalizeDictionary.GetString("DiscardBatchQuestion"), message,
                        eMessageBoxButton.YesNo, eMessageBoxImage.Question, eMessageBoxResult.Yes) == eMessageBoxResult.Yes)
                    batchList.Add(new Tuple<Node, long>(batch, managedBatch.LastMod));
            }

            if (batchList.Count > 0)
                DoDiscard(batchList.ToArray());
        }


        /// <summary>
        /// Builds one line for each empty batch, using the localized format with the batch name.
        /// Only the message box is marshalled through Dispatcher.Invoke, so this can be called from
        /// a worker thread, and the call waits until the box is closed.
        /// </summary>
        private void ShowBatchErrors()
        {
            if (!emptyBatches.Any())
                return;

            var message = new StringBuilder();
            string formatMessage = LocalizeDictionary.GetString("BatchEmptyError0");

            foreach (Node node in emptyBatches)
            {
                message.AppendLine(string.Format(formatMessage, node.Name));
            }

            Dispatcher.Invoke((Action)(() =>
            {
                Show(message.ToString(), LocalizeDictionary.GetString("Error"), eMessageBoxButton.OK,
                    eMessageBoxImage.Error, eMessageBoxResult.None);
            }));
        }

        /// <summary>
        /// Does nothing in design mode or when nothing is selected.
        /// </summary>
        private void OnExport(object o, ExecutedRoutedEventArgs e)
        {
            if (IsInDesignMode)
                return;
            IEnumerable<Node> nodes = SelectedItems;
            if (nodes == null || !nodes.Any())
                return;
            Export(nodes);
        }

        private void OnDiscard(object o, ExecutedRoutedEventArgs e)
        {
            if (IsInDesignMode)
                return;
            IEnumerable<Node> nodes = SelectedItems;
            if (nodes == null || !nodes.Any())
                return;
            Discard(nodes);
        }

        /// <summary>
        /// The word "revert", in any case, runs Revert instead of a flow. Otherwise the settings
        /// are read from the same name with a ".config" extension, and relative paths are resolved
        /// through Project.GetConfigPath. Example: "Reprocess" becomes "Reprocess.config" in the
        /// config folder.
        /// </summary>
        private void Process(string file, bool isRescanning = false, string stream = null)
        {
            if (file.Equals("revert", StringComparison.InvariantCultureIgnoreCase))
            {
                Revert();
                return;
            }
            DataFlow flow = new DataFlow(file);
            file = Path.ChangeExtension(file, ".config");
            if (!Path.IsPathRooted(file))
                file = Project.GetConfigPath(file);
            if (flow.LoadSettings(file, true))
                Process(flow, isRescanning, stream);
            else
                MessageBox.Show(LocalizeDictionary.GetString("CannotLoad") + file);
        }

        /// <summary>
        /// The designer button is disabled and the event is sent before the checks below, so both
        /// happen even when the method returns early. A missing selection or a missing InputStorage
        /// factory ends processing silently.
        /// </summary>
        private void Process(DataFlow flow, bool isRescanning, string stream = null, List<Node> nodes = null)
        {


            btnDesigner.IsEnabled = false;
            SendEvent(isRescanning ? ScriptEvent.Ready : ScriptEvent.Processing);
            var selectedItem = SelectedItem;
            if (selectedItem == null)
            {
                return;
            }

            var project = Project.Current;

            // Rescans default to the "Auto" stream and other runs to "All"; the value becomes the
            // input's imageType option.
            if (stream == null)
                stream = isRescanning ? "Auto" : "All";

            PluginFactory factory = PluginManager.GetFactory("InputStorage");
            if (factory == null)
                return;

            Settings input = flow.FindByCategory("Input");

            // When rescanning, every Input plugin, or every Connector plugin when the flow has no
            // Input, that is not from the InputStorage factory is replaced by fresh InputStorage
            // settings. input ends as the last replacement created.
            if (isRescanning)
            {
                if (input == null)
                {
                    input = flow.FindByCategory("Connector");
                    foreach (Settings source in flow.EnumerateAllInCategory("Connector").ToArray())
                    {
                        if (source.Factory != factory)
                        {
                            input = factory.CreateSettings();
                            flow.Replace(source, input);
                        }
                    }
                }
                else
                {
                    foreach (Settings source in flow.EnumerateAllInCategory("Input").ToArray())
                    {
                        if (source.Factory != factory)
                        {
                            input = factory.CreateSettings();
                            flow.Replace(source, input);
                        }
                    }
                }
            }
            // A flow with no input at all gets a new InputStorage input inserted as its first
            // plugin.
            if (input == null)
            {
                input = factory.CreateSettings();
                if (input != null)
                    flow.InsertPlugin(0, input);
            }
            if (input != null)
                input.SetOption("imageType", stream);

            // The tree is saved to the project cache and timestamped, so Revert can reload it and
            // remove the files written after this point.
            if (isRescanning)
            {
                _startRescan = DateTime.UtcNow;
                Storage.Save(root, project.Cache);
            }

            // The progress window, with OnCancel as its cancel handler, is shown only for
            // non-rescan runs.
            Progress.Reset(ProgressPhase.Entire);
            IdrsProgressWindow.Listener = this;
            if (!isRescanning)
                IdrsProgressWindow.Show(LocalizeDictionary.GetString("Processing"), LocalizeDictionary.GetString("Preparing"), OnCancel,
                    this);

            
            processingFlow = flow;
            hasError = false;
            isStopping = false;
            AbortEvent.Reset();

            // Processing ignores field validation, unlike capture in Scan.
            Field.IsIgnoringValidation = true;
            FieldsetUI.IsInputDisabled = true;

            Node removedBatch = null;
            Node node = selectedItem.GetAncestor(ItemType.Batch);

            // When a rescan flow sorts, the batch's pages are moved into a new batch under a fresh
            // root. The old batch travels to the thread as removedBatch, and the new root becomes
            // the node to process.
            if (isRescanning && flow.FindByCategory("Sorting") != null)
            {
                //Special case we have to rebatch after operation

                var rootNode = new RootFolder(".").Node;
                // Move all pages from the batch to this new batch
                rootNode.Add(new Batch(node.Name), false).AdoptChildren(node, null);

                removedBatch = node;
                node = rootNode;

                ManagedProjectServiceFacade.UpdateManagedBatch(GetManagedBatch(node),
                    ActivityStatus.InProgress, ProjectManager.CurrentUser.Id,
                    LocalizeDictionary.GetString("ActivityStatusInProgress"), "Capture",
                    false);
            }

            processThread = new Thread(Processing) { Name = "Processing" };
            processThread.SetApartmentState(ApartmentState.STA);

            // Nodes are reduced to their distinct batch ancestors in first-seen order. Example:
            // two pages of batch B and one of batch C give [B, C]. A rescan always processes just
            // the one node chosen above.
            if (nodes == null) nodes = SelectedItems.ToList();

            var sortedNodes = new List<Node>();
            foreach (var item in nodes)
            {
                var batchNode = item.Type == ItemType.Batch ? item : item.GetAncestor(ItemType.Batch);
                if (batchNode != null && !sortedNodes.Contains(batchNode))
                    sortedNodes.Add(batchNode);
            }

            nodes = sortedNodes;

            if (isRescanning && node != null)
            {
                nodes = new List<Node> { node };
            }

            // Mark Manged batch as In progress
            if (!isRescanning && !isPrinting)
            {
                foreach (Node id in nodes)
                {
                    ManagedBatch managedBatch = GetManagedBatch(id);
                    if (managedBatch != null)
                        ManagedProjectServiceFacade.UpdateManagedBatch(managedBatch,
                            ActivityStatus.InProgress, ProjectManager.CurrentUser.Id,
                            LocalizeDictionary.GetString("ActivityStatusInProgress"), "Exportation",
                            true);
                }
            }

            // nodesToProcess keeps the final batch list in a field while the processing thread
            // runs.
            nodesToProcess = nodes;

            processThread.Start(new SydaDor.ExecutionContext(processingFlow, nodes, removedBatch, null, isRescanning, false, ScanOperation.Append, uint.MaxValue));
        }

        /// <summary>
        /// For the matching assembly name, a clone of the input type settings is edited in a
        /// dialog, and nothing changes unless the dialog returns true. The old settings are cleaned
        /// up and replaced. InputType is cleared and assigned again so the project receives a new
        /// assignment before it is saved. Other assemblies open the input user interface instead.
        /// </summary>
        private void SetScanner()
        {
            if (!CheckProject())
                return;

            if (SystemVariables.AssemblyName == "VelvaNia File")
            {
                var inputType = Project.Current.InputType;
                var settings = inputType.Settings.Clone() as Settings;
                if (settings == null)
                    return;

                var result = InputTypeSettingsControl.ShowDialog(
                    settings.CreateUserInterface());

                if (result != true)
                    return;

                inputType.Settings.Cleanup();
                inputType.Settings = settings;
                Project.Current.InputType = null;
                Project.Current.InputType = inputType;
                SaveProject(Project.Current);
            }
            else
            {
                ShowInputUserInterface(null);
            }
        }
        #endregion
    }
}
