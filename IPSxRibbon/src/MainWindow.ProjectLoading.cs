/*
 * Loads, creates, reloads and closes projects for the main ribbon window, and recomputes the
 * ribbon's permission flags and the modal progress overlay around that work. Opening runs in a
 * fixed order: close any open project (saving its cache unless the same project is being
 * reloaded), find and load the project, attach the property-change handler, load the cache tree
 * into root, prune batches the local service no longer lists, then refresh the UI. Many methods
 * can be reached off the UI thread, so they either re-dispatch themselves or wrap UI work in
 * Dispatcher.Invoke. Shared state includes Project.Current, root, _flow, _templates and the
 * IsLimitedOnStart flag paired with btnCloseMenu, which stays disabled at opacity 0.2 until a
 * project opens.
 */
using RenvaVel;
using IPSxDesigner;
using NorbeTo;
using SydaDor;
using System.Windows.Controls.Ribbon;
using Microsoft.Win32;
using System;
using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Interop;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Security.Principal;
using System.Reflection;
using System.Linq;

using IPSxCore;
using IPSx.Api;
using IPSx = IPSxCore;
using Localization = WPFLocalizeExtension.Engine;
using System.Security.Permissions;
using System.Collections;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace IPSxRibbon
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : RibbonWindow, IProgressListener, IApplication, IEventListener, INotifyPropertyChanged, IHierarchicalDataClipBoardHost, IException
    {
        #region Hierarchical Data Clip board host implementation

        /// <summary>
        /// Copies the access control of a fresh ProjectManagerService on the local repository path
        /// into the current configuration, then reads every permission flag from SecurityManager
        /// and raises change notifications. Project-level flags come last and only when a managed
        /// project is open: they depend on whether the project is shared on a remote server and on
        /// its activities.
        /// </summary>
        private void UpdatePermissions()
        {
            var localPath = ProjectManager.LocalRepositoryPath;
            var localService = new ProjectManagerService(localPath);

            var configLocal = ManagedProjectServiceFacade.ProjectManagerService.CurrentConfiguration;

            // Runs synchronously on the UI thread and clears CurrentPermissions after the
            // access-control update, so the HasPermissions reads below all follow the update.
            Dispatcher.Invoke(() => { configLocal.AccessControl.Update(localService.CurrentConfiguration.AccessControl, true); ManagedProjectServiceFacade.ProjectManagerService.CurrentConfiguration.CurrentPermissions = null; });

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
            // Design needs both the system-wide designer switch and the "Design" right; either
            // being false hides it.
            DesignPermission = SystemVariables.ShowDesigner && SecurityManager.HasPermissions("Design");
            OnPropertyChanged("IsBtnOperationVisibile");
            CustomizePermission = SecurityManager.HasPermissions("Customize");
            // Whenever a remote server is in use, project creation is off even for users holding
            // the "Create Project" right.
            CreateProjectPermission = SecurityManager.HasPermissions("Create Project") && !ManagedProjectServiceSettings.Settings.UseRemoteServer; 
            DeleteProjectPermission = SecurityManager.HasPermissions("Delete Project");
            OnPropertyChanged("ClipboardGroup");
            OnPropertyChanged("GroupsUpdate");
            OnPropertyChanged("ToolVisible");

            // Each pane is refreshed only if it exists; a null pane is skipped.
            Dispatcher.Invoke(() => 
            {
                if (PaneInfo != null)
                {
                    PaneInfo.UpdatePermissions();
                }

                if (PaneProjects != null)
                {
                    PaneProjects.UpdatePermissions();
                }
            });

            // shareOperation starts false and can only be switched to true by the activity loop;
            // it becomes ImportExportPermission.
            var shareOperation = false;
            var itfAccess = new Guid("FFFFFFFF-FFFF-FFFF-FFFF-FFFFFFFFFFFF");

			// The three field views get the role-based design flag before the project check, so
			// they are updated even when no managed project is open.
			Dispatcher.Invoke(() =>
			{
				Fields0.HasDesignPermission = this.DesignPermission;
				Fields1.HasDesignPermission = this.DesignPermission;
				Fields2.HasDesignPermission = this.DesignPermission;
			});
			var project = ManagedProjectServiceFacade.ManagedProject;
            if (project == null)
                return;

            // A shared project on a remote server forces design off in both the window flag and
            // the field views, overriding the value computed above.
            if (ManagedProjectServiceSettings.Settings.UseRemoteServer && project.ShareProject)
            {
                DesignPermission = false;
                Dispatcher.Invoke(() =>
                {
                    Fields0.HasDesignPermission = false;
                    Fields1.HasDesignPermission = false;
                    Fields2.HasDesignPermission = false;
                });
            }

            // ProcessPermission starts true and is only ever ANDed, so a project without
            // validation or exportation activities keeps it true. ScanPermission is not reset here
            // and stays unchanged if no capture activity exists.
            ProcessPermission = true;

            project.UpdateActivitiesFromService();

            foreach (var activity in project.Activities)
            {
                // An activity counts as authorized only when it is manual and authorized; any
                // automatic activity counts as unauthorized.
                var isAuthorized = activity.IsManual && activity.IsAuthorized;

                if (activity.IsCapture)
                {
                    // Each capture activity overwrites ScanPermission, so with several capture
                    // activities the last one enumerated decides.
                    ScanPermission = isAuthorized;
                }

                // Example: a manual validation that is authorized plus an automatic exportation
                // gives isAuthorized false for the exportation, so ProcessPermission ends false.
                if(activity.IsValidation && activity.IsManual)
                {
                    ProcessPermission &= isAuthorized;
                }

                if (activity.IsExportation)
                {
                    ProcessPermission &= isAuthorized;
                }

                // Once any activity is unauthorized, shareOperation becomes true and stays true
                // for the rest of the loop.
                if (!shareOperation)
                {
                    shareOperation = !isAuthorized;
                }

                // An exportation activity whose AuthorizedGroup equals the fixed itfAccess GUID
                // also sets shareOperation, even when it is authorized.
                if (activity.IsExportation
                    && activity.AuthorizedGroup.Equals(itfAccess))
                {
                    shareOperation = true;
                }
            }

            // Import/export is thus allowed when at least one activity is not both manual and
            // authorized, or an exportation targets itfAccess; when every activity is manual and
            // authorized and none matches, it is false.
            ImportExportPermission = shareOperation;
        }

        #endregion

        #region Plugin Management

        /// <summary>
        /// Set true as soon as the plugin DLL file exists, and reset to false when no plugin object
        /// or method was registered.
        /// </summary>
        public static bool VerifyLeakEnabled { get; set; }
        /// <summary>
        /// Loads VerifyLeak.dll from a VerifyLeak folder under the application base directory,
        /// finds an interface named IRibbonPlugin inside that assembly, instantiates every class
        /// implementing it and records its matching methods in PluginObjects and PluginMethods,
        /// keyed by full type name and then method name. Finally it calls Initialize on the object
        /// registered as VerifyLeak.VerifyLeak. Without the DLL nothing happens and
        /// VerifyLeakEnabled keeps its value.
        /// </summary>
        private void InitializeVerifyLeak()
        {
            string pluginName = "VerifyLeak";
            var pluginAppPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "VerifyLeak");

            if (File.Exists(Path.Combine(pluginAppPath, String.Format("{0}.dll", pluginName))))
            {
                VerifyLeakEnabled = true;

                Assembly assembly = Assembly.LoadFrom(Path.Combine(pluginAppPath, String.Format("{0}.dll", pluginName)));

                if (assembly != null)
                {
                    System.Type itf = assembly.GetTypes().SingleOrDefault(t => t.IsInterface && t.Name.Equals("IRibbonPlugin"));
                    if (itf != null)
                    {
                        // Methods are matched by name only, against the names of all the
                        // interface's members.
                        List<string> itfMembers = itf.GetMembers().Select(m => m.Name).ToList();
                        List<System.Type> types = assembly.GetTypes().Where(t => t.IsClass && t.GetInterface("IRibbonPlugin") != null).ToList();
                        if (types.Any())
                        {
                            foreach (System.Type type in types)
                            {
                                // Activator.CreateInstance(type) needs a public parameterless
                                // constructor on each plugin class.
                                object pluginObject = Activator.CreateInstance(type);
                                PluginObjects.Add(pluginObject.GetType().FullName, pluginObject);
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

                // ISSUE ON PLUGIN
                if (PluginMethods.Count == 0 || PluginObjects.Count == 0)
                {
                    VerifyLeakEnabled = false;
                    return;
                }

                // Initialize is invoked with no arguments.
                PluginMethods["VerifyLeak.VerifyLeak"]["Initialize"].Invoke(PluginObjects["VerifyLeak.VerifyLeak"], null);
            }
        }

        /// <summary>
        /// Shows a cancellable progress window, runs the plugin's Execute with no arguments on a
        /// thread-pool task, and hands the finished task to IdrsProgressWindow.OnFinished; the
        /// handler returns without waiting.
        /// </summary>
        private void OnVerifyLeak(object sender, ExecutedRoutedEventArgs e)
        {
            IdrsProgressWindow.Show("VerifyLeak", "In Progress", null, null, Value: 100, ShowCancel: true);
            var task = Task.Run(() => {
                return PluginMethods["VerifyLeak.VerifyLeak"]["Execute"].Invoke(PluginObjects["VerifyLeak.VerifyLeak"], null);
            }).ContinueWith(IdrsProgressWindow.OnFinished);
        }

        #endregion

        #region Clip board implementation

        /// <summary>
        /// When called off the UI thread it re-posts itself with BeginInvoke and returns at once,
        /// so the caller does not wait for the window to appear. The cancel button is wired to
        /// ManagedProjectServiceFacade.CancelLoadProject.
        /// </summary>
        private void ShowOpeningProgress()
        {
            if (!this.Dispatcher.CheckAccess())
            {
                this.Dispatcher.BeginInvoke(new Action(ShowOpeningProgress));
                return;
            }

            IdrsProgressWindow.Show(Localization.LocalizeDictionary.GetString("OpeningProject"),
                              Localization.LocalizeDictionary.GetString("OpeningDot"),
                              ManagedProjectServiceFacade.CancelLoadProject,
                              Value: 100,
                              ShowCancel: true);

            ShowModalProgress();
        }

        private void ShowModalProgress()
        {
            if (!this.Dispatcher.CheckAccess())
            {
                this.Dispatcher.BeginInvoke(new Action(ShowModalProgress));
                return;
            }

            // The adorner layer covers the window; InvalidateRequerySuggested asks WPF to re-query
            // CanExecute so command-bound controls reflect the new state.
            this.ModalAdornerLayer.Visibility = Visibility.Visible;
            CommandManager.InvalidateRequerySuggested();
        }

        /// <summary>
        /// Mirrors ShowModalProgress: closes the progress window, collapses the overlay, re-queries
        /// commands and gives focus back to the window, posting itself to the UI thread when
        /// needed.
        /// </summary>
        private void HideModalProgress()
        {
            if (!this.Dispatcher.CheckAccess())
            {
                this.Dispatcher.BeginInvoke(new Action(HideModalProgress));
                return;
            }

            IdrsProgressWindow.Close();
            this.ModalAdornerLayer.Visibility = Visibility.Collapsed;

            CommandManager.InvalidateRequerySuggested();

            Focus();
        }

        #endregion

        #region Project Management

        public bool IsLoadingProject { get; private set; }
        /// <summary>
        /// Each access builds a new list from the current configuration, so changes to the returned
        /// list do not reach the configuration.
        /// </summary>
        private List<ManagedProjectTO> AllProjects { get { return ManagedProjectServiceFacade.ProjectManagerService.CurrentConfiguration.AllProjects.ToList(); } }

        private void OnRefreshTemplates()
        {
            PaneTemplates.ProjectTemplates = GetTemplates();
        }

        /// <summary>
        /// Treats each subdirectory of Templates under the data directory that holds a file ending
        /// in project.ipsx as a template named after the directory. Returns null when the Templates
        /// folder is missing; otherwise returns _templates, which keeps entries across calls and
        /// only gains names it does not yet hold. Invoice templates are skipped when no invoice
        /// feature is available, and any exception for one template moves on to the next directory.
        /// </summary>
        private IEnumerable<ManagedProjectTO> GetTemplates()
        {
            string path = Path.Combine(SystemVariables.GetDataDir(), "Templates");

            if (!Directory.Exists(path))
                return null;

            var templateDirectories = Directory.GetDirectories(path);

            foreach (var testDirectory in templateDirectories)
            {
                var directory = new DirectoryInfo(testDirectory);
                var name = directory.Name;

                if (Directory.GetFiles(testDirectory).Any(f => f.EndsWith("project.ipsx")))
                {
                    try
                    {
                        var exist_in_DB = _templates.Any(p => p.Name.Equals(name));
                        // Example: if ProjectCollection already holds a project named "X" and
                        // _templates does not, that existing project is used and added; if neither
                        // knows "X", its project.ipsx is loaded from disk.
                        var project = _templates.Any(p => p.Name.Equals(name)) || ProjectCollection.Instance.Any(p => p.DisplayName.Equals(name)) || exist_in_DB
                            ? ProjectCollection.Instance.FirstOrDefault(p => p.DisplayName.Equals(name))
                            : ProjectCollection.Instance.Load(Path.Combine(testDirectory, "project.ipsx"), false, true);
                        if (project != null && !exist_in_DB)
                        {
                            if (project.Invoice && !Feature.HasAnyInvoice())
                                continue;
                            _templates.Add(new ManagedProjectTO(project));
                            project.Parent = null;
                        }
                    }
                    catch (Exception) { }
                }
            }
            return _templates;
        }

        /// <summary>
        /// With no remembered project, the project menu opens with the main view disabled;
        /// otherwise the last managed project is loaded.
        /// </summary>
        private void OpenLastOrDefault()
        {
            if (_lastProject == null)
            {
                MenuOpenProjects(true);
                return;
            }
            OnLoadingProject(_lastProject);
        }

        /// <summary>
        /// Ends pending edits, closes the project in the facade, then, only when a current Project
        /// exists, detaches its handler, optionally saves the cache, and resets every view before
        /// clearing Project.Current and the title. The facade is closed even when Project.Current
        /// is null.
        /// </summary>
        private void CloseProject(bool save = true)
        {
            EndEdit();
            ManagedProjectServiceFacade.CloseProject(true);
            var project = Project.Current as Project;
            if (project == null)
                return;
            // Detaches the handler attached in OpenProject, so the closed project no longer
            // notifies this window.
            project.PropertyChanged -= propertyChangedHandler;

            if (save)
            {
                // Writes the cache tree in root to the project's Cache path, the same path
                // LoadCache reads from.
                Storage.Save(root, project.Cache);
            }

            operationsTree.ResetLastSelectedItem();
            this.lastSelectedItem = null;
            operationsTree.Tree.ItemsSource = null;
            this.MenuItemSaveProject.IsEnabled = false;
            Inputs = null;
            AvailableScanModes = null;
            Tree.Root = null;
            List.Root = null;

            // The field views are emptied, recreated and unfocused in that order.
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
            ImageViewer.WriteChanges(false);
            ImageViewer.CloseImage();
            ImageViewer.Set(null, null, false, true);
            imageViewerVisibility = Visibility.Collapsed;

            RightPane.Visibility = Visibility.Collapsed;
            this.CollapseAll();
            // Column 4 of the Main grid is collapsed to zero width together with the right pane.
            Main.ColumnDefinitions[4].Width = new GridLength(0);

            DesignerHelper.ProjectTree.Source = null;
            Clear();

            Project.Current = null;
            SetTitle(null);
        }

        /// <summary>
        /// Saves the current cache, optionally loads the template at path, and runs the creation
        /// wizard at 640 by 480 on a new project with a unique name. On success the project is
        /// written to the project directory under its display name, the template's non-.ipsx
        /// top-level files and its Input folder are copied beside it, the old project is closed and
        /// the new one saved, and the project's name is returned. If the wizard does not return
        /// true, the previous project is restored as current, the new one is removed from
        /// ProjectCollection and null is returned.
        /// </summary>
        private string OnCreateProjectFrom(string path = null)
        {
            var project = Project.Current;

            SaveConfirm();

            if (project != null)
            {
                Storage.Save(root, project.Cache);
            }

            Project templateProject = null;
            if (!string.IsNullOrEmpty(path))
            {
                templateProject = new Project(null, true)
                {
                    FilePath = Path.Combine(path, "project.ipsx")
                };
                templateProject.Load(true);
            }


            var newProject = new Project(ProjectCollection.Instance, true);

            if (templateProject != null)
            {
                newProject.LoadFrom(templateProject.FilePath);
                newProject.Invoice = templateProject.Invoice;
                newProject.AutoLearning = templateProject.AutoLearning;
            }

            newProject.WizardBased = false;
            // The unique display name also becomes the project's folder name when the file path is
            // set after the wizard.
            newProject.DisplayName = ProjectCollection.Instance.GetUniqueName();

            var form = new WizardControl();
            bool? isCreated = form.CreateProject(newProject, 640, 480, this);
            if (isCreated == true)
            {
                Node.Master.ClearChildren();
                Update();

                newProject.FilePath = Path.Combine(SystemVariables.GetProjectDir(), newProject.DisplayName, "project.ipsx");
                newProject.Save(null, null, false);

                // Only top-level files are copied here; the Input subfolder is copied separately
                // below, creating the target folder first.
                if (!string.IsNullOrEmpty(path))
                {
                    foreach (var testFile in Directory.GetFiles(path))
                    {
                        var fileName = Path.GetFileName(testFile);

                        if (Path.GetExtension(testFile) != ".ipsx" && !string.IsNullOrEmpty(fileName))
                        {
                            File.Copy(testFile, Path.Combine(SystemVariables.GetProjectDir(), newProject.DisplayName, fileName));
                        }
                    }

                    var sourceInput = System.IO.Path.Combine(path, "Input");
                    var targetInput = System.IO.Path.Combine(SystemVariables.GetProjectDir(), newProject.DisplayName, "Input");

                    if(Directory.Exists(sourceInput))
                    { 
                        if(!Directory.Exists(targetInput))
                        {
                            Directory.CreateDirectory(targetInput);
                        }

                        FileIO.CopyFiles(sourceInput, targetInput);
                    }
                }

                CloseProject();
                SaveProject(newProject, null, true);

                return newProject.Properties.Name;
            }

            else
            {
                Project.Current = project;
                SystemVariables.ProjectName = Project.Current == null ? string.Empty : Project.Current.DisplayName;
                ProjectCollection.Instance.Remove(newProject);
            }

            return null;
        }

        /// <summary>
        /// Synchronously re-invokes itself on the UI thread when needed. With disableMain, the
        /// menu's close button is disabled and IsLimitedOnStart is set, which later opens clear
        /// again; the click on MenuItemOpenProjects is raised in code.
        /// </summary>
        private void MenuOpenProjects(bool disableMain)
        {
            if (!this.Dispatcher.CheckAccess())
            {
                this.Dispatcher.Invoke(new Action(() => MenuOpenProjects(disableMain)));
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

            this.SetProjectNavigatorMode();
            MenuItemOpenProjects.RaiseEvent(new RoutedEventArgs(MenuItem.ClickEvent));
        }

        private void OnOpenProject(string projectName)
        {
            OnOpenProject(projectName, false);
        }

        /// <summary>
        /// The first open after a limited start applies user settings and ends initialization.
        /// Reopening the current project asks for confirmation unless it is wizard-based or saveAs
        /// is set; on refusal the progress window and menu close and nothing else changes.
        /// </summary>
        private void OnOpenProject(string projectName, bool saveAs)
        {

            btnCloseMenu.IsEnabled = true;
            btnCloseMenu.Opacity = 1;
            if (IsLimitedOnStart)
            {
                ApplyUserSettings();
                _isInitializing = false;
                UserSettings.Current.UpdateFeatures(false);
                IsLimitedOnStart = false;
            }

            bool save = true;


            if (Project.Current !=null && Project.Current.DisplayName.Equals(projectName))
            {
                if (!(Project.Current as Project).WizardBased && !saveAs)
                {
                    string title = Localization.LocalizeDictionary.GetString("ConfirmReloadTitle");
                    string message = string.Format(Localization.LocalizeDictionary.GetString("ConfirmReload"), projectName);
                    if (CMessageBox.Show(this, message, title, eMessageBoxButton.YesNo, eMessageBoxImage.Question, eMessageBoxResult.Yes) != eMessageBoxResult.Yes)
                    {
                        this.Dispatcher.Invoke(new Action(() => {
                            IdrsProgressWindow.Close();
                            CloseApplicationMenu();
                        }));

                        return;
                    }
                }

                // Example: reopening the open project "A" sets save to false, so CloseProject does
                // not write the in-memory cache before OpenProject reloads it from disk.
                save = false;


            }

            if (ManagedProjectServiceFacade.ProjectOpen)
            {
                this.Dispatcher.Invoke(new Action(() => CloseProject(save)));
            }

            OpenProject(projectName);

            OnPropertyChanged("OutputFormat");
            OnPropertyChanged("OutputFormats");
            OnPropertyChanged("OutputDestination");
            OnPropertyChanged("OutputDestinations");

            Refresh();
        }
        /// <summary>
        /// Deletes every Batch item under root whose Guid is not among the local service's batch
        /// ids for the managed project; other item types are left alone. Nothing happens without a
        /// managed project or when root has no children.
        /// </summary>
        void UpdateCache()
        {
            var project = ManagedProjectServiceFacade.ManagedProject;
            if (project == null)
                return;
            var ids = ManagedProjectServiceFacade.LocalService.GetBatchIds(project.Id);
            if (!root.HasChildren())
                return;
            // Iterates over an array copy so deleting batches does not change the sequence being
            // enumerated.
            foreach (var batch in root.Children.ToArray())
            {
                if (batch.Type != ItemType.Batch)
                    continue;
                if (!ids.Any(b => b == batch.Item.Guid))
                    batch.Delete(false);
            }
        }
        /// <summary>
        /// Finds the project by name, makes it current, loads it on the UI thread, attaches the
        /// change handler, takes its first scanning flow, loads and prunes the cache, and updates
        /// the UI. AutoLearning projects switch to the navigator, disable the designer button and
        /// start a scan. An unknown name sets IsLimitedOnStart and throws a localized error.
        /// </summary>
        private void OpenProject(string projectName)
        {
            var project = ProjectCollection.Instance.Find(projectName);

            if (project != null)
            {
                Project.Current = project;

                if (this.Dispatcher.CheckAccess())
                {
                    project.Load(true);
                }
                else
                {
                    this.Dispatcher.Invoke(new Action(() => { project.Load(true); }));
                }

                project.PropertyChanged += propertyChangedHandler;

                _flow = project.Scanning.FirstOrDefault();

                LoadCache(project.Cache);
                UpdateCache();

                if (this.Dispatcher.CheckAccess())
                {
                    UpdateProject(project);
                }
                else
                {
                    this.Dispatcher.Invoke(new Action(() => { UpdateProject(project); }));
                }

                if (project.AutoLearning)
                {
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        SetState(MainWindowState.Navigator);
                        btnDesigner.IsEnabled = false;
                        Scan();
                    }));
                }
                project.TakeFootprint();
                IsLimitedOnStart = false;
                btnCloseMenu.IsEnabled = true;
                btnCloseMenu.Opacity = 1;
                return;
            }

            IsLimitedOnStart = true;
            throw new Exception(string.Format(Localization.LocalizeDictionary.GetString("ProjectNotFoundError"), projectName));
        }

        private void OnLoadingProject(Guid id, string name)
        {

            LoadManagedProject(id, name);
            IsLimitedOnStart = false;
            btnCloseMenu.IsEnabled = true;
            btnCloseMenu.Opacity = 1;
        }

        /// <summary>
        /// Re-invokes itself on the UI thread when needed; a null descriptor throws a localized "no
        /// project selected" error instead of loading.
        /// </summary>
        private void OnLoadingProject(ManagedProjectTO descriptor)
        {
            if (!this.Dispatcher.CheckAccess())
            {
                this.Dispatcher.Invoke(new Action(() => OnLoadingProject(descriptor)));
                return;
            }

            if (descriptor != null)
            {
                LoadManagedProject(descriptor.Id, descriptor.Name);
                IsLimitedOnStart = false;
                btnCloseMenu.IsEnabled = true;
                btnCloseMenu.Opacity = 1;
                return;
            }

            throw new Exception(Localization.LocalizeDictionary.GetString("NoProjectSelected"));
        }

        /// <summary>
        /// Clears the tree and sets CacheDirectory to the cache file's folder even when the file
        /// does not exist, leaving an empty tree in that case. Light serialization is set before
        /// loading and stays set afterwards. A load error is shown in a message box rather than
        /// thrown, so the tree may be left partly filled.
        /// </summary>
        private void LoadCache(string filepath)
        {
            Clear();

            SystemVariables.CacheDirectory = Path.GetDirectoryName(filepath);

            if (!File.Exists(filepath))
            {
                return;
            }

            Item.Serialization = Serialization.Light;
            try
            {
                Storage.Load(root, filepath, false);
            }
            catch (Exception ex)
            {
                MessageBox.Show(Localization.LocalizeDictionary.GetString("ErrorImageCache") + ex);
            }
        }

        /// <summary>
        /// Relies on Project.Current being set. Re-enables the menu close button, takes the first
        /// scanning flow and its Input items, and refreshes; with isLoadingCache false it stops
        /// there, skipping the cache load, batch pruning and data update.
        /// </summary>
        private void LoadProject(bool isLoadingCache = true)
        {
            this.Dispatcher.Invoke(new Action(() => 
                {
                    IsLimitedOnStart = false;
                    btnCloseMenu.IsEnabled = true;
                    btnCloseMenu.Opacity = 1;
                }));

            var project = Project.Current;
            _flow = project.Scanning.FirstOrDefault();

            // Verify is shown only when the system switch is on, the project is an invoice project
            // and an invoice feature exists.
            _showVerify = SystemVariables.ShowVerify && Project.Current.Invoice && Feature.HasAnyInvoice();
            OnPropertyChanged("ShowVerify");

            Inputs = _flow.EnumerateAllInCategory("Input").ToList();
            AvailableScanModes = ScanMode.All;

            Refresh();
            if (!isLoadingCache)
                return;
            LoadCache(project.Cache);
            UpdateCache();

            StartDataUpdate();
        }

        /// <summary>
        /// Runs two synchronous blocks on the application dispatcher: the first makes the project
        /// current, loads it, saves it if it needed an upgrade, adopts the managed project's
        /// display name and loads the views; the second selects the first designer tree item and
        /// applies the speedometer settings.
        /// </summary>
        private void OnFinishLoading(Project project)
        {
            if (project == null)
                return;

            Application.Current.Dispatcher.Invoke(new Action(() => 
                {
                    CloseApplicationMenu();
                    Idrs.Reset();
                    Log.TraceInformation("Loading " + project.Path);

                    Project.Current = project;
                    Project.Current.Load(true);
                    if (Project.Current.Upgrade)
                        SaveProject(Project.Current);

                    DesignerHelper.ProjectTree.Source = project;

                    var managedProject = ManagedProjectServiceFacade.ManagedProject;
                    if (managedProject != null)
                        project.DisplayName = managedProject.DisplayName;

                    this.ResetOperations();

                    if (Project.Current != null)
                    {
                        Project.Current.UpdateDataContext();
                    }
                    LoadProject();
                    UpdateProject(project);
                }));

            Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    if (DesignerHelper.ProjectTree.Tree.Items.Count > 0)
                        DesignerHelper.SelectItem(DesignerHelper.ProjectTree.Tree.Items[0] as IHierarchicalData);
                    if (Project.Current.AutoSelectInvalid)
                        FocusInvalidNodeField(SelectedItem);
                    // Speedometer width is looked up in SpeedMeterSize by the project's
                    // SpeedometerSize index.
                    Speedo.Width = SpeedMeterSize[Project.Current.SpeedometerSize];
                    // Bit 0 of SpeedometerLocation picks the side and values up to 1 pick the top:
                    // 0 is top-left, 1 top-right, 2 bottom-left and 3 bottom-right.
                    Speedo.HorizontalAlignment = (Project.Current.SpeedometerLocation & 0x0001) == 0 ? System.Windows.HorizontalAlignment.Left : System.Windows.HorizontalAlignment.Right;
                    Speedo.VerticalAlignment = Project.Current.SpeedometerLocation <= 1 ? VerticalAlignment.Top : VerticalAlignment.Bottom;
                    Speedo.AutoDisplay = Project.Current.ShowSpeedometer;
                    // The speedometer is visible only when auto display is on, the user has not
                    // hidden it, and the window is not in the Designer state.
                    Speedo.Visibility = Speedo.AutoDisplay && !UserSettings.Current.HideSpeedo && _state != MainWindowState.Designer ? Visibility.Visible : Visibility.Hidden;
                    rbnSpeed.IsChecked = Project.Current.ShowSpeedometer;
                    SetState(_state);
                    UpdateViews();
                }));
        }

        #endregion

        
    }
}
