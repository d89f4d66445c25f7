/*
 * Handles toolbar commands, permission flags and project opening, creation and closing for the
 * main ribbon window. Field creation goes to whichever of the three Fields panes is visible, and
 * zoom goes to either the image view or the list. The permission flags raise property-change
 * notifications so that bindings re-read them. UpdatePermissions reloads access control, queries
 * SecurityManager for each flag, and then narrows the design, scan, process and import/export
 * rights from the current managed project and its activities. OnOpenProject may close the open
 * project before calling OpenProject, which loads the project, its flows and its cache. Many steps
 * marshal onto the window Dispatcher because they can be reached from worker threads.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using IPSxCore;
using IPSxDesigner;
using IPSx.Api;
using DraneTia;
using IPSxCore.Model;
using Microsoft.Windows.Controls.Ribbon;
using System.Windows.Input;
using SydaDor;
using RenvaVel;
using IPSxApi.Controls;
using WPFLocalizeExtension.Engine;
using System.Net.NetworkInformation;
using System.Diagnostics;
using DraneTia.ImageProcesses;
using DraneTia.Imaging;
using System.Windows.Markup;
using System.Xaml;
using TreeView = RenvaVel.TreeView;
using Node = IPSxCore.Node;
using IPSxApi;
using System.Runtime.InteropServices;
using System.Windows.Interop;

namespace IPSxRibbon
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : RibbonWindow, IProgressListener, IApplication, IEventListener, INotifyPropertyChanged, IHierarchicalDataClipBoardHost, IException
    {
        #region Toolbar
        /// <summary>
        /// Field creation is allowed only while DesignPermission is true, so UpdatePermissions
        /// disables it when design rights are missing or the project is shared on a remote server.
        /// </summary>
        private void CreateFieldCmd_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = DesignPermission;
        }

        /// <summary>
        /// The panes are checked in the order 0, 1, 2, and only the first visible one handles the
        /// command; if none is visible, nothing happens.
        /// </summary>
        private void CreateFieldCmd_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (Fields0.Visibility == Visibility.Visible)
            {
                Fields0.CreateFieldCmd_Executed(sender, e);
            }
            else if (Fields1.Visibility == Visibility.Visible)
            {
                Fields1.CreateFieldCmd_Executed(sender, e);
            }
            else if (Fields2.Visibility == Visibility.Visible)
            {
                Fields2.CreateFieldCmd_Executed(sender, e);
            }
        }

        /// <summary>
        /// The image branch is also taken when the command comes from rptImageIncrease, even if the
        /// image view is hidden. The scale is multiplicative: 1.0 becomes 1.1, then 1.21. The list
        /// branch passes -1, the opposite sign to OnZoomOut.
        /// </summary>
        private void OnZoomIn(object sender, ExecutedRoutedEventArgs e)
        {
            if (ImageView.IsVisible || object.Equals(e.OriginalSource, rptImageIncrease))
            {
                ImageView.Scale(1.1);
            }
            else
            {
                List.Zoom(-1);
            }
        }

        /// <summary>
        /// A factor of 0.9 is not the inverse of 1.1, so zooming in and then out turns 1.0 into
        /// 0.99 rather than 1.0.
        /// </summary>
        private void OnZoomOut(object sender, ExecutedRoutedEventArgs e)
        {
            if (ImageView.IsVisible || object.Equals(e.OriginalSource, rptImageDecrease))
            {
                ImageView.Scale(0.9);
            }
            else
            {
                List.Zoom(1);
            }
        }

        /// <summary>
        /// Fit is offered only while the image view is shown.
        /// </summary>
        private void CanFit(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = ImageView.IsVisible;
        }

        /// <summary>
        /// CanExecute starts out false, so it stays false when nothing is selected. In design mode
        /// only image visibility matters; otherwise any selected node except an Input or Batch node
        /// enables zoom.
        /// </summary>
        private void CanZoom(object sender, CanExecuteRoutedEventArgs e)
        {
            if (IsInDesignMode)
            {
                e.CanExecute = ImageView.IsVisible;
                return;
            }

            Node item = SelectedItem;
            if (item == null)
            {
                return;
            }

            if (item.Type != ItemType.Input && item.Type != ItemType.Batch)
            {
                e.CanExecute = true;
            }
        }

        #region ZoomIn/ZoomOut
        /// <summary>
        /// The change callback on ZoomIndexProperty forwards every new value to OnZoomChanged,
        /// which uses it as an index into ZoomFactorTable. The default index is 6, and only this
        /// class can set it.
        /// </summary>
        public int ZoomIndex
        {
            get { return (int)GetValue(ZoomIndexProperty); }
            private set { SetValue(ZoomIndexProperty, value); }
        }

        // Using a DependencyProperty as the backing store for ZoomIndex.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty ZoomIndexProperty =
            DependencyProperty.Register("ZoomIndex", typeof(int), typeof(MainWindow),
            new UIPropertyMetadata(6, (s, e) => (s as MainWindow).OnZoomChanged((int)e.NewValue)));

        /// <summary>
        /// Holds the display text for the image zoom as a whole percent, written only through
        /// UpdateImageZoomValue.
        /// </summary>
        public string ZoomValue
        {
            get { return (string)GetValue(ZoomValueProperty); }
            private set { SetValue(ZoomValueProperty, value); }
        }

        // Using a DependencyProperty as the backing store for ZoomValue.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty ZoomValueProperty =
            DependencyProperty.Register("ZoomValue", typeof(string), typeof(MainWindow),
            new UIPropertyMetadata());


        /// <summary>
        /// While the image view is hidden, a new index is ignored: ScaleFactor and ZoomValue keep
        /// their old values until a later change arrives with the view visible. The index must fall
        /// within ZoomFactorTable.
        /// </summary>
        private void OnZoomChanged(int index)
        {
            if (!ImageView.IsVisible)
            {
                return;
            }

            ImageView.ScaleFactor = ZoomFactorTable[index];
            UpdateImageZoomValue();
        }

        private void UpdateImageZoomValue()
        {
            // Adding 0.5 before the int cast rounds to the nearest percent instead of truncating.
            // For example, 1.106 gives 110.6 + 0.5 = 111.1, shown as "111%", and 0.81 gives 81.5,
            // shown as "81%".
            ZoomValue = (int)(ImageView.ScaleFactor * 100 + 0.5) + "%";
        }

        #endregion
        #endregion

        /// <summary>
        /// Writes the caller's backing field through the ref and raises PropertyChanged with the
        /// given name. Unlike the ImportExportPermission and ProcessPermission setters, it notifies
        /// even when the value is unchanged, and a null name skips the notification.
        /// </summary>
        private void SetPermission(ref bool permission, bool value, string property)
        {
            permission = value;

            if (property != null)
            {
                OnPropertyChanged(property);
            }
        }

        /// <summary>
        /// Computed on each read from the design-mode state and ToolPermission; no setter raises a
        /// notification under this name.
        /// </summary>
        public bool ShowTools
        {
            get { return !IsInDesignMode && ToolPermission; }
        }

        public bool ScanPermission
        {
            get { return _scanPermission; }
            set { SetPermission(ref _scanPermission, value, "ScanPermission"); }
        }

        public bool SettingsPermission
        {
            get { return _settingsPermission; }
            set { SetPermission(ref _settingsPermission, value, "SettingsPermission"); }
        }

        public bool CreatePermission
        {
            get { return _createPermission; }
            set { SetPermission(ref _createPermission, value, "CreatePermission"); }
        }

        public bool DeletePermission
        {
            get { return _deletePermission; }
            set { SetPermission(ref _deletePermission, value, "DeletePermission"); }
        }

        public bool UndeletePermission
        {
            get { return _undeletePermission; }
            set { SetPermission(ref _undeletePermission, value, "UndeletePermission"); }
        }

        public bool SplitPermission
        {
            get { return _splitPermission; }
            set { SetPermission(ref _splitPermission, value, "SplitPermission"); }
        }

        public bool CutPermission
        {
            get { return _cutPermission; }
            set { SetPermission(ref _cutPermission, value, "CutPermission"); }
        }

        public bool CopyPermission
        {
            get { return _copyPermission; }
            set { SetPermission(ref _copyPermission, value, "CopyPermission"); }
        }

        public bool PastePermission
        {
            get { return _pastePermission; }
            set { SetPermission(ref _pastePermission, value, "PastePermission"); }
        }

        public bool MergePermission
        {
            get { return _mergePermission; }
            set { SetPermission(ref _mergePermission, value, "MergePermission"); }
        }

        /// <summary>
        /// The stored flag is ANDed with SystemVariables.ShowReorder on each read, so a stored true
        /// still reads as false when that setting is off.
        /// </summary>
        public bool ReorderPermission
        {
            get { return _reorderPermission && SystemVariables.ShowReorder; }
            set { SetPermission(ref _reorderPermission, value, "ReorderPermission"); }
        }

        public bool SwapPermission
        {
            get { return _swapPermission; }
            set { SetPermission(ref _swapPermission, value, "SwapPermission"); }
        }

        public bool AttachPermission
        {
            // The stored value is combined with SystemVariables.VelvaNia() on every read, so
            // changing that setting changes the result without a notification.
            get { return _attachPermission && !SystemVariables.VelvaNia(); }
            set { SetPermission(ref _attachPermission, value, "AttachPermission"); }
        }

        /// <summary>
        /// Combined with SystemVariables.VelvaNia() in the same way as AttachPermission.
        /// </summary>
        public bool DetachPermission
        {
            get { return _detachPermission && !SystemVariables.VelvaNia(); }
            set { SetPermission(ref _detachPermission, value, "DetachPermission"); }
        }

        public bool RotatePermission
        {
            get { return _rotatePermission; }
            set { SetPermission(ref _rotatePermission, value, "RotatePermission"); }
        }

        public bool CropPermission
        {
            get { return _cropPermission; }
            set { SetPermission(ref _cropPermission, value, "CropPermission"); }
        }

        public bool FillPermission
        {
            get { return _fillPermission; }
            set { SetPermission(ref _fillPermission, value, "FillPermission"); }
        }

        /// <summary>
        /// This flag feeds CreateFieldCmd_CanExecute and ToolPermission, and UpdatePermissions
        /// copies it into each Fields pane's HasDesignPermission.
        /// </summary>
        public bool DesignPermission
        {
            get { return _designPermission; }
            set
            {
                SetPermission(ref _designPermission, value, "DesignPermission");
            }
        }

        public bool CustomizePermission
        {
            get { return _customizePermission; }
            set { SetPermission(ref _customizePermission, value, "CustomizePermission"); }
        }

        public bool CreateProjectPermission
        {
            get { return _createProjectPermission; }
            set { SetPermission(ref _createProjectPermission, value, "CreateProjectPermission"); }
        }

        /// <summary>
        /// Unlike the other flags, this one is private, though its setter still raises a
        /// notification under its name.
        /// </summary>
        private bool DeleteProjectPermission
        {
            get { return _deleteProjectPermission; }
            set { SetPermission(ref _deleteProjectPermission, value, "DeleteProjectPermission"); }
        }

        /// <summary>
        /// Computed, with no notification of its own. It is true only in navigation mode and only
        /// when at least one of the design, crop or fill rights is granted.
        /// </summary>
        public bool ToolPermission
        {
            get { return (DesignPermission || CropPermission || FillPermission) && IsInNavigationMode; }
        }

        /// <summary>
        /// Returns early when the value is unchanged. Otherwise it also notifies SharePermission,
        /// which is derived from this field, and GroupsUpdate, so bindings on both re-read.
        /// </summary>
        public bool ImportExportPermission
        {
            get { return _importExportPermission; }
            set
            {
                if (_importExportPermission == value)
                {
                    return;
                }

                _importExportPermission = value;
                OnPropertyChanged("ImportExportPermission");
                OnPropertyChanged("SharePermission");
                OnPropertyChanged("GroupsUpdate");
            }
        }

        /// <summary>
        /// True when either the import/export right or the process right is granted.
        /// </summary>
        public bool SharePermission
        {
            get { return _importExportPermission || _processPermission; }
        }

        /// <summary>
        /// Same pattern as ImportExportPermission, but it notifies only itself and SharePermission.
        /// </summary>
        public bool ProcessPermission
        {
            get { return _processPermission; }
            set
            {
                if (_processPermission == value)
                {
                    return;
                }

                _processPermission = value;
                OnPropertyChanged("ProcessPermission");
                OnPropertyChanged("SharePermission");
            }
        }

        /// <summary>
        /// Always true; raising a notification under this name only makes bindings read it again.
        /// </summary>
        public bool GroupsUpdate
        {
            get { return true; }
        }

        /// <summary>
        /// The order of the steps matters. First the access control is refreshed, then each
        /// SecurityManager flag is read, then the Fields panes are told. After that, if a managed
        /// project is open, design is revoked for shared remote projects, and the scan, process and
        /// import/export rights are derived from the project's activities.
        /// </summary>
        private void UpdatePermissions()
        {
            // Builds a separate ProjectManagerService on the local repository path only to read
            // its configuration's access control.
            string path = ProjectManager.LocalRepositoryPath;
            ProjectManagerService service = new ProjectManagerService(path);

            var configuration = ManagedProjectServiceFacade.ProjectManagerService.CurrentConfiguration;

            // Invoke is synchronous, so the merged access control and the cleared
            // CurrentPermissions are in place before any HasPermissions call below runs.
            Dispatcher.Invoke(() =>
            {
                configuration.AccessControl.Update(service.CurrentConfiguration.AccessControl, true);
                ManagedProjectServiceFacade.ProjectManagerService.CurrentConfiguration.CurrentPermissions = null;
            });

            SettingsPermission = SecurityManager.HasPermissions("Settings");
            CreatePermission = SecurityManager.HasPermissions("Create");
            DeletePermission = SecurityManager.HasPermissions("Delete");
            UndeletePermission = SecurityManager.HasPermissions("Undelete");
            SplitPermission = SecurityManager.HasPermissions("Split");
            MergePermission = SecurityManager.HasPermissions("Merge");
            ReorderPermission = SecurityManager.HasPermissions("Reorder");
            CutPermission = SecurityManager.HasPermissions("Cut");
            CopyPermission = SecurityManager.HasPermissions("Copy");
            PastePermission = SecurityManager.HasPermissions("Paste");
            SwapPermission = SecurityManager.HasPermissions("Swap");
            AttachPermission = SecurityManager.HasPermissions("Attach");
            DetachPermission = SecurityManager.HasPermissions("Detach");
            RotatePermission = SecurityManager.HasPermissions("Rotate");
            CropPermission = SecurityManager.HasPermissions("Crop");
            FillPermission = SecurityManager.HasPermissions("Fill");
            // Design needs both the ShowDesigner system setting and the Design right.
            DesignPermission = SystemVariables.ShowDesigner && SecurityManager.HasPermissions("Design");
            OnPropertyChanged("IsBtnOperationVisibile");
            CustomizePermission = SecurityManager.HasPermissions("Customize");
            // Creating projects is refused whenever the remote server is in use, whatever the
            // user's rights.
            CreateProjectPermission = SecurityManager.HasPermissions("Create Project") && !ManagedProjectServiceSettings.Settings.UseRemoteServer;
            DeleteProjectPermission = SecurityManager.HasPermissions("Delete Project");

            OnPropertyChanged("ClipboardGroup");
            OnPropertyChanged("GroupsUpdate");
            OnPropertyChanged("ToolVisible");

            Dispatcher.Invoke(() =>
            {
                PaneInfo?.UpdatePermissions();
                PaneProjects?.UpdatePermissions();
            });

            // Starts false and can only be switched on by the activity loop below.
            bool allowsExport = false;
            Guid userCreatedGroupId = Guid.Parse("FFFFFFFF-FFFF-FFFF-FFFF-FFFFFFFFFFFF");

            // The panes are updated on the UI thread with the DesignPermission just computed.
            Dispatcher.Invoke(() =>
            {
                Fields0.HasDesignPermission = DesignPermission;
                Fields1.HasDesignPermission = DesignPermission;
                Fields2.HasDesignPermission = DesignPermission;
            });

            // Without a managed project, the method stops here, and ScanPermission,
            // ProcessPermission and ImportExportPermission keep their previous values.
            ManagedProject project = ManagedProjectServiceFacade.ManagedProject;

            if (project == null)
            {
                return;
            }

            // The project is shared, disables design
            if( ManagedProjectServiceSettings.Settings.UseRemoteServer && project.ShareProject )
            {
                // This runs after the Fields panes already received DesignPermission above, so
                // those panes are updated again here.
                DesignPermission = false;
                Dispatcher.Invoke(() =>
                {
                    Fields0.HasDesignPermission = false;
                    Fields1.HasDesignPermission = false;
                    Fields2.HasDesignPermission = false;
                });
            }

            // Starts as true and is then ANDed with the condition of each relevant activity, so
            // one failing activity makes it false for the rest of the loop.
            ProcessPermission = true;

            // Activities are refreshed from the service first, so the loop sees current
            // authorization.
            project.UpdateActivitiesFromService();

            foreach (Activity activity in project.Activities)
            {
                bool condition = activity.IsManual && activity.IsAuthorized; // A capture activity can be automatic
                if (activity.IsCapture)
                {
                    // Each capture activity overwrites ScanPermission, so the last capture
                    // activity in the list decides. With no capture activity, the old value is
                    // kept.
                    ScanPermission = condition;
                }

                // Only manual validation activities count here, so an automatic validation never
                // revokes the process right.
                if (activity.IsValidation && activity.IsManual)
                {
                    ProcessPermission &= condition;
                }
                // Exportation counts whether manual or not. An automatic exportation has a false
                // condition, so it always turns ProcessPermission off.
                if (activity.IsExportation)
                {
                    ProcessPermission &= condition;
                }

                // Once any activity has a false condition, allowsExport becomes true and stays
                // true. For example, with a manual authorized capture followed by an automatic
                // exportation, the first leaves it false and the second sets it to true.
                if (allowsExport == false)
                {
                    allowsExport = !condition;
                }

                if (activity.IsExportation)
                {
                    // An exportation activity whose AuthorizedGroup equals userCreatedGroupId also
                    // sets allowsExport, whatever its condition.
                    if (activity.AuthorizedGroup.Equals(userCreatedGroupId))
                    {
                        allowsExport = true;
                    }
                }
            }

            // The setter raises notifications only when the value actually changes.
            ImportExportPermission = allowsExport;
        }

        /// <summary>
        /// Static, so it is shared by all windows. InitializeVerifyLeak sets it, and it stays false
        /// when the plug-in DLL is absent.
        /// </summary>
        public static bool VerifyLeakEnabled { get; set; }


        /// <summary>
        /// Looks for VerifyLeak.dll in a VerifyLeak folder under the application base directory.
        /// The flag is set before loading and reset to false when no plug-in type is registered.
        /// Plug-in objects and their interface methods are stored in PluginObjects and
        /// PluginMethods, keyed by the type's full name.
        /// </summary>
        private void InitializeVerifyLeak()
        {
            string outputName = "VerifyLeak";
            string currentDir = System.AppDomain.CurrentDomain.BaseDirectory;
            string _pluginPathFolder = System.IO.Path.Combine(currentDir, outputName);
            
            if (System.IO.File.Exists(System.IO.Path.Combine(_pluginPathFolder, outputName + ".dll")))
            {
                VerifyLeakEnabled = true;

                var assembly = Assembly.LoadFrom(System.IO.Path.Combine(_pluginPathFolder, outputName + ".dll"));
                if (assembly != null)
                {
                    // SingleOrDefault throws if the assembly declares more than one interface
                    // named IRibbonPlugin, and returns null if it declares none, which skips
                    // registration.
                    var classPluginProcessingRibbon = assembly.GetTypes().SingleOrDefault(t => t.IsInterface && t.Name.Equals("IRibbonPlugin"));
                    if (classPluginProcessingRibbon != null)
                    {
                        // The interface's member names serve as the filter for which public
                        // methods of each plug-in class get stored.
                        List<string> itfMembers = classPluginProcessingRibbon.GetMembers().Select(m => m.Name).ToList();

                        // Matches implementing classes by interface name, not by a Type reference,
                        // since the interface comes from the loaded assembly.
                        var pluginsProcessingRibbon = assembly.GetTypes().Where(t => t.IsClass && t.GetInterface("IRibbonPlugin") != null).ToList();
                        if (pluginsProcessingRibbon.Any())
                        {
                            foreach (Type pluginType in pluginsProcessingRibbon)
                            {
                                // Activator.CreateInstance needs a public parameterless
                                // constructor on each plug-in class.
                                object pluginObject = Activator.CreateInstance(pluginType);
                                PluginObjects.Add(pluginObject.GetType().FullName, pluginObject);

                                // Public methods are matched only by name. Two public methods
                                // sharing a name would make the Add below throw, because the inner
                                // dictionary is keyed by method name.
                                List<MethodInfo> methods = pluginObject.GetType().GetMethods().Where(m => itfMembers.Contains(m.Name)).ToList();
                                PluginMethods.Add(pluginObject.GetType().FullName, new Dictionary<string, MethodInfo>());
                                foreach (MethodInfo method in methods)
                                {
                                    PluginMethods[pluginObject.GetType().FullName].Add(method.Name, method);
                                }
                            }
                        }
                    }
                }
                // With nothing registered, the flag is cleared and Initialize is never called.
                if (PluginMethods.Count == 0 || PluginObjects.Count == 0)
                {
                    VerifyLeakEnabled = false;
                    return;
                }

                // Calls Initialize on the type registered as "VerifyLeak.VerifyLeak". If plug-ins
                // were registered but none under that full name, the dictionary lookup throws
                // KeyNotFoundException.
                PluginMethods["VerifyLeak.VerifyLeak"]["Initialize"].Invoke(PluginObjects["VerifyLeak.VerifyLeak"], null);
            }
        }

        /// <summary>
        /// Shows a progress window, runs the plug-in's Execute on a thread-pool task, and hands the
        /// finished task to IdrsProgressWindow.OnFinished. Because of this, Execute does not run on
        /// the UI thread.
        /// </summary>
        private void OnVerifyLeak(object sender, ExecutedRoutedEventArgs e)
        {
            IdrsProgressWindow.Show("VerifyLeak", "In Progress", null, null, 100, true, false);
            Task.Run(() => PluginMethods["VerifyLeak.VerifyLeak"]["Execute"].Invoke(PluginObjects["VerifyLeak.VerifyLeak"], null)).ContinueWith(
                IdrsProgressWindow.OnFinished);

        }

        /// <summary>
        /// Can be set only inside this class.
        /// </summary>
        public bool IsLoadingProject { get; private set; }

        #region Projects
        /// <summary>
        /// Each read builds a new list from the current configuration, so changes to the list do
        /// not reach the configuration.
        /// </summary>
        private List<ManagedProjectTO> AllProjects
        {
            get { return ManagedProjectServiceFacade.ProjectManagerService.CurrentConfiguration.AllProjects.ToList(); }
        }

        /// <summary>
        /// Assigns whatever GetTemplates returns, which includes null when the Templates folder is
        /// missing.
        /// </summary>
        private void OnRefreshTemplates()
        {
            PaneTemplates.ProjectTemplates = GetTemplates();
        }

        /// <summary>
        /// Scans each subfolder of the data directory's Templates folder for a file ending in
        /// "project.ipsx". _templates accumulates across calls: names already present are skipped,
        /// and the same collection is returned each time. If the Templates folder does not exist,
        /// the method returns null instead.
        /// </summary>
        private IEnumerable<ManagedProjectTO> GetTemplates()
        {
            if (!Directory.Exists(Path.Combine(IPSxCore.SystemVariables.GetDataDir(), "Templates")))
                return null;

            foreach (var folder in Directory.GetDirectories(Path.Combine(IPSxCore.SystemVariables.GetDataDir(), "Templates")))
            {
                var folderName = Path.GetFileName(folder);
                // EndsWith is checked against the full file path, so any file whose name ends with
                // project.ipsx qualifies.
                if (Directory.GetFiles(folder).Any(f => f.EndsWith("project.ipsx")))
                {
                    try
                    {
                        bool exists = _templates.Any(p => p.Name.Equals(folderName));

                        Project project;
                        // A project is loaded from disk only when no loaded project has this
                        // display name and it is not yet a template. Otherwise the already-loaded
                        // project with that display name is reused.
                        if (!ProjectCollection.Instance.Any(p => p.DisplayName.Equals(folderName)) && !exists)
                        {
                            project = ProjectCollection.Instance.Load(Path.Combine(folder, "project.ipsx"),
                                loadWizard: false,
                                useTemplate: true);
                        }
                        else
                        {
                            project = ProjectCollection.Instance.FirstOrDefault(p => p.DisplayName.Equals(folderName));
                        }

                        if (project != null && !exists)
                        {
                            // Invoice templates are left out when no invoice feature is available;
                            // continue moves on to the next folder.
                            if (project.Invoice && !Feature.HasAnyInvoice())
                                continue;

                            _templates.Add(new ManagedProjectTO(project));
                            // The project is detached from its parent after it has been wrapped in
                            // a ManagedProjectTO.
                            project.Parent = null;
                        }
                    }
                    catch (Exception)
                    {
                        // Do nothing
                    }
                }
            }

            return _templates;
        }

        /// <summary>
        /// With no remembered project, the project menu opens with the main window disabled;
        /// otherwise the last project is loaded.
        /// </summary>
        private void OpenLastOrDefault()
        {
            if (_lastProject == null)
            {
                MenuOpenProjects(true);
            }
            else
            {
                OnLoadingProject(_lastProject);
            }
        }

        /// <summary>
        /// Ends any edit first, then closes the managed project in the service even when
        /// Project.Current is null. Only when a current project exists does it save the cache (if
        /// save is true) and reset the tree, list, fields, image viewer and layout.
        /// </summary>
        private void CloseProject(bool save = true)
        {
            EndEdit();

            ManagedProjectServiceFacade.CloseProject(true);
            Project current = Project.Current;
            if (current == null)
            {
                return;
            }

            // Removes the handler that OpenProject attached, so the closed project no longer
            // reaches this window.
            current.PropertyChanged -= propertyChangedHandler;

            if (save)
            {
                Storage.Save(root, current.Cache);
            }

            operationsTree.ResetLastSelectedItem();
            lastSelectedItem = null;
            operationsTree.Tree.ItemsSource = null;
            MenuItemSaveProject.IsEnabled = false;
            Inputs = null;
            AvailableScanModes = null;
            Tree.Root = null;
            List.Root = null;
            // Each pane is emptied with Set(null) and then rebuilt empty with Create().
            Fields0.Set(null);
            Fields1.Set(null);
            Fields2.Set(null);
            Fields0.Create();
            Fields1.Create();
            Fields2.Create();
            Fields0.FocusedItem = null;
            Fields1.FocusedItem = null;
            Fields2.FocusedItem = null;
            _focusedField = null;

            ImageViewer.Visibility = Visibility.Collapsed;
            // WriteChanges(false) runs before CloseImage and before the viewer is cleared.
            ImageViewer.WriteChanges(false);
            ImageViewer.CloseImage();
            ImageViewer.Set(null, null);
            imageViewerVisibility = System.Windows.Visibility.Collapsed;

            RightPane.Visibility = Visibility.Collapsed;

            this.CollapseAll();

            // A width of zero hides column 4 of the Main grid.
            Main.ColumnDefinitions[4].Width = new GridLength(0);

            DesignerHelper.ProjectTree.Source = null;

            Clear();

            // SetTitle runs after Current is cleared, so the title shows that no project is open.
            Project.Current = null;

            SetTitle();
        }

        /// <summary>
        /// Create project and return path
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        private string OnCreateProjectFrom(string path = null)
        {
            // The current project is remembered so that it can be restored if the wizard is
            // cancelled.
            var current = Project.Current;

            // After SaveConfirm, the current project's cache is saved, because a successful wizard
            // closes that project later.
            SaveConfirm();

            if (current != null)
            {
                Storage.Save(root, current.Cache);
            }

            Project copyProject = null;

            // When a source folder is given, its project.ipsx is loaded, and its content, Invoice
            // and AutoLearning flags are copied into the new project.
            if (!string.IsNullOrEmpty(path))
            {
                copyProject = new Project(null, true) { FilePath = Path.Combine(path, "project.ipsx") };
                copyProject.Load(true);
            }

            var project = new Project(ProjectCollection.Instance, true);

            if (copyProject != null)
            {
                project.LoadFrom(copyProject.FilePath);
                project.Invoice = copyProject.Invoice;
                project.AutoLearning = copyProject.AutoLearning;
            }

            project.WizardBased = false;

            // A unique display name is picked before the wizard, and the folder created later is
            // named after it.
            project.DisplayName = ProjectCollection.Instance.GetUniqueName();
            // Only a true wizard result goes on; false or null falls through to the restore path
            // below.
            if (new WizardControl().CreateProject(project, 640, 480, this) == true)
            {
                Node.Master.ClearChildren();

                Update();

                // The project is saved as project.ipsx in a folder named after its display name
                // under the project directory.
                project.FilePath = Path.Combine(SystemVariables.GetProjectDir(), project.DisplayName, "project.ipsx");
                project.Save();

                if (!string.IsNullOrEmpty(path))
                {
                    // Copies the top-level files of the source folder except .ipsx files.
                    // File.Copy does not overwrite here, so an existing file of the same name
                    // makes it throw.
                    foreach (string file in Directory.GetFiles(path))
                    {
                        string name = Path.GetFileName(file);
                        if (Path.GetExtension(file) == ".ipsx" || string.IsNullOrEmpty(name))
                        {
                            continue;
                        }

                        File.Copy(file, Path.Combine(SystemVariables.GetProjectDir(), project.DisplayName, name));
                    }

                    // The Input subfolder is copied as well when it exists, and the destination is
                    // created first if it is missing.
                    string sourceDirectory = Path.Combine(path, "Input");
                    string destDirectory = Path.Combine(SystemVariables.GetProjectDir(), project.DisplayName, "Input");

                    if (Directory.Exists(sourceDirectory))
                    {
                        if (!Directory.Exists(destDirectory))
                        {
                            Directory.CreateDirectory(destDirectory);
                        }

                        FileIO.CopyFiles(sourceDirectory, destDirectory);
                    }
                }

                // The previous project is closed with a save only after the new one is on disk,
                // and then the new project is saved through SaveProject.
                CloseProject();

                

                SaveProject(project);

                // Returns the new project's Properties.Name; a null return means the wizard was
                // not completed.
                return project.Properties.Name;
            }

            // On cancel, the previous project and ProjectName are restored, and the new project is
            // taken out of the collection.
            Project.Current = current;
            SystemVariables.ProjectName = current != null ? current.DisplayName : string.Empty;
            ProjectCollection.Instance.Remove(project);

            return null;
        }


        /// <summary>
        /// Re-invokes itself on the UI thread when called from elsewhere. It hides the main
        /// content, shows the popup, and opens the project list by raising a Click on
        /// MenuItemOpenProjects. With disableMain, the close button is dimmed and IsLimitedOnStart
        /// is set.
        /// </summary>
        private void MenuOpenProjects(bool disableMain)
        {
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.Invoke(() => MenuOpenProjects(disableMain));
                return;
            }

            MainContent.Visibility = Visibility.Hidden;
            PART_Popup.Visibility = Visibility.Visible;
            PART_Popup.Focus();

            if (disableMain)
            {
                btnCloseMenu.IsEnabled = false;
                btnCloseMenu.Opacity = 0.2;
                IsLimitedOnStart = true;
            }

            isFileMenuOpened = true;

            SetProjectNavigatorMode();

            MenuItemOpenProjects.RaiseEvent(new RoutedEventArgs(MenuItem.ClickEvent));
        }

        /// <summary>
        /// Opens the project without save-as handling.
        /// </summary>
        private void OnOpenProject(string projectName)
        {
            OnOpenProject(projectName, false);
        }
        /// <summary>
        /// Re-enables the close button, finishes deferred start-up settings on the first open,
        /// closes any open project, and then loads the named one.
        /// </summary>
        private void OnOpenProject(string projectName, bool saveAs)
        {
            btnCloseMenu.IsEnabled = true;
            btnCloseMenu.Opacity = 1;

            // After a limited start, user settings and features are applied once, on the first
            // project open.
            if (IsLimitedOnStart)
            {
                ApplyUserSettings();
                _isInitializing = false;
                UserSettings.Current.UpdateFeatures();
                IsLimitedOnStart = false;
            }

            bool save = true;
            // Reopening the project that is already current asks for confirmation unless it is
            // wizard-based or saveAs is set. Answering No closes the progress window and the menu.
            // When the reload goes ahead, save is false, so the current cache is not written
            // before reloading.
            if (Project.Current != null && Project.Current.DisplayName.Equals(projectName))
            {
                if (!Project.Current.WizardBased && !saveAs)
                {
                    var title = LocalizeDictionary.GetString("ConfirmReloadTitle");
                    var message = string.Format(LocalizeDictionary.GetString("ConfirmReload"), projectName);

                    if (CMessageBox.Show(this, message, title, eMessageBoxButton.YesNo, eMessageBoxImage.Question, eMessageBoxResult.Yes)
                        != eMessageBoxResult.Yes)
                    {
                        Dispatcher.Invoke(() =>
                        {
                            IdrsProgressWindow.Close();
                            CloseApplicationMenu();
                        });

                        return;
                    }
                }

                save = false;
            }

            // The open project is closed on the UI thread before OpenProject runs.
            if (ManagedProjectServiceFacade.ProjectOpen)
            {
                Dispatcher.Invoke(() => { CloseProject(save); });
            }

            OpenProject(projectName);

            // Output bindings are told to re-read the values of the newly opened project.
            OnPropertyChanged("OutputFormat");
            OnPropertyChanged("OutputFormats");
            OnPropertyChanged("OutputDestination");
            OnPropertyChanged("OutputDestinations");
            Refresh();
        }

        /// <summary>
        /// Deletes batch nodes under root whose item Guid is no longer among the service's batch
        /// ids for the current managed project. It returns early when there is no managed project
        /// or root has no children.
        /// </summary>
        private void UpdateCache()
        {
            ManagedProject project = ManagedProjectServiceFacade.ManagedProject;
            if (project == null)
            {
                return;
            }

            Guid[] ids = ManagedProjectServiceFacade.LocalService.GetBatchIds(project.Id);

            if (!root.HasChildren())
            {
                return;
            }

            // The loop walks a copied array, so it is not affected if Delete changes
            // root.Children.
            var children = root.Children.ToArray();
            for (int i = 0; i < children.Length; i++)
            {
                var batch = children[i];
                if (batch.Type == ItemType.Batch && !ids.Any(b => b == batch.Item.Guid))
                {
                    batch.Delete(false);
                }
            }
        }

        /// <summary>
        /// Loads the named project on the UI thread, subscribes to its changes, takes its scanning
        /// flow and first post-scanning flow, loads and prunes its cache, and refreshes the UI.
        /// AutoLearning projects start scanning at once. An unknown name sets IsLimitedOnStart and
        /// throws with a localized message.
        /// </summary>
        private void OpenProject(string projectName)
        {
            var project = ProjectCollection.Instance.Find(projectName);
            if (project != null)
            {
                Project.Current = project;

                if (Dispatcher.CheckAccess())
                {
                    project.Load(true);
                }
                else
                {
                    Dispatcher.Invoke(() =>
                    {
                        project.Load(true);
                    });
                }

                project.PropertyChanged += this.propertyChangedHandler;

                // Update dataflows
                _scanFlow = project.ScanningFlow;
                // Null when the project has no post-scanning flow.
                _flow = project.PostScanning.FirstOrDefault();

                LoadCache(project.Cache);

                // UpdateCache runs after LoadCache, so pruning works against the root the cache
                // just filled.
                UpdateCache();

                if (Dispatcher.CheckAccess())
                {
                    UpdateProject(project);
                }
                else
                {
                    Dispatcher.Invoke(() =>
                    {
                        UpdateProject(project);
                    });
                }

                if (project.AutoLearning)
                {
                    Dispatcher.Invoke(() =>
                    {
                        // For AutoLearning projects, the window switches to navigator mode and
                        // disables the designer button before Scan starts.
                        SetState(MainWindowState.Navigator);
                        btnDesigner.IsEnabled = false;
                        Scan();
                    });
                }

                project.TakeFootprint();
                IsLimitedOnStart = false;
                btnCloseMenu.IsEnabled = true;
                btnCloseMenu.Opacity = 1;
            }
            else
            {
                IsLimitedOnStart = true;
                throw new Exception(string.Format(LocalizeDictionary.GetString("ProjectNotFoundError"), projectName));
            }
        }

        #endregion
        #region ProgressBar - Cancel

        /// <summary>
        /// Off the UI thread it posts itself with BeginInvoke and returns at once, so the caller
        /// does not wait. Cancelling the progress window calls CancelLoadProject.
        /// </summary>
        private void ShowOpeningProgress()
        {
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.BeginInvoke(new Action(() => ShowOpeningProgress()));
                return;
            }

            IdrsProgressWindow.Show(LocalizeDictionary.GetString("OpeningProject"),
                LocalizeDictionary.GetString("OpeningDot"), ManagedProjectServiceFacade.CancelLoadProject);

            ShowModalProgress();
        }
        /// <summary>
        /// Posts itself to the UI thread when needed, shows the modal adorner layer, and makes WPF
        /// re-run the CanExecute handlers.
        /// </summary>
        private void ShowModalProgress()
        {
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.BeginInvoke(new Action(() => ShowModalProgress()));
                return;
            }

            ModalAdornerLayer.Visibility = System.Windows.Visibility.Visible;

            CommandManager.InvalidateRequerySuggested();
        }
        /// <summary>
        /// Posts itself to the UI thread when needed, then closes the progress window and hides the
        /// modal adorner layer.
        /// </summary>
        private void HideModalProgress()
        {
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.BeginInvoke(new Action(() => HideModalProgress()));
                return;
            }

            IdrsProgressWindow.Close();
            ModalAdornerLayer.Visibility = System.Windows.Visibility.Hidden;

            CommandManager.InvalidateRequerySuggested(); // Refreshes Command state
            Focus(); // Forces focus to application before showing another progress window
        }
        #endregion
    }
}
