/*
 * Keeps the currently open managed project in static state and forwards most project and batch
 * operations to a local service that the static constructor creates. A remote service can be
 * attached after a chain of connect, login and init steps. The Services list normally holds the
 * local service first and the remote one second, and project listing walks that list. Opening a
 * project finds an available local service, fetches and locks the project, and only then publishes
 * it as ManagedProject with ProjectOpen set. Most members read ManagedProject, so a project must
 * be opened or set first, and failures show localized message boxes or throw exceptions.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using RenvaVel;
using IPSxCore;

namespace SydaDor
{
    /// <summary>
    /// Every member except the username property is static, so all callers in the process share one
    /// current project and one set of services.
    /// </summary>
    public class ManagedProjectServiceFacade
    {
        public delegate void RaiseException(Exception e);

        public static ReposType ReposType = ReposType.Client;

        public static bool AllowGuest = true;
        public static bool AllowAutoLogon = false;

        /// <summary>
        /// When true, ExportToService constructs a Version for the managed project before it takes
        /// the lock and uploads.
        /// </summary>
        public static bool Versionning = false;

        /// <summary>
        /// Callback that UpdateManagedProjectBatch invokes with false once its batch work is done.
        /// </summary>
        public delegate void SetIsCreatingFct(bool value);

        /// <summary>
        /// Backing field for ManagedProject. Only that property's setter assigns it, and the setter
        /// keeps _hasManagedProject in step.
        /// </summary>
        private static ManagedProject _managedProject;
        /// <summary>
        /// Mirror flag checked against _managedProject. HasManagedProject throws whenever the two
        /// disagree.
        /// </summary>
        private static bool _hasManagedProject;

        /// <summary>
        /// Runs on first use of the class, so LocalService exists and sits at the front of Services
        /// before any other static member executes.
        /// </summary>
        static ManagedProjectServiceFacade()
        {
            SetLocalService(true);
        }

        #region Public Properties / Events

        public static bool ProjectOpen { get; set; }

        public static bool BatchCheckedOut { get; set; } = false;

        /// <summary>
        /// Re-fetches the current project by its Id from the local service, passing reload through,
        /// and replaces ManagedProject with the result. It returns quietly when there is no
        /// project, no service or the service is unavailable, and it does not touch ProjectOpen or
        /// any lock.
        /// </summary>
        public static void UpdateCurrentProject(bool reload)
        {
            var project = ManagedProject;
            if (project == null) return;

            var projectId = project.Id;

            var service = LocalService;

            if (service == null) return;

            if (!service.Available) return;

            ManagedProject = service.GetManagedProject(projectId, reload);
        }

        /// <summary>
        /// Publishes a project without locking or unlocking it. ProjectOpen simply follows whether
        /// the argument is null.
        /// </summary>
        public static void SetManagedProject(ManagedProject project)
        {
            ManagedProject = project;
            ProjectOpen = (project != null);
        }

        /// <summary>
        /// Returns the local service only when it reports Available. Otherwise it shows a localized
        /// error, naming the project when the service is unavailable, and returns null so callers
        /// can bail out.
        /// </summary>
        private static ManagedProjectLocalService FindService(Guid projectId, string projectName)
        {
            var service = LocalService;

            if (service == null)
            {
                CMessageBox.Show(WPFLocalizeExtension.Engine.LocalizeDictionary.GetString("NoProjectError"),
                    WPFLocalizeExtension.Engine.LocalizeDictionary.GetString("Error"),
                    eMessageBoxButton.OK, eMessageBoxImage.Error, eMessageBoxResult.None);
                return null;
            }

            if (service.Available) return service;

            CMessageBox.Show(WPFLocalizeExtension.Engine.LocalizeDictionary.GetString("ServiceUnavailableManagedProjectError") + projectName,
                WPFLocalizeExtension.Engine.LocalizeDictionary.GetString("Error"),
                eMessageBoxButton.OK, eMessageBoxImage.Error, eMessageBoxResult.None);
            return null;
        }

        /// <summary>
        /// Fetches the project without reload and requests an exclusive lock. It reports a
        /// locked-project error on failure and never changes ManagedProject or ProjectOpen.
        /// </summary>
        public static bool LockProject(Guid projectId, string projectName)
        {
            var service = FindService(projectId, projectName);
            if (service == null) return false;

            var project = service.GetManagedProject(projectId, false);

            if (service.TryLockProject(project, true)) return true;

            CMessageBox.Show(string.Format(WPFLocalizeExtension.Engine.LocalizeDictionary.GetString("ManagedProjectLockedError"), projectName),
                WPFLocalizeExtension.Engine.LocalizeDictionary.GetString("Error"),
                eMessageBoxButton.OK, eMessageBoxImage.Error, eMessageBoxResult.None);
            return false;
        }

        /// <summary>
        /// Succeeds only when a service is found and the lock is granted, and only then is the
        /// project made current.
        /// </summary>
        public static bool OpenProject(Guid projectId, string projectName, bool lockProject = false)
        {
            // The previous project is closed and unlocked before the new one is checked. A failed
            // open therefore leaves no project open rather than the old one.
            if (ProjectOpen && ManagedProject != null)
                CloseProject(lockProject);

            var service = FindService(projectId, projectName);
            if (service == null) return false;

            // Fetched with reload set to true, so the opened project reflects the service's latest
            // data rather than a cached copy.
            var project = service.GetManagedProject(projectId, true);

            // lockProject is passed as the exclusive flag of TryLockProject. False still asks for
            // a lock, just a non-exclusive one.
            if (!service.TryLockProject(project, lockProject))
            {
                CMessageBox.Show(string.Format(WPFLocalizeExtension.Engine.LocalizeDictionary.GetString("ManagedProjectLockedError"), projectName),
                    WPFLocalizeExtension.Engine.LocalizeDictionary.GetString("Error"),
                    eMessageBoxButton.OK, eMessageBoxImage.Error, eMessageBoxResult.None);
                return false;
            }

            ManagedProject = project;
            ProjectOpen = true;
            return true;
        }

        /// <summary>
        /// Unlocks the current project without force and clears it. With an unavailable service it
        /// throws before unlocking, so ManagedProject stays set.
        /// </summary>
        public static void CloseProject(bool lockProject = false)
        {
            if (ManagedProject == null) return;

            var projectId = ManagedProject.Id;

            IManagedProjectService service = LocalService;

            if (service == null)
            {
                ManagedProject = null;
                return;
            }

            if (!service.Available)
                throw new Exception(WPFLocalizeExtension.Engine.LocalizeDictionary.GetString("ServiceUnavailableManagedProjectError") + projectId +
                                    WPFLocalizeExtension.Engine.LocalizeDictionary.GetString("ManagedProjectOpenError"));

            service.TryUnlockProject(ManagedProject, false);
            ManagedProject = null;
            ProjectOpen = false;
        }

        #region LocalService

        /// <summary>
        /// Ordered registry of services. SetLocalService inserts at index 0 and SetRemoteService
        /// appends or overwrites index 1. UpdateManagedProjects, GetAllProjects and
        /// CreateManagedProject consult it.
        /// </summary>
        static readonly ObservableCollectionEx<IManagedProjectService> Services = new ObservableCollectionEx<IManagedProjectService>();

        public static ManagedProjectLocalService LocalService { get; private set; }

        /// <summary>
        /// Enabling creates the local service once and reuses it afterwards, and the Contains check
        /// stops duplicates. Disabling only removes it from Services, and LocalService keeps its
        /// value, so the facade methods that call LocalService directly still reach it.
        /// </summary>
        public static void SetLocalService(bool enable)
        {
            if (enable)
            {
                if (LocalService == null)
                    LocalService = new ManagedProjectLocalService();

                if (!Services.Contains(LocalService))
                    Services.Insert(0, LocalService);
            }
            else
            {
                if (LocalService != null && Services.Contains(LocalService))
                    Services.Remove(LocalService);
            }
        }

        #endregion LocalService


        #region RemoteService

        public static ManagedProjectRemoteService RemoteService { get; private set; }

        /// <summary>
        /// Each step runs only while every earlier one succeeded: a server is configured, Init,
        /// CheckAvailability, Available, construct, Open, Login with the saved credentials, then
        /// service Init. On success the service becomes RemoteService and enters Services.
        /// Disabling logs the current remote out and removes it.
        /// </summary>
        public static void SetRemoteService(bool enable)
        {
            ManagedProjectServiceSettings ss = ManagedProjectServiceSettings.Settings;
            // Starts true so the disable path, which never sets it, ends at the early return
            // unless an exception occurred.
            bool result = true;

            // ServiceRemote is open?
            bool isRemoteOpen = false;
            ManagedProjectRemoteService service = null;

            try
            {
                if (enable)
                {
                    ManagedProjectServer server = ss.CurrentServer;
                    result = (server != null);
                    if (result) server.Init();
                    if (result) server.CheckAvailability();
                    if (result) result = server.Available;

                    if (result) service = new ProjectManagerRemoteService(server);
                    if (result) result = service.Open();
                    if (result)
                    {
                        isRemoteOpen = true;
                        result = service.Login(ss.CurrentServerUsername, ss.CurrentServerPassword, true);
                    }
                    if (result) result = service.Init();

                    if (result)
                    {
                        RemoteService = service;
                        // With only the local service, Count is 1 and the new service is appended
                        // at index 1. With local plus an earlier remote, Count is 2 and index 1 is
                        // overwritten in place, without Logout being called on the service it
                        // replaces.
                        if (Services.Count < 2 && !Services.Contains(service))
                            // Not already added => add it
                            Services.Add(service);
                        else
                            Services[1] = service;
                    }
                }
                else
                {
                    if (RemoteService != null && Services.Contains(RemoteService))
                    {
                        RemoteService.Logout();
                        Services.Remove(RemoteService);
                    }

                    RemoteService = null;
                }
            }
            catch (Exception ex)
            {
                IPSxCore.Log.TraceInformation("CheckRemoteService raises an exception: {0}", ex.Message);
                // Any exception from server or service calls is turned into an ordinary failure so
                // the cleanup below runs.
                result = false;
            }

            // After a failure a newly opened service is closed, and the current RemoteService is
            // removed from Services and cleared. If none is set there is nothing more to undo.
            if (result) return;

            if (isRemoteOpen)
                service?.Close(false);

            if (RemoteService==null) return;

            if (Services.Contains(RemoteService))
                Services.Remove(RemoteService);

            RemoteService = null;
        }

        /// <summary>
        /// Probes the configured server with the same steps as SetRemoteService up to login, then
        /// logs out. It returns whether all of them succeeded and leaves RemoteService and Services
        /// untouched.
        /// </summary>
        public static bool CheckRemoteService()
        {
            ManagedProjectServiceSettings ss = ManagedProjectServiceSettings.Settings;

            ManagedProjectRemoteService service = null;
            bool isRemoteOpen = false;

            ManagedProjectServer server = ss.CurrentServer;
            bool result = (server != null);

            try
            {
                if (result) server.Init();
                if (result) server.CheckAvailability();
                if (result) result = server.Available;

                if (result) service = new ProjectManagerRemoteService(server);
                // The chained assignment records the Open result in both flags, so a failed Open
                // is never closed.
                if (result) result = isRemoteOpen = service.Open();
                if (result) result = service.Login(ss.CurrentServerUsername, ss.CurrentServerPassword, true);
                
                if (result)
                    service.Logout();
            }
            catch (Exception ex)
            {
                IPSxCore.Log.TraceException(ex, "CheckRemoteService");
                result = false;
            }

            // A service opened whose login failed is closed again.
            if (!result && isRemoteOpen)
                service.Close(false);

            return result;
        }

        #endregion RemoteService


        /// <summary>
        /// Always the local service, even when a remote service is registered.
        /// </summary>
        public static IManagedProjectService CurrentService => LocalService;

        /// <summary>
        /// Dereferences LocalService without a null check.
        /// </summary>
        public static ProjectManagerService ProjectManagerService => LocalService.ProjectManagerService;

        /// <summary>
        /// The private setter assigns the field before setting HasManagedProject. The reverse order
        /// would make the HasManagedProject setter throw, because it validates the new value
        /// against the field.
        /// </summary>
        public static ManagedProject ManagedProject
        {
            get => _managedProject;
            private set
            {
                _managedProject = value;
                HasManagedProject = (_managedProject != null);
            }
        }

        /// <summary>
        /// Consistency guard between the flag and the field. For example, setting true while
        /// _managedProject is null throws InvalidStateError, so the public setter can only confirm
        /// the state the field already has.
        /// </summary>
        public static bool HasManagedProject
        {
            get
            {
                if ((_hasManagedProject && _managedProject == null) || (!_hasManagedProject && _managedProject != null))
                    throw new Exception(WPFLocalizeExtension.Engine.LocalizeDictionary.GetString("InvalidStateError"));
                return (_managedProject != null);
            }
            set
            {
                if ((value && _managedProject == null) || (!value && _managedProject != null))
                    throw new Exception(WPFLocalizeExtension.Engine.LocalizeDictionary.GetString("InvalidStateError"));
                _hasManagedProject = value;
            }
        }


        /// <summary>
        /// Reuses a local copy at DataDir/Projects/&lt;DisplayName&gt;/project.ipsx when its
        /// modification date equals the managed project's, compared in UTC. Otherwise it returns
        /// the service's download task. ManagedProject must be set. The task built for the local
        /// copy is created but not started, so the caller must start or run it.
        /// </summary>
        public static Task<Project> LoadProject()
        {
            bool downloadProject = true;

            Project project = null;

            Task<Project> LoadProjectTask;

            string projectPath = Path.Combine(SystemVariables.GetDataDir(), "Projects",
                ManagedProject.DisplayName, "project.ipsx");

            if (File.Exists(projectPath))
            {
                project = new Project(null, true) { FilePath = projectPath };

                DateTime dateTime=project.GetModificationDate();

                // MinValue stands for an unreadable date and leaves downloadProject true. Any
                // difference, whether the local file is older or newer, also triggers a download.
                if (dateTime != DateTime.MinValue)
                {
                    downloadProject = DateTime.Compare(dateTime.ToUniversalTime(),
                        ManagedProject.ModificationDateTime.ToUniversalTime())!=0;
                }
            }

            if (downloadProject)
            {
                LoadProjectTask = LocalService.LoadProject();
            }
            else
            {
                // The lambda captures the Project already constructed above, so running the task
                // performs no further loading.
                LoadProjectTask = new Task<Project>(() => project,TaskCreationOptions.AttachedToParent);
            }

            return LoadProjectTask;
        }

        public static void CancelLoadProject()
        {
            LocalService.CancelTask();
        }

        /// <summary>
        /// Releases the lock on the current project through the service's default overload and
        /// marks the project open.
        /// </summary>
        public static void EndLoadProject()
        {
            LocalService.TryUnlockProject(ManagedProject);
            ProjectOpen = true;
        }

        #endregion Public Properties / Events

        #region Project / Version

        /// <summary>
        /// Throws when there is no current project or no service. The returned collection gets the
        /// current project as its Parent.
        /// </summary>
        public static VersionCollection GetVersions()
        {
            if (ManagedProject == null)
                throw new Exception(WPFLocalizeExtension.Engine.LocalizeDictionary.GetString("CurrentManagedProjectError"));

            var service = LocalService;

            if (service == null)
                throw new Exception(WPFLocalizeExtension.Engine.LocalizeDictionary.GetString("CurrentServiceError"));

            VersionCollection result = service.GetVersionCollection(ManagedProject.Id);
            result.Parent = ManagedProject;

            return result;
        }

        #endregion

        #region ManagedBatch

        /// <summary>
        /// With reload false, it returns the batch from a LockedToArray snapshot of the current
        /// project's Batches when its Id matches. Otherwise, including the default reload true, it
        /// asks the service. Throws without a current project.
        /// </summary>
        public static ManagedBatch GetManagedBatch(Guid batchId, bool reload = true)
        {
            if (ManagedProject == null)
                throw new Exception(WPFLocalizeExtension.Engine.LocalizeDictionary.GetString("CurrentManagedProjectError"));

            ManagedBatch result;

            var managedBatch = ManagedProject.Batches.LockedToArray().FirstOrDefault(b => b.Id.Equals(batchId));

            if (reload || managedBatch == null)
            {
                var service = LocalService;

                if (service == null)
                    throw new Exception(WPFLocalizeExtension.Engine.LocalizeDictionary.GetString("CurrentServiceError"));

                result = service.GetManagedBatch(ManagedProject.Id, batchId);
            }
            else
            {
                result = managedBatch;
            }

            return result;
        }

        /// <summary>
        /// Only forwards when a project is current.
        /// </summary>
        public static void InitCancel()
        {
            if (ManagedProject != null) LocalService?.InitCancel();
        }

        public static void CancelBatchCheckout()
        {
            LocalService?.CancelBatchCheckOut();
        }

        public static void CancelBatchDelete()
        {
            LocalService?.CancelDeleteManagedBatch();
        }

        /// <summary>
        /// Returns null when there is no local service.
        /// </summary>
        public static Task BatchDelete(Guid batchId)
        {
            return LocalService?.DeleteManagedBatch(batchId);
        }

        public static void EndBatchDelete()
        {
            LocalService?.EndDeleteManagedBatch();
        }

        /// <summary>
        /// RunSynchronously throws on a task that is already started, so this relies on
        /// DeleteManagedBatch returning a task that has not been started.
        /// </summary>
        public static void BatchDeleteSync(Guid batchId)
        {
            var task = BatchDelete(batchId);
            task.RunSynchronously();
        }

        /// <summary>
        /// Skips null or non-batch nodes, calls with no current project, and nodes that are both
        /// locked and checked in. Everything else is deleted synchronously by its item Guid.
        /// </summary>
        public static void BatchDeleteSync(Node node)
        {
            if (node == null || node.Type != ItemType.Batch) return;

            if (ManagedProject == null) return;

            if (node.IsLocked && node.IsCheckedIn) return;

            BatchDeleteSync(node.Item.Guid);
        }
        

        public static void CancelProjectDelete()
        {
            LocalService?.CancelDeleteManagedProject();
        }

        public static Task ProjectDelete(Guid projectId)
        {
            return LocalService?.DeleteManagedProject(projectId);
        }

        public static void EndProjectDelete()
        {
            LocalService?.EndDeleteManagedProject();
        }

        /// <summary>
        /// Same pattern as BatchDeleteSync: the delete task is run on the calling thread and must
        /// not have been started.
        /// </summary>
        public static void ProjectDeleteSync(Guid projectId)
        {
            var task = ProjectDelete(projectId);
            task.RunSynchronously();
        }

        public static void CancelBatchCheckIn()
        {
            LocalService?.CancelBatchCheckIn();
        }

        /// <summary>
        /// Checks the node in against the current project, and returns null when there is no local
        /// service.
        /// </summary>
        public static Task BatchCheckIn(Node batchNode)
        {
            return LocalService?.BatchCheckIn(ManagedProject, batchNode);
        }
       
        public static void UpdateActivity(ManagedBatch batch, ActivityStatus status, Guid userId, string comment, bool nextActivity)
        {
            LocalService?.UpdateManagedBatch(batch, status, userId, comment, nextActivity);
        }

        /// <summary>
        /// This and the lock and unlock wrappers below forward to LocalService without the
        /// null-conditional used by the cancel and end wrappers above.
        /// </summary>
        public static bool CanLockBatch(Guid batchId)
        {
            return LocalService.CanLockBatch(batchId);
        }

        public static bool CanUnlockBatch(Guid batchId)
        {
            return LocalService.CanUnlockBatch(batchId);
        }

        public static bool TryUnlockBatch(ManagedBatch batch, bool force = false)
        {
            return LocalService.TryUnlockBatch(batch, force);
        }

        public static bool TryLockBatch(ManagedBatch batch)
        {
            return LocalService.TryLockBatch(batch);
        }

        public static bool CanLockProject(Guid projectId, bool exclusive)
        {
            return LocalService.CanLockProject(projectId, exclusive);
        }

        public static bool CanUnlockProject(Guid projectId)
        {
            return LocalService.CanUnlockProject(projectId);
        }

        public static bool TryUnlockProject(ManagedProject project, bool force = false)
        {
            return LocalService.TryUnlockProject(project,force);
        }

        public static bool TryLockProject(ManagedProject project, bool exclusive)
        {
            return LocalService.TryLockProject(project,exclusive);
        }

        /// <summary>
        /// Writes a log entry under the current project's name, so ManagedProject must be set even
        /// when a batch is given. A batch adds its name, current activity and status, and without
        /// one those three fields are null.
        /// </summary>
        public static void Log(string message, ManagedBatch batch = null)
        {
            var service = LocalService;
            if (service == null) return;

            if (batch == null)
            {
                service.Log(message, ManagedProject.Name, null, null, null);
            }
            else
            {
                service.Log(message,
                    ManagedProject.Name,
                    batch.Name,
                    batch.CurrentActivityLocalizedName,
                    batch.CurrentActivityStatusDisplayName);
            }
        }

        /// <summary>
        /// Same as the overload above, but names an explicit project, so it works without a current
        /// project. project itself must not be null.
        /// </summary>
        public static void Log(string message, ManagedProject project, ManagedBatch batch)
        {
            var service = LocalService;
            if (service == null) return;

            if (batch == null)
            {
                service.Log(message,
                    project.Name, 
                    null, 
                    null, 
                    null);
            }
            else
            {
                service.Log(message,
                    project.Name,
                    batch.Name,
                    batch.CurrentActivityLocalizedName,
                    batch.CurrentActivityStatusDisplayName);
            }
        }

        /// <summary>
        /// Ends the service's check-in state. The batch argument is not passed on.
        /// </summary>
        public static void EndBatchCheckIn(ManagedBatch batch)
        {
            LocalService?.EndBatchCheckIn();
        }
        #endregion ManagedBatch


        #region ManagedProjectBatch

        /// <summary>
        /// Creates the batch under the current project's Id, returning null when there is no local
        /// service.
        /// </summary>
        public static ManagedBatch CreateManagedBatchSync(string batchName, Guid batchId)
        {
            return LocalService?.CreateManagedBatchSync(batchName, ManagedProject.Id, batchId);
        }

        /// <summary>
        /// Counters are stored per current project under the given name, and ReadCounter reads them
        /// back by type and indexing type.
        /// </summary>
        public static void WriteCounter(string name, int counter)
        {
            LocalService?.WriteCounter(ManagedProject, name, counter);
        }

        public static int ReadCounter(string type,IndexingType indexingType)
        {
            return LocalService.ReadCounter(ManagedProject, type, indexingType);
        }

        /// <summary>
        /// Also returns, through date, the date string the service keeps with the counter.
        /// </summary>
        public static int ReadCounter(string type, out string date, IndexingType indexingType)
        {
            return LocalService.ReadCounter(ManagedProject, type, out date, indexingType);
        }
        #endregion ManagedProjectBatch
        
        #region ManagedProject

        /// <summary>
        /// Builds a new ManagedProject from project, or refreshes and touches the one given, then
        /// locks it exclusively, creates the service record, uploads the project and calls
        /// GetProjectError with true. The lock is released in finally, even when a step throws. If
        /// the exported project is the current one, its new name is copied across.
        /// </summary>
        public static ManagedProject ExportToService(Project project, ManagedProject managedProject = null)
        {
            IManagedProjectService service = ManagedProjectServiceFacade.LocalService;
            bool createNew = false;
            
            // If there is no MP a new one will be created
            if (managedProject == null)
            {
                createNew = true;
                managedProject = new ManagedProject(project);
            }
            else
            {
                managedProject.UpdateFromCProject(project);
                managedProject.Touch(project);
            }
            
            // Client and Edit should be not shared
            if (SystemVariables.IsServer)
                managedProject.ShareProject = true;

            // Save version file?
            if (Versionning)
                new Version(managedProject, false);            

            bool result = false;
            DateTime now = DateTime.Now;
            // Polls for the exclusive lock for up to 5000 ms, sleeping 100 ms between tries. That
            // gives roughly 50 attempts, fewer if each attempt is slow, before LockProjectError is
            // thrown.
            while ((DateTime.Now - now).TotalMilliseconds < 5000)
            {
                if (service.TryLockProject(managedProject, true))
                {
                    result = true;
                    break;
                }

                Thread.Sleep(100);
            }

            if (!result)
            {
                throw new Exception(WPFLocalizeExtension.Engine.LocalizeDictionary.GetString("LockProjectError"));
            }

            try
            {
                // Create, end-create and put run in this order on the calling thread. Each
                // returned task must not have been started, or RunSynchronously throws.
                service.CreateManagedProject(managedProject).RunSynchronously();
                service.EndCreateManagedProject();

                service.PutProject(managedProject, project, createNew).RunSynchronously();

                // The same call DeleteProjectError makes, here for the project just exported.
                service.GetProjectError(managedProject.Id, true);
            }
            finally
            {
                service.TryUnlockProject(managedProject, false);
            }

            if (ManagedProject != null && ManagedProject.Id == managedProject.Id)
            {
                ManagedProject.Name = managedProject.Name;
            }
            
            return managedProject;
        }

        /// <summary>
        /// Returns null unless the service is non-null and registered in Services.
        /// </summary>
        public static Task CreateManagedProject(IManagedProjectService service, ManagedProject template)
        {
            return (service == null || !Services.Contains(service)) ? null : service.CreateManagedProject(template);
        }

        public static Task PutProject(ManagedProject managedProject, Project project, bool isNew)
        {
            return LocalService?.PutProject(managedProject, project, isNew);
        }

        /// <summary>
        /// Refreshes each service's project list, skipping services that report unavailable.
        /// </summary>
        public static void UpdateManagedProjects()
        {
            foreach (var serv in Services)
            {
                if (serv.Available)
                    serv.UpdateManagedProjects();
            }
        }

        /// <summary>
        /// Refreshes all services, then concatenates each available service's Projects in Services
        /// order, so the local ones come first. Projects flagged Invoice are kept only when an
        /// invoice feature is present. Entries from different services are not merged or
        /// deduplicated.
        /// </summary>
        public static List<ManagedProjectTO> GetAllProjects()
        {
            var hasInvoice = Feature.HasAnyInvoice();
            
            List<ManagedProjectTO> projects = new List<ManagedProjectTO>();

            UpdateManagedProjects();

            foreach (var serv in Services)
            {
                if (!serv.Available) continue;

                foreach (var mpTo in serv.Projects)
                {
                    if (!mpTo.Invoice || hasInvoice)
                        projects.Add(mpTo);
                }
            }

            return projects;
        }


        /// <summary>
        /// This overload and the three below do nothing without a current project or local service,
        /// and otherwise forward their arguments unchanged.
        /// </summary>
        public static void UpdateManagedBatch(ManagedBatch managedBatch)
        {
            if (ManagedProject == null) return;
            LocalService?.UpdateManagedBatch(managedBatch);
        }

        public static void UpdateManagedBatch(ManagedBatch managedBatch, ActivityStatus status, Guid userId, string comment, bool nextActivity)
        {
            if (ManagedProject == null) return;
            LocalService?.UpdateManagedBatch(managedBatch, status, userId, comment, nextActivity);
        }

        public static void UpdateManagedBatch(ManagedBatch managedBatch, ActivityStatus status, Guid userId, string comment, string activity, bool sequenced = false)
        {
            if (ManagedProject == null) return;
            LocalService?.UpdateManagedBatch(managedBatch, status, userId, comment, activity, sequenced);
        }

        public static void UpdateManagedBatch(ManagedBatch managedBatch, int completionMax, int completionValue)
        {
            if (ManagedProject == null) return;
            LocalService?.UpdateManagedBatch(managedBatch, completionMax, completionValue);
        }


        /// <summary>
        /// Makes the created project current without setting ProjectOpen, refreshes every service's
        /// list, and then ends the creation on the local service.
        /// </summary>
        public static void EndCreateProject(ManagedProject managedProject)
        {
            ManagedProject = managedProject;
            UpdateManagedProjects();
            LocalService?.EndCreateManagedProject();
        }

        /// <summary>
        /// Requires a current project, since its Id is read before the call.
        /// </summary>
        public static void DeleteProjectError()
        {
            LocalService?.GetProjectError(ManagedProject.Id, true);
        }

        #endregion ManagedProject


        /// <summary>
        /// Instance state on an otherwise static class, so it is only reachable through an instance
        /// of the facade.
        /// </summary>
        private string _currentUsername;
        /// <summary>
        /// An unset or empty value is replaced by "guest" and stored, so later reads return "guest"
        /// directly.
        /// </summary>
        public string CurrentUsername
        {
            get
            {
                if (string.IsNullOrEmpty(_currentUsername))
                {
                    _currentUsername = "guest";
                }
                return _currentUsername;
            }
        }

        public static System.Action CloseCallback { get; set; }

        /// <summary>
        /// Creates the batch synchronously under the current project. If it has pages and its
        /// current activity is a capture, the batch is moved to Ending for the current user with an
        /// empty comment and no advance to the next activity. setIsCreating, when given, is then
        /// called with false.
        /// </summary>
        public static void UpdateManagedProjectBatch(Guid batchId, string batchName,bool hasPages,
            SetIsCreatingFct setIsCreating= null)
        {
            var batch=CreateManagedBatchSync(batchName, batchId);
            if (hasPages && batch.CurrentActivity.IsCapture)
                UpdateManagedBatch(batch, ActivityStatus.Ending, ProjectManager.CurrentUser.Id, "", false);

            setIsCreating?.Invoke(false);
        }

        /// <summary>
        /// Uses the same guards as BatchDeleteSync(Node), but tests the item's Type rather than the
        /// node's. It passes the node's name and whether it has pages.
        /// </summary>
        public static void UpdateManagedProjectBatch(Node node,
            SetIsCreatingFct setIsCreating = null)
        {
            if (node == null || node.Item.Type != ItemType.Batch) return;

            if (ManagedProject == null) return;

            if (node.IsLocked && node.IsCheckedIn) return;

            UpdateManagedProjectBatch(node.Item.Guid, node.Name,node.HasPages(),setIsCreating);
        }
    }
}
