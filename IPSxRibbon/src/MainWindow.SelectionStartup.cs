/*
 * Turns a selected tree or list node into what the main window's panes show, sets the application
 * up when the window loads, and handles a few window-level tasks. Tree and list selection events
 * reach Show, which expands ancestors, records history, picks the list root, sets the current page
 * and image on the shared Selection, and passes single pages to ShowImage. The isRefreshing flag
 * blocks nested Show calls while a refresh is running. OnLoaded installs WindowProc as a native
 * message hook, registers plugins and pane callbacks, and parses the command line into cmdOptions.
 * WindowProc enforces a minimum window size, follows taskbar changes, accepts scan requests from
 * other processes and passes remaining messages to the scanner factory.
 */
using IPSx.Api;
using RenvaVel;
using IPSxCore;
using IPSxDesigner;
using NorbeTo;
using DraneTia;
using SydaDor;
using Microsoft.Win32;
using System.Windows.Controls.Ribbon;
using Next;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Resources;
using System.Runtime.InteropServices;
using System.ServiceProcess;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using WPFLocalizeExtension;
using WPFLocalizeExtension.Engine;
using Image = IPSxCore.Image;
using Page = IPSxCore.Page;
using TreeView = IPSxDesigner.TreeView;

namespace IPSxRibbon
{
	public partial class MainWindow : IProgressListener, IApplication, IEventListener, System.ComponentModel.INotifyPropertyChanged, IHierarchicalDataClipBoardHost, IException
	{
		/// <summary>
		/// The static WindowProc reaches the window through this property, and only code inside
		/// MainWindow can set it.
		/// </summary>
		public static MainWindow Instance { get; private set; }

		public static bool IsBundleVersion { get; set; }

		public static bool IsLimitedOnStart { get; set; }

		#region Properties

		public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

		protected void OnPropertyChanged(string propertyName)
		{
			if (PropertyChanged != null)
				PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
		}

		/// <summary>
		/// A null property name tells WPF bindings that every property changed, so all bound values
		/// are read again.
		/// </summary>
		protected void OnAllPropertyChanged()
		{
			OnPropertyChanged(null);
		}
		#endregion

		public NodeColor LastColor { get; set; }

		public bool IsDebugging { get; set; }

		/// <summary>
		/// A minimized window is restored as maximized, not to its previous size, before it is
		/// activated.
		/// </summary>
		public void ActivateMe()
		{
			if (WindowState == WindowState.Minimized)
				WindowState = WindowState.Maximized;

			// Only works if process is not minimized
			Activate();
		}

		/// <summary>
		/// The arguments of the second instance are ignored; the running window is only brought
		/// forward.
		/// </summary>
		public void OnNewInstance(string[] args) // Included in IApplication
		{
			ActivateMe();

			// Don't do anything else, due to risky specific actions at startup
		}

		/// <summary>
		/// When the image view is visible and holds a node, that single node takes the place of the
		/// tree or list selection.
		/// </summary>
		private IEnumerable<Node> SelectedItems // List of all selected items (selected in Explorer pane)
		{
			get
			{
				if (ImageView.IsVisible && ImageView.Node != null)
					return new Node[] { ImageView.Node };
				else
					return NodeSelection.Nodes;
			}
		}

		/// <summary>
		/// Returns GetFolder of SelectedItem, or null when there is no selected item.
		/// </summary>
		private Folder SelectedFolder
		{
			get
			{
				var item = SelectedItem;
				return item != null ? item.GetFolder() : null;
			}
		}

		/// <summary>
		/// The setter raises PropertyChanged so bindings pick up a replaced collection.
		/// </summary>
		public IEnumerable AvailableScanModes
		{
			get { return _availableScanModes; }
			set
			{
				_availableScanModes = value;
				OnPropertyChanged("AvailableScanModes");
			}
		}

		/// <summary>
		/// Replacing the collection needs this notification; adding to or removing from the
		/// ObservableCollection raises its own change events.
		/// </summary>
		public ObservableCollection<Control> AvailableInputs
		{
			get { return availableInputs; }
			set
			{
				availableInputs = value;
				OnPropertyChanged("AvailableInputs");
			}
		}

		public ObservableCollection<Control> AvailableOutputs
		{
			get { return availableOutputs; }
			set
			{
				availableOutputs = value;
				OnPropertyChanged("AvailableOutputs");
			}
		}

		public ServiceController[] ServiceList
		{
			get { return ProjectManagerHelper.ServiceList; }
		}

		public bool UseRemoteServer
		{
			get { return ManagedProjectServiceSettings.Settings.UseRemoteServer; }
		}

		public bool ActivityInProgress { get; set; }

		public Node GetFirstPage()
		{
			return document?.Find(ItemType.Page);
		}

		/// <summary>
		/// Shows an image node in the viewer and fills the operations tree; page is the page node
		/// when the image was reached through its page. Nothing happens while scanning or in design
		/// mode.
		/// </summary>
		void ShowImage(Node node, Node page = null)
		{
			if (IsScanning || IsInDesignMode)
				return;

			// True only when moving to a node under a different parent than the displayed image,
			// for example from an image of one page to an image of another page.
			bool searchStarting = node != null && node.Parent != null && ImageView.Image != null && node.Parent != ImageView.Image.Parent;
			ImageView.Set(node, page);
			UpdateProperties();

			operationsTree.OriginalImage = node.Item as Image;
			operationsTree.SetImage(node.Item as Image);

			Image image = node.Item as Image;
			if (!IsScanning)
			{
				// The operations pane is shown only for images with at least one operation. For an
				// image without operations its visibility is left as it was.
				if (node.Type == ItemType.Image)
				{
					if (image != null && image.Operations != null && image.Operations.Any())
					{
						RequestPropertiesAndMoreVisibility(expOperations, Visibility.Visible);
						operationsTree.Visibility = Visibility.Visible;
					}
				}
				else
				{
					// Other node types hide the operations pane and tree.
					expOperations.Visibility = Visibility.Collapsed;
					operationsTree.Visibility = Visibility.Collapsed;
				}
			}

			List.Visibility = Visibility.Hidden;
			ImageViewer.Tool = Tool.Zoom;
			ImageViewer.Visibility = Visibility.Visible;

			// A zone selected on the previous page or image would point at the wrong content, so
			// it is deselected and the zones are redrawn.
			if (searchStarting && ImageViewer.CurrentZone != null)
			{
				// We are displaying new page/image: current zone is probably no longer valid
				ImageViewer.CurrentZone.IsSelected = false;
				ImageViewer.CurrentZone = null;
				ImageViewer.RedrawZones();
			}

			// Image edits recorded for the previous image are dropped, so undo cannot apply them
			// to this one.
			UndoManager.ClearImageChanges();
		}

		/// <summary>
		/// Updates every pane for node. syncNavigation also selects the item in the tree, store
		/// records the node in history, and view moves the list root and allows a page image to be
		/// shown. open only matters while scanning.
		/// </summary>
		private void Show(Node node, bool open = false, bool syncNavigation = true, bool store = true, bool view = true)
		{
			// Calls made while isRefreshing is set are ignored, which keeps selection events
			// raised by the updates below from starting a second refresh.
			if (isRefreshing || node == null)
				return;

			// Unfold in tree
			for (Node parent = node.RealParent; parent != null && parent.Type != ItemType.Workspace; parent = parent.RealParent)
				if (!parent.IsExpanded)
					parent.IsExpanded = true;

			if (!IsScanning && store)
				StoreInHistory(node);

			// Root item of the List/Tiles
			Item listRoot = node.Item;
			// Walks up through Node.Parent until it reaches a Batch or Scrap item or the top. For
			// an image with a batch among its ancestors, the list shows that batch.
			for (; listRoot.Node.Parent != null && listRoot.Type != ItemType.Batch && listRoot.Type != ItemType.Scrap; listRoot = listRoot.Node.Parent.Item) ;

			// While scanning, the list root follows the node even when view is false.
			if (view || IsScanning)
				List.Root = listRoot;

			// The image is shown only for one selected page, outside scanning and with view set.
			// The list is also collapsed in Designer state.
			bool isImageShown = !IsScanning && view && node.Item.Type == ItemType.Page && NodeSelection.Nodes.Count == 1;
			List.Visibility = isImageShown || _state == MainWindowState.Designer ? Visibility.Collapsed : Visibility.Visible;
			ImageViewer.Visibility = boolToVisibility(isImageShown);

			if (!isImageShown)
			{
				operationsTree.OriginalImage = null;
				operationsTree.CurrentImage = null;
			}

			// Nodes whose parent is Node.Pending stop after the list and viewer updates, before
			// details and selection are touched. The root node is exempt.
			if (node != root && node.RealParent == Node.Pending)
				return;

			ItemType nodeType = node.Type;
			ThumbnailZoom.IsEnabled = nodeType != ItemType.Workspace && nodeType != ItemType.Folder;
			// While scanning, an image node or an opened page changes nothing beyond this point.
			if (IsScanning && (nodeType == ItemType.Image || nodeType == ItemType.Page && open))
				return;

			try
			{
				ItemType type = node.Type;

				ItemPath.Set(node);
				// Set before the updates; the finally block clears it even when an update throws.
				isRefreshing = true;
				document = null;
				pageLast = 0;

				Page page = null;
				Node currentPage = null;
				Node currentImage = null;
				// A page node supplies its best image, and an image node supplies its real parent
				// as the page. Any other type leaves both null, which clears the current page and
				// image on Selection.
				if (type == ItemType.Page)
				{
					currentPage = node;
					currentImage = node.GetBestImage()?.Node;
				}
				else if (type == ItemType.Image)
				{
					currentPage = node.RealParent;
					currentImage = node;
				}

				if (currentPage != null)
					page = currentPage.Item as Page;
				Selection.Instance.CurrentPage = page;

				Image image = null;
				if (currentImage != null)
					image = currentImage.Item as Image;
				Selection.Instance.CurrentImage = image;

				// ShowImage receives the page node only when a page was selected; for an image
				// node it gets null.
				if (isImageShown && currentImage != null)
					ShowImage(currentImage, type == ItemType.Page ? node : null);

				// To keep tree in synch
				if (syncNavigation)
					Tree.Select(type != ItemType.Workspace? node.Item : null);

				// Image nodes get their image back in the operations tree even when it was cleared
				// above because no image is shown.
				if (node != null && node.Item is Image)
					operationsTree.SetImage(node.Item as Image);

				UpdateFields(node);

				UpdateDetails();
				if (Details.IsVisible)
					Details.Set(node);

				UpdateRightPanel();

				// A missing UserSettings.Current counts as AdvancedHighlight being off; when on,
				// matches from all three fieldsets are highlighted on the page.
				if (type == ItemType.Page)
				{
					ImageViewer.HidePreview();
                    if (UserSettings.Current?.AdvancedHighlight ?? false)
                    {
                        // On Fieldset display, check if current page
                        // contains searched fields
                        HighlightSearchLocations(Fields0, node);
                        HighlightSearchLocations(Fields1, node);
                        HighlightSearchLocations(Fields2, node);
                    }
				}
			}
			catch (Exception exception)
			{
				// Failures are logged and not rethrown, so a bad node leaves the panes partly
				// updated rather than ending the selection handler.
				Log.TraceException(exception);
			}
			finally
			{
				isRefreshing = false;
			}
		}

		/// <summary>
		/// A fieldset without a FieldsSource is skipped. Each field is checked, and when its value
		/// is a List&lt;List&lt;Field&gt;&gt; every cell in every row is checked too.
		/// </summary>
		private void HighlightSearchLocations(FieldsetUI fieldset, Node node)
		{
			if (fieldset.FieldsSource == null)
				return;

			foreach (var field in fieldset.FieldsSource.Fields)
			{
				HighlightIfOnPage(node, field);
				if (field.Value is List<List<Field>>)
				{
					foreach (var list in field.Value as List<List<Field>>)
						foreach (var cell in list)
						{
							HighlightIfOnPage(node, cell);
						}
				}
			}
		}

		/// <summary>
		/// Page index -1 counts as every page. A field on page 2 is highlighted only when node is
		/// page 2, while a field with index -1 is highlighted on any page.
		/// </summary>
		private void HighlightIfOnPage(Node node, Field field)
		{
			if (field.GetPageIndex() == node.GetPageIndex() || field.GetPageIndex() == -1)
				ImageViewer.Highlight(field);
		}

		/// <summary>
		/// Only events from the tree view, tree items and list items are handled, and only the
		/// first selected item is shown. A single click on a list item passes view false, so the
		/// list root stays and no image opens; other clicks pass view true.
		/// </summary>
		private void OnSelectionChanged(object sender, SelectionChangedEvent args)
		{
			if (args.Items == null || args.Items.Count < 1)
				return;

			if (!((sender is TreeView) || (sender is TreeItem) || (sender is ListItem)))
				return;

			Item item = args.Items[0];
			if (item != null)
				Show(item.Node, false, false, true, !(sender is ListItem && args.ClickCount == 1));
		}

		/// <summary>
		/// Refreshes the details pane only when it becomes visible, not when it is hidden.
		/// </summary>
		private void OnDetailsVisibilityChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			if (!Details.IsVisible)
				return;

			Details.Refresh();
		}

		/// <summary>
		/// Keeps the ribbon toggle and the project setting in step with the hidden speedometer.
		/// </summary>
		private void OnSpeedoMeterHide(object sender, RoutedEventArgs e)
		{
			Speedo.Visibility = Visibility.Hidden;
			rbnSpeed.IsChecked = false;

			if (Project.Current != null)
				Project.Current.ShowSpeedometer = false;
		}

		private void rbnSpeedo_Click(object sender, RoutedEventArgs e)
		{
			Speedo.AutoDisplay = rbnSpeed.IsChecked == true;
			// Visible only when enabled, not hidden by the user setting, and outside Designer
			// state.
			Speedo.Visibility = Speedo.AutoDisplay && !UserSettings.Current.HideSpeedo && _state != MainWindowState.Designer ? Visibility.Visible : Visibility.Hidden;
			if (Project.Current != null)
				Project.Current.ShowSpeedometer = Speedo.AutoDisplay;
		}

		/// <summary>
		/// A missing or unparsable Tag gives size 0, and an index beyond the table is set to its
		/// last entry. With three sizes, a Tag of "9" becomes 2.
		/// </summary>
		private void OnSpeedoMeterSize(object sender, RoutedEventArgs e)
		{
			var menu = sender as MenuItem;
			if (menu == null)
				return;

			int size;
			int.TryParse(menu.Tag as string, out size);

			if (size >= SpeedMeterSize.Length)
				size = SpeedMeterSize.Length - 1;

			Speedo.Width = SpeedMeterSize[size];

			if (Project.Current != null)
				Project.Current.SpeedometerSize = size;
		}

		/// <summary>
		/// Bit 0 picks left or right, and values up to 1 place it at the top: 0 top-left, 1
		/// top-right, 2 bottom-left, 3 bottom-right. An unparsable Tag gives 0.
		/// </summary>
		private void OnSpeedoMeterLocation(object sender, RoutedEventArgs e)
		{
			var menu = sender as MenuItem;
			if (menu == null)
				return;

			int location;
			int.TryParse(menu.Tag as string, out location);

			Speedo.HorizontalAlignment = (location & 1) == 0 ? HorizontalAlignment.Left : HorizontalAlignment.Right;
			Speedo.VerticalAlignment = location <= 1 ? VerticalAlignment.Top : VerticalAlignment.Bottom;

			if (Project.Current != null)
				Project.Current.SpeedometerLocation = location;
		}

		#region SINGLE INSTANCE METHODS

		/// <summary>
		/// Clearing the last error first lets a zero return from SetWindowLong be checked against
		/// GetLastError, because zero is also a valid previous value.
		/// </summary>
		private static int SetUserData(IntPtr window, int value)
		{
			SetLastError(0);
			return SetWindowLong(window, GWL_USERDATA, value);
		}

		/// <summary>
		/// Static hook for the window's native messages. It uses Instance for window-specific work
		/// and returns zero on every path.
		/// </summary>
		private static IntPtr WindowProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
		{
			if (msg == Taskbar.NotifyMessage)
			{
				Taskbar.Instance.ReadState();
				Instance.UpdateMax(hwnd);
				handled = true;
			}
			else if (msg == Win32.WMMINMAXINFO)
			{
				Taskbar.Instance.ReadState();
				Win32.GetMinMaxInfo(hwnd, lParam, minSize, maxSize);
				Instance.UpdateMax(hwnd);
				handled = true;
			}
			else if (msg == Win32.WM_WINDOWPOSCHANGING)
			{
				// When bit 2 of the flags is set, the message is left alone.
				var wp = (WINDOWPOS)Marshal.PtrToStructure(lParam, typeof(WINDOWPOS));
				if ((wp.flags & 2) != 0)
					return IntPtr.Zero;
				Window window = (Window)HwndSource.FromHwnd(hwnd).RootVisual;
				if (window == null)
					return IntPtr.Zero;

				// Sizes below 640 by 480 are raised, for example a width of 500 becomes 640. The
				// structure is written back and marked handled only when something changed.
				bool isChanged = false;
				if (wp.cx < 640)
				{
					wp.cx = 640;
					isChanged = true;
				}
				if (wp.cy < 480)
				{
					wp.cy = 480;
					isChanged = true;
				}

				if (!isChanged)
					return IntPtr.Zero;

				Marshal.StructureToPtr(wp, lParam, true);
				handled = true;
			}
			else if (msg == Win32.WM_COPYDATA)
			{
				// Only data tagged with cmdInterProcess is read as AutomaticOptions and starts a
				// scan. Any WM_COPYDATA is marked handled, whatever its tag.
				CopyDataStruct cp = (CopyDataStruct)Marshal.PtrToStructure(lParam, typeof(CopyDataStruct));

				if ((int)cp.dwData == cmdInterProcess && Instance != null)
				{
					AutomaticOptions options = (AutomaticOptions)Marshal.PtrToStructure(cp.lpData, typeof(AutomaticOptions));
					Instance.OnScanningButton(options);
				}
				handled = true;
			}
			else if (twainFactory != null && twainFactory.ProcessMessage((ushort)msg) == 0)
				handled = true;

			return IntPtr.Zero;
		}

		/// <summary>
		/// Acts only for the main window handle. When the maximum changes, the minimum is set to
		/// the new maximum if that is smaller, else back to the stored minimum size scaled by DPI.
		/// A maximum width of 600 with a minimum of 640 gives a minimum of 600, so the minimum
		/// never exceeds the maximum.
		/// </summary>
		private void UpdateMax(IntPtr hwnd)
		{
			if (hwnd != WindowHandle)
				return;

			double widthMax, heightMax;
			Win32.GetMaximum(hwnd, out widthMax, out heightMax);

			Point dpi = DipHelper.GetSystemDpiFactor();
			if (Math.Abs(widthMax - MaxWidth) > 0.0)
			{
				MaxWidth = widthMax;
				MinWidth = widthMax < MinWidth ? widthMax : minSize.cx / dpi.Y;
			}
			if (Math.Abs(heightMax - MaxHeight) > 0.0)
			{
				MaxHeight = heightMax;
				MinHeight = heightMax < MinHeight ? heightMax : minSize.cy / dpi.Y;
			}
		}
		#endregion // SINGLE INSTANCE METHODS

		/// <summary>
		/// Only arguments starting with - or / are parsed as options, and cmdOptions is created
		/// only when one appears. Unknown options are ignored. "project" is a prefix:
		/// "-projectInvoices" sets the project name to "Invoices".
		/// </summary>
		private void ParseCommandLine(string[] commandLineArgs)
		{
			foreach (var arg in commandLineArgs)
			{
				if (string.IsNullOrWhiteSpace(arg))
					continue;

				if (arg[0] == '-' || arg[0] == '/')
				{
					if (cmdOptions == null)
						cmdOptions = new AutomaticOptions();

					var option = arg.Remove(0, 1);
					if (option.Equals("scan", StringComparison.InvariantCultureIgnoreCase) || option.Equals("s", StringComparison.InvariantCultureIgnoreCase))
					{
						cmdOptions.Scan = true;
					}
					else if (option.Equals(@"nb", StringComparison.CurrentCultureIgnoreCase))
						cmdOptions.NewBatch = true;
					else if (option.Equals(@"nd", StringComparison.CurrentCultureIgnoreCase))
						cmdOptions.NewDocument = true;
					else if (option.StartsWith("project", StringComparison.CurrentCultureIgnoreCase))
					{
						cmdOptions.ProjectName = option.Substring(7);
					}
					else if (option.Equals("open", StringComparison.InvariantCultureIgnoreCase) || option.Equals("o", StringComparison.InvariantCultureIgnoreCase))
						SystemVariables.OpenLastProject = false;
				}
				else if (arg.IndexOf("JalviFen Pro") > 0 && File.Exists(arg))
				{
					if (cmdOptions == null)
						cmdOptions = new AutomaticOptions();

					cmdOptions.FromFolder = Path.GetDirectoryName(arg);
					cmdOptions.Scan = true;
				}
			}
		}
		/// <summary>
		/// A NotSupportedException leaves the arguments null, and parsing is skipped.
		/// </summary>
		private void ParseCommandLine()
		{
			string[] commandLineArgs = null;
			try
			{
				commandLineArgs = Environment.GetCommandLineArgs();
			}
			catch (NotSupportedException)
			{
			}

			if (commandLineArgs != null)
				ParseCommandLine(commandLineArgs);
		}

		/// <summary>
		/// The steps run in order: the hook is installed first so WindowProc sees messages, the
		/// exception handler is assigned before its event is subscribed, and the command line is
		/// parsed before the splash closes and plugins load.
		/// </summary>
		public void OnLoaded(object sender, RoutedEventArgs e)// Included in IApplication
		{
			hwndSource = HwndSource.FromHwnd(interop.EnsureHandle());
			if (hwndSource != null)
			{
				hwndSource.AddHook(WindowProc);
				SetUserData(hwndSource.Handle, 25253322);
			}

			Application.Current.MainWindow = this;
			PluginManager.Application = this;
			AppHelper.ExceptionHandler = this;
			Log.Initialize();
			Manager.Start(true, Modules.All, true);

			try
			{
				// The scanner factories are registered only when the scan library is present. A
				// failure is logged with a localized message and startup goes on.
				var twainPath = Path.Combine(SystemVariables.GetApplicationDir(), "DraneTia.Input.Scan" + SystemVariables.DllND);
				if (File.Exists(twainPath))
				{
					twainFactory = new InputScanFactory(twainPath);
					PluginManager.AddFactory(twainFactory, twainPath, true);
					PluginManager.AddFactory(new Scan32Factory("InputScan32"), null, true);
					PluginManager.AddFactory(new Scan32Factory("InputScanIsis32"), null, true);
				}
			}
			catch (Exception ex)
			{
				Log.TraceException(ex, LocalizeDictionary.GetString("ScannerPlugin"));
			}

			AppHelper.ExceptionHandler.ExceptionEvent += OnExceptionEvent;

			ParseCommandLine();

			AppHelper.CloseSplashScreen();
			Visibility = Visibility.Visible;

			PluginManager.LoadAll();

			InitApplicationMenuPanes();

			SearchControl.SearchCallback = OnSearch;
			SearchControl.NavigateCallback = OnNavigate;

			CurrentScanMode = ScanMode.All.First();
			projectTree.IsVisibleChanged += OnProjectTreeVisibilityChanged;

			// The first geometry of the icon drawing is recolored with the primary brush before
			// the same resource is used as the window icon.
			var groupDrawer = TryFindResource(SystemVariables.Icon) as DrawingGroup;
			var drawing = groupDrawer?.Children.FirstOrDefault() as GeometryDrawing;
			if (drawing != null)
			{
				drawing.Brush = TryFindResource("PrimaryColorBrush") as Brush;

			}

			Icon = TryFindResource(SystemVariables.Icon) as ImageSource;

			ResetOperations();

			if (SystemVariables.AssemblyName == "VelvaNia File")
			{
				IsExpress = true;
			}

			btnCheck.Visibility = boolToVisibility(SystemVariables.ImageFiltering);

			KeyDown += OnKeyDown;
        }

		/// <summary>
		/// One settings object is shared by the Operations control and Image.OperationStack, so
		/// changes made in one are seen by the other.
		/// </summary>
		private void ResetOperations()
		{
			var settings = PluginManager.GetFactory("ImageProcessing").CreateSettings() as OperationStackSettings;
			Operations.ShowCondition = false;
			Operations.Settings = settings;
			Image.OperationStack = settings;
		}

		private void OnKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
		{
			// Holding L, O, G and S together opens the log summary for the current project.
			if (Keyboard.IsKeyDown(Key.L) && Keyboard.IsKeyDown(Key.O) && Keyboard.IsKeyDown(Key.G) && Keyboard.IsKeyDown(Key.S))
				SummaryControl.ShowLogs(Project.Current, this, null, null);
		}

		/// <summary>
		/// Runs on a worker thread. The update window is created on the UI thread, then the method
		/// polls every second until setup can launch and the window reports ready.
		/// </summary>
		private void backgroudWorkerUpdate_DoWork(object sedner, System.ComponentModel.DoWorkEventArgs e)
		{
			// Needs to run on main thread, otherwise it crashes
			Application.Current.Dispatcher.BeginInvoke(new Action(() => { UpdateWindow.CreateUpdateThread(); }));

			while (!UpdateManager.CanLaunchSetup)
				System.Threading.Thread.Sleep(1000);

			while (!IsReady())
				System.Threading.Thread.Sleep(1000);
		}

		/// <summary>
		/// Removes old files, starts the downloaded installer for the requested version with
		/// restart suppressed, and shuts the application down.
		/// </summary>
		private void backgroundWorker_RunWorkerCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
		{
			UpdateManager.RemoveOldVersion();
			UpdateManager.ClearTempFiles();

			System.Diagnostics.Process.Start(Path.Combine(SystemVariables.AppSettingsDir, UpdateManager.AskedVersion, SystemVariables.AssemblyName + ".msi"), " REBOOT=ReallySuppress /norestart");
			Application.Current.Shutdown();
		}

		/// <summary>
		/// Points the static callbacks of the menu panes at this window's methods. PaneTemplates
		/// uses +=, so each extra call adds its handlers again.
		/// </summary>
		private void InitApplicationMenuPanes()
		{
			ProjectPropertiesControl.RefreshPermCallback = UpdatePermissions;
			ProjectPropertiesControl.StartDataUpdate = StartDataUpdate;
            ProjectPropertiesControl.StopDataUpdate = StopDataUpdate;
            ProjectPropertiesControl.OnRename = RenameProject;

			BatchesViewMainApp.OpeningCallback = OnLoadingProject;
			BatchesViewMainApp.OpenAndImportCallback = OpenAndImport;
			BatchesViewMainApp.CanOpenAndImportCallback = CanOpenAndImport;
			BatchesViewMainApp.OnDeleteBatch = OnDeleteBatch;
			BatchViewCustomItemMainApp.OpenAndImportCallback = OpenAndImport;
			BatchViewCustomItemMainApp.CanOpenAndImportCallback = CanOpenAndImport;
			BatchesViewMainApp.CloseCallBack= () => CloseProject(true);

			ProjectsNavigatorControl.LoadingCallback = OnLoadingProject;
			ProjectsNavigatorControl.CanDeleteCallback = CanDeleteProject;
			ProjectsNavigatorControl.OnDeleteProject = OnDeleteProject;
			ProjectsNavigatorControl.SaveCallback = SaveConfirm;
			ProjectsNavigatorControl.OnDeleteManagedProject = DeleteManagedProject;
			ProjectsNavigatorControl.OnStopDataUpdate = StopDataUpdate;
			ProjectsNavigatorControl.OnStartDataUpdate = StartDataUpdate;
			ProjectsNavigatorControl.ExportProjects = OnExportProjects;

			ProjectManagerSettingsControl.SaveCallback = SaveConfirm;
			ProjectManagerSettingsControl.CloseCallback = () => CloseProject(true);
			ProjectManagerSettingsControl.DisableCloseFileButton = () => MenuOpenProjects(true);
			ProjectManagerSettingsControl.UpdateRulesCallback = UpdatePermissions;

			LogSettingsControl.ExportDiag = ExportDiagData;

			UserData.AchievementDoneCallback = OnAchievementDone;

			PaneTemplates.OnCreateFrom += OnCreateProjectFrom;
			PaneTemplates.OnRefresh += OnRefreshTemplates;
			ProjectTemplatesControl.OpeningCallback = OnOpenProject;

			ProjectsNavigatorControl.CloseCallback = () => CloseProject(true);
			ProjectsNavigatorControl.OnRename = RenameProject;
			SimpleClipBoard.SelectItemCallBack = Remove;
		}

		/// <summary>
		/// Deletes files first, then subfolders, then the folder itself. Failures are swallowed, so
		/// a folder holding a file that could not be deleted stays in place.
		/// </summary>
		private static void TryDeleteDirectory(DirectoryInfo dir)
		{
			foreach (FileInfo file in dir.GetFiles())
				FileIO.TryDelete(file.FullName);
			foreach (DirectoryInfo subdir in dir.GetDirectories())
				TryDeleteDirectory(subdir);
			try
			{
				Directory.Delete(dir.FullName);
			}
			catch { }
		}
	}
}
