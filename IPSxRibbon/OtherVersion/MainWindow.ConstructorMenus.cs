/*
 * Builds the main window's startup state and its drag-and-drop, context-menu and toolbar
 * behaviour. InitApplicationMenuPanes gives the application-menu panes delegates back into the
 * window, so actions started in those panes run the window's own methods. The constructor first
 * sets fields, wait handles and default permissions, then calls InitializeComponent inside a try
 * that logs failures. After that it hooks undo, node, image-viewer, tree and splitter events,
 * registers drop targets, and builds the project-tree context menu. Zone drops and other
 * non-hierarchical drops go through DropOnFieldSet to the first visible field set, while OnDrop
 * reorders or relinks designer items.
 */
#region Usings

using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing.Imaging;
using System.Reflection;
using System.Runtime.Remoting;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Media;
using System.Windows.Threading;
using System.Xml.Xsl;
using RenvaVel;
using IPSxCore;
using IPSx.Api;
using System.ServiceProcess;
using System.Windows.Data;
using System.IO;
using System.Windows.Interop;
using System.Linq;
using SydaDor;
using IPSxDesigner;
using NorbeTo;
using WPFLocalizeExtension.Extensions;
using WPFLocalizeExtension.Engine;
using Microsoft.Windows.Controls.Ribbon;
using System.Net.NetworkInformation;
using System.Windows.Automation;

#endregion

namespace IPSxRibbon
{
    /// <summary>
    /// Main IPSx Window class
    /// </summary>
    public partial class MainWindow : RibbonWindow, IProgressListener, IApplication, IEventListener, INotifyPropertyChanged, IHierarchicalDataClipBoardHost, IException
    {
        #region ApplicationMenu items management

        /// <summary>
        /// Init the Application Menu delegates
        /// </summary>
        private void InitApplicationMenuPanes()
        {
            // Members assigned with = replace whatever delegate a pane held before, while the
            // PaneTemplates events below are subscribed with +=, so running this method twice
            // would attach those two handlers twice.
            ProjectPropertiesControl.RefreshPermCallback = UpdatePermissions;
            ProjectPropertiesControl.StartDataUpdate = StartDataUpdate;
            ProjectPropertiesControl.StopDataUpdate = StopDataUpdate;
            ProjectPropertiesControl.OnRename = RenameProject;
            RevokeControl.StartDataUpdate = StartDataUpdate;
            RevokeControl.StopDataUpdate = StopDataUpdate;
            ActivateControl.StartDataUpdate = StartDataUpdate;
            ActivateControl.StopDataUpdate = StopDataUpdate;
            BatchesViewMainApp.OpeningCallback = OnLoadingProject;
            BatchesViewMainApp.OpenAndImportCallback = OpenAndImport;
            BatchesViewMainApp.CanOpenAndImportCallback = CanOpenAndImport;
            BatchesViewMainApp.OnDeleteBatch = OnDeleteBatch;
            BatchViewCustomItemMainApp.OpenAndImportCallback = OpenAndImport;
            BatchViewCustomItemMainApp.CanOpenAndImportCallback = CanOpenAndImport;
            // The parameterless lambdas fix CloseProject's argument to true; the
            // ProjectManagerSettingsControl and ProjectsNavigatorControl close callbacks below do
            // the same.
            BatchesViewMainApp.CloseCallBack = () => CloseProject(true);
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
            // The DisableCloseFileButton hook maps to MenuOpenProjects(true) rather than to any
            // close logic.
            ProjectManagerSettingsControl.DisableCloseFileButton = () => MenuOpenProjects(true);
            ProjectManagerSettingsControl.UpdateRulesCallback = UpdatePermissions;
            PaneTemplates.OnCreateFrom += OnCreateProjectFrom;
            PaneTemplates.OnRefresh += OnRefreshTemplates;
            ProjectTemplatesControl.OpeningCallback = OnOpenProject;
            LogSettingsControl.ExportDiag = ExportDiagData;
            ProjectsNavigatorControl.CloseCallback = () => CloseProject(true);
            ProjectsNavigatorControl.OnRename = RenameProject;
            UserData.AchievementDoneCallback = OnAchievementDone;
            SimpleClipBoard.SelectItemCallBack = this.Remove;
        }

        /// <summary>
        /// Empties the tree bottom-up before deleting it. Files go through FileIO.TryDelete and
        /// each subdirectory recurses first, because Directory.Delete without the recursive flag
        /// throws for a non-empty directory.
        /// </summary>
        private static void TryDeleteDirectory(DirectoryInfo dir)
        {
            foreach (FileInfo fi in dir.GetFiles())
                FileIO.TryDelete(fi.FullName);
            foreach (DirectoryInfo di in dir.GetDirectories())
                TryDeleteDirectory(di);
            // Any exception from the final delete is swallowed. If a file or subdirectory could
            // not be removed, this directory stays on disk and the caller gets no signal.
            try
            {
                Directory.Delete(dir.FullName);
            }
            catch
            {
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// Replacing the collection raises PropertyChanged, so bindings that use the window as
        /// DataContext pick up the new instance; AvailableInputs and AvailableOutputs below follow
        /// the same pattern.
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

        /// <summary>
        /// Reads through to ProjectManagerHelper on every get and raises no change notification, so
        /// bindings only see a new value when they re-read it.
        /// </summary>
        public ServiceController[] ServiceList
        {
            get { return ProjectManagerHelper.ServiceList; }
        }

        public bool UseRemoteServer
        {
            get { return ManagedProjectServiceSettings.Settings.UseRemoteServer; }
        }

        /// <summary>
        /// An auto-property with no PropertyChanged call, so bindings are not told when it changes.
        /// </summary>
        public bool ActivityInProgress { get; set; }

        #endregion

        #region Constructor

        /// <summary>
        /// Constructor
        /// </summary>
        public MainWindow()
        {
            // Fields and wait handles are set before InitializeComponent, so anything that runs
            // while the XAML loads finds them initialized.
            selectedPrinter = String.Empty;
            emptyBatches = new List<Node>();
            // Manual-reset and initially unsignaled: once set, AbortEvent releases every waiter
            // until it is reset.
            AbortEvent = new EventWaitHandle(false, EventResetMode.ManualReset);
            _captureBatches = new List<Node>();
            _startRescan = DateTime.MinValue;
            // _autoUpdate and _dataUpdateDone are auto-reset and release one waiter per Set.
            // _dataUpdate starts signaled, so a waiter passes straight through until it is reset.
            // _doProjectNavigatorUpdate starts unsignaled.
            _autoUpdate = new AutoResetEvent(false);
            _dataUpdate = new ManualResetEvent(true);
            _dataUpdateDone = new AutoResetEvent(false);
            _doProjectNavigatorUpdate = new ManualResetEvent(false);
            _backgroundActivityCounter = new InterprocessCounter();
            // 50 is only the initial capacity. WeakReference entries do not keep the referenced
            // objects alive.
            _history = new List<WeakReference>(50);
            PluginMethods = new Dictionary<string, Dictionary<string, MethodInfo>>();
            PluginObjects = new Dictionary<string, object>();
            _templates = new List<ManagedProjectTO>();
            windowState = WindowState.Maximized;
            _treeHasFocus = true;
            lastDesignerTool = Tool.FieldSetZone;
            _isInitializing = true;
            propertyChangedHandler = new PropertyChangedEventHandler(project_PropertyChanged);
            // The VelvaNia result picks the scan icon key. TryFindResource plus the as-cast leaves
            // ScanIcon null if the resource is missing, rather than throwing.
            _isExpress = IPSxCore.SystemVariables.VelvaNia();
            string scanIconName = _isExpress ? "MetroScannerSmartImage" : "MetroScanImage";
            ScanIcon = System.Windows.Application.Current.TryFindResource(scanIconName) as System.Windows.Media.ImageSource;
            _isFolder = false;
            // Scanning starts disallowed and every other permission starts allowed; these defaults
            // are what UpdatePermissions and UpdateCommands find when they run after
            // InitializeComponent.
            ScanPermission = false;
            SettingsPermission = true;
            CreatePermission = true;
            DeletePermission = true;
            UndeletePermission = true;
            SplitPermission = true;
            CutPermission = true;
            CopyPermission = true;
            PastePermission = true;
            MergePermission = true;
            ReorderPermission = true;
            SwapPermission = true;
            AttachPermission = true;
            DetachPermission = true;
            RotatePermission = true;
            CropPermission = true;
            FillPermission = true;
            DesignPermission = true;
            CustomizePermission = true;
            CreateProjectPermission = true;
            DeleteProjectPermission = true;
            VerifyLeakEnabled = false;
            InitializeVerifyLeak();
            // RegisterWindowMessage returns the same message id to every process that registers
            // the string "IPS11_Command", so that id can be used between processes.
            cmdInterProcess = User32.RegisterWindowMessage("IPS11_Command");
            CanDeleteImages = true;
            // The window starts collapsed and Instance points at it before its components exist.
            base.Visibility = Visibility.Collapsed;
            Instance = this;
            // The interop helper is created before the window has a native handle, so its Handle
            // is zero until the window's source is initialized.
            interop = new WindowInteropHelper(this);
            LastColor = NodeColor.None;
            root = Node.Master;
            _managedProjectErrorDispatcher = new ManagedProjectErrorDispatcher();
            DataContext = this;
            ProjectManagerHelper.ServiceNames = IPSxCore.SystemVariables.ServiceName;
            // IsStarting is true only around InitializeComponent. It is cleared after the try
            // block, so it is reset even when InitializeComponent throws and the exception is only
            // logged.
            GroupContentToVisibilityConverter.IsStarting = true;
            Service.InitializeIdrs(Modules.IDRS_MOD_ALL, null);

            try
            {
                Commands.Initialize();
                // This call is required by the designer.
                InitializeComponent();

                projectErrorStatusBar.SetManagedProjectErrorDispatcher(_managedProjectErrorDispatcher);
                
                // Add any initialization after the InitializeComponent() call.
                base.SetValue(AutomationProperties.AutomationIdProperty, "IPSx");

                // Bundle builds hide the home and view tabs.
                if (IsBundleVersion)
                {
                    homeTab.Visibility = Visibility.Collapsed;
                    viewTab.Visibility = Visibility.Collapsed;
                }
            }
            catch (Exception e)
            {
                Log.TraceException(e);
            }

            UndoManager.UndoEvent += new UndoEventHandler(OnUndoHandler);
            UndoManager.RedoEvent += new UndoEventHandler(OnRedoHandler);
            GroupContentToVisibilityConverter.IsStarting = false;
            UpdatePermissions();
            UpdateCommands();

            Loaded += new RoutedEventHandler(OnLoaded);
            ContentRendered += new EventHandler(OnContentRendered);
            Next.DragDropHelper.Layer = AdornerLayer;
            // 1024 by 600 is the size set in code here; windowState was set to Maximized above.
            this.Width = 1024;
            this.Height = 600;

            FieldsetUI.FocusChangedEvent += new FocusChangedEventHandler(OnFocusChanged);
            // Fields0 to Fields2 use their own drop handlers. Fields3 is marked droppable
            // explicitly and routed to CanDropZone/OnDropZone, which accept only a Zone while not
            // scanning and pass it on to the first visible of Fields2, Fields1, Fields0.
            SimpleDropHelper.SetDropCallback(Fields0, Fields0.OnDrop);
            SimpleDropHelper.SetDropCallback(Fields1, Fields1.OnDrop);
            SimpleDropHelper.SetDropCallback(Fields2, Fields2.OnDrop);
            SimpleDropHelper.SetCanDropCallback(Fields0, Fields0.CanDrop);
            SimpleDropHelper.SetCanDropCallback(Fields1, Fields1.CanDrop);
            SimpleDropHelper.SetCanDropCallback(Fields2, Fields2.CanDrop);
            SimpleDropHelper.SetIsDroppable(Fields3, true);
            SimpleDropHelper.SetDropCallback(Fields3, OnDropZone);
            SimpleDropHelper.SetCanDropCallback(Fields3, CanDropZone);
            Node.NodeEventHandler += OnNodeEvent;
            // FindResource throws when the key is missing, unlike the TryFindResource lookup used
            // for the scan icon.
            animOnClose = (Storyboard)this.FindResource("animOnClose");
            animOnClose.Completed += new EventHandler(animOnClose_Completed);
            SetCommandBindings();
            SetShortcuts();
            RenderOptions.SetBitmapScalingMode(Ribbon, BitmapScalingMode.HighQuality);
            SimpleClipBoard.Instance.Host = this;

            projectTree.Tree.SelectionMode = SelectionModalities.Single;
            DesignerHelper.ProjectTree = projectTree;
            DesignerHelper.ProjectTree.Tree.SelectionsChanged += Tree_SelectionsChanged;
            DesignerHelper.ProjectTree.Tree.OnAddObject += Tree_OnAddObject;
            DesignerHelper.ProjectTree.Tree.OnRemoveObject += Tree_OnRemoveObject;
            // The images picker opens at the last sample folder from the user settings.
            DesignerHelper.ImagesPickerDialog = new ImagesPickerDialog
                                                    { InitialPath = UserSettings.Current.LastSampleFolder };

            expProperties.Visibility = Visibility.Collapsed;
            RightSplitter.Visibility = Visibility.Collapsed;

            operationsTree.Tree.SourceUpdated += new EventHandler<DataTransferEventArgs>(Tree_SourceUpdated);
            PageReader.AutoAnalyzeImage = false;
            PageReader.AutoReadZonesImage = false;

            ImageViewer.MinWidth = 32;
            ImageViewer.FocusVisualStyle = null;
            ImageViewer.Visibility = Visibility.Collapsed;
            ImageViewer.ScrollBarVisibility = ScrollBarVisibility.Auto;
            ImageViewer.Tool = Tool.ArrowSequenceTool;
            ImageViewer.IsVisibleChanged += OnImageViewerIsVisibleChanged;
            ImageViewer.MouseEnter += OnImageViewerMouseEnter;
            ImageViewer.MouseLeave += OnImageViewerMouseLeave;
            ImageViewer.ImageChanged += ImageView_ImageChanged;

            projectTree.Tree.SelectionMode = SelectionModalities.Single;

            UpdateImageZoomValue();

            Tree.GotKeyboardFocus += Tree_GotKeyboardFocus;
            List.GotKeyboardFocus += List_GotKeyboardFocus;
            // LeftPaneContent is taken out of the Main grid and given to LeftPane together with
            // grid column 0 and LeftSplitter. The right pane repeats this with column 4 and
            // RightSplitter.
            Main.Children.Remove(LeftPaneContent);
            LeftPane.Initialize(this, LeftPaneContent, true);
            LeftPane.Column = Main.ColumnDefinitions[0];
            LeftPane.Splitter = LeftSplitter;
            LeftPane.ResizeEvent += OnResize;
            LeftSplitter.DragCompleted += new DragCompletedEventHandler(LeftSplitterDragCompleted);

            Main.Children.Remove(RightPaneContent);
            RightPane.Initialize(this, RightPaneContent, false);
            RightPane.Column = Main.ColumnDefinitions[4];
            RightPane.Splitter = RightSplitter;
            RightPane.ResizeEvent += OnResize;
            RightSplitter.DragCompleted += new DragCompletedEventHandler(RightSplitterDragCompleted);

            // Dragging needs either both cut and paste, or reorder, using the values left by
            // UpdatePermissions. For example, cut true, paste false and reorder false gives false,
            // so neither Tree nor List allows drag.
            bool drag = (CutPermission && PastePermission) || ReorderPermission;
            Tree.AllowDrag = drag;
            List.AllowDrag = drag;

            // The ribbon buttons take their command data as DataContext, and navigation starts
            // checked.
            btnDesigner.DataContext = Commands.ShowDesigner;
            btnNavigation.DataContext = Commands.ShowNavigator;
            btnNavigation.IsChecked = true;
            ImageZoom.MouseWheel += new MouseWheelEventHandler(ImageZoom_MouseWheel);
            this.IsHitTestVisible = true;
            // SetProjectTreeMenu returns early once its menu exists, so later calls do nothing.
            SetProjectTreeMenu();
            SetTitle(null);
            AllowDrop = true;
            GlobalContext.Register(this);
            IPSxDesigner.WizardControl.Register();
            operationsTree.ImageViewer = ImageView;

            Next.ItemHelper.SelectionChanged += OnSelectionChanged;

            txtBUsername.Text = ProjectManager.CurrentUser.DisplayName;
            // The service button is hidden for the IPSxForXtract assembly and when VelvaNia is
            // true.
            BtnService.Visibility = boolToVisibility(IPSxCore.SystemVariables.AssemblyName != "IPSxForXtract" && !IPSxCore.SystemVariables.VelvaNia());

            // The speed ribbon element is collapsed when the user setting HideSpeedo is on.
            rbnSpeed.Visibility = UserSettings.Current.HideSpeedo
                ? System.Windows.Visibility.Collapsed
                : System.Windows.Visibility.Visible;
            Ribbon.ContextMenuOpening += RibbonContextMenuOpening;
            ManagedBatch.SetFilter(false, false, false);
        }

        /// <summary>
        /// Marking ContextMenuOpening as handled stops any context menu from opening over the
        /// ribbon.
        /// </summary>
        private static void RibbonContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            e.Handled = true;
        }
        
        /// <summary>
        /// Accepts only Zone objects, and nothing while a scan is running.
        /// </summary>
        private bool CanDropZone(SimpleDropInfo info)
        {
            return !IsScanning && (info.CurrentObject is Zone);
        }

        private bool OnDropZone(SimpleDropInfo info)
        {
            return DropOnFieldSet(info);
        }

        /// <summary>
        /// Field sets are tried in the fixed order Fields2, Fields1, Fields0, and only the first
        /// visible one gets the drop. If none is visible the drop is refused with false.
        /// </summary>
        private bool DropOnFieldSet(SimpleDropInfo info)
        {
            if (Fields2.IsVisible)
                return Fields2.OnDrop(info, true);
            if (Fields1.IsVisible)
                return Fields1.OnDrop(info, true);
            if (Fields0.IsVisible)
                return Fields0.OnDrop(info, true);
            return false;
        }

        /// <summary>
        /// Refuses everything while scanning, and refuses objects of the concrete HierarchicalData
        /// type; every other object is accepted.
        /// </summary>
        private bool CanDrop(SimpleDropInfo info)
        {
            if (IsScanning)
                return false;
            return !(info.CurrentObject is HierarchicalData);
        }

        /// <summary>
        /// Objects that are not IHierarchicalData go to the field sets. Otherwise the element under
        /// the drop point decides the action, and true is returned whether or not anything changed.
        /// </summary>
        private bool OnDrop(SimpleDropInfo info)
        {
            IHierarchicalData dragged = info.CurrentObject as IHierarchicalData;
            if (dragged == null)
                return DropOnFieldSet(info);
            IInputElement hitObj = this.InputHitTest(info.DropPosition);
            // Only hit elements whose type derives from FrameworkElement are handled; for anything
            // else nothing is changed.
            if (hitObj.GetType().IsSubclassOf(typeof(FrameworkElement)))
            {
                FrameworkElement hitElem = hitObj as FrameworkElement;
                if (hitElem.DataContext is IHierarchicalData)
                {
                    IHierarchicalData drop = hitElem.DataContext as IHierarchicalData;
                    // When both items share a parent, the dragged item moves to the drop target's
                    // index, which is taken before removal. With children [A,B,C], dropping C on A
                    // gives index 0 and [C,A,B]. Dropping A on C gives index 2, removal leaves
                    // [B,C], and the insert gives [B,C,A].
                    if (info.CurrentObject is IHierarchicalData && (info.CurrentObject as IHierarchicalData).Parent.Equals(drop.Parent))
                    {
                        IHierarchicalData oldParent = dragged.Parent;
                        IHierarchicalData newParent = drop.Parent;
                        if (info.CurrentObject.GetType().Equals(drop.GetType()))
                        {
                            dragged.Parent = newParent;
                        }
                        int pos = newParent.Children.IndexOf(drop);
                        // If the drop target is not among the parent's children, IndexOf gives -1
                        // and the item is put first.
                        if (pos < 0)
                            pos = 0;
                        newParent.Children.Remove(dragged);
                        newParent.Children.Insert(pos, dragged);
                        DesignerHelper.SelectItem(dragged);

                        // A moved Settings item is refreshed after it has been reordered.
                        if (dragged is Settings)
                        {
                            RefreshSettings(dragged as Settings, null);
                        }
                    }
                    else if (dragged is FieldDescriptor && drop is FieldDescriptorCollection)
                    {
                        dragged.Parent = drop;
                    }
                    else if (drop is FieldDescriptor && dragged is Zone)
                    {
                        FieldDescriptor fd = drop as FieldDescriptor;
                        Zone z = dragged as Zone;
                        fd.Formula = new IPSxCore.Expression.StringExpression("Image." + z.DisplayName);
                    }
                    else if (drop is Zone && dragged is FieldDescriptor)
                    {
                        FieldDescriptor fd = dragged as FieldDescriptor;
                        Zone z = drop as Zone;
                        fd.Formula = new IPSxCore.Expression.StringExpression("Image." + z.DisplayName);
                    }
                }
                else
                {
                    // When the element under the drop point has no hierarchical DataContext, the
                    // last undo entry is cancelled.
                    UndoManager.CancelLast();
                }
            }
            return true;
        }

        /// <summary>
        /// Every path returns null, so callers get no element list. The effects are on selection:
        /// the dragged item becomes the selected item, and it is deselected again when the mouse is
        /// over the project tree.
        /// </summary>
        private IEnumerable<FrameworkElement> GetSelection(SimpleDropInfo info)
        {
            MultipleSelectionTreeViewItem multipleSelectionItem = info.CurrentObjectUI as MultipleSelectionTreeViewItem;
            IHierarchicalData dragged;
            if (multipleSelectionItem == null)
            {
                if (info.CurrentObjectUI is Grid)
                    dragged = (info.CurrentObjectUI as Grid).DataContext as IHierarchicalData;
                else
                    return null;
            }
            else
                dragged = multipleSelectionItem.DataContext as IHierarchicalData;
            if (dragged == null)
                return null;
            // IsMultiSelectAllowed is switched off only for the SelectItem call and restored
            // straight after.
            dragged.IsMultiSelectAllowed = false;
            DesignerHelper.SelectItem(dragged);
            dragged.IsMultiSelectAllowed = true;

            FrameworkElement hitElem = this.InputHitTest(Mouse.GetPosition(this)) as FrameworkElement;
            if (hitElem == null)
                return null;
            DependencyObject parent = hitElem;
            // Walks up the visual tree from the element under the mouse until it reaches
            // ImageViewer, projectTree or the root.
            while (parent != null && !Object.Equals(parent, ImageViewer) && !Object.Equals(parent, projectTree))
            {
                parent = System.Windows.Media.VisualTreeHelper.GetParent(parent);
            }
            if (Object.Equals(parent, projectTree))
                dragged.IsSelected = false;
            return null;
        }

        /// <summary>
        /// Undo and redo refresh the List only while it is visible; a hidden List is not updated by
        /// these events.
        /// </summary>
        private void OnUndoHandler(Change change)
        {
            if (List.IsVisible)
                List.Update();
        }

        private void OnRedoHandler(Change change)
        {
            if (List.IsVisible)
                List.Update();
        }

        /// <summary>
        /// The fields grid and the operations expander follow their toggle buttons, with a null
        /// IsChecked counting as unchecked. The element is set afterwards, so if it is one of those
        /// two, the visibility passed in wins.
        /// </summary>
        private void RequestPropertiesAndMoreVisibility(FrameworkElement element, Visibility visibility)
        {
            grdFields.Visibility = boolToVisibility(btnFields.IsChecked == true);
            expOperations.Visibility = boolToVisibility(btnOperations.IsChecked == true);
            element.Visibility = visibility;
            // Fields wins over Operations for the title. When neither button is checked, the right
            // pane keeps its previous title.
            if (btnFields.IsChecked == true)
            {
                RightPane.Title = LocalizeDictionary.GetString("Fields");
            }
            else if (btnOperations.IsChecked == true)
            {
                RightPane.Title = LocalizeDictionary.GetString("Operations");
            }
        }

        /// <summary>
        /// Ignores senders that are not images. In navigation mode the operations tree is moved to
        /// the new image only when it differs, and the properties are refreshed on every valid
        /// image change.
        /// </summary>
        private void ImageView_ImageChanged(object sender)
        {
            IPSxCore.Image current = sender as IPSxCore.Image;
            if (current == null)
                return;

            if (IsInNavigationMode && operationsTree.CurrentImage != current)
                operationsTree.CurrentImage = current;

            UpdateProperties();
        }

        private void SetQuickAccessToolbar()
        {
            // The scan button also needs a scan module, but its menu check shows the setting
            // alone. With no scan module and the setting on, the button stays hidden while the
            // menu item is checked.
            btnQuickAccessScan.Visibility = boolToVisibility(HasScanModule && IPSxCore.UserSettings.Current.ShowQuickAccessScan);
            mnuQuickScan.IsChecked = IPSxCore.UserSettings.Current.ShowQuickAccessScan;
            btnQuickAccessExport.Visibility = boolToVisibility(IPSxCore.UserSettings.Current.ShowQuickAccessExport);
            mnuQuickExport.IsChecked = IPSxCore.UserSettings.Current.ShowQuickAccessExport;
            btnQuickAccessUndo.Visibility = boolToVisibility(IPSxCore.UserSettings.Current.ShowQuickAccessUndo);
            mnuQuickUndo.IsChecked = IPSxCore.UserSettings.Current.ShowQuickAccessUndo;
            btnQuickAccessRedo.Visibility = boolToVisibility(IPSxCore.UserSettings.Current.ShowQuickAccessRedo);
            mnuQuickRedo.IsChecked = IPSxCore.UserSettings.Current.ShowQuickAccessRedo;
        }
        /// <summary>
        /// FindResource throws if the image key is missing. The icon is fixed at 16 by 16, and the
        /// command data goes in as DataContext.
        /// </summary>
        private static MenuItem CreateMenuItem(ControlData controlData, string image)
        {
            return new MenuItem
                {
                    DataContext = controlData,
                    Icon = new System.Windows.Controls.Image
                        {
                            Source = System.Windows.Application.Current.FindResource(image) as ImageSource,
                            Width = 16,
                            Height = 16
                        }
                };
        }
        
        private void SetProjectTreeMenu()
        {
            // addProjectMenuItem doubles as the built-once flag for the whole menu.
            if (addProjectMenuItem != null)
                return;
            ContextMenu designMenu = new ContextMenu();
            // The menu order is: create project, separator, set as default, separator, cut, copy,
            // paste, separator, erase. The first item's command and header are replaced after it
            // is created.
            designMenu.Items.Add(addProjectMenuItem = CreateMenuItem(Commands.DesignerAdd, "MetroAddImage"));
            addProjectMenuItem.Command = DesignerCommands.Add;
            addProjectMenuItem.Header = LocalizeDictionary.GetString("CreateProject");
            designMenu.Items.Add(setAsDefaultSeparator = new Separator());
            designMenu.Items.Add(setAsDefaultItem = new MenuItem
                {
                    Header = LocalizeDictionary.GetString("SetAsDefault")
                });
            setAsDefaultItem.Click += SetAsDefaultItem_Click;
            designMenu.Items.Add(new Separator());
            designMenu.Items.Add(CreateMenuItem(Commands.Cut, "MetroCutImage"));
            designMenu.Items.Add(CreateMenuItem(Commands.Copy, "MetroCopyImage"));
            designMenu.Items.Add(CreateMenuItem(Commands.Paste, "MetroPaste2013Image"));
            designMenu.Items.Add(new Separator());
            designMenu.Items.Add(CreateMenuItem(Commands.Erase, "MetroDeleteImage"));
            DesignerHelper.ProjectTree.Tree.Menu = designMenu;
            designMenu.Opened += new RoutedEventHandler(rightClickDesignMenu_Opened);
        }

        /// <summary>
        /// Acts on the first selected item only. Only InputType, DocumentDefinition and
        /// BatchDefinition get IsDefault; other selections are ignored.
        /// </summary>
        private void SetAsDefaultItem_Click(object sender, RoutedEventArgs e)
        {
            IHierarchicalData obj = DesignerHelper.ProjectTree.SelectedItems.FirstOrDefault();
            if (obj == null)
                return;
            if (obj is InputType)
                (obj as InputType).IsDefault = true;
            else if (obj is DocumentDefinition)
                (obj as DocumentDefinition).IsDefault = true;
            else if (obj is BatchDefinition)
                (obj as BatchDefinition).IsDefault = true;
        }
        
        /// <summary>
        /// With nothing selected the handler returns early, so the set-as-default items keep
        /// whatever visibility they had last time. Otherwise the create item is shown, and the
        /// set-as-default item and its separator are shown only for the three types that the click
        /// handler supports.
        /// </summary>
        private void rightClickDesignMenu_Opened(object sender, RoutedEventArgs e)
        {
            if (!DesignerHelper.ProjectTree.Tree.SelectedItems.Any()) return;
            IHierarchicalData selection = DesignerHelper.ProjectTree.Tree.SelectedItems.First();
            addProjectMenuItem.Visibility = Visibility.Visible;
            Visibility visibility = boolToVisibility(
                selection is InputType ||
                selection is BatchDefinition ||
                selection is DocumentDefinition);

            setAsDefaultItem.Visibility = setAsDefaultSeparator.Visibility = visibility;
        }
        #endregion
    }
}
