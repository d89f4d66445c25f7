/*
 * Runs capture and post-capture processing of the current project's flows and routes application
 * events to the UI. OnScanningButton either switches to another project, keeping the options in
 * cmdOptions, or creates a batch or document and calls Scan. Scanning runs ScanExecute;
 * PostScanning runs Execute, then clears the shared flags and posts OnFinishScanning to the
 * dispatcher. Both loops take each input through the flow's Begin, Prepare, repeated RunOnce, End,
 * then Free or FreeContext. They read isStopping, which OnCancel sets, and report failures through
 * Send, which sets hasError. SendEvent and PostEvent offer each AppEvent to Event subscribers
 * before handling a few names themselves.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Input;
using System.ServiceProcess;
using System.Threading;
using System.Collections.Generic;
using System.ComponentModel;

using Microsoft.Win32;
using Microsoft.Windows.Controls.Ribbon;

using IPSx.Api;
using IPSxCore;
using IPSxCore.ExtensionMethods;
using IPSxCore.Exceptions;
using IPSxCore.Expression;
using DraneTia;
using IPSxDesigner;
using RenvaVel;
using SydaDor;
using WPFLocalizeExtension.Engine;
using WPFLocalizeExtension.Extensions;
using System.Windows.Threading;

namespace IPSxRibbon
{
    /// <summary>
    /// Logique d'interaction pour MainWindow.xaml
    /// </summary>
    public partial class MainWindow : IProgressListener, IApplication, INotifyPropertyChanged, IHierarchicalDataClipBoardHost
    {
        /// <summary>
        /// Shares its field with nothing else here and raises no PropertyChanged. ScanExecute and
        /// Execute reset it to false before every run and set it only from scan input settings.
        /// </summary>
        public bool DisableStopScan
        {
            get
            {
                return isCanonScanner;
            }
            private set
            {
                isCanonScanner = value;
            }
        }
        /// <summary>
        /// The setter raises no PropertyChanged, unlike IsExpress, IsFolder and IsScanning, so
        /// bindings do not see later changes.
        /// </summary>
        public ImageSource ScanIcon
        {
            get
            {
                return _scanIcon;
            }
            private set
            {
                _scanIcon = value;
            }
        }
        /// <summary>
        /// Raises PropertyChanged so bound ribbon elements refresh when the value changes.
        /// </summary>
        public bool IsExpress
        {
            get
            {
                return _isExpress;
            }
            private set
            {
                _isExpress = value;
                OnPropertyChanged("IsExpress");
            }
        }
        public bool IsFolder
        {
            get
            {
                return _isFolder;
            }
            private set
            {
                _isFolder = value;
                OnPropertyChanged("IsFolder");
            }
        }
        /// <summary>
        /// Every assignment is pushed to FieldsetUI, to the shared GlobalContext when it exists,
        /// and to operationsTree when it is set. Only then does it recompute drag permission for
        /// Tree and List.
        /// </summary>
        public bool IsScanning
        {
            get
            {
                return isScanning;
            }
            private set
            {
                isScanning = value;
                FieldsetUI.IsScanning = value;
                if (GlobalContext.Instance != null)
                {
                    GlobalContext.Instance.IsScanning = value;
                }
                if (operationsTree != null)
                {
                    operationsTree.IsScanning = value;
                }
                // Drag needs both cut and paste rights, or reorder rights alone, and is always off
                // while scanning. Example: Cut true, Paste false, Reorder false gives
                // hasPermissions false, so dragging stays off even when idle.
                var hasPermissions = (this.CutPermission && this.PastePermission) || this.ReorderPermission;
                this.Tree.AllowDrag = !value && hasPermissions;
                this.List.AllowDrag = !value && hasPermissions;
                this.OnPropertyChanged("IsScanning");
            }
        }
        public bool ShowProcessGear
        {
            get { return _showProcessGear; }
            private set
            {
                _showProcessGear = value;
                OnPropertyChanged("ShowProcessGear");
            }
        }
        /// <summary>
        /// No flag of its own: exporting means processThread is non-null.
        /// </summary>
        public bool IsExporting
        {
            get { return processThread != null; }
        }

        /// <summary>
        /// Acts on automatic options such as a target project, batch or document creation, and scan
        /// with an optional source folder. It does nothing when no project is open.
        /// </summary>
        private void OnScanningButton(AutomaticOptions options)
        {
            if (Project.Current == null)
            {
                return;
            }

            // A different project name, compared case-insensitively with the current culture,
            // means switch projects. The method saves and closes the current project, loads the
            // target, and returns without scanning. The options are copied into cmdOptions so they
            // outlive the caller's object.
            if (!string.IsNullOrEmpty(options.ProjectName) && !options.ProjectName.Equals(Project.Current.Properties.Name, StringComparison.CurrentCultureIgnoreCase))
            {
                var i = 0;
                SaveProject(Project.Current);
                // Waits at most 500 × 10 ms, about five seconds, on the calling thread for
                // isScanConfiguring to clear. It closes the project whether or not the flag
                // cleared.
                while (this.isScanConfiguring && i < 500)
                {
                    Thread.Sleep(10);
                    i++;
                }
                CloseProject(true);
                // The lookup here is an exact, case-sensitive match, unlike the comparison above.
                // FirstOrDefault yields null when no name matches, and that value is passed on as
                // is.
                var project = AllProjects.ToArray().FirstOrDefault(m => string.Equals(m.Name, options.ProjectName));

                if (this.cmdOptions == null)
                {
                    this.cmdOptions = new AutomaticOptions();
                }
                this.cmdOptions.Copy(options);

                OnLoadingProject(project);
                return;
            }

            // Ignored while a scan or processing run is active.
            if (!IsScanning && !IsProcessing)
            {
                // Switches to the navigator view before creating a batch and then a document. This
                // order puts a new document under the new batch, if both are requested.
                SetState(MainWindowState.Navigator);

                if (options.NewBatch)
                {
                    OnCreate(ItemType.Batch, true);
                }
                if (options.NewDocument)
                {
                    OnCreate(ItemType.Document, true);
                }

                if (options.Scan)
                {
                    // Keeps the project's input type so it can be put back after Scan.
                    var t = Project.Current.InputType;

                    // A source folder swaps in a file input that deletes files after reading, runs
                    // non-interactively and sorts normally. The folder goes into the path
                    // expression wrapped in double quotes, so a folder named in becomes the
                    // expression "in".
                    if (!string.IsNullOrEmpty(options.FromFolder))
                    {
                        Project.Current.InputType = new SydaDor.InputType("InputFile", "JalviFenPro5InputFile", "JalviFenPro5InputFile");

                        var input = Project.Current.InputType.Settings as InputFileSettings;
                        input.DeleteAfter = true;
                        input.IsInteractive = false;
                        input.Sorting = SortMode.Normal;
                        input.Filepath.Expression = string.Format("\"{0}\"", options.FromFolder);
                    }

                    Scan();
                    // Clears the options so the same request is not run again. It then restores
                    // the saved input type.
                    options.Clear();
                    Project.Current.InputType = t;
                }
            }
        }

        /// <summary>
        /// Runs once: isStopping keeps repeated clicks from signalling twice. The scan and
        /// processing loops read that flag to abort their flow. AbortEvent and the plugin "abort"
        /// event tell other listeners.
        /// </summary>
        private void OnCancel()
        {
            if (isStopping)
            {
                return;
            }

            isStopping = true;
            AbortEvent.Set();

            SendAbort();

            IdrsProgressWindow.Close();
        }

        /// <summary>
        /// Drops the event when there is no script context, so callers need not check.
        /// </summary>
        private static void SendEvent(ScriptEventArg arg)
        {
            if (Core.Context == null)
            {
                return;
            }

            Core.Context.SendEvent(arg);
        }

        private static void SendEvent(ScriptEvent eventType)
        {
            SendEvent(new ScriptEventArg { eventType = eventType });
        }

        /// <summary>
        /// Clears undo history and the error flag before capture, because captured content cannot
        /// be undone through earlier entries.
        /// </summary>
        private void Scanning(object context)
        {
            SendEvent(ScriptEvent.onScanStart);
            GlobalContext.SendEvent("StartScanning");
            UndoManager.Clear();

            hasError = false;

            try
            {
                // Seeds the capture list with the batch of the current selection, so OnNodeEvent
                // adds only batches created during this scan.
                _captureBatches.Clear();
                if (SelectedItem != null)
                {
                    var b = SelectedItem.GetBatch();
                    if (b != null)
                    {
                        _captureBatches.Add(((Item)b).Node);
                    }
                }

                // Delays collection notifications during capture. PostScanning's finally block
                // turns this back off.
                ObservableCollectionEx2<Node>.IsDelayed = true;
                GlobalContext.Instance.IsExporting = false;

                ScanExecute(context as ExecutionScanContext);
            }
            finally
            {
                // Marks OrderedScanTasks complete for adding in a finally block, so this happens
                // even when ScanExecute throws.
                GlobalContext.Instance.OrderedScanTasks.CompleteAdding();
            }
        }

        /// <summary>
        /// Runs the processing stage. On failure it logs to the console, cancels _tokenSource
        /// unless already cancelled, and rethrows.
        /// </summary>
        private void PostScanning(object context)
        {
            var executionContext = context as SydaDor.ExecutionContext;
            try
            {
                Execute(context as SydaDor.ExecutionContext);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
                if (_tokenSource != null && !_tokenSource.IsCancellationRequested)
                {
                    _tokenSource.Cancel();
                }
                throw;
            }
            finally
            {
                // Always runs: it re-enables collection notifications, stops the scan context when
                // there is one, and leaves multi-thread mode. OnFinishScanning is posted without
                // waiting.
                ObservableCollectionEx2<Node>.IsDelayed = false;
                executionContext?.ScanContext.Stop();
                SystemVariables.IsMultiThreadFlow = false;
                Dispatcher.BeginInvoke(new Action(OnFinishScanning));
            }
        }

        /// <summary>
        /// Mirrors node tree changes into the views. During a scan it also keeps the list of
        /// capture batches.
        /// </summary>
        private void OnNodeEvent(object sender, NodeEventArgs args)
        {
            var n = args.Node;
            if (n == null)
            {
                return;
            }

            // Ignore Add on page or annotation when Scanning
            if (args.Event == NodeEvent.Add && IsScanning)
            {
                // Filtered before marshalling, so page and annotation adds during a scan never
                // cost a dispatcher round trip.
                if (n.Type == ItemType.Page ||
                    n.Type == ItemType.Annotation)
                {
                    return;
                }
            }

            if (!Dispatcher.CheckAccess())
            {
                // Queue the method in the UI Thread
                Dispatcher.Invoke(
                    new Action<object, NodeEventArgs>(OnNodeEvent),
                    new object[] { sender, args });
                return;
            }

            if (args.Event == NodeEvent.Add && IsScanning)
            {
                // isRefreshing is raised only around the parent collection notification, so
                // handlers can tell this refresh from a user change.
                isRefreshing = true;
                n.NotifyParentCollectionChanged();
                isRefreshing = false;
                if (n.Type == ItemType.Batch)
                {
                    // A batch is appended only if no entry compares equal with ==, so repeated add
                    // events do not duplicate it. It is reported to ManagedProjectServiceFacade
                    // each time.
                    var match = _captureBatches.Any(nn => n == nn);
                    if (!match)
                    {
                        _captureBatches.Add(n);
                    }

                    ManagedProjectServiceFacade.UpdateManagedProjectBatch(n);
                }


                Show(n, true, true, false, false);
                BringIntoView(n);
            }
            else if (args.Event == NodeEvent.Remove && !IsScanning && !_isClosing)
            {
                Goto(n, true);
            }
            else if (args.Event == NodeEvent.Change && !IsScanning && !_isClosing)
            {
                Show(n, false, true, true, true);
            }
            else if (args.Event == NodeEvent.Changed && IsScanning && n.Type == ItemType.Page)
            {
                Show(n, true, true, false, false);
                BringIntoView(n);
            }
        }

        private void BringIntoView(Node node)
        {
            // Scrolls both the tree and the list, so the two views stay on the same item.
            Tree.BringIntoView(node.Item);
            List.BringIntoView(node.Item);
        }

        /// <summary>
        /// Logs and swallows errors from FreeContext, so cleanup at the end of a loop pass cannot
        /// throw out of it.
        /// </summary>
        private static void FreeContext(IFlow flow)
        {
            try
            {
                flow.FreeContext();
            }
            catch (Exception ex)
            {
                Log.TraceException(ex);
            }
        }

        /// <summary>
        /// Null-tolerant, with errors logged and swallowed, same as FreeContext.
        /// </summary>
        private static void Free(IFlow flow)
        {
            if (flow == null)
            {
                return;
            }

            try
            {
                flow.Free();
            }
            catch (Exception ex)
            {
                Log.TraceException(ex);
            }
        }

        /// <summary>
        /// Saves the tree to the project cache before capture, then starts a fresh shared summary.
        /// Each input is run through the same context.Flow.
        /// </summary>
        private void ScanExecute(ExecutionScanContext context)
        {
            Storage.Save(this.root, Project.Current.Cache);

            GlobalContext.SharedSummary = new Summary();

            foreach (var input in context.Inputs)
            {
                var flow = context.Flow;

                var b = GlobalContext.AutoCreateDocument;
                // Document auto-creation is off only while Begin runs. The finally block restores
                // the earlier value even if Begin throws.
                GlobalContext.AutoCreateDocument = false;

                var begin = false;

                isRescanning = context.IsRescanning;

                var infinite = false;

                // Begin
                try
                {
                    begin = flow.Begin(context.Output);
                }
                catch (Exception ex)
                {
                    // On a Begin failure, hasError is set and the wrapped exception is thrown on
                    // the UI thread through a synchronous, Send-priority Invoke. The local begin
                    // stays false.
                    hasError = true;

                    Dispatcher.Invoke(DispatcherPriority.Send, new DispatcherOperationCallback(
                        a => { throw new Exception(LocalizeDictionary.GetString("ErrInitializing") + flow.Name, ex); }), null);
                }
                finally
                {
                    GlobalContext.AutoCreateDocument = b;
                }

                // A false or failed Begin releases the flow and returns from the whole method, so
                // later inputs are not run.
                if (!begin)
                {
                    if (context.IsFreeing)
                    {
                        Free(flow);
                    }
                    else
                    {
                        FreeContext(flow);
                    }

                    // Flow returned false
                    return;
                }


                try
                {
                    // A failed Prepare ends and releases the flow before returning.
                    if (!flow.Prepare(input, context.Output, context.InsertPoint, context.IsRescanning, context.IsAttaching, context.Operation))
                    {
                        EndAndRelease(flow, context.IsFreeing);
                        return;
                    }

                    // Copies the global reset-export setting into the flow's own context and
                    // resets its feature usage before each run.
                    flow.Context.Global.ResetExportFlag = GlobalContext.Instance.ResetExportFlag;

                    flow.Context.Global.ResetFeatureUsage();
                    var v = flow.Context.Global.Variables;

                    bool aborted = false;

                    // no need to read imprinter / endorser counter  when scanning

                    // Run
                    DisableStopScan = false;
                    // Resets the arrangement first, so a previous run's value is not kept when the
                    // settings are neither file nor scan input.
                    flow.GlobalContext.Arrangement = default(Arrangement);

                    var infile = Project.Current.InputType.Settings as InputFileSettings;
                    if (infile != null)
                    {
                        flow.GlobalContext.Arrangement = infile.Arrangement;
                        flow.GlobalContext.MinSize = infile.MinSize;
                        flow.GlobalContext.MaxSize = infile.MaxSize;
                        // File input counts two sides when duplex and takes its bitonal mode from
                        // the project.
                        flow.GlobalContext.Sides = infile.IsDuplex ? 2 : 1;
                        flow.GlobalContext.Duplex = infile.IsDuplex;
                        infile.Bitonal = Project.Current.BitonalInputFile;
                    }

                    // InputScan
                    InputScanSettings inputScan = Project.Current.InputType.Settings as InputScanSettings;
                    if (inputScan != null)
                    {
                        // infinite lets scan input keep calling RunOnce after a stop request.
                        infinite = flow.IsInputScan;
                        // Sides follows the Duplex setting, but Duplex also needs ForceSimplex
                        // off. Example: Duplex true and ForceSimplex true give Sides 2 and Duplex
                        // false.
                        flow.GlobalContext.Arrangement = inputScan.Arrangement;
                        flow.GlobalContext.MinSize = inputScan.MinSize;
                        flow.GlobalContext.MaxSize = inputScan.MaxSize;
                        flow.GlobalContext.Sides = inputScan.Duplex ? 2 : 1;
                        flow.GlobalContext.Duplex = !inputScan.ForceSimplex && inputScan.Duplex;
                        GlobalContext.Instance.Duplex = flow.GlobalContext.Duplex;
                        // True only when the scanner code starts with one of two prefixes,
                        // ignoring case, and the settings name is exactly "InputScan".
                        DisableStopScan =
                            (inputScan.ScannerCode.StartsWith("Canon", StringComparison.InvariantCultureIgnoreCase) ||
                             inputScan.ScannerCode.StartsWith("InoTec", StringComparison.InvariantCultureIgnoreCase)) &&
                            inputScan.Name.Equals("InputScan");
                    }

                    // InputScan32
                    InputScan32Settings inputScan32 = Project.Current.InputType.Settings as InputScan32Settings;
                    if (inputScan32 != null)
                    {
                        // Same mapping as the block above, for the 32-bit scan settings. Their
                        // name must be exactly "InputScan32".
                        infinite = flow.IsInputScan;
                        flow.GlobalContext.Arrangement = inputScan32.Arrangement;
                        flow.GlobalContext.MinSize = inputScan32.MinSize;
                        flow.GlobalContext.MaxSize = inputScan32.MaxSize;
                        flow.GlobalContext.Sides = inputScan32.Duplex ? 2 : 1;
                        flow.GlobalContext.Duplex = !inputScan32.ForceSimplex && inputScan32.Duplex;
                        GlobalContext.Instance.Duplex = flow.GlobalContext.Duplex;
                        DisableStopScan =
                            (inputScan32.ScannerCode.StartsWith("Canon", StringComparison.InvariantCultureIgnoreCase) ||
                             inputScan32.ScannerCode.StartsWith("InoTec", StringComparison.InvariantCultureIgnoreCase)) &&
                            inputScan32.Name.Equals("InputScan32");
                    }

                    // In multi-thread mode the shared context also gets the side count and duplex
                    // mode.
                    if (SystemVariables.IsMultiThreadFlow)
                    {
                        GlobalContext.Instance.Sides = flow.GlobalContext.Sides;
                        GlobalContext.Instance.Duplex = flow.GlobalContext.Duplex;
                    }
                    do
                    {
                        // Calls Abort once, on the first pass after a stop request. Later passes
                        // call RunOnce only for infinite input. The loop exits only when the flow
                        // reports IsScanning false.
                        if (isStopping && !aborted)
                        {
                            flow.Abort();
                            aborted = true;
                        }

                        if (!isStopping || infinite)
                        {
                            flow.RunOnce();
                        }
                    } while (flow.IsScanning);
                }
                catch (OperationCanceledException)
                {
                }
                catch (Exception ex)
                {
                    Send(Dispatcher, (ex is UserException) ?
                        ex : new Exception(LocalizeDictionary.GetString("ErrRunning") + flow.Name, ex));
                }


                // Ignore exception while scanning
                if (!isStopping || hasError)
                {
                    // End
                    try
                    {
                        GlobalContext.Instance.EndInError = hasError;
                        flow.End();
                    }
                    catch (Exception exception)
                    {
                        Send(Application.Current.Dispatcher, new Exception(LocalizeDictionary.GetString("ErrEnding") + flow.Name, exception));
                    }
                    finally
                    {
                        GlobalContext.Instance.EndInError = false;
                    }
                }

                // IsFreeing chooses a full Free or a context-only release after each input.
                if (context.IsFreeing)
                {
                    Free(flow);
                }
                else
                {
                    FreeContext(flow);
                }
            }
        }
        
        /// <summary>
        /// Same input-by-input run as ScanExecute, with these additions: counters are read before
        /// and written after each input, and the cancellation source is cancelled on errors.
        /// Rescans show page progress. Stop requests do not abort multi-thread flows.
        /// </summary>
        private void Execute(SydaDor.ExecutionContext context)
        {
            // In multi-thread mode the cache save before processing is skipped.
            if (!SystemVariables.IsMultiThreadFlow)
            {
                // Starting the processing
                Storage.Save(this.root, Project.Current.Cache);
            }

            // Execute the sequence
            GlobalContext.SharedSummary = new Summary();

            // Gets the parameter's value, or null when the project has no such parameter. While
            // scanning, the endorser text is taken from FastLink.PrintCode.
            FastLink.Initialize(Project.Current.Parameters.GetParameter("BOFICP")?.Value);
            if (GlobalContext.Instance.IsScanning)
            {
                GlobalContext.Instance.SetEndorserText(FastLink.PrintCode);
            }


            foreach (var input in context.Inputs)
            {
                var flow = context.Flow;

                var b = GlobalContext.AutoCreateDocument;
                GlobalContext.AutoCreateDocument = false;

                var begin = false;

                isRescanning = context.IsRescanning;

                var infinite = false;
                var isAborted = false;

                // Begin
                try
                {
                    begin = flow.Begin(context.Output);
                }
                catch (Exception ex)
                {
                    // Besides flagging the error, cancels _tokenSource unless it is already
                    // cancelled, before the exception is thrown on the UI thread.
                    hasError = true;
                    if (_tokenSource != null && !_tokenSource.IsCancellationRequested)
                    {
                        _tokenSource.Cancel();
                    }

                    Dispatcher.Invoke(DispatcherPriority.Send, new DispatcherOperationCallback(
                        a => { throw new Exception(LocalizeDictionary.GetString("ErrInitializing") + flow.Name, ex); }), null);
                }
                finally
                {
                    GlobalContext.AutoCreateDocument = b;
                }

                if (!begin)
                {
                    if (context.IsFreeing)
                    {
                        Free(flow);
                    }
                    else
                    {
                        FreeContext(flow);
                    }

                    // Flow returned false
                    return;
                }

                try
                {
                    // A failed Prepare still writes counters and saves the cache before returning.
                    if (!flow.Prepare(input, context.Output, context.InsertPoint, context.IsRescanning, context.IsAttaching, context.Operation))
                    {
                        EndAndRelease(flow, context.IsFreeing);
                        Project.Current.WriteCounters();
                        Storage.Save(this.root, Project.Current.Cache);
                        return;
                    }

                    flow.Context.Global.ResetExportFlag = GlobalContext.Instance.ResetExportFlag;

                    flow.Context.Global.ResetFeatureUsage();
                    var v = flow.Context.Global.Variables;

                    // First we must get counters 
                    Project.Current.GetCounters(ItemType.Batch, ref v);
                    Project.Current.GetCounters(ItemType.Document, ref v);
                    Project.Current.ReadSettingsCounter();

                    // Run
                    DisableStopScan = false;
                    flow.GlobalContext.Arrangement = default(Arrangement);

                    var infile = Project.Current.InputType.Settings as InputFileSettings;
                    if (infile != null)
                    {
                        flow.GlobalContext.Arrangement = infile.Arrangement;
                        flow.GlobalContext.MinSize = infile.MinSize;
                        flow.GlobalContext.MaxSize = infile.MaxSize;
                        flow.GlobalContext.Sides = infile.IsDuplex ? 2 : 1;
                        flow.GlobalContext.Duplex = infile.IsDuplex;
                        infile.Bitonal = Project.Current.BitonalInputFile;
                    }

                    // InputScan
                    InputScanSettings inputScan = Project.Current.InputType.Settings as InputScanSettings;
                    if (inputScan != null)
                    {
                        infinite = flow.IsInputScan;
                        flow.GlobalContext.Arrangement = inputScan.Arrangement;
                        flow.GlobalContext.MinSize = inputScan.MinSize;
                        flow.GlobalContext.MaxSize = inputScan.MaxSize;
                        flow.GlobalContext.Sides = inputScan.Duplex ? 2 : 1;
                        flow.GlobalContext.Duplex = !inputScan.ForceSimplex && inputScan.Duplex;
                        GlobalContext.Instance.Duplex = flow.GlobalContext.Duplex;
                        DisableStopScan =
                            (inputScan.ScannerCode.StartsWith("Canon", StringComparison.InvariantCultureIgnoreCase) ||
                             inputScan.ScannerCode.StartsWith("InoTec", StringComparison.InvariantCultureIgnoreCase)) &&
                            inputScan.Name.Equals("InputScan");
                    }

                    // InputScan32
                    InputScan32Settings inputScan32 = Project.Current.InputType.Settings as InputScan32Settings;
                    if (inputScan32 != null)
                    {
                        infinite = flow.IsInputScan;
                        flow.GlobalContext.Arrangement = inputScan32.Arrangement;
                        flow.GlobalContext.MinSize = inputScan32.MinSize;
                        flow.GlobalContext.MaxSize = inputScan32.MaxSize;
                        flow.GlobalContext.Sides = inputScan32.Duplex ? 2 : 1;
                        flow.GlobalContext.Duplex = !inputScan32.ForceSimplex && inputScan32.Duplex;
                        GlobalContext.Instance.Duplex = flow.GlobalContext.Duplex;
                        DisableStopScan =
                            (inputScan32.ScannerCode.StartsWith("Canon", StringComparison.InvariantCultureIgnoreCase) ||
                             inputScan32.ScannerCode.StartsWith("InoTec", StringComparison.InvariantCultureIgnoreCase)) &&
                            inputScan32.Name.Equals("InputScan32");
                    }

                    do
                    {
                        if (isRescanning)
                        {
                            // Shows the document file name and a 1-based page number. Example:
                            // GetPage() 0 is shown as page 1.
                            Progress.SetPageIndex(Path.GetFileName(flow.GetDocumentPath()), flow.GetPage() + 1);
                        }

                        if (isStopping && !isAborted)
                        {
                            if (!SystemVariables.IsMultiThreadFlow)
                            {
                                flow.Abort();
                                isAborted = true;
                            }
                        }

                        if (SystemVariables.IsMultiThreadFlow || !isStopping || infinite)
                        {
                            flow.RunOnce();
                        }

                        // Page thumbnails are refreshed after each step only outside export.
                        if (!GlobalContext.Instance.IsExporting)
                        {
                            flow.GlobalContext.Page?.InvalidateThumbnail();
                        }

                        if (IsProcessing)
                        {
                            // Synchronous UI call that shows the progress window only while
                            // processing is still active and not stopping or aborted. The pointer
                            // must also be over the main window.
                            Dispatcher.Invoke(() =>
                            {
                                if (IsProcessing && !isStopping && !isAborted)
                                {
                                    if (IsMouseOver == true)
                                    {
                                        if (IdrsProgressWindow.Instance.IsVisible == false)
                                        {
                                            IdrsProgressWindow.Instance.Show();
                                        }
                                    }
                                }
                            });
                        }
                    } while (flow.IsScanning);
                }
                catch (Exception ex)
                {
                    if (_tokenSource != null && !_tokenSource.IsCancellationRequested)
                    {
                        _tokenSource.Cancel();
                    }

                    // Cancels the token source, then sends UserException and ScannerException
                    // unwrapped and wraps any other error with the flow name.
                    if (ex is UserException || ex is ScannerException)
                        Send(Dispatcher, ex);
                    else
                        Send(Dispatcher, new Exception(LocalizeDictionary.GetString("ErrRunning") + flow.Name, ex));
                }

                // Ignore exception while scanning
                if (!isStopping || hasError)
                {
                    // End
                    try
                    {
                        GlobalContext.Instance.EndInError = hasError;
                        flow.End();
                    }
                    catch (Exception exception)
                    {
                        if (_tokenSource != null && !_tokenSource.IsCancellationRequested)
                        {
                            _tokenSource.Cancel();
                        }

                        Send(Application.Current.Dispatcher, new Exception(LocalizeDictionary.GetString("ErrEnding") + flow.Name, exception));
                    }
                    finally
                    {
                        GlobalContext.Instance.EndInError = false;
                    }
                }

                // Save counters value
                Project.Current.WriteCounters();

                if (context.IsFreeing)
                {
                    Free(flow);
                }
                else
                {
                    FreeContext(flow);
                }
            }

            // Final cache save after all inputs. Early returns above do not reach it.
            Storage.Save(this.root, Project.Current.Cache);
        }

        /// <summary>
        /// Used when Prepare fails. End errors are only logged, so the flow is always released.
        /// </summary>
        private static void EndAndRelease(IFlow flow, bool isFreeing)
        {
            try
            {
                flow.End();
            }
            catch (Exception ex)
            {
                Log.TraceException(ex);
            }

            if (isFreeing)
            {
                Free(flow);
            }
            else
            {
                FreeContext(flow);
            }
        }

        /// <summary>
        /// Flags the error, logs it, and breaks into an attached debugger. It then posts a callback
        /// that rethrows the exception on the given dispatcher's thread without waiting, and
        /// finally sets Next.ItemHelper.Locked to false.
        /// </summary>
        private void Send(Dispatcher dispatcher, Exception ex)
        {
            this.hasError = true;
            Log.TraceException(ex);
            if (System.Diagnostics.Debugger.IsAttached)
            {
                System.Diagnostics.Debugger.Break();
            }

            dispatcher.BeginInvoke(DispatcherPriority.Send, new DispatcherOperationCallback(
                        a => { throw ex; }), null);

            Next.ItemHelper.Locked = false;
        }

        /// <summary>
        /// Runs on the UI thread, marshalling itself with a synchronous Invoke. Names that are null
        /// or whitespace are ignored. Subscribers get first chance, and an exception they throw is
        /// stored on appEvent.Exception instead of propagating.
        /// </summary>
        public void SendEvent(AppEvent appEvent)
        {
            if (!CheckAccess())
            {
                // Queue the method in the UI Thread
                Dispatcher.Invoke(() => this.SendEvent(appEvent));

                return;
            }

            var name = appEvent.Name;

            if (string.IsNullOrWhiteSpace(name))
            {
                return;
            }

            var e = Event;
            if (e != null)
            {
                try
                {
                    e(appEvent);
                }
                catch (Exception ex)
                {
                    appEvent.Exception = ex;
                }
            }

            if (appEvent.IsHandled)
            {
                return;
            }

            // Built-in names are matched exactly and case-sensitively. Each built-in handler sets
            // IsHandled, except updateOperationStack and applyOperationStack.
            if (name.Equals("restart", StringComparison.InvariantCulture))
            {
                Restart(appEvent.Parameter as string);
                appEvent.IsHandled = true;
            }
            else if (name.Equals("login", StringComparison.InvariantCulture))
            {
                appEvent.Result = Show("Login");
                appEvent.IsHandled = true;
            }
            else if (name.Equals("yesno", StringComparison.InvariantCulture))
            {
                appEvent.Result = Show("Yes/No", button: eMessageBoxButton.YesNo);
                appEvent.IsHandled = true;
            }
            else if (name.Equals("message", StringComparison.InvariantCulture))
            {
                Show(appEvent.Parameter as string);
                appEvent.IsHandled = true;
            }
            else if (name.Equals("addImageOperations", StringComparison.InvariantCulture))
            {
                DesignerHelper.AddImageOperations(appEvent.Parameter as Settings);
                appEvent.IsHandled = true;

                // After new image operations are added, selection and viewer are reloaded only in
                // navigation mode.
                if (IsInNavigationMode)
                {
                    NodeSelection.Reload();
                    ImageViewer.Refresh();
                }
            }
            else if (name.Equals("updateOperationStack", StringComparison.InvariantCulture))
            {
                if (IsInNavigationMode)
                {
                    NodeSelection.Reload();
                    ImageViewer.Refresh();
                }
            }
            else if (name.Equals("applyOperationStack", StringComparison.InvariantCulture))
            {
                // Shows a cancellable progress window wired to OnCancel. It then runs Edit on a
                // new STA thread with above-normal priority and returns without waiting.
                IdrsProgressWindow.Show(LocalizeDictionary.GetString("Processing"), LocalizeDictionary.GetString("Preparing"), OnCancel, this, 100);
                // A new thread
                this.editThread = new Thread(Edit) { Name = "Edit", Priority = ThreadPriority.AboveNormal };
                this.editThread.SetApartmentState(ApartmentState.STA);
                this.editThread.Start();
            }
        }

        /// <summary>
        /// Applies the operation stack to every image child of each selected node. Each ImageChange
        /// is recorded before the image is changed, so undo can restore it. All changes go to
        /// UndoManager as one collection.
        /// </summary>
        private void Edit()
        {
            var col = new ChangeCollection();
            IdrsProgressWindow.Instance.Start(LocalizeDictionary.GetString("Processing"), (double)NodeSelection.Nodes.Count);

            var i = 0;
            foreach (var n in NodeSelection.Nodes)
            {
                foreach (var c in n.Children)
                {
                    var image = c.Item as IPSxCore.Image;
                    if (image == null)
                    {
                        continue;
                    }

                    var path = image.PathOnDisk;
                    col.Add(new ImageChange(image));

                    IPSxCore.Image.OperationStack.Apply(image, path);

                    image.Free();
                    image.Update();
                }

                // Progress counts nodes, not images, and is set before the counter increments.
                // Example: three nodes give a total of 3 and reported values 0, 1 and 2.
                IdrsProgressWindow.Instance.Set((double)i++);
            }

            UndoManager.Add(col);

            // Completion is posted to the UI thread without waiting.
            Dispatcher.BeginInvoke(new Action(OnFinishEdit));
        }

        /// <summary>
        /// Closes the progress window and resets the operation list once the edit thread is done.
        /// </summary>
        private void OnFinishEdit()
        {
            IdrsProgressWindow.Close();
            Operations.Reset();
        }

        /// <summary>
        /// Runs on the calling thread, unlike SendEvent, and logs each name. After subscribers,
        /// only "message" is handled here; Show marshals itself to the UI.
        /// </summary>
        public void PostEvent(AppEvent appEvent)
        {
            var name = appEvent.Name;
            if (string.IsNullOrWhiteSpace(name))
            {
                return;
            }

            Log.TraceInformation("PostEvent " + name);

            var e = Event;
            if (e != null)
            {
                try
                {
                    e(appEvent);
                }
                catch (Exception ex)
                {
                    appEvent.Exception = ex;
                }
            }

            if (appEvent.IsHandled)
            {
                return;
            }

            if (!name.Equals("message", StringComparison.InvariantCulture))
            {
                return;
            }

            Show(appEvent.Parameter as string);
            appEvent.IsHandled = true;
        }

        /// <summary>
        /// True while a project loads, a scan runs or an export thread exists.
        /// </summary>
        public bool InProgress()
        {
            return IsLoadingProject || IsScanning || IsExporting;
        }

        /// <summary>
        /// Marshals to the UI thread with a synchronous Invoke and returns its result. A null
        /// caption becomes the application name. Each result is kept in lastResult.
        /// </summary>
        public eMessageBoxResult Show(string message, string caption = null, eMessageBoxButton button = eMessageBoxButton.OK, eMessageBoxImage icon = eMessageBoxImage.Error, eMessageBoxResult defaultResult = eMessageBoxResult.None)
        {
            if (!CheckAccess())
            {
                return (eMessageBoxResult)Dispatcher.Invoke(() => { return Show(message, caption, button, icon, defaultResult); });
            }

            if (caption == null)
            {
                caption = SystemVariables.ApplicationName;
            }

            lastResult = CMessageBox.Show(message, caption, button, icon, defaultResult);
            return lastResult;
        }

        /// <summary>
        /// Shows the message through Show, which uses an OK button and error icon.
        /// </summary>
        public void ShowError(string message, string caption = null,
            MessageBoxButton button = MessageBoxButton.OK,
            MessageBoxImage icon = MessageBoxImage.Hand,
            MessageBoxResult defaultResult = MessageBoxResult.None)
        {
            Show(message, caption);
        }

        /// <summary>
        /// Tells plugins to abort, giving this window as the sender.
        /// </summary>
        private void SendAbort()
        {
            PluginManager.SendEvent(new AppEvent("abort", null) { Sender = this });
        }

        /// <summary>
        /// Stricter than InProgress: the progress window must also be absent or hidden.
        /// </summary>
        public bool IsReady()
        {
            return (IdrsProgressWindow.Instance == null || !IdrsProgressWindow.Instance.IsVisible) && !IsLoadingProject && !IsScanning && !IsExporting;
        }
    }
}
