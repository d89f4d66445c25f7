/*
 * Drives what the main window shows for the current selection. A selection event or a reset leads
 * into Show, which expands the tree, records history and picks the list root. It then decides
 * whether a single page goes to the image viewer through ShowImage, and refreshes the current page
 * and image, fields, details and search highlights. The CanX handlers decide which commands are
 * enabled from SelectedItem and SelectedItems, which prefer the node open in the image view over
 * the list and tree selection. isRefreshing is shared state that keeps Show from re-entering while
 * it updates controls. On load the window also hooks its message procedure, parses command-line
 * switches and wires plugins.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media.Animation;
using IPSx.Api;
using RenvaVel;
using IPSxCore;
using IPSxDesigner;
using SydaDor;
using Microsoft.Windows.Controls.Ribbon;
using Next;
using WPFLocalizeExtension.Engine;
using Path = System.IO.Path;
using Point = System.Windows.Point;

namespace IPSxRibbon {
    public partial class MainWindow : IProgressListener, IApplication, IEventListener, INotifyPropertyChanged, IHierarchicalDataClipBoardHost, IException {
        /// <summary>
        /// The static WindowProc hook has no window instance, so it reaches UpdateMax and
        /// OnScanningButton through this property.
        /// </summary>
        public static MainWindow Instance { get; private set; }

        public static bool IsBundleVersion { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName) {
            if(PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// By the INotifyPropertyChanged convention, a null property name tells bindings that every
        /// property changed, so WPF re-reads all of them.
        /// </summary>
        protected void OnAllPropertyChanged() {
            OnPropertyChanged(null);
        }

        public NodeColor LastColor { get; set; }

        public bool IsDebugging { get; set; }

        /// <summary>
        /// Goes through SelectedItem, so a page open in the image view counts as a selection even
        /// when the list selection is empty.
        /// </summary>
        private bool HasSelection() {
            return SelectedItem != null;
        }

        /// <summary>
        /// If the window is not ready or rotate permission is missing, this returns without setting
        /// CanExecute, so the command stays disabled. In design mode only the image view's
        /// visibility matters. Otherwise a selection is needed, plus either a visible image view or
        /// an item type at or after ItemType.Page in the enum's order.
        /// </summary>
        private void CanRotate(object sender, CanExecuteRoutedEventArgs e) {
            if(!IsReady() || !RotatePermission)
                return;

            if(IsInDesignMode) {
                e.CanExecute = ImageView.IsVisible;
                return;
            }

            var ret = false;
            if(HasSelection()) {
                if(ImageView.IsVisible)
                    ret = true;
                else if(SelectedItem.Type >= ItemType.Page)
                    ret = true;
            }

            e.CanExecute = ret;
        }

        /// <summary>
        /// Without rotate permission CanExecute is left false; with it, the image viewer's own
        /// readiness check decides.
        /// </summary>
        private void CanAutoRotate(object sender, CanExecuteRoutedEventArgs e) {
            if(RotatePermission) ImageViewer.IsReady(sender, e);
        }
        /// <summary>
        /// Enabled only for a selection that is not the root.
        /// </summary>
        private void HasParent(object sender, CanExecuteRoutedEventArgs e) {
            var node = SelectedItem;
            e.CanExecute = node != null && !node.IsRoot;
        }

        /// <summary>
        /// The first selected node enables undelete if it is deleted itself or has a deleted side.
        /// The side check applies only to that node. Otherwise the whole selection is scanned for
        /// any deleted node, and null entries are skipped.
        /// </summary>
        private void CanUndelete(object sender, CanExecuteRoutedEventArgs e) {
            if(!IsReady() || !UndeletePermission)
                return;

            var node = SelectedItem;
            if(node != null)
                if(node.IsDeleted || node.HasDeletedSide) {
                    e.CanExecute = true;
                    return;
                }

            var nodes = SelectedItems;
            e.CanExecute = nodes != null && nodes.Any(n => n != null && n.IsDeleted);
        }

        private void CanExport(object sender, CanExecuteRoutedEventArgs e) {
            e.CanExecute = CanExport(SelectedItems);
        }

        /// <summary>
        /// Runs the same test as export over the root's direct children instead of the selection.
        /// </summary>
        private void CanExportAll(object sender, CanExecuteRoutedEventArgs e) {
            e.CanExecute = CanExport(root.Children);
        }

        private void CanDiscard(object sender, CanExecuteRoutedEventArgs e) {
            e.CanExecute = CanDiscard(SelectedItems);
        }
        /// <summary>
        /// Shared gates come first: the window is ready, design mode is off, the file menu is
        /// closed, and the current project, if any, allows export. A null or empty collection gives
        /// false. Otherwise the result is true at the first node whose batch node has pages and
        /// whose managed batch can either export or submit.
        /// </summary>
        private bool CanExport(IEnumerable<Node> nodes) {
            if(!IsReady() || IsInDesignMode || isFileMenuOpened)
                return false;

            if(Project.Current != null && !Project.Current.CanExport)
                return false;

            if(nodes == null || !nodes.Any())
                return false;

            foreach(var node in nodes) {
                var nodeBatch = node.GetBatch();
                if(nodeBatch?.Node != null && nodeBatch.Node.HasPages()) {
                    var mn = GetManagedBatch(node);
                    if(mn != null) {
                        if(mn.CanExport()) return true;
                        if(mn.CanSubmit()) return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Uses the same gates as CanExport, including the project's CanExport flag, but asks the
        /// managed batch only whether it can discard.
        /// </summary>
        private bool CanDiscard(IEnumerable<Node> nodes) {
            if(!IsReady() || IsInDesignMode || isFileMenuOpened)
                return false;

            if(Project.Current != null && !Project.Current.CanExport)
                return false;

            if(nodes == null || !nodes.Any())
                return false;

            foreach(var node in nodes) {
                var nodeBatch = node.GetBatch();
                if(nodeBatch?.Node != null && nodeBatch.Node.HasPages()) {
                    var mn = GetManagedBatch(node);
                    if(mn != null && mn.CanDiscard())
                        return true;
                }
            }

            return false;
        }
        /// <summary>
        /// A failed gate leaves CanExecute false. Processing also needs no scan in progress and no
        /// running processThread. The last clause rejects only a root of type Empty with no
        /// children. For example, a fresh empty Home root disables the command, while any child
        /// node enables it.
        /// </summary>
        private void CanProcess(object sender, CanExecuteRoutedEventArgs e) {
            if(!IsReady() || IsInDesignMode || isFileMenuOpened)
                return;

            if(Project.Current != null && !Project.Current.CanExport)
                return;

            var node = SelectedItem;
            e.CanExecute = !IsScanning && processThread == null && node != null && !node.IsDeleted &&
                           (node.Type != ItemType.Empty || !node.IsRoot || node.HasChildren());
        }
        /// <summary>
        /// Resets the window to the root. History, the selection singleton and the designer tree's
        /// selected flags are cleared before the views, so nothing points at the old project. The
        /// root is created or filled if missing, and the field panels and list are emptied. The
        /// tree is bound to the root, global variables are reset, and the first child is shown.
        /// </summary>
        private void Update() {
            ClearHistory();

            Selection.Instance.Clear();

            foreach(IHierarchicalData node in DesignerHelper.ProjectTree.SelectedItems)
                node.IsSelected = false;

            _designerPath = null;
            lastOperationTreeSelection = null;

            document = null;

            ImageView.Set(null, null, false, true);
            Details.Set(null);

            if(root == null)
                root = new RootFolder("Home").Node;

            if(!root.HasChildren()) root.CreateChildren();

            Fields0.Node = null;
            Fields1.Node = null;
            Fields2.Node = null;
            btnFields.IsChecked = true;

            List.Root = null;

            Tree.Root = root.Item;

            // Starts on the first entry under the root. If the root has no children, the root
            // itself is shown.
            var node2 = root;
            if(node2.Children != null && node2.Children.Count > 0)
                node2 = root.Children[0];

            GlobalContext.Instance.ClearVariables();
            GlobalContext.Instance.SetSystemVariables();

            Show(node2, false);
        }

        /// <summary>
        /// A node open in the visible image view wins. Otherwise the first node of NodeSelection is
        /// used, or null when that selection is empty.
        /// </summary>
        public Node SelectedItem => ImageView.IsVisible && ImageView.Node != null
            ? ImageView.Node
            : !NodeSelection.Nodes.Any() ? null : NodeSelection.Nodes[0];

        /// <summary>
        /// Returns a one-element array while the image view shows a node; otherwise it returns the
        /// live NodeSelection list.
        /// </summary>
        IEnumerable<Node> SelectedItems => ImageView.IsVisible && ImageView.Node != null
            ? new[] { ImageView.Node }
            : NodeSelection.Nodes;

        Folder SelectedFolder => SelectedItem?.GetFolder();

        public Node GetFirstPage() {
            return document?.Find(ItemType.Page);
        }

        /// <summary>
        /// Does nothing while scanning or in design mode. hasChangedParent is computed before
        /// ImageView.Set replaces ImageView.Image. It is true when the new node has a different
        /// parent from the image shown before, and is used below to drop the selected zone that
        /// belonged to the old image.
        /// </summary>
        private void ShowImage(Node node, Node page) {
            if(IsScanning || IsInDesignMode) return;
            var hasChangedParent = node != null
                && node.Parent != null
                && ImageView.Image != null
                && node.Parent != ImageView.Image.Parent;
            ImageView.Set(node, page);
            UpdateProperties();

            operationsTree.OriginalImage = node.Item as IPSxCore.Image;
            operationsTree.SetImage(node.Item as IPSxCore.Image);

            var img = node.Item as IPSxCore.Image;
            // The operations panel is shown for image nodes that carry at least one operation and
            // collapsed for other node types. An image node without operations leaves the panel's
            // visibility as it was.
            if(!IsScanning) {
                if(node.Type == ItemType.Image) {
                    if(img != null && (img.Operations != null && img.Operations.Any())) {
                        RequestPropertiesAndMoreVisibility(expOperations, Visibility.Visible);
                        operationsTree.Visibility = Visibility.Visible;
                    }
                } else {
                    expOperations.Visibility = Visibility.Collapsed;
                    operationsTree.Visibility = Visibility.Collapsed;
                }
            }
            List.Visibility = Visibility.Hidden;

            // Each newly shown image starts with the zone pointer tool.
            ImageViewer.Tool = Tool.ZonePointer;
            ImageViewer.Visibility = Visibility.Visible;

            if(hasChangedParent && ImageViewer.CurrentZone != null) {
                ImageViewer.CurrentZone.IsSelected = false;
                ImageViewer.CurrentZone = null;
                ImageViewer.RedrawZones();
            }

            // Image-level undo entries are cleared each time another image is shown.
            UndoManager.ClearImageChanges();
        }

        /// <summary>
        /// open marks an opening action, syncNavigation also selects the node in the tree, store
        /// records it in history, and view lets the list root change and the image viewer open.
        /// While isRefreshing is set, a nested call returns at once, so a Show triggered during a
        /// refresh is ignored.
        /// </summary>
        private void Show(Node node, bool open, bool syncNavigation = true, bool store = true, bool view = true) {
            if(isRefreshing)
                return;

            if(node == null)
                return;

            // Expands every ancestor, walking RealParent up until an Empty-type node or the top is
            // reached, so the node becomes visible in the tree.
            var p = node.RealParent;
            while(p != null && p.Type != ItemType.Empty) {
                if(!p.IsExpanded) p.IsExpanded = true;
                p = p.RealParent;
            }

            if(!IsScanning && store) StoreInHistory(node);

            // Climbs from the item until a BatchSide, a Server or the topmost node is reached.
            // That ancestor becomes the list root. For example, selecting a page inside a batch
            // side lists that batch side's contents.
            var item = node.Item;
            var t = item;
            while(t.Node.Parent != null && t.Type != ItemType.BatchSide && t.Type != ItemType.Server)
                t = t.Node.Parent.Item;

            if(view || IsScanning) List.Root = t;

            // The viewer opens only for a single selected page, when not scanning and when view is
            // true. The list is collapsed while the image is shown or the designer state is
            // active.
            bool doShowImage = !IsScanning && view && item.Type == ItemType.Page && NodeSelection.Nodes.Count == 1;
            List.Visibility = doShowImage || _state == MainWindowState.Designer ? Visibility.Collapsed : Visibility.Visible;
            ImageViewer.Visibility = boolToVisibility(doShowImage);

            if(!doShowImage) {
                operationsTree.OriginalImage = null;
                operationsTree.CurrentImage = null;
            }

            // A stealth node other than the root stops here, after only the list and viewer
            // visibility were updated.
            if(!(node == root || !node.Stealth))
                return;

            var type = node.Type;
            ThumbnailZoom.IsEnabled = type != ItemType.Empty && type != ItemType.Server;

            // During a scan, image nodes and opened pages skip the refresh below.
            if(IsScanning) {
                if(type == ItemType.Image)
                    return;

                if(type == ItemType.Page && open)
                    return;
            }
            try {
                IPSxCore.Page p2 = null;

                var selected = node;
                ItemPath.Set(selected);

                // Set inside the try block and cleared in finally, so an exception, which is
                // logged, does not leave Show blocked for later calls.
                isRefreshing = true;

                document = null;
                pageLast = 0;

                Node pageNode = null;
                Node imageNode = null;

                // For a page, the image is its best image. For an image, the page is its real
                // parent. Other types leave both null, which clears CurrentPage and CurrentImage.
                if(type == ItemType.Page) {
                    pageNode = node;
                    imageNode = node.GetBestImage();
                } else if(type == ItemType.Image) {
                    pageNode = node.RealParent;
                    imageNode = node;
                }

                if(pageNode != null) p2 = pageNode.Item as IPSxCore.Page;

                Selection.Instance.CurrentPage = p2;

                IPSxCore.Image imgNext = null;
                if(imageNode != null) imgNext = imageNode.Item as IPSxCore.Image;
                Selection.Instance.CurrentImage = imgNext;

                // The page node is passed only when the selected node is itself a page.
                if(doShowImage && imageNode != null) ShowImage(imageNode, node.Type == ItemType.Page ? node : null);

                // Empty-type nodes clear the tree selection instead of selecting an item.
                if(syncNavigation)
                    Tree.Select(node.Type == ItemType.Empty ? null : node.Item);

                if(node != null && node.Item is IPSxCore.Image) operationsTree.SetImage(node.Item as IPSxCore.Image);

                UpdateFields(node);
                UpdateDetails();
                if(Details.IsVisible) Details.Set(node);

                UpdateRightPanel(null);

                // Search highlights are drawn only for pages and only when AdvancedHighlight is
                // on; missing user settings count as off.
                if(type == ItemType.Page) {
                    ImageViewer.HidePreview();
                    if(UserSettings.Current?.AdvancedHighlight ?? false) {
                        HighlightSearchLocations(Fields0, node);
                        HighlightSearchLocations(Fields1, node);
                        HighlightSearchLocations(Fields2, node);
                    }
                }
            } catch(Exception ex) {
                Log.TraceException(ex);
            } finally {
                isRefreshing = false;
            }
        }

        /// <summary>
        /// Checks each top-level field. When a field's value is a list of rows of fields, each cell
        /// in each row is checked too.
        /// </summary>
        private void HighlightSearchLocations(FieldsetUI fieldset, Node node) {
            if(fieldset.FieldsSource == null) return;
            foreach(var fld in fieldset.FieldsSource.Fields) {
                HighlightIfOnPage(node, fld);
                if(fld.Value is List<List<IPSxCore.Field>>)
                    foreach(var sublist in (List<List<IPSxCore.Field>>)fld.Value)
                        foreach(var listitem in sublist)
                            HighlightIfOnPage(node, listitem);
            }
        }

        /// <summary>
        /// A field is highlighted when its page index matches the node's, or when it reports -1,
        /// which matches any page.
        /// </summary>
        private void HighlightIfOnPage(Node node, IPSxCore.Field field) {
            if(field.GetPageIndex() == node.GetPageIndex() || field.GetPageIndex() == -1)
                ImageViewer.Highlight(field, false, false);
        }

        /// <summary>
        /// Ignores senders other than the designer tree, tree items and list items, and uses only
        /// the first item. A single click on a list item passes view false, which selects without
        /// changing the list root or opening the viewer. Double clicks and tree selections do both.
        /// syncNavigation is false because the sender already holds the selection.
        /// </summary>
        private void OnSelectionChanged(object sender, SelectionChangedEvent args) {
            if(args.Items == null || args.Items.Count < 1)
                return;

            if(!(sender is IPSxDesigner.TreeView) && !(sender is TreeItem) && !(sender is ListItem))
                return;

            var item = args.Items[0];
            if(item == null)
                return;

            Show(item.Node, false, false, true, !(sender is ListItem) || args.ClickCount != 1);
        }

        /// <summary>
        /// Show fills Details only while it is visible, so the panel is refreshed when it becomes
        /// visible.
        /// </summary>
        private void OnDetailsVisibilityChanged(object sender, DependencyPropertyChangedEventArgs e) {
            if(!Details.IsVisible)
                return;

            Details.Refresh();
        }

        /// <summary>
        /// Hides the speedometer, unchecks its ribbon button and stores the hidden state in the
        /// current project.
        /// </summary>
        private void OnSpeedoMeterHide(object sender, RoutedEventArgs e) {
            Speedo.Visibility = Visibility.Hidden;
            rbnSpeed.IsChecked = false;

            if(Project.Current != null)
                Project.Current.ShowSpeedometer = false;
        }

        /// <summary>
        /// Saves the speedometer's AutoDisplay state into the current project's setting.
        /// </summary>
        private void rbnSpeedo_Click(object sender, RoutedEventArgs e) {
            if(Project.Current != null)
                Project.Current.ShowSpeedometer = Speedo.AutoDisplay;
        }

        /// <summary>
        /// The menu item's Tag holds a size index. A tag that fails to parse gives 0, since
        /// TryParse sets the out value to 0. Indices past the table are clamped: with three sizes,
        /// tag "7" becomes 2.
        /// </summary>
        private void OnSpeedoMeterSize(object sender, RoutedEventArgs e) {
            var mi = sender as MenuItem;
            if(mi == null) return;

            var tag = mi.Tag as string;
            int idx;
            int.TryParse(tag, out idx);
            if(idx >= SpeedMeterSize.Length) idx = SpeedMeterSize.Length - 1;
            Speedo.Width = SpeedMeterSize[idx];

            if(Project.Current != null)
                Project.Current.SpeedometerSize = idx;
        }

        /// <summary>
        /// Bit 0 of the tag picks left or right, and values up to 1 pick top. So 0 is top-left, 1
        /// top-right, 2 bottom-left and 3 bottom-right.
        /// </summary>
        private void OnSpeedoMeterLocation(object sender, RoutedEventArgs e) {
            var mi = sender as MenuItem;
            if(mi == null) return;

            var tag = mi.Tag as string;
            int idx;
            int.TryParse(tag, out idx);
            Speedo.HorizontalAlignment = ((idx & 1) == 0) ? HorizontalAlignment.Left : HorizontalAlignment.Right;
            Speedo.VerticalAlignment = (idx <= 1) ? VerticalAlignment.Top : VerticalAlignment.Bottom;

            if(Project.Current != null)
                Project.Current.SpeedometerLocation = idx;
        }

        #region IPSxApplicationWindow Members
        public static bool IsLimitedOnStart { get; set; }

        /// <summary>
        /// A minimized window is restored as maximized, not to its earlier size, and then
        /// activated.
        /// </summary>
        public void ActivateMe() {
            if(WindowState == WindowState.Minimized)
                WindowState = WindowState.Maximized;

            Activate();
        }

        /// <summary>
        /// A second launch only brings this window forward; its arguments are not used.
        /// </summary>
        public void OnNewInstance(string[] args) {
            ActivateMe();
        }

        /// <summary>
        /// Acts only for this window's handle. A changed maximum size is stored. The minimum then
        /// shrinks to the new maximum if that is below the current minimum; otherwise it is reset
        /// from minSize divided by the system DPI factor.
        /// </summary>
        private void UpdateMax(IntPtr hwnd) {
            if(hwnd != WindowHandle)
                return;

            double mw, mh;
            Win32.GetMaximum(hwnd, out mw, out mh);

            var sysDpi = DipHelper.GetSystemDpiFactor();
            if(Math.Abs(mw - MaxWidth) > 0) {
                MaxWidth = mw;
                MinWidth = (mw < MinWidth ? mw : minSize.cx / sysDpi.Y);
            }
            if(Math.Abs(mh - MaxHeight) > 0) {
                MaxHeight = mh;
                MinHeight = (mh < MinHeight ? mh : minSize.cy / sysDpi.Y);
            }
        }

        /// <summary>
        /// SetWindowLong returns the previous value, which may be 0. Clearing the last error first
        /// lets a 0 result be told apart from a failure through GetLastError.
        /// </summary>
        private static int SetUserData(IntPtr window, int value) {
            SetLastError(0);
            return SetWindowLong(window, GWL_USERDATA, value);
        }

        /// <summary>
        /// The taskbar notification and WM_GETMINMAXINFO both re-read the taskbar state and refresh
        /// the maximum size. WM_GETMINMAXINFO also fills the min/max structure from minSize and
        /// maxSize.
        /// </summary>
        private static IntPtr WindowProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled) {
            if(msg == Taskbar.NotifyMessage) {
                Taskbar.Instance.ReadState();
                Instance.UpdateMax(hwnd);
                handled = true;
            } else if(msg == Win32.WM_GETMINMAXINFO) {
                Taskbar.Instance.ReadState();
                Win32.GetMinMaxInfo(hwnd, lParam, minSize, maxSize);
                Instance.UpdateMax(hwnd);
                handled = true;
            } else if(msg == Win32.WM_WINDOWPOSCHANGING) {
                var wp = (WINDOWPOS)Marshal.PtrToStructure(lParam, typeof(WINDOWPOS));
                if((wp.flags & Win32.SWP_NOSIZE) != 0)
                    return IntPtr.Zero;

                if((System.Windows.Window)HwndSource.FromHwnd(hwnd).RootVisual == null)
                    return IntPtr.Zero;

                var geoFix = false;

                if(wp.cx < 640) {
                    wp.cx = 640;
                    geoFix = true;
                }

                if(wp.cy < 480) {
                    wp.cy = 480;
                    geoFix = true;
                }

                if(!geoFix)
                    return IntPtr.Zero;

                Marshal.StructureToPtr(wp, lParam, true);
                handled = true;
            } else if(msg == Win32.WM_COPYDATA) {
                var copyData = (CopyDataStruct)Marshal.PtrToStructure(lParam, typeof(CopyDataStruct));
                if((int)copyData.dwData == cmdInterProcess && Instance != null) {
                    var options = Marshal.PtrToStructure(copyData.lpData, typeof(AutomaticOptions)) as AutomaticOptions;
                    Instance.OnScanningButton(options);
                }
                handled = true;
            } else if(twainFactory != null && twainFactory.ProcessMessage((ushort)msg) == 0) {
                handled = true;
            }

            return IntPtr.Zero;
        }

        /// <summary>
        /// Arguments starting with - or / are switches, matched without regard to case. cmdOptions
        /// is created on the first such argument. "-projectInvoices" sets the project name to
        /// "Invoices", the text after the seven-letter prefix. open or o turns off reopening the
        /// last project. A non-switch argument that contains the given folder name after its first
        /// character and names an existing file sets its directory as FromFolder and turns on
        /// scanning. Environment.GetCommandLineArgs puts the executable path first, so that path
        /// goes through the same checks.
        /// </summary>
        private void ParseCommandLine(string[] commandLineArgs) {
        for(int i = 0; i < commandLineArgs.Length; ++i)

        if(!string.IsNullOrWhiteSpace(commandLineArgs[i])) {
                if(commandLineArgs[i][0] == '-'
                   || commandLineArgs[i][0] == '/') {
                    if(cmdOptions == null)
                        cmdOptions = new AutomaticOptions();

                    var value = commandLineArgs[i].Remove(0, 1);
                    if(value.Equals("scan", StringComparison.InvariantCultureIgnoreCase)
                       || value.Equals("s", StringComparison.InvariantCultureIgnoreCase))
                        cmdOptions.Scan = true;
                    else if(value.Equals("nb", StringComparison.CurrentCultureIgnoreCase))
                        cmdOptions.NewBatch = true;
                    else if(value.Equals("nd", StringComparison.CurrentCultureIgnoreCase))
                        cmdOptions.NewDocument = true;
                    else if(value.StartsWith("project", StringComparison.CurrentCultureIgnoreCase))
                        cmdOptions.ProjectName = value.Substring(7);
                    else if(value.Equals("open", StringComparison.InvariantCultureIgnoreCase)
                            || value.Equals("o", StringComparison.InvariantCultureIgnoreCase))
                        SystemVariables.OpenLastProject = false;
                } else if(commandLineArgs[i].IndexOf("JalviFen Pro") > 0 && File.Exists(commandLineArgs[i])) {
                    if(cmdOptions == null)
                        cmdOptions = new AutomaticOptions();

                    cmdOptions.FromFolder = Path.GetDirectoryName(commandLineArgs[i]);
                    cmdOptions.Scan = true;
                }
            }
        }
        /// <summary>
        /// A NotSupportedException leaves the arguments null, so no options are parsed.
        /// </summary>
        private void ParseCommandLine() {
            string[] commandLineArgs = null;
            try {
                commandLineArgs = Environment.GetCommandLineArgs();
            } catch(System.NotSupportedException) {
            }

            if(commandLineArgs != null)
                ParseCommandLine(commandLineArgs);
        }

        /// <summary>
        /// The message hook is added before anything else, so size, copy-data and scanner messages
        /// are handled from the start. The window is then registered as main window, plugin
        /// application and exception handler before logging and the manager start. Scanner
        /// factories are registered only when the scanner library exists, and a failure there is
        /// logged without stopping the load. The exception event is subscribed only after
        /// ExceptionHandler is set to this window. Command-line parsing happens before the splash
        /// closes and plugins load.
        /// </summary>
        public void OnLoaded(object sender, RoutedEventArgs e) {
            hwndSource = HwndSource.FromHwnd(interop.EnsureHandle());
            if(hwndSource != null) {
                hwndSource.AddHook(WindowProc);

                // Stores a fixed value in the window's user-data slot.
                SetUserData(hwndSource.Handle, 0x018155CA);
            }

            
            Application.Current.MainWindow = this;

            PluginManager.Application = this;
            RenvaVel.AppHelper.ExceptionHandler = this;
            Log.Initialize();

            Manager.Start(true, Modules.All, true);

            try {
                var fileName = Path.Combine(SystemVariables.GetApplicationDir(), "DraneTia.Input.Scan.dll");
                if(File.Exists(fileName)) {
                    twainFactory = new InputScanFactory(fileName);
                    PluginManager.AddFactory(twainFactory, fileName, true);
                    PluginManager.AddFactory(new InputScan32Factory(), null, true);
                    PluginManager.AddFactory(new InputScanIsis32Factory(), null, true);
                }
            } catch(Exception ex) {
                Log.TraceException(ex, LocalizeDictionary.GetString("ScannerPlugin"));
            }

            RenvaVel.AppHelper.ExceptionHandler.ExceptionEvent += OnExceptionEvent;

            ParseCommandLine();

            RenvaVel.AppHelper.CloseSplashScreen();
            Visibility = Visibility.Visible;
            ActivateMe();

            PluginManager.LoadAll();

            InitApplicationMenuPanes();

            SearchControl.SearchCallback = OnSearch;
            SearchControl.NavigateCallback = OnNavigate;

            CurrentScanMode = Enumerable.First(ScanMode.All);

            projectTree.IsVisibleChanged += OnProjectTreeVisibilityChanged;

            // The first geometry drawing of the icon resource is recolored with the primary brush
            // before the same resource is read as the window icon.
            var g = TryFindResource(SystemVariables.Icon) as System.Windows.Media.DrawingGroup;
            var iconPath = g?.Children.FirstOrDefault() as System.Windows.Media.GeometryDrawing;
            if(iconPath != null)
                iconPath.Brush = TryFindResource("PrimaryColorBrush") as System.Windows.Media.Brush;

            Icon = TryFindResource(SystemVariables.Icon) as System.Windows.Media.ImageSource;

            ResetOperations();

            if(SystemVariables.VelvaNia())
                IsExpress = true;
                
            btnCheck.Visibility = boolToVisibility(SystemVariables.ImageFiltering);

            KeyDown += OnKeyDown;
        }

        /// <summary>
        /// Creates one operation stack settings object from the ImageProcessing factory and gives
        /// it to both the Operations panel and the static Image.OperationStack, so both work on the
        /// same instance.
        /// </summary>
        private void ResetOperations() {
            var settings = PluginManager
                .GetFactory("ImageProcessing")
                .CreateSettings() as DraneTia.OperationStackSettings;

            Operations.ShowCondition = false;

            Operations.Settings = settings;
            IPSxCore.Image.OperationStack = settings;
        }

        /// <summary>
        /// Holding L, O, G and S together forces log display and opens the log summary for the
        /// current project.
        /// </summary>
        private void OnKeyDown(object sender, KeyEventArgs e) {
            if(Keyboard.IsKeyDown(Key.L) && Keyboard.IsKeyDown(Key.O) && Keyboard.IsKeyDown(Key.G) && Keyboard.IsKeyDown(Key.S)) {
                SystemVariables.ShowLogsForced = true;
                SummaryControl.ShowLogs(Project.Current, this);
            }
        }

        /// <summary>
        /// Runs on a background worker. The update window is created on the UI thread through
        /// BeginInvoke, and the worker then polls once per second until setup can launch and the
        /// window is ready. RunWorkerCompleted fires only after both waits end.
        /// </summary>
        private void backgroudWorkerUpdate_DoWork(object sedner, DoWorkEventArgs e) {
            System.Windows.Application.Current.Dispatcher.BeginInvoke(
                  (System.Action)(() => {
                      NorbeTo.UpdateWindow.CreateUpdateThread();

                  }));
            
            //wait here while installer is not opened
            while(!UpdateManager.CanLaunchSetup) Thread.Sleep(1000);

            while(!IsReady()) Thread.Sleep(1000);
        }

        /// <summary>
        /// Removes the old version and temporary files, starts the installer package found under
        /// the app settings directory in the requested version's folder with reboot suppressed, and
        /// then shuts the application down.
        /// </summary>
        private void backgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e) {
            UpdateManager.RemoveOldVersion();
            UpdateManager.ClearTempFiles();

            //Start installation
            System.Diagnostics.Process.Start(Path.Combine(SystemVariables.AppSettingsDir, UpdateManager.AskedVersion, SystemVariables.AssemblyName + ".msi"), " REBOOT=ReallySuppress /norestart");

            //Quit Application
            System.Windows.Application.Current.Shutdown();
        }

    }
}
#endregion
