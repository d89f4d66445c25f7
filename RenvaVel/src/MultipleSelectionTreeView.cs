/*
 * Provides a tree view that keeps its own multi-item selection in SelectedItems instead of the
 * built-in single selection, and paints selected containers through the IsItemSelected dependency
 * property. Preview mouse handlers pass clicks to Click, which builds the new selection from
 * SelectionMode and the modifier keys. Click then hands that selection to SetSelection, which
 * works out what was added and removed, updates the containers and raises SelectionsChanged.
 * _anchor holds the fixed end for Shift ranges, and _dragStart holds the press point until the
 * mouse has moved far enough to start a drag. Delete and Insert raise bubbling routed events, and
 * the host carries out the removal or addition.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using IPSxCore;

namespace RenvaVel
{
    /// <summary>How a MultipleSelectionTreeView selects.</summary>
    public enum SelectionModalities
    {
        /// <summary>One item at a time.</summary>
        Single,
        /// <summary>Ctrl adds or removes an item, Shift takes the range of siblings.</summary>
        Simple,
        /// <summary>As Simple, but only items with the same parent.</summary>
        Flat,
        /// <summary>As Simple, but only items of the same kind.</summary>
        Exclusive
    }

    /// <summary>The change of a tree's selection: what came in, what went out and what is selected now.</summary>
    public class SelectionsChangedEventArgs : EventArgs
    {
        public SelectionsChangedEventArgs(IList<IHierarchicalData> addedItems, IList<IHierarchicalData> removedItems, IList<IHierarchicalData> selectedItems)
        {
            AddedItems = addedItems;
            RemovedItems = removedItems;
            SelectedItems = selectedItems;
        }

        public IList<IHierarchicalData> AddedItems { get; private set; }

        public IList<IHierarchicalData> RemovedItems { get; private set; }

        public IList<IHierarchicalData> SelectedItems { get; private set; }
    }

    /// <summary>A routed event that carries one object.</summary>
    public class RoutedEventContainerArgs<T> : RoutedEventArgs
    {
        public RoutedEventContainerArgs(RoutedEvent routedEvent, T innerObject) : base(routedEvent)
        {
            InnerObject = innerObject;
        }

        public T InnerObject { get; private set; }
    }

    /// <summary>An item of a MultipleSelectionTreeView; IsItemSelected marks it as part of the selection.</summary>
    public class MultipleSelectionTreeViewItem : TreeViewItem
    {
        /// <summary>
        /// The change callback paints the container with the system highlight brush when true and
        /// with a transparent brush when false. Selection therefore shows without using
        /// TreeViewItem.IsSelected.
        /// </summary>
        public static readonly DependencyProperty IsItemSelectedProperty = DependencyProperty.Register("IsItemSelected", typeof(bool), typeof(MultipleSelectionTreeViewItem),
            new PropertyMetadata(false, (o, e) => ((MultipleSelectionTreeViewItem)o).Background = (bool)e.NewValue ? SystemColors.HighlightBrush : Brushes.Transparent));

        public bool IsItemSelected
        {
            get { return (bool)GetValue(IsItemSelectedProperty); }
            set { SetValue(IsItemSelectedProperty, value); }
        }

        /// <summary>
        /// Nested levels get the same container type, so IsItemSelected exists at every depth.
        /// FindContainer's cast relies on this.
        /// </summary>
        protected override DependencyObject GetContainerForItemOverride()
        {
            return new MultipleSelectionTreeViewItem();
        }

        /// <summary>
        /// An item that already is a MultipleSelectionTreeViewItem is used directly, and any other
        /// item gets a generated container.
        /// </summary>
        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return item is MultipleSelectionTreeViewItem;
        }
    }

    /// <summary>
    /// A tree of IHierarchicalData that selects several items (SelectionMode), tells the change
    /// through SelectionsChanged, and asks its host to add (Insert) or remove (Delete) through
    /// OnAddObject and OnRemoveObject. With AllowDrag items are dragged with SimpleDragHelper;
    /// Menu is shown on a right click on an item.
    /// </summary>
    public class MultipleSelectionTreeView : System.Windows.Controls.TreeView
    {
        /// <summary>
        /// These events bubble, so an ancestor can handle the request. The tree itself never adds
        /// an item, and it removes one only through RemoveItem.
        /// </summary>
        public static readonly RoutedEvent OnAddObjectEvent = EventManager.RegisterRoutedEvent("OnAddObject", RoutingStrategy.Bubble,
            typeof(EventHandler<RoutedEventContainerArgs<IHierarchicalData>>), typeof(MultipleSelectionTreeView));

        public static readonly RoutedEvent OnRemoveObjectEvent = EventManager.RegisterRoutedEvent("OnRemoveObject", RoutingStrategy.Bubble,
            typeof(EventHandler<RoutedEventContainerArgs<IHierarchicalData>>), typeof(MultipleSelectionTreeView));

        /// <summary>
        /// This is the fixed end of a Shift range. SelectItem sets it, and so does a Ctrl click
        /// that adds an item.
        /// </summary>
        private IHierarchicalData _anchor;
        /// <summary>
        /// Holds the point where the left button went down on an item. It is cleared once a drag
        /// starts, and also when the mouse moves without the button or while AllowDrag is off.
        /// </summary>
        private Point? _dragStart;

        public MultipleSelectionTreeView()
        {
            // Preview events run before the base TreeView's own input handling, so the selection
            // is decided here.
            PreviewMouseLeftButtonDown += OnItemMouseDown;
            PreviewMouseRightButtonDown += OnItemRightMouseDown;
            PreviewMouseMove += OnItemMouseMove;
            PreviewKeyDown += OnKeyDown;
        }

        /// <summary>
        /// Single is the default. Flat and Exclusive only filter which current items survive a Ctrl
        /// or Shift click.
        /// </summary>
        public SelectionModalities SelectionMode { get; set; } = SelectionModalities.Single;

        /// <summary>
        /// Change this collection only through SetSelection, which keeps the container highlights
        /// and SelectionsChanged in step with it.
        /// </summary>
        public new ObservableCollection<IHierarchicalData> SelectedItems { get; } = new ObservableCollection<IHierarchicalData>();

        public bool AllowDrag { get; set; }

        public ContextMenu Menu { get; set; }

        public event EventHandler<SelectionsChangedEventArgs> SelectionsChanged;

        public event EventHandler<RoutedEventContainerArgs<IHierarchicalData>> OnAddObject
        {
            add { AddHandler(OnAddObjectEvent, value); }
            remove { RemoveHandler(OnAddObjectEvent, value); }
        }

        public event EventHandler<RoutedEventContainerArgs<IHierarchicalData>> OnRemoveObject
        {
            add { AddHandler(OnRemoveObjectEvent, value); }
            remove { RemoveHandler(OnRemoveObjectEvent, value); }
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            return new MultipleSelectionTreeViewItem();
        }

        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return item is MultipleSelectionTreeViewItem;
        }

        /// <summary>Makes data the only selected item and shows it.</summary>
        public void SelectItem(IHierarchicalData data)
        {
            // Parents are expanded first so the item's container exists before FindContainer looks
            // for it. A null data clears the selection.
            ExpandItem(data?.Parent);
            SetSelection(data == null ? new List<IHierarchicalData>() : new List<IHierarchicalData> { data });
            // The chosen item becomes the anchor for a following Shift click.
            _anchor = data;
            var container = FindContainer(this, data);
            container?.BringIntoView();
            container?.Focus();
        }

        /// <summary>
        /// Opens the item's branch and the branches above it (the IPSxDesigner wizard shows what it added).
        /// The layout pass makes the children's containers, which the next look-up needs.
        /// </summary>
        public void ExpandItem(IHierarchicalData data)
        {
            if (data == null)
                return;
            // The recursion opens the root-most ancestor first, because a child's container is
            // made only after its parent is expanded and laid out.
            ExpandItem(data.Parent);
            // When a container is missing, the walk stops quietly and the deeper levels stay
            // closed.
            var container = FindContainer(this, data);
            if (container == null)
                return;
            container.IsExpanded = true;
            container.UpdateLayout();
        }

        /// <summary>Drops the item from the selection and from its parent.</summary>
        public void RemoveItem(IHierarchicalData data)
        {
            if (data == null)
                return;
            // The selection is updated before the item leaves its parent, while FindContainer can
            // still reach its container to clear the highlight.
            if (SelectedItems.Contains(data))
                SetSelection(SelectedItems.Where(item => item != data).ToList());
            // If the parent or its child list is null, the item stays in the tree although it has
            // left the selection.
            data.Parent?.Children?.Remove(data);
        }

        public void RemoveSelectedItems()
        {
            // A copy is iterated because each RemoveItem call changes SelectedItems.
            foreach (var item in SelectedItems.ToList())
                RemoveItem(item);
        }

        /// <summary>Asks the host to remove data, as the Delete key does.</summary>
        public void InvokedRemoveItem(IHierarchicalData data)
        {
            // This only raises the event, and the host decides whether and how to remove the item,
            // for instance by calling RemoveItem.
            RaiseEvent(new RoutedEventContainerArgs<IHierarchicalData>(OnRemoveObjectEvent, data));
        }

        private void SetSelection(IList<IHierarchicalData> items)
        {
            // Containment uses the items' own equality. E.g. a current selection {A,B} and new
            // items {B,C} give removed {A} and added {C}, and the event then reports the selection
            // {B,C}.
            var removed = SelectedItems.Where(item => !items.Contains(item)).ToList();
            var added = items.Where(item => !SelectedItems.Contains(item)).ToList();
            // When nothing changes, no event is raised, so repeated clicks on an already selected
            // item stay quiet.
            if (removed.Count == 0 && added.Count == 0)
                return;
            foreach (var item in removed)
            {
                SelectedItems.Remove(item);
                // A missing container is skipped, but the item still leaves SelectedItems.
                var container = FindContainer(this, item);
                if (container != null) container.IsItemSelected = false;
            }
            foreach (var item in added)
            {
                SelectedItems.Add(item);
                var container = FindContainer(this, item);
                if (container != null) container.IsItemSelected = true;
            }
            // Handlers get a copy of the selection, taken at the moment the event is raised.
            SelectionsChanged?.Invoke(this, new SelectionsChangedEventArgs(added, removed, SelectedItems.ToList()));
        }

        private void Click(IHierarchicalData data)
        {
            var modifiers = Keyboard.Modifiers;
            // In Single mode, for a null item, or for a click without Ctrl or Shift, the clicked
            // item replaces the whole selection.
            if (SelectionMode == SelectionModalities.Single || data == null || (modifiers & (ModifierKeys.Control | ModifierKeys.Shift)) == 0)
            {
                SelectItem(data);
                return;
            }
            // The items selected together must share the parent (Flat) or the kind (Exclusive).
            var kept = SelectedItems.Where(item =>
                (SelectionMode != SelectionModalities.Flat || item.Parent == data.Parent) &&
                (SelectionMode != SelectionModalities.Exclusive || item.GetType() == data.GetType())).ToList();
            // With Shift, every sibling from the anchor to the clicked item, both included, is
            // added to the kept items; e.g. an anchor at index 4 and a click at index 1 add
            // indexes 1 to 4. The anchor does not move, so further Shift clicks extend from the
            // same item.
            if ((modifiers & ModifierKeys.Shift) != 0 && _anchor != null && _anchor.Parent == data.Parent && data.Parent?.Children != null)
            {
                var siblings = data.Parent.Children;
                int from = siblings.IndexOf(_anchor), to = siblings.IndexOf(data);
                for (var index = Math.Min(from, to); index <= Math.Max(from, to); index++)
                {
                    // Children that are not IHierarchicalData are skipped.
                    var item = siblings[index] as IHierarchicalData;
                    if (item != null && !kept.Contains(item))
                        kept.Add(item);
                }
            }
            else if (kept.Contains(data))
            {
                // This branch is reached by Ctrl, or by Shift when no anchor is set or the anchor
                // has another parent. An item that is already kept toggles off, and the anchor is
                // left unchanged.
                kept.Remove(data);
            }
            else
            {
                // An added item becomes the new anchor.
                kept.Add(data);
                _anchor = data;
            }
            SetSelection(kept);
        }

        private static IHierarchicalData GetData(object source)
        {
            var element = source as DependencyObject;
            // A click can land on any visual inside an item, so the enclosing item is looked up
            // from the clicked element. If none is found, the element itself is used when it is an
            // item.
            var item = Helper.FindAncestor<MultipleSelectionTreeViewItem>(element) ?? element as MultipleSelectionTreeViewItem;
            return item?.DataContext as IHierarchicalData;
        }

        private void OnItemMouseDown(object sender, MouseButtonEventArgs e)
        {
            var data = GetData(e.OriginalSource);
            if (data == null)
                return;
            Click(data);
            // The press point is stored after the selection is made, so OnItemMouseMove can start
            // a drag from it.
            _dragStart = e.GetPosition(this);
        }

        private void OnItemRightMouseDown(object sender, MouseButtonEventArgs e)
        {
            var data = GetData(e.OriginalSource);
            if (data == null)
                return;
            // A right click on an item that is already selected keeps the whole selection, so the
            // menu acts on all selected items. On any other item, only that item is selected.
            if (!SelectedItems.Contains(data))
                SelectItem(data);
            if (Menu != null)
            {
                Menu.PlacementTarget = this;
                Menu.IsOpen = true;
                // The event is marked handled only when a menu opens; without a Menu, it goes on
                // to the base tree.
                e.Handled = true;
            }
        }

        private void OnItemMouseMove(object sender, MouseEventArgs e)
        {
            // Any move without the left button, or while dragging is off, forgets the press point
            // so that a later move cannot start a stale drag.
            if (!AllowDrag || _dragStart == null || e.LeftButton != MouseButtonState.Pressed)
            {
                _dragStart = null;
                return;
            }
            var move = e.GetPosition(this) - _dragStart.Value;
            // The drag starts only once either axis passes the system minimum drag distance. With
            // a 4 pixel minimum, for example, a 3 by 3 move does nothing and a 5 by 0 move starts
            // the drag.
            if (Math.Abs(move.X) < SystemParameters.MinimumHorizontalDragDistance && Math.Abs(move.Y) < SystemParameters.MinimumVerticalDragDistance)
                return;
            // The press point is cleared before the drag, so a single press starts at most one
            // drag.
            _dragStart = null;
            var source = Helper.FindAncestor<MultipleSelectionTreeViewItem>(e.OriginalSource);
            var data = source?.DataContext as IHierarchicalData;
            // Only data whose IsMovable is true is dragged, and the helper gets both the container
            // and its data.
            if (source != null && data != null && data.IsMovable)
                SimpleDragHelper.DoDragDrop(source, data);
        }

        private void OnKeyDown(object sender, KeyEventArgs e)
        {
            // Delete and Insert both act on the first selected item. Insert still fires, with
            // null, when nothing is selected, so OnAddObject handlers must accept null.
            var data = SelectedItems.FirstOrDefault();
            if (e.Key == Key.Delete && data != null)
            {
                InvokedRemoveItem(data);
                e.Handled = true;
            }
            else if (e.Key == Key.Insert)
            {
                RaiseEvent(new RoutedEventContainerArgs<IHierarchicalData>(OnAddObjectEvent, data));
                e.Handled = true;
            }
        }

        private static MultipleSelectionTreeViewItem FindContainer(ItemsControl parent, object data)
        {
            if (parent == null || data == null)
                return null;
            // This level's generator is checked first, then the search recurses into each
            // generated child container. Branches without generated containers are not searched,
            // so an item that exists can still give null.
            var container = parent.ItemContainerGenerator.ContainerFromItem(data) as MultipleSelectionTreeViewItem;
            if (container != null)
                return container;
            foreach (var item in parent.Items)
            {
                // A child without a generated container gives null here, and the recursive call
                // then returns null at once.
                var child = parent.ItemContainerGenerator.ContainerFromItem(item) as ItemsControl;
                var found = FindContainer(child, data);
                if (found != null)
                    return found;
            }
            return null;
        }
    }
}
