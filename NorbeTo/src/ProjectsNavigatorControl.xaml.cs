/*
 * A WPF user control that lists managed projects and runs commands on them: open, rename, copy and
 * paste as clones, delete, export, and import from a zip archive. The constructor registers
 * command bindings that route each routed command to a CanX/OnX pair. The CanX handlers read the
 * list's selection, the visibility flags set by UpdatePermissions, and isReady. Most of the work
 * is handed to static callbacks such as LoadingCallback, OnDeleteManagedProject, ExportProjects
 * and OnRename, and the host must assign them first, since they are called without null checks.
 * Import runs on a background task and returns its result to the UI thread, which then resyncs the
 * managed configuration with the local one.
 */
using RenvaVel;
using IPSxCore;
using SydaDor;
using Microsoft.Win32;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using WPFLocalizeExtension.Engine;

namespace NorbeTo
{
    public partial class ProjectsNavigatorControl : INotifyPropertyChanged
    {
        /// <summary>
        /// Signature of the OnRefresh hook; it takes no arguments and is called on visibility
        /// changes, after an import and after each clone.
        /// </summary>
        public delegate void Refresh();

        public delegate void CheckOut(ManagedBatch[] batches);
        /// <summary>
        /// True only while Visibility is Visible; Hidden and Collapsed both count as not ready,
        /// which disables export, import and delete and skips reselecting the open project.
        /// </summary>
        private bool isReady
        {
            get { return Visibility == Visibility.Visible; }
        }

        /// <summary>
        /// SelectedProject holds the single selected item, and is set to null whenever zero or
        /// several items are selected.
        /// </summary>
        public static readonly DependencyProperty SelectedProjectProperty = DependencyProperty.Register("SelectedProject",
            typeof(ManagedProjectTO), typeof(ProjectsNavigatorControl));

        /// <summary>
        /// The constructor fills this with a snapshot of all projects in the current managed
        /// configuration.
        /// </summary>
        public static readonly DependencyProperty ProjectsProperty =
            DependencyProperty.Register("Projects", typeof(IEnumerable<ManagedProjectTO>), typeof(ProjectsNavigatorControl));

        /// <summary>
        /// Defaults to 0 and is kept equal to the list's selected item count by
        /// ProjectsList_SelectionChanged; export, open and rename read it.
        /// </summary>
        public static readonly DependencyProperty SelectedProjectsCountProperty =
            DependencyProperty.Register("SelectedProjectsCount", typeof(int), typeof(ProjectsNavigatorControl), new PropertyMetadata(0));

        /// <summary>
        /// Import and export start visible, while delete starts hidden until UpdatePermissions
        /// decides otherwise.
        /// </summary>
        private bool _importVisible = true;
        public bool ImportVisible
        {
            get { return _importVisible; }
            set
            {
                // PropertyChanged is raised only on a real change, so a repeated assignment of the
                // same value does not refresh bindings.
                if (_importVisible == value) { return; }
                _importVisible = value;
                OnPropertyChanged("ImportVisible");
            }
        }

        private bool _exportVisible = true;
        public bool ExportVisible
        {
            get { return _exportVisible; }
            set
            {
                if (_exportVisible == value) { return; }
                _exportVisible = value;
                OnPropertyChanged("ExportVisible");
            }
        }

        private bool _deleteVisible;
        public bool DeleteVisible
        {
            get { return _deleteVisible; }
            set
            {
                if (_deleteVisible == value) { return; }
                _deleteVisible = value;
                OnPropertyChanged("DeleteVisible");
            }
        }

        /// <summary>
        /// Each flag needs both the user's permission and the matching system switch. For example,
        /// a user with the "Delete Project" right still gets DeleteVisible false when
        /// ShowDeleteProject is off. The constructor does not call this method.
        /// </summary>
        public void UpdatePermissions()
        {
            ExportVisible   = SecurityManager.HasPermissions("Export Project") && SystemVariables.ShowExportProject;
            ImportVisible   = SecurityManager.HasPermissions("Import Project") && SystemVariables.ShowImportProject;
            DeleteVisible   = SecurityManager.HasPermissions("Delete Project") && SystemVariables.ShowDeleteProject;
        }

        public ProjectsNavigatorControl()
        {
            // Projects and DataContext are set before InitializeComponent, so bindings created
            // from the XAML resolve against this instance and an already filled collection.
            Projects = new ObservableCollection<ManagedProjectTO>(ManagedProjectServiceFacade.ProjectManagerService.CurrentConfiguration.AllProjects);
            DataContext = this;

            InitializeComponent();

            // The Delete key is handled directly as well as through the DeleteProjects command
            // binding.
            KeyDown += ProjectsNavigatorControl_KeyDown;

            // Each binding pairs a routed command with its execute and can-execute handlers. In
            // this control the shared Copy and Paste commands act on project names through the
            // clipboard.
            CommandBindings.Add(new CommandBinding(RenvaVel.Commands.DeleteProjects.Command, (o, e) => OnDeleteProjects(o, e), CanDeleteProjects));
            CommandBindings.Add(new CommandBinding(RenvaVel.Commands.ExportProjects.Command, (o, e) => OnExportProjects(o, e), CanExportProjects));
            CommandBindings.Add(new CommandBinding(RenvaVel.Commands.ExportProjectsAdv.Command, (o, e) => OnExportProjectsAdv(o, e), CanExportProjectsAdv));
            CommandBindings.Add(new CommandBinding(RenvaVel.Commands.ImportProjects.Command, (o, e) => OnImportProjects(o, e), CanImportProjects));
            CommandBindings.Add(new CommandBinding(RenvaVel.Commands.OpenProject.Command, (o, e) => OnOpenProject(o, e), CanOpenProject));
            CommandBindings.Add(new CommandBinding(RenvaVel.Commands.RenameProjects.Command, (o, e) => OnRenameProjects(o, e), CanRenameProject));
            CommandBindings.Add(new CommandBinding(RenvaVel.Commands.Copy.Command, (o, e) => OnCopyProjects(o, e), CanCopyProjects));
            CommandBindings.Add(new CommandBinding(RenvaVel.Commands.Paste.Command, (o, e) => OnPasteProjects(o, e), CanPasteProjects));

            // Sets sortDirection to Ascending. Because lastHeaderClicked is still null, the first
            // click on any column header therefore moves to Descending, not Ascending.
            SortBy("Name", SortDirection.Ascending);
        }

        /// <summary>
        /// CanDelete already requires ShowDeleteProject, and the permission check below requires
        /// the delete right, which together match the DeleteVisible conditions. Visibility is not
        /// checked on this path.
        /// </summary>
        private void ProjectsNavigatorControl_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key != Key.Delete || !CanDelete()) { return; }
            if (SecurityManager.HasPermissions("Delete Project"))
                DeleteProjects();

            // The key is marked handled whenever CanDelete passed, even if the permission check
            // skipped the deletion.
            e.Handled = true;
        }

        #region Properties
        public ManagedProjectTO SelectedProject
        {
            get { return (ManagedProjectTO)GetValue(SelectedProjectProperty); }
            set { SetValue(SelectedProjectProperty, value); }
        }

        public ObservableCollection<ManagedProjectTO> Projects
        {
            get { return (ObservableCollection<ManagedProjectTO>)GetValue(ProjectsProperty); }
            set { SetValue(ProjectsProperty, value); }
        }

        public int SelectedProjectsCount
        {
            get { return (int)GetValue(SelectedProjectsCountProperty); }
            set { SetValue(SelectedProjectsCountProperty, value); }
        }

        /// <summary>
        /// Instance hook that is null-checked at every call, unlike the static callbacks below.
        /// </summary>
        public Refresh OnRefresh { get; set; }

        public CheckOut OnCheckOut { get; set; }

        /// <summary>
        /// These callbacks are static and shared by every instance, so the last assignment applies
        /// to all controls. Apart from RaiseExceptionCallback, this class calls each of them
        /// without a null check.
        /// </summary>
        public static Action<ManagedProjectTO> LoadingCallback { get; set; }

        public static Action CloseCallback { get; set; }

        public static Action SaveCallback { get; set; }

        public static Action<string, bool> OnDeleteProject { get; set; }

        /// <summary>
        /// Returns true when the managed record was removed; only then does DeleteProjects also
        /// delete the local project.
        /// </summary>
        public static Func<Guid, string, bool> OnDeleteManagedProject { get; set; }

        public static Action<ManagedProjectTO[], ExportOptions, bool, Window> ExportProjects { get; set; }

        public static Action<bool> OnStopDataUpdate { get; set; }

        public static Action OnStartDataUpdate { get; set; }

        public static Action<Guid, string> OnRename { get; set; }

        /// <summary>
        /// Receives a project name. A false for any selected project disables deletion for the
        /// whole selection.
        /// </summary>
        public static Func<string, bool> CanDeleteCallback { get; set; }

        public static Action<Exception> RaiseExceptionCallback { get; set; }

        #endregion

        /// <summary>
        /// Static flag shared by all instances. The first control that becomes visible while it is
        /// set performs the resync and clears it.
        /// </summary>
        public static bool ForceRefresh;

        /// <summary>
        /// Order matters: the current project is saved, then closed, and only then is the selected
        /// one loaded. Nothing happens without a single selection.
        /// </summary>
        private void projectItem_MouseDoubleClick(object sender, RoutedEventArgs e)
        {
            if (SelectedProject == null) { return; }

            SaveCallback();
            CloseCallback();
            LoadingCallback(SelectedProject);
        }

        /// <summary>
        /// IsVisibleChanged fires on both show and hide. OnRefresh runs in both cases, while the
        /// resync and the reselection run only when the control is now Visible.
        /// </summary>
        private void UserControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (OnRefresh != null)
            {
                OnRefresh();
            }

            if (ForceRefresh)
            {
                UserControl cont = sender as UserControl;
                if (cont?.Visibility == Visibility.Visible)
                {
                    // The managed list is updated first and then synced against the local
                    // service's managed projects; EndImportProjects repeats the same pair.
                    ProjectManager manProjectManager = ManagedProjectServiceFacade.ProjectManagerService.CurrentConfiguration;
                    ProjectManager locProjectManager = new ManagedProjectLocalService().ProjectManagerService.CurrentConfiguration;

                    manProjectManager.ManagedProjects.Update();
                    manProjectManager.SyncAll(locProjectManager.ManagedProjects);

                    ForceRefresh = false;
                }
            }
            
            // Reselects the currently open project by comparing each item's Name with its
            // DisplayName; the first match wins and the loop stops.
            if (isReady)
            {
                foreach (var project in Projects)
                {
                    if (Project.Current != null && project.Name.Equals(Project.Current.DisplayName))
                    {
                        SelectedProject = project;
                        LocalProjectsList.SelectedItem = SelectedProject;

                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Export needs the control visible, the export flag on and at least one selected project;
        /// the advanced variant uses the same rule.
        /// </summary>
        private void CanExportProjects(object sender, CanExecuteRoutedEventArgs e) { e.CanExecute = isReady && ExportVisible && SelectedProjectsCount > 0; }
        private void CanExportProjectsAdv(object sender, CanExecuteRoutedEventArgs e) { CanExportProjects(sender, e); }

        /// <summary>
        /// Returns null on an empty selection so callers stop early. If the currently open project
        /// is selected, it is saved first and then, when a managed project is loaded, pushed to the
        /// service, so the service receives the saved state before the export.
        /// </summary>
        private List<ManagedProjectTO> PrepareExportProjects()
        {
            if (LocalProjectsList.SelectedItems == null || LocalProjectsList.SelectedItems.Count == 0) { return null; }

            var list = new List<ManagedProjectTO>();
            foreach (ManagedProjectTO item in LocalProjectsList.SelectedItems)
            {
                if (Project.Current != null && Project.Current.DisplayName.Equals(item.Name))
                {
                    Project.Current.Save(null, null, false);
                    if (ManagedProjectServiceFacade.ManagedProject != null)
                        ManagedProjectServiceFacade.ExportToService(Project.Current, ManagedProjectServiceFacade.ManagedProject);
                }

                list.Add(item);
            }

            return list;
        }

        private void OnExportProjects(object sender, RoutedEventArgs e)
        {
            var projectTos = PrepareExportProjects();
            if (projectTos == null)
                return;

            // Plain export uses default ExportOptions, false for the boolean flag and no owner
            // window.
            ExportProjects(projectTos.ToArray(), new ExportOptions(), false, null);
        }

        private void OnExportProjectsAdv(object sender, RoutedEventArgs e)
        {
            var projectTos = PrepareExportProjects();
            if (projectTos == null)
                return;

            // The advanced export dialog offers cache and log choices, hides the project choice
            // and asks no question. The export runs only when the dialog returns true, using the
            // options it collected.
            var uiOptions = new ExportUiOptions
            {
                ShowProject = false,
                ShowCache = true,
                ShowLog = true,
                Question = false,
                Description = LocalizeDictionary.GetString("AdvancedOptions")
            };

            if (ExportDialog.ShowDialog(Application.Current.MainWindow, uiOptions, LocalizeDictionary.GetString("ExportProject")))
                ExportProjects(projectTos.ToArray(), ExportDialog.Options, false, null);
        }

        private void CanImportProjects(object sender, CanExecuteRoutedEventArgs e)
        {
            // Import is disabled whenever a remote server is configured, regardless of
            // permissions.
            e.CanExecute = isReady && ImportVisible && !ManagedProjectServiceSettings.Settings.UseRemoteServer;
        }

        private void OnImportProjects(object sender, RoutedEventArgs e)
        {
            string sourcePath;
            OpenFileDialog dialog = new OpenFileDialog()
            {
                Title = LocalizeDictionary.GetString("Open"),
                FileName = "",
                DefaultExt = ".zip",
                Filter = LocalizeDictionary.GetString("ZipFiles") + "|*.zip"
            };

            if (dialog.ShowDialog() == true)
            {
                sourcePath = dialog.FileName;
            }
            else
            {
                return;
            }

            // The progress window's cancel action cancels this token, and ImportProjects checks it
            // after every extracted entry.
            CancellationTokenSource tokenSource = new CancellationTokenSource();
            CancellationToken token = tokenSource.Token;

            // Projects is copied to an array on the UI thread, and the background task uses only
            // that array for name-conflict checks.
            var projects = Projects.ToArray();
            var allInputTypes = SydaDor.InputType.AllInputTypes.ToArray();

            IdrsProgressWindow.Show(
                LocalizeDictionary.GetString("ImportingProjects"),
                LocalizeDictionary.GetString("Importing"),
                () => tokenSource.Cancel());

            // Data updates are paused for the whole import. The finally block resumes them and
            // closes the progress window whether the import succeeds, fails or is cancelled.
            // Dispatcher.Invoke runs EndImportProjects on the UI thread and waits for it.
            var task = new Task(() =>
            {
                try
                {
                    OnStopDataUpdate(true);

                    // кидает Exception в случае ошибки
                    string[] projectNames = ImportProjects(sourcePath, projects, allInputTypes, token);

                    Dispatcher.Invoke(() => EndImportProjects(projectNames));
                }
                finally
                {
                    IdrsProgressWindow.Close();

                    OnStartDataUpdate();
                }
            });

            // The two options leave only the faulted case. The token is not passed to the Task
            // constructor, so ThrowIfCancellationRequested faults the task with an
            // OperationCanceledException inside; that case returns silently. Any other failure is
            // rethrown as the AggregateException on the UI thread.
            task.ContinueWith(t =>
                {
                    if (t == null || t.Exception == null)
                        return;

                    if (t.Exception.InnerExceptions != null && t.Exception.InnerExceptions.Count > 0)
                        foreach (var ex in t.Exception.InnerExceptions)
                            if (ex is OperationCanceledException)
                                return;

                    Dispatcher.Invoke(() => { throw t.Exception; });
                },
                TaskContinuationOptions.AttachedToParent | TaskContinuationOptions.NotOnRanToCompletion | TaskContinuationOptions.NotOnCanceled);

            // The continuation is attached before Start, so it cannot miss the task's completion.
            task.Start();
        }

        // делает Exception если что-то пошло не так
        private string[] ImportProjects(string sourcePath, ManagedProjectTO[] projects, SydaDor.InputType[] allInputTypes, CancellationToken token)
        {
            //что импортировали (если были конфликты с именами проектов, то реальное имя может быть изменено)
            List<string> importedProjectsNames = new List<string>();

            // The Projects folder under the data directory is where archive entries are extracted
            // and where imported projects stay.
            string projectsDir = Path.Combine(SystemVariables.GetDataDir(), "Projects");

            // Opened read-only; the inner finally closes it right after extraction, before any
            // folders are moved.
            var archive = ZipStorer.Open(sourcePath, FileAccess.Read);
            string batchesDir = Path.Combine(SystemVariables.DefaultRepositoryPath, "LocalProjects", "Batches");
            // targetName and oldName track the project currently being extracted. A change in an
            // entry's top-level folder from the previous entry starts a new project.
            string targetName = String.Empty;
            string oldName = String.Empty;
            try
            {
                try
                {
                    //бежим по файлам, начиная с головы (где хранится основная директория)
                    var directory = archive.ReadCentralDir();
                    foreach (ZipStorer.ZipFileEntry entry in directory)
                    {
                        // Splitting at the first slash only: "Alpha/data/a.xml" gives ["Alpha",
                        // "data/a.xml"]; "Alpha/" gives ["Alpha", ""], which registers the project
                        // but extracts nothing; a root-level "readme.txt" gives one part and is
                        // skipped.
                        string[] parts = entry.FilenameInZip.Split(new char[] { '/' }, 2);
                        if (parts.Length != 2) //т.е. это файл проекта, а не папка :-)
                            continue;

                        string newName = parts[0];

                        // Two checks keep every write inside projectsDir: first the project folder
                        // name, then the full entry path within the renamed project folder. A path
                        // that leaves either folder throws InvalidDataException, and the catch
                        // below cleans up and rethrows.
                        if (!IsInsideDirectory(Path.Combine(projectsDir, newName), projectsDir))
                            throw new InvalidDataException("Invalid entry path in archive: " + entry.FilenameInZip);

                        // Conflicts are resolved against the snapshot passed in. With "Alpha" and
                        // "Alpha1" existing, an incoming "Alpha" tries "Alpha1", which is taken,
                        // then "Alpha2", which is used.
                        if (newName != oldName) //это новый проект
                        {
                            targetName = newName;
                            int count = 1;
                            //нет ли конфликта по именам?
                            while (projects.Any(p => p.Name == targetName))
                            {
                                targetName = newName + count;
                                count++;
                            }

                            importedProjectsNames.Add(targetName);
                            oldName = newName;
                        }

                        // A folder entry with an empty remainder is skipped only after its project
                        // has been registered above.
                        if (parts[1].Length == 0)
                            continue;

                        string projectDir = Path.Combine(projectsDir, targetName);
                        string entryPath = Path.Combine(projectDir, parts[1]);
                        if (!IsInsideDirectory(entryPath, projectDir))
                            throw new InvalidDataException("Invalid entry path in archive: " + entry.FilenameInZip);

                        archive.ExtractFile(entry, entryPath);
                        // Cancellation is checked after each file, so the file being written
                        // finishes before OperationCanceledException is thrown.
                        token.ThrowIfCancellationRequested();
                    }
                }
                finally
                {
                    archive.Close();
                }

                // All projects in this loop share one temporary batch folder, which is renamed to
                // the managed project's Id after export. savedPostfix is used to rename existing
                // destinations aside instead of overwriting them.
                string tempBatchDir = Path.Combine(batchesDir, "zip_" + Guid.NewGuid());
                string savedPostfix = Path.GetFileName(sourcePath) + "-" + DateTime.Now.ToString("yyyyMMddHHmmsss");

                //для всех успешно импортированных проектов
                foreach (string projectName in importedProjectsNames)
                {
                    // Three special folders inside an extracted project are moved out: .appdata to
                    // the project's cache directory, .programdata to the temporary batch folder,
                    // and .logs to a Logs folder named after the archive. Directory.Move fails if
                    // the destination exists, so an existing destination is renamed first.
                    string srcPath = Path.Combine(projectsDir, projectName, ".appdata");
                    if (Directory.Exists(srcPath))
                    {
                        string destPath = SystemVariables.GetCacheDirectory(projectName);
                        if (Directory.Exists(destPath))
                        {
                            // Path.ChangeExtension appends or replaces the last extension; for a
                            // cache folder "Alpha" it appends the postfix after a dot, leaving the
                            // new folder name free.
                            Directory.Move(destPath, Path.ChangeExtension(destPath, savedPostfix));
                        }

                        string createDirPath = Path.GetDirectoryName(destPath);

                        if (!Directory.Exists(createDirPath))
                        {
                            // Directory.Move needs the destination's parent folder to exist.
                            Directory.CreateDirectory(createDirPath);
                        }

                        Directory.Move(srcPath, destPath);
                    }

                    srcPath = Path.Combine(projectsDir, projectName, ".programdata");
                    if (Directory.Exists(srcPath))
                    {
                        // The move to the Id-named folder below normally empties the temporary
                        // folder on each pass, so this rename only sets aside a leftover folder.
                        if (Directory.Exists(tempBatchDir))
                        {
                            Directory.Move(tempBatchDir, Path.ChangeExtension(tempBatchDir, savedPostfix));
                        }

                        string createDirPath = Path.GetDirectoryName(tempBatchDir);

                        if (!Directory.Exists(createDirPath))
                        {
                            Directory.CreateDirectory(createDirPath);
                        }

                        Directory.Move(srcPath, tempBatchDir);
                    }

                    srcPath = Path.Combine(projectsDir, projectName, ".logs");
                    if (Directory.Exists(srcPath))
                    {
                        // The log destination is named after the archive file, not the project;
                        // for "export.zip" the folder is Logs\export.zip.
                        string destPath = Path.Combine(SystemVariables.DefaultRepositoryPath, "LocalProjects", "Logs", Path.GetFileName(sourcePath));
                        if (Directory.Exists(destPath))
                        {
                            Directory.Move(destPath, Path.ChangeExtension(destPath, savedPostfix));
                        }

                        string createDirPath = Path.GetDirectoryName(destPath);

                        if (!Directory.Exists(createDirPath))
                        {
                            Directory.CreateDirectory(createDirPath);
                        }

                        Directory.Move(srcPath, destPath);
                    }


                    // IsImporting is set to true only around the Load of the imported project
                    // file.
                    ZoneCollection.IsImporting = true;
                    Project project = ProjectCollection.Instance.Load(Path.Combine(projectsDir, projectName, "project.ipsx"), true, true);
                    ZoneCollection.IsImporting = false;
                    if (project == null) //не ожидается такой ситуации, но лучше предотвратить
                    {
                        throw new Exception("Unable to open project");
                    }

                    // The stored name is set to the conflict-free folder name. A project with no
                    // activities gets them initialized for the current user; otherwise every
                    // activity is reassigned to the current user's membership group.
                    project.Properties.Name = projectName;
                    if (project.Activities.Count == 0)
                        project.Activities.Init(ProjectManager.CurrentUser);
                    else
                        foreach (Activity activity in project.Activities)
                            activity.AuthorizedGroup = ProjectManager.CurrentUser.Membership;

                    // Saved before ExportToService so the service receives the renamed, reassigned
                    // project; the returned project's Id names the batch folder.
                    project.Save(null, null, true);

                    ManagedProject newManProject = ManagedProjectServiceFacade.ExportToService(project);

                    if (Directory.Exists(tempBatchDir))
                    {
                        Directory.Move(tempBatchDir, Path.Combine(batchesDir, newManProject.Id.ToString()));
                    }

                    ManagedProjectServiceFacade.Log(LocalizeDictionary.GetString("Imported"), newManProject, null);
                }
            }
            catch (Exception)
            {
                // Removes the folder named by targetName, which is the last project registered
                // while scanning entries, then rethrows so the task faults.
                if (!string.IsNullOrEmpty(targetName))
                {
                    string targetPath = Path.Combine(projectsDir, targetName);
                    if (Directory.Exists(targetPath))
                        FileIO.TryDelete(targetPath);
                }

                throw;
            }

            return importedProjectsNames.ToArray();
        }

        /// <summary>
        /// Both paths are normalized, and the base gets exactly one trailing separator, so a
        /// prefix-only sibling does not match. With base "C:\Data\Projects", "C:\Data\Projects\A\x"
        /// passes, while "C:\Data\ProjectsOld\x" and the base itself fail. The comparison ignores
        /// case, as Windows paths do.
        /// </summary>
        private static bool IsInsideDirectory(string path, string baseDir)
        {
            string fullBase = Path.GetFullPath(baseDir).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            return Path.GetFullPath(path).StartsWith(fullBase, StringComparison.OrdinalIgnoreCase);
        }

        //метод успеха
        private void EndImportProjects(string[] importedProjectsNames)
        {
            // Runs on the UI thread after a successful import. It refreshes, clears the selection,
            // resyncs the configurations and then selects the imported projects.
            if (OnRefresh != null) { OnRefresh(); }

            LocalProjectsList.UnselectAll();

            ProjectManager manProjectManager = ManagedProjectServiceFacade.ProjectManagerService.CurrentConfiguration;
            ProjectManager locProjectManager = new ManagedProjectLocalService().ProjectManagerService.CurrentConfiguration;

            manProjectManager.ManagedProjects.Update();
            manProjectManager.SyncAll(locProjectManager.ManagedProjects);

            // Walks Items in view order and matches names case-insensitively. Each addition to
            // SelectedItems raises SelectionChanged, which updates SelectedProjectsCount and
            // SelectedProject.
            foreach (ManagedProjectTO ownerTO in LocalProjectsList.Items)
            {
                foreach (string projectName in importedProjectsNames)
                {
                    if (string.Equals(projectName, ownerTO.Name, StringComparison.InvariantCultureIgnoreCase))
                        LocalProjectsList.SelectedItems.Add(ownerTO);
                }
            }

            btnOpenProject.Focus();
        }

        private void CanDeleteProjects(object sender, CanExecuteRoutedEventArgs e)
        {
            // Delete needs the control visible, the delete flag on, and CanDelete's check on every
            // selected project.
            e.CanExecute = isReady && DeleteVisible && CanDelete();
        }

        /// <summary>
        /// Returns false on an empty selection or when ShowDeleteProject is off. Otherwise it asks
        /// CanDeleteCallback for each project and stops at the first false. For [A, B, C] with B
        /// refused, C is never asked and the result is false. Null items are skipped.
        /// </summary>
        private bool CanDelete()
        {
            if (!SystemVariables.ShowDeleteProject || LocalProjectsList.SelectedItems == null || LocalProjectsList.SelectedItems.Count == 0) { return false; }

            bool canDelete = true;
            foreach (ManagedProjectTO project in LocalProjectsList.SelectedItems)
            {
                if (project == null) { continue; }
                if (canDelete)
                    canDelete = CanDeleteCallback(project.Name);
                if (!canDelete)
                    break;
            }

            return canDelete;
        }

        /// <summary>
        /// After deleting, focus moves to the open button and the whole clipboard is cleared,
        /// including any copied project names.
        /// </summary>
        private void OnDeleteProjects(object sender, RoutedEventArgs e)
        {
            DeleteProjects();
            btnOpenProject.Focus();
            Clipboard.Clear();
        }

        /// <summary>
        /// The selection is copied into sel before the dialog and the deletions, because removing
        /// projects changes the live SelectedItems collection. The message names the project only
        /// when exactly one is selected.
        /// </summary>
        private void DeleteProjects()
        {
            if (LocalProjectsList.SelectedItems == null || LocalProjectsList.SelectedItems.Count == 0)
                return;

            bool deleteManagedProject = false;
            Guid currentOpenProjectId = Guid.Empty;
            ManagedProject mp = ManagedProjectServiceFacade.ManagedProject;
            if (mp != null)
                currentOpenProjectId = mp.Id;

            var sel = new List<ManagedProjectTO>();
            foreach (ManagedProjectTO item in LocalProjectsList.SelectedItems)
                sel.Add(item);

            string caption = LocalizeDictionary.GetString("ConfirmDeleteTitle");
            string message = sel.Count > 1 ? LocalizeDictionary.GetString("DeleteSelectedProject") : String.Format(LocalizeDictionary.GetString("ConfirmDeleteProject"), sel[0].Name);

            CMessageBox messageBox = new CMessageBox(eMessageBoxButton.YesNo, eMessageBoxImage.Warning, message, caption, eMessageBoxResult.Yes, Application.Current.MainWindow);
            messageBox.ShowDialog();

            if (messageBox.GetResult() != eMessageBoxResult.Yes) { return; }

            IdrsProgressWindow.Show(1000, LocalizeDictionary.GetString("DeletingDot"), LocalizeDictionary.GetString("DeletingDot"));

            // Находим номер элемента в списке проектов, который будет выбран после удаления.
            int lastSelectedIndex = 0;
            // Finds the selected item furthest down the list, so the next selection can be chosen
            // relative to it.
            foreach (var item in LocalProjectsList.SelectedItems)
                if (LocalProjectsList.Items.IndexOf(item) > lastSelectedIndex)
                    lastSelectedIndex = LocalProjectsList.Items.IndexOf(item);

            var lastSelectedProject = LocalProjectsList.Items.GetItemAt(lastSelectedIndex);
            object nextSelectedProject = null;

            // Worked cases for items [A, B, C, D, E]: with B and D selected, D is not last, so E
            // is chosen. With D and E selected, E is last, so the scan goes back from D, skips it
            // as selected, and picks C. With every item selected, nothing is chosen.
            if (LocalProjectsList.Items.IndexOf(lastSelectedProject) + 1 == LocalProjectsList.Items.Count)
            {
                if (LocalProjectsList.SelectedItems.Count != LocalProjectsList.Items.Count)
                {
                    int i = lastSelectedIndex - 1;
                    while (nextSelectedProject == null && i >= 0)
                    {
                        if (!LocalProjectsList.SelectedItems.Contains(LocalProjectsList.Items.GetItemAt(i)))
                            nextSelectedProject = LocalProjectsList.Items.GetItemAt(i);
                        else
                            i--;
                    }
                }
            }
            else
                nextSelectedProject = LocalProjectsList.Items.GetItemAt(lastSelectedIndex + 1);

            // The managed record is deleted first through the callback. Only on success is the
            // local project deleted and removed from ProjectCollection, and deleteManagedProject
            // records whether it was the one currently open.
            foreach (ManagedProjectTO project in sel)
            {
                if (project == null) { continue; }

                if (OnDeleteManagedProject(project.Id, project.Name))
                {
                    OnDeleteProject(project.Name, false);
                    if (ProjectCollection.Instance.Contains(project.Name))
                    {
                        ProjectCollection.Instance.Remove(ProjectCollection.Instance.Find(project.Name));
                    }

                    deleteManagedProject = currentOpenProjectId == project.Id;
                }
            }

            // выделить первую в списке запись конфигурации
            if (Projects != null && Projects.Any() && deleteManagedProject)
                LocalProjectsList.SelectedIndex = 0;

            // This is applied after the index-0 fallback, so when both apply the computed
            // neighbour wins.
            if (nextSelectedProject != null)
                LocalProjectsList.SelectedItem = nextSelectedProject;

            IdrsProgressWindow.Close();
        }

        /// <summary>
        /// Open needs exactly one selected project; no visibility check is made here.
        /// </summary>
        private void CanOpenProject(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = SelectedProjectsCount == 1;
        }

        private void OnOpenProject(object sender, RoutedEventArgs e)
        {
            // Open reuses the double-click path: save, close, then load the selection.
            projectItem_MouseDoubleClick(sender, e);
        }

        /// <summary>
        /// Copy needs ShowCreateProject, the "Create Project" permission and at least one selected
        /// project.
        /// </summary>
        private void CanCopyProjects(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = (SystemVariables.ShowCreateProject &&
                   SecurityManager.HasPermissions("Create Project") &&
                   LocalProjectsList.SelectedItems.Count > 0
               );
        }

        /// <summary>
        /// Only names are stored, under the custom clipboard format "IPSxProjectsCopy"; paste
        /// resolves them against Projects again.
        /// </summary>
        private void OnCopyProjects(object sender, RoutedEventArgs e)
        {
            if (LocalProjectsList.SelectedItems.Count < 1)
                return;
            List<string> data = new List<string>();
            foreach (ManagedProjectTO prj in LocalProjectsList.SelectedItems)
            {
                data.Add(prj.Name);
            }

            Clipboard.SetData("IPSxProjectsCopy", data);
        }

        /// <summary>
        /// Returns null when the format is missing or is not a List&lt;string&gt;. Clipboard access
        /// can also throw, for instance while another process holds the clipboard; such errors are
        /// logged and give null.
        /// </summary>
        private static IEnumerable<string> GetNamesFromClipboard()
        {
            try
            {
                return Clipboard.GetData("IPSxProjectsCopy") as List<string>;
            }
            catch (Exception exception)
            {
                Log.TraceException(exception);
                return null;
            }
        }

        /// <summary>
        /// Paste needs the "Create Project" permission and requires every copied name to still
        /// exist in Projects. A clipboard list [A, X] with X deleted disables paste, while an empty
        /// list enables it.
        /// </summary>
        private void CanPasteProjects(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = false;

            if (!SecurityManager.HasPermissions("Create Project"))
                return;

            IEnumerable<string> projectNames = GetNamesFromClipboard();
            if (projectNames == null)
                return;

            foreach (string name in projectNames)
                if (Projects.FirstOrDefault(x => x.Name == name) == null)
                {
                    e.CanExecute = false;
                    return;
                }

            e.CanExecute = true;
        }

        /// <summary>
        /// Each name is resolved to its current list item, names no longer present are dropped, and
        /// the rest are cloned.
        /// </summary>
        private void OnPasteProjects(object sender, RoutedEventArgs e)
        {
            List<ManagedProjectTO> sel = new List<ManagedProjectTO>();

            IEnumerable<string> projectNames = GetNamesFromClipboard();
            if (projectNames == null)
                return;

            foreach (string name in projectNames)
            {
                ManagedProjectTO itemProject = Projects.FirstOrDefault(x => x.Name == name);
                if (itemProject != null)
                    sel.Add(itemProject);
            }

            CloneProjects(sel);
        }

        private void CanRenameProject(object sender, CanExecuteRoutedEventArgs e)
        {
            // Rename needs exactly one selected project.
            e.CanExecute = SelectedProjectsCount == 1;
        }

        /// <summary>
        /// Only sets IsRenaming on the selected item; the new name is committed in
        /// txtNameLostFocus. The command does nothing when IRISmart() returns true.
        /// </summary>
        private void OnRenameProjects(object sender, RoutedEventArgs e)
        {
            if (SystemVariables.IRISmart())
                return;
            ManagedProjectTO item = (LocalProjectsList.SelectedItem as ManagedProjectTO);
            if (item != null)
                item.IsRenaming = true;
        }

        /// <summary>
        /// Commits when focus leaves the box, but only for a project loaded in ProjectCollection,
        /// with a changed name and IsRenaming still set. When Find returns null, the method returns
        /// before clearing IsRenaming.
        /// </summary>
        private void txtNameLostFocus(object sender, RoutedEventArgs e)
        {
            TextBox txt = sender as TextBox;
            string newName = txt.Text;

            ManagedProjectTO managedProject = txt.DataContext as ManagedProjectTO;
            if (managedProject == null) { return; }
            if (ProjectCollection.Instance.Find(managedProject.Name) == null)
                    return;
            if (newName != managedProject.Name && managedProject.IsRenaming)
            {
                OnRename(managedProject.Id, newName);
            }
            managedProject.IsRenaming = false;
        }

        /// <summary>
        /// Escape clears IsRenaming first, so the following LostFocus does not rename. Return moves
        /// focus to the next element, which raises LostFocus and commits.
        /// </summary>
        private void OnNameKeyDown(object sender, KeyEventArgs e)
        {
            TextBox txt = sender as TextBox;
            ManagedProjectTO managedProject = txt.DataContext as ManagedProjectTO;
            if (managedProject == null) { return; }

            if (e.Key == Key.Escape)
            {
                managedProject.IsRenaming = false;
                e.Handled = true;
            }
            else if (e.Key == Key.Return || e.Key == Key.Return)
            {
                txt.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
            }
        }

        /// <summary>
        /// Runs on both show and hide. Focusing and selecting all lets typing replace the whole
        /// name.
        /// </summary>
        private void txtNameVisibilityChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            TextBox txt = sender as TextBox;
            txt.Focus();
            txt.SelectAll();
        }

        /// <summary>
        /// For each project: find the managed record by Id (throwing if it is absent), unlock it,
        /// choose a free name, copy the folder, then load the copy, rename it, save it and export
        /// it to the service. A failure stops the loop, and earlier clones remain.
        /// </summary>
        private void CloneProjects(List<ManagedProjectTO> projects)
        {
            string projectsDir = Path.Combine(SystemVariables.GetDataDir(), "Projects");

            foreach (ManagedProjectTO descriptor in projects)
            {
                ManagedProject project = ManagedProjectServiceFacade.ProjectManagerService.CurrentConfiguration.ManagedProjects.
                    FirstOrDefault(m => m.Id == descriptor.Id);
                if (project == null)
                    throw new Exception(LocalizeDictionary.GetString("NoManagedProjectError"));

                ManagedProjectServiceFacade.TryUnlockProject(project, false);

                // Формируем имя клона
                string currentSourceProjectName = project.DisplayName;
                // A candidate name is rejected if it is among the projects being cloned, any list
                // item, or an existing folder. For source "Alpha" with "Alpha" and "Alpha_1" in
                // the list, i = 0 tries "Alpha", i = 1 tries "Alpha_1", and i = 2 gives "Alpha_2"
                // if no such folder exists.
                string clearName = currentSourceProjectName;
                int i = 0;
                bool nameExists = true;
                while (nameExists)
                {
                    if (i > 0)
                        currentSourceProjectName = clearName + "_" + i;

                    nameExists = projects.Any(p => p.Name == currentSourceProjectName);
                    foreach (var prjTO in LocalProjectsList.ItemsSource)
                        if (((ManagedProjectTO)prjTO).Name == currentSourceProjectName)
                            nameExists = true;

                    i++;

                    if (Directory.Exists(Path.Combine(projectsDir, currentSourceProjectName)))
                        nameExists = true;
                }

                //Source and Destination directories
                string sourceProjectPath = Path.Combine(projectsDir, descriptor.Id.ToString());
                // The Id-named folder is preferred, and the name-named folder is used when it is
                // missing.
                if (!Directory.Exists(sourceProjectPath))
                    sourceProjectPath = Path.Combine(projectsDir, descriptor.Name);

                CloneDirectory(sourceProjectPath, Path.Combine(projectsDir, currentSourceProjectName));

                string newPath = Path.Combine(projectsDir, currentSourceProjectName);
                Project currentProject = ProjectCollection.Instance.Load(Path.Combine(newPath, "project.ipsx"), true, true);
                // A copy that fails to load is deleted before the exception is thrown, so no
                // half-made clone folder stays behind.
                if (currentProject == null)
                {
                    FileIO.TryDeleteDirectory(newPath, "*.*");

                    throw new Exception(String.Format(LocalizeDictionary.GetString("ProjectNotFoundError"), currentSourceProjectName));
                }

                // Both the display name and the stored name take the new name, and the project is
                // saved before being exported so the service receives it.
                currentProject.DisplayName = currentSourceProjectName;
                currentProject.Properties.Name = currentSourceProjectName;
                currentProject.Save(null, null, true);

                ManagedProjectServiceFacade.ExportToService(currentProject);
                OnRefresh?.Invoke();
            }
        }

        /// <summary>
        /// Copies files, then recurses into subfolders. Each relative name strips the source path
        /// plus one separator: source "C:\P\Alpha" and file "C:\P\Alpha\x.xml" give "x.xml".
        /// File.Copy without overwrite throws if the destination file already exists.
        /// </summary>
        private void CloneDirectory(string sourceDirectoryPath, string destinationDirectoryPath)
        {
            //create destination directory
            if (!Directory.Exists(destinationDirectoryPath))
                Directory.CreateDirectory(destinationDirectoryPath);
            //copy all files
            foreach (string file in Directory.EnumerateFiles(sourceDirectoryPath))
            {
                string destFile = Path.Combine(destinationDirectoryPath, file.Substring(sourceDirectoryPath.Length + 1));
                File.Copy(file, destFile);
            }
            //recursive call
            foreach (string subdir in Directory.EnumerateDirectories(sourceDirectoryPath))
            {
                CloneDirectory(subdir, Path.Combine(destinationDirectoryPath, subdir.Substring(sourceDirectoryPath.Length + 1)));
            }
        }

        /// <summary>
        /// Any value other than "iconview", including an unset one, switches to "iconview".
        /// </summary>
        private void SwitchViewButton_Click(object sender, RoutedEventArgs e)
        {
            UserSettings.Current.ProjectsView =
                UserSettings.Current.ProjectsView == "iconview"
                    ? "detailsview"
                    : "iconview";
            btnOpenProject.Focus();
        }

        /// <summary>
        /// A single plain left click clears the selection and focuses the list. Double clicks, held
        /// Shift or Ctrl, and a pressed right button return early, so multi-select and context
        /// menus keep the current selection.
        /// </summary>
        private void ProjectsBox_OnMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ClickCount == 2
                || Keyboard.IsKeyDown(Key.LeftShift)
                || Keyboard.IsKeyDown(Key.RightShift)
                || Keyboard.IsKeyDown(Key.LeftCtrl)
                || Keyboard.IsKeyDown(Key.RightCtrl)
                || e.MouseDevice.RightButton == MouseButtonState.Pressed) { return; }
            LocalProjectsList.Focus();
            LocalProjectsList.SelectedItems.Clear();
        }

        /// <summary>
        /// An event with nothing added or removed clears the selection. SelectedProject is set only
        /// when exactly one item is selected and is otherwise null.
        /// </summary>
        private void ProjectsList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count == 0 && e.RemovedItems.Count == 0)
            {
                LocalProjectsList.SelectedItems.Clear();
            }
            SelectedProjectsCount = LocalProjectsList.SelectedItems.Count;

            if (LocalProjectsList.SelectedItems.Count != 1)
            {
                SelectedProject = null;
                return;
            }

            if (SelectedProject != LocalProjectsList.SelectedItem)
            {
                SelectedProject = (ManagedProjectTO)LocalProjectsList.SelectedItem;
            }
        }

        #region Сортировка

        /// <summary>
        /// None means no sort description is applied, so the list keeps its source order.
        /// </summary>
        private enum SortDirection
        {
            None,
            Ascending,
            Descending
        }

        /// <summary>
        /// sortDirection is shared by all columns; lastHeaderClicked lets a click on another column
        /// reset the previous column's arrow.
        /// </summary>
        SortDirection sortDirection = SortDirection.None;
        private GridViewColumnHeader lastHeaderClicked = null;

        /// <summary>
        /// Each click cycles None, Ascending, Descending, None. Switching columns first runs
        /// Sort(previous, None), which resets sortDirection, so the new column starts at Ascending.
        /// For example, if Name is Descending, a click on another column sorts that column
        /// Ascending.
        /// </summary>
        private void OnColumnHeaderClick(object sender, RoutedEventArgs e)
        {
            GridViewColumnHeader header = e.OriginalSource as GridViewColumnHeader;
            if (header == null || header.Role == GridViewColumnHeaderRole.Padding) { return; }

            if (lastHeaderClicked != null)
            {
                if (header != lastHeaderClicked)
                    Sort(lastHeaderClicked, SortDirection.None);
            }

            var sDirection = SortDirection.None;
            if (sortDirection == SortDirection.None)
            {
                sDirection = SortDirection.Ascending;
            }
            else if (sortDirection == SortDirection.Ascending)
            {
                sDirection = SortDirection.Descending;
            }
            else
            {
                sDirection = SortDirection.None;
            }

            Sort(header, sDirection);

        }

        /// <summary>
        /// The sort property is the path of the column's DisplayMemberBinding; a column without one
        /// sorts by "Name".
        /// </summary>
        private void Sort(GridViewColumnHeader columnHeader, SortDirection direction)
        {
            string sortProperty;

            var binding = columnHeader.Column.DisplayMemberBinding;
            if (binding != null)
                sortProperty = ((Binding)binding).Path.Path;
            else
            {
                sortProperty = columnHeader.Column.Header as string;
                sortProperty = "Name";
            }

            SortBy(sortProperty, direction);

            // The header shows an up or down arrow template for the direction, or the default
            // header when unsorted.
            if (direction == SortDirection.Ascending)
                columnHeader.Column.HeaderTemplate =
                  Resources["HeaderTemplateArrowUp"] as DataTemplate;
            else if (direction == SortDirection.Descending)
                columnHeader.Column.HeaderTemplate =
                  Resources["HeaderTemplateArrowDown"] as DataTemplate;
            else
                columnHeader.Column.HeaderTemplate =
                  null;

            lastHeaderClicked = columnHeader;
        }

        /// <summary>
        /// The previous sort description is always removed; a new one is added only for a real
        /// direction and a non-empty property.
        /// </summary>
        private void SortBy(string property, SortDirection direction)
        {
            sortDirection = direction;
            ListSortDirection vDirection = ListSortDirection.Ascending;

            if (sortDirection == SortDirection.Ascending) { vDirection = ListSortDirection.Ascending; }
            else if (sortDirection == SortDirection.Descending) { vDirection = ListSortDirection.Descending; }
            LocalProjectsList.Items.SortDescriptions.Clear();
            if (sortDirection != SortDirection.None && !string.IsNullOrEmpty(property))
                LocalProjectsList.Items.SortDescriptions.Add(new SortDescription(property, vDirection));
        }

        #endregion

        /// <summary>
        /// Serves the plain CLR properties ImportVisible, ExportVisible and DeleteVisible; the
        /// dependency properties notify through WPF itself.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        /// <summary>
        /// A null property name tells listeners that all properties changed.
        /// </summary>
        protected void OnAllPropertyChanged()
        {
            OnPropertyChanged(null);
        }

        /// <summary>
        /// Marking it handled stops the event from bubbling to the item and list mouse handlers.
        /// </summary>
        private void TextBox_OnMouseDown(object sender, MouseButtonEventArgs e)
        {
            // отменяем загрузку проекта
            e.Handled = true;
       }

        /// <summary>
        /// Copy is enabled only with the "Create Project" permission, at least one selection and
        /// IRISmart() false. When IRISmart() is true, every edit item and separator is collapsed.
        /// This affects only the menu items; each command's can-execute handler still applies.
        /// </summary>
        private void ContextMenu_Opened(object sender, RoutedEventArgs e)
        {
            bool isMayCopy = SecurityManager.HasPermissions("Create Project") && !(SystemVariables.IRISmart());

            mnuCopy.IsEnabled = isMayCopy && SelectedProjectsCount > 0;

            System.Windows.Visibility vis =
                (!SystemVariables.IRISmart()) ? Visibility.Visible : Visibility.Collapsed;
            mnuSeparator0.Visibility    = vis;
            mnuCopy.Visibility          = vis;
            mnuPaste.Visibility         = vis;
            mnuRename.Visibility        = vis;
            mnuImport.Visibility        = vis;
            mnuExport.Visibility        = vis;
            mnuSeparator1.Visibility    = vis;
            mnuDelete.Visibility        = vis;
        }
    }
}
