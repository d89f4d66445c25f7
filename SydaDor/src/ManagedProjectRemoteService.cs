/*
 * Implements the same project service interfaces as the local service by forwarding calls to a
 * ProjectClient addressed by the server's host and port. The expected order is: check
 * availability, Open the client, Init it with a configuration, then Login. The token and
 * cancellation source live inside the client, while this class keeps the cached project list, the
 * user name and IP, and the last connection error. The project table refresh and the calls that
 * replace the cancellation source, end the session or close the connection are serialized with
 * lock on the client.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Net;
using System.Net.Sockets;
using System.ServiceModel;
using System.Threading;
using System.Threading.Tasks;
using IPSxCore;

namespace SydaDor
{
    public class ManagedProjectRemoteService : IManagedProjectService, ILoginService, IIdentificationTokenSource, INotifyPropertyChanged
    {
        // Implements proper cancellation
        protected ProjectClient client;

        /// <summary>
        /// A cache that is filled only by UpdateManagedProjects or the Projects setter; the getter
        /// never queries the client.
        /// </summary>
        List<ManagedProjectTO> projects;
        string _currentUsername;
        string _currentIp;
        
        protected void WriteLine(string message)
        {
        }
       
        /// <summary>
        /// Only builds the client from "host:port", e.g. host "srv" and port 8000 give "srv:8000".
        /// This constructor does not call Open.
        /// </summary>
        public ManagedProjectRemoteService(ManagedProjectServer server)
        {
            Server = server;
            client = new ProjectClient(server.Host + ":" + server.Port);
        }

        /// <summary>
        /// Returns false with ConnectionError set in both failure cases: the server's own error
        /// when it reports itself unavailable, or a fixed message when the client fails to open. On
        /// success ConnectionError keeps its previous value.
        /// </summary>
        public bool Open()
        {
            if (! Server.Available)
            {
                ConnectionError = Server.ConnectionError;
                return false;
            }
            if (!client.Open())
            {
                ConnectionError = "Unable to open connection";
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns false without touching ConnectionError when the server is unavailable or there
        /// is no client. Otherwise any exception while building the service or initialising the
        /// client becomes false, with its message wrapped, e.g. "Unable to init connection
        /// (timeout)".
        /// </summary>
        public bool Init()
        {
            if (!Server.Available)
                return false;

            if (client == null)
                return false;
            bool error = false;
            try
            {
                ProjectManagerService = new ProjectManagerService(this as ProjectManagerRemoteService);
            (  client).Init(ProjectManagerService.CurrentConfiguration);
            }
            catch (Exception x)
            {
                error = true;
                ConnectionError = "Unable to init connection (" + x.Message +")";
            }

            if (error)
                return false;
            return true;
        }

        public ProjectManagerService ProjectManagerService { get; private set; }

        public ManagedProjectServer Server { get; private set; }

        public override string ToString()
        {
            // Example: name "Main", host "srv", unavailable gives "Shared Projects on Main (srv) -
            // Unavailable"; the suffix is empty while available.
            return "Shared Projects on " + Server.Name + " (" + Server.Host + ")" + (Available ? "" : " - Unavailable");
        }

        /// <summary>
        /// Refreshes the server state that Available, Open and Init read.
        /// </summary>
        public void CheckAvailability()
        {
            Server.CheckAvailability();
        }
        
        public string Name
        {
            get
            {
                return Server.Name + " (" + Server.Host + ")";
            }
        }

        public bool Available
        {
            get { return Server.Available; }
        }

        public string ConnectionError { get; private set; }

        /// <summary>
        /// The getter replaces null with an empty list, so it never returns null. The setter raises
        /// PropertyChanged only when a different list instance is assigned.
        /// </summary>
        public List<ManagedProjectTO> Projects
        {
            get
            {
                if (projects == null)
                    projects = new List<ManagedProjectTO>();
                return projects;
            }
            set
            {
                if (projects == value)
                    return;
                projects = value;
                OnPropertyChanged("Projects");
            }
        }

        public void Ping()
        {
            client.Ping();
        }

        /// <summary>
        /// Queries the client every time and leaves the cached Projects list unchanged.
        /// </summary>
        public List<ManagedProjectTO> GetManagedProjectTable()
        {
            return (client).GetManagedProjectTable();
        }

        public ManagedProject GetManagedProject(Guid projectId, bool load)
        {
            return client.GetManagedProject(projectId, load);
        }

        /// <summary>
        /// Under the client lock, asks the server to refresh and then reads the new table, so
        /// InitCancel, Logout or Close cannot run between the two calls. The field is assigned
        /// directly, so no PropertyChanged is raised here.
        /// </summary>
        public void UpdateManagedProjects()
        {
            lock (client)
            {
                (  client).UpdateManagedProjects();
                projects = (client).GetManagedProjectTable();
            }
        }

        public void UnzipManagedProjects(string zipFilePath, string targetPath)
        {
            (client).UnzipManagedProjects(zipFilePath, targetPath);
        }

        public ActivityCollection GetActivityCollection(Guid projectId)
        {
            return (client).GetActivityCollection(projectId);
        }

        public BatchCollection GetBatchCollection(Guid projectId)
        {
            return (client).GetBatchCollection(projectId);
        }

        /// <summary>
        /// A null result from the client becomes an empty array.
        /// </summary>
        public Guid[] GetBatchIds(Guid projectId)
        {
            Guid[] ids = null;
            ids = (client).GetBatchIds(projectId);
            if (ids == null)
                ids = new Guid[0];
            return ids;
        }

        public BatchSnapshot[] GetBatchSnapshots(Guid projectId)
        {
            return (client).GetBatchSnapshots(projectId);
        }

        public VersionCollection GetVersionCollection(Guid projectId)
        {
            return (client).GetVersionCollection(projectId);
        }

        public ManagedBatch GetManagedBatch(Guid projectId, Guid batchId)
        {
            return (client).GetManagedBatch(projectId, batchId);
        }

        public void CommitProjectStats(Guid projectId)
        {
            (client).CommitProjectStats(projectId);
        }

        /// <summary>
        /// Returns the client's task directly; cancelling it goes through the client's own source
        /// via CancelTask.
        /// </summary>
        public Task<Project> LoadProject()
        {
            return (client).GetProject();
        }

        /// <summary>
        /// Like the other Cancel... methods, this cancels every operation on the client's shared
        /// source.
        /// </summary>
        public void CancelBatchCheckOut()
        {
            CancelTask();
        }

        public void EndBatchCheckOut()
        {
            EndTask();
        }

        public Task DeleteManagedBatch(Guid batchId)
        {
            return (client).DeleteManagedBatch(batchId);
        }

        public void CancelDeleteManagedBatch()
        {
            CancelTask();
        }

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

        public void SetProjectError(Guid projectId, string error)
        {
            (client).SetProjectError(projectId, error);
        }

        public string GetProjectError(Guid projectId, bool delete = false)
        {
            return (client).GetProjectError(projectId, delete);
        }

        public Guid GetClientId()
        {
            return (client).GetClientId();
        }

        public void SetClientId(bool reset)
        {
            (client).SetClientId(reset);
        }

        public bool CanUnlockProject(Guid projectId)
        {
            return (client).CanUnlockProject(projectId);
        }

        public bool CanLockProject(Guid projectId, bool exclusive)
        {
            return (client).CanLockProject(projectId, exclusive);
        }

        public bool TryLockProject(ManagedProject project, bool exclusive)
        {
            return (client).TryLockProject(project, exclusive);
        }

        public bool TryUnlockProject(ManagedProject project, bool force = false)
        {
            return (client).TryUnlockProject(project, force);
        }

        public bool TryUnlockAllProjects(bool force)
        {
            return (client).TryUnlockAllProjects(force);
        }

        public void CancelBatchCheckIn()
        {
            CancelTask();
        }

        public void EndBatchCheckIn()
        {
            EndTask();
        }

        public bool CanUnlockBatch(Guid batchId)
        {
            return (client).CanUnlockBatch(batchId);
        }

        public bool CanLockBatch(Guid batchId)
        {
            return (client).CanLockBatch(batchId);
        }

        public bool TryLockBatch(ManagedBatch batch)
        {
            return (client).TryLockBatch(batch);
        }

        public bool TryUnlockBatch(ManagedBatch batch, bool force = false)
        {
            return (client).TryUnlockBatch(batch, force);
        }

        public bool TryLockBatch(Guid projectId, ManagedBatch batch)
        {
            return (client).TryLockBatch(projectId, batch);
        }

        public bool TryUnlockBatch(Guid projectId, ManagedBatch batch, bool force = false)
        {
            return (client).TryUnlockBatch(projectId, batch, force);
        }

        public Task<ManagedBatch> CreateManagedBatch(string batchName, Guid projectId, Guid batchId)
        {
            return (client).CreateManagedBatch(batchName, projectId, batchId);
        }

        public Task CreateManagedProject(ManagedProject template)
        {
            return (client).CreateManagedProject(template);
        }

        public void SaveManagedBatchState(ManagedBatch managedBatch)
        {
            (client).SaveManagedBatchState(managedBatch);
        }
        
        public ContentState LoadManagedBatchState(ManagedBatch managedBatch)
        {
            return (client).LoadManagedBatchState(managedBatch);
        }
        
        public void UpdateManagedBatch(ManagedBatch managedBatch)
        {
            (client).UpdateManagedBatch(managedBatch);
        }

        public void UpdateManagedBatch(ManagedBatch managedBatch, ActivityStatus status, Guid userId, string comment, bool nextActivity)
        {
            (client).UpdateManagedBatch(managedBatch, status, userId, comment, nextActivity);
        }

        public void UpdateManagedBatch(ManagedBatch managedBatch, ActivityStatus status, Guid userId, string comment, string activity, bool sequenced)
        {
            (client).UpdateManagedBatch(managedBatch, status, userId, comment, activity, sequenced);
        }

        public void UpdateManagedBatch(ManagedBatch managedBatch, int completionMax, int completionValue)
        {
            (client).UpdateManagedBatch(managedBatch, completionMax, completionValue);
        }

        public void EndCreateManagedProject()
        {
            EndTask();
        }
       
        /// <summary>
        /// Cancels the client's source, so every async client call using it stops. InitCancel must
        /// run before the next operation gets a usable token.
        /// </summary>
        public void CancelTask()
        {
            // only applies to async wcf traffic
            (client).CancellationTokenSource.Cancel();
        }

        /// <summary>
        /// Holds the client lock while disposing the old source and installing a new one, so a
        /// parallel Logout or Close does not interleave with the swap.
        /// </summary>
        public void InitCancel()
        {
            lock (client)
            {
                if (client.CancellationTokenSource != null)
                    client.CancellationTokenSource.Dispose();
                client.CancellationTokenSource = new CancellationTokenSource();   // this will support subsequent cancellations
            }
        }

        /// <summary>
        /// Empty; the End... methods need no cleanup on the remote side.
        /// </summary>
        void EndTask()
        {
        }


        public string CurrentUsername
        {
            get { return _currentUsername;  }
        }

        /// <summary>
        /// Returns the first IPv4 address of the local host as text, or "?" when there is none.
        /// </summary>
        private string getLocalIp()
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
        /// A null or Guid.Empty token means failure and leaves the session fields unchanged. On
        /// success the name is stored as typed, the local IPv4 address is recorded and "Login" is
        /// passed to Log.
        /// </summary>
        public bool Login(string username, string password, bool interactive = true)
        {
            Guid? hashId = Login(username, password, "", interactive);
            if (hashId.HasValue && !hashId.Equals(Guid.Empty))
            {
                _currentUsername = username;
                _currentIp = getLocalIp();
                Log("Login", null, null, null, null);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Under the client lock, ends the server session and closes the client without aborting,
        /// then clears the name and IP.
        /// </summary>
        public void Logout()
        {
            lock (client)
            {
                Log("Logout", null, null, null, null);
                (client).Logout();
                client.Close(false); // abort if necessary
                _currentUsername = null;
                _currentIp = null;
            }
        }

        /// <summary>
        /// Passes abort to the client while holding the lock, so a close never interleaves with a
        /// refresh or a Logout.
        /// </summary>
        public void Close(bool abort = false)
        {
            lock (client)
            {
                (client).Close(abort);
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Copies the handler to a local first, so an unsubscribe on another thread between the
        /// check and the call cannot leave it null.
        /// </summary>
        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler temp = PropertyChanged;
            if (temp != null)
            {
                temp(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Token is output of login
        /// </summary>
        public Guid Token 
        {
            // Read from the client on every access, so it always reflects the client's last login;
            // this class keeps no copy.
            get { return (client).Token; }
        }

        /// <summary>
        /// Login
        /// </summary>
        public Guid? Login(string username, string passwordHash, string passwordSalt, bool interactive = true)
        {
            // Forwards hash and salt unchanged; unlike the two-argument Login, this sets no user
            // name or IP.
            return (client).Login(username, passwordHash, passwordSalt, interactive);
        }
        /// <summary>
        /// Always interactive, and like the four-argument Login it leaves the stored name and IP
        /// unchanged.
        /// </summary>
        public Guid? Relogin(string username, string passwordHash, string passwordSalt)
        {
            return (client).Login(username, passwordHash, passwordSalt, true);
        }
        public void Log(string message, string project, string batch = null, string activity = null, string status = null)
        {
        }

        public void ConcatLog(string path)
        {
            // Not supported for remote clients
        }

        public void CleanupLog()
        {
            // Not supported for remote clients
        }

        public Task DeleteManagedProject(Guid projectId)
        {
            return (client).DeleteManagedProject(projectId);
        }

        public Task<Project> LoadProject(ManagedProject managedProject)
        {
            return (client).GetProject(managedProject);
        }

        /// <summary>
        /// Start followed by Result relies on the client returning an unstarted task, because
        /// Task.Start throws on a task that is already running. Result then blocks the caller until
        /// the project arrives.
        /// </summary>
        public Project DownloadProjectSync(ManagedProject managedProject)
        {
            Task<Project> t = (client).DownloadProject(managedProject);
            t.Start();
            return t.Result;
        }

        public Task PutProject(ManagedProject managedProject, Project project, bool isNew)
        {
            return (client).PutProject(managedProject, project, isNew);
        }

        // Checkout the managed batch tree represented by the root
        // If the status node exists then we expect the locking of a node = locking of entire tree
        public Task BatchCheckOut(Guid projectId, Guid batchId, Node rootNode)
        {
            // The client's Task<string> is returned as a plain Task, so callers of this interface
            // method never see the string result.
            Task<string> t =  (client).BatchCheckOutAsync(projectId,batchId, rootNode);
            return t;
        }

        // Save a node tree as a managed batch.
        // Note: CheckIn also uploads the nodes
        // Locking of nodes will prevent this operation from locking out the project
        public Task BatchCheckIn(ManagedProject managedProject, Node batchNode)
        {
            // As with check-out, the string result of the client task is hidden behind the Task
            // type.
            Task<string> t = (client).BatchCheckInAsync(managedProject, batchNode);
            return t;
        }

        /// <summary>
        /// Blocks until the client returns the string result; no cancellation token is passed from
        /// this side.
        /// </summary>
        public string GetProjectFiles(ManagedProject managedProject)
        {
           return (client).GetProjectFiles(managedProject);
        }

        public string DownloadProjectFiles(ManagedProject managedProject)
        {
            return (client).DownloadProjectFiles(managedProject);
        }

        // Synchronous upload and downloading of batch

        // Uploads all files under root data node folder for the specified batch
        // In a sense this is a remote checkin. You need to do BatchCheckout first
        // Returns number of files uploaded
        public long UploadBatchSync(Guid projectId, Guid batchId)
        {
          return (client).UploadBatchSync(projectId, batchId);
        }

        // Downloads files
        public long DownloadBatchSync(Guid projectId, Guid batchId)
        {
            // Like the upload, this returns the client's long result and blocks until the transfer
            // completes.
            return (client).DownloadBatchSync(projectId, batchId);
        }

        // sync. methods that need to be used in command line environment (cannot use Task as .Start() fails)

        public ManagedBatch CreateManagedBatchSync(string batchName, Guid batchId, Guid versionId)
        {
            // Runs without a Task, so no Start call is needed, which matters in the command-line
            // case noted above.
            return (client).CreateManagedBatchSync(batchName, batchId, versionId);
        }

        /// <summary>
        /// Counters
        /// </summary>

        public void WriteCounter(ManagedProject project, string name, int counter)
        {
            // The counter calls go straight to the client without the lock and without a token,
            // which the client supplies itself.
            client.WriteCounter(project, name, counter);
        }

        public int ReadCounter(ManagedProject project, string type, IndexingType indexingType)
        {
            return client.ReadCounter(project, type, indexingType);
        }

        public int ReadCounter(ManagedProject project, string type, out string date, IndexingType indexingType)
        {
            // Same as the overload above, but also returns a date string through the out
            // parameter.
            return client.ReadCounter(project, type, out date, indexingType);
        }

        public void IncrementCounter(ManagedProject project, ItemType type, string name)
        {
            client.IncrementCounter(project, type, name);
        }

        public void WriteCounters(ManagedProject project)
        {
            client.WriteCounters(project);
        }

        public void WriteSettingsCounters(ManagedProject project)
        {
            // Like the other counter calls, this forwards the project and returns nothing.
            client.WriteSettingsCounters(project);
        }
    }
}
