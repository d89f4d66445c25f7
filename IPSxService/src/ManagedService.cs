using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceProcess;
using System.Threading;
using System.Windows.Threading;
using IPSxCore;
using SydaDor;

namespace IPSxService
{
    /// <summary>
    /// Base of the batch service: the Windows service, or a console run (ManualStart/ManualStop),
    /// and the host the plug-ins see (IApplication). It keeps the repository the service works on
    /// and the project and batch of the current pass, and the batch moves the pass makes.
    /// </summary>
    public class ManagedService : ServiceBase, IApplication
    {
        protected ManagedProjectLocalService localService;
        protected IManagedProjectService currentService;
        protected ManagedProject currentProject;
        protected ManagedBatch currentBatch;
        protected bool useRemote;
        protected string hostName;
        protected Dictionary<Guid, ProjectTracker> _projectTrackers;

        private string _lastError;
        private bool _started;

        #region Console run

        public void ManualStart(string[] args)
        {
            _started = true;
            OnStart(args);
        }

        /// <summary>Stops a console run once; later calls (the process exit) do nothing.</summary>
        public void ManualStop()
        {
            if (!_started)
                return;
            _started = false;
            OnStop();
        }

        #endregion

        #region Log

        protected void ServiceLog(string message)
        {
            IPSxCore.Log.TraceInformation(message);
            localService?.Log(message, ServiceName);
        }

        /// <summary>Writes title and message to the repository log; an error is kept for GetLastError.</summary>
        protected void Log(string title, string message, bool isError = false)
        {
            var text = string.IsNullOrEmpty(message) ? title : title + ": " + message;
            if (isError)
            {
                _lastError = text;
                IPSxCore.Log.TraceError(text);
            }
            else
                IPSxCore.Log.TraceInformation(text);
            (currentService ?? localService)?.Log(text, currentProject?.Name ?? ServiceName, currentBatch?.Name);
        }

        protected string GetLastError()
        {
            return _lastError;
        }

        #endregion

        #region Repository

        private IEnumerable<Guid> ProjectIds => localService.Projects.Select(p => p.Id).ToArray();

        private IEnumerable<ManagedBatch> LockedBatches(Guid projectId)
        {
            var snapshots = localService.GetBatchSnapshots(projectId) ?? new BatchSnapshot[0];
            return snapshots.Where(s => s.Locked).Select(s => localService.GetManagedBatch(projectId, s.Id)).Where(b => b != null).ToArray();
        }

        /// <summary>Releases the locks this service holds on projects and batches.</summary>
        protected void UnlockAll()
        {
            if (localService == null)
                return;
            localService.TryUnlockAllProjects(false);
            foreach (var projectId in ProjectIds)
                foreach (var batch in LockedBatches(projectId))
                    localService.TryUnlockBatch(projectId, batch, false);
        }

        /// <summary>Removes every lock of the repository (left by processes that are gone).</summary>
        protected void RemoveAllLocks()
        {
            localService.TryUnlockAllProjects(true);
            foreach (var projectId in ProjectIds)
                foreach (var batch in LockedBatches(projectId))
                    localService.TryUnlockBatch(projectId, batch, true);
        }

        protected void RemoveAllError()
        {
            foreach (var projectId in ProjectIds)
                localService.GetProjectError(projectId, true);
        }

        /// <summary>Reads the current project again from the repository.</summary>
        protected bool LoadManagedProject()
        {
            try
            {
                var manager = localService.ProjectManagerService.CurrentConfiguration;
                var project = manager.LoadProject(currentProject.Id, manager.ManagedProjects);
                if (project == null)
                    return false;
                currentProject = project;
                return true;
            }
            catch (Exception ex)
            {
                Log("Error", ex.Message, true);
                return false;
            }
        }

        /// <summary>
        /// Capture batches of the current project that a worker created and left started without
        /// images (the worker is gone: the batch is not locked) are deleted.
        /// </summary>
        protected void RemoveDeadBatches()
        {
            foreach (var snapshot in currentService.GetBatchSnapshots(currentProject.Id) ?? new BatchSnapshot[0])
            {
                if (snapshot.Locked || snapshot.Activity != 0 || snapshot.Status != ActivityStatus.Started || snapshot.Count != 0)
                    continue;
                currentBatch = currentService.GetManagedBatch(currentProject.Id, snapshot.Id);
                if (currentBatch == null)
                    continue;
                Log("Dead batch deleted", currentBatch.Name);
                currentService.DeleteManagedBatch(currentBatch.Id).RunSynchronously();
            }
            currentBatch = null;
        }

        /// <summary>
        /// Capture batches of the current project whose images reached the repository but whose
        /// worker ended before writing the status (started, not locked) are completed.
        /// </summary>
        protected void RecoverFromCache()
        {
            foreach (var snapshot in currentService.GetBatchSnapshots(currentProject.Id) ?? new BatchSnapshot[0])
            {
                if (snapshot.Locked || snapshot.Activity != 0 || snapshot.Status != ActivityStatus.Started || snapshot.Count == 0)
                    continue;
                currentBatch = currentService.GetManagedBatch(currentProject.Id, snapshot.Id);
                if (currentBatch == null || !currentService.TryLockBatch(currentProject.Id, currentBatch))
                    continue;
                currentService.UpdateManagedBatch(currentBatch, ActivityStatus.Completed, ProjectManager.CurrentUser.Id, "Recover", false);
                currentService.TryUnlockBatch(currentProject.Id, currentBatch, false);
                Log("Batch recovered", currentBatch.Name);
            }
            currentBatch = null;
        }

        /// <summary>Asks for the content of the current batch (the synchronizer downloads it).</summary>
        protected void DoRequestBatch()
        {
            if (currentBatch == null || !currentService.TryLockBatch(currentProject.Id, currentBatch))
                return;
            currentBatch.ContentState = ContentState.Requested;
            currentService.SaveManagedBatchState(currentBatch);
            currentService.TryUnlockBatch(currentProject.Id, currentBatch, false);
        }

        /// <summary>Puts the current (discarded) batch back to Waiting in its activity, the state the workers take.</summary>
        protected void DoSwitchDiscardedToReady()
        {
            SwitchBatch(ActivityStatus.Waiting, false);
        }

        /// <summary>Moves the current batch on to its next activity, waiting there.</summary>
        protected void DoSwitchToNextActivity()
        {
            SwitchBatch(ActivityStatus.Waiting, true);
        }

        private void SwitchBatch(ActivityStatus status, bool nextActivity)
        {
            if (currentBatch == null || !currentService.TryLockBatch(currentProject.Id, currentBatch))
                return;
            try
            {
                currentService.UpdateManagedBatch(currentBatch, status, ProjectManager.CurrentUser.Id, string.Empty, nextActivity);
            }
            finally
            {
                currentService.TryUnlockBatch(currentProject.Id, currentBatch, false);
            }
        }

        #endregion

        #region IApplication

        public Dispatcher Dispatcher => null;

        public IntPtr WindowHandle => IntPtr.Zero;

        public EventWaitHandle AbortEvent => null;

        public IntPtr AbortEventHandle => IntPtr.Zero;

        public event AppEventHandler Event;

        public void SendEvent(AppEvent appEvent)
        {
            Event?.Invoke(appEvent);
        }

        public void PostEvent(AppEvent appEvent)
        {
            SendEvent(appEvent);
        }

        /// <summary>The plug-ins' events: an error they carry goes to the log.</summary>
        protected void OnAppEvent(AppEvent appEvent)
        {
            if (appEvent.Exception != null)
                Log(appEvent.Name, appEvent.Exception.Message, true);
            else
                IPSxCore.Log.TraceInformation("Event " + appEvent.Name);
        }

        #endregion
    }
}
