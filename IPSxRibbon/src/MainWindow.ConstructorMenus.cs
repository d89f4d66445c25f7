/*
 * Builds the main ribbon window and wires its behaviour. The constructor sets wait handles,
 * permission flags and shared state before InitializeComponent, then hooks static and control
 * events, drop targets, side panes and menus once the markup exists. Drops are routed two ways.
 * Hierarchical items dragged inside the designer are reordered among siblings or linked between a
 * field and a zone. Files dropped from outside go to ScanOrAddAsSample, and a drop is read by
 * CollectDropDataFromOutlook when the data holds no file list. Handlers for undo/redo,
 * quick-access toggles, the project-tree context menu and plug-in events keep the visible panes
 * and settings in step.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Reflection;
using System.ServiceProcess;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Controls.Ribbon;
using Next;
using IPSx.Api;
using WPFLocalizeExtension.Engine;
using Commands = RenvaVel.Commands;
using Image = IPSxCore.Image;
using Log = IPSxCore.Log;
using TreeView = RenvaVel.TreeView;
using Visibility = System.Windows.Visibility;
using RenvaVel;
using IPSxCore;
using IPSxDesigner;
using InputType = SydaDor.InputType;
using NorbeTo;
using SydaDor;

namespace IPSxRibbon
{
    public partial class MainWindow : IProgressListener, IApplication, IEventListener, INotifyPropertyChanged, IHierarchicalDataClipBoardHost, IException
    {
        #region Constructors

        /// <summary>
        /// Field setup comes first, then the try block that loads the markup, then the event hooks
        /// that need named elements. Everything after the catch runs even if the markup failed,
        /// because the exception is only logged.
        /// </summary>
        public MainWindow()
        {
        selectedPrinter=string.Empty;
            emptyBatches = new List<Node>();

            // A manual-reset event created unsignaled. Once set, it stays set until something
            // resets it, so every waiter is released.
            AbortEvent = new EventWaitHandle(false, EventResetMode.ManualReset);
            _captureBatches = new List<Node>();
            // DateTime.MinValue marks that no rescan has started yet.
            _startRescan = DateTime.MinValue;

            // _autoUpdate and _dataUpdateDone are auto-reset and start unsignaled, so each Set
            // releases one waiter. _dataUpdate is manual-reset and starts signaled, so waits on it
            // pass until it is reset.
            _autoUpdate = new AutoResetEvent(false);
            _dataUpdate = new ManualResetEvent(true);
            _dataUpdateDone = new AutoResetEvent(false);
            _doProjectNavigatorUpdate = new ManualResetEvent(false);
            _backgroundActivityCounter = new InterprocessCounter();

            // 50 is only the initial capacity of the list of weak references, not a limit.
            _history = new List<WeakReference>(50);

            PluginMethods = new Dictionary<string, Dictionary<string, MethodInfo>>();
            PluginObjects = new Dictionary<string, object>();
            _templates = new List<ManagedProjectTO>();
            windowState = WindowState.Maximized;
            _treeHasFocus = true;
            lastDesignerTool = Tool.PointerArrow;
            _isInitializing = true;
            propertyChangedHandler = new PropertyChangedEventHandler(project_PropertyChanged);
            // Express mode is chosen only by an exact, case-sensitive match on the assembly name.
            // It picks the scan icon key. TryFindResource and the as-cast leave ScanIcon null if
            // the resource is missing or is not an ImageSource.
            _isExpress = SystemVariables.AssemblyName == "VelvaNia File";
            string scanIconKey = _isExpress ? "MetroScannerSmartImage" : "MetroScanImage";
            ScanIcon = Application.Current.TryFindResource(scanIconKey) as ImageSource;
            _isFolder = false;
            //default values for designer when importing from outlook
            ScanPermission = false;
            // After these defaults, ScanPermission is the only permission denied. Every other
            // editing and project permission starts granted until UpdatePermissions runs further
            // down.
            SettingsPermission = CreatePermission = DeletePermission = UndeletePermission = true;
            SplitPermission = CutPermission = CopyPermission = PastePermission = MergePermission = true;
            ReorderPermission = SwapPermission = AttachPermission = DetachPermission = true;
            RotatePermission = CropPermission = FillPermission = DesignPermission = CustomizePermission = true;
            CreateProjectPermission = DeleteProjectPermission = true;
            VerifyLeakEnabled = false;
            // VerifyLeakEnabled is cleared before InitializeVerifyLeak runs, so the initializer
            // sees the feature switched off.
            InitializeVerifyLeak();

            // RegisterWindowMessage gives the same message id to every process that registers the
            // same string. Instances of the program can therefore exchange this command message.
            cmdInterProcess = User32.RegisterWindowMessage("IPSx_Command");
            CanDeleteImages = true;

            // The window starts collapsed. Instance is set here, before InitializeComponent, so
            // code reached during markup loading can already find the window.
            Visibility = Visibility.Collapsed;
            Instance = this;
            interop = new System.Windows.Interop.WindowInteropHelper(this);
            LastColor = IPSxCore.NodeColor.NodeSelected;
            root = Node.Master;
            _managedProjectErrorDispatcher = new ManagedProjectErrorDispatcher();

            // Bindings in the markup resolve against the window's own properties.
            DataContext = this;

            ProjectManagerHelper.ServiceNames = SystemVariables.ServiceName;
            // IsStarting stays true only while the commands and markup load. It is reset after the
            // try/catch, so it goes back to false even when loading throws.
            GroupContentToVisibilityConverter.IsStarting = true;
            Service.InitializeIdrs();
            try
            {
                Commands.Initialize();
                InitializeComponent();
                // The status bar exists only after InitializeComponent, so the error dispatcher
                // created above can be handed to it only now.
                projectErrorStatusBar.SetManagedProjectErrorDispatcher(_managedProjectErrorDispatcher);
                SetValue(System.Windows.Automation.AutomationProperties.AutomationIdProperty, "IPSx"); // added to UI automation        
                // In the bundle version the home and view tabs are hidden for the rest of the
                // session.
                if (IsBundleVersion)
                {
                    homeTab.Visibility = Visibility.Collapsed;
                    viewTab.Visibility = Visibility.Collapsed;
                }

            }
            catch (Exception ex)
            {
                Log.TraceException(ex);
            }
            // UndoManager raises these events statically, so every undo or redo in the process
            // reaches this window.
            IPSxCore.UndoManager.UndoEvent += OnUndoHandler;
            IPSxCore.UndoManager.RedoEvent += OnRedoHandler;

            GroupContentToVisibilityConverter.IsStarting = false;
            // Runs after the permission defaults above, so the commands reflect those flags.
            UpdatePermissions();
            UpdateCommands();
            Loaded += OnLoaded;
            ContentRendered += OnContentRendered;

            // Drag adorners are drawn on this window's adorner layer.
            DragDropHelper.Layer = AdornerLayer;

            Width = 1024;
            Height = 600;

            FieldsetUI.FocusChangedEvent += OnFocusChanged;

            // Fields0 to Fields2 use their own drop and can-drop methods. Fields3 is made
            // droppable here and uses the window's zone handlers, which forward to whichever field
            // set is visible.
            SimpleDropHelper.SetDropCallback(Fields0, Fields0.OnDrop);
            SimpleDropHelper.SetDropCallback(Fields1, Fields1.OnDrop);
            SimpleDropHelper.SetDropCallback(Fields2, Fields2.OnDrop);
            SimpleDropHelper.SetCanDropCallback(Fields0, Fields0.CanDrop);
            SimpleDropHelper.SetCanDropCallback(Fields1, Fields1.CanDrop);
            SimpleDropHelper.SetCanDropCallback(Fields2, Fields2.CanDrop);

            SimpleDropHelper.SetIsDroppable(Fields3, true);
            SimpleDropHelper.SetDropCallback(Fields3, OnDropZone);
            SimpleDropHelper.SetCanDropCallback(Fields3, CanDropZone);

            // Node events are a static hook, so node changes anywhere reach OnNodeEvent.
            Node.NodeEventHandler += OnNodeEvent;

            // FindResource throws if the storyboard key is absent. The Completed handler runs once
            // the closing animation finishes.
            animOnClose = (Storyboard)FindResource("animOnClose");
            animOnClose.Completed += animOnClose_Completed;
            SetCommandBindings();
            SetShortcuts();

            RenderOptions.SetBitmapScalingMode(Ribbon, BitmapScalingMode.HighQuality);

            SimpleClipBoard.Instance.Host = this;

            projectTree.Tree.SelectionMode = SelectionModalities.Flat;
            DesignerHelper.ProjectTree = projectTree;
            DesignerHelper.ProjectTree.Tree.SelectionsChanged += Tree_SelectionsChanged;
            DesignerHelper.ProjectTree.Tree.OnAddObject += Tree_OnAddObject;
            DesignerHelper.ProjectTree.Tree.OnRemoveObject += Tree_OnRemoveObject;

            // The image picker opens in the last sample folder saved in user settings.
            DesignerHelper.ImagesPickerDialog = new ImagesPickerDialog { InitialPath = UserSettings.Current.LastSampleFolder };

            // The properties expander and right splitter start hidden until a pane asks for them.
            expProperties.Visibility = Visibility.Collapsed;
            RightSplitter.Visibility = Visibility.Collapsed;

            operationsTree.Tree.SourceUpdated += Tree_SourceUpdated;
            // Pages are not analyzed and zones are not read automatically when an image loads.
            PageReader.AutoAnalyzeImage = false;
            PageReader.AutoReadZonesImage = false;

            // A 32-pixel minimum width keeps the viewer from being squeezed to nothing by the
            // splitters. It starts collapsed with the hand tool active.
            ImageViewer.MinWidth = 32;
            ImageViewer.FocusVisualStyle = null;
            ImageViewer.Visibility = Visibility.Collapsed;
            ImageViewer.ScrollBarVisibility = ScrollBarVisibility.Auto;
            ImageViewer.Tool = Tool.PointerHand;
            ImageViewer.IsVisibleChanged += OnImageViewerIsVisibleChanged;
            ImageViewer.MouseEnter += OnImageViewerMouseEnter;
            ImageViewer.MouseLeave += OnImageViewerMouseLeave;
            ImageViewer.ImageChanged += ImageView_ImageChanged;
            projectTree.Tree.SelectionMode = SelectionModalities.Flat;
            UpdateImageZoomValue();

            Tree.GotKeyboardFocus += Tree_GotKeyboardFocus;
            List.GotKeyboardFocus += List_GotKeyboardFocus;

            // LeftPaneContent is taken out of the Main grid and handed to LeftPane, together with
            // Main's column 0 and the left splitter. The right pane below does the same with
            // column 4 and passes false instead of true.
            Main.Children.Remove(LeftPaneContent);
            LeftPane.Initialize(this, LeftPaneContent, true);
            LeftPane.Column = Main.ColumnDefinitions[0];
            LeftPane.Splitter = LeftSplitter;
            LeftPane.ResizeEvent += OnResize;
            LeftSplitter.DragCompleted += LeftSplitterDragCompleted;

            Main.Children.Remove(RightPaneContent);
            RightPane.Initialize(this, RightPaneContent, false);
            RightPane.Column = Main.ColumnDefinitions[4];
            RightPane.Splitter = RightSplitter;
            RightPane.ResizeEvent += OnResize;
            RightSplitter.DragCompleted += RightSplitterDragCompleted;

            // Computed once, from the defaults above. With cut and paste both allowed, or reorder
            // allowed, dragging is on; under the defaults all three are true, so both views allow
            // dragging.
            Tree.AllowDrag = List.AllowDrag = (CutPermission && PastePermission) || ReorderPermission;

            btnDesigner.DataContext = Commands.ShowDesigner;
            btnNavigation.DataContext = Commands.ShowNavigator;
            // Navigation is the page shown first, so its button starts checked.
            btnNavigation.IsChecked = true; // first page is navigation

            ImageZoom.MouseWheel += ImageZoom_MouseWheel;

            IsHitTestVisible = true;
            SetProjectTreeMenu();
            SetTitle(null);
            AllowDrop = true;

            GlobalContext.Register(this);

            WizardControl.Register();

            operationsTree.ImageViewer = ImageView;

            ItemHelper.SelectionChanged += OnSelectionChanged;
            // Export all exports the children of the path bar's root.
            ItemPath.Root = root;

            txtBUsername.Text = ProjectManager.CurrentUser.DisplayName;

            // The service button is hidden for two specific assembly names and shown for any
            // other.
            BtnService.Visibility = boolToVisibility(SystemVariables.AssemblyName != "IPSxForXtract" && SystemVariables.AssemblyName != "VelvaNia File");
            // The speed gauge is shown unless the user setting asks to hide it.
            rbnSpeed.Visibility = (UserSettings.Current.HideSpeedo == false) ? Visibility.Visible : Visibility.Collapsed;
            // Suppresses the ribbon's built-in context menu (see RibbonContextMenuOpening).
            Ribbon.ContextMenuOpening += RibbonContextMenuOpening;

            ManagedBatch.SetFilter();

        }

        /// <summary>
        /// Marking the event handled stops the ribbon from ever opening its own context menu.
        /// </summary>
        private static void RibbonContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            e.Handled = true;
        }

        /// <summary>
        /// Only a Zone can be dropped on Fields3, and nothing while a scan is running.
        /// </summary>
        private bool CanDropZone(SimpleDropInfo info)
        {
            return !IsScanning && info.CurrentObject is Zone;
        }
        private bool OnDropZone(SimpleDropInfo info)
        {
            return DropOnFieldSet(info);
        }

        /// <summary>
        /// The first visible field set wins, checked in the order Fields2, Fields1, Fields0, and
        /// true is passed as the second argument. If none is visible, the drop is refused by
        /// returning false.
        /// </summary>
        private bool DropOnFieldSet(SimpleDropInfo info)
        {
            if (Fields2.IsVisible)
            {
                return Fields2.OnDrop(info, true);
            }

            if (Fields1.IsVisible)
            {
                return Fields1.OnDrop(info, true);
            }

            if (Fields0.IsVisible)
            {
                return Fields0.OnDrop(info, true);
            }
            return false;
        }
        /// <summary>
        /// Refuses every drop while scanning. Otherwise it accepts anything except an object of
        /// type HierarchicalData.
        /// </summary>
        private bool CanDrop(SimpleDropInfo info)
        {
            if (IsScanning)
            {
                return false;
            }
            return !(info.CurrentObject is HierarchicalData);

        }

        // hierarchy swap
        // "info" parameter contains swapped items
        private bool OnDrop(SimpleDropInfo info)
        {
            // Payloads that are not hierarchical data, such as zones or fields, go to the visible
            // field set instead of the tree.
            IHierarchicalData currentItem = info.CurrentObject as IHierarchicalData;
            if (null == currentItem)
            {
                return DropOnFieldSet(info);
            }

            // The drop point is hit-tested on this window. Only elements whose type derives from
            // FrameworkElement are examined, because the target is taken from their DataContext.
            IInputElement inputElement = InputHitTest(info.DropPosition);
            if (inputElement != null && inputElement.GetType().IsSubclassOf(typeof(FrameworkElement)))
            {
                var droppedTarget = inputElement as FrameworkElement;
                if (droppedTarget.DataContext is IHierarchicalData)
                {
                    IHierarchicalData target = droppedTarget.DataContext as IHierarchicalData;
                    // Siblings are reordered. The target's index is read before the dragged item
                    // is removed. With children [A,B,C], dropping C on A gives index 0 and the
                    // result [C,A,B]. Dropping A on C gives index 2, and after the removal leaves
                    // [B,C], the insert gives [B,C,A].
                    if (((IHierarchicalData)info.CurrentObject).Parent.Equals(target.Parent))
                    {
                        IHierarchicalData parent = target.Parent;

                        if (info.CurrentObject.GetType().Equals((target).GetType()))
                        {
                            currentItem.Parent = parent;
                        }

                        int index = parent.Children.IndexOf(target);
                        // If the target is not in its parent's list, the item goes to the front.
                        if (index < 0)
                        {
                            index = 0;
                        }
                        parent.Children.Remove((HierarchicalData)info.CurrentObject);
                        parent.Children.Insert(index, (HierarchicalData)info.CurrentObject);

                        DesignerHelper.SelectItem(((IHierarchicalData)info.CurrentObject));

                        // if reordering settings, clean obsolete entries
                        if (info.CurrentObject is Settings)
                        {
                            RefreshSettings(info.CurrentObject as Settings, null);
                        }
                    }
                    else
                    {
                        // Items with different parents are linked, not moved. A field dropped on a
                        // field collection is re-parented there. A zone dropped on a field, or a
                        // field dropped on a zone, sets the field's formula to "Image." plus the
                        // zone's display name, for example "Image.Total" for a zone named Total.
                        // Any other pair changes nothing.
                        if (info.CurrentObject is FieldDescriptor && target is FieldDescriptorCollection)
                        {
                            currentItem.Parent = target;
                        }
                        else
                            if (target is FieldDescriptor && info.CurrentObject is Zone)
                        {
                            FieldDescriptor fieldDescriptor = (target as FieldDescriptor);
                            Zone zone = info.CurrentObject as Zone;
                            fieldDescriptor.Formula = new IPSxCore.Expression.StringExpression("Image." + zone.DisplayName);
                        }
                        else if (target is Zone && info.CurrentObject is FieldDescriptor)
                        {
                            FieldDescriptor fieldDescriptor = (info.CurrentObject as FieldDescriptor);
                            Zone zone = target as Zone;
                            fieldDescriptor.Formula = new IPSxCore.Expression.StringExpression("Image." + zone.DisplayName);
                        }
                    }

                }
                else
                {
                    // A drop on an element that is not bound to hierarchical data cancels the last
                    // recorded undo step.
                    UndoManager.CancelLast();
                }
            }
            // The result is true whenever the payload was hierarchical data, even if the hit test
            // found nothing.
            return true;
        }

        /// <summary>
        /// Every path returns null. The useful work is the side effect: the dragged page is made
        /// the only selection, and it is deselected again if the pointer is over the project tree.
        /// </summary>
        private IEnumerable<FrameworkElement> GetSelection(SimpleDropInfo info)
        {
            var selectionElement = info.CurrentObjectUI as MultipleSelectionTreeViewItem;
            IHierarchicalData currentPage;
            //HACK : changed to Grid as the template for the tree view does not have such element  
            if (selectionElement == null)
            {
                if (info.CurrentObjectUI is Grid)
                {
                    currentPage = (info.CurrentObjectUI as Grid).DataContext as IHierarchicalData;
                }
                else return null;
            }
            else currentPage = selectionElement.DataContext as IHierarchicalData;

            if (currentPage == null)
            {
                return null;
            }

            // select current tree
            currentPage.IsMultiSelectAllowed = false;
            // Multi-select was switched off just before, so this call replaces the current
            // selection instead of adding to it. It is switched back on straight after.
            DesignerHelper.SelectItem(currentPage);
            currentPage.IsMultiSelectAllowed = true;

            var inputElement = InputHitTest(Mouse.GetPosition(this)) as FrameworkElement;
            if (inputElement == null)
            {
                return null;
            }

            DependencyObject parent;
            // The loop has an empty body. It climbs the visual tree from the element under the
            // mouse and stops at the image viewer, the project tree, or the top of the tree
            // (null).
            for (parent = inputElement;
                         parent != null && !Equals(parent, ImageViewer) && !Equals(parent, projectTree);
                         parent = VisualTreeHelper.GetParent(parent)) ;

            if (parent == projectTree)
            {
                currentPage.IsSelected = false;
            }

            return null;
        }

        /// <summary>
        /// Both the undo and redo handlers are hooked in the constructor. A rotation change
        /// refreshes the visible image because the page's orientation changed on disk.
        /// </summary>
        private void OnUndoHandler( Change change)
        {
            // The list is refreshed only while visible; the image shown takes back its rotation.
            if(List.IsVisible)
            {
                List.Update();
            }
            if (ImageView.IsVisible && change is RotateChange)
                ImageView.Refresh();
        }

        /// <summary>
        /// Mirrors OnUndoHandler, so undo and redo leave the list and viewer in the same state.
        /// </summary>
        private void OnRedoHandler( Change change)
        {
            if (List.IsVisible)
            {
                List.Update();
            }
            if (ImageView.IsVisible && change is RotateChange)
                ImageView.Refresh();
        }

        /// <summary>
        /// grdFields and expOperations are first set from their toggle buttons, and only then does
        /// the element's own visibility apply. If the element is one of those two, the requested
        /// value wins. The pane title prefers Fields over Operations and stays unchanged when
        /// neither toggle is checked.
        /// </summary>
        private void RequestPropertiesAndMoreVisibility( FrameworkElement element, Visibility visibility)
        {
            grdFields.Visibility = boolToVisibility(btnFields.IsChecked == true);
            expOperations.Visibility = boolToVisibility(btnOperations.IsChecked == true);

            element.Visibility = visibility;



            if (btnFields.IsChecked == true)
                RightPane.Title = LocalizeDictionary.GetString("Fields");
            else if (btnOperations.IsChecked == true)
                RightPane.Title = LocalizeDictionary.GetString("Operations");
        }

        /// <summary>
        /// A sender that is not an Image is ignored. In navigation mode the operations tree is
        /// moved to the new image only when it differs, to avoid a needless reload. Properties are
        /// refreshed in either mode.
        /// </summary>
        private void ImageView_ImageChanged( object sender)
        {
            IPSxCore.Image image = sender as Image;
            if (image == null) return;

            if (IsInNavigationMode)
            {
                if (operationsTree.CurrentImage != image)
                {
                    operationsTree.CurrentImage = image;
                }
            }
            UpdateProperties();
        }

        /// <summary>
        /// The scan button also needs the scan module. For example, with no module and
        /// ShowQuickAccessScan true, the button is collapsed while its menu entry stays checked,
        /// because the check mirrors the setting alone.
        /// </summary>
        private void SetQuickAccessToolbar()
        {
            btnQuickAccessScan.Visibility = boolToVisibility(HasScanModule && UserSettings.Current.ShowQuickAccessScan);
            mnuQuickScan.IsChecked = UserSettings.Current.ShowQuickAccessScan;
            btnQuickAccessExport.Visibility = boolToVisibility(UserSettings.Current.ShowQuickAccessExport);
            mnuQuickExport.IsChecked = UserSettings.Current.ShowQuickAccessExport;

            btnQuickAccessUndo.Visibility = boolToVisibility(UserSettings.Current.ShowQuickAccessUndo);
            mnuQuickUndo.IsChecked = UserSettings.Current.ShowQuickAccessUndo;
            btnQuickAccessRedo.Visibility = boolToVisibility(UserSettings.Current.ShowQuickAccessRedo);
            mnuQuickRedo.IsChecked = UserSettings.Current.ShowQuickAccessRedo;
        }

        /// <summary>
        /// FindResource throws when the image key is missing. The icon is fixed at 16×16 whatever
        /// the size of the source image.
        /// </summary>
        private static MenuItem CreateMenuItem(ControlData controlData, string image)
        {
            return new MenuItem
                       {
                           DataContext = controlData,
                           Header = controlData.Label,
                           Command = controlData.Command,
                           Icon = new System.Windows.Controls.Image
                                      {
                                          Source = Application.Current.FindResource(image) as ImageSource,
                                          Width = 16,
                                          Height = 16
                                      }
                       };
        }

        /// <summary>
        /// The non-null check on addProjectMenuItem makes the menu get built only once. The add
        /// item is created from DesignerAdd for its icon, then its command and header are replaced
        /// with the designer add command and the "CreateProject" text.
        /// </summary>
        private void SetProjectTreeMenu()
        {
            if (addProjectMenuItem != null)
            {
                return;
            }

            var rightClickDesignMenu = new ContextMenu();

            addProjectMenuItem = CreateMenuItem(Commands.DesignerAdd, "MetroAddImage");
            addProjectMenuItem.Command = DesignerCommands.Add;
            addProjectMenuItem.Header = LocalizeDictionary.GetString("CreateProject");
            rightClickDesignMenu.Items.Add(addProjectMenuItem);

            // The separator and the set-as-default item are kept in fields so that
            // rightClickDesignMenu_Opened can show or hide them together.
            setAsDefaultSeparator = new Separator();
            rightClickDesignMenu.Items.Add(setAsDefaultSeparator);
            setAsDefaultItem = new MenuItem { Header = LocalizeDictionary.GetString("SetAsDefault") };
            setAsDefaultItem.Click += SetAsDefaultItem_Click;
            rightClickDesignMenu.Items.Add(setAsDefaultItem);

            rightClickDesignMenu.Items.Add(new Separator());
            rightClickDesignMenu.Items.Add(CreateMenuItem(Commands.Cut, "MetroCutImage"));
            rightClickDesignMenu.Items.Add(CreateMenuItem(Commands.Copy, "MetroCopyImage"));
            rightClickDesignMenu.Items.Add(CreateMenuItem(Commands.Paste, "MetroPaste2013Image"));

            rightClickDesignMenu.Items.Add(new Separator());

            rightClickDesignMenu.Items.Add(CreateMenuItem(Commands.Erase, "MetroDeleteImage"));

            DesignerHelper.ProjectTree.Tree.Menu = rightClickDesignMenu;
            rightClickDesignMenu.Opened += rightClickDesignMenu_Opened;
        }

        /// <summary>
        /// Acts on the first selected item only. Input types, document definitions and batch
        /// definitions are flagged as default, and any other item is left alone.
        /// </summary>
        private void SetAsDefaultItem_Click(object sender, RoutedEventArgs e)
        {
            var hierarchicalData = DesignerHelper.ProjectTree.SelectedItems.FirstOrDefault();
            if (hierarchicalData == null)
            {
                return;
            }


            if (hierarchicalData is InputType)
            {
                (hierarchicalData as InputType).IsDefault = true;
            }
            else if (hierarchicalData is DocumentDefinition)
            {
                (hierarchicalData as DocumentDefinition).IsDefault = true;
            }
            else if (hierarchicalData is BatchDefinition)
            {
                (hierarchicalData as BatchDefinition).IsDefault = true;
            }
        }
        /// <summary>
        /// With nothing selected it returns early, so the items keep the visibility from the
        /// previous opening. Otherwise set-as-default and its separator appear only for the three
        /// types that SetAsDefaultItem_Click can handle.
        /// </summary>
        private void rightClickDesignMenu_Opened(object sender, RoutedEventArgs e)
        {
            if (!DesignerHelper.ProjectTree.Tree.SelectedItems.Any())
                return;
            IHierarchicalData hierarchicalData;

            hierarchicalData = DesignerHelper.ProjectTree.Tree.SelectedItems.First();

            addProjectMenuItem.Visibility = Visibility.Visible;
            Visibility visibility = boolToVisibility(hierarchicalData is InputType || hierarchicalData is BatchDefinition || hierarchicalData is DocumentDefinition);
            setAsDefaultItem.Visibility = setAsDefaultSeparator.Visibility = visibility;
        }

        /// <summary>
        /// Reaches the first entry of the first quick-access button's context menu. Removing the
        /// handler before adding it keeps it attached exactly once, however often the menu opens.
        /// </summary>
        private void OnContextMenuOpeningEvent( object sender, ContextMenuEventArgs e)
        {

            if (quickAccessToolBar == null || quickAccessToolBar.Items.Count == 0) return;

            var firstButton = quickAccessToolBar.Items[0] as RibbonButton;
            if (firstButton == null || firstButton.ContextMenu.Items.Count == 0) return;

            var menu = firstButton.ContextMenu.Items[0] as RibbonMenuItem;
            if (menu == null) return;

            menu.Click -= hideButton_Click;
            menu.Click += hideButton_Click;
        }

        /// <summary>
        /// The clicked entry is matched to a quick-access button by comparing DataContext
        /// references, and the first match wins. That button's setting and its menu check are both
        /// cleared, so the toolbar and menu agree on the next SetQuickAccessToolbar.
        /// </summary>
        private void hideButton_Click(object sender, RoutedEventArgs e)
        {
            var menu = sender as RibbonMenuItem;
            if (menu == null) return;

            if (menu.DataContext == btnQuickAccessScan.DataContext)
            {
                UserSettings.Current.ShowQuickAccessScan = false;
                mnuQuickScan.IsChecked = false;
            }
            else if (menu.DataContext == btnQuickAccessExport.DataContext)
            {
                UserSettings.Current.ShowQuickAccessExport = false;
                mnuQuickExport.IsChecked = false;
            }
            else if (menu.DataContext == btnQuickAccessUndo.DataContext)
            {
                UserSettings.Current.ShowQuickAccessUndo = false;
                mnuQuickUndo.IsChecked = false;
            }
            else if (menu.DataContext == btnQuickAccessRedo.DataContext)
            {
                UserSettings.Current.ShowQuickAccessRedo = false;
                mnuQuickRedo.IsChecked = false;
            }
        }

        #endregion

        #region IEventListener Membres

        /// <summary>
        /// Gets called from plug-ins on certain events.
        /// </summary>
        /// <param name="name">event name.</param>
        /// <param name="parameter">event parameter.</param>
        /// <returns>
        /// true if it should listen to this event type.
        /// </returns>
        public bool OnEvent(string name, object parameter)
        {
            // "Update" and "Refresh" are matched ignoring case, while "RenameProject" must match
            // exactly. A null name throws here. For "scanConfigure" the parameter must be a boxed
            // bool, or the cast throws. Every call returns true, whatever the name.
            if (name.Equals("Update", StringComparison.InvariantCultureIgnoreCase))
            {
                Tree.Update();
                List.Update();
            }

            else if (name.Equals("Refresh", StringComparison.InvariantCultureIgnoreCase))
            {
                UpdateTitle();
            }
            else
                if (name.Equals("RenameProject"))
            {
                RenameProject(parameter as string);
            }
            else if (name.Equals("scanConfigure", StringComparison.InvariantCultureIgnoreCase))
            {
                isScanConfiguring = (bool)parameter;

                // Invoke blocks until the UI thread runs the lambda. The requery makes commands
                // re-evaluate CanExecute against the new isScanConfiguring value.
                Dispatcher.Invoke((Action)(() => CommandManager.InvalidateRequerySuggested()));
            }
            return true;
        }

        #endregion

        #region Drag and Drop

        protected override void OnPreviewDragEnter(DragEventArgs e)
        {
            base.OnPreviewDragEnter(e);

        }

        protected override void OnPreviewDragOver( DragEventArgs e)
        {
            base.OnPreviewDragOver(e);
            // The adorner follows the pointer only for drags started by DragDropHelper inside the
            // app.
            if (DragDropHelper.IsDragging)
            {
                DragDropHelper.MoveAdorner(e);
            }
        }

        //this code was added as a workaround because of WPF bugs with import of files from
        //drive or Outlook: CTUX-258, CTUX-165
        protected override void OnPreviewDrop( DragEventArgs e)
        {
            // While scanning, or while the file menu is open, the drop is neither handled nor
            // processed, so normal routing carries on.
            if (IsScanning || isFileMenuOpened)
            {
                return;
            }

            if (!(e.Data is DataObject))
            {
                return;
            }

            var dataObject = (DataObject)e.Data;

            // A file list marks the event handled even when it turns out empty. The
            // StringCollection is copied into an array because ScanOrAddAsSample takes string[].
            if (dataObject.ContainsFileDropList())
            {
                e.Handled = true;
                StringCollection files = dataObject.GetFileDropList();

                int numFiles = files.Count;

                if (numFiles > 0)
                {
                    string[] fileNames = new string[numFiles];

                    for (int i = 0; i < numFiles; i++)
                    {
                        fileNames[i] = files[i];
                    }

                    ScanOrAddAsSample(fileNames);
                }
            }
            else
            {
                //from outlook drop
                var dropDataFromOutlook = new CollectDropDataFromOutlook(e.Data);
                // Here the event is marked handled only when at least one file is reported, so an
                // empty drop continues routing.
                int numFiles = dropDataFromOutlook.GetFileCount();

                if (numFiles > 0)
                {
                    e.Handled = true;
                    string[] fileNames = new string[numFiles];

                    for (int i = 0; i < numFiles; i++)
                    {
                        // GetFileName strips any directory part, so each file is written straight
                        // into the temp folder under its own name. Two entries with the same name
                        // map to the same path.
                        string tempName = Path.Combine(FileIO.GetTempPath(), Path.GetFileName(dropDataFromOutlook.GetFileName(i)));
                        dropDataFromOutlook.SaveFileContent(i, tempName);
                        fileNames[i] = tempName;
                    }
                    // Both branches end in ScanOrAddAsSample with local paths. Dropped mail
                    // attachments are therefore handled like files dragged from disk.
                    ScanOrAddAsSample(fileNames);
                }
            }

        }
        #endregion


    }
}
