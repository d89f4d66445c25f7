/*
 * Acts as the static controller between the project manager tree and ManagedProjectServiceFacade.
 * It reads the current tree selection, opens or closes the managed project that selection belongs
 * to, and routes add, edit, delete, lock and activity commands for users, groups, permissions,
 * projects and batches to the loaded configuration or the facade. GetSelectedItem encodes a
 * selection as a string, and TrySelectItem later restores it. StartAutoUpdate runs a background
 * Update thread that reloads managed projects from the repository and merges them into the live
 * configuration until StopAutoUpdate sets the shared AutoResetEvent. Windows services named in
 * ServiceNames are started or stopped on a task, with a progress window and an _onWork flag that
 * turns away overlapping runs.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.ServiceProcess;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media.Imaging;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Threading;
using RenvaVel;
using IPSxCore;
using SydaDor;
using Microsoft.Win32;
using WPFLocalizeExtension.Engine;

#endregion

namespace NorbeTo
{
    /// <summary>
    /// ProjectManagerHelper class.
    /// </summary>
    public static class ProjectManagerHelper
    {
        /// <summary>
        /// Thread that runs the AutoUpdate loop. It is null before the first start and again after
        /// StopAutoUpdate, and StartAutoUpdate checks it to avoid starting a second loop.
        /// </summary>
        private static Thread _updateThread;
        /// <summary>
        /// Milliseconds StopAutoUpdate waits for the Update thread to end before aborting it.
        /// </summary>
        private const int UpdateTimeout = 3000;
        /// <summary>
        /// Set while StartService or StopService has work in flight and cleared by their
        /// continuations on the dispatcher thread. Any call made in the meantime returns at once.
        /// </summary>
        private static bool _onWork;
        /// <summary>
        /// Gets Current managed project.
        /// </summary>
        /// <value>
        /// The current managed project.
        /// </value>
        private static ManagedProject CurrentManagedProject =>
            SelectedData == null ? null : SelectedData as
            ManagedProject ?? SydaDor.IHierarchicalDataExtensions.FindAncestorOfType<ManagedProject>(SelectedData);
        /// <summary>
        /// Gets the current service.
        /// </summary>
        /// <value>
        /// The current service.
        /// </value>
        public static ProjectManagerService CurrentService
           => ManagedProjectServiceFacade.ProjectManagerService;
        /// <summary>
        /// Gets the configuration.
        /// </summary>
        /// <value>
        /// The configuration.
        /// </value>
        public static ProjectManager Configuration => CurrentService?.CurrentConfiguration;

        /// <summary>
        /// Gets the last selected data.
        /// </summary>
        /// <value>
        /// The last selected data.
        /// </value>
        public static IHierarchicalData SelectedData => ProjectManagerTreeControl.Current?.SelectedData;

        /// <summary>
        /// Gets the tree.
        /// </summary>
        /// <value>
        /// The tree.
        /// </value>
        public static MultipleSelectionTreeView Tree => ProjectManagerTreeControl.Current?.Tree;

        /// <summary>
        /// Selects the data.
        /// </summary>
        /// <param name="data">The data.</param>
        public static void SelectData(IHierarchicalData data)
        {
            // Calls with no tree or with null data are ignored. TrySelectItem relies on this when
            // one of its lookups returns null.
            if (Tree != null && data != null)
                Tree.SelectItem(data);
        }

        /// <summary>
        /// Changes the selection.
        /// </summary>
        /// <param name="e">The <see cref="SelectionsChangedEventArgs" /> instance containing the event data.</param>
        public static void ChangeSelection(SelectionsChangedEventArgs e)
        {
            // While the selected item reports an error, the selection may not move. The tree is
            // pushed back to that item and the new selection is dropped.
            if (SelectedData != null && SelectedData.HasError)
            {
                if (Tree.SelectedItems[0] != SelectedData)
                    Tree.SelectItem(SelectedData);
            }
            else
            {
                // Only the first newly selected item is acted on. Further items in a multiple
                // selection are not looked at here.
                if (e.SelectedItems != null)
                {
                    var v = e.SelectedItems[0];
                    
                    // Selecting the item that is already current does nothing, so the project is
                    // not reopened.
                    if (v != null && SelectedData != v)
                    {
                        ManagedProject mp;
                        // pmp is the project the facade has open now. mp is the project the new
                        // item belongs to: the item itself, its nearest ManagedProject ancestor,
                        // or null for items outside any project such as the user or group lists.
                        ManagedProject pmp = ManagedProjectServiceFacade.ManagedProject;
                        if (v is ManagedProject)
                            mp = v as ManagedProject;
                        else
                            mp = SydaDor.IHierarchicalDataExtensions.FindAncestorOfType<ManagedProject>(v);
                        
                        if (pmp != null)
                        {
                            // Leaving the open project triggers the save prompt.
                            // SaveCurrentManagedProject reads the project of SelectedData, which
                            // still holds the old item because SelectedData is only updated at the
                            // end of this method. If the user cancels, the tree goes back to the
                            // old item and nothing else changes.
                            if ((mp == null || pmp.Id != mp.Id) && !SaveCurrentManagedProject())
                            {
                                SelectCurrentData();
                                return;
                            }
                        }

                        if (mp != null)
                        {
                            // A project is opened only when its Id differs from the open one's, so
                            // moving between items of the same project keeps it open. After a
                            // successful open the project is unlocked with false.
                            if (pmp == null || pmp.Id != mp.Id)
                            {
                                if (ManagedProjectServiceFacade.OpenProject(mp.Id, mp.Name, false))
                                {
                                    ManagedProjectServiceFacade.TryUnlockProject(mp, false);
                                }
                            }
                        }
                        else
                        {
                            // Selecting an item that belongs to no project closes whatever project
                            // was open.
                            ManagedProjectServiceFacade.CloseProject(false);
                        }

                        // The new item becomes the clipboard item and the tree control's
                        // SelectedData, which every other member reads as the current selection.
                        SimpleClipBoard.Instance.ClippedItem = v;
                        if (ProjectManagerTreeControl.Current != null)
                            ProjectManagerTreeControl.Current.SelectedData = v;
                    }
                }
            }
        }

        /// <summary>
        /// Deletes the data.
        /// </summary>
        /// <param name="data">The data.</param>
        public static void DeleteData(IHierarchicalData data)
        {
            // Removal goes through the tree's InvokedRemoveItem. This method is also the callback
            // given to the auto-update merge and used by the delete continuations, so it is called
            // from the Update thread and from task continuations as well as from the UI.
            if (Tree != null && data != null)
                Tree.InvokedRemoveItem(data);
        }

        /// <summary>
        /// Select the current data.
        /// </summary>
        public static void SelectCurrentData()
        {
            // Pushes the stored selection back into the tree. ChangeSelection uses this to undo a
            // selection change the user cancelled.
            if (Tree != null && SelectedData != null)
                Tree.SelectItem(SelectedData);
        }

        /// <summary>
        /// Updates the view.
        /// </summary>
        /// <param name="updateCounters">if set to <c>true</c> [update counters].</param>
        public static void UpdateView(bool updateCounters)
        {
            // Passes the shared ServiceStatusControl, which is null until assigned, together with
            // the counter flag. AutoUpdate supplies that flag from UpdateCounters.
            ProjectManagerViewerControl.Current?.Refresh(ServiceStatusControl, updateCounters);
        }

        /// <summary>
        /// Gets the selected item.
        /// </summary>
        /// <param name="selectedData">The selected data.</param>
        /// <returns></returns>
        public static string GetSelectedItem(IHierarchicalData selectedData = null)
        {
            // Encodes a selection as a string TrySelectItem can parse back: a kind prefix, then
            // '#' and the item Id for single items, then '@' and the owning project's Id for
            // project children. For example, a batch B under project P gives OnBatch#B@P, and the
            // versions list of P gives OnVersions@P. Without an argument the current SelectedData
            // is encoded, and no selection gives NoSelection.
            var v = selectedData ?? SelectedData;
            if (v == null)
                return "NoSelection";
            if (v is Dashboard)
                return "OnDashboard";
            if (v is ManagedProjectCollection)
                return "OnProjects";
            // Projects, users, groups and permissions carry only their own Id, with no '@' part.
            if (v is ManagedProject)
                return "OnProject#" + ((ManagedProject) v).Id;
            if (v is VersionCollection)
            {
                // If no ManagedProject ancestor is found the '@' suffix is left out. TrySelectItem
                // then cannot reselect the item, because these kinds need the parent Id.
                var mp = SydaDor.IHierarchicalDataExtensions.FindAncestorOfType<ManagedProject>((VersionCollection) v);
                return "OnVersions" + (mp != null ? "@" + mp.Id : "");
            }
            if (v is SydaDor.Version)
            {
                var mp = SydaDor.IHierarchicalDataExtensions.FindAncestorOfType<ManagedProject>((SydaDor.Version) v);
                return "OnVersion#" + ((SydaDor.Version) v).Id + (mp != null ? "@" + mp.Id : "");
            }
            if (v is ActivityCollection)
            {
                var mp = SydaDor.IHierarchicalDataExtensions.FindAncestorOfType<ManagedProject>((ActivityCollection) v);
                return "OnActivities" + (mp != null ? "@" + mp.Id : "");
            }
            if (v is Activity)
            {
                var mp = SydaDor.IHierarchicalDataExtensions.FindAncestorOfType<ManagedProject>((Activity) v);
                return "OnActivity#" + ((Activity) v).Id + (mp != null ? "@" + mp.Id : "");
            }
            if (v is BatchCollection)
            {
                var mp = SydaDor.IHierarchicalDataExtensions.FindAncestorOfType<ManagedProject>((BatchCollection) v);
                return "OnBatches" + (mp != null ? "@" + mp.Id : "");
            }
            if (v is ManagedBatch)
            {
                var mp = SydaDor.IHierarchicalDataExtensions.FindAncestorOfType<ManagedProject>((ManagedBatch) v);
                return "OnBatch#" + ((ManagedBatch) v).Id + (mp != null ? "@" + mp.Id : "");
            }
            if (v is UserCollection)
                return "OnUsers";
            if (v is User)
                return "OnUser#" + ((User) v).Id;
            if (v is GroupCollection)
                return "OnGroups";
            if (v is Group)
                return "OnGroup#" + ((Group) v).Id;
            if (v is PermissionCollection)
                return "OnPermissions";
            if (v is Permission)
                return "OnPermission#" + ((Permission) v).Id;
            // Any type not listed above is reported as NoSelection.
            return "NoSelection";
        }
        /// <summary>
        /// Try select an item after a refresh or load for example
        /// </summary>
        public static void TrySelectItem(string selectedItem = null)
        {
            
            // Nothing can be selected without a loaded configuration, since every case below looks
            // data up in Configuration.
            if (CurrentService == null || CurrentService.CurrentConfiguration == null)
                return;

            if (ElementStateOperations.Persistency == null || ElementStateOperations.Persistency.state == null)
                return;

            // Even when selectedItem is passed in, the method returns here if the persisted
            // SelectionStatus is empty. The persisted value is parsed only when selectedItem is
            // null or empty.
            if (string.IsNullOrEmpty(ElementStateOperations.Persistency.state.SelectionStatus))
                return;
            string[] elements;
            // Splitting on '#' and then on '@' handles both shapes GetSelectedItem produces.
            // OnVersions@P gives the elements [OnVersions@P], so item is OnVersions and parentguid
            // is P. OnVersion#V@P gives [OnVersion, V@P], so item is OnVersion, guid is V and
            // parentguid is P.
            if (!string.IsNullOrEmpty(selectedItem))
                elements = selectedItem.Split('#');
            else
                elements = ElementStateOperations.Persistency.state.SelectionStatus.Split('#');
            string item = null;
            string guid = null;
            string parentguid = null;
            if (elements.Length != 0)
            {
                string[] strarr = elements[0].Split('@');
                if (strarr.Length != 0)
                {
                    item = strarr[0];
                    if (strarr.Length > 1)
                        parentguid = strarr[1];
                }
                // An '@' part in the second element overrides one found in the first.
                if (elements.Length > 1)
                {
                    strarr = elements[1].Split('@');
                    if (strarr.Length != 0)
                    {
                        guid = strarr[0];
                        if (strarr.Length > 1)
                            parentguid = strarr[1];
                    }
                }
            }
            // Guid.TryParse sets its out value to Guid.Empty when parsing fails, so a malformed Id
            // acts like a missing one and the checks below skip the selection.
            Guid id;
            Guid parentId = Guid.Empty;
            if (!string.IsNullOrEmpty(guid))
                Guid.TryParse(guid, out id);
            else
                id = Guid.Empty;
            if (!string.IsNullOrEmpty(parentguid))
                Guid.TryParse(parentguid, out parentId);
            else
                parentId = Guid.Empty;
            // Strings with no matching case, such as NoSelection, OnBatch or OnPermission, leave
            // the tree selection as it is. Kinds inside a project need the parent Id, and single
            // items need their own Id.
            switch (item)
            {
                case "OnActivities":
                    // FindProject returns null when the stored project no longer exists, and
                    // nothing is selected then.
                    if (parentId != Guid.Empty)
                        SelectData(Configuration.FindProject(parentId)?.Activities);
                    break;
                case "OnActivity":
                    // Activities and versions are found by their own Id inside the project named
                    // by the parent Id. A null result is ignored by SelectData.
                    if (parentId != Guid.Empty && id != Guid.Empty)
                        SelectData(Configuration.FindActivity(id, parentId));
                    break;
                case "OnBatches":
                    if (parentId != Guid.Empty)
                        SelectData(Configuration.FindProject(parentId)?.Batches);
                    break;
                case "OnGroup":
                    if (id != Guid.Empty)
                        SelectData(Configuration.FindGroup(id));
                    break;
                // Whole lists need no Id and are selected whenever their kind matches.
                case "OnGroups":
                    SelectData(Configuration.Groups);
                    break;
                case "OnPermissions":
                    SelectData(Configuration.Permissions);
                    break;
                case "OnProject":
                    if (id != Guid.Empty)
                        SelectData(Configuration.FindProject(id));
                    break;
                case "OnProjects":
                    SelectData(Configuration.ManagedProjects);
                    break;
                case "OnUser":
                    if (id != Guid.Empty)
                        SelectData(Configuration.FindUser(id));
                    break;
                case "OnUsers":
                    SelectData(Configuration.Users);
                    break;
                case "OnVersion":
                    if (parentId != Guid.Empty && id != Guid.Empty)
                        SelectData(Configuration.FindVersion(id, parentId));
                    break;
                case "OnVersions":
                    if (parentId != Guid.Empty)
                        SelectData(Configuration.FindProject(parentId)?.Versions);
                    break;
                case "OnDashboard":
                    SelectData(Configuration.Dashboard);
                    break;
            }
        }

        /// <summary>
        /// Initializes the tree.
        /// </summary>
        public static void InitTree()
        {
            // All projects are unlocked with true before the tree is bound. The tree then shows
            // the configuration's top-level children.
            ManagedProjectServiceFacade.LocalService.TryUnlockAllProjects(true);
            if (Tree != null)
                Tree.ItemsSource = Configuration.Children;
        }
        
        /// <summary>
        /// Automatic update.
        /// </summary>
        private static void AutoUpdate()
        {
            // A separate ProjectManager is loaded once from the repository folder with its own
            // AccessControl and serves as the fresh copy on each pass. The live Configuration is
            // captured in a local, so every pass updates the same object.
            var dir = Configuration.RepositoryPath;
            var accesscontrol = AccessControl.Load(dir);
            var configurations = ProjectManager.Load(dir, accesscontrol, false);
            var configuration = Configuration;
            // The body runs at least once and then again every 300 ms until the AutoResetEvent is
            // set. When WaitOne returns true, the loop ends and the event resets itself.
            do
            {
                // Each pass reloads the projects into the separate copy and merges them into the
                // live configuration. Projects gone from the repository leave the tree through
                // DeleteData, batches and counters are updated, and the view is refreshed with the
                // flag UpdateCounters returns. Logs and the users' network status are also
                // refreshed on every pass.
                configurations.LoadManagedProjects(true);

                configuration.ManagedProjects.Update(configurations.ManagedProjects, DeleteData);
                configuration.UpdateAllBatches(configurations.ManagedProjects);
                UpdateView(configuration.UpdateCounters(configurations.ManagedProjects));
                configuration.Logs.Update();
                configuration.Users.UpdateNetworkStatus();
            } while (false == _autoUpdate.WaitOne(300));
        }

        /// <summary>
        /// Stops the automatic update.
        /// </summary>
        private static void StopAutoUpdate()
        {
            // With no Update thread there is nothing to stop.
            if (_updateThread == null)
                return;
            
            // Setting the event ends the AutoUpdate loop at its next wait, at most 300 ms after
            // the current pass finishes.
            _autoUpdate.Set();
            // Join blocks the caller for up to UpdateTimeout (3000 ms), and a thread still running
            // after that is aborted. Clearing the field afterwards lets StartAutoUpdate create a
            // new thread.
            if (!_updateThread.Join(UpdateTimeout))
                _updateThread.Abort();
            _updateThread = null;
        }

        /// <summary>
        /// Kills the automatic update.
        /// </summary>
        public static void KillAutoUpdate()
        {
            // StopAutoUpdate can block for up to 3000 ms, so it runs on its own STA thread named
            // KillUpdate. This method returns right away, without waiting for the stop to finish.
            Thread thread = new Thread(StopAutoUpdate)
            {
                Name = "KillUpdate"
            };
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
        }

        /// <summary>
        /// Starts the automatic update.
        /// </summary>
        public static void StartAutoUpdate()
        {
            // Only one Update thread is kept, so a call made while _updateThread is set does
            // nothing.
            if (_updateThread != null)
                return;

            _updateThread = new Thread(AutoUpdate) {Name = "Update"};
            _updateThread.SetApartmentState(ApartmentState.STA);
            // The event is reset before the thread starts. Otherwise a signal left over from an
            // earlier stop, for example one no waiting loop consumed, would end the new loop after
            // its first pass.
            _autoUpdate.Reset();
            _updateThread.Start();
        }

        /// <summary>
        /// Gets the icon images for the users.
        /// </summary>
        public static ObservableCollection<BitmapImage> UserIcons
        {
            get
            {
                // A new collection is built on every read. The application resource UserSmallImage
                // comes first when it is found, followed by one BitmapImage for every .png in the
                // Icons\Users folder of the data directory. If that folder does not exist, only
                // the resource image is returned.
                string iconsPath = Path.Combine(SystemVariables.GetDataDir(), "Icons", "Users");
                var userIconList = new ObservableCollection<BitmapImage>();
                var bimg = Application.Current.TryFindResource("UserSmallImage") as BitmapImage;
                if (bimg != null)
                    userIconList.Add(bimg);
                if (iconsPath == null || !Directory.Exists(iconsPath))
                    return userIconList;

                // Images are built from full file paths, so their UriSource is absolute.
                // SetUserIcon keeps a name only for absolute sources, and GetUserIcon compares
                // LocalPath values, so both work with these file icons.
                foreach (var files in Directory.EnumerateFiles(iconsPath, "*.png"))
                    userIconList.Add(new BitmapImage(new Uri(files)));
                return userIconList;
            }
        }

        /// <summary>
        /// Gets the icon images for the groups.
        /// </summary>
        public static ObservableCollection<BitmapImage> GroupIcons
        {
            get
            {
                // Same as UserIcons, using the GroupSmallImage resource and the Icons\Groups
                // folder.
                var iconsPath = Path.Combine(SystemVariables.GetDataDir(), "Icons", "Groups");
                var groupIconList = new ObservableCollection<BitmapImage>();
                var bimg = Application.Current.TryFindResource("GroupSmallImage") as BitmapImage;
                if (bimg != null)
                    groupIconList.Add(bimg);
                if (iconsPath == null || !Directory.Exists(iconsPath))
                    return groupIconList;

                foreach (var files in Directory.EnumerateFiles(iconsPath, "*.png"))
                    groupIconList.Add(new BitmapImage(new Uri(files)));
                return groupIconList;
            }
        }

        /// <summary>
        /// If this return true, a process lock the project manager (XML files) avoid exiting the application
        /// </summary>
        /// <returns>bool</returns>
        internal static bool HasChangesInConfiguration()
        {
            // Checks the live configuration. A missing configuration counts as unchanged.
            return HasChangesInConfiguration(Configuration);
        }

        /// <summary>
        /// If this return true, a process lock the project manager (XML files) avoid exiting the application
        /// </summary>
        /// <param name="projectManager">project manager</param>
        /// <returns>bool</returns>
        internal static bool HasChangesInConfiguration(ProjectManager projectManager)
        {
            if (projectManager == null)
            {
                return false;
            }

            // Collection-level changes are checked first, then each user, group and permission,
            // and the first change found returns true. Managed projects are not inspected here;
            // CanClose covers the current project.
            if (projectManager.Users.HasChanges() || projectManager.Groups.HasChanges() ||
                projectManager.Permissions.HasChanges())
                return true;

            if (projectManager.Users.Any(u => u.HasChanges())) return true;
            if (projectManager.Groups.Any(g => g.HasChanges())) return true;
            if (projectManager.Permissions.Any(p => p.HasChanges())) return true;

            return false;
        }

        /// <summary>
        /// Try saving a project in local.
        /// </summary>
        public static bool SaveCurrentManagedProject(bool update = true)
        {
            // There is nothing to ask when the selection lies outside any project or its project
            // has no changes, and this counts as success.
            if (CurrentManagedProject == null || !CurrentManagedProject.HasChanges())
                return true;
            var result = CMessageBox.Show(
                string.Format(LocalizeDictionary.GetString("SaveProjectChanges"), CurrentManagedProject.DisplayName),
                LocalizeDictionary.GetString("SaveProjectTitle"), eMessageBoxButton.YesNoCancel, eMessageBoxImage.Error,
                eMessageBoxResult.None);            

            // Yes saves the project through Configuration. No with update set reloads all managed
            // projects from the repository and discards the edits, while No with update false
            // keeps the edits in memory. Only Cancel returns false, which ChangeSelection treats
            // as a request to stay on the old item.
            if (result == eMessageBoxResult.Yes)
                Configuration.SaveProject(CurrentManagedProject);
            else if (result == eMessageBoxResult.No && update)
                // Reload the project from repos...
                Configuration.LoadManagedProjects(true);
            else if(result == eMessageBoxResult.Cancel)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Save a project in local.
        /// </summary>
        public static void SaveProject()
        {
            // Delegates to the current ProjectManagerService, as SaveConfiguration does below.
            CurrentService.SaveProject();
        }

        /// <summary>
        /// Save configuration.
        /// </summary>
        public static void SaveConfiguration()
        {
            CurrentService.SaveConfiguration();
        }

        #region Service Control
        /// <summary>
        /// Determines whether this instance can close.
        /// </summary>
        /// <returns></returns>
        public static bool CanClose()
        {
            // Only unsaved changes in the project that owns the current selection block closing.
            // Users, groups and permissions are checked separately by HasChangesInConfiguration.
            return (CurrentManagedProject == null || !CurrentManagedProject.HasChanges());
        }
        /// <summary>
        /// Gets or sets the service names.
        /// </summary>
        /// <value>
        /// The service names.
        /// </value>
        public static string ServiceNames { get { return _serviceNames; } set { _serviceNames = value; InitServices(); } }
        /// <summary>
        /// Backing value for ServiceNames: a comma-separated list of service names or display
        /// names. Assigning ServiceNames rebuilds ServiceList from it.
        /// </summary>
        private static string _serviceNames;
        private static void InitServices()
        {
            // A null or empty list returns without touching ServiceList, so the earlier
            // controllers stay in place.
            if (String.IsNullOrEmpty(_serviceNames))
                return;
            List<ServiceController> list = new List<ServiceController>();            
            ServiceController[] installedServices = ServiceController.GetServices();
            // Each entry is trimmed, so "Alpha, Beta" yields Alpha and Beta. An entry must match
            // an installed service by ServiceName or DisplayName or it is skipped, and a
            // controller that cannot be created is dropped without a message.
            foreach (string serviceName in ServiceNames.Split(','))
            {
                string name = serviceName.Trim();
                if(installedServices.FirstOrDefault(s=> s.ServiceName == name || s.DisplayName == name) == null)
                    continue;
                try
                {
                    ServiceController controller = new ServiceController(name);
                    list.Add(controller);
                }
                catch
                {
                    //ignored
                }                
            }
            // ServiceList is replaced as a whole, in the order the names were given.
            ServiceList = list.ToArray();
        }
        /// <summary>
        /// Gets the service list.
        /// </summary>
        /// <value>
        /// The service list.
        /// </value>
        public static ServiceController[] ServiceList { get; private set; }

        /// <summary>
        /// Determines whether this instance [can start service].
        /// </summary>
        /// <returns></returns>
        public static bool CanStartService()
        {
            // Counts services that report CanStop false after a fresh Refresh, which includes
            // stopped services, and one is enough to return true. A null ServiceList counts as
            // empty and gives false.
            int i = 0;
            foreach (ServiceController controller in ServiceList ?? new ServiceController[0])
            {
                if (controller != null)
                {
                    controller.Refresh();
                    if (!controller.CanStop)
                        i++;
                }
                
            }
            return i > 0;
        }
        /// <summary>
        /// Determines whether this instance [can stop service].
        /// </summary>
        /// <returns></returns>
        public static bool CanStopService()
        {
            // Mirrors CanStartService: true when at least one listed service can be stopped. With
            // a mix of running and stopped services, both methods return true.
            int i = 0;
            foreach (ServiceController controller in ServiceList ?? new ServiceController[0])
            {
                if (controller != null)
                {
                    controller.Refresh();
                    if (controller.CanStop)
                        i++;
                }

            }
            return i > 0;
        }
        
        /// <summary>
        /// Starts the service.
        /// </summary>
        /// <param name="dispatcher">The dispatcher.</param>
        public static void StartService(Dispatcher dispatcher)
        {
            // Re-entry guard: while a start or stop is running, further calls return without doing
            // anything.
            if (_onWork)
                return;
            _onWork = true;
            // ServiceTimeOut is read at call time, so the default of 15000 gives each service up
            // to 15 seconds.
            TimeSpan timeOut = TimeSpan.FromMilliseconds(ServiceTimeOut);
            IdrsProgressWindow.Show(LocalizeDictionary.GetString("StartService"), LocalizeDictionary.GetString("Starting"), null, null, 100, false, false);
            
            var task = new Task(() =>
            {
                // Services are handled one after another: each stopped service is started and
                // waited on before the next. WaitForStatus throws when the timeout passes, which
                // faults the task and skips the remaining services.
                foreach (ServiceController controller in ServiceList)
                {
                    if (controller != null)
                    {
                        if (controller.Status == ServiceControllerStatus.Stopped)
                        {
                            controller.Start();
                            controller.WaitForStatus(ServiceControllerStatus.Running, timeOut);
                        }
                    }
                }
            });
            // Runs only when the task faulted, since it excludes completion and cancellation. On
            // the dispatcher thread it clears _onWork, closes the progress window, then rethrows
            // the task's AggregateException inside the dispatcher call.
            task.ContinueWith(t =>
            {
                dispatcher.Invoke((() =>
                {
                    _onWork = false;
                    IdrsProgressWindow.Close();
                    throw t.Exception;
                }));

            }, TaskContinuationOptions.AttachedToParent | TaskContinuationOptions.NotOnRanToCompletion | TaskContinuationOptions.NotOnCanceled);
            // Runs only when the task ran to completion. It clears _onWork and closes the progress
            // window on the dispatcher thread, which allows the next start or stop.
            task.ContinueWith(t =>
            {
                dispatcher.Invoke((() =>
                {
                    _onWork = false;
                    IdrsProgressWindow.Close();
                }));

            }, TaskContinuationOptions.AttachedToParent | TaskContinuationOptions.NotOnFaulted | TaskContinuationOptions.NotOnCanceled);
            // The task is created unstarted so both continuations are attached first. StartService
            // returns while the services are still starting.
            task.Start();            
        }
        /// <summary>
        /// Stops the service.
        /// </summary>
        /// <param name="dispatcher">The dispatcher.</param>
        public static void StopService(Dispatcher dispatcher)
        {            
            if (_onWork)
                return;
            _onWork = true;
            TimeSpan timeOut = TimeSpan.FromMilliseconds(ServiceTimeOut);
            // Same flow as StartService, but for services that report CanStop: each is stopped and
            // waited on until it is Stopped or the timeout passes.
            IdrsProgressWindow.Show(LocalizeDictionary.GetString("StartService"), LocalizeDictionary.GetString("Stopping"), null, null, 100, false, false);

            var task = new Task(() =>
            {
                foreach (ServiceController controller in ServiceList)
                {
                    if (controller != null)
                    {
                        // Services that do not accept a stop request are skipped without error.
                        if (controller.CanStop)
                        {
                            controller.Stop();
                            controller.WaitForStatus(ServiceControllerStatus.Stopped, timeOut);
                        }
                    }
                }
            });
            // Faulted path: resets _onWork and closes the window on the dispatcher thread, then
            // rethrows the AggregateException there.
            task.ContinueWith(t =>
            {
                dispatcher.Invoke((() =>
                {
                    _onWork = false;
                    IdrsProgressWindow.Close();
                    throw t.Exception;
                }));
            }, TaskContinuationOptions.AttachedToParent | TaskContinuationOptions.NotOnRanToCompletion | TaskContinuationOptions.NotOnCanceled);
            // Success path: resets _onWork and closes the window on the dispatcher thread.
            task.ContinueWith(t =>
            {
                dispatcher.Invoke((() =>
                {
                    _onWork = false;
                    IdrsProgressWindow.Close();
                }));

            }, TaskContinuationOptions.AttachedToParent | TaskContinuationOptions.NotOnFaulted | TaskContinuationOptions.NotOnCanceled);
            task.Start();
        }
        #endregion Service Control

        /// <summary>
        /// Sets the user icon.
        /// </summary>
        /// <param name="icon">The icon.</param>
        public static void SetUserIcon(BitmapImage icon)
        {
            // Applies the icon to the selection when it is a User. For any other selection the
            // cast yields null, which the overload below ignores.
            SetUserIcon(icon, SelectedData as User);
        }

        /// <summary>
        /// Sets the user icon.
        /// </summary>
        /// <param name="icon">The icon.</param>
        /// <param name="user">The user.</param>
        public static void SetUserIcon(BitmapImage icon, User user)
        {
            if (icon == null || user == null)
                return;
            // For a file icon only the file name without its extension is stored, so
            // .../Icons/Users/blue.png becomes blue. A relative UriSource clears IconPath instead.
            if (icon.UriSource.IsAbsoluteUri)
            {
                var path = icon.UriSource.LocalPath;
                if (!string.IsNullOrEmpty(path))
                    user.IconPath = Path.GetFileNameWithoutExtension(path);
            }
            else
            {
                user.IconPath = null;
            }
        }

        /// <summary>
        /// Sets the group icon.
        /// </summary>
        /// <param name="icon">The icon.</param>
        public static void SetGroupIcon(BitmapImage icon)
        {
            // Group version of SetUserIcon(icon): it acts only when the selection is a Group.
            SetGroupIcon(icon, SelectedData as Group);
        }

        /// <summary>
        /// Sets the group icon.
        /// </summary>
        /// <param name="icon">The icon.</param>
        /// <param name="group">The group.</param>
        public static void SetGroupIcon(BitmapImage icon, Group group)
        {
            if (icon == null || group == null)
                return;
            // Same rule as for users: an absolute source stores its file name without extension,
            // and a relative one clears IconPath.
            if (icon.UriSource.IsAbsoluteUri)
            {
                var path = icon.UriSource.LocalPath;
                if (!string.IsNullOrEmpty(path))
                    group.IconPath = Path.GetFileNameWithoutExtension(path);
            }
            else
            {
                group.IconPath = null;
            }
        }

        /// <summary>
        /// Determines whether this instance [can add element].
        /// </summary>
        /// <returns></returns>
        public static bool CanAddElement()
        {
            // Adding is offered only on the user, group and permission lists, and never while the
            // selected item reports an error.
            if ((SelectedData != null) && !SelectedData.HasError)
            {
                if ((SelectedData is GroupCollection) || (SelectedData is PermissionCollection) ||
                    (SelectedData is UserCollection))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Add an element.
        /// </summary>
        public static void AddElement()
        {
            // Needs a selection and a tree. For types other than the three lists nothing is added,
            // but the configuration is still saved at the end.
            if ((SelectedData != null) && (Tree != null))
            {
                if (SelectedData is PermissionCollection)
                    AddPermission();
                else if (SelectedData is UserCollection)
                {
                    // The new user is created in the configuration as a Guest with an empty name
                    // and no memberships, then the dialog opens in creation mode. The user is
                    // selected in the tree only when the dialog returns true.
                    User newUser = Configuration.AddUser(null, "", UserStatus.Guest, new ObservableCollection<Guid>());
                    if (UserViewCustom.ShowDialog(newUser, true))
                        Tree.SelectItem(newUser);
                }
                else if (SelectedData is GroupCollection)
                {
                    // A new group starts with the localized default description and no members.
                    // ResetAuthorizeGroups runs whatever the dialog returns.
                    Group newGroup = Configuration.AddGroup(null, LocalizeDictionary.GetString("GroupDescription"), new ObservableCollection<Guid>());
                    if (GroupViewCustom.ShowDialog(newGroup, true))
                        Tree.SelectItem(newGroup);
                    Configuration.ResetAuthorizeGroups();
                }
                // Saves after every branch, including the permission dialog.
                SaveConfiguration();
            }
        }
        /// <summary>
        /// Determines whether this instance [can edit element].
        /// </summary>
        /// <returns></returns>
        public static bool CanEditElement()
        {
            // Editing from a list depends on the row picked in that list's overview, not on the
            // tree selection alone.
            if (SelectedData is UserCollection)
            {
                if (UsersOverView.SelectedUser != null)
                    return true;
            }
            else if (SelectedData is GroupCollection)
            {
                if (GroupsOverView.SelectedGroup != null)
                    return true;
            }
            else if (SelectedData is ManagedProjectCollection && ProjectsOverView.SelectedProject != null)
                return true;
            return false;
        }
        /// <summary>
        /// Called when [edit element].
        /// </summary>
        public static void OnEditElement()
        {
            if (SelectedData is UserCollection)
            {
                // Users and groups open their dialog in edit mode (false), and the dialog result
                // is not used.
                User user = UsersOverView.SelectedUser;
                if (user == null)
                    return;
                UserViewCustom.ShowDialog(user, false);
            }
            else if (SelectedData is GroupCollection)
            {
                Group group = GroupsOverView.SelectedGroup;
                if (group == null)
                    return;
                GroupViewCustom.ShowDialog(group, false);
            }
            else if (SelectedData is ManagedProjectCollection)
            {
                UserControl userControl = new ProjectViewCustom(ProjectsOverView.SelectedProject);
                // Production repositories get a fixed 550×320 dialog. Other repository types get a
                // smaller, resizable one with a 400×200 minimum.
                if (ManagedProjectServiceFacade.ReposType == ReposType.Production)
                {
                    new ContentDialog(userControl, ProjectsOverView.SelectedProject.DisplayName, ScrollBarVisibility.Disabled,
                            ScrollBarVisibility.Disabled, false, true, false, false, null, true)
                        {
                            Owner = Application.Current.MainWindow,
                            Width = 550,
                            Height = 320,
                            ResizeMode = ResizeMode.NoResize
                        }.ShowDialog();
                }
                else
                {
                    new ContentDialog(userControl, ProjectsOverView.SelectedProject.DisplayName,
                                ScrollBarVisibility.Disabled,
                                ScrollBarVisibility.Disabled, false, true, false, 
                                false, null, true)
                    {
                        Owner = Application.Current.MainWindow,
                        Width = 400,
                        Height = 200,
                        MinHeight = 200,
                        MinWidth = 400,
                        ResizeMode = ResizeMode.CanResizeWithGrip
                    }.ShowDialog();
                }

            }
            else if (SelectedData is Dashboard)
            {
                // On the dashboard, the batch picked in DashboardView is shown in a borderless
                // 600×300 dialog.
                UserControl bvc = new BatchViewCustomItem(DashboardView.SelectedBatch);
                new ContentDialog(bvc, DashboardView.SelectedBatch.DisplayName, ScrollBarVisibility.Auto,
                    ScrollBarVisibility.Auto, false, true, 
                    false, false, null, true)
                {
                    Owner = Application.Current.MainWindow,
                    WindowStyle = WindowStyle.None,
                    ResizeMode = ResizeMode.NoResize,
                    Width = 600,
                    Height = 300
                }.ShowDialog();
            }
        }
        /// <summary>
        /// Determines whether this instance can delete an element.
        /// </summary>
        /// <returns></returns>
        public static bool CanDeleteElement()
        {
            // Nothing can be deleted while the selected item reports an error. The else-if chain
            // tests one branch per selected type, and a type no branch accepts returns false, as
            // does a Dashboard with no picked batch. On the group list, the group whose Id equals
            // the signed-in user's Membership is also protected.
            if (SelectedData != null && !SelectedData.HasError)
            {
                if (SelectedData is Dashboard && DashboardView.SelectedBatch != null)
                {
                    if (CanDeleteBatch(DashboardView.SelectedBatch))
                        return true;
                }
                else if (SelectedData is User)
                {
                    // Administrators and the signed-in user cannot be deleted.
                    if ((SelectedData as User).IsAdmin || SelectedData as User == ProjectManager.CurrentUser)
                        return false;
                    return true;
                }
                
                else if (SelectedData is ManagedBatch)
                {
                    // Batches can be deleted only when CheckedIn.
                    if ((SelectedData as ManagedBatch).CheckedIn)
                        return true;
                }
                else if (SelectedData is Group)
                {
                    // A group named in any activity's AuthorizedGroupRefs, in any project, cannot
                    // be deleted. Otherwise any group except the supervisors group can.
                    var data = Configuration.ManagedProjects.SelectMany(p => p.Activities)
                        .FirstOrDefault(a => a.AuthorizedGroupRefs.Contains(((Group) SelectedData).Id));

                    if (data != null)
                        return false;

                    if (!((Group) SelectedData).IsSupervisors)
                        return true;
                }
                else if (SelectedData is ManagedProject)
                    return (ManagedProjectServiceFacade.ManagedProject != null);
                else if (SelectedData is UserCollection && UsersOverView.SelectedUser != null &&
                    !UsersOverView.SelectedUser.IsAdmin && UsersOverView.SelectedUser != ProjectManager.CurrentUser)
                    return true;
                else if (SelectedData is GroupCollection && GroupsOverView.SelectedGroup != null &&
                         !GroupsOverView.SelectedGroup.IsSupervisors &&
                         ProjectManager.CurrentUser.Membership != GroupsOverView.SelectedGroup.Id)
                    return true;
                else if (SelectedData is ManagedProjectCollection && ProjectsOverView.SelectedProject != null)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Deletes a project on a task. The task from ProjectDelete starts only at the end, after
        /// both continuations are attached, the project is locked, the cancellable progress window
        /// is shown and auto-update is stopped. If LockProject fails, the method returns silently
        /// and the task never starts.
        /// </summary>
        private static void DeleteManagedProject(ManagedProject managedProject)
        {
            var task = ManagedProjectServiceFacade.ProjectDelete(managedProject.Id);
            // Faulted path: auto-update is restarted and the window closed before the
            // AggregateException is rethrown from the continuation.
            task.ContinueWith(t =>
            {
                StartAutoUpdate();
                IdrsProgressWindow.Close();
                throw t.Exception;
            }, TaskContinuationOptions.AttachedToParent | TaskContinuationOptions.NotOnRanToCompletion |
               TaskContinuationOptions.NotOnCanceled);
            // Success path: the project leaves the tree before auto-update restarts. These
            // continuations run on the task scheduler, not through the dispatcher.
            task.ContinueWith(t =>
            {
                DeleteData(managedProject);
                StartAutoUpdate();
                IdrsProgressWindow.Close();
            }, TaskContinuationOptions.AttachedToParent | TaskContinuationOptions.NotOnFaulted |
               TaskContinuationOptions.NotOnCanceled);
            if (!ManagedProjectServiceFacade.LockProject(managedProject.Id, managedProject.Name))
                return;
            // InitCancel is called before the window offers its cancel action, which calls
            // CancelProjectDelete.
            ManagedProjectServiceFacade.InitCancel();
            IdrsProgressWindow.Show(LocalizeDictionary.GetString("ProjectDelete"), LocalizeDictionary.GetString("DeletingDot"),()=>
            {
                ManagedProjectServiceFacade.CancelProjectDelete();
            },null, 100, true, false);
            // Auto-update is stopped before the deletion starts, blocking for up to 3000 ms, so
            // the background merge does not run during it. Both continuations start it again.
            StopAutoUpdate();
            task.Start();
                      
        }
        /// <summary>
        /// Deletes a batch by marking it Outdated and sending that state through UpdateManagedBatch
        /// on a task. ContentState changes before the lock is tried, so it stays Outdated in memory
        /// even when locking fails.
        /// </summary>
        private static void DeleteManagedBatch(ManagedBatch managedBatch)
        {
            managedBatch.ContentState = ContentState.Outdated;
            var task = new Task(() => ManagedProjectServiceFacade.UpdateManagedBatch(managedBatch));
            task.ContinueWith(t =>
            {
                IdrsProgressWindow.Close();
                throw t.Exception;
            }, TaskContinuationOptions.AttachedToParent | TaskContinuationOptions.NotOnRanToCompletion |
               TaskContinuationOptions.NotOnCanceled);
            task.ContinueWith(t =>
            {
                // The parent is read before DeleteData removes the batch, then told that its
                // Children changed so views of the batch list refresh.
                BatchCollection parent = managedBatch.Parent as BatchCollection;
                DeleteData(managedBatch);
                parent.SendPropertyChanged("Children");
                IdrsProgressWindow.Close();
            }, TaskContinuationOptions.AttachedToParent | TaskContinuationOptions.NotOnFaulted |
               TaskContinuationOptions.NotOnCanceled);
            ManagedProjectServiceFacade.InitCancel();
            IdrsProgressWindow.Show(LocalizeDictionary.GetString("BatchDelete"), LocalizeDictionary.GetString("DeletingDot"),()=>
            {
                ManagedProjectServiceFacade.CancelBatchDelete();
            },null, 100, true, false);
            // The progress window is already showing when locking fails. It is closed before the
            // exception is thrown.
            if (!ManagedProjectServiceFacade.TryLockBatch(managedBatch))
            {
                IdrsProgressWindow.Close();
                throw new Exception(string.Format(LocalizeDictionary.GetString("UnableLockBatch"), managedBatch.DisplayName));
            }
            task.Start(); 
        }
        /// <summary>
        /// Delete an element.
        /// </summary>
        public static void DeleteElement()
        {
            // Every branch needs both a selection and the tree.
            if (SelectedData == null || Tree == null)
                return;
            if (SelectedData is Dashboard)
            {
                // Deletion on the dashboard acts on the batch picked in the dashboard view.
                // DeleteBatch does the locking and shows its own errors.
                var batch = DashboardView.SelectedBatch;
                if (CMessageBox.Show(LocalizeDictionary.GetString("Delete") + " " + batch.DisplayName + "?",
                    LocalizeDictionary.GetString("ConfirmDeleteTitle"),
                    eMessageBoxButton.YesNo,eMessageBoxImage.Question, eMessageBoxResult.None) != eMessageBoxResult.Yes)
                {
                    return;
                }

                DeleteBatch(batch);
            }
            else if (SelectedData is UserCollection)
            {
                // From the user list only the overview's picked user is deleted, and only if it is
                // neither an administrator nor the signed-in user. Those two cases get an
                // information message instead.
                User selected = UsersOverView.SelectedUser;
                if ((selected != null) && !selected.IsAdmin && ProjectManager.CurrentUser != selected)
                {
                    if (CMessageBox.Show(LocalizeDictionary.GetString("Delete") + " " + selected.DisplayName + "?",
                        LocalizeDictionary.GetString("ConfirmDeleteTitle"),
                        eMessageBoxButton.YesNo,eMessageBoxImage.Question, eMessageBoxResult.None) != eMessageBoxResult.Yes)
                    {
                        return;
                    }
                    // The list is reselected after RemoveItem so the tree stays on the user list,
                    // and the overview's selection is cleared.
                    var tmp = SelectedData;
                    Tree.RemoveItem(UsersOverView.SelectedUser);
                    Tree.SelectItem(tmp);
                    UsersOverView.SelectedUser = null;
                }
                else if ((selected != null) && selected.IsAdmin && ProjectManager.CurrentUser != selected)
                {
                    CMessageBox.Show(LocalizeDictionary.GetString("SysAdminDeleteError"), LocalizeDictionary.GetString("Info"),
                        eMessageBoxButton.Ok,eMessageBoxImage.Information, eMessageBoxResult.None);
                }
                else if ((selected != null) && (selected == ProjectManager.CurrentUser))
                {
                    CMessageBox.Show(LocalizeDictionary.GetString("CurrentUserDeleteError"), LocalizeDictionary.GetString("Info"),
                        eMessageBoxButton.Ok, eMessageBoxImage.Information,eMessageBoxResult.None);
                }
            }
            else if (SelectedData is GroupCollection)
            {
                Group selected = GroupsOverView.SelectedGroup;
                if ((selected != null) && !selected.IsSupervisors)
                {
                    // A group with members gets a prompt that also states the member count. An
                    // empty group gets the plain prompt.
                    int memberCount = selected.Members.Count();
                    if (memberCount == 0)
                    {
                        if (CMessageBox.Show(LocalizeDictionary.GetString("Delete") + " " + selected.DisplayName + "?",
                            LocalizeDictionary.GetString("ConfirmDeleteTitle"),
                            eMessageBoxButton.YesNo, eMessageBoxImage.Question, eMessageBoxResult.None) !=
                            eMessageBoxResult.Yes)
                        {
                            return;
                        }
                    }
                    else if (CMessageBox.Show(LocalizeDictionary.GetString("Delete") + " " + selected.DisplayName + " ?\n" +
                        string.Format(LocalizeDictionary.GetString("GroupContainsUsersError"), memberCount),
                        LocalizeDictionary.GetString("ConfirmDeleteTitle"), 
                        eMessageBoxButton.YesNo,eMessageBoxImage.Question, eMessageBoxResult.None) != eMessageBoxResult.Yes)
                    {
                        return;
                    }
                    var tmp = SelectedData;
                    Tree.RemoveItem(GroupsOverView.SelectedGroup);
                    Tree.SelectItem(tmp);
                    GroupsOverView.SelectedGroup = null;
                }
                else if ((selected != null) && selected.IsSupervisors)
                {
                    CMessageBox.Show(LocalizeDictionary.GetString("SupervisorReadOnlyMessage"),LocalizeDictionary.GetString("Info"),
                        eMessageBoxButton.Ok,eMessageBoxImage.Information,eMessageBoxResult.None);
                }
            }
            else if (SelectedData is ManagedProjectCollection)
            {
                // From the project list, the overview's picked project is deleted without the
                // TryLockProject step used for tree items below; DeleteManagedProject still locks
                // it through LockProject. The list is reselected at once while the deletion runs.
                ManagedProject selected = ProjectsOverView.SelectedProject;
                if (selected == null)
                    return;
                if (CMessageBox.Show(LocalizeDictionary.GetString("Delete") + " " + selected.DisplayName + "?",
                        LocalizeDictionary.GetString("ConfirmDeleteTitle"),
                        eMessageBoxButton.YesNo, eMessageBoxImage.Question, eMessageBoxResult.None) != eMessageBoxResult.Yes)
                {
                    return;
                }
                var tmp = SelectedData;
                DeleteManagedProject(selected);
                Tree.SelectItem(tmp);
            }
            else
            {
                // The remaining types are tree items themselves. Batches and projects are deleted
                // through the facade, and groups and users through the tree's RemoveSelectedItems.
                if (CMessageBox.Show(LocalizeDictionary.GetString("Delete") + " " + SelectedData.DisplayName + "?",
                    LocalizeDictionary.GetString("ConfirmDeleteTitle"),
                    eMessageBoxButton.YesNo, eMessageBoxImage.Error, eMessageBoxResult.None) != eMessageBoxResult.Yes)
                {
                    return;
                }
                if (SelectedData is ManagedBatch)
                    DeleteManagedBatch(SelectedData as ManagedBatch);
                else if (SelectedData is ManagedProject)
                {
                    ManagedProject selected = SelectedData as ManagedProject;
                    // A project deleted from the tree is first locked with TryLockProject, and a
                    // failure is reported. DeleteManagedProject then calls LockProject as well.
                    if (ManagedProjectServiceFacade.TryLockProject(selected, true))
                        DeleteManagedProject(selected);
                    else
                    {
                        CMessageBox.Show(string.Format(LocalizeDictionary.GetString("UnableLockProject"), selected.DisplayName),
                            LocalizeDictionary.GetString("Error"), eMessageBoxButton.Ok, eMessageBoxImage.Error,eMessageBoxResult.None);
                    }
                }
                else if (SelectedData is Group)
                    Tree.RemoveSelectedItems();
                else if (SelectedData is User)
                {
                    Tree.RemoveSelectedItems();
                }
            }

            // Reached after every branch that did not return on a declined prompt, including the
            // information-message cases.
            SaveConfiguration();
        }
        /// <summary>
        /// Determines whether this instance [can next activity] the specified current.
        /// </summary>
        /// <param name="current">The current.</param>
        /// <returns></returns>
        public static bool CanNextActivity(ManagedBatch current)
        {
            // A batch without a parent is treated as no batch. Moving on is offered only when the
            // current activity is Outdated and the facade can lock the batch.
            if ((current == null) || (current.Parent == null))
                return false;
            return ((current.CurrentActivityStatus == ActivityStatus.Outdated) &&
                   ManagedProjectServiceFacade.CanLockBatch(current.Id));
        }
        /// <summary>
        /// Next the activity.
        /// </summary>
        /// <param name="current">The current.</param>
        public static void NextActivity(ManagedBatch current)
        {
            if ((current == null) || (current.Parent == null))
            {
                CMessageBox.Show(LocalizeDictionary.GetString("NoBatchError"), LocalizeDictionary.GetString("Error"),
                    eMessageBoxButton.Ok, eMessageBoxImage.Error,eMessageBoxResult.None);
                return;
            }
            // The batch is locked, its activity is set to Current for the signed-in user with an
            // empty text and true, and the batch is unlocked with false. A failed unlock is only
            // reported, and the activity change stays.
            if (!ManagedProjectServiceFacade.TryLockBatch(current))
            {
                CMessageBox.Show(string.Format(LocalizeDictionary.GetString("UnableLockBatch"), current.DisplayName),
                    LocalizeDictionary.GetString("Error"), eMessageBoxButton.Ok, eMessageBoxImage.Error,eMessageBoxResult.None);
                return;
            }
            ManagedProjectServiceFacade.UpdateActivity(current, ActivityStatus.Current, ProjectManager.CurrentUser.Id,
                "", true);
            if (!ManagedProjectServiceFacade.TryUnlockBatch(current, false))
                CMessageBox.Show(string.Format(LocalizeDictionary.GetString("UnableUnlockBatch"), current.DisplayName),
                    LocalizeDictionary.GetString("Error"), eMessageBoxButton.Ok, eMessageBoxImage.Error,eMessageBoxResult.None);
        }
        /// <summary>
        /// Determines whether this instance [can restart activity] the specified current.
        /// </summary>
        /// <param name="current">The current.</param>
        /// <returns></returns>
        public static bool CanRestartActivity(ManagedBatch current)
        {
            // Restart is offered for any status except Current, provided the batch can be locked.
            if ((current == null) || (current.Parent == null))
                return false;
            return (current.CurrentActivityStatus != ActivityStatus.Current) &&
                   ManagedProjectServiceFacade.CanLockBatch(current.Id);
        }
        /// <summary>
        /// Restart the activity.
        /// </summary>
        /// <param name="current">The current.</param>
        public static void RestartActivity(ManagedBatch current)
        {
            if ((current == null) || (current.Parent == null))
            {
                CMessageBox.Show(LocalizeDictionary.GetString("NoBatchError"), LocalizeDictionary.GetString("Error"),
                    eMessageBoxButton.Ok, eMessageBoxImage.Error,eMessageBoxResult.None);
                return;
            }
            if (!ManagedProjectServiceFacade.TryLockBatch(current))
            {
                CMessageBox.Show(string.Format(LocalizeDictionary.GetString("UnableLockBatch"), current.DisplayName),
                    LocalizeDictionary.GetString("Error"), eMessageBoxButton.Ok, eMessageBoxImage.Error,eMessageBoxResult.None);
                return;
            }
            // Same lock, update and unlock sequence as NextActivity, except that UpdateActivity
            // gets false as its last argument.
            ManagedProjectServiceFacade.UpdateActivity(current, ActivityStatus.Current, ProjectManager.CurrentUser.Id,
                "", false);
            if (!ManagedProjectServiceFacade.TryUnlockBatch(current, false))
                CMessageBox.Show(string.Format(LocalizeDictionary.GetString("UnableUnlockBatch"), current.DisplayName),
                    LocalizeDictionary.GetString("Error"), eMessageBoxButton.Ok, eMessageBoxImage.Error,eMessageBoxResult.None);
        }

        /// <summary>
        /// Determines whether this instance [can unlock batch] the specified current.
        /// </summary>
        /// <param name="current">The current.</param>
        /// <returns></returns>
        public static bool CanUnlockBatch(ManagedBatch current)
        {
            if ((current == null) || (current.Parent == null))
                return false;
            return ManagedProjectServiceFacade.CanUnlockBatch(current.Id);
        }
        /// <summary>
        /// Determines whether this instance [can delete batch] the specified current.
        /// </summary>
        /// <param name="current">The current.</param>
        /// <returns></returns>
        public static bool CanDeleteBatch(ManagedBatch current)
        {
            if ((current == null) || (current.Parent == null))
                return false;
            // A batch owned by another user cannot be deleted, while one with no owner can.
            if (current.Owner != null && current.Owner != ProjectManager.CurrentUser)
                return false;
            return ManagedProjectServiceFacade.CanLockBatch(current.Id);
        }
        /// <summary>
        /// Deletes the batch.
        /// </summary>
        /// <param name="current">The current.</param>
        public static void DeleteBatch(ManagedBatch current)
        {
            if ((current == null) || (current.Parent == null))
            {
                CMessageBox.Show(LocalizeDictionary.GetString("NoBatchError"), LocalizeDictionary.GetString("Error"),eMessageBoxButton.Ok,
                    eMessageBoxImage.Error, eMessageBoxResult.None);
                return;
            }
            if (!ManagedProjectServiceFacade.TryLockBatch(current))
            {
                CMessageBox.Show(string.Format(LocalizeDictionary.GetString("UnableLockBatch"), current.DisplayName),
                    LocalizeDictionary.GetString("Error"), eMessageBoxButton.Ok,
                    eMessageBoxImage.Error, eMessageBoxResult.None);
                return;
            }
            // Complete batches are deleted at once with BatchDeleteSync. Others are only marked
            // Outdated, saved through the local service and unlocked with true, and the trace
            // records this as asking for deletion.
            IManagedProjectService localService = ManagedProjectServiceFacade.LocalService;
            if (current.IsComplete)
            {
                Log.TraceInformation(current.Name + " doing deletion");
                ManagedProjectServiceFacade.BatchDeleteSync(current.Id);
            }
            else
            {
                Log.TraceInformation(current.Name + " asking deletion");
                current.ContentState = ContentState.Outdated;
                localService.SaveManagedBatchState(current);
                localService.TryUnlockBatch(current, true);
            }

        }
        /// <summary>
        /// Unlocks the batch.
        /// </summary>
        /// <param name="current">The current.</param>
        public static void UnlockBatch(ManagedBatch current)
        {
            if ((current == null) || (current.Parent == null))
            {
                CMessageBox.Show(LocalizeDictionary.GetString("NoBatchError"), LocalizeDictionary.GetString("Error"),
                    eMessageBoxButton.Ok, eMessageBoxImage.Error,eMessageBoxResult.None);
                return;
            }
            // The first unlock is tried with false. If it fails, the user is warned that another
            // application holds the batch and may cancel; otherwise a second attempt is made with
            // true, and its failure is reported.
            if (!ManagedProjectServiceFacade.TryUnlockBatch(current, false))
            {
                if (CMessageBox.Show(LocalizeDictionary.GetString("BatchLockOtherApp"), LocalizeDictionary.GetString("UnlockBatch"),
                    eMessageBoxButton.OkCancel, eMessageBoxImage.Warning, eMessageBoxResult.None) == eMessageBoxResult.Cancel)
                {
                    return;
                }
            }
            if (!ManagedProjectServiceFacade.TryUnlockBatch(current, true))
                CMessageBox.Show(string.Format(LocalizeDictionary.GetString("UnableUnlockBatch"), current.DisplayName),
                    LocalizeDictionary.GetString("Error"), eMessageBoxButton.Ok, eMessageBoxImage.Error,eMessageBoxResult.None);
        }

        /// <summary>
        /// Determines whether this instance [can next activity].
        /// </summary>
        /// <returns></returns>
        public static bool CanNextActivity()
        {
            // The parameterless overloads below run the same checks on the tree selection. A
            // selection that is not a ManagedBatch becomes null and is rejected or reported as
            // NoBatchError.
            return CanNextActivity(SelectedData as ManagedBatch);
        }

        /// <summary>
        /// Next the activity.
        /// </summary>
        public static void NextActivity()
        {
            NextActivity(SelectedData as ManagedBatch);
        }

        /// <summary>
        /// Determines whether this instance [can restart activity].
        /// </summary>
        /// <returns></returns>
        public static bool CanRestartActivity()
        {
            return CanRestartActivity(SelectedData as ManagedBatch);
        }

        /// <summary>
        /// Restarts the activity.
        /// </summary>
        public static void RestartActivity()
        {
            RestartActivity(SelectedData as ManagedBatch);
        }

        /// <summary>
        /// Determines whether this instance [can unlock batch].
        /// </summary>
        /// <returns></returns>
        public static bool CanUnlockBatch()
        {
            return CanUnlockBatch(SelectedData as ManagedBatch);
        }

        /// <summary>
        /// Unlocks the batch.
        /// </summary>
        public static void UnlockBatch()
        {
            UnlockBatch(SelectedData as ManagedBatch);
        }

        /// <summary>
        /// Determines whether this instance [can add group memberships].
        /// </summary>
        /// <returns></returns>
        public static bool CanAddGroupMemberships()
        {
            return CanAddGroupMemberships(SelectedData as User);
        }

        /// <summary>
        /// Determines whether this instance [can add group memberships] the specified user.
        /// </summary>
        /// <param name="user">The user.</param>
        /// <returns></returns>
        public static bool CanAddGroupMemberships(User user)
        {
            // True when at least one group exists that the user is not yet a member of.
            return user != null && Configuration.FindGroupsThatUserIsNotMember(user).Any();
        }

        /// <summary>
        /// Add a group membership.
        /// </summary>
        public static void AddGroupMemberships()
        {
            if (!(SelectedData is User user))
                return;

            // The dialog fills selected with the chosen group Ids. Memberships are added only when
            // it returns true; false or null changes nothing.
            var choice = Configuration.FindGroupsThatUserIsNotMember(user);
            var selected = new List<Guid>();

            var res = GroupMembershipsDialog.ShowDialog(choice, selected);

            if (res != null && (bool) res)
                Configuration.AddGroupMembershipsToUser(user.Id, selected);

        }
        
        /// <summary>
        /// Add Group Membership to a User
        /// </summary>
        /// <param name="user">the user</param>
        public static void AddGroupMemberships(User user)
        {
            // Same steps as the parameterless overload, for an explicit user.
            if (user == null)
                return;

            var choice = Configuration.FindGroupsThatUserIsNotMember(user);
            var selected = new List<Guid>();

            var res = GroupMembershipsDialog.ShowDialog(choice, selected);

            if (res != null && (bool) res)
                Configuration.AddGroupMembershipsToUser(user.Id, selected);
        }

        /// <summary>
        /// Determines whether this instance [can add group members].
        /// </summary>
        /// <returns></returns>
        public static bool CanAddGroupMembers()
        {
            return CanAddGroupMembers(SelectedData as Group);
        }

        /// <summary>
        /// Determines whether this instance [can add group members] the specified group.
        /// </summary>
        /// <param name="group">The group.</param>
        /// <returns></returns>
        public static bool CanAddGroupMembers(Group group)
        {
            // True when at least one user is not yet in the group.
            return group != null && Configuration.FindNonMembersOfGroup(group.Id).Any();
        }

        /// <summary>
        /// Add group members.
        /// </summary>
        public static void AddGroupMembers()
        {
            if (!(SelectedData is Group group))
                return;

            var choice = Configuration.FindNonMembersOfGroup(group.Id);
            var selected = new List<Guid>();
            // With no candidates the dialog is not shown. Users are added only when the dialog
            // returns true.
            if (choice == null || choice.Count() <= 0)
                return;

            if (GroupMembersDialog.ShowDialog(choice, selected).Value)
                Configuration.AddUsersToGroup(group.Id, selected);
        }
        
        /// <summary>
        /// Add Group Members
        /// </summary>
        public static void AddGroupMembers(Group group)
        {
            if (group == null)
                return;

            var choice = Configuration.FindNonMembersOfGroup(group.Id);
            var selected = new List<Guid>();
            if (choice == null || choice.Count() <= 0)
                return;

            if (GroupMembersDialog.ShowDialog(choice, selected).Value)
                Configuration.AddUsersToGroup(group.Id, selected);
        }

        /// <summary>
        /// Finds the unauthorized groups.
        /// </summary>
        /// <returns></returns>
        public static IEnumerable<Guid> FindUnauthorizedGroups()
        {
            // Groups are looked up for the activity inside the project of the current selection.
            // Without an Activity selection or a project, the result is null rather than an empty
            // sequence.
            Activity activity = SelectedData as Activity;

            if (activity != null && CurrentManagedProject != null)
                return Configuration.FindUnauthorizedGroups(activity.Id, CurrentManagedProject.Id);
            return null;
        }

        /// <summary>
        /// Finds the unauthorized groups.
        /// </summary>
        /// <param name="activity">The activity.</param>
        /// <returns></returns>
        public static IEnumerable<Guid> FindUnauthorizedGroups(Activity activity)
        {
            // Same lookup for an explicit activity, still using the project of the current
            // selection.
            if (activity != null && CurrentManagedProject != null)
                return Configuration.FindUnauthorizedGroups(activity.Id, CurrentManagedProject.Id);
            return null;
        }

        /// <summary>
        /// Determines whether this instance [can add authorized group].
        /// </summary>
        /// <returns></returns>
        public static bool CanAddAuthorizedGroup()
        {
            // Null and empty results both mean no group can be added.
            IEnumerable<Guid> data = FindUnauthorizedGroups();
            return data != null && data.Any();

        }

        /// <summary>
        /// Determines whether this instance [can add authorized group] the specified activity.
        /// </summary>
        /// <param name="activity">The activity.</param>
        /// <returns></returns>
        public static bool CanAddAuthorizedGroup(Activity activity)
        {
            IEnumerable<Guid> data = FindUnauthorizedGroups(activity);
            return data!=null && data.Any();
                
        }

        /// <summary>
        /// Add authorized groups.
        /// </summary>
        public static void AddAuthorizedGroups()
        {
            List<Guid> selected = new List<Guid>();
            // Only a true dialog result goes on, and the chosen Ids are appended after the
            // activity's existing references.
            if (AuthorizedGroupsDialog.ShowDialog(FindUnauthorizedGroups(), selected) != true)
                return;
            Activity activity = SelectedData as Activity;
            // A new ObservableCollection is assigned instead of adding to the existing one, so the
            // AuthorizedGroupRefs setter runs. An activity with null references is left unchanged.
            if (activity != null && activity.AuthorizedGroupRefs != null)
                activity.AuthorizedGroupRefs = new ObservableCollection<Guid>(activity.AuthorizedGroupRefs.Concat(selected));
        }

        /// <summary>
        /// Add authorized groups.
        /// </summary>
        /// <param name="activity">The activity.</param>
        public static void AddAuthorizedGroups(Activity activity)
        {
            List<Guid> selected = new List<Guid>();
            if (AuthorizedGroupsDialog.ShowDialog(FindUnauthorizedGroups(activity), selected) != true)
                return;
            if (activity != null && activity.AuthorizedGroupRefs != null)
                activity.AuthorizedGroupRefs = new ObservableCollection<Guid>(
                    activity.AuthorizedGroupRefs.Concat(selected));
        }

        /// <summary>
        /// Remove a group membership.
        /// </summary>
        /// <param name="group">The group.</param>
        public static void RemoveGroupMemberShip(Group group)
        {
            // Memberships are stored on the user. This removes the group from the selected user
            // and does nothing when the selection is not a User.
            if (SelectedData is User user) user.Memberships.Remove(@group.Id);
        }

        /// <summary>
        /// Remove a group membership.
        /// </summary>
        public static void RemoveGroupMemberShip(Group group, User user)
        {
            if (user == null)
                return;
            // After the membership is removed, the group found by Id refreshes its member list so
            // views of that group show the change.
            user.Memberships.Remove(group.Id);
            FindGroup(group.Id).RefreshMembers();
        }

        /// <summary>
        /// Remove a group member.
        /// </summary>
        /// <param name="user">The user.</param>
        public static void RemoveGroupMember(User user)
        {
            // The selected group supplies the Id, and the group refreshed is the instance
            // Configuration returns for that Id.
            if (!(SelectedData is Group group)) return;
            user.Memberships.Remove(group.Id);
            Configuration.FindGroup(group.Id).RefreshMembers();
        }

        /// <summary>
        /// Remove a group member.
        /// </summary>
        public static void RemoveGroupMember(User user, Group group)
        {
            if (group == null)
                return;
            // Explicit-group form of RemoveGroupMember; a null group is ignored.
            user.Memberships.Remove(group.Id);
            Configuration.FindGroup(group.Id).RefreshMembers();
        }
        /// <summary>
        /// Changes the password.
        /// </summary>
        public static void ChangePassword()
        {
            // The dialog result is discarded here.
            ChangePassword(SelectedData as User);
        }
        /// <summary>
        /// Changes the password.
        /// </summary>
        /// <param name="user">The user.</param>
        public static bool? ChangePassword(User user)
        {
            if (user == null)
                return false;
            // toCurrent is true when nobody is signed in or the user's Name differs from the
            // signed-in user's. The comparison is by name, not by instance.
            bool toCurrent = ProjectManager.CurrentUser == null || ProjectManager.CurrentUser.Name != user.Name;
            return ChangePasswordDialog.ShowDialog(user, Application.Current.MainWindow, "", "", toCurrent);
        }
        /// <summary>
        /// Deletes the permissions in a list.
        /// </summary>
        /// <param name="permissions">The permissions.</param>
        public static void DeletePermissions(IEnumerable<Permission> permissions)
        {
            // Needs a configuration with a permission list, then asks once for confirmation
            // covering all the given permissions.
            if (permissions == null || Configuration == null || Configuration.Permissions == null)
                return;
            if (CMessageBox.Show(LocalizeDictionary.GetString("Delete") + LocalizeDictionary.GetString("SelectedPermissions"),
                LocalizeDictionary.GetString("ConfirmDeleteTitle"), 
                eMessageBoxButton.YesNo, eMessageBoxImage.Error, eMessageBoxResult.None) != eMessageBoxResult.Yes)
            {
                return;
            }
            // Removes the first remaining item until the sequence is empty. The loop ends only if
            // removing an item from Configuration.Permissions also removes it from permissions, as
            // with a live view over that list.
            while (permissions.Count() > 0)
                Configuration.Permissions.Remove(permissions.First());
        }
        /// <summary>
        /// Adds a permission.
        /// </summary>
        public static void AddPermission()
        {
            // Opens the add dialog on the live permission list.
            PermissionsDialog.ShowAddDialog(Configuration.Permissions);
        }

        /// <summary>
        /// Removes the autorized group.
        /// </summary>
        /// <param name="group">The group.</param>
        public static void RemoveAutorizedGroup(Group group)
        {
            // Removes the group from the selected Activity's references. Other selections and a
            // null group do nothing.
            if (SelectedData is Activity activity && group != null && activity.AuthorizedGroupRefs != null)
                activity.AuthorizedGroupRefs.Remove(group.Id);
        }

        /// <summary>
        /// Remove a autorized group.
        /// </summary>
        public static void RemoveAutorizedGroup(Group group, Activity activity)
        {
            if (group != null && activity != null && activity.AuthorizedGroupRefs != null)
                activity.AuthorizedGroupRefs.Remove(group.Id);
        }

        /// <summary>
        /// Edits the permission.
        /// </summary>
        /// <param name="permission">The permission.</param>
        public static void EditPermission(Permission permission)
        {
            if (permission == null) return;
            // After a confirmed edit, if the viewer is showing the permissions overview, the
            // edited permission is selected again in its list.
            if (PermissionsDialog.ShowEditDialog(permission) == true)
            {
                if (ProjectManagerViewerControl.Current?.View is PermissionsOverView pov)
                    pov.PermissionList.SelectedItem = permission;
            }
        }

        /// <summary>
        /// Edits the permission.
        /// </summary>
        /// <param name="groupPermission">The group permission.</param>
        public static void EditPermission(GroupPermission groupPermission)
        {
            // Resolves the group permission to its Permission by PermissionId. An unknown Id
            // yields null, which the other overload ignores.
            if (groupPermission != null)
                EditPermission(FindPermission(groupPermission.PermissionId));
        }

        /// <summary>
        /// Tests the odbc.
        /// </summary>
        public static void TestOdbc()
        {
            // Runs the configuration's own ODBC UI test. Without a configuration nothing happens.
            if (Configuration != null)
                Configuration.UiTestOdbc();
        }

        /// <summary>
        /// Determines whether this instance can test the odbc.
        /// </summary>
        /// <returns></returns>
        public static bool CanTestOdbc()
        {
            return Configuration != null;
        }

        /// <summary>
        /// Determines whether this instance [can do the migration].
        /// </summary>
        /// <returns></returns>
        public static bool CanDoMigration()
        {
            // Migration is offered only when a configuration is loaded and reports that it can
            // migrate.
            return Configuration != null && Configuration.CanDoMigration();
        }

        /// <summary>
        /// Does the migration of the configuration.
        /// </summary>
        public static void DoMigration()
        {
            if (Configuration == null)
                return;
            Configuration.DoMigration();
        }

        /// <summary>
        /// Gets the user icon.
        /// </summary>
        /// <param name="userIcons">The user icons.</param>
        /// <returns></returns>
        public static BitmapImage GetUserIcon(IEnumerable userIcons)
        {
            // Returns the icon in userIcons whose absolute UriSource LocalPath exactly equals the
            // selected user's IconPath. It returns null when the selection is not a User, has no
            // rooted IconPath, or no icon matches.
            BitmapImage currentIcon = null;
            User user = SelectedData as User;
            // IconPath resolves the name SetUserIcon stores to the icon file's rooted path
            // (SystemVariables.FindUserCustomIcon), which equals the icon's local path.
            if ((user != null) && (user.IconPath != null) && Path.IsPathRooted(user.IconPath))
            {
                foreach (BitmapImage icon in userIcons)
                {
                    if (icon.UriSource.IsAbsoluteUri && icon.UriSource.LocalPath.Equals(user.IconPath))
                    {
                        currentIcon = icon;
                        break;
                    }
                }
            }
            return currentIcon;
        }

        /// <summary>
        /// Gets the user icon.
        /// </summary>
        /// <param name="userIcons">The user icons.</param>
        /// <param name="user">The user.</param>
        /// <returns></returns>
        public static BitmapImage GetUserIcon(IEnumerable userIcons, User user)
        {
            // Same match as above for an explicit user. Every item in userIcons must be a
            // BitmapImage, since the foreach casts each one.
            BitmapImage currentIcon = null;
            if ((user != null) && (user.IconPath != null) && Path.IsPathRooted(user.IconPath))
            {
                foreach (BitmapImage icon in userIcons)
                {
                    if (icon.UriSource.IsAbsoluteUri && icon.UriSource.LocalPath.Equals(user.IconPath))
                    {
                        currentIcon = icon;
                        break;
                    }
                }
            }
            return currentIcon;
        }

        /// <summary>
        /// Gets the group icon.
        /// </summary>
        /// <param name="groupIcons">The group icons.</param>
        /// <returns></returns>
        public static BitmapImage GetGroupIcon(IEnumerable groupIcons)
        {
            // Group version of GetUserIcon: matches a file icon's LocalPath against the selected
            // group's rooted IconPath.
            BitmapImage currentIcon = null;
            Group group = SelectedData as Group;
            if ((group != null) && (group.IconPath != null) && Path.IsPathRooted(group.IconPath))
            {
                foreach (BitmapImage icon in groupIcons)
                {
                    if (icon.UriSource.IsAbsoluteUri && icon.UriSource.LocalPath.Equals(group.IconPath))
                    {
                        currentIcon = icon;
                        break;
                    }
                }
            }
            return currentIcon;
        }

        /// <summary>
        /// Gets the group icon.
        /// </summary>
        /// <param name="groupIcons">The group icons.</param>
        /// <param name="group">The group.</param>
        /// <returns></returns>
        public static BitmapImage GetGroupIcon(IEnumerable groupIcons, Group group)
        {
            // Same match for an explicit group, returning null when none matches.
            BitmapImage currentIcon = null;
            if ((group != null) && (group.IconPath != null) && Path.IsPathRooted(group.IconPath))
            {
                foreach (BitmapImage icon in groupIcons)
                {
                    if (icon.UriSource.IsAbsoluteUri && icon.UriSource.LocalPath.Equals(group.IconPath))
                    {
                        currentIcon = icon;
                        break;
                    }
                }
            }
            return currentIcon;
        }

        /// <summary>
        /// Finds the activity.
        /// </summary>
        /// <param name="activityId">The activity identifier.</param>
        /// <returns></returns>
        public static Activity FindActivity(Guid activityId)
        {
            // Prefers the project of the current selection and falls back to the project the
            // facade has open. With neither, it returns null.
            ManagedProject managedProject = CurrentManagedProject ?? ManagedProjectServiceFacade.ManagedProject;
            if (managedProject == null)
                return null;
            return Configuration.FindActivity(activityId, managedProject.Id);
        }

        /// <summary>
        /// Finds the permission.
        /// </summary>
        /// <param name="permissionId">The permission identifier.</param>
        /// <returns></returns>
        public static Permission FindPermission(Guid permissionId)
        {
            // These thin lookups delegate straight to the loaded Configuration.
            return Configuration.FindPermission(permissionId);
        }

        /// <summary>
        /// Finds the user.
        /// </summary>
        /// <param name="userId">The user identifier.</param>
        /// <returns></returns>
        public static User FindUser(Guid userId)
        {
            return Configuration.FindUser(userId);
        }

        /// <summary>
        /// Finds the users.
        /// </summary>
        /// <param name="userIds">The user ids.</param>
        /// <returns></returns>
        public static IEnumerable<User> FindUsers(IEnumerable<Guid> userIds)
        {
            return Configuration.FindUsers(userIds);
        }

        /// <summary>
        /// Finds the group.
        /// </summary>
        /// <param name="groupId">The group identifier.</param>
        /// <returns></returns>
        public static Group FindGroup(Guid groupId)
        {
            return Configuration.FindGroup(groupId);
        }

        /// <summary>
        /// Finds the groups.
        /// </summary>
        /// <param name="groupIds">The group ids.</param>
        /// <returns></returns>
        public static IEnumerable<Group> FindGroups(IEnumerable<Guid> groupIds)
        {
            return Configuration.FindGroups(groupIds);
        }

        /// <summary>
        /// Finds the permissions.
        /// </summary>
        /// <param name="permissionIds">The permission ids.</param>
        /// <returns></returns>
        public static IEnumerable<Permission> FindPermissions(IEnumerable<Guid> permissionIds)
        {
            return Configuration.FindPermissions(permissionIds);
        }

        /// <summary>
        /// Adds a user to group.
        /// </summary>
        /// <param name="group">The group.</param>
        /// <param name="user">The user.</param>
        public static void AddUserToGroup(Group group, User user)
        {
            // Skips the call when the user is already in group.Members, so the same user is not
            // added twice.
            if (!group.Members.Contains(user.Id))
                Configuration.AddUserToGroup(group, user);
        }

        /// <summary>
        /// Adds a group membership to user.
        /// </summary>
        /// <param name="user">The user.</param>
        /// <param name="group">The group.</param>
        public static void AddGroupMembershipToUser(User user, Group group)
        {
            // Same duplicate guard, on the user's Memberships.
            if (!user.Memberships.Contains(group.Id))
                Configuration.AddGroupMembershipToUser(user, group);
        }

        /// <summary>
        /// Status of service control
        /// </summary>
        public static RenvaVel.ServiceStatusControl ServiceStatusControl = null;             

        /// <summary>
        /// Event to launch synchronisation
        /// </summary>
        private static EventWaitHandle _autoUpdate = new AutoResetEvent(false);

        /// <summary>
        /// Get ServiceTimeOut. (Default is 15000.)
        /// </summary>
        public static int ServiceTimeOut = 15000;
    }
}
