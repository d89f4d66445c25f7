/*
 * Exposes the project repository that lives under the local repository path through the same
 * service interfaces as the remote service, forwarding each call to a ProjectManagerService along
 * with the login token. Construction first checks that the repository folder exists. If it does,
 * it creates the ProjectManagerService and logs in, either with the supplied user or silently with
 * ProjectManager.CurrentUser. A successful login sets Token, the user name and IP used by Log, the
 * async helper and a cancellation source. Plain calls return empty or default values when no
 * ProjectManagerService exists, while long operations run through the async helper with the shared
 * cancellation token.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using IPSxCore;

namespace SydaDor
{
    /// <summary>
    /// Of the INotifyPropertyChanged events, only "Projects" is raised, and only from
    /// UpdateManagedProjects.
    /// </summary>
    public class ManagedProjectLocalService : IManagedProjectService, ILoginService, IIdentificationTokenSource, INotifyPropertyChanged
    {
        // Implement async methods

        private IProjectAsyncService _asyncService;

        // Cancellation support

        public CancellationTokenSource CancellationTokenSource { get; private set; }

        /// <summary>
        /// A cancelled source stays cancelled, so after CancelTask this must run before the next
        /// async operation. The old source is disposed first so it is not simply dropped.
        /// </summary>
        public void InitCancel()
        {
            if (CancellationTokenSource != null)
                CancellationTokenSource.Dispose();
            CancellationTokenSource = new CancellationTokenSource();
        }

        /// <summary>
        /// Logs in non-interactively as the given user, provided the repository folder exists.
        /// </summary>
        public ManagedProjectLocalService(User user)
        {
            Init(user);
        }

        // If the current user exists on this computer then we log him/her in silently

        public ManagedProjectLocalService()
        {
            Init(null);
        }

        /// <summary>
        /// Sets the IP to "localhost" before anything else, so Log has a value even when no login
        /// happens. If the folder is missing it returns early and leaves ProjectManagerService
        /// null, which is the case the null checks in the forwarding methods below handle.
        /// </summary>
        void Init(User user)
        {
            _currentIp = "localhost";

            if (!Available) 
                return;

            ProjectManagerService = new ProjectManagerService(ProjectsPath);

            if (user == null)
            {
                if (ProjectManager.CurrentUser != null)
                {
                    if (string.IsNullOrEmpty(ProjectManager.CurrentUser.Domain))
                        Login(ProjectManager.CurrentUser.Name, ProjectManager.CurrentUser.Password, false);
                    else Login(ProjectManager.CurrentUser.Domain + @"\" + ProjectManager.CurrentUser.Name, ProjectManager.CurrentUser.Password, false);
                }
            }
            else Login(user.Name, user.Password, false);
        }

        /// <summary>
        /// Set by a successful token login and cleared by Logout; passed with the IP to every Log
        /// call.
        /// </summary>
        string _currentUsername;
        /// <summary>
        /// Starts as "localhost", becomes the first IPv4 address on login and becomes null after
        /// Logout.
        /// </summary>
        string _currentIp;

        public ProjectManagerService ProjectManagerService { get; private set; }

        /// <summary>
        /// The name comes from the shared LocalServer instance, not from any state of this object.
        /// </summary>
        public override string ToString()
        {
            return Server.Name;
        }
      
        public ManagedProjectServer Server
        {
            get { return ManagedProjectServer.LocalServer; }
        }
 
        /// <summary>
        /// Both Available and the ProjectManagerService constructor read this path, so the folder
        /// that was checked is the folder that gets opened.
        /// </summary>
        static string ProjectsPath
        {
            get { return ProjectManager.LocalRepositoryPath; }
        }

        /// <summary>
        /// Resolves the machine's own host name and returns the first address of the InterNetwork
        /// (IPv4) family as text, skipping IPv6 entries. It returns "?" when no IPv4 address is
        /// listed.
        /// </summary>
        private string GetLocalIp()
        {
            IPHostEntry host;
            host = Dns.GetHostEntry(Dns.GetHostName());
            foreach (IPAddress ip in host.AddressList)
            {
                if (ip.AddressFamily == AddressFamily.InterNetwork)
                {
                    return ip.ToString();
                }
            }
            return "?";
        }

        /// <summary>
        /// Turns a login result into session state. A null or Guid.Empty token counts as a failed
        /// login and changes nothing. Otherwise the user is looked up by token in the current
        /// configuration to get the name, and a new async helper and cancellation source are built,
        /// so later calls use this token.
        /// </summary>
        bool Login(Guid? token)
        {
            if (!token.HasValue || token.Equals(Guid.Empty))
                return false;
            Guid tokenValue = token.Value;
            User user = ProjectManagerService.CurrentConfiguration.FindUser(tokenValue);
            Token = tokenValue;
            _currentUsername = user.Name;
            _currentIp = GetLocalIp();
            _asyncService = new ProjectAsyncService(this, ProjectManagerService.CurrentConfiguration, ProjectManagerService, ProjectManagerService) ;
            CancellationTokenSource = new CancellationTokenSource();
            return true;
        }

        /// <summary>
        /// Passes an empty salt to the four-argument Login and hands its token to the private
        /// overload, which returns false when the service gives no usable token.
        /// </summary>
        public bool Login(string username, string password, bool interactive = true)
        {
            return Login(Login(username, password, "", interactive));
        }

        /// <summary>
        /// Clears only the name and IP used for logging. Token, the async helper and the
        /// cancellation source stay as they were.
        /// </summary>
        public void Logout()
        {
            _currentUsername = null;
            _currentIp = null;
        }

        public string Name
        {
            get { return "Local"; }
        }

        /// <summary>
        /// True only while the repository folder exists; when it is false at construction, no
        /// ProjectManagerService is created.
        /// </summary>
        public bool Available
        {
            get { return Directory.Exists(ProjectsPath); }
        }

        /// <summary>
        /// Queries the service on every read instead of caching a list.
        /// </summary>
        public List<ManagedProjectTO> Projects
        {
            get { return GetManagedProjectTable(); }
        }

        /// <summary>
        /// With no service an empty list is returned rather than null, so callers can enumerate
        /// without checking.
        /// </summary>
        public List<ManagedProjectTO> GetManagedProjectTable()
        {
                if (ProjectManagerService == null)
                    return new List<ManagedProjectTO>();
                return ProjectManagerService.GetManagedProjectTable(Token);
        }

        /// <summary>
        /// PropertyChanged is raised even when no service exists, so bound views re-read Projects
        /// and then get the empty list.
        /// </summary>
        public void UpdateManagedProjects()
        {
                if (ProjectManagerService != null)
                    ProjectManagerService.UpdateManagedProjects(Token);
                OnPropertyChanged("Projects");
        }

        public void UnzipManagedProjects(string zipFilePath, string targetPath)
        {
                if (ProjectManagerService == null)
                    return;
                ProjectManagerService.UnzipManagedProjects(Token, zipFilePath, targetPath);
        }

        public void CommitProjectStats(Guid projectId)
        {
                if (ProjectManagerService == null)
                    return;
                ProjectManagerService.CommitProjectStats(Token, projectId);
        }

        /////////////////////////////////////
        ///
        /// This would be called synchronously
        /// 
        public ManagedProject GetManagedProject(Guid projectId, bool load)
        {
                // Returns null when no service exists, so callers must handle a null project.
                if (ProjectManagerService == null)
                    return null;
                return ProjectManagerService.GetManagedProject(Token, projectId, load);
        }

        /// <summary>
        /// The &amp;&amp; short-circuit makes each Can/Try lock method below answer false when no
        /// service exists, the same answer as a refused lock.
        /// </summary>
        public bool CanUnlockProject(Guid projectId)
        {
                return ProjectManagerService != null && ProjectManagerService.CanUnlockProject(Token, projectId);
        }

        public bool CanLockProject(Guid projectId, bool exclusive)
        {
                return ProjectManagerService!=null && ProjectManagerService.CanLockProject(Token, projectId, exclusive);
        }

        public bool TryLockProject(ManagedProject project, bool exclusive)
        {
                return ProjectManagerService != null && ProjectManagerService.TryLockProject(Token, project, exclusive);
        }

        public bool TryUnlockProject(ManagedProject project, bool force = false)
        {
                return ProjectManagerService != null && ProjectManagerService.TryUnlockProject(Token, project, force);
        }

        public bool TryUnlockAllProjects(bool force)
        {
                return ProjectManagerService != null && ProjectManagerService.TryUnlockAllProjects(Token, force);
        }

        public void SetProjectError(Guid projectId, string error)
        {
                if (ProjectManagerService == null)
                    return;
                ProjectManagerService.SetProjectError(Token, projectId, error);
        }

        /// <summary>
        /// Gives an empty string, not null, when no service exists.
        /// </summary>
        public string GetProjectError(Guid projectId, bool delete = false)
        {
                if (ProjectManagerService == null)
                    return string.Empty;
                return ProjectManagerService.GetProjectError(Token, projectId, delete);
        }

        /// <summary>
        /// Guid.Empty stands for "no client id" when no service exists.
        /// </summary>
        public Guid GetClientId()
        {
                if (ProjectManagerService == null)
                    return Guid.Empty;
                return ProjectManagerService.GetClientId(Token);
        }

        public void SetClientId(bool reset)
        {
                if (ProjectManagerService == null)
                    return;
                ProjectManagerService.SetClientId(Token, reset);
        }

        public ActivityCollection GetActivityCollection(Guid projectId)
        {
                if (ProjectManagerService == null)
                    return null;
                return ProjectManagerService.GetActivityCollection(Token, projectId);
        }

        public BatchCollection GetBatchCollection(Guid projectId)
        {
                if (ProjectManagerService == null)
                    return null;
                return ProjectManagerService.GetBatchCollection(Token, projectId);
        }

        /// <summary>
        /// A missing service and a null result from the service both become an empty array, so this
        /// method never returns null.
        /// </summary>
        public Guid[] GetBatchIds(Guid projectId)
        {
                if (ProjectManagerService == null)
                    return new Guid[0];
                Guid[] batchIds = ProjectManagerService.GetBatchIds(Token, projectId);
                if (batchIds == null)
                    batchIds = new Guid[0];
                return batchIds;
        }

        /// <summary>
        /// Only the missing-service case is mapped to an empty array; the service's own result is
        /// passed through unchanged.
        /// </summary>
        public BatchSnapshot[] GetBatchSnapshots(Guid projectId)
        {
                if (ProjectManagerService == null)
                    return new BatchSnapshot[0];
                return ProjectManagerService.GetBatchSnapshots(Token, projectId);
        }

        public VersionCollection GetVersionCollection(Guid projectId)
        {
                if (ProjectManagerService == null)
                    return null;
                return ProjectManagerService.GetVersionCollection(Token, projectId);
        }

        public ManagedBatch GetManagedBatch(Guid projectId, Guid batchId)
        {
                if (ProjectManagerService == null)
                    return null;
                return ProjectManagerService.GetManagedBatch(Token, projectId, batchId);
        }

        public string GetFingerPrint(string filePath)
        {
                if (ProjectManagerService == null)
                    return null;
                return ProjectManagerService.GetFingerPrint(Token, filePath);
        }

        /// <summary>
        /// -1 is the value reported when no service exists.
        /// </summary>
        public long GetFileDateTime(string filePath)
        {
                if (ProjectManagerService == null)
                    return -1;
                return ProjectManagerService.GetFileDateTime(Token, filePath);
        }

        public bool CanUnlockBatch(Guid batchId)
        {
                return ProjectManagerService != null && ProjectManagerService.CanUnlockBatch(Token, batchId);
        }

        public bool CanLockBatch(Guid batchId)
        {
                return ProjectManagerService != null && ProjectManagerService.CanLockBatch(Token, batchId);
        }

        public bool TryLockBatch(ManagedBatch batch)
        {
                return ProjectManagerService != null && ProjectManagerService.TryLockBatch(Token, batch);
        }

        public bool TryUnlockBatch(ManagedBatch batch, bool force = false)
        {
                return ProjectManagerService != null && ProjectManagerService.TryUnlockBatch(Token, batch, force);
        }

        public bool TryLockBatch(Guid projectId, ManagedBatch batch)
        {
                return ProjectManagerService != null && ProjectManagerService.TryLockBatch(Token, projectId, batch);
        }

        public bool TryUnlockBatch(Guid projectId, ManagedBatch batch, bool force = false)
        {
                return ProjectManagerService != null && ProjectManagerService.TryUnlockBatch(Token, projectId, batch, force);
        }

        #region Async methods

        /// <summary>
        /// Each async method takes the token of the current cancellation source at call time. A
        /// later CancelTask therefore reaches every operation started with that token.
        /// </summary>
        public Task<Project> LoadProject()
        {
            return _asyncService.GetProject(CancellationTokenSource.Token);
        }

        public Task DeleteManagedBatch(Guid batchId)
        {
            return _asyncService.DeleteManagedBatch(batchId, CancellationTokenSource.Token);
        }

        /// <summary>
        /// Each Cancel... method cancels the one shared source, not just the named operation, so
        /// any other async call in progress is cancelled too.
        /// </summary>
        public void CancelDeleteManagedBatch()
        {
            CancelTask();
        }

        /// <summary>
        /// The End... methods call EndTask, which does nothing here.
        /// </summary>
        public void EndDeleteManagedBatch()
        {
            EndTask();
        }

        public void CancelDeleteManagedProject()
        {
            CancelTask();
        }

        public void EndDeleteManagedProject()
        {
            EndTask();
        }

        public void CancelBatchCheckOut()
        {
            CancelTask();
        }

        public void EndBatchCheckOut()
        {
            EndTask();
        }

        public void CancelBatchCheckIn()
        {
            CancelTask();
        }

        public void EndBatchCheckIn()
        {
            EndTask();
        }


        public Task CreateManagedProject(ManagedProject template)
        {
            return _asyncService.CreateManagedProject(template, CancellationTokenSource.Token);
        }

        public void EndCreateManagedProject()
        {
            EndTask();
        }

        public Task<ManagedBatch> CreateManagedBatch(string batchName, Guid projectId, Guid batchId)
        {
            return _asyncService.CreateManagedBatch(batchName, projectId, batchId, CancellationTokenSource.Token);
        }

        /// <summary>
        /// From here to the counters, the methods call ProjectManagerService without a null check,
        /// so they need the repository folder to have existed at construction.
        /// </summary>
        public void SaveManagedBatchState(ManagedBatch managedBatch)
        {
                ProjectManagerService.SaveManagedBatchState(Token, managedBatch);
        }

        public ContentState LoadManagedBatchState(ManagedBatch managedBatch)
        {
          
                return ProjectManagerService.LoadManagedBatchState(Token, managedBatch);
        }

        public void UpdateManagedBatch(ManagedBatch managedBatch)
        {
                ProjectManagerService.UpdateManagedBatch(Token, managedBatch);
        }

        public void UpdateManagedBatch(ManagedBatch managedBatch, ActivityStatus status, Guid userId, string comment, string activity, bool sequenced)
        {
                ProjectManagerService.UpdateManagedBatch(Token, managedBatch, status, userId, comment, activity, sequenced);
        }

        public void UpdateManagedBatch(ManagedBatch managedBatch, ActivityStatus status, Guid userId, string comment, bool nextActivity)
        {
                ProjectManagerService.UpdateManagedBatch(Token, managedBatch, status, userId, comment, nextActivity);
        }

        /// <summary>
        /// This overload forwards to UpdateManagedBatchStats and records progress as a maximum and
        /// a current value, e.g. 40 of 100.
        /// </summary>
        public void UpdateManagedBatch(ManagedBatch managedBatch, int completionMax, int completionValue)
        {
                ProjectManagerService.UpdateManagedBatchStats(Token, managedBatch, completionMax, completionValue);
        }

        /// <summary>
        /// Calls the service directly, without the async helper or the cancellation token.
        /// </summary>
        public ManagedBatch CreateManagedBatchSync(string batchName, Guid projectId, Guid batchId)
        {
            return ProjectManagerService.CreateManagedBatch(Token, batchName, projectId, batchId);
        }

        /// <summary>
        /// Counters
        /// </summary>

        public void WriteCounter(ManagedProject project, string name, int counter)
        {
            ProjectManagerService.WriteCounter(Token, project, name, counter);
        }

        public int ReadCounter(ManagedProject project, string type, IndexingType indexingType)
        {
            return ProjectManagerService.ReadCounter(Token, project, type, indexingType);
        }

        /// <summary>
        /// Same as the overload above, but also returns a date string through the out parameter.
        /// </summary>
        public int ReadCounter(ManagedProject project, string type, out string date, IndexingType indexingType)
        {
            return ProjectManagerService.ReadCounter(Token, project, type, out date, indexingType);
        }

        public void IncrementCounter(ManagedProject project, ItemType type, string name)
        {
            ProjectManagerService.IncrementCounter(Token, project, type, name);
        }

        public void WriteCounters(ManagedProject project)
        {
            ProjectManagerService.WriteCounters(Token, project);
        }

        public void WriteSettingsCounters(ManagedProject project)
        {
            ProjectManagerService.WriteSettingsCounters(Token, project);
        }


        #endregion


        /// <summary>
        /// After this call every async method gets an already-cancelled token until InitCancel
        /// installs a new source.
        /// </summary>
        public void CancelTask()
        {
            // Cancel whatever is active
            CancellationTokenSource.Cancel();
        }
      
        /// <summary>
        /// Empty and static; the End... methods need no cleanup in the local service.
        /// </summary>
        private static void EndTask()
        {
        }

        /// <summary>
        /// Guid.Empty until a token login succeeds; sent with every service call.
        /// </summary>
        public Guid Token { get; private set; }

        /// <summary>
        /// Login
        /// </summary>
        public Guid? Login(string username, string passwordHash, string passwordSalt, bool interactive = true)
        {
                // Needs ProjectManagerService; Init reaches this only after the Available check
                // has created it.
                return ProjectManagerService.Login(username, passwordHash, passwordSalt, interactive);
        }

        /// <summary>
        /// Logging
        /// </summary>

        public void Log(string message, string project, string batch = null, string activity = null, string status = null)
        {
            // Skips logging when no service exists. Each entry carries the current name and IP,
            // which are null after Logout.
            if (ProjectManagerService == null)
                return;
            ProjectManagerService.Log(Token, message, _currentUsername, _currentIp, project, batch, activity, status);
        }

        public void ConcatLog(string file)
        {
            ProjectManagerService.ConcatLog(Token, file);
        }

        public void CleanupLog()
        {
            // Unlike the other calls, cleanup is passed no token.
            ProjectManagerService.CleanupLog();
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Checks for subscribers first, because invoking an event with no handlers would
        /// dereference null.
        /// </summary>
        protected void OnPropertyChanged(string name)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(name));
        }

        public Task DeleteManagedProject(Guid projectId)
        {
            return _asyncService.DeleteManagedProject(projectId, CancellationTokenSource.Token);
        }


        public Task<Project> LoadProject(ManagedProject managedProject)
        {
            return _asyncService.GetProject(managedProject, CancellationTokenSource.Token);
        }

        public Project DownloadProjectSync(ManagedProject managedProject)
        {
            return null;
        }

        public Task PutProject(ManagedProject managedProject, Project project, bool isNew)
        {
            // The isNew flag is passed through to the helper unchanged.
            return _asyncService.PutProject(managedProject, project, isNew, CancellationTokenSource.Token);
        }

        // Checkout the managed batch tree represented by the root
        // If the status node exists then we expect the locking of a node = locking of entire tree
        public Task BatchCheckOut(Guid projectId, Guid batchId, Node rootNode)
        {
            return _asyncService.BatchCheckOutAsync(projectId, batchId, rootNode, CancellationTokenSource.Token);
        }

        // Save a node tree as a managed batch .
        // Note: CheckIn also uploads the nodes
        // Locking of nodes will prevent this operation from locking out the project

        public Task BatchCheckIn(ManagedProject managedProject, Node batchNode)
        {
            return _asyncService.BatchCheckInAsync(managedProject, batchNode, CancellationTokenSource.Token);
        }

        /// <summary>
        /// Both file methods return a string synchronously while still passing the shared
        /// cancellation token.
        /// </summary>
        public string GetProjectFiles(ManagedProject managedProject)
        {
            return _asyncService.GetProjectFiles(managedProject, CancellationTokenSource.Token);
        }

        public string DownloadProjectFiles(ManagedProject managedProject)
        {
            return _asyncService.DownloadProjectFiles(managedProject, CancellationTokenSource.Token);
        }

        // Upload and download batch

        public long DownloadBatchSync(Guid projectId, Guid batchId)
        {
            // Returns a count as a long from the helper, blocking the caller until it finishes.
            return _asyncService.DownloadBatchSync(projectId, batchId, CancellationTokenSource.Token);
        }

        // Returns nbr of files uploaded

        public long UploadBatchSync(Guid projectId, Guid batchId)
        {
            return _asyncService.UploadBatchSync(projectId, batchId, CancellationTokenSource.Token);
        }

     }
}
