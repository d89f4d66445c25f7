using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using IPSxCore;

namespace SydaDor
{
    /// <summary>
    /// A repository of managed projects and batches, local (ManagedProjectLocalService) or on a
    /// server (ManagedProjectRemoteService). The Task members come back unstarted: the caller
    /// starts them or runs them synchronously.
    /// </summary>
    public interface IManagedProjectService : ILoginService
    {
        string Name { get; }
        bool Available { get; }
        ManagedProjectServer Server { get; }
        ProjectManagerService ProjectManagerService { get; }
        List<ManagedProjectTO> Projects { get; }

        void InitCancel();
        void CancelTask();

        List<ManagedProjectTO> GetManagedProjectTable();
        void UpdateManagedProjects();
        void UnzipManagedProjects(string zipFilePath, string targetPath);
        void CommitProjectStats(Guid projectId);
        ManagedProject GetManagedProject(Guid projectId, bool load);

        bool CanUnlockProject(Guid projectId);
        bool CanLockProject(Guid projectId, bool exclusive);
        bool TryLockProject(ManagedProject project, bool exclusive);
        bool TryUnlockProject(ManagedProject project, bool force = false);
        bool TryUnlockAllProjects(bool force);
        void SetProjectError(Guid projectId, string error);
        string GetProjectError(Guid projectId, bool delete = false);
        Guid GetClientId();
        void SetClientId(bool reset);

        ActivityCollection GetActivityCollection(Guid projectId);
        BatchCollection GetBatchCollection(Guid projectId);
        Guid[] GetBatchIds(Guid projectId);
        BatchSnapshot[] GetBatchSnapshots(Guid projectId);
        VersionCollection GetVersionCollection(Guid projectId);
        ManagedBatch GetManagedBatch(Guid projectId, Guid batchId);

        bool CanUnlockBatch(Guid batchId);
        bool CanLockBatch(Guid batchId);
        bool TryLockBatch(ManagedBatch batch);
        bool TryLockBatch(Guid projectId, ManagedBatch batch);
        bool TryUnlockBatch(ManagedBatch batch, bool force = false);
        bool TryUnlockBatch(Guid projectId, ManagedBatch batch, bool force = false);

        Task<Project> LoadProject();
        Task<Project> LoadProject(ManagedProject managedProject);
        Project DownloadProjectSync(ManagedProject managedProject);
        Task PutProject(ManagedProject managedProject, Project project, bool isNew);
        string GetProjectFiles(ManagedProject managedProject);
        string DownloadProjectFiles(ManagedProject managedProject);

        Task DeleteManagedBatch(Guid batchId);
        void CancelDeleteManagedBatch();
        void EndDeleteManagedBatch();
        Task DeleteManagedProject(Guid projectId);
        void CancelDeleteManagedProject();
        void EndDeleteManagedProject();
        Task CreateManagedProject(ManagedProject template);
        void EndCreateManagedProject();

        Task BatchCheckOut(Guid projectId, Guid batchId, Node rootNode);
        void CancelBatchCheckOut();
        void EndBatchCheckOut();
        Task BatchCheckIn(ManagedProject managedProject, Node batchNode);
        void CancelBatchCheckIn();
        void EndBatchCheckIn();
        long DownloadBatchSync(Guid projectId, Guid batchId);
        long UploadBatchSync(Guid projectId, Guid batchId);

        Task<ManagedBatch> CreateManagedBatch(string batchName, Guid projectId, Guid batchId);
        ManagedBatch CreateManagedBatchSync(string batchName, Guid projectId, Guid batchId);
        void SaveManagedBatchState(ManagedBatch managedBatch);
        ContentState LoadManagedBatchState(ManagedBatch managedBatch);
        void UpdateManagedBatch(ManagedBatch managedBatch);
        void UpdateManagedBatch(ManagedBatch managedBatch, ActivityStatus status, Guid userId, string comment, string activity, bool sequenced);
        void UpdateManagedBatch(ManagedBatch managedBatch, ActivityStatus status, Guid userId, string comment, bool nextActivity = false);
        void UpdateManagedBatch(ManagedBatch managedBatch, int completionMax, int completionValue);

        void WriteCounter(ManagedProject project, string name, int counter);
        int ReadCounter(ManagedProject project, string type, IndexingType indexingType);
        int ReadCounter(ManagedProject project, string type, out string date, IndexingType indexingType);
        void IncrementCounter(ManagedProject project, ItemType type, string name);
        void WriteCounters(ManagedProject project);
        void WriteSettingsCounters(ManagedProject project);

        /// <summary>Adds a line to the repository log; the batch, activity and status are optional.</summary>
        void Log(string message, string project, string batch = null, string activity = null, string status = null);
        void ConcatLog(string file);
        void CleanupLog();
    }

    /// <summary>Signing in and out of a repository.</summary>
    public interface ILoginService
    {
        bool Login(string username, string password, bool interactive = true);
        void Logout();
    }

    /// <summary>Gives the token (the signed-in user's id) that each repository call carries.</summary>
    public interface IIdentificationTokenSource
    {
        Guid Token { get; }
    }

    /// <summary>Passes the current managed-project error message on to whoever shows it.</summary>
    public interface IManagedProjectErrorDispatcher
    {
        event EventHandler<MangedProjectErrorArgs> ManageProjectErrorChanged;
        void SetMessage(string message);
    }
}

namespace SydaDor
{
    using System;
    using IPSxCore;

    public static class ManagedProjectServiceExtensions
    {
        /// <summary>
        /// Gives back a checked-out batch without its changes: the batch's current activity is
        /// marked Discarded (the service later makes it Waiting again) and its lock is released.
        /// The caller removes node from the local tree.
        /// </summary>
        public static void DiscardBatch(this IManagedProjectService service, Guid projectId, Guid batchId, Node node)
        {
            var batch = service.GetManagedBatch(projectId, batchId);
            if (batch == null)
                return;
            service.UpdateManagedBatch(batch, ActivityStatus.Discarded, ProjectManager.CurrentUser?.Id ?? Guid.Empty, string.Empty, false);
            service.TryUnlockBatch(projectId, batch, false);
        }

        /// <summary>
        /// Checks the batch node in to the project and waits for the end; a failure is thrown, so
        /// the caller removes node from the local tree only after a check-in that went through.
        /// </summary>
        public static void BatchCheckIn(this IManagedProjectService service, Guid projectId, Guid batchId, Node node)
        {
            var task = service.BatchCheckIn(service.GetManagedProject(projectId, false), node);
            task.RunSynchronously();
            task.GetAwaiter().GetResult();
        }
    }
}
