/*
 * Runs the main window's event routing, scanning and batch image editing, moving work between
 * worker threads and the UI dispatcher. SendEvent and PostEvent first offer each event to the
 * Event subscribers, then handle a few event names themselves. A scan goes from Scanning on a
 * worker thread through Execute, which drives each input through a DataFlow: Begin, Prepare, a
 * RunOnce loop while the flow reports IsScanning, then End and Free. OnFinishScanning is then
 * posted to the dispatcher to finish the scan on the UI thread. The methods share the isStopping,
 * hasError, _captureBatches and _flow fields; OnCancel sets isStopping, which the loop in Execute
 * reads to abort the flow.
 */
using IPSx.Api;
using RenvaVel;
using IPSxCore;
using IPSxCore.Exceptions;
using IPSxDesigner;
using DraneTia;
using SydaDor;
using System.Windows.Controls.Ribbon;
using Next;
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using Engine = WPFLocalizeExtension.Engine;
namespace IPSxRibbon
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : RibbonWindow, IProgressListener, IApplication,IEventListener,INotifyPropertyChanged,  IHierarchicalDataClipBoardHost, IException
    {
        #region framework
        #region otherservices
        public bool IsExpress
        {
            get { return _isExpress; }
            private set
            {
                _isExpress = value;
                OnPropertyChanged("IsExpress");
            }
        }
        public bool IsFolder
        {
            get { return _isFolder; }
            private set
            {
                _isFolder = value;
                OnPropertyChanged("IsFolder");
            }
        }
        /// <summary>
        /// The setter pushes the flag to the fields UI, the global context and the operations tree.
        /// It also turns off dragging in the tree and the list for the whole scan.
        /// </summary>
        public bool IsScanning
        {
            get { return isScanning; }
            private set
            {
                isScanning = value;
                FieldsetUI.IsScanning = value;
                if (GlobalContext.Instance != null)
                    GlobalContext.Instance.IsScanning = value;
                if (operationsTree != null)
                    operationsTree.IsScanning = value;
                // && binds tighter than ||, so this reads (Cut && Paste) || Reorder. Reorder
                // permission alone therefore allows dragging whenever no scan is running.
                bool permission = this.CutPermission && this.PastePermission|| this.ReorderPermission;
                Tree.AllowDrag = !value && permission;
                List.AllowDrag = !value && permission;
                OnPropertyChanged("IsScanning");
            }
        }
        #endregion

        /// <summary>
        /// Callers on another thread are marshalled to the UI thread first. Subscribers to Event
        /// then see the event; if none marks it handled, a fixed set of names is handled here and
        /// sets Result and IsHandled on the event.
        /// </summary>
        public void SendEvent(AppEvent appEvent)
        {
            if (!CheckAccess())
            {
                // A "break" event sent while logs are hidden is posted with BeginInvoke, so the
                // calling thread does not wait. Every other event uses Invoke, which blocks until
                // the UI thread has run it, so the caller can read Result and IsHandled
                // afterwards.
                if (!SystemVariables.ShowLogs && appEvent.Name.Equals("break"))
                {
                    Dispatcher.BeginInvoke(new Action(() => { this.SendEvent(appEvent); }));
                    return;
                }
                Dispatcher.Invoke(new Action(() => { this.SendEvent(appEvent); }));
                return;
            }

            string eventName = appEvent.Name;
            if (string.IsNullOrWhiteSpace(eventName))
                return;

            // An exception thrown by a subscriber is stored on appEvent.Exception instead of being
            // rethrown, and the built-in handling below still runs.
            if (Event != null)
            {
                try
                {
                    Event(appEvent);
                }
                catch (Exception ex)
                {
                    appEvent.Exception = ex;
                }
            }

            if (appEvent.IsHandled)
                return;

            // Names are matched case-sensitively, so "Restart" would not match "restart" and would
            // fall through unhandled.
            if (eventName.Equals("restart", StringComparison.InvariantCulture))
            {
                Restart(appEvent.Parameter as string);
                appEvent.IsHandled = true;
                return;
            }

            if (eventName.Equals("login", StringComparison.InvariantCulture))
            {
                // Result receives the button the user chose in the message box.
                appEvent.Result = Show("Login", null, eMessageBoxButton.OK, eMessageBoxImage.Stop);
                appEvent.IsHandled = true;
                return;
            }

            if (eventName.Equals("yesno", StringComparison.InvariantCulture))
            {
                appEvent.Result = Show("Yes/No", null, eMessageBoxButton.YesNo, eMessageBoxImage.Stop);
                appEvent.IsHandled = true;
                return;
            }

            if (eventName.Equals("message", StringComparison.InvariantCulture))
            {
                Show(appEvent.Parameter as string, null, eMessageBoxButton.OK, eMessageBoxImage.Stop);
                appEvent.IsHandled = true;
                return;
            }

            if (eventName.Equals("addImageOperations", StringComparison.InvariantCulture))
            {
                DesignerHelper.AddImageOperations(appEvent.Parameter as Settings);
                appEvent.IsHandled = true;
                // In navigation mode, the selection is reloaded and the viewer refreshed so the
                // added operations show at once.
                if (IsInNavigationMode)
                {
                    NodeSelection.Reload();
                    ImageViewer.Refresh();
                }
                return;
            }

            // This branch refreshes the view but leaves IsHandled false.
            if (eventName.Equals("updateOperationStack", StringComparison.InvariantCulture))
            {
                if (IsInNavigationMode)
                {
                    NodeSelection.Reload();
                    ImageViewer.Refresh();
                }
                return;
            }

            if (eventName.Equals("applyOperationStack", StringComparison.InvariantCulture))
            {
                // OnCancel is passed as the cancel callback, so the progress window's cancel sets
                // isStopping and signals AbortEvent. The edit itself runs on editThread, and this
                // method returns without marking the event handled.
                IdrsProgressWindow.Show(Engine.LocalizeDictionary.GetString("Processing"),Engine.LocalizeDictionary.GetString("Preparing"), OnCancel, this,100, true, false);
                editThread = new System.Threading.Thread(Edit) { Name = "Edit", Priority = System.Threading.ThreadPriority.AboveNormal };
                
                editThread.SetApartmentState(ApartmentState.STA); //Needs to be pump messages     
                editThread.Start();
                return;
            }


           
        }

        /// <summary>
        /// Returns true while a project is loading, a scan is running or an export thread exists.
        /// IsReady below also requires the progress window to be hidden.
        /// </summary>
        public bool InProgress()
        {
            return IsLoadingProject || IsScanning || IsExporting;
        }
        /// <summary>
        /// Runs on editThread. It applies the shared operation stack to every image child of each
        /// selected node and records one ImageChange per image, then adds all changes to the undo
        /// manager as one collection. Progress counts selected nodes, not images: with 3 nodes of
        /// 10 images each, it is set to 0, 1 and 2 against a maximum of 3. OnFinishEdit is then
        /// posted back to the UI thread.
        /// </summary>
        private void Edit()
        {
            ChangeCollection changes = new ChangeCollection();
            IdrsProgressWindow.Instance.Start(Engine.LocalizeDictionary.GetString("Processing"), NodeSelection.Nodes.Count);
            int i = 0;
            foreach (Node node in NodeSelection.Nodes)
            {
                foreach (Node child in node.Children)
                {
                    if (child.Item is IPSxCore.Image image)
                    {
                        string pathOnDisk = image.PathOnDisk;
                        // The change is added before Apply runs, and Free and Update are called
                        // after it, for each image.
                        changes.Add(new ImageChange(image, null));
                        IPSxCore.Image.OperationStack.Apply(image, pathOnDisk);
                        image.Free();
                        image.Update();
                    }
                }
                IdrsProgressWindow.Instance.Set(i++);
            }
            UndoManager.Add(changes);
            Dispatcher.BeginInvoke(new Action(OnFinishEdit));
        }
        /// <summary>
        /// Runs on the UI thread after Edit: it closes the progress window and resets the
        /// operations.
        /// </summary>
        private void OnFinishEdit()
        {
            IdrsProgressWindow.Close();
            Operations.Reset();

        }
        /// <summary>
        /// Works like SendEvent without thread marshalling. It also logs the event name, and its
        /// only built-in name is "message".
        /// </summary>
        public void PostEvent(AppEvent appEvent)
        {
            string eventName = appEvent.Name;
            if (string.IsNullOrWhiteSpace(eventName))
                return;

            Log.TraceInformation("PostEvent "+eventName);

            if (Event != null)
            {
                try
                {
                    Event(appEvent);
                }
                catch (Exception ex)
                {
                    appEvent.Exception = ex;
                }
            }

            if (appEvent.IsHandled)
                return;

            if (!eventName.Equals("message", StringComparison.InvariantCulture))
                return;

            Show(appEvent.Parameter as string, null, eMessageBoxButton.OK, eMessageBoxImage.Stop);
            appEvent.IsHandled = true;

        }
        /// <summary>
        /// From a worker thread, the call is re-run synchronously on the UI thread, which stores
        /// its answer in lastResult; that field is then returned to the caller. A null caption is
        /// replaced with the application name.
        /// </summary>
        public eMessageBoxResult Show(string message, string caption = null, eMessageBoxButton button = eMessageBoxButton.OK, eMessageBoxImage icon = eMessageBoxImage.Stop, eMessageBoxResult defaultResult = eMessageBoxResult.None)
        {
            if (!CheckAccess())
            {
                Dispatcher.Invoke(() => Show(message, caption, button, icon, defaultResult));
                return this.lastResult;
            }
            if (caption == null)
                caption = SystemVariables.ApplicationName;
            lastResult = CMessageBox.Show(message, caption, button, icon, defaultResult);
            return lastResult;
        }


        public void ShowError(string message, string caption = null, MessageBoxButton button = MessageBoxButton.OK, MessageBoxImage icon = MessageBoxImage.Stop, MessageBoxResult defaultResult = MessageBoxResult.None)
        {
            Show(message, caption, eMessageBoxButton.OK, eMessageBoxImage.Stop);
        }


        /// <summary>
        /// Broadcasts an "abort" event to the plugins, with this window as the sender.
        /// </summary>
        void SendAbort()
        {
            AppEvent appEvent = new AppEvent("abort");
            appEvent.Sender = this;
            PluginManager.SendEvent(appEvent);
        }

        /// <summary>
        /// The isStopping guard makes repeated cancel requests signal only once. The flag stays set
        /// and is read by the scan loop in Execute.
        /// </summary>
        void OnCancel()
        {
            if (isStopping)
                return;
            isStopping = true;
            AbortEvent.Set();
            SendAbort();
            IdrsProgressWindow.Close();
        }
        public bool IsReady()
        {
            if (IdrsProgressWindow.Instance != null && IdrsProgressWindow.Instance.IsVisible)
                return false;
            return !IsLoadingProject && !IsScanning && !IsExporting;
        }
        #endregion
        #region ipsservices
       

        /// <summary>
        /// Execute resets this to false for each input. It sets it to true only for scanner
        /// settings that match the rules given there.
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
        public ImageSource ScanIcon
        {
            get { return _scanIcon; }
            private set { _scanIcon = value; }
        }
        public bool ShowProcessGear
        {
            get
            {
                return _showProcessGear;
            }
            private set
            {
                _showProcessGear = value;
                OnPropertyChanged("ShowProcessGear");
            }
        }

        /// <summary>
        /// Derived from processThread, so exporting lasts exactly as long as that thread field is
        /// non-null.
        /// </summary>
        public bool IsExporting
        {
            get
            {
                return processThread != null;
            }
        }
        /// <summary>
        /// If the options name a different project, the current one is saved and closed, and the
        /// named project is loaded with a copy of the options in cmdOptions. Otherwise, and only
        /// when no scan or processing is running, it switches to the navigator, optionally creates
        /// a batch and a document, and scans.
        /// </summary>
        private void OnScanningButton(AutomaticOptions options)
        {
            if (SydaDor.Project.Current == null)
            {
                return;
            }
            if (!string.IsNullOrEmpty(options.ProjectName) && !options.ProjectName.Equals(SydaDor.Project.Current.Properties.Name, StringComparison.CurrentCultureIgnoreCase))
            {
                int waitCount = 0;
                SaveProject(SydaDor.Project.Current);
                // Waits for configuration to finish, bounded at 500 passes of 10 ms, which is
                // about 5 seconds.
                while (this.isScanConfiguring && waitCount < 500)
                {
                    Thread.Sleep(10);
                    waitCount++;
                }
                CloseProject(true);
                // FirstOrDefault yields null when no managed project has exactly this name.
                SydaDor.ManagedProjectTO project = AllProjects.ToArray().FirstOrDefault(m => string.Equals(m.Name, options.ProjectName));
                if (cmdOptions == null)
                    cmdOptions = new AutomaticOptions();
                // The request is copied into cmdOptions before the project is loaded; cmdOptions
                // is created on first use.
                cmdOptions.Copy(options);
                OnLoadingProject(project);
                return;
            }
            if (!IsScanning && !IsProcessing)
            {
                this.SetState(MainWindowState.Navigator);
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
                    // The project's input type is saved here and restored after Scan returns, so a
                    // folder import only replaces it for this call.
                    SydaDor.InputType scanningInputCMD = SydaDor.Project.Current.InputType;
                    if (!string.IsNullOrEmpty(options.FromFolder))
                    {
                        SydaDor.Project.Current.InputType = new SydaDor.InputType("InputFile", "IRIScanPro5InputFile", "IRIScanPro5InputFile");
                        InputFileSettings setting = SydaDor.Project.Current.InputType.Settings as InputFileSettings;
                        setting.DeleteAfter = true;
                        setting.IsInteractive = false;
                        setting.Sorting = SortMode.ByTime;
                        // The folder path is wrapped in quotes to form the path expression; for
                        // example, C:\In becomes "C:\In". The settings set above delete files
                        // after import, skip interaction and sort by time.
                        setting.Filepath.Expression = "\"" + options.FromFolder + "\"";
                    }
                    Scan();
                    // The options are cleared after the scan so the same request is not acted on
                    // again.
                    options.Clear();
                    SydaDor.Project.Current.InputType = scanningInputCMD;
                }
            }
        }
        
        /// <summary>
        /// Forwards to the core script context and does nothing when that context is null.
        /// </summary>
        static void SendEvent(ScriptEventArg arg)
        {
            if (Core.Context == null)
                return;
            Core.Context.SendEvent(arg);
        }
        static void SendEvent(ScriptEvent eventType)
        {
            SendEvent(new ScriptEventArg() { eventType = eventType });
        }
        /// <summary>
        /// Worker-thread entry for a scan. It seeds _captureBatches with the batch of the selected
        /// item, delays node collection notifications, and runs Execute. The finally block restores
        /// notifications, stops the scanning context and posts OnFinishScanning, so finishing runs
        /// even when Execute throws.
        /// </summary>
        private void Scanning(object context)
        {
            SendEvent(ScriptEvent.OnStartingScan);
            GlobalContext.SendEvent("StartScanning");
            ScanningContext scanningContext = Node.NewScanningContext();
            hasError = false;
            try
            {
                _captureBatches.Clear();
                if (SelectedItem != null)
                { 
                    Batch batch = SelectedItem.GetBatch();
                    if (batch != null)
                    {
                        _captureBatches.Add(batch.Node);
                    }
                }
                // IsDelayed is static, so it affects every ObservableCollectionEx2<Node>. That is
                // why it is reset in finally.
                ObservableCollectionEx2<Node>.IsDelayed = true;
                GlobalContext.Instance.IsExporting = false;
                Execute(context as SydaDor.ExecutionContext);
            }
            finally
            {
                ObservableCollectionEx2<Node>.IsDelayed = false;
                scanningContext.Stop();
                Dispatcher.BeginInvoke(new Action(OnFinishScanning));
            }
        }
        /// <summary>
        /// Handles node notifications from any thread. Inserted pages and images are dropped while
        /// scanning; other inserts during a scan refresh the parent, record batches and scroll to
        /// the node. Updated and Focus act only when not scanning and not closing, and Listing
        /// shows pages only during a scan.
        /// </summary>
        void OnNodeEvent(object sender, NodeEventArgs args)
        {
            Node node = args.Node;
            if (node == null)
                return;
            // This filter runs before the thread check, so ignored inserts never cost a trip to
            // the dispatcher.
            if (args.Event == NodeEvent.Inserted)
            {
                if (IsScanning)
                {
                    if (node.Type == ItemType.Page || node.Type == ItemType.Image)
                        return;
                }
            }
            if (!Dispatcher.CheckAccess())
            {
                // In fast mode the handler is posted and the sending thread continues at once.
                // Otherwise Invoke blocks the sender until the UI thread has handled the node.
                if (SystemVariables.FastMode)
                    Dispatcher.BeginInvoke(new Action<object, NodeEventArgs>(OnNodeEvent), sender, args);
                else
                    Dispatcher.Invoke(new Action<object, NodeEventArgs>(OnNodeEvent), sender, args);
                return;
            }
            if (args.Event == NodeEvent.Inserted)
            {
                if (IsScanning)
                {
                    isRefreshing = true;
                    node.NotifyParentCollectionChanged();
                    isRefreshing = false;
                    if (node.Type == ItemType.Batch)
                    {
                        // Compares by reference, so the batch already added from the selection in
                        // Scanning is not added twice.
                        if (!_captureBatches.Any(n => node == n))
                        {
                            _captureBatches.Add(node);
                        }
                        ManagedProjectServiceFacade.UpdateManagedProjectBatch(node);
                    }
                    Show(node, true, true, false, false);
                    BringIntoView(node);
                    return;
                }
            }
            else if (args.Event == NodeEvent.Updated)
            {
                if ((!IsScanning) && !_isClosing)
                {
                    Goto(node, true);
                    return;
                }
            }
            else if (args.Event == NodeEvent.Focus)
            {
                if ((!IsScanning) && !_isClosing)
                {
                    Show(node, false, true, true, true);
                    return;
                }
            }
            else if (args.Event == NodeEvent.Listing)
            {
                if (IsScanning)
                {
                    if (node.Type == ItemType.Page)
                    {
                        Show(node, true, true, false, false);
                        BringIntoView(node);
                    }
                }
            }
        }
        void BringIntoView(Node node)
        {
            this.Tree.BringIntoView(node.Item);
            this.List.BringIntoView(node.Item);
        }
        /// <summary>
        /// Releases only the flow's context and logs any failure, so a release error never leaves
        /// Execute. Unlike Free, it does not check for a null flow.
        /// </summary>
        static void FreeContext(DataFlow flow)
        {
            try
            {
                flow.FreeContext(false);
            }
            catch (Exception ex)
            {
                Log.TraceException(ex);
            }
        }

        static void Free(DataFlow flow)
        {
            if (flow == null)
                return;
            try
            {
                flow.Free(false);
            }
            catch (Exception ex)
            {
                Log.TraceException(ex);
            }
        }

        /// <summary>
        /// Saves the tree and starts a new shared summary. After FastLink initializes, each input
        /// goes through Begin, Prepare, setup of the global context, a RunOnce loop, End, counter
        /// writing and release. The tree is saved again only when every input gets through Begin
        /// and Prepare.
        /// </summary>
        private void Execute(SydaDor.ExecutionContext context)
        {
            Storage.Save(root, SydaDor.Project.Current.Cache);
            GlobalContext.SharedSummary = new Summary();

            try
            {
                FastLink.Initialize(SydaDor.Project.Current.Parameters.GetParameter("BOFICP")?.Value);
                if (GlobalContext.Instance.IsScanning)
                    GlobalContext.Instance.SetEndorserText(FastLink.PrintCode);
            }
            catch (Exception exp)
            {
               
                hasError = true;
                // The error is raised inside a dispatcher callback so it appears on the UI thread,
                // wrapping the original exception. Execute then returns before any input runs.
                Dispatcher.Invoke(DispatcherPriority.Send, new DispatcherOperationCallback(delegate { throw new Exception(Engine.LocalizeDictionary.GetString("ErrInitializing") + "Fastlink", exp); }), null);

                return;
            }

            foreach (Node input in context.Inputs)
            {
                DataFlow flow = context.Flow;
                bool autoDoc = GlobalContext.AutoCreateDocument;
                // AutoCreateDocument is off only while Begin runs. The finally block restores it
                // even when Begin throws.
                GlobalContext.AutoCreateDocument = false;
                bool success = false;
                isRescanning = context.IsRescanning;
                bool inputScan = false;
                try
                {
                    success = flow.Begin(context.Output);
                }
                catch (Exception exp)
                {
                    hasError = true;
                    Dispatcher.Invoke(DispatcherPriority.Send, new DispatcherOperationCallback(delegate { throw new Exception(Engine.LocalizeDictionary.GetString("ErrInitializing") + flow.Name, exp); }), null);
                }
                finally
                {
                    GlobalContext.AutoCreateDocument = autoDoc;
                }

                // When Begin returns false or throws, the flow is released according to IsFreeing
                // and Execute returns, skipping the remaining inputs and the final save.
                if (!success)
                {
                    if (context.IsFreeing)
                        Free(flow);
                    else
                        FreeContext(flow);
                    return;
                }
                bool isAborted = false;
                bool freeing = context.IsFreeing;
                try
                {
                    // A failed Prepare ends the flow, writes the counters, frees the flow and saves
                    // the tree before returning.
                    if (!flow.Prepare(input, context.Output, context.InsertPoint, context.IsRescanning, context.IsAttaching, context.Operation))
                    {
                        try
                        {
                            flow.End();
                        }
                        catch (Exception exp)
                        {
                            Log.TraceException(exp);
                        }
                        SydaDor.Project.Current.WriteCounters();
                        if (freeing)
                            Free(flow);
                        else
                            FreeContext(flow);
                        Storage.Save(root, SydaDor.Project.Current.Cache);
                        return;
                    }

                    flow.Context.Global.ResetExportFlag = GlobalContext.Instance.ResetExportFlag;
                    flow.Context.Global.ResetFeatureUsage();

                    // Batch and document counters are loaded into the flow's global variables
                    // before the settings counters are read.
                    var variables = flow.Context.Global.Variables;
                    SydaDor.Project.Current.GetCounters(ItemType.Batch, ref variables);
                    SydaDor.Project.Current.GetCounters(ItemType.Document, ref variables);
                    SydaDor.Project.Current.ReadSettingsCounter();//Now that variables can be resetted
                    DisableStopScan = false;
                    // Portrait is the default; it stays in effect when the input settings are
                    // neither file nor scan settings.
                    flow.GlobalContext.Arrangement = Arrangement.Portrait;
                    InputFileSettings fileSettings = SydaDor.Project.Current.InputType.Settings as InputFileSettings;
                    if (fileSettings != null)
                    {
                        flow.GlobalContext.Arrangement = fileSettings.Arrangement;
                        flow.GlobalContext.MinSize = fileSettings.MinSize;
                        flow.GlobalContext.MaxSize = fileSettings.MaxSize;
                        // A duplex file input gives 2 sides, and a simplex one gives 1.
                        flow.GlobalContext.Sides = fileSettings.IsDuplex ? 2 : 1;
                        flow.GlobalContext.Duplex = fileSettings.IsDuplex;
                        fileSettings.Bitonal = SydaDor.Project.Current.BitonalInputFile;
                    }
                    InputScanSettings scanSettings = SydaDor.Project.Current.InputType.Settings as InputScanSettings;
                    if (scanSettings != null)
                    {
                        inputScan = flow.IsInputScan;
                        flow.GlobalContext.Arrangement = scanSettings.Arrangement;
                        flow.GlobalContext.MinSize = scanSettings.MinSize;
                        flow.GlobalContext.MaxSize = scanSettings.MaxSize;
                        flow.GlobalContext.Sides = scanSettings.Duplex ? 2 : 1;
                        // ForceSimplex clears Duplex but not Sides. With Duplex true and
                        // ForceSimplex true, Sides is 2 and Duplex is false.
                        flow.GlobalContext.Duplex = !scanSettings.ForceSimplex && scanSettings.Duplex;
                        GlobalContext.Instance.Duplex = flow.GlobalContext.Duplex;
                        // True only when the scanner code starts with either prefix (ignoring
                        // case) and the settings are named "InputScan".
                        DisableStopScan = (scanSettings.ScannerCode.StartsWith("Canon", StringComparison.InvariantCultureIgnoreCase) ||
                                            scanSettings.ScannerCode.StartsWith("InoTec", StringComparison.InvariantCultureIgnoreCase)) && scanSettings.Name.Equals("InputScan");
                    }

                    // The body runs at least once and repeats while the flow reports IsScanning.
                    // During a rescan the page shown is one-based, so page 0 appears as 1.
                    do
                    {
                        if (isRescanning)
                        {
                            Progress.SetPageIndex(Path.GetFileName(flow.GetDocumentPath()), flow.GetPage() + 1);
                        }

                        // isStopping stays set across passes; isAborted makes sure Abort is called
                        // only once per input.
                        if (isStopping && !isAborted)
                        {
                            flow.Abort();
                            isAborted = true;
                        }

                        // After a stop, only a scan input keeps stepping the flow until it stops
                        // scanning.
                        if (!isStopping || inputScan)
                            flow.RunOnce();

                        if (!GlobalContext.Instance.IsExporting)
                            flow.GlobalContext.Page?.InvalidateThumbnail();

                        // Invoke makes the worker wait for the UI on every pass. The progress
                        // window reopens only while processing, not stopping and not aborted, with
                        // the mouse over the window and the progress window hidden.
                        Dispatcher.Invoke(new Action(delegate
                        {
                            if (IsProcessing && (!isStopping) && (!isAborted) && IsMouseOver && !IdrsProgressWindow.Instance.IsVisible)
                            {
                                IdrsProgressWindow.Instance.Show();
                            }

                        }));
                    }
                    while (flow.IsScanning);
                }
                catch (Exception exp)
                {
                    // A UserException is passed on as it is; other exceptions are wrapped with a
                    // localized running error and the flow name. Send also sets hasError.
                    Send(Dispatcher, exp is UserException ? exp : new Exception(Engine.LocalizeDictionary.GetString("ErrRunning") + flow.Name, exp));
                }

                // End is skipped after a clean stop but still runs when an error occurred.
                // EndInError is true only for the duration of End.
                if (!isStopping || hasError)
                {
                    try
                    {
                        GlobalContext.Instance.EndInError = hasError;
                        flow.End();
                    }
                    catch (Exception exp)
                    {
                        Send(System.Windows.Application.Current.Dispatcher, new Exception(Engine.LocalizeDictionary.GetString("ErrEnding") + flow.Name, exp));
                    }
                    finally
                    {
                        GlobalContext.Instance.EndInError = false;
                    }
                }
                // Counters are written and the flow released for every input that got past Begin,
                // whether it ended or failed.
                SydaDor.Project.Current.WriteCounters();
                if (freeing)
                    Free(flow);
                else
                    FreeContext(flow);

            }
            Storage.Save(root, SydaDor.Project.Current.Cache);
        }
        /// <summary>
        /// Sets hasError, logs the exception and breaks into an attached debugger. It then posts
        /// the exception to be thrown on the dispatcher without waiting, and unlocks ItemHelper.
        /// </summary>
        private void Send(Dispatcher dispatcher, Exception ex)
        {
            hasError = true;
            Log.TraceException(ex);
            if (System.Diagnostics.Debugger.IsAttached)
                System.Diagnostics.Debugger.Break();
            dispatcher.BeginInvoke(DispatcherPriority.Send, new DispatcherOperationCallback(delegate { throw ex; }), null);
            ItemHelper.Locked = false;
        }

        /// <summary>
        /// Runs on the UI thread after each scan. It writes the scanning report, then either trims
        /// or merges the flow's variables. It also forwards captured managed batches, shows
        /// summaries or the learning wizard, clears scan state and may start an automatic export.
        /// </summary>
        private void OnFinishScanning()
        {
            _flow.GlobalContext?.GenerateReport(SydaDor.Project.Current.Path + "\\scanning.html");
            if (SydaDor.Project.Current.ResetVariables)
            {
                // ToList copies the keys, so entries can be removed during the loop.
                foreach (string key in GlobalContext.Instance.Variables.Keys.ToList())
                {
                    if (key.StartsWith("Image.") || key.StartsWith("Document.GUID"))
                        GlobalContext.Instance.Variables.Remove(key);
                }
            }
            else
            {
                GlobalContext.Instance.Variables.Add(_flow.GlobalContext?.Variables);
                
            }
            // Removes per-image keys such as "Image.1.Image" (length 13). The length check
            // excludes "Image.Image", which is 11 characters and both starts with "Image." and
            // ends with ".Image".
            foreach (string key in GlobalContext.Instance.Variables.Keys.Where(x => x.StartsWith("Image.") && x.EndsWith(".Image") && x.Length > 11).ToList())
            {
                GlobalContext.Instance.Variables.Remove(key);
            }
            this.Tree.Update();
            this.List.Update();
            Field.IsIgnoringValidation = false;
            FieldsetUI.IsInputDisabled = false;
            if (doPause)
                countDownControl.OnFinishScanning();

            scanThread = null;
            Speedo.Stop();
            scanThread = null;
            // A batch is forwarded only when its current activity is capture, after its image
            // count is set. It is then reserved for the current user when the next activity is
            // manual and authorized.
            foreach (var node in _captureBatches)
            {
                 ManagedBatch batch = GetManagedBatch(node);
                 if (batch != null)
                 {
                     Activity currentActivity = batch.CurrentActivity;
                     Activity nextActivity = batch.NextActivity;
                     if (currentActivity.IsCapture)
                     {
                         batch.ImageCount = node.CountExternalFiles();
                         ManagedProjectServiceFacade.UpdateManagedBatch(batch, ActivityStatus.Forwarded, ProjectManager.CurrentUser.Id, Engine.LocalizeDictionary.GetString("Finish"), false);
                         if (nextActivity != null && nextActivity.IsManual && nextActivity.IsAuthorized)
                         {
                             ManagedProjectServiceFacade.UpdateManagedBatch(batch, ActivityStatus.Reserved, ProjectManager.CurrentUser.Id, "", true);
                         }
                     }
                 }
            }

            // The list is cleared here and also at the start of Scanning, so each scan tracks only
            // its own batches.
            _captureBatches.Clear();
            CommandManager.InvalidateRequerySuggested();

            if (_flow.Summary != null)
            {
                UserSettings.Current.AddScannedPages(_flow.Summary.ScannedPages);
                if (_flow.Summary.Skipped > 0)
                {
                    string message = string.Format(Engine.LocalizeDictionary.GetString("SkippedImages"), _flow.Summary.Skipped);
                    CMessageBox.Show(this, message, Engine.LocalizeDictionary.GetString("Warning"), eMessageBoxButton.OK, eMessageBoxImage.Warning);
                }
            }
            var project = SydaDor.Project.Current;
            bool process = false;
            if (project != null)
            {
                // The learning wizard runs instead of the summary, and the flag is cleared so it
                // runs only once. In that branch, process stays false, so no automatic export
                // follows.
                if (project.AutoLearning)
                {
                    AutoLearningContext context = new AutoLearningContext(_flow.Summary, root);
                    WizardControl wizard = new WizardControl(context);
                    if (wizard.HasPages)
                    {
                        wizard.ShowDialog(640, 540);
                    }
                    project.AutoLearning = false;
                }
                else if (_flow.Summary != null)
                {
                    // Export is allowed only when this scan produced at least one page.
                    process = _flow.Summary.PageCount > 0;
                    if (project.ShowScanSummary)
                        SummaryControl.ShowDialog(_flow.Summary, this);
                }
                project.ClearFlows(0);
            }

            // IsScanning is cleared only after the dialogs close, which also turns dragging back
            // on through its setter.
            IsScanning = false;
            btnDesigner.IsEnabled = true;
            if (_flow.GlobalContext != null)
            {
                _flow.GlobalContext.IsCancelling = false;
            }
            processingFlow = null;
            _flow = null;
            UpdateInputs();
            if (process && SydaDor.Project.Current != null && SydaDor.Project.Current.AutoProcess)
            {
                ExportAll();
            }
            SendEvent(ScriptEvent.OnEndingScan);
            // Depending on FieldsPanelRefresh, either the selected item is fully shown again or
            // only the details are updated.
            if (!SystemVariables.FieldsPanelRefresh)
            {
                this.Show(this.SelectedItem, false, true, true, true);
            }
            else
            {
                UpdateDetails();
            }
            Fields0?.Refresh();
            Fields1?.Refresh();
            Fields2?.Refresh();
            if (SydaDor.Project.Current.AutoSelectInvalid)
                FocusInvalidNodeField(this.SelectedItem);

            // Commands are re-queried again now that IsScanning is false and the flow fields are
            // cleared.
            CommandManager.InvalidateRequerySuggested();
            CleanTemporaryScanFolder();
        }

        /// <summary>
        /// The countdown control is created once and reinitialized on each call, with the scan
        /// settings and Scan as its callback. It is then shown through the dispatcher.
        /// </summary>
        private void ShowCountDownWindow()
        {
            if (countDownControl == null)
                countDownControl = CountDownControl.InitDialog("", null);
            countDownControl.Init(scanSettings, new CountDownControl.OnScan(Scan));
            Dispatcher.Invoke(DispatcherPriority.Normal, new Action(CountDownControl.Show));
        }

        /// <summary>
        /// Generates the data flow for the given files, with null passed through unchanged. It
        /// returns false after a message when no project is loaded, or after showing errors when
        /// generation reports any.
        /// </summary>
        bool Compile(string[] files = null)
        {

            var project = SydaDor.Project.Current;
            if (project == null)
            {
                MessageBox.Show(Engine.LocalizeDictionary.GetString("LoadProject"));
                return false;
            }
            project.GenerateDataFlow(files);
            if (project.Errors.Any())
            {
                SummaryControl.ShowErrors(project, this);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Parameterless form of Scan; it is also the shape passed to the countdown control as its
        /// scan callback.
        /// </summary>
        void Scan()
        {
            Scan(false);
        }
        #endregion
    }
}
