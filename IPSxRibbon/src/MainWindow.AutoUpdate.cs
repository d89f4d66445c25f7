/*
 * Supplies the ribbon's node-editing commands and a background update loop for the main window.
 * Each edit (split, merge, collate, reorder, sort, swap) pairs a CanExecute check with an Executed
 * handler, which records a change in UndoManager and refreshes the views through UpdateViews. A
 * thread named "Update" runs AutoUpdate and is driven by wait handles: _autoUpdate stops it,
 * _dataUpdate turns data passes on, _dataUpdateDone confirms a pass has ended, and
 * _doProjectNavigatorUpdate picks navigator mode or scan/design mode. StartDataUpdate and
 * StopDataUpdate take turns through the _lockUpdateData semaphore. UI work from the thread is
 * queued on the Dispatcher.
 */
using System.Windows.Controls.Ribbon;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;
using System.Windows.Input;
using IPSxDesigner;
using DraneTia;
using IPSxCore;
using NorbeTo;
using System.Diagnostics;
using System.Collections.Generic;
using System.Threading;
using System.Collections.ObjectModel;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using RenvaVel;
using SydaDor;
using WPFLocalizeExtension.Engine;
using System.Windows.Threading;
using System.Windows.Shapes;
using IPSx.Api;
using System.Runtime.CompilerServices;
using System.Security.Principal;
using System.Reflection;
using Path = System.IO.Path;
using CheckBox = System.Windows.Controls.CheckBox;
using ListView = IPSxDesigner.ListView;
using TabControl = IPSxDesigner.TabControl;
using TreeView = IPSxDesigner.TreeView;
using IPSxRibbon.Classes;
using static IPSxRibbon.Classes.Enumerations;
using Next;

namespace IPSxRibbon {
  /// <summary>
  /// Logique d'interaction pour MainWindow.xaml
  /// </summary>
  public partial class MainWindow : RibbonWindow, IProgressListener, IApplication, IEventListener, INotifyPropertyChanged, IHierarchicalDataClipBoardHost, IException {

    /// <summary>
    /// Splits the model at the first selected node. ItemHelper.Locked is set around the change and
    /// cleared before UpdateViews, so the refresh runs unlocked. When the node is neither a sheet
    /// nor a folder, nothing is recorded, but the views still refresh.
    /// </summary>
    void OnSeparate(object sender, ExecutedRoutedEventArgs e) {
      var nodes = SelectedItems.ToList();
      if (!nodes.Any()) {
        return;
      }
      ItemHelper.Locked = true;
      // Only the first selected node picks the split point. Other selected nodes are ignored.
      var parent = nodes.First();
      // A selected image is split at its page (the model's Sheet), so the document splits there.
      if (parent.Type == ItemType.KELine) {
        parent = parent.RealParent;
      }
      if (parent.Type == ItemType.Sheet) {
        UndoManager.Add(new SplitChange(parent, null));
        Show(parent, false, false, false, true);
      }
      else if (parent.Type == ItemType.Folder) {
        // Need to set the delayed flag to avoid the multiple expand
        // when the split is applied
        ObservableCollectionEx2<Node>.IsDelayed = true;
        // After a folder split, Goto moves to the folder and its parent is expanded while the
        // delayed flag is still set. The flag is reset only after the expand.
        UndoManager.Add(new SplitChange(parent, null));
        Goto(parent, true);
        parent.Parent.IsExpanded = true;
        ObservableCollectionEx2<Node>.IsDelayed = false;
      }
      ItemHelper.Locked = false;
      UpdateViews();
    }



    /// <summary>
    /// Command buttons carry their node as DataContext. This returns null for a null element or for
    /// a DataContext that is not a Node, and every caller treats null as nothing to do.
    /// </summary>
    static Node GetNode(FrameworkElement button) {
      if (button == null) {
        return null;
      }
      return button.DataContext as Node;
    }

    /// <summary>
    /// Tree and List refresh only in Designer state, while the details panel and command requery
    /// run in every state. InvalidateRequerySuggested makes WPF call the CanXxx handlers again, so
    /// button enablement follows the changed model.
    /// </summary>
    void UpdateViews() {
      if (_state == MainWindowState.Designer) {
        Tree.Update();
        List.Update();
      }
      UpdateDetails();
      CommandManager.InvalidateRequerySuggested();
    }
    private void UpdateDetails() {
      this.rbnDetails.IsChecked = Project.Current != null && Project.Current.ShowDetails;
      // The panel is visible only when three things hold: Designer state, the details toggle
      // checked, and at least one node selected. With no current project the toggle is unchecked,
      // so the panel hides.
      Details.Visibility = boolToVisibility(_state == MainWindowState.Designer && this.rbnDetails.IsChecked == true && NodeSelection.GetNodes().Count > 0);
    }

    /// <summary>
    /// Binds three field panels to entries 2, 3 and 4 of the node's real-ancestor list. This is
    /// skipped while scanning unless FieldsPanelRefresh is set. With no argument it falls back to
    /// SelectedItem, and it returns when that is null too.
    /// </summary>
    void UpdateFields(Node node = null) {
      if (GlobalContext.Instance.IsScanning && !SystemVariables.FieldsPanelRefresh) {
        return;
      }
      if (node == null) {
        node = SelectedItem;
      }
      if (node == null) {
        return;
      }
      List<Node> ancestors = node.GetRealAncestors();
      // Padding makes indices 2 to 4 valid. For example, a list of 3 becomes [a0, a1, a2, null,
      // null], so Fields0 gets a2 while Fields1 and Fields2 get null.
      while (ancestors.Count < 5) {
        // completer le tableau au minimum a 5 colonnes pour le whereis
        ancestors.Add(null);
      }
      // The check is by reference. A panel already showing this exact node is only validated; a
      // different node, or null, is rebound with Set.
      if (object.ReferenceEquals(Fields0.Node, ancestors[2])) {
        Fields0.Validate();
      }
      else {
        Fields0.Set(ancestors[2]);
      }
      if (Object.ReferenceEquals(Fields1.Node, ancestors[3])) {
        Fields1.Validate();
      }
      else {
        Fields1.Set(ancestors[3]);
      }
      if (Object.ReferenceEquals(Fields2.Node, ancestors[4])) {
        Fields2.Validate();
      }
      else {
        Fields2.Set(ancestors[4]);
      }
    }

    /// <summary>
    /// Enabled only for a node that is not moving and is not the last one. OnSeparateHere splits at
    /// the next sibling, which the last node lacks. Returning early leaves CanExecute at its
    /// default false.
    /// </summary>
    void CanSeparateHere(object sender, CanExecuteRoutedEventArgs e) {
      if (!IsReady() || !this.SplitPermission) {
        return;
      }
      var node = GetNode(e.OriginalSource as Button);
      if (node == null) {
        return;
      }
      if (!node.IsMoving && !node.IsLast()) {
        e.CanExecute = true;
      }
    }

    void OnSeparateHere(object sender, ExecutedRoutedEventArgs e) {
      var node = GetNode(e.OriginalSource as Button);
      if (node == null) {
        return;
      }
      // The split starts at the sibling after the clicked node, so the clicked node stays with the
      // nodes before it.
      node = node.GetNextSibling();
      if (node == null) {
        return;
      }
      ItemHelper.Locked = true;
      UndoManager.Add(new SplitChange(node, null));
      ItemHelper.Locked = false;
      UpdateViews();
    }

    /// <summary>
    /// Only the first child of its real parent offers this command, and only when that parent has a
    /// previous sibling to merge into.
    /// </summary>
    void CanCollatePrevious(object sender, CanExecuteRoutedEventArgs e) {
      if (IsScanning || IsProcessing) {
        return;
      }
      var node = GetNode(e.OriginalSource as Button);
      if (node == null) {
        return;
      }
      e.CanExecute = !node.IsMoving && node.IsFirst() && node.RealParent.GetPrevSibling() != null;
    }

    void OnCollatePrevious(object sender, ExecutedRoutedEventArgs e) {
      var node = GetNode(e.OriginalSource as Button);
      if (node == null) {
        return;
      }
      ItemHelper.Locked = true;
      // The merge acts on the node's RealParent, not on the clicked node, and it joins that parent
      // with its previous sibling.
      UndoManager.Add(new MergeChange(node.RealParent, MergeChangeType.Previous, null));
      ItemHelper.Locked = false;
      UpdateViews();
    }

    /// <summary>
    /// The mirror of CanCollatePrevious: the node must be the last child, and its real parent must
    /// have a next sibling.
    /// </summary>
    void CanCollate(object sender, CanExecuteRoutedEventArgs e) {
      if (IsScanning || IsProcessing) {
        return;
      }
      var node = GetNode(e.OriginalSource as Button);
      if (node == null) {
        return;
      }
      e.CanExecute = !node.IsMoving && node.IsLast() && node.RealParent.GetNextSibling() != null;
    }

    void OnCollate(object sender, ExecutedRoutedEventArgs e) {
      var node = GetNode(e.OriginalSource as Button);
      if (node == null) {
        return;
      }
      ItemHelper.Locked = true;
      UndoManager.Add(new MergeChange(node.RealParent, MergeChangeType.Next, null));
      ItemHelper.Locked = false;
      UpdateViews();
    }

    /// <summary>
    /// The selection must be a batch or a folder. A checked-in, locked batch blocks the merge
    /// whether it is the selection or the neighbour. Previous on a first node is rejected early.
    /// Next has no IsLast check and relies on GetNextSibling returning null.
    /// </summary>
    bool CanMerge(MergeChangeType type) {
      if (!IsReady() || !this.MergePermission || !HasSelection() || isFileMenuOpened) {
        return false;
      }
      var node = SelectedItem;
      if (node == null) {
        return false;
      }
      if (node.Type != ItemType.Batch && node.Type != ItemType.Folder) {
        return false;
      }
      if (node.Type == ItemType.Batch && node.IsCheckedIn && node.IsLocked) {
        return false;
      }
      if (type == MergeChangeType.Previous && node.IsFirst()) {
        return false;
      }
      node = type == MergeChangeType.Previous ? node.GetPrevSibling() : node.GetNextSibling();
      if (node == null) {
        return false;
      }
      if (node.Type == ItemType.Batch && node.IsCheckedIn && node.IsLocked) {
        return false;
      }
      return true;
    }

    /// <summary>
    /// Enabled when either direction is possible. The same result is also written directly to
    /// btnMerge.IsEnabled.
    /// </summary>
    void CanMerge(object sender, CanExecuteRoutedEventArgs e) {
      e.CanExecute = CanMerge(MergeChangeType.Previous) || CanMerge(MergeChangeType.Next);
      btnMerge.IsEnabled = e.CanExecute;
    }

    void CanMergePrev(object sender, CanExecuteRoutedEventArgs e) {
      e.CanExecute = CanMerge(MergeChangeType.Previous);
    }

    void CanMergeNext(object sender, CanExecuteRoutedEventArgs e) {
      e.CanExecute = CanMerge(MergeChangeType.Next);
    }

    /// <summary>
    /// Uses SelectedFolder, while CanMerge looks at SelectedItem. The target of the change is shown
    /// once it has been added.
    /// </summary>
    void Merge(MergeChangeType type) {
      if (!HasSelection()) {
        return;
      }
      var folder = SelectedFolder;
      if (folder == null) {
        return;
      }

      var change = new MergeChange(folder.Node, type, null);
      UndoManager.Add(change);
      Show(change.Target, true, true, true, true);
    }
    /// <summary>
    /// Marks the event unhandled, so this combined command performs no merge itself. The Prev and
    /// Next commands do the work.
    /// </summary>
    void OnMerge(object sender, ExecutedRoutedEventArgs e) {
      e.Handled = false;
    }

    void OnMergePrev(object sender, ExecutedRoutedEventArgs e) {
      Merge(MergeChangeType.Previous);
    }

    void OnMergeNext(object sender, ExecutedRoutedEventArgs e) {
      Merge(MergeChangeType.Next);
    }

    /// <summary>
    /// Judged only from the first two children. If one is front and the other is not, it counts as
    /// duplex. Fewer than two children, or a null page, gives false.
    /// </summary>
    bool IsDuplex(Folder document) {
      if (document.Node.ChildCount < 2) {
        return false;
      }
      Collection<Node> pages = document.Node.Children;
      var page1 = pages[0];
      var page2 = pages[1];
      return page1 != null && page2 != null && page1.IsFront != page2.IsFront;
    }

    /// <summary>
    /// With no parameter, the general reorder button is enabled if a swap is possible or the page
    /// count fits any of the Asc, Desc or Rvs auto modes. With a parameter, only the parsed mode is
    /// tested.
    /// </summary>
    void CanReorder(object sender, CanExecuteRoutedEventArgs e) {
      if (!IsReady() || !this.ReorderPermission || !HasSelection() || isFileMenuOpened) {
        return;
      }
      var node = SelectedItem;
      // A sheet selection is reordered within its parent, which must be a document.
      if (node.Type == ItemType.Sheet) {
        node = SelectedItem.Parent;
      }
      if (node == null || node.Type != ItemType.Document) {
        return;
      }
      int pageCount = node.GetPageCount();
      var parameter = e.Parameter as string;
      if (parameter == null) {
        e.CanExecute = CanSwap() || ReorderSettings.IsAutoSequenceable(pageCount, ReorderAutoModeEnum.Asc) || ReorderSettings.IsAutoSequenceable(pageCount, ReorderAutoModeEnum.Desc) || ReorderSettings.IsAutoSequenceable(pageCount, ReorderAutoModeEnum.Rvs);
        return;
      }
      ReorderAutoModeEnum mode = default(ReorderAutoModeEnum);
      // A parameter that fails to parse leaves mode at the enum's zero value, and it is tested as
      // that mode.
      Enum.TryParse(parameter, out mode);
      e.CanExecute = ReorderSettings.IsAutoSequenceable(pageCount, mode);
    }

    /// <summary>
    /// Without a parameter the event is left unhandled. Otherwise the sequence is built from the
    /// page count, the duplex flag and the parsed mode, then recorded as one ReorderingChange.
    /// </summary>
    void OnReorder(object sender, ExecutedRoutedEventArgs e) {
      if (!HasSelection()) {
        return;
      }
      var strMode = e.Parameter as string;
      if (strMode == null) {
        e.Handled = false;
        return;
      }
      var mode = default(ReorderAutoModeEnum);
      Enum.TryParse(strMode, out mode);
      var document = SelectedFolder;
      if (document == null) {
        return;
      }
      var pageCount = document.Node.GetPageCount();
      var isDuplex = IsDuplex(document);
      var sequence = ReorderSettings.BuildAutoSequence(pageCount, isDuplex, mode);
      var change = new ReorderingChange(document.Node, sequence, isDuplex, "Reordering");
      UpdateViews();
      UndoManager.Add(change);
      // Because of these handlers, undo and redo of this reordering refresh the views through
      // OnChanged.
      change.Undone += OnChanged;
      change.Redone += OnChanged;
    }

    /// <summary>
    /// Always reports the sort command as not executable.
    /// </summary>
    void CanSort(object sender, CanExecuteRoutedEventArgs e) {
      e.CanExecute = false;
    }
    void OnSort(object sender, ExecutedRoutedEventArgs e) {
      var nodes = SelectedItems.ToList();
      if (!nodes.Any()) {
        return;
      }
      var change = new SortChange(nodes, null);   
      UpdateViews();
      UndoManager.Add(change);
    }
    void CanSwap(object sender, CanExecuteRoutedEventArgs e) {
      e.CanExecute = this.CanSwap();
    }

    /// <summary>
    /// Requires ready state, a selection and swap permission, plus a sheet in the selection.
    /// Node.Any gets a count of 1 here, while the page swaps pass 2.
    /// </summary>
    bool CanSwap() {
      if (!IsReady() || !HasSelection() || !this.SwapPermission) {
        return false;
      }
      return Node.Any(NodeSelection.Nodes, node => node.Type == ItemType.Sheet, 1);
    }

    void OnSwap(object sender, ExecutedRoutedEventArgs e) {
      if (!NodeSelection.Nodes.Any()) {
        return;
      }
      // Reads NodeSelection rather than SelectedItems, and also refreshes the path buttons.
      var change = new SwapChange(NodeSelection.GetNodes(), null);
      UpdateViews();
      ItemPath.UpdateButtons();
      UndoManager.Add(change);
    }
    void CanSwapSides(object sender, CanExecuteRoutedEventArgs e) {
      if (!IsReady() || !HasSelection() || !this.SwapPermission) {
        return;
      }
      e.CanExecute = Node.Any(NodeSelection.Nodes, node => node.Type == ItemType.Sheet, 1);
    }
    void OnSwapSides(object sender, ExecutedRoutedEventArgs e) {
      var nodes = SelectedItems.ToList();
      if (!nodes.Any()) {
        return;
      }
      var change = new SwapSidesChange(nodes, null);
      UpdateViews();
      ItemPath.UpdateButtons();
      UndoManager.Add(change);
    }

    void CanSwapPages(object sender, CanExecuteRoutedEventArgs e) {
      if (!IsReady() || !HasSelection() || !this.SwapPermission) {
        return;
      }
      e.CanExecute = Node.Any(NodeSelection.Nodes, node => node.Type == ItemType.Sheet, 2);
    }

    void OnSwapPages(object sender, ExecutedRoutedEventArgs e) {
      var nodes = SelectedItems.ToList();
      if (!nodes.Any()) {
        return;
      }
      var change = new SwapPagesChange(nodes, null);
      UpdateViews();
      UndoManager.Add(change);
    }

    void CanSwapPagesAndSides(object sender, CanExecuteRoutedEventArgs e) {
      if (!IsReady() || !HasSelection() || !this.SwapPermission) {
        return;
      }
      e.CanExecute = Node.Any(NodeSelection.Nodes, node => node.Type == ItemType.Sheet, 2);
    }

    void OnSwapPagesAndSides(object sender, ExecutedRoutedEventArgs e) {
      var nodes = SelectedItems.ToList();
      if (!nodes.Any()) {
        return;
      }

      // Both swaps go into one ChangeCollection that UndoManager receives as a single change.
      // Sides are added before pages.
      var change = new ChangeCollection(0);
      change.Add(new SwapSidesChange(nodes, null));
      change.Add(new SwapPagesChange(nodes, null));
      UpdateViews();
      UndoManager.Add(change);
    }
    private void OnChanged(object sender, EventArgs e) {
      UpdateViews();
    }

    /// <summary>
    /// Does nothing while a thread already exists. _updater is assigned before the thread starts
    /// because AutoUpdate returns at once when it is null. The thread runs in a single-threaded
    /// apartment.
    /// </summary>
    public void StartAutoUpdate() {
      if (_updateThread != null) {
        return;
      }
      var service = new ManagedProjectLocalService();
      _updater = service.ProjectManagerService.CurrentConfiguration;
      _updateThread = new Thread(AutoUpdate) { Name = "Update" };
      _updateThread.SetApartmentState(ApartmentState.STA);
      _updateThread.Start();
    }

    /// <summary>
    /// Setting _autoUpdate ends the loop at its next wait on that event. A thread not done within
    /// updateTimeout is aborted. Clearing _updateThread lets StartAutoUpdate start a new one.
    /// </summary>
    private void StopAutoUpdate() {
      if (_updateThread == null) {
        return;
      }
      _autoUpdate.Set();
      if (!_updateThread.Join(updateTimeout)) {
        _updateThread.Abort();
      }
      _updateThread = null;
    }

    /// <summary>
    /// Runs StopAutoUpdate on its own thread, so the caller does not block for up to updateTimeout
    /// while the loop is joined.
    /// </summary>
    public void KillAutoUpdate() {
      var thread = new Thread(StopAutoUpdate) { Name = "KillUpdate" };
      thread.SetApartmentState(ApartmentState.STA);
      thread.Start();
    }

    /// <summary>
    /// Holding the semaphore, it resets the updater's cancellation and then sets _dataUpdate, so
    /// the next loop pass loads data. With ConfigureAwait(false) the rest may run off the UI
    /// thread.
    /// </summary>
    public async void StartDataUpdate() {
      await _lockUpdateData.WaitAsync().ConfigureAwait(false);
      _updater?.InitCancel();
      _dataUpdate.Set();
      _lockUpdateData.Release();
    }

    /// <summary>
    /// Clears _dataUpdate and cancels the updater. With wait it polls up to 10 times, each round a
    /// 900 ms delay plus a 100 ms wait, about 10 s at most, and stops early once the loop signals
    /// _dataUpdateDone. The semaphore is held throughout, so StartDataUpdate cannot re-enable
    /// passes mid-wait.
    /// </summary>
    public async void StopDataUpdate(bool wait = false) {
      await _lockUpdateData.WaitAsync().ConfigureAwait(false);

      if (wait) {
        // Reset before cancelling, so a done signal left from an earlier pass cannot end the wait
        // at once.
        _dataUpdateDone.Reset();
      }
      _dataUpdate.Reset();
      _updater?.Cancel();

      if (wait) {
        var number = 10;
        for (var i = 0; i < number; i++) {
          // laisser un peu plus de temps pour terminer les actions depuis le navigateur 
          await Task.Delay(900);
          if (_dataUpdateDone.WaitOne(100)) {
            break;
          }
        }
      }
      _lockUpdateData.Release();
    }

    public void SetProjectNavigatorMode() {
      _doProjectNavigatorUpdate.Set();
    }

    public void SetScanAndDesignMode() {
      _doProjectNavigatorUpdate.Reset();
    }

    /// <summary>
    /// Given to ManagedProjects.Update from the background thread. It re-enters itself on the UI
    /// thread with a synchronous Invoke, so the caller waits for the removal. Data without a parent
    /// is left alone.
    /// </summary>
    public void DeleteData(IHierarchicalData data) {
      if (data == null) {
        return;
      }
      if (!Dispatcher.CheckAccess()) {
        Dispatcher.Invoke(new Action(() => DeleteData(data)));
        return;
      }
      data.Parent?.Children.Remove(data);
    }

    /// <summary>
    /// Each pass takes one of two branches. Navigator mode reloads all managed projects about every
    /// 250 ms. Otherwise it refreshes status indicators and the current project's batches about
    /// every second. Every wait on _autoUpdate is both the sleep and the stop check. When
    /// _dataUpdate is clear, the pass only sets _dataUpdateDone.
    /// </summary>
    private void AutoUpdate() {
      if (_updater == null) {
        return;
      }
      var manager = ManagedProjectServiceFacade.ProjectManagerService.CurrentConfiguration;
      var status = new NetworkStatus();
      var connected = false;
      if (UseRemoteServer) {
        status.Init(@"Global\" + SystemVariables.AssemblyName + @"-NetworkStatus:IPSxServer");
        // connected starts opposite to the current status, so the first UI pass sees a difference
        // and sets the network indicator and tooltip.
        connected = !status.Connected;
      }
      while (true) {
        try {
          // A 1 ms wait acts as a near non-blocking test of the mode event.
          if (_doProjectNavigatorUpdate.WaitOne(1)) {
            if (_autoUpdate.WaitOne(250)) {
              break;
            }
            if (!_dataUpdate.WaitOne(1)) {
              _dataUpdateDone.Set();
              continue;
            }
            _updater.LoadManagedProjects(true);
            // DeleteData is passed in so that removals it performs run on the UI thread.
            manager.ManagedProjects.Update(_updater.ManagedProjects, DeleteData);
            manager.SyncAll(_updater.ManagedProjects);
            continue;
          }
          if (_autoUpdate.WaitOne(1000)) {
            break;
          }
          // UI work is queued with BeginInvoke, so the loop never waits on the dispatcher.
          // connected is read and written only inside these callbacks, which run on the UI thread.
          Dispatcher.BeginInvoke(new Action(() => {
            ServiceStatusControl.Refresh();
            if (!UseRemoteServer || connected == status.Connected) {
              return;
            }
            this.NetworkStatusControl.Connected = status.Connected;
            if (status.Connected == true) {
              this.NetworkStatusControl.ConnectionToolTip = string.Format(LocalizeDictionary.GetString("ConnectedTo"), ManagedProjectServiceSettings.Settings.CurrentServer?.Name);
            } else {
              this.NetworkStatusControl.ConnectionToolTip = LocalizeDictionary.GetString("Disconnected");
            }
            connected = status.Connected;
          }));
          Dispatcher.BeginInvoke(new Action(() => {
            // The counter is reinitialised from the activity semaphore on every pass.
            // ActivityInProgress is true when the count is above 0, and bindings are notified by
            // name.
            _backgroundActivityCounter.Init(SystemVariables.ActivitySemaphore);
            ActivityInProgress = _backgroundActivityCounter.Count() > 0;
            OnPropertyChanged("ActivityInProgress");
          }));
          if (!_dataUpdate.WaitOne(1)) {
            _dataUpdateDone.Set();
            continue;
          }
          // The rest of the pass needs a current managed project. Without one, the loop goes
          // straight to its next wait.
          var batch = ManagedProjectServiceFacade.ManagedProject;
          if (batch == null) {
            continue;
          }
          var managedProject = _updater.LoadProject(batch.Id, _updater.ManagedProjects);
          batch.UpdateBatchesFromService();
          // message erreur sur batch
          _managedProjectErrorDispatcher.SetMessage(managedProject.ErrorMessage);
          manager.SyncManagedBatches(batch.Batches, manager.ProjectBatches, false);
          if (manager.ProjectBatches != null) {
            // Counts checked-in batches that are on error, or ready with a current activity that
            // is not service-authorized. For example, one ready for a user, one on error and one
            // ready for the service gives 2.
            BatchReadyCount = manager.ProjectBatches.Count(t => t.CheckedIn && ((t.IsReady && !t.CurrentActivity.IsServiceAuthorized) || t.IsOnError));
            var deletedBatch = manager.ProjectBatches.FirstOrDefault(t => t.CheckedOut && t.ContentState == ContentState.TO_DELETE); // suppression a distance par procédure ?
            if (deletedBatch != null) {
              // Clearing _dataUpdate stops data passes once a batch marked for deletion is found,
              // so the warning is not raised every second. Passes resume only after
              // StartDataUpdate.
              _dataUpdate.Reset();
              Dispatcher.BeginInvoke(new Action(() => {
                Show(string.Format(LocalizeDictionary.GetString("MarkedForDeletion0"), deletedBatch.Name), LocalizeDictionary.GetString("Warning"), eMessageBoxButton.OK, eMessageBoxImage.Error);
                // verifier si la batch est chargé
                var node = root.Find(deletedBatch.Id);
                if (node == null) {
                  return;
                }
                // retirer le batch a distance
                DoCheckIn(new[] { Tuple.Create(node, false, deletedBatch.LastMod) });
              }));
            }
          } else {
            BatchReadyCount = 0;
          }
          // vérifier si l'action validation existe sur le batch actif
          // cas en attente de validation lors de l'affichage du batch actif
          // supprime le choix forcer validation
          ShowProcessGear = SystemVariables.AssemblyName == "VelvaNia File" && manager.ProjectBatches != null && manager.ProjectBatches.Any(p => p.CurrentActivity.IsValidation && p.CurrentActivityStatus == ActivityStatus.Waiting && !p.IsOnError);
          // Makes WPF re-evaluate command enablement against the updated counts.
          CommandManager.InvalidateRequerySuggested();
        }
        catch (OperationCanceledException) {
          _dataUpdateDone.Set();
        }
        catch (Exception ex) {
          Trace.TraceError(ex.Message);
          if (_autoUpdate.WaitOne(250)) {
            break;
          }
        }
      }
    }
    
    /// <summary>
    /// Finds the managed batch whose Id equals the Guid of the node's batch. It returns null when
    /// the node, project or batch is missing, or when the lookup throws, which is logged.
    /// </summary>
    private static ManagedBatch GetManagedBatch(Node node) {
      if (node == null) {
        return null;
      }
      var project = ManagedProjectServiceFacade.ManagedProject;
      if (project == null) {
        return null;
      }
      var batch = node.GetBatch();
      if (batch == null) {
        return null;
      }
      ManagedBatch projectBatch = null;
      try { 
        projectBatch = project.Batches.FirstOrDefault(m => m.Id == batch.Guid);
      } catch (Exception ex) {
        Log.TraceException(ex);
      }
      return projectBatch;
    }

    /// <summary>
    /// Every check must pass. The batch exists, and some project activity is authorized for the
    /// user or the service. The batch is unowned or owned by the current user, and the project has
    /// validation. In invoice mode it is not waiting at an automatic, service-authorized
    /// validation, and it is not busy exporting.
    /// </summary>
    private static bool CanOpenAndImport(ManagedBatch batch) {
      if (batch == null) {
        return false;
      }
      if (!batch.ProjectActivities.Any(a => a.IsAuthorized || a.IsServiceAuthorized)) {
        return false;
      }
      if (batch.Owner != null && batch.Owner != ProjectManager.CurrentUser) {
        return false;
      }
      var validation = ManagedProjectServiceFacade.ManagedProject?.Validation;
      if (validation == null) {
        return false;
      }
      if (Project.Current.Invoice && validation.IsAutomatic && validation.IsServiceAuthorized && batch.CurrentActivity.IsValidation && batch.CurrentActivityStatus == ActivityStatus.Waiting) {
        return false;
      }
      if (batch.CurrentActivity.IsExportation && batch.CurrentActivityStatus == ActivityStatus.Busy) {
        // exportation en cours 
        return false;
      }
      return true;
    }
  }


}
