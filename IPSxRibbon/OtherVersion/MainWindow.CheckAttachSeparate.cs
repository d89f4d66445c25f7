/*
 * Ribbon command handlers for the main window's node tree: checking image variants, attaching and
 * detaching pages, splitting, collating, merging, reordering, sorting and swapping, plus control
 * of the background update work. Most commands come as a pair: a Can handler that sets CanExecute
 * (an early return leaves it false) and an On handler that wraps the edit in a change object
 * passed to UndoManager.Add, then refreshes the views. The handlers share the current selection
 * (NodeSelection, SelectedItem, SelectedItems, SelectedFolder), the window state in _state, and
 * Next.ItemHelper.Locked, which split and merge set before adding their change and clear after it.
 * The update section coordinates a worker thread and data-update passes through wait handles and
 * the _lockUpdateData semaphore.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Microsoft.Win32;
using Microsoft.Windows.Controls.Ribbon;

using IPSx.Api;
using IPSxCore;
using RenvaVel;
using IPSxDesigner;
using SydaDor;
using NorbeTo;
using DraneTia;

using RectConvertor = System.Windows.Media.RectConverter;
using System.Windows.Controls;
using System.Windows.Media;
using WPFLocalizeExtension.Engine;

namespace IPSxRibbon
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : RibbonWindow, IProgressListener, IApplication, IEventListener, INotifyPropertyChanged, IHierarchicalDataClipBoardHost, IException
    {
        #region Checkbox colors


        //
        // Check and Uncheck actions
        //

        #region Helpers

        private void ReloadImageView()
        {
            // Nothing is redrawn when the image view is hidden or shows no node; an imagelet is
            // replaced by its real parent, so Goto re-displays the item that holds it rather than
            // the imagelet alone.
            if (!ImageView.IsVisible) return;
            var node = ImageView.Node;
            if (node == null) return;
            if (node.Type == ItemType.Imagelet)
                node = node.RealParent;
            Goto(node, false);
        }

        #endregion
        #region Check Command

        private void CanCheck(object sender, CanExecuteRoutedEventArgs e)
        {
            // Enabled whenever the selection holds at least one node, without looking at its
            // children.
            e.CanExecute = NodeSelection.Nodes.Count > 0;

        }

        /// <summary>
        /// True when any selected node has a child of the given image type; nodes whose Children is
        /// null are dropped by the Where. Example: two selected nodes, one with null children and
        /// one with Color and Grayscale children, give true for Grayscale and false for
        /// BlackAndWhite.
        /// </summary>
        private bool CanCheck(ImageType type)
        {
            var nodes = NodeSelection.Nodes;
            return nodes.Select(node => node.Children).Where(children => children != null).Any(children => children.Any(child => child.ImageType == type));
        }

        public void CanCheckColor(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = CanCheck(ImageType.Color);
        }

        public void CanCheckGrayscale(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = CanCheck(ImageType.Grayscale);
        }

        public void CanCheckBlackAndWhite(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = CanCheck(ImageType.BlackAndWhite);
        }
        #endregion
        #region OnCheck Command

        private void OnCheck(object sender, ExecutedRoutedEventArgs e)
        {

            foreach (var node in NodeSelection.Nodes)
            {
                // Exclusive per child: a child ends up checked only if its type equals
                // Page.DefaultDisplayImageType, and every other child of the node is unchecked.
                foreach (var child in node.Children)
                    child.IsChecked = child.ImageType == Page.DefaultDisplayImageType;
            }

            // Reload runs after all flags are written so the selection and image view pick up the
            // new checked states in one pass.
            NodeSelection.Reload();

            ReloadImageView();
        }

        /// <summary>
        /// Same exclusive checking as OnCheck but for an explicit type, skipping nodes with no
        /// children and also refreshing List afterwards.
        /// </summary>
        private void Check(ImageType type)
        {
            foreach (var node in NodeSelection.Nodes)
            {
                if (node.Children == null)
                    continue;
                foreach (var child in node.Children)
                    child.IsChecked = child.ImageType == type;
            }

            NodeSelection.Reload();

            ReloadImageView();

            List.Update();
        }

        public void OnCheckColor(object o, ExecutedRoutedEventArgs e)
        {
            Check(ImageType.Color);
        }

        public void OnCheckGrayscale(object o, ExecutedRoutedEventArgs e)
        {
            Check(ImageType.Grayscale);
        }

        public void OnCheckBlackAndWhite(object o, ExecutedRoutedEventArgs e)
        {
            Check(ImageType.BlackAndWhite);
        }
        #endregion
        #region Uncheck Command

        /// <summary>
        /// Enabled as soon as one selected node has a checked child; the break stops the scan
        /// there. Any exception from the scan is caught, so a node whose Children is null (which
        /// makes Any throw) ends the scan and leaves CanExecute as already set.
        /// </summary>
        private static void CanUncheck(object sender, CanExecuteRoutedEventArgs e)
        {
            try
            {
                foreach (var node in NodeSelection.Nodes)
                    if (node.Children.Any(child => child.IsChecked))
                    {
                        e.CanExecute = true;
                        break;
                    }
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Clears the checked flag on every child of every selected node, then reloads the
        /// selection and the image view.
        /// </summary>
        private void OnUncheck(object sender, ExecutedRoutedEventArgs e)
        {
            foreach (var node in NodeSelection.Nodes)
                foreach (var child in node.Children)
                    child.IsChecked = false;

            NodeSelection.Reload();

            ReloadImageView();


        }
        #endregion
        #endregion

        #region Attach and detach page

        #region Attach
        /// <summary>
        /// Each early return leaves CanExecute false. Enabled for a page whose item is not
        /// attached, or for an imagelet whose real parent has an item that is not attached; the
        /// single | operators evaluate all three busy flags, with the same result as ||.
        /// </summary>
        private void CanAttach(object sender, CanExecuteRoutedEventArgs e)
        {
            if (!AttachPermission)
                return;

            if ((IsScanning |
                IsProcessing |
                IsInDesignMode))
            {
                return;
            }
            Node node = SelectedItem;
            if (node == null)
            {
                return;
            }

            ItemType type = node.Type;
            e.CanExecute = (((type == ItemType.Page) && (!node.Item.IsAttached))
                || ((type == ItemType.Imagelet) && (node.RealParent != null) && (node.RealParent.Item != null) && (!node.RealParent.Item.IsAttached)));
        }

        private void OnAttach(object sender, ExecutedRoutedEventArgs e)
        {
            if (!AttachPermission)
                return;

            // ToList captures the current selection as a list, and the attach itself is carried
            // out by the AttachChange registered with UndoManager.
            UndoManager.Add(new AttachChange(SelectedItems.ToList(), null));
        }
        #endregion

        #region Detach

        private void CanDetach(object sender, CanExecuteRoutedEventArgs e)
        {
            if (!DetachPermission)
                return;

            if ((IsScanning |
                IsProcessing |
                IsInDesignMode))
            {
                return;
            }
            Node node = SelectedItem;
            if (node == null)
            {
                return;
            }

            ItemType type = node.Type;
            // Mirror of CanAttach: enabled only when the page, or the imagelet's real parent item,
            // is already attached.
            e.CanExecute = (((type == ItemType.Page) && (node.Item.IsAttached == true))
                || ((type == ItemType.Imagelet) && (node.RealParent != null) && (node.RealParent.Item != null) && (node.RealParent.Item.IsAttached == true)));
        }

        private void OnDetach(object sender, ExecutedRoutedEventArgs e)
        {
            if (!DetachPermission)
                return;

            // Detach is done through a DetachChange over the captured selection, like attach.
            UndoManager.Add(new DetachChange(SelectedItems.ToList(), null));
        }
        #endregion

        #endregion

        #region Split

        #region SeparateRequired

        /// <summary>
        /// Enabled for any selected node whose type lies between Folder and Imagelet in ItemType's
        /// declared order, so the check depends on that enum ordering; OnSeparate itself acts only
        /// on pages and documents.
        /// </summary>
        private void CanSeparate(object sender, CanExecuteRoutedEventArgs e)
        {
            if ((!IsReady()) | (!SplitPermission))
            {
                return;
            }
            Node node = SelectedItem;
            if (node == null)
            {
                return;
            }

            e.CanExecute = ((node.Type >= ItemType.Folder)
                           & (node.Type <= ItemType.Imagelet));
        }

        private void OnSeparate(object sender, ExecutedRoutedEventArgs e)
        {
            var nodes = SelectedItems.ToList();
            if (nodes.Any() == false)
                return;

            Next.ItemHelper.Locked = true;

            // Only the first selected node is used; an imagelet is lifted to its real parent
            // before the type test.
            Node n = nodes.First();
            if (n.Type == ItemType.Imagelet)
                n = n.RealParent;

            // A page is split and then shown; a document is split and navigated to. Any other type
            // changes nothing, but the lock is still cleared and views still refresh.
            if (n.Type == ItemType.Page)
            {
                UndoManager.Add(new SplitChange(n, null));
                Show(n, false, false, false, true);
            }
            else if (n.Type == ItemType.Document)
            {
                // IsDelayed is a static setting on the closed generic type, so it applies to every
                // ObservableCollectionEx2<Node> until it is reset after the parent is expanded.
                ObservableCollectionEx2<Node>.IsDelayed = true;
                UndoManager.Add(new SplitChange(n, null));
                Goto(n, true);
                Debug.Assert(n.Parent != null, "n.Parent != null");
                n.Parent.IsExpanded = true;
                ObservableCollectionEx2<Node>.IsDelayed = false;
            }
            Next.ItemHelper.Locked = false;
            UpdateViews();
        }

        #endregion

        #region SeparateHere

        /// <summary>
        /// Returns the button's DataContext as a Node, or null when the button is null or its
        /// context is not a Node; the per-item separate and collate buttons find their node this
        /// way.
        /// </summary>
        private static Node GetNode(FrameworkElement button)
        {
            return button != null ? button.DataContext as Node : null;
        }

        /// <summary>
        /// Tree and List refresh only in the Ready state, while details are always re-evaluated;
        /// InvalidateRequerySuggested makes WPF re-run the CanExecute handlers so ribbon buttons
        /// follow the new structure.
        /// </summary>
        private void UpdateViews()
        {
            if (_state == MainWindowState.Ready)
            {
                Tree.Update();
                List.Update();
            }

            UpdateDetails();
            CommandManager.InvalidateRequerySuggested();
        }

        private void UpdateDetails()
        {
            // The toggle mirrors the current project's ShowDetails, and is unchecked when there is
            // no project; the panel shows only when the window is Ready, the toggle is on and at
            // least one node is selected.
            rbnDetails.IsChecked = (Project.Current != null) && (Project.Current.ShowDetails);
            var visible = (_state == MainWindowState.Ready)
                          && (rbnDetails.IsChecked == true)
                          && (NodeSelection.GetNodes().Count > 0);
            Details.Visibility = boolToVisibility(visible);
        }

        private void UpdateFields(Node node = null)
        {
            // During scanning the panels stay as they are unless FieldsPanelRefresh is set.
            if (GlobalContext.Instance.IsScanning && !SystemVariables.FieldsPanelRefresh)
                return;

            if (node == null)
                node = SelectedItem;

            if (node == null)
                return;

            List<Node> nodes = node.GetRealAncestors(null);
            // Padding to five entries keeps indexes 1 to 3 in range. Example: a node with three
            // real ancestors gets two nulls appended, so Fields2 receives nodes[3], which is null.
            // Index 0 is not given to any panel here.
            while (nodes.Count < 5)
                nodes.Add(null);

            // A panel is Set only when its node changed by reference; otherwise the same node is
            // just re-validated.
            if (!ReferenceEquals(Fields0.Node, nodes[1]))
                Fields0.Set(nodes[1]);
            else
                Fields0.Validate();

            if (!ReferenceEquals(Fields1.Node, nodes[2]))
                Fields1.Set(nodes[2]);
            else
                Fields1.Validate();

            if (!ReferenceEquals(Fields2.Node, nodes[3]))
                Fields2.Set(nodes[3]);
            else
                Fields2.Validate();
        }

        /// <summary>
        /// The node comes from the clicked button's DataContext via OriginalSource; the command is
        /// allowed only for a node that is not moving and not the last, because the split happens
        /// at the following sibling.
        /// </summary>
        private void CanSeparateHere(object sender, CanExecuteRoutedEventArgs e)
        {
            if ((!IsReady()) | (!SplitPermission))
            {
                return;
            }

            Node node = GetNode(e.OriginalSource as Button);
            if (node == null)
            {
                return;
            }

            if (!node.IsMoving)
                if ((!node.IsLast()))
                    e.CanExecute = true;
        }

        private void OnSeparateHere(object sender, ExecutedRoutedEventArgs e)
        {
            Node node = GetNode(e.OriginalSource as Button);

            if (node == null)
            {
                return;
            }

            // SplitChange is given the sibling after the clicked node, not the node itself; with
            // no next sibling nothing happens.
            node = node.GetNextSibling();
            if (node == null)
                return;

            // The lock is held only while the change is added, then released before the views
            // refresh.
            Next.ItemHelper.Locked = true;
            UndoManager.Add(new SplitChange(node, null));
            Next.ItemHelper.Locked = false;

            UpdateViews();
        }

        #endregion

        #region CollatePrevious

        private void CanCollatePrevious(object sender, CanExecuteRoutedEventArgs e)
        {
            if ((IsScanning | IsProcessing))
            {
                return;
            }

            Node node = GetNode(e.OriginalSource as Button);
            if (node == null)
            {
                return;
            }

            // Allowed only on the first item of its real parent when that parent has a previous
            // sibling to join; this check has no permission test, unlike separating.
            e.CanExecute = (!node.IsMoving) && (node.IsFirst()) && (node.RealParent.GetPrevSibling() != null);
        }

        private void OnCollatePrevious(object sender, ExecutedRoutedEventArgs e)
        {
            Node node = GetNode(e.OriginalSource as Button);
            if (node == null)
            {
                return;
            }

            Next.ItemHelper.Locked = true;
            // The merge acts on the real parent of the clicked item, joining it with the sibling
            // before it.
            UndoManager.Add(new MergeChange(node.RealParent, MergeChangeType.Prev, null));
            Next.ItemHelper.Locked = false;

            UpdateViews();
        }
        #endregion

        #region Collate

        private void CanCollate(object sender, CanExecuteRoutedEventArgs e)
        {
            if ((IsScanning | IsProcessing))
            {
                return;
            }

            Node node = GetNode(e.OriginalSource as Button);
            if (node == null)
            {
                return;
            }

            // Counterpart of CanCollatePrevious: the last item of a parent that has a next
            // sibling.
            e.CanExecute = (!node.IsMoving) && (node.IsLast()) && (node.RealParent.GetNextSibling() != null);

        }

        private void OnCollate(object sender, ExecutedRoutedEventArgs e)
        {
            Node node = GetNode(e.OriginalSource as Button);
            if (node == null)
            {
                return;
            }

            Next.ItemHelper.Locked = true;
            // Joins the clicked item's real parent with the sibling after it.
            UndoManager.Add(new MergeChange(node.RealParent, MergeChangeType.Next, null));
            Next.ItemHelper.Locked = false;

            UpdateViews();
        }
        #endregion

        #endregion

        #region Merge

        #region Helpers

        /// <summary>
        /// Source and neighbour must both pass. Example: a selected document that is second among
        /// its siblings, with Prev, passes the IsFirst test, finds its previous sibling and returns
        /// true unless that sibling is a checked-in, locked batch.
        /// </summary>
        private bool CanMerge(MergeChangeType type)
        {
            if ((!IsReady()) || (!MergePermission) || (!HasSelection()) || isFileMenuOpened)
            {
                return false;
            }

            Node node = SelectedItem;
            if (node == null)
            {
                return false;
            }

            // Only batches and documents can be merged.
            if ((node.Type != ItemType.Batch) && (node.Type != ItemType.Document))
            {
                return false;
            }

            // A batch that is both checked in and locked cannot be merged.
            if ((node.Type == ItemType.Batch) && (node.IsCheckedIn) && (node.IsLocked))
            {
                return false;
            }

            if ((type == MergeChangeType.Prev) && (node.IsFirst()))
            {
                return false;
            }

            // For Next there is no IsLast test; a missing next sibling is caught by the null check
            // below.
            node = (type == MergeChangeType.Prev) ? node.GetPrevSibling() : node.GetNextSibling();
            if (node == null)
            {
                return false;
            }

            // The neighbour's type is not otherwise restricted; it is refused only when it is a
            // batch that is both checked in and locked.
            return ((node.Type != ItemType.Batch)
                    || (!node.IsCheckedIn)
                    || (!node.IsLocked));

        }
        #endregion

        #region MergeRequired

        private void CanMerge(object sender, CanExecuteRoutedEventArgs e)
        {
            // Enabled if either direction is possible, and btnMerge.IsEnabled is set directly to
            // the same value.
            e.CanExecute = (CanMerge(MergeChangeType.Prev))
                        || (CanMerge(MergeChangeType.Next));
            btnMerge.IsEnabled = e.CanExecute;
        }

        private void CanMergePrev(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = (CanMerge(MergeChangeType.Prev));
        }

        private void CanMergeNext(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = (CanMerge(MergeChangeType.Next));
        }

        private void Merge(MergeChangeType type)
        {
            if (!HasSelection())
                return;
            // The merge works on SelectedFolder rather than SelectedItem, and after the change
            // Show moves to the change's Target.
            Folder folder = SelectedFolder;
            if (folder == null)
            {
                return;
            }
            var change = new MergeChange(folder.Node, type, null);
            UndoManager.Add(change);
            Show(change.Target, true, true, true, true);
        }

        private void OnMerge(object sender, ExecutedRoutedEventArgs e)
        {
            // Performs no merge; the work is done by OnMergePrev and OnMergeNext.
            e.Handled = false;
        }

        private void OnMergePrev(object sender, ExecutedRoutedEventArgs e)
        {
            Merge(MergeChangeType.Prev);
        }

        private void OnMergeNext(object sender, ExecutedRoutedEventArgs e)
        {
            Merge(MergeChangeType.Next);
        }

        #endregion
        #endregion

        #region Reorder
        /// <summary>
        /// A document counts as duplex when its first two pages differ in IsFront. Example: front
        /// then back gives true; two fronts give false; fewer than two pages give false.
        /// </summary>
        private bool IsDuplex(Folder document)
        {
            if (document.Node.ChildCount < 2)
                return false;

            var pages = document.Node.Children;
            var page1 = pages[0];
            var page2 = pages[1];

            return page1 != null && page2 != null && page1.IsFront != page2.IsFront;
        }

        private void CanReorder(object sender, CanExecuteRoutedEventArgs e)
        {
            if (!IsReady() || !ReorderPermission || !HasSelection() || isFileMenuOpened)
                return;

            Node node = SelectedItem;
            // A selected page stands for its Parent, so the check is made on the containing
            // document.
            if (node.Type == ItemType.Page)
                node = SelectedItem.Parent;

            if (node == null || node.Type != ItemType.Document)
                return;

            int count = node.GetPageCount();

            string requested = e.Parameter as string;
            // Without a parameter the command is enabled if a swap is possible or the page count
            // fits any of the rotate, reverse or alternate sequences.
            if (requested == null)
                e.CanExecute = (CanSwap()
                            ) || ReorderSettings.IsAutoSequenceable(count, ReorderAutoModeEnum.Rotate)
                                || ReorderSettings.IsAutoSequenceable(count, ReorderAutoModeEnum.Reverse)
                                || ReorderSettings.IsAutoSequenceable(count, ReorderAutoModeEnum.Alternate);
            else
            {
                ReorderAutoModeEnum mode = ReorderAutoModeEnum.Alternate;
                // The parameter string names a ReorderAutoModeEnum member, and IsAutoSequenceable
                // decides whether the document's page count fits that mode.
                Enum.TryParse<ReorderAutoModeEnum>(requested, out mode);
                e.CanExecute = ReorderSettings.IsAutoSequenceable(count, mode);
            }

        }

        private void OnReorder(object sender, ExecutedRoutedEventArgs e)
        {
            if (!HasSelection())
                return;

            string requested = e.Parameter as string;
            // No reordering happens without a mode parameter.
            if (requested == null)
            {
                e.Handled = false;
                return;
            }

            ReorderAutoModeEnum mode = ReorderAutoModeEnum.Alternate;
            Enum.TryParse<ReorderAutoModeEnum>(requested, out mode);

            Folder folder = SelectedFolder;
            if (folder == null)
            {
                return;
            }

            var count = folder.Node.GetPageCount();
            var duplex = IsDuplex(folder);

            // The new page order comes from the page count, the duplex test and the mode; the
            // duplex flag is passed on to the ReorderingChange too.
            var sequence = ReorderSettings.BuildAutoSequence(count, duplex, mode);

            var change = new ReorderingChange(folder.Node, sequence, duplex, "Reordering");
            UpdateViews();
            UndoManager.Add(change);
            // Undo and redo of this reordering also call UpdateViews through OnChanged.
            change.Undone += OnChanged;
            change.Redone += OnChanged;
        }

        #endregion

        #region Sort

        private void CanSort(object sender, CanExecuteRoutedEventArgs e)
        {
            // Sorting stays disabled, so WPF does not run OnSort through this binding.
            e.CanExecute = false;
        }

        private void OnSort(object sender, ExecutedRoutedEventArgs e)
        {
            List<Node> list = SelectedItems.ToList();
            if (list.Any() == false)
                return;

            var change = new SortChange(list, null);
            UpdateViews();
            UndoManager.Add(change);
        }
        #endregion

        #region Swap

        private void CanSwap(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = CanSwap();
        }

        private bool CanSwap()
        {
            if ((!IsReady()) || (!HasSelection()) || (!SwapPermission))
                return false;

            // Requires a page in the selection; Node.Any gets a count of 1 here, while the
            // page-swapping checks pass 2.
            return Node.Any(NodeSelection.Nodes, node => node.Type == ItemType.Page, 1);
        }

        private void OnSwap(object sender, ExecutedRoutedEventArgs e)
        {
            if (NodeSelection.Nodes.Any() == false)
                return;

            // This change takes NodeSelection.GetNodes() rather than SelectedItems, and the item
            // path buttons are refreshed before it is added.
            var change = new SwapChange(NodeSelection.GetNodes(), null);
            UpdateViews();
            ItemPath.UpdateButtons();
            UndoManager.Add(change);
        }
        #endregion

        #region Switch Sides
        private void CanSwapSides(object sender, CanExecuteRoutedEventArgs e)
        {
            if (!IsReady() || !HasSelection() || !SwapPermission)
                return;

            e.CanExecute = Node.Any(NodeSelection.Nodes, node => node.Type == ItemType.Page, 1);
        }

        private void OnSwapSides(object sender, ExecutedRoutedEventArgs e)
        {
            List<Node> list = SelectedItems.ToList();
            if (list.Any() == false)
                return;

            var change = new SwapSidesChange(list, null);
            UpdateViews();
            ItemPath.UpdateButtons();
            UndoManager.Add(change);
        }
        #endregion

        #region Switch pages
        private void CanSwapPages(object sender, CanExecuteRoutedEventArgs e)
        {
            if (!IsReady() || !HasSelection() || !SwapPermission)
                return;

            // Same gate as swapping sides but with a count argument of 2.
            e.CanExecute = Node.Any(NodeSelection.Nodes, node => node.Type == ItemType.Page, 2);
        }

        private void OnSwapPages(object sender, ExecutedRoutedEventArgs e)
        {
            List<Node> list = SelectedItems.ToList();
            if (list.Any() == false)
                return;

            var change = new SwapPagesChange(list, null);
            UpdateViews();
            UndoManager.Add(change);
        }
        #endregion

        #region Switch pages and sides
        private void CanSwapPagesAndSides(object sender, CanExecuteRoutedEventArgs e)
        {
            if (!IsReady() || !HasSelection() || !SwapPermission)
                return;

            e.CanExecute = Node.Any(NodeSelection.Nodes, node => node.Type == ItemType.Page, 2);
        }

        private void OnSwapPagesAndSides(object sender, ExecutedRoutedEventArgs e)
        {
            List<Node> list = SelectedItems.ToList();
            if (list.Any() == false)
                return;

            // Both swaps go into one ChangeCollection, sides first and then pages, and it is added
            // to UndoManager as a single change.
            var change = new ChangeCollection(0);

            change.Add(new SwapSidesChange(list, null));
            change.Add(new SwapPagesChange(list, null));

            UpdateViews();
            UndoManager.Add(change);
        }
        #endregion

        #region General Commands
        private void OnChanged(object sender, EventArgs e)
        {
            UpdateViews();
        }
        #endregion
        #region Update

        /// <summary>
        /// Runs once until stopped: a second call while the thread exists does nothing. The
        /// configuration from ManagedProjectLocalService is kept in _updater before the STA worker
        /// running AutoUpdate starts.
        /// </summary>
        public void StartAutoUpdate()
        {
            if (_updateThread != null)
                return;
            var service = new ManagedProjectLocalService();
            _updater = service.ProjectManagerService.CurrentConfiguration;
            _updateThread = new Thread(AutoUpdate){Name = "Update"};
            _updateThread.SetApartmentState(ApartmentState.STA);
            _updateThread.Start();
        }

        private void StopAutoUpdate()
        {
            if (_updateThread == null)
                return;
            // Signalling _autoUpdate is the request to stop; if the worker has not ended within
            // updateTimeout it is aborted, and the field is cleared so StartAutoUpdate can start a
            // new one.
            _autoUpdate.Set();
            if (!_updateThread.Join(updateTimeout))
            {
                _updateThread.Abort();
            }
            _updateThread = null;
        }

        public void KillAutoUpdate()
        {
            // StopAutoUpdate runs on a separate STA thread so the caller is not blocked while the
            // Join waits.
            var killer = new Thread(StopAutoUpdate){Name = "KillUpdate"};
            killer.SetApartmentState(ApartmentState.STA);
            killer.Start();
        }

        public async void StartDataUpdate()
        {
            // The semaphore keeps start and stop passes from interleaving; because of
            // ConfigureAwait(false), the rest may run on a thread-pool thread.
            await _lockUpdateData.WaitAsync().ConfigureAwait(false);
            _updater?.InitCancel();
            _dataUpdate.Set();
            _lockUpdateData.Release();
        }

        /// <summary>
        /// Being async void, callers cannot wait for it to finish; passing wait makes the method
        /// itself wait for the worker while it keeps holding the semaphore.
        /// </summary>
        public async void StopDataUpdate(bool wait = false)
        {
            await _lockUpdateData.WaitAsync().ConfigureAwait(false);
            // The done event is reset before cancelling so that an earlier signal is not taken as
            // completion of this pass.
            if (wait)
                _dataUpdateDone.Reset();

            _dataUpdate.Reset();
            _updater?.Cancel();

            if (wait)
            {
                // Up to ten rounds of a 900 ms delay plus a 100 ms wait, about ten seconds in all,
                // ending early once _dataUpdateDone is set.
                const int number = 10;
                for (int i = 0; i < number; i++)
                {
                    await Task.Delay(900);


                    if (_dataUpdateDone.WaitOne(100))
                        break;
                }
            }
            _lockUpdateData.Release();
        }

        public void SetProjectNavigatorMode()
        {
            // Setting this event turns the project navigator update on; SetScanAndDesignMode
            // resets it.
            _doProjectNavigatorUpdate.Set();
        }

        public void SetScanAndDesignMode()
        {
            _doProjectNavigatorUpdate.Reset();
        }
        #endregion
        /// <summary>
        /// Null is ignored. A call from another thread is re-run synchronously on the dispatcher
        /// thread, and the item is removed from its parent's children only when it has a parent.
        /// </summary>
        public void DeleteData(IHierarchicalData data)
        {
            if (data == null)
                return;

            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.Invoke(() => DeleteData(data));
                return;
            }

            data.Parent?.Children.Remove(data);
        }
    }
}
