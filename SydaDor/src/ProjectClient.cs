/*
 * Connects to a project server over two WCF channels: text messages for ordinary calls and MTOM
 * for file streams, both at addresses built from "host:port". Open creates both proxies and pings
 * them, Login stores the token that every later call passes, and Init builds a ProjectAsyncService
 * over the two channels with this client as its token source. The call methods need Open and
 * Login, while the transfer methods forward to that service and so also need Init. Transfer tasks
 * come back unstarted, carrying the cancellation token of whatever CancellationTokenSource is set
 * when each one is made.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Threading;
using System.Threading.Tasks;
using IPSxCore;

namespace SydaDor
{
    /// <summary>
    /// The client side of a project server: WCF proxies of the two contracts (IProjectServiceHttp
    /// for the calls at "http://&lt;host:port&gt;/ProjectService/http", IProjectServiceMtom for the
    /// file streams at ".../mtom"), the sign-in token every call carries, and the transfers
    /// (ProjectAsyncService over both proxies). Open, Login and Init come first.
    /// </summary>
    public class ProjectClient : IIdentificationTokenSource
    {
        /// <summary>Buffer size of the file streams.</summary>
        public static int BlockSize { get; set; } = 0x10000;

        /// <summary>
        /// Exposes the channel that ClientBase creates, so ProjectAsyncService can call the
        /// contract directly.
        /// </summary>
        private class HttpProxy : ClientBase<IProjectServiceHttp>
        {
            public HttpProxy(Binding binding, EndpointAddress address) : base(binding, address) { }
            public IProjectServiceHttp Service => Channel;
        }

        private class MtomProxy : ClientBase<IProjectServiceMtom>
        {
            public MtomProxy(Binding binding, EndpointAddress address) : base(binding, address) { }
            public IProjectServiceMtom Service => Channel;
        }

        private readonly string _endpoint;
        private HttpProxy _http;
        private MtomProxy _mtom;
        private ProjectAsyncService _async;

        /// <param name="endpoint">"host:port" of the server.</param>
        public ProjectClient(string endpoint)
        {
            _endpoint = endpoint;
            CancellationTokenSource = new CancellationTokenSource();
        }

        public Guid Token { get; private set; }

        public CancellationTokenSource CancellationTokenSource { get; set; }

        /// <summary>
        /// Read on every call, so replacing CancellationTokenSource affects only tasks created
        /// afterwards; tasks made earlier keep the old token.
        /// </summary>
        private CancellationToken Cancel => CancellationTokenSource.Token;

        private IProjectServiceHttp Http => _http.Service;

        #region Connection

        private static Binding CreateBinding(WSMessageEncoding encoding)
        {
            // No security, with reliable sessions on; the second argument enables them.
            var binding = new WSHttpBinding(SecurityMode.None, true)
            {
                MessageEncoding = encoding,
                MaxReceivedMessageSize = int.MaxValue,
                SendTimeout = TimeSpan.FromMinutes(10),
                ReceiveTimeout = TimeSpan.FromMinutes(10),
            };
            // With the message size at int.MaxValue (about 2 GB), these quotas are raised too, so
            // large arrays and strings in a message are not rejected.
            binding.ReaderQuotas.MaxArrayLength = int.MaxValue;
            binding.ReaderQuotas.MaxStringContentLength = int.MaxValue;
            return binding;
        }

        /// <summary>Creates and opens both channels; false when the server cannot be reached.</summary>
        public bool Open()
        {
            try
            {
                // Text encoding carries the ordinary calls, and MTOM, the next line, carries file
                // content as binary parts.
                _http = new HttpProxy(CreateBinding(WSMessageEncoding.Text), new EndpointAddress("http://" + _endpoint + "/ProjectService/http"));
                _mtom = new MtomProxy(CreateBinding(WSMessageEncoding.Mtom), new EndpointAddress("http://" + _endpoint + "/ProjectService/mtom"));
                _http.Open();
                _mtom.Open();
                // One call on each channel makes an unreachable or failing server throw here, so
                // Open returns false instead of failing on the first real call.
                Ping();
                return true;
            }
            catch (Exception ex)
            {
                Log.TraceException(ex, "ProjectClient.Open " + _endpoint);
                // Aborts whichever proxies were created before the failure.
                Close(true);
                return false;
            }
        }

        /// <summary>Prepares the transfers once signed in; configuration is the server's as downloaded.</summary>
        public void Init(ProjectManager configuration)
        {
            // Passing this client as the token source means the service reads Token at each call,
            // so a later Login is still picked up.
            _async = new ProjectAsyncService(this, configuration, _http.Service, _mtom.Service);
        }

        public void Close(bool abort)
        {
            // Either proxy may be null when Open failed before creating it or was never called.
            foreach (ICommunicationObject proxy in new ICommunicationObject[] { _http, _mtom })
            {
                if (proxy == null)
                    continue;
                try
                {
                    // A faulted channel cannot be closed gracefully, and Close on it would throw.
                    if (abort || proxy.State == CommunicationState.Faulted)
                        proxy.Abort();
                    else
                        proxy.Close();
                }
                catch (Exception)
                {
                    // A graceful Close can itself throw, for example on a timeout, so the proxy is
                    // aborted to release it anyway.
                    proxy.Abort();
                }
            }
        }

        public void Ping()
        {
            Http.HttpPing();
            _mtom.Service.MtomPing();
        }

        /// <summary>Signs in; the token is kept for the calls that follow. Null when it fails.</summary>
        public Guid? Login(string username, string passwordHash, string passwordSalt, bool interactive)
        {
            try
            {
                // If Login throws, the assignment never happens and Token keeps its previous value
                // (Guid.Empty before any sign-in).
                Token = Http.Login(username, passwordHash, passwordSalt, interactive);
                return Token;
            }
            catch (Exception ex)
            {
                Log.TraceException(ex, "ProjectClient.Login");
                return null;
            }
        }

        public void Logout()
        {
            // Token is not cleared, so later calls still send it.
            Http.Logout(Token);
        }

        #endregion

        #region Calls

        /// <summary>
        /// Each call forwards Token on the text channel; failures propagate to the caller, since
        /// nothing is caught here.
        /// </summary>
        public List<ManagedProjectTO> GetManagedProjectTable() => Http.GetManagedProjectTable(Token);
        public ManagedProject GetManagedProject(Guid projectId, bool load) => Http.GetManagedProject(Token, projectId, load);
        public void UpdateManagedProjects() => Http.UpdateManagedProjects(Token);
        public void UnzipManagedProjects(string zipFilePath, string targetPath) => Http.UnzipManagedProjects(Token, zipFilePath, targetPath);
        public void CommitProjectStats(Guid projectId) => Http.CommitProjectStats(Token, projectId);
        public UserCollection GetUserCollection() => Http.GetUserCollection(Token);
        public GroupCollection GetGroupCollection() => Http.GetGroupCollection(Token);
        public PermissionCollection GetPermissionCollection() => Http.GetPermissionCollection(Token);
        public ActivityCollection GetActivityCollection(Guid projectId) => Http.GetActivityCollection(Token, projectId);
        public BatchCollection GetBatchCollection(Guid projectId) => Http.GetBatchCollection(Token, projectId);
        public Guid[] GetBatchIds(Guid projectId) => Http.GetBatchIds(Token, projectId);
        public BatchSnapshot[] GetBatchSnapshots(Guid projectId) => Http.GetBatchSnapshots(Token, projectId);
        public VersionCollection GetVersionCollection(Guid projectId) => Http.GetVersionCollection(Token, projectId);
        public ManagedBatch GetManagedBatch(Guid projectId, Guid batchId) => Http.GetManagedBatch(Token, projectId, batchId);
        public void SetProjectError(Guid projectId, string error) => Http.SetProjectError(Token, projectId, error);
        public string GetProjectError(Guid projectId, bool delete) => Http.GetProjectError(Token, projectId, delete);
        public Guid GetClientId() => Http.GetClientId(Token);
        public void SetClientId(bool reset) => Http.SetClientId(Token, reset);
        public bool CanUnlockProject(Guid projectId) => Http.CanUnlockProject(Token, projectId);
        public bool CanLockProject(Guid projectId, bool exclusive) => Http.CanLockProject(Token, projectId, exclusive);
        public bool TryLockProject(ManagedProject project, bool exclusive) => Http.TryLockProject(Token, project, exclusive);
        public bool TryUnlockProject(ManagedProject project, bool force) => Http.TryUnlockProject(Token, project, force);
        public bool TryUnlockAllProjects(bool force) => Http.TryUnlockAllProjects(Token, force);
        public bool CanUnlockBatch(Guid batchId) => Http.CanUnlockBatch(Token, batchId);
        public bool CanLockBatch(Guid batchId) => Http.CanLockBatch(Token, batchId);
        public bool TryLockBatch(ManagedBatch batch) => Http.TryLockBatch(Token, batch);
        public bool TryUnlockBatch(ManagedBatch batch, bool force) => Http.TryUnlockBatch(Token, batch, force);
        public bool TryLockBatch(Guid projectId, ManagedBatch batch) => Http.TryLockBatch(Token, projectId, batch);
        public bool TryUnlockBatch(Guid projectId, ManagedBatch batch, bool force) => Http.TryUnlockBatch(Token, projectId, batch, force);
        public void SaveManagedBatchState(ManagedBatch managedBatch) => Http.SaveManagedBatchState(Token, managedBatch);
        public ContentState LoadManagedBatchState(ManagedBatch managedBatch) => Http.LoadManagedBatchState(Token, managedBatch);
        public void UpdateManagedBatch(ManagedBatch managedBatch) => Http.UpdateManagedBatch(Token, managedBatch);
        public void UpdateManagedBatch(ManagedBatch managedBatch, ActivityStatus status, Guid userId, string comment, bool nextActivity) => Http.UpdateManagedBatch(Token, managedBatch, status, userId, comment, nextActivity);
        public void UpdateManagedBatch(ManagedBatch managedBatch, ActivityStatus status, Guid userId, string comment, string activity, bool sequenced) => Http.UpdateManagedBatch(Token, managedBatch, status, userId, comment, activity, sequenced);
        /// <summary>
        /// This overload goes to a differently named contract operation, UpdateManagedBatchStats.
        /// </summary>
        public void UpdateManagedBatch(ManagedBatch managedBatch, int completionMax, int completionValue) => Http.UpdateManagedBatchStats(Token, managedBatch, completionMax, completionValue);
        /// <summary>
        /// Runs at once, unlike CreateManagedBatch below, which returns an unstarted task.
        /// </summary>
        public ManagedBatch CreateManagedBatchSync(string batchName, Guid projectId, Guid batchId) => Http.CreateManagedBatch(Token, batchName, projectId, batchId);
        public void WriteCounter(ManagedProject project, string name, int counter) => Http.WriteCounter(Token, project, name, counter);
        public int ReadCounter(ManagedProject project, string type, IndexingType indexingType) => Http.ReadCounter(Token, project, type, indexingType);
        public int ReadCounter(ManagedProject project, string type, out string date, IndexingType indexingType) => Http.ReadCounter(Token, project, type, out date, indexingType);
        public void IncrementCounter(ManagedProject project, ItemType type, string name) => Http.IncrementCounter(Token, project, type, name);
        public void WriteCounters(ManagedProject project) => Http.WriteCounters(Token, project);
        public void WriteSettingsCounters(ManagedProject project) => Http.WriteSettingsCounters(Token, project);

        #endregion

        #region Transfers (unstarted tasks)

        /// <summary>
        /// Every Task here must be started, or run synchronously, by the caller; nothing runs until
        /// then.
        /// </summary>
        public Task<Project> GetProject() => _async.GetProject(Cancel);
        public Task<Project> GetProject(ManagedProject managedProject) => _async.GetProject(managedProject, Cancel);
        public Task<Project> DownloadProject(ManagedProject managedProject) => _async.DownloadProject(managedProject, Cancel);
        public Task PutProject(ManagedProject managedProject, Project project, bool isNew) => _async.PutProject(managedProject, project, isNew, Cancel);
        /// <summary>
        /// Returns the local project folder path without contacting the server.
        /// </summary>
        public string GetProjectFiles(ManagedProject managedProject) => _async.GetProjectFiles(managedProject, Cancel);
        /// <summary>
        /// Runs at once: it fetches changed files and returns the folder they went to, which lies
        /// in the local repository when the configuration is remote.
        /// </summary>
        public string DownloadProjectFiles(ManagedProject managedProject) => _async.DownloadProjectFiles(managedProject, Cancel);
        public Task CreateManagedProject(ManagedProject template) => _async.CreateManagedProject(template, Cancel);
        public Task DeleteManagedProject(Guid projectId) => _async.DeleteManagedProject(projectId, Cancel);
        public Task<ManagedBatch> CreateManagedBatch(string batchName, Guid projectId, Guid batchId) => _async.CreateManagedBatch(batchName, projectId, batchId, Cancel);
        public Task DeleteManagedBatch(Guid batchId) => _async.DeleteManagedBatch(batchId, Cancel);
        /// <summary>
        /// The task locks the batch on the server and throws if the batch is missing or already
        /// locked.
        /// </summary>
        public Task<string> BatchCheckOutAsync(Guid projectId, Guid batchId, Node rootNode) => _async.BatchCheckOutAsync(projectId, batchId, rootNode, Cancel);
        public Task<string> BatchCheckInAsync(ManagedProject managedProject, Node batchNode) => _async.BatchCheckInAsync(managedProject, batchNode, Cancel);
        /// <summary>
        /// Runs at once and returns bytes sent; the download below returns the number of files
        /// written.
        /// </summary>
        public long UploadBatchSync(Guid projectId, Guid batchId) => _async.UploadBatchSync(projectId, batchId, Cancel);
        public long DownloadBatchSync(Guid projectId, Guid batchId) => _async.DownloadBatchSync(projectId, batchId, Cancel);

        #endregion
    }
}
