/*
 * Implements a virtualized tree control: only the rows scrolled into view get a TreeItem cell on
 * the canvas, and every visible row is 35 units tall. Update walks the expanded part of the Root
 * tree to give each visible item a row number in NextIndex and resizes the scroll bar, then Render
 * places cells for the row numbers inside the viewport. Selection goes through NodeSelection, with
 * _from as the anchor and _last as the most recent item for Shift ranges and arrow keys. Keyboard,
 * mouse, wheel, drag and drop, the delayed tooltip popup and the static ItemHelper events all end
 * in Update or Render.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Linq;
using System.Timers;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Automation.Peers;
using System.Windows.Automation.Provider;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using IPSxCore;
using RenvaVel;
using Next;
using nint = System.IntPtr;

namespace IPSxDesigner
{
	public partial class TreeView : UserControl, INotifyPropertyChanged, IRawElementProviderSimple
	{
		/// <summary>
		/// Tree being shown; the setter moves the property-change subscription from the old root to
		/// the new one.
		/// </summary>
		private Item _root;
		/// <summary>
		/// Path from the last successful SetValue(string), or null if that path was not found.
		/// </summary>
		private string _path;
		/// <summary>
		/// Created on the first popup request and then reused; it runs once per request because
		/// OnTimer disables it.
		/// </summary>
		private System.Timers.Timer _timer;
		/// <summary>
		/// Item waiting for the tooltip popup, guarded by lock(this).
		/// </summary>
		private Item _item;
		/// <summary>
		/// Items rendered in the previous Render pass.
		/// </summary>
		private List<Item> _garbage;
		/// <summary>
		/// Far end of the range while SelectRange walks the tree; null until the walk meets _from
		/// or _last.
		/// </summary>
		private Item _inRange;
		/// <summary>
		/// Anchor of a Shift range selection.
		/// </summary>
		private Item _from;
		/// <summary>
		/// Most recently selected item; Up, Down, Left and Right start from it.
		/// </summary>
		private Item _last;
		/// <summary>
		/// Set while this control changes the selection itself, so OnSelectionChanged(Item) ignores
		/// the resulting notifications.
		/// </summary>
		private bool _selection;
		private BitmapSource _adornerBitmap;
		private bool _mouseDown;
		private Point _startDrag;

		/// <summary>
		/// Gets or sets a value indicating whether drag and drop is allowed.
		/// </summary>
		public bool AllowDrag { get; set; }

		/// <summary>
		/// Gets or sets the timestamp of the last update.
		/// </summary>
		private DateTime _lastUpdate { get; set; }

		/// <summary>
		/// Gets or sets the root item of the treeview.
		/// </summary>
		public Item Root
		{
			get { return _root; }
			set
			{
				ClearSelection();
				if (_root == value) return;

				// Unsubscribes from the old root so its changes stop triggering Update.
				ItemHelper.Detach(_root, OnPropertyChanged);

				_root = value;

				// Detaching before attaching keeps a root that is already subscribed from getting
				// the handler twice.
				ItemHelper.Detach(_root, OnPropertyChanged);
				ItemHelper.Attach(_root, OnPropertyChanged);
				Update();
			}
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="TreeView" /> class.
		/// </summary>
		public TreeView()
		{
			// Default DateTime, meaning no update has happened yet.
			_lastUpdate = new DateTime();
			// XAML bindings such as AdornerBitmap resolve against the control itself.
			DataContext = this;
			InitializeComponent();

			MouseMove += OnMouseMove;
			MouseLeftButtonUp += OnMouseLeftButtonUp;
			MouseLeftButtonDown += OnMouseLeftButtonDown;

			ctlScroll.Scroll += OnScroll;

			PreviewMouseDown += OnPreviewMouseDown;
			PreviewMouseWheel += OnPreviewMouseWheel;
			SizeChanged += OnSizeChanged;
			Loaded += OnLoaded;

			AllowDrop = true;
			AllowDrag = true;

			// Static events, so any tree or item can ask this control to relayout, show or hide
			// the popup, or change the selection.
			Next.ItemHelper.UpdateLayout += OnUpdateLayout;
			Next.ItemHelper.ShowPopup += OnShowPopup;
			Next.ItemHelper.HidePopup += OnHidePopup;
			Next.ItemHelper.SelectionChanged += OnSelectionChanged;
		}

		/// <summary>
		/// Blocks user interaction while the progress window is visible, while no global context
		/// exists, or during a scan or export.
		/// </summary>
		private static bool IsEnabled()
		{
			if (IdrsProgressWindow.Instance != null && IdrsProgressWindow.Instance.IsVisible) return false;
			if (GlobalContext.Instance == null) return false;
			return !GlobalContext.Instance.IsScanning && !GlobalContext.Instance.IsExporting;
		}

		/// <summary>
		/// Creates the automation peer for this element.
		/// </summary>
		/// <returns>The automation peer.</returns>
		protected override AutomationPeer OnCreateAutomationPeer()
		{
			return new TreeViewAutomationPeer(this);
		}

		/// <summary>
		/// Sets a node.
		/// </summary>
		/// <param name="path">Path and name of the node.</param>
		public void SetValue(string path)
		{
			// Tries the slash-separated walk first and falls back to a name search of the whole
			// tree; _path keeps the path only if one of them finds a node.
			_path = SetValue(Root.Node, path) || Find(Root.Node, path) != null ? path : null;
		}

		/// <summary>
		/// Sets a node.
		/// </summary>
		/// <param name="root">Root node.</param>
		/// <param name="path">Path and name of the node.</param>
		/// <returns><c>true</c> if the node was found, <c>false</c> otherwise.</returns>
		public bool SetValue(Node root, string path)
		{
			// A path is matched one segment at a time. For "a/b/c" the child named "a"
			// (case-insensitive) is expanded and selected, then "b/c" is matched among its
			// children; if that fails, later siblings also named "a" are tried.
			if (path == null || root.Children == null) return false;

			var slash = path.IndexOf("/", StringComparison.Ordinal);
			if (slash > -1)
			{
				var firstName = path.Substring(0, slash);
				foreach (Node node in root.Children)
				{
					if (node.Name.Equals(firstName, StringComparison.InvariantCultureIgnoreCase))
					{
						if (!node.Item.IsExpanded) node.Item.IsExpanded = true;
						Select(node.Item);
						ItemHelper.SelectItem(this, node.Item, 1);
						if (SetValue(node, path.Substring(slash + 1))) return true;
					}
				}
				return false;
			}

			// Last segment: selects the first child with that name without descending further.
			foreach (Node node in root.Children)
			{
				if (!node.Name.Equals(path, StringComparison.InvariantCultureIgnoreCase)) continue;
				if (!node.Item.IsExpanded) node.Item.IsExpanded = true;
				Select(node.Item);
				ItemHelper.SelectItem(this, node.Item, 1);
				return true;
			}

			return false;
		}

		/// <summary>
		/// Returns the node.
		/// </summary>
		/// <returns>The node.</returns>
		public string GetValue()
		{
			return _path;
		}

		/// <summary>
		/// Finds the specified node by its name. Returns <c>null</c> if the node could not be found.
		/// </summary>
		/// <param name="root">Root node.</param>
		/// <param name="name">Name of the node.</param>
		/// <returns>The node or null.</returns>
		public Node Find(Node root, string name)
		{
			// Expands every node the depth-first search visits, whether or not it matches.
			if (!root.Item.IsExpanded) root.Item.IsExpanded = true;
			if (root.Name.Equals(name, StringComparison.InvariantCultureIgnoreCase))
			{
				Select(root.Item);
				ItemHelper.SelectItem(this, root.Item, 1);
				return root;
			}

			if (root.Children == null) return null;
			foreach (Node child in root.Children)
			{
				if (Find(child, name) != null) return child;
			}

			return null;
		}

		/// <summary>
		/// Returns an array of all selected items.
		/// </summary>
		/// <returns>All selected items.</returns>
		public IRawElementProviderSimple[] GetSelection()
		{
			var items = new List<IRawElementProviderSimple>();

			foreach (var child in ctlCanvas.Children)
			{
				var item = child as TreeItem;
				if (item == null) continue;

				items.Add(item);
			}

			return items.ToArray();
		}

		/// <summary>
		/// Gets the window handle.
		/// </summary>
		/// <returns>The window handle.</returns>
		protected nint GetWindowHandle() { return new nint(); }

		/// <summary>
		/// Gets the name.
		/// </summary>
		/// <returns>The name.</returns>
		protected string GetName() { return Name; }

		/// <summary>
		/// Adds an automation property.
		/// </summary>
		protected void AddAutomationProperty(int propertyId, object value) { }

		/// <summary>
		/// Returns <c>null</c>.
		/// </summary>
		/// <param name="patternId">Pattern id.</param>
		/// <returns><c>null</c>.</returns>
		public object GetPatternProvider(int patternId) { return null; }

		public object GetPropertyValue(int propertyId)
		{
			if (propertyId == AutomationElementIdentifiers.NameProperty.Id) return GetName();
			return null;
		}

		/// <summary>
		/// Returns <c>null</c>.
		/// </summary>
		/// <value>Returns <c>null</c>.</value>
		public IRawElementProviderSimple HostRawElementProvider => null;

		/// <summary>
		/// Returns <c>ServerSideProvider</c>.
		/// </summary>
		/// <value>Return <c>ServerSideProvider</c>.</value>
		public ProviderOptions ProviderOptions => ProviderOptions.ServerSideProvider;

		/// <summary>
		/// The System.Timers.Timer fires on a thread pool thread, so the call is posted to the UI
		/// thread before touching the popup.
		/// </summary>
		private void OnTimer()
		{
			if (!Dispatcher.CheckAccess())
			{
				Dispatcher.BeginInvoke(new Action(OnTimer));
				return;
			}

			lock (this)
			{
				try
				{
					// Turning the timer off makes the popup delay one-shot; a new OnShowPopup
					// restarts it.
					_timer.Enabled = false;
					// A hide request that arrived during the delay cleared _item, so no popup
					// opens.
					if (_item == null) return;

					ctlToolTip.Item = _item;
					ctlPopup.IsOpen = true;
				}
				catch (Exception x)
				{
					Log.TraceException(x);
				}
			}
		}

		private void OnTimer(object sender, ElapsedEventArgs e)
		{
			OnTimer();
		}

		public void OnShowPopup(object sender, ItemEventArgs e)
		{
			if (!(sender is TreeItem)) return;
			lock (this)
			{
				if (_timer == null)
				{
					// Uses the system tooltip initial delay so the popup timing matches normal
					// tooltips.
					_timer = new System.Timers.Timer(ToolTipService.GetInitialShowDelay(this));
					_timer.Elapsed += OnTimer;
				}
				_item = e.Item;
				_timer.Enabled = true;
			}
		}

		public void OnHidePopup(object sender, ItemEventArgs e)
		{
			if (!(sender is TreeItem)) return;
			lock (this)
			{
				_item = null;
				_timer.Enabled = false;
				ctlPopup.IsOpen = false;
				ctlToolTip.Item = null;
			}
		}

		public void OnUpdateLayout(object sender, ItemEventArgs e)
		{
			Update();
		}

		private void OnLoaded(object sender, RoutedEventArgs e)
		{
			// Keys are handled at window level; OnKeyDown then checks that this control has focus.
			var wnd = Window.GetWindow(this);
			if (wnd != null) wnd.KeyDown += OnKeyDown;
		}

		/// <summary>
		/// Updates the layout.
		/// </summary>
		public void Update()
		{
			// Callers on other threads wait synchronously until the layout is rebuilt on the UI
			// thread.
			if (!Dispatcher.CheckAccess())
			{
				Dispatcher.Invoke(new Action(Update));
				return;
			}

			var timer = Log.Start("UpdateTree");
			try
			{
				// Counts visible rows; each visited item gets the next row number.
				long index = 0;
				if (Root != null)
				{
					if (Root.Node.Children.Count > 0)
					{
						foreach (Node child in Root.Node.Children) Update(child.Item, ref index);
					}
					else
					{
						// With an empty tree the range and arrow-key references would point at
						// removed items, so they are cleared.
						_last = _from = _inRange = null;
					}
				}

				// Scroll range is the total row height minus the viewport. 10 rows and a 200-high
				// canvas give 350 - 200 = 150.
				var maximum = index * 35d;
				maximum -= ctlCanvas.ActualHeight;

				// Keeps the relative scroll position: at 50 of an old maximum of 100 (0.5), a new
				// maximum of 150 gives a value of 75.
				var position = ctlScroll.Maximum > 0 ? ctlScroll.Value / ctlScroll.Maximum : 0;
				ctlScroll.Minimum = 0;
				ctlScroll.Maximum = maximum;
				ctlScroll.SmallChange = 35;
				ctlScroll.LargeChange = ctlCanvas.ActualHeight;
				ctlScroll.Value = ctlScroll.Maximum * position;
				ctlScroll.ViewportSize = ctlCanvas.ActualHeight;

				Render();
			}
			catch (Exception x)
			{
				Log.TraceException(x);
			}

			Log.Stop(timer);
		}

		/// <summary>
		/// Numbers items in pre-order, so NextIndex equals the row on screen; it descends only into
		/// expanded nodes that are not Application items.
		/// </summary>
		private void Update(Item item, ref long index)
		{
			// Detach then Attach makes sure the handler is attached exactly once, even for items
			// seen on earlier updates.
			ItemHelper.Detach(item, OnPropertyChanged);
			ItemHelper.Attach(item, OnPropertyChanged);

			item.NextIndex = index++;

			if (!item.IsExpanded || item.Node.Children == null || item.Type == ItemType.Application) return;
			for (var i = 0; i < item.Node.Children.Count; i++) Update(item.Node.Children[i].Item, ref index);
		}

		/// <summary>
		/// Returns -1 above the window, 1 below it and 0 inside; both bounds are inclusive.
		/// </summary>
		private static int GetRange(Item item, double from, double to)
		{
			if (item.NextIndex < from) return -1;
			return item.NextIndex > to ? 1 : 0;
		}

		/// <summary>
		/// Collects, in row order, the visible items whose row number lies in [from, to],
		/// descending with the same rules as Update.
		/// </summary>
		private static void GetRange(Item item, double from, double to, ref List<Item> range)
		{
			if (GetRange(item, from, to) == 0) range.Add(item);
			if (!item.IsExpanded || item.Node.Children == null || item.Type == ItemType.Application) return;
			for (var i = 0; i < item.Node.Children.Count; i++) GetRange(item.Node.Children[i].Item, from, to, ref range);
		}

		private void Render()
		{
			var width = ctlCanvas.ActualWidth;
			var height = ctlCanvas.ActualHeight;
			// Skips rendering until the canvas has been laid out with a real size.
			if (width < 1 || height < 1) return;

			if (_garbage == null) _garbage = new List<Item>();

			var minimum = ctlScroll.Value;
			// With a 200-high canvas scrolled to 100: count = ceil(200/35) = 6, from =
			// floor(100/35) = 2, to = 8, so rows 2 to 8 are drawn, which covers a partly visible
			// row at each edge.
			var count = Math.Ceiling(ctlCanvas.ActualHeight / 35);
			double from = Math.Floor(minimum / 35);
			var to = from + count;

			var range = new List<Item>();
			if (Root != null)
			{
				var children = Root.Node.Children;
				for (var i = 0; i < children.Count; i++) GetRange(children[i].Item, from, to, ref range);
			}

			// Cells showing items outside the window become candidates for reuse.
			var garbage = ctlCanvas.Children.OfType<TreeItem>().Where(e => !range.Any(item => item == e.Item)).ToList();

			foreach (Item item in range)
			{
				if (_garbage.Contains(item)) _garbage.Remove(item);

				// A cell that already shows this item is kept, so it is not rebuilt.
				var cell = ctlCanvas.Children.OfType<TreeItem>().FirstOrDefault(e => e.Item == item);
				if (cell == null)
				{
					// Reuses an off-screen cell before creating a new one, so the number of cells
					// follows the viewport size rather than the tree size.
					if (garbage.Count > 0)
					{
						cell = garbage[0];
						garbage.RemoveAt(0);
					}
					else
					{
						cell = new TreeItem(this);
						ctlCanvas.Children.Add(cell);
					}
				}

				cell.Set(item, width);

				var top = item.NextIndex * 35;
				// Row 2 with the scroll at 100 sits at -100 + 70 = -30, partly above the canvas.
				Canvas.SetTop(cell, -minimum + top);
				Canvas.SetLeft(cell, 0);
				Canvas.SetRight(cell, width);
				Canvas.SetBottom(cell, -minimum + top + 35);
			}

			while (_garbage.Count > 0) _garbage.RemoveAt(0);
			// Leaves _garbage holding exactly the items drawn in this pass.
			foreach (var item in range.Where(item => !_garbage.Contains(item))) _garbage.Add(item);

			// Cells that were not reused are released and taken off the canvas.
			while (garbage.Count > 0)
			{
				var cell = garbage[0];
				garbage.RemoveAt(0);

				cell.Free();
				ctlCanvas.Children.Remove(cell);
			}
		}

		/// <summary>
		/// Scrolls the view so that the item can be seen.
		/// </summary>
		/// <param name="item">The item.</param>
		public void BringIntoView(Item item)
		{
			if (item == null) return;

			var minimum = ctlScroll.Value;
			var maximum = minimum + ctlCanvas.ActualHeight;
			var top = item.NextIndex * 35;
			// The test uses the row's top edge, so a row cut off at the bottom still counts as
			// visible; otherwise the view scrolls so the row is at the top.
			if (top >= minimum && top <= maximum) return;

			ctlScroll.Value = top;
			Render();
		}

		/// <summary>
		/// Makes the item the only selection and the new anchor for Shift ranges.
		/// </summary>
		public void Select(Item item)
		{
			ClearSelection();
			AddSelectedItem(item);
			_from = _last = item;

			BringIntoView(item);
		}

		/// <summary>
		/// Clears IsSelected on the item and all its descendants, collapsed ones included.
		/// </summary>
		private static void Unselect(Item item)
		{
			item.IsSelected = false;
			if (item.Node.Children == null) return;
			foreach (Node node in item.Node.Children) Unselect(node.Item);
		}

		private void ClearSelection()
		{
			NodeSelection.Clear();
		}

		private void AddSelectedItem(Item item, bool clear = true)
		{
			if (item == null) return;

			NodeSelection.Add(item.Node, clear);
		}

		private void RemoveSelectedItem(Item item)
		{
			if (item == null) return;
			Unselect(item);

			NodeSelection.Remove(item.Node);
		}

		private void ReverseSelection()
		{
			NodeSelection.Reverse();
		}

		/// <summary>
		/// Rebuilds the selection from every visible item between _from and _last, walking the tree
		/// in row order.
		/// </summary>
		private void SelectRange()
		{
			_inRange = null;
			if (_from == null) _from = _last;
			_selection = true;
			ClearSelection();
			foreach (Node node in Root.Node.Children)
			{
				if (SelectRange(node.Item)) break;
			}
			// Called when the range was picked upward from the anchor.
			if (_last.NextIndex < _from.NextIndex) ReverseSelection();
			_selection = false;
		}

		/// <summary>
		/// Returns true once the far end of the range has been reached, which ends the walk. Only
		/// items of the same ItemType as the far end are selected, so a range does not mix item
		/// types.
		/// </summary>
		private bool SelectRange(Item item)
		{
			if (_inRange == null)
			{
				if (item == _from) _inRange = _last;
				if (item == _last) _inRange = _from;
			}

			if (_inRange != null)
			{
				if (_inRange.Type == item.Type)
				{
					item.IsSelected = true;
					AddSelectedItem(item, false);
				}
				if (item == _inRange) return true;
			}

			if (item.Type == ItemType.Application || !item.IsExpanded || item.Node.Children == null) return false;
			return item.Node.Children.Any(node => SelectRange(node.Item));
		}

		private void OnSelectionChanged(Item item)
		{
			if (_selection) return;
			if (item == null) return;
			// With Ctrl up, only a newly selected item matters; with Ctrl down, deselection is
			// handled too.
			if (!item.IsSelected && !Keyboard.IsKeyDown(Key.LeftCtrl) && !Keyboard.IsKeyDown(Key.RightCtrl)) return;

			BringIntoView(item);

			if (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift))
			{
				_last = item;
				SelectRange();
				return;
			}

			if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
			{
				// Ctrl toggles the item while keeping the other selected items.
				if (item.IsSelected) AddSelectedItem(item, false);
				else RemoveSelectedItem(item);
				return;
			}

			// A plain click replaces the selection and resets the anchor.
			_selection = true;
			AddSelectedItem(item, true);
			_from = _last = item;
			_selection = false;
		}

		public void OnSelectionChanged(object sender, SelectionChangedEvent e)
		{
			// Ignores selections this control raised itself and double clicks.
			if (sender.Equals(this)) return;
			if (e.ClickCount > 1) return;

			foreach (Item item in e.Items) OnSelectionChanged(item);
		}

		/// <summary>
		/// Gets or sets the adorner bitmap.
		/// </summary>
		public BitmapSource AdornerBitmap
		{
			get { return _adornerBitmap; }
			private set
			{
				_adornerBitmap = value;
				// Raises PropertyChanged so bindings to the drag image refresh.
				OnPropertyChanged("AdornerBitmap");
			}
		}

		private void StopDragging()
		{
			CommandManager.InvalidateRequerySuggested();
			// Resets the cancel flag so the next mouse press can start a drag.
			DragDropHelper.CancelDrag = false;
			AdornerBitmap = null;
			Next.DragDropHelper.HideAdorner();
		}

		private void DoDrag(TreeItem item)
		{
			if (item == null) return;
			// The selected items are passed under the "items" key, which CanDrop and OnDrop read
			// back.
			var items = NodeSelection.GetItems();
			try
			{
				var data = new DataObject();
				data.SetData("items", items);

				AdornerBitmap = item.Item.CreateAdorner();
				NodeSelection.Preview = null;
				// Records the selected nodes as an undo step before anything moves.
				UndoManager.AddChange(NodeSelection.GetNodes(), "Move");

				Next.DragDropHelper.ShowAdorner(new DragDropAdorner(this));

				// DoDragDrop blocks until the drop finishes or is cancelled, so the finally block
				// runs after the whole drag.
				DragDrop.DoDragDrop(item, data, DragDropEffects.Copy);
			}
			catch (Exception x)
			{
				Console.WriteLine(x.ToString());
			}
			finally
			{
				items.Clear();
				StopDragging();
			}
		}

		private void OnMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
		{
			_mouseDown = false;
			e.Handled = true;
			// A cancelled drag leaves CancelDrag set; the button release clears it so a new drag
			// can start.
			if (!DragDropHelper.CancelDrag) return;
			DragDropHelper.CancelDrag = false;
		}

		private void OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			e.Handled = true;
			// Double clicks do not arm a drag.
			if (e.ClickCount != 1) return;

			_mouseDown = true;
			// Position is relative to the root element, the same reference used in OnMouseMove.
			_startDrag = e.GetPosition(null);
			DragDropHelper.Position = _startDrag;
		}

		private void OnMouseMove(object sender, MouseEventArgs e)
		{
			// Releasing the button outside this control disarms the drag here.
			if (e.LeftButton != MouseButtonState.Pressed) _mouseDown = false;

			if (!_mouseDown || DragDropHelper.IsDragging || DragDropHelper.CancelDrag) return;
			e.Handled = true;

			var position = e.GetPosition(null);

			// A drag starts only after the pointer passes the system minimum drag distance on
			// either axis.
			bool enabled = _startDrag.X >= 0 && _startDrag.Y >= 0 && (Math.Abs(_startDrag.Y - position.Y) > SystemParameters.MinimumVerticalDragDistance ||
				Math.Abs(_startDrag.X - position.X) > SystemParameters.MinimumHorizontalDragDistance);


			if (AllowDrag && IsEnabled() && enabled) DoDrag(e.OriginalSource.GetParent<TreeItem>());
		}

		protected override void OnQueryContinueDrag(QueryContinueDragEventArgs e)
		{
			base.OnQueryContinueDrag(e);
			// Escape or a right-button press cancels the drag, and the flag stops a new drag from
			// starting at once.
			if (e.EscapePressed || e.KeyStates.HasFlag(DragDropKeyStates.RightMouseButton))
			{
				e.Action = DragAction.Cancel;
				DragDropHelper.CancelDrag = true;
				return;
			}

			// No buttons or modifier keys held means the left button was released, so the drop
			// happens.
			if (e.KeyStates == DragDropKeyStates.None) e.Action = DragAction.Drop;
		}

		protected override void OnDragLeave(DragEventArgs e)
		{
			if (!Equals(e.Source, this)) Next.DragDropHelper.HideAdorner();
		}

		protected override void OnDragOver(DragEventArgs e)
		{
			base.OnDragOver(e);

			e.Handled = true;
			e.Effects = CanDrop(e) ? DragDropEffects.Copy : DragDropEffects.None;

			var position = e.GetPosition(ctlCanvas);
			// A position at the canvas origin is ignored.
			if (Math.Abs(position.X) < 1 && Math.Abs(position.Y) < 1) return;

			Next.DragDropHelper.MoveAdorner(e);

			// Dragging within 20 units of the top or bottom edge scrolls one row in that direction
			// on each DragOver.
			var offset = 0.0;
			if (position.Y < 20) offset = -35;
			else if (position.Y > ctlCanvas.ActualHeight - 20) offset = +35;

			if (Math.Abs(offset) < 1) return;

			ctlScroll.Value += offset;
			Render();
		}

		private Item GetTarget(DragEventArgs e)
		{
			var position = e.GetPosition(ctlCanvas);
			// Turns the pointer's Y into a row number: Y 50 with the scroll at 100 gives
			// floor(150/35) = 4.
			var top = Math.Floor((position.Y + ctlScroll.Value) / 35);

			var hit = new List<Item>();
			foreach (Node node in Root.Node.Children) GetRange(node.Item, top, top, ref hit);

			return hit.Count > 0 ? hit[0] : null;
		}

		protected bool CanDrop(DragEventArgs e)
		{
			var items = e.Data.GetData("items") as List<Item>;
			if (items == null) return false;

			var target = GetTarget(e);
			// Every dragged item must accept the row under the pointer.
			return target != null && items.All(item => item.CanDrop(target));
		}

		protected override void OnDrop(DragEventArgs e)
		{
			var items = e.Data.GetData("items") as List<Item>;
			if (items == null) return;
			if (!CanDrop(e)) return;

			base.OnDrop(e);

			var target = GetTarget(e);
			// Dropping an item onto itself or onto another dragged item does nothing.
			if (target != null && !items.Contains(target))
			{
				// All dragged nodes are removed first so the target's index is read after the
				// removals.
				foreach (Item item in items) item.Node.RealParent.Children.Remove(item.Node);
				var index = target.Node.RealParent.Children.IndexOf(target.Node);

				foreach (Item item in items)
				{
					// Items of the target's type land just before it as its siblings; children
					// [A,T,B] with B dropped on T become [A,B,T]. Items of another type are
					// appended as children of the target.
					if (item.Type == target.Type) target.Node.RealParent.Children.Insert(index++, item.Node);
					else target.Node.Children.Add(item.Node);
				}

				ItemHelper.OnUpdateLayout(this, Root);
			}

			if (DragDropHelper.IsDragging) return;

			StopDragging();
		}

		private void GotoFirst(Node node)
		{
			if (node.Children != null && node.Children.Count > 0)
			{
				node = node.Children[0];

				Select(node.Item);
				ItemHelper.SelectItem(this, node.Item, 1);
			}
		}

		/// <summary>
		/// Follows the last child at each level, expanded or not, and stops at a leaf or an
		/// Application node.
		/// </summary>
		private void GotoLast(Node node)
		{
			if (node.Children != null && node.Children.Count > 0 && node.Type != ItemType.Application)
			{
				GotoLast(node.Children.Last());
				return;
			}
			Select(node.Item);
			ItemHelper.SelectItem(this, node.Item, 1);
		}

		private void OnKeyDown(object sender, KeyEventArgs e)
		{
			// The handler is on the whole window, so keys are only taken while this control itself
			// has focus.
			if (!Equals(Keyboard.FocusedElement, this)) return;

			if (!IsEnabled())
			{
				e.Handled = true;
				return;
			}

			if (Keyboard.IsKeyDown(Key.Tab))
			{
				// Tab and Shift+Tab move to the next or previous field instead of moving inside
				// the tree.
				if (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift)) RenvaVel.NavigationCommands.PrevField.Execute(null);
				else RenvaVel.NavigationCommands.NextField.Execute(null);

				e.Handled = true;
				return;
			}

			if (Keyboard.IsKeyDown(Key.Home))
			{
				e.Handled = true;
				GotoFirst(Root.Node);
				return;
			}

			if (Keyboard.IsKeyDown(Key.Prior))
			{
				e.Handled = true;
				// PageUp and PageDown scroll by one viewport without changing the selection.
				ctlScroll.Value -= ctlCanvas.ActualHeight;
				Render();
				return;
			}

			if (Keyboard.IsKeyDown(Key.Next))
			{
				e.Handled = true;
				ctlScroll.Value += ctlCanvas.ActualHeight;
				Render();
				return;
			}

			if (Keyboard.IsKeyDown(Key.End))
			{
				e.Handled = true;
				GotoLast(Root.Node);
				return;
			}

			if (Keyboard.IsKeyDown(Key.Left))
			{
				e.Handled = true;
				// On a Group or Table, Left only collapses it and Right only expands it; other
				// items pass the key on to the viewer commands.
				if (_last != null && (_last.Type == ItemType.Group || _last.Type == ItemType.Table))
				{
					if (_last.IsExpanded) _last.IsExpanded = false;
					return;
				}
				ViewerCommands.MoveLeft.Execute(null);
				return;
			}

			if (Keyboard.IsKeyDown(Key.Right))
			{
				e.Handled = true;
				if (_last != null && (_last.Type == ItemType.Group || _last.Type == ItemType.Table))
				{
					if (!_last.IsExpanded) _last.IsExpanded = true;
					return;
				}
				ViewerCommands.MoveRight.Execute(null);
				return;
			}

			Item item = null;

			if (Keyboard.IsKeyDown(Key.Up))
			{
				e.Handled = true;
				var node = _last?.Node.GetPrevVisible();
				if (node != null) item = node.Item;
			}

			if (Keyboard.IsKeyDown(Key.Down))
			{
				e.Handled = true;
				var node = _last?.Node.GetNextVisible();
				if (node != null) item = node.Item;
			}

			// Any other key, or an arrow key at the first or last visible row, ends here.
			if (item == null) return;

			e.Handled = true;
			// Shift+arrow extends the range from the anchor to the new item.
			if (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift))
			{
				_last = item;
				SelectRange();
				ItemHelper.SelectItem(this, item, 1);
				return;
			}

			BringIntoView(item);

			// A plain arrow key moves the single selection; _selection hides the resulting
			// notification from OnSelectionChanged.
			_selection = true;
			AddSelectedItem(item, true);

			ItemHelper.SelectItem(this, item, 1);
			_from = _last = item;

			_selection = false;
		}

		private void OnScroll(object sender, ScrollEventArgs args)
		{
			Render();
		}

		private void OnSizeChanged(object sender, SizeChangedEventArgs args)
		{
			Update();
		}

		private void OnPreviewMouseDown(object sender, MouseButtonEventArgs e)
		{
			if (!IsEnabled())
			{
				e.Handled = true;
				return;
			}

			var position = e.GetPosition(ctlCanvas);
			// Finds the item in the clicked row the same way GetTarget does for drops.
			var top = Math.Floor((position.Y + ctlScroll.Value) / 35);

			var hit = new List<Item>();
			if (Root != null) foreach (Node node in Root.Node.Children) GetRange(node.Item, top, top, ref hit);
			var target = hit.Count > 0 ? hit[0].Node : null;

			// A click on any other row ends an active rename.
			if (Node.Renaming != null && !Equals(Node.Renaming, target)) Node.Renaming.StopRenaming(false);
			foreach (var child in ctlCanvas.Children)
			{
				var item = child as TreeItem;
				if (item?.Item == null) continue;

				if (Node.Renaming != null && Equals(Node.Renaming, item.Item.Node))
				{
					// If the node being renamed is on screen, its cell keeps the focus instead of
					// the tree.
					item.SetFocus();
					return;
				}
			}

			Focus();
		}

		private void OnPreviewMouseWheel(object sender, MouseWheelEventArgs e)
		{
			e.Handled = true;
			// Scrolls by the raw wheel delta, so one standard notch of 120 moves 120 units, a bit
			// more than three rows.
			ctlScroll.Value -= e.Delta;
			Render();
		}

		/// <summary>Occurs when a property value changes.</summary>
		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// Occurs when a property changed.
		/// </summary>
		public void OnPropertyChanged(object sender, PropertyChangedEventArgs args)
		{
			// ItemHelper.Locked set to true suspends all relayout.
			if (Equals(Next.ItemHelper.Locked, true)) return;
			if (args.PropertyName == "Children" || args.PropertyName == "IsExpanded")
			{
				// Structure and expansion changes relayout the tree, except during a scan;
				// FastMode posts the update so several changes in a row do not each run it at
				// once.
				if (!GlobalContext.Instance.IsScanning)
				{
					if (SystemVariables.FastMode) Dispatcher.BeginInvoke(new Action(Update));
					else Update();
				}
			}
		}

		/// <summary>
		/// Call this method from the set accessor of a property,
		/// to send notification that the property value has been changed.
		/// </summary>
		/// <param name="propertyName">Name of the property used to notify listeners.</param>
		protected void OnPropertyChanged(string propertyName)
		{
			try
			{
				// A failing subscriber is logged instead of stopping the property setter.
				PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
			}
			catch (Exception x)
			{
				Log.TraceException(x);
			}
		}

	}
}
