using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using IPSxCore;
using SydaDor;

namespace IPSxService
{
    /// <summary>
    /// One batch as the local service store (Service) and the central server (Server) see it;
    /// either side may be missing. The state names of the synchronizer read "Server&lt;state&gt;
    /// Service&lt;state&gt;" on the content of each side:
    /// Complete: the side holds the content (the server also while it waits to be downloaded,
    /// the service also once it has downloaded it); Empty: only the batch record; Requested: the
    /// service asked for the content; Failed: a transfer failed; Deleted: deletion asked for.
    /// </summary>
    internal class SyncBatchSnapshot
    {
        public SyncBatchSnapshot(ManagedProject project, BatchSnapshot service, BatchSnapshot server)
        {
            ServiceSnapshot = service;
            ServerSnapshot = server;
            var main = service ?? server;
            Id = main.Id;
            Status = main.Status;
            Count = main.Count;
            var activities = (Collection<Activity>)project.Activities;
            Activity = main.Activity >= 0 && main.Activity < activities.Count ? activities[main.Activity] : null;
        }

        public BatchSnapshot ServiceSnapshot { get; }
        public BatchSnapshot ServerSnapshot { get; }

        public Guid Id { get; }
        /// <summary>The status, activity and image count of the local batch, else of the server's.</summary>
        public ActivityStatus Status { get; }
        public Activity Activity { get; }
        public int Count { get; }

        private static bool IsComplete(BatchSnapshot s) => s != null && (s.ContentState == ContentState.Complete || s.ContentState == ContentState.New || s.ContentState == ContentState.Modified || s.ContentState == ContentState.DownloadRequested);
        private static bool IsEmpty(BatchSnapshot s) => s != null && (s.ContentState == ContentState.Empty || s.ContentState == ContentState.Absent);
        private static bool IsRequested(BatchSnapshot s) => s != null && s.ContentState == ContentState.Requested;
        private static bool IsFailed(BatchSnapshot s) => s != null && (s.ContentState == ContentState.Failed || s.ContentState == ContentState.DownloadRequestedFailed);
        private static bool IsDeleted(BatchSnapshot s) => s != null && (s.ContentState == ContentState.Deleted || s.ContentState == ContentState.DeleteRequested || s.ContentState == ContentState.MarkForDeletion || s.ContentState == ContentState.TO_DELETE);

        private bool ServiceDiscarded => ServiceSnapshot != null && ServiceSnapshot.Status == ActivityStatus.Discarded;

        // Only on one side.
        public bool ServerComplete => ServiceSnapshot == null && IsComplete(ServerSnapshot);
        public bool ServiceComplete => ServerSnapshot == null && IsComplete(ServiceSnapshot);
        public bool ServiceNotComplete => ServerSnapshot == null && ServiceSnapshot != null && !IsComplete(ServiceSnapshot);

        // On both sides.
        public bool ServerAnyServiceCanceled => ServerSnapshot != null && ServiceSnapshot != null && ServiceSnapshot.Status == ActivityStatus.Cancelled;
        public bool ServerCompletedServiceFailed => IsComplete(ServerSnapshot) && IsFailed(ServiceSnapshot);
        public bool ServerEmptyServiceFailed => IsEmpty(ServerSnapshot) && IsFailed(ServiceSnapshot);
        public bool ServerDeletedServiceComplete => IsDeleted(ServerSnapshot) && IsComplete(ServiceSnapshot);
        public bool ServerDeletedServiceNotComplete => IsDeleted(ServerSnapshot) && ServiceSnapshot != null && !IsComplete(ServiceSnapshot);
        public bool ServerCompleteServiceRequested => IsComplete(ServerSnapshot) && IsRequested(ServiceSnapshot);
        public bool ServerEmptyServiceCompleteDiscarded => IsEmpty(ServerSnapshot) && IsComplete(ServiceSnapshot) && ServiceDiscarded;
        public bool ServerCompleteServiceCompleteDiscarded => IsComplete(ServerSnapshot) && IsComplete(ServiceSnapshot) && ServiceDiscarded;
        public bool ServerCompleteServiceComplete => IsComplete(ServerSnapshot) && IsComplete(ServiceSnapshot);
        public bool ServerCompleteServiceEmpty => IsComplete(ServerSnapshot) && IsEmpty(ServiceSnapshot);
        public bool ServerCompleteServiceDeleted => IsComplete(ServerSnapshot) && IsDeleted(ServiceSnapshot);
        public bool ServerEmptyServiceRequested => IsEmpty(ServerSnapshot) && IsRequested(ServiceSnapshot);
        public bool ServerEmptyServiceEmpty => IsEmpty(ServerSnapshot) && IsEmpty(ServiceSnapshot);
        public bool ServerEmptyServiceComplete => IsEmpty(ServerSnapshot) && IsComplete(ServiceSnapshot);
        public bool ServerEmptyServiceDeleted => IsEmpty(ServerSnapshot) && IsDeleted(ServiceSnapshot);
    }

    /// <summary>The batches of a project paired by id between the local store and the server.</summary>
    internal class SyncBatchSnapshotList : List<SyncBatchSnapshot>
    {
        public SyncBatchSnapshotList(ManagedProject project, BatchSnapshot[] service, BatchSnapshot[] server)
        {
            service = service ?? new BatchSnapshot[0];
            server = server ?? new BatchSnapshot[0];
            foreach (var id in service.Select(s => s.Id).Union(server.Select(s => s.Id)))
                Add(new SyncBatchSnapshot(project, service.FirstOrDefault(s => s.Id == id), server.FirstOrDefault(s => s.Id == id)));
        }

        /// <summary>The first pair that matches; with remove it leaves the list (each pair is handled once).</summary>
        public SyncBatchSnapshot GetOne(Func<SyncBatchSnapshot, bool> match, bool remove)
        {
            var pair = this.FirstOrDefault(match);
            if (pair != null && remove)
                Remove(pair);
            return pair;
        }
    }
}
