/*
 * Keeps managed projects and their batches in step between a local service and a remote server.
 * UpdateProjects first reconciles the project lists by Id, deleting, refreshing or downloading
 * whole projects, and hands back the projects to work on. Run then takes each project the user may
 * see: the first time a project id is met it goes through RecoverBatches, which clears failed
 * states and stuck locks, and on later calls it goes through UpdateBatches, which sorts snapshot
 * pairs into categories and sends each to one batch action. Those actions share the _updated flag,
 * the _firstTimeSet of visited project ids and the background activity counter that brackets
 * uploads and downloads. Init has to run before Run when the parameterless constructor was used,
 * because Server stays null until then and Run returns without doing anything.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using IPSxCore;
using SydaDor;

namespace IPSxService
{
	/// <summary>
	/// One instance should be kept across calls to Run, because the set of visited projects lives
	/// in the instance and decides between recovery and normal batch updating.
	/// </summary>
	internal class SynchronizeToServer
	{
		/// <summary>
		/// Set to true by the batch actions once they have changed a batch's state or content on
		/// either side.
		/// </summary>
		private bool _updated;
		/// <summary>
		/// Project ids already handled by Run; a project absent from it gets RecoverBatches once
		/// and is then added, so later calls send it to UpdateBatches.
		/// </summary>
		private HashSet<Guid> _firstTimeSet;

		/// <summary>
		/// Read through Service on every access, so it follows the service's current configuration
		/// and needs Service to be non-null.
		/// </summary>
		private ProjectManager ProjectManager { get { return Service.ProjectManagerService.CurrentConfiguration; } }
		private ProjectManagerRemoteService Server { get; set; }
		private ManagedProjectLocalService Service { get; set; }
		private User Client { get; set; }

		/// <summary>
		/// Switched on around each upload and download, after Init with the shared activity
		/// semaphore; each SetOn is matched by a SetOff on every exit path of UploadBatch and
		/// DownloadBatch, which is why their early returns call SetOff themselves.
		/// </summary>
		private InterprocessCounter _backgroundActivityCounter = new InterprocessCounter();

		/// <summary>
		/// Matches project transfer objects by Id alone, which is what makes the Except and
		/// Intersect calls below compare projects by identity and not by content.
		/// </summary>
		private ProjectTOIdComparer _projectIdTOComparer = new ProjectTOIdComparer();

		public SynchronizeToServer(ProjectManagerRemoteService server, ManagedProjectLocalService service)
		{
			_firstTimeSet = new HashSet<Guid>();
			Server = server;
			Service = service;
		}

		/// <summary>
		/// Builds the local side under the auto-sync user and leaves the server unset, so Run is a
		/// no-op until Init supplies a remote service.
		/// </summary>
		public SynchronizeToServer()
		{
			_firstTimeSet = new HashSet<Guid>();
			Service = new ManagedProjectLocalService(User.AutoSyncUser);
			Server = null;
		}

		/// <summary>
		/// Expects the remote service to be a ProjectManagerRemoteService and logs in with the
		/// client's credentials, unless the server session already has the same user name.
		/// </summary>
		public void Init(ManagedProjectRemoteService remoteService, User clientUser)
		{
			Server = remoteService as ProjectManagerRemoteService;
			Client = clientUser;

			// InvariantCulture comparison is case-sensitive, so "Admin" and "admin" count as
			// different users and lead to a new login.
			if (String.Equals(Server.CurrentUsername, Client.Name, StringComparison.InvariantCulture)) return;

			Server.Login(clientUser.Name, clientUser.Password);
		}

		/// <summary>
		/// Returns quietly when either side is missing; otherwise creates a token and passes it to
		/// the private overload, which runs the project and batch passes.
		/// </summary>
		public void Run()
		{
			if (Server == null) return;
			if (Service == null) return;

			var cancellationTokenSource = new System.Threading.CancellationTokenSource();

			Run(cancellationTokenSource.Token);
		}

		/// <summary>
		/// Refreshes both sides before taking array snapshots, then splits projects by Id. Example:
		/// local {A, B} and remote {B, C} give deleted {A}, to download {C} and common {B}.
		/// </summary>
		public IEnumerable<ManagedProject> UpdateProjects()
		{
			var updatedProject = new List<ManagedProject>();

			Server.UpdateManagedProjects();
			
			Service.UpdateManagedProjects();

			var localProjects = Service.Projects.ToArray();
			var remoteProjects = Server.Projects.ToArray();

			// These sequences are lazy and are only evaluated in the loops below, after both
			// arrays have been taken.
			IEnumerable<ManagedProjectTO> deletedProjets = localProjects.Except(remoteProjects, _projectIdTOComparer);
			IEnumerable<ManagedProjectTO> projectsToSyncFromServer = remoteProjects.Except(localProjects, _projectIdTOComparer);
			IEnumerable<ManagedProjectTO> commonProjects = remoteProjects.Intersect(localProjects, _projectIdTOComparer);

			foreach (var deletedProject in deletedProjets)
			{
				var localProject = Service.GetManagedProject(deletedProject.Id, false);

				// Only a shared local project is removed when the server no longer has it; a
				// local-only project that was never shared is kept.
				if (localProject == null || !localProject.ShareProject) continue;

				{
					Log.TraceInformation($"Project {deletedProject.Name}: deleting...");

					// Runs the deletion task on the current thread, so the project is gone before
					// the common projects are processed.
					Service.DeleteManagedProject(localProject.Id).RunSynchronously();

					Log.TraceInformation($"Project {deletedProject.Name}: deleted.");
				}
			}

			foreach (var commonProjectTO in commonProjects)
			{
				// The common project is looked up in the project manager's list; when it is not
				// found there it is neither refreshed nor returned.
				var project = ProjectManager.ManagedProjects.FirstOrDefault(t => t.Id == commonProjectTO.Id);

				if (project != null)
				{
					// Both times are converted to UTC so that the same instant stored with
					// different DateTimeKind values still compares equal; a mismatch or an
					// unshared project triggers a refresh.
					if (DateTime.Compare(project.ModificationDateTime.ToUniversalTime(), commonProjectTO.ModificationDateTime.ToUniversalTime()) != 0 || !project.ShareProject)
					{
						Log.TraceInformation($"Project {commonProjectTO.Name}: updating activities...");

						project.UpdateActivitiesFromService(Server);
						project.ShareProject = true;
						// Copying the server timestamp makes the next pass find the times equal
						// and skip the refresh.
						project.ModificationDateTime = commonProjectTO.ModificationDateTime;
						ProjectManager.SaveProject(project);

						Log.TraceInformation($"Project {commonProjectTO.Name}: activities updated.");
					}

					// Added whether or not it was refreshed, so each common project found locally
					// goes on to batch synchronization.
					updatedProject.Add(project);
				}
			}

			foreach (var projectToSyncFromServer in projectsToSyncFromServer)
			{
				// Fetches the full project; projects the server does not mark as shared are not
				// downloaded.
				var remoteProject = Server.GetManagedProject(projectToSyncFromServer.Id, false);

				if (remoteProject == null || !remoteProject.ShareProject) continue;

				{
					Log.TraceInformation($"Project {projectToSyncFromServer.Name}: downloading...");

					// Project files come down before the project is saved locally, so the saved
					// project has its files in place.
					Server.DownloadProjectFiles(remoteProject);
					ProjectManager.SaveProject(remoteProject);

					Log.TraceInformation($"Project {projectToSyncFromServer.Name}: downloaded.");

					updatedProject.Add(remoteProject);
				}
			}

			return updatedProject;
		}

		/// <summary>
		/// Processes the projects from UpdateProjects. A project is shown when the user has the
		/// Administrate permission or at least one of its activities is authorized in general or
		/// for Client; a project with no activities is skipped for non-administrators. On its first
		/// visit a project is only recovered, and its batches are updated from the next call on.
		/// </summary>
		private void Run(System.Threading.CancellationToken cancellationToken)
		{
			var projects = UpdateProjects();

			if (!projects.Any()) return;

			foreach (var project in projects)
			{
				// The permission check does not depend on the project but is evaluated again for
				// each one.
				bool show = SecurityManager.HasPermissions(new[] { "Administrate" });
				
				if(!show)
					show = project.Activities.Any(a => a.IsAuthorized || a.IsAuthorizedFor(Client));

				if (!show) continue;

				if (_firstTimeSet.Contains(project.Id))
				{
					UpdateBatches(project, cancellationToken);
				}
				else
				{
					_firstTimeSet.Add(project.Id);

					RecoverBatches(project, cancellationToken);
				}
			}
		}

		/// <summary>
		/// Pairs the local and server batch snapshots and, for batches present on both sides,
		/// undoes half-finished work: a failed download is reset to Empty, a failed upload is put
		/// back to DownloadRequested, and a checked-out batch is force-unlocked on each side where
		/// unlocking is allowed. Several of these can apply to the same batch. The recovered flag
		/// is set even when an unlock attempt fails, so "Nothing to recover" appears only when no
		/// case matched.
		/// </summary>
		private void RecoverBatches(ManagedProject project, System.Threading.CancellationToken cancellationToken)
		{
			Log.TraceWarning($"Recovering stage");

			SyncBatchSnapshotList localPairList = new SyncBatchSnapshotList(project, Service.GetBatchSnapshots(project.Id), Server.GetBatchSnapshots(project.Id));

			bool recovered = false;

			foreach (var pair in localPairList)
			{
				var serviceBatch = Service.GetManagedBatch(project.Id, pair.Id);

				if (serviceBatch != null)
				{
					var serverBatch = Server.GetManagedBatch(project.Id, pair.Id);

					if (serverBatch != null)
					{
						if (pair.ServerCompletedServiceFailed)
						{
							Log.TraceWarning($"Recovering - Service side - {serviceBatch.Name}: resetting failed download");

							serviceBatch.ContentState = ContentState.Empty;
							Service.SaveManagedBatchState(serviceBatch);

							recovered = true;
						}

						if (pair.ServerEmptyServiceFailed)
						{
							Log.TraceWarning($"Recovering - Service side - {serviceBatch.Name}: resetting failed upload");

							serviceBatch.ContentState = ContentState.DownloadRequested;
							Service.SaveManagedBatchState(serviceBatch);

							recovered = true;
						}

						if (serviceBatch.CheckedOut && Service.CanUnlockBatch(serviceBatch.Id))
						{
							Log.TraceWarning($"Recovering - Service side - {serviceBatch.Name}: trying to unlock batch owned by {serviceBatch.OwnerName}...");

							bool ret = Service.TryUnlockBatch(project.Id, serviceBatch, true);

							Log.TraceWarning($"Recovering - Service side - {serviceBatch.Name}: ... {(ret ? "success" : "failure")}");

							recovered = true;
						}

						if (serverBatch.CheckedOut && Server.CanUnlockBatch(serverBatch.Id))
						{
							Log.TraceWarning($"Recovering - Server side - {serverBatch.Name}: trying to unlock batch owned by {serverBatch.OwnerName}...");

							bool ret = Server.TryUnlockBatch(project.Id, serverBatch, true);

							Log.TraceWarning($"Recovering - Server side - {serverBatch.Name}: ... {(ret ? "success" : "failure")}");

							recovered = true;
						}
					}
				}			
			}

			if (!recovered) Log.TraceWarning($"Nothing to recover");
		}

		/// <summary>
		/// Times the upload and logs throughput; speed stays -1 when no measurable time passed,
		/// which avoids dividing by zero. Example: 2,097,152 bytes in 4 s gives 2097152 / (1024 ×
		/// 4) = 512 kB/s. Any exception is logged and turned into a false result.
		/// </summary>
		private bool UploadSync(Guid projectId, ManagedBatch batch)
		{
			bool isFailed = false;

			try
			{
				var start = DateTime.Now;
				long size = Server.UploadBatchSync(projectId, batch.Id);
				var duration = (DateTime.Now - start).TotalSeconds;

				double speed = -1;

				if (duration > 0) speed = size / (1024.0 * duration);

				// delta is bytes transferred minus the recorded batch size, so a positive value
				// means more was sent than the batch size.
				Log.TraceInformation($@"{batch.Name} ({batch.ImageCount} images): upload - bw {speed:0.00} kB/s - trans {size / 1024} kB - time {duration:0.00} s - batch {batch.Size / 1024} kB - delta {size - batch.Size} B");
			}
			catch (Exception exception)
			{
				isFailed = true;

				Log.TraceException(exception, batch.Name + ": upload...");
			}


			return !isFailed;
		}

		/// <summary>
		/// Brings server metadata down to the local batch when the server batch is waiting in
		/// DownloadRequested and its activity status or name differs. Only HistoryLog, Size and
		/// ImageCount are copied, under a local lock that is released afterwards; if the lock
		/// cannot be taken the batch is left for a later pass.
		/// </summary>
		private void UpdateServiceBatch(Guid projectId, Guid batchId)
		{
			var serviceBatch = Service.GetManagedBatch(projectId, batchId);

			if (serviceBatch == null) return;

			var serverBatch = Server.GetManagedBatch(projectId, serviceBatch.Id);

			if (serverBatch == null) return;

			if (serverBatch.ContentState != ContentState.DownloadRequested) return;

			if (serverBatch.BatchActivityStatus == serviceBatch.BatchActivityStatus &&
				serverBatch.Name == serviceBatch.Name) return;

			Log.TraceInformation($"{serviceBatch.Name}: updating service batch...");

			if (!Service.TryLockBatch(projectId, serviceBatch))
			{
				Log.TraceInformation($"{serviceBatch.Name}: unable to lock service batch...");
				return;
			}

			serviceBatch.HistoryLog = serverBatch.HistoryLog;
			serviceBatch.Size = serverBatch.Size;
			serviceBatch.ImageCount = serverBatch.ImageCount;

			Log.TraceInformation($"{serverBatch.Name}: size {serverBatch.Size} Bytes - {serverBatch.ImageCount} images");

			Service.UpdateManagedBatch(serviceBatch);
			Service.TryUnlockBatch(projectId, serviceBatch, true);

			_updated = true;

			Log.TraceInformation($"{serviceBatch.Name}: service batch updated.");
		}

		/// <summary>
		/// Creates the server batch under the same id and name as the local one, starts it Empty,
		/// copies history, size and image count, pushes the local activity status with the current
		/// user and then force-unlocks the server batch.
		/// </summary>
		private void CreateServerBatch(Guid projectId, Guid batchId)
		{
			var serviceBatch = Service.GetManagedBatch(projectId, batchId);

			if (serviceBatch == null) return;

			var serverBatch = Server.CreateManagedBatchSync(serviceBatch.Name, projectId, batchId);
			serverBatch.ContentState = ContentState.Empty;

			Log.TraceInformation($"{serviceBatch.Name}: creating server batch...");

			serverBatch.HistoryLog = serviceBatch.HistoryLog;
			serverBatch.Size = serviceBatch.Size;
			serverBatch.ImageCount = serviceBatch.ImageCount;

			Log.TraceInformation($"{serviceBatch.Name}: size {serverBatch.Size} Bytes - {serviceBatch.ImageCount} images");

			Server.UpdateManagedBatch(serverBatch, serviceBatch.CurrentActivityStatus, ProjectManager.CurrentUser.Id, "Status", false);
			Server.TryUnlockBatch(projectId, serverBatch, true);

			_updated = true;

			Log.TraceInformation($"{serviceBatch.Name}: server batch created.");
		}

		/// <summary>
		/// Pushes local metadata to a server batch that is Empty, and only when activity status,
		/// name or size differ. The server batch is locked for the change and force-unlocked
		/// afterwards; if the lock fails nothing is written.
		/// </summary>
		private void UpdateServerBatch(Guid projectId, Guid batchId)
		{
			var serviceBatch = Service.GetManagedBatch(projectId, batchId);

			if (serviceBatch == null) return;

			var serverBatch = Server.GetManagedBatch(projectId, batchId);

			if (serverBatch == null) return;

			if (serverBatch.ContentState != ContentState.Empty) return;

			if (serverBatch.BatchActivityStatus == serviceBatch.BatchActivityStatus &&
				serverBatch.Name == serviceBatch.Name && serverBatch.Size == serviceBatch.Size) return;

			Log.TraceInformation($"{serviceBatch.Name}: updating server batch...");

			if (!Server.TryLockBatch(projectId, serverBatch))
			{
				Log.TraceInformation($"{serviceBatch.Name}: unable to lock server batch...");
				return;
			}

			serverBatch.HistoryLog = serviceBatch.HistoryLog;
			serverBatch.Name = serviceBatch.Name;
			serverBatch.Size = serviceBatch.Size;
			serverBatch.ImageCount = serviceBatch.ImageCount;

			Log.TraceInformation($"{serviceBatch.Name}: size {serverBatch.Size} Bytes - {serverBatch.ImageCount} images");

			Server.UpdateManagedBatch(serverBatch, serviceBatch.CurrentActivityStatus, ProjectManager.CurrentUser.Id, "Status", false);
			Server.TryUnlockBatch(projectId, serverBatch, true);
			
			_updated = true;

			Log.TraceInformation($"{serviceBatch.Name}: server batch updated.");
		}

		/// <summary>
		/// Resolves a client cancellation by emptying the local batch and putting the server batch
		/// back to DownloadRequested. It takes no locks and checks no states, so it applies
		/// whenever both batches exist.
		/// </summary>
		private void UpdateBatchClientCanceled(Guid projectId, Guid batchId)
		{
			var serviceBatch = Service.GetManagedBatch(projectId, batchId);

			if (serviceBatch == null) return;

			var serverBatch = Server.GetManagedBatch(projectId, batchId);

			if (serverBatch == null) return;

			Log.TraceInformation($"{serviceBatch.Name}: updating server and service states, batch canceled by client...");

			serviceBatch.ContentState = ContentState.Empty;
			Service.SaveManagedBatchState(serviceBatch);
			
			serverBatch.ContentState = ContentState.DownloadRequested;
			Server.SaveManagedBatchState(serverBatch);

			_updated = true;

			Log.TraceInformation($"{serviceBatch.Name}: server and service states batch updated.");
		}

		/// <summary>
		/// Same checks and locking as UpdateServerBatch, but only the history log is copied before
		/// the local activity status is pushed; name, size and image count on the server stay as
		/// they are.
		/// </summary>
		private void UpdateServerBatchClientDiscarded(Guid projectId, Guid batchId)
		{
			var serviceBatch = Service.GetManagedBatch(projectId, batchId);

			if (serviceBatch == null) return;

			var serverBatch = Server.GetManagedBatch(projectId, batchId);

			if (serverBatch == null) return;

			if (serverBatch.ContentState != ContentState.Empty) return;

			if (serverBatch.BatchActivityStatus == serviceBatch.BatchActivityStatus &&
				serverBatch.Name == serviceBatch.Name && serverBatch.Size == serviceBatch.Size) return;

			Log.TraceInformation($"{serviceBatch.Name}: updating server batch, batch discarded by client...");

			if (!Server.TryLockBatch(projectId, serverBatch))
			{
				Log.TraceInformation($"{serviceBatch.Name}: unable to lock server batch...");
				return;
			}

			serverBatch.HistoryLog = serviceBatch.HistoryLog;

			Server.UpdateManagedBatch(serverBatch, serviceBatch.CurrentActivityStatus, ProjectManager.CurrentUser.Id, "Status", false);
			Server.TryUnlockBatch(projectId, serverBatch, true);
			
			_updated = true;

			Log.TraceInformation($"{serviceBatch.Name}: server batch updated.");
		}

		/// <summary>
		/// For a server batch in DownloadRequested that differs in status, name or size, copies the
		/// server history to the local batch and marks the local copy Empty under a local lock.
		/// </summary>
		private void UpdateServiceBatchClientDiscarded(Guid projectId, Guid batchId)
		{
			var serviceBatch = Service.GetManagedBatch(projectId, batchId);

			if (serviceBatch == null) return;

			var serverBatch = Server.GetManagedBatch(projectId, batchId);

			if (serverBatch == null) return;

			if (serverBatch.ContentState != ContentState.DownloadRequested) return;

			if (serverBatch.BatchActivityStatus == serviceBatch.BatchActivityStatus &&
				serverBatch.Name == serviceBatch.Name && serverBatch.Size == serviceBatch.Size) return;

			if (!Service.TryLockBatch(projectId, serviceBatch))
			{
				Log.TraceInformation($"{serviceBatch.Name}: unable to lock service batch...");
				return;
			}

			serviceBatch.HistoryLog = serverBatch.HistoryLog;
			serviceBatch.ContentState = ContentState.Empty;
			Service.UpdateManagedBatch(serviceBatch);
			Service.TryUnlockBatch(projectId, serviceBatch, true);

			_updated = true;

			_updated = true;

			Log.TraceInformation($"{serviceBatch.Name}: server batch updated.");
		}

		/// <summary>
		/// Takes a batch from the server: attaches the project, locks the server batch, creates a
		/// local batch with the same id, starts it Empty and copies its metadata. The local update
		/// is tagged "Available" with the server's activity status. If the server lock fails,
		/// nothing is created. Both locks are released at the end, local first.
		/// </summary>
		private void RequestBatch(ManagedProject project, Guid batchId)
		{
			var serverBatch = Server.GetManagedBatch(project.Id, batchId);

			if (serverBatch == null) return;

			serverBatch.SetProjectRef(project);

			Log.TraceInformation($"{serverBatch.Name}: requesting...");

			// Returning here leaves no local batch behind, so the same pair can be picked up again
			// on a later pass.
			if (!Server.TryLockBatch(project.Id, serverBatch)) return;

			Log.TraceInformation($"{serverBatch.Name}: requesting - size {serverBatch.Size} Bytes - {serverBatch.ImageCount} images");

			var serviceBatch = Service.CreateManagedBatchSync(serverBatch.Name, project.Id, serverBatch.Id);
			serviceBatch.ContentState = ContentState.Empty;
			serviceBatch.HistoryLog = serverBatch.HistoryLog;
			serviceBatch.Size = serverBatch.Size;
			serviceBatch.ImageCount = serverBatch.ImageCount;

			Service.UpdateManagedBatch(serviceBatch, serverBatch.CurrentActivityStatus, ProjectManager.CurrentUser.Id,
															  "Available", false);

			Service.TryUnlockBatch(project.Id, serviceBatch, true);
			Server.TryUnlockBatch(project.Id, serverBatch, true);

			_updated = true;

			Log.TraceInformation($"{serverBatch.Name}: requested.");
		}

		/// <summary>
		/// Sends a local batch to an Empty server batch. Locks are taken local first, then server,
		/// and the local lock is released if the server lock fails. After a successful upload the
		/// server batch moves to DownloadRequested, with full metadata when anything differs, and
		/// the local copy is deleted. The finally block always releases the server lock and the
		/// activity counter once the upload has succeeded.
		/// </summary>
		private void UploadBatch(Guid projectId, Guid batchId)
		{
			var serviceBatch = Service.GetManagedBatch(projectId, batchId);

			if (serviceBatch == null) return;

			var serverBatch = Server.GetManagedBatch(projectId, batchId);

			if (serverBatch == null) return;

			if (serverBatch.ContentState != ContentState.Empty) return;

			if (!Service.TryLockBatch(projectId, serviceBatch)) return;

			if (!Server.TryLockBatch(projectId, serverBatch))
			{
				Service.TryUnlockBatch(projectId, serviceBatch, true);
				return;
			}

			_backgroundActivityCounter.Init(SystemVariables.ActivitySemaphore);
			_backgroundActivityCounter.SetOn();

			Log.TraceInformation($"{serviceBatch.Name}: uploading...");

			if (!UploadSync(projectId, serviceBatch))
			{
				Log.TraceInformation($"{serviceBatch.Name}: unable to upload batch.");

				// A failed upload removes the server batch and marks the local one
				// DownloadRequestedFailed, which RecoverBatches and the ServerEmptyServiceFailed
				// case look for later.
				Delete(Server, serviceBatch.Id);

				serviceBatch.ContentState = ContentState.DownloadRequestedFailed;
				Service.SaveManagedBatchState(serviceBatch);

				Service.TryUnlockBatch(projectId, serviceBatch, true);

				_backgroundActivityCounter.SetOff();
				return;
			}

			try
			{
				// Compares against the server batch read before the upload, so the metadata push
				// reflects the server state as it was before the transfer.
				if (serverBatch.BatchActivityStatus != serviceBatch.BatchActivityStatus
					|| serverBatch.Name != serviceBatch.Name || 
					serverBatch.Size != serviceBatch.Size || 
					serverBatch.ImageCount != serviceBatch.ImageCount)
				{
					serverBatch.ContentState = ContentState.DownloadRequested;
					serverBatch.HistoryLog = serviceBatch.HistoryLog;
					serverBatch.Name = serviceBatch.Name;
					serverBatch.Size = serviceBatch.Size;
					serverBatch.ImageCount = serviceBatch.ImageCount;

					Log.TraceInformation($"{serviceBatch.Name}: size {serverBatch.Size} Bytes - {serverBatch.ImageCount} images");

					Server.UpdateManagedBatch(serverBatch, serviceBatch.CurrentActivityStatus, ProjectManager.CurrentUser.Id, "Status", false);
				}
				else
				{
					serverBatch.ContentState = ContentState.DownloadRequested;
					Server.SaveManagedBatchState(serverBatch);
				}

				// The local copy is removed only after the server holds the content; if deletion
				// fails, the local batch is marked DownloadRequestedFailed and unlocked rather
				// than left in its old state.
				if (!Delete(Service, serviceBatch.Id))
				{
					Log.TraceInformation($"{serviceBatch.Name}: unable to delete service batch.");

					serviceBatch.ContentState = ContentState.DownloadRequestedFailed;
					Service.SaveManagedBatchState(serviceBatch);
					Service.TryUnlockBatch(projectId, serviceBatch, true);
				}

				_updated = true;

				Log.TraceInformation($"{serviceBatch.Name}: uploaded.");
			}
			catch
			{
				// Releases the local lock before rethrowing; the server lock and the counter are
				// handled by the finally block.
				Service.TryUnlockBatch(projectId, serviceBatch, true);
				throw;
			}
			finally
			{
				Server.TryUnlockBatch(projectId, serverBatch, true);

				_backgroundActivityCounter.SetOff();
			}
		}

		/// <summary>
		/// Pulls a batch's content from the server into the local batch. The counter is switched on
		/// first, so each early exit before the try calls SetOff, and inside the try the finally
		/// block releases both locks and the counter. The server lock is taken with the local batch
		/// object, which carries the same id.
		/// </summary>
		private void DownloadBatch(Guid projectId, Guid batchId)
		{
			_backgroundActivityCounter.Init(SystemVariables.ActivitySemaphore);
			_backgroundActivityCounter.SetOn();

			var serviceBatch = Service.GetManagedBatch(projectId, batchId);

			if (serviceBatch == null)
			{
				_backgroundActivityCounter.SetOff();
				return;
			}

			Log.TraceInformation($"{serviceBatch.Name}: downloading...");

			if (!Service.TryLockBatch(projectId, serviceBatch))
			{
				_backgroundActivityCounter.SetOff();
				return;
			}

			if (!Server.TryLockBatch(projectId, serviceBatch))
			{
				Log.TraceInformation($"{serviceBatch.Name}: unable to unlock server batch...");

				serviceBatch.ContentState = ContentState.DownloadRequestedFailed;
				Service.SaveManagedBatchState(serviceBatch);
				Service.TryUnlockBatch(projectId, serviceBatch, true);

				_backgroundActivityCounter.SetOff();
				return;
			}

			Log.TraceInformation($"{serviceBatch.Name}: downloading - batch succefuly locked...");

			try
			{
				var batch = Service.GetManagedBatch(projectId, serviceBatch.Id);

				if (batch == null) return;

				// Reads the server's stored state afresh; anything other than DownloadRequested
				// means another client already took the content, so the local request is dropped
				// to Empty.
				serviceBatch.ContentState = Server.LoadManagedBatchState(serviceBatch);

				if (serviceBatch.ContentState != ContentState.DownloadRequested)
				{
					Log.TraceInformation($"{serviceBatch.Name}: already downloaded by someone else.");

					serviceBatch.ContentState = ContentState.Empty;
					Service.SaveManagedBatchState(serviceBatch);

					return;
				}

				// A failed transfer leaves the local batch marked DownloadRequestedFailed for
				// recovery or a later pass.
				if (!DownloadSync(projectId, serviceBatch))
				{
					Log.TraceInformation($"{serviceBatch.Name}: unable to download server batch...");

					serviceBatch.ContentState = ContentState.DownloadRequestedFailed;
					Service.SaveManagedBatchState(serviceBatch);

					return;
				}

				// Only when the local stored state is not Failed after the download is the
				// handover finished: the local batch becomes DownloadRequested and the server
				// batch Empty.
				if (Service.LoadManagedBatchState(serviceBatch) != ContentState.Failed)
				{
					serviceBatch.ContentState = ContentState.DownloadRequested;
					Service.SaveManagedBatchState(serviceBatch);

					batch = Server.GetManagedBatch(projectId, serviceBatch.Id);

					if (batch == null) return;

					batch.ContentState = ContentState.Empty;
					Server.SaveManagedBatchState(batch);

					_updated = true;

					Log.TraceInformation($"{serviceBatch.Name}: downloaded.");
				}
			}
			finally
			{
				Server.TryUnlockBatch(projectId, serviceBatch, true);
				Service.TryUnlockBatch(projectId, serviceBatch, true);

				_backgroundActivityCounter.SetOff();
			}
		}

		/// <summary>
		/// Deletes a batch on both sides. If the local batch cannot be locked, it is marked
		/// DeleteRequested once and the deletion is left for a later pass; a batch already in that
		/// state is left untouched. Otherwise the server batch is locked by the same id and the
		/// local copy is deleted before the server copy.
		/// </summary>
		private void DeleteBatch(Guid projectId, Guid batchId)
		{
			var serviceBatch = Service.GetManagedBatch(projectId, batchId);

			if (serviceBatch == null) return;

			if (!Service.TryLockBatch(projectId, serviceBatch))
			{
				if (serviceBatch.ContentState == ContentState.DeleteRequested) return;

				Log.TraceInformation($"{serviceBatch.Name}: asking for deletion...");

				serviceBatch.ContentState = ContentState.DeleteRequested;
				Service.SaveManagedBatchState(serviceBatch);

				_updated = true;

				return;
			}

			Log.TraceInformation($"{serviceBatch.Name}: deleting...");

			if (!Server.TryLockBatch(projectId, serviceBatch))
			{
				Log.TraceInformation($"{serviceBatch.Name}: unable to unlock server batch...");

				Service.TryUnlockBatch(projectId, serviceBatch, true);

				return;
			}

			// A failed local deletion releases both locks and stops, so the server copy survives
			// for a later attempt.
			if (!Delete(Service, serviceBatch.Id))
			{
				Log.TraceInformation($"{serviceBatch.Name}: unable to delete service batch...");

				Service.TryUnlockBatch(projectId, serviceBatch, true);
				Server.TryUnlockBatch(projectId, serviceBatch, true);

				return;
			}

			// A failed server deletion releases only the server lock; the local copy is already
			// gone, and the pass still counts as an update.
			if (!Delete(Server, serviceBatch.Id))
			{
				Log.TraceInformation($"{serviceBatch.Name}: unable to delete server batch...");

				Server.TryUnlockBatch(projectId, serviceBatch, true);
			}

			_updated = true;

			Log.TraceInformation($"{serviceBatch.Name}: deleted.");
		}

		/// <summary>
		/// Deletes only the local copy under a local lock; if the lock is held elsewhere it
		/// returns, and if deletion fails the lock is released.
		/// </summary>
		private void DeleteServiceBatch(Guid projectId, Guid batchId)
		{
			var serviceBatch = Service.GetManagedBatch(projectId, batchId);

			if (serviceBatch == null) return;

			if (!Service.TryLockBatch(projectId, serviceBatch)) return;

			Log.TraceInformation($"{serviceBatch.Name}: deleting service batch...");

			if (!Delete(Service, serviceBatch.Id))
			{
				Log.TraceInformation($"{serviceBatch.Name}: unable to delete service batch.");

				Service.TryUnlockBatch(projectId, serviceBatch, true);

				return;
			}

			_updated = true;

			Log.TraceInformation($"{serviceBatch.Name}: deleted service batch.");
		}

		/// <summary>
		/// Writes the given state to the local batch without locking it and without checking its
		/// current state.
		/// </summary>
		private void SetStateServiceBatch(Guid projectId, Guid batchId, ContentState state)
		{
			var serviceBatch = Service.GetManagedBatch(projectId, batchId);

			if (serviceBatch == null) return;

			Log.TraceInformation($"{serviceBatch.Name}: set service batch to {state.ToString()}...");

			serviceBatch.ContentState = state;
			Service.SaveManagedBatchState(serviceBatch);

			_updated = true;

			Log.TraceInformation($"{serviceBatch.Name}: service batch set to {state.ToString()}.");
		}

		/// <summary>
		/// Mirror of UploadSync for the download direction; on failure only the exception message
		/// is logged, at information level.
		/// </summary>
		private bool DownloadSync(Guid projectId, ManagedBatch batch)
		{
			bool isFailed = false;

			try
			{
				var start = DateTime.Now;
				long size = Server.DownloadBatchSync(projectId, batch.Id);
				var duration = (DateTime.Now - start).TotalSeconds;

				double speed = -1;

				if (duration > 0) speed = size / (1024.0 * duration);

				Log.TraceInformation($@"{batch.Name} ({batch.ImageCount} images): download - speed {speed:0.00} kB/s - trans {size / 1024} kB - time {duration:0.00} s - batch {batch.Size / 1024} kB - delta {size - batch.Size} B");
			}
			catch (Exception exception)
			{
				isFailed = true;

				Log.TraceInformation($"{batch.Name}: download - " + exception.Message);
			}

			return !isFailed;
		}

		/// <summary>
		/// Works for either side through the common service interface, waits for the deletion task
		/// on the current thread and reports any exception as false.
		/// </summary>
		private bool Delete(IManagedProjectService service, Guid batchId)
		{
			bool isFailed = false;

			try
			{
				service.DeleteManagedBatch(batchId).RunSynchronously();
			}
			catch (Exception)
			{
				isFailed = true;
			}

			return !isFailed;
		}

		/// <summary>
		/// An in-process batch whose activity this client is not authorised for is handed back to
		/// the server. Otherwise only a completed, non-empty batch may be uploaded, and not if it
		/// is in export, or in validation on an invoice project.
		/// </summary>
		private bool CanUploadBatch(ManagedProject project, SyncBatchSnapshot synSnapshot)
		{
			// Returning here, before the Completed check, sends such a batch to UploadBatch rather
			// than UpdateServerBatch in UpdateBatches.
			if (synSnapshot.Status == ActivityStatus.InProcess && !synSnapshot.Activity.IsAuthorized && !synSnapshot.Activity.IsAuthorizedFor(Client)) return true;

			if (synSnapshot.Status != ActivityStatus.Completed) return false;

			if (synSnapshot.Activity.IsValidation && project.Invoice) return false;

			if (synSnapshot.Activity.IsExportation) return false;
			if (synSnapshot.Count == 0) return false;

			return true;
		}

		/// <summary>
		/// Completed batches are never requested. Rejected batches are requested only when the
		/// server user is authorised for the activity.
		/// </summary>
		private bool CanRequestBatch(SyncBatchSnapshot syncSnapshot)
		{
			if (syncSnapshot.Status == ActivityStatus.Completed) return false;

			if (syncSnapshot.Status == ActivityStatus.Rejected) return syncSnapshot.Activity.IsAuthorizedFor(User.ServerUser);

			// For any other status the activity must be authorized in general or for the logged-in
			// Client.
			return syncSnapshot.Activity.IsAuthorized || syncSnapshot.Activity.IsAuthorizedFor(Client);
		}

		/// <summary>
		/// Pairs the local and server snapshots and walks a fixed priority list, picking at most
		/// one pair per category in each pass, so within a pass earlier categories are handled
		/// first. A pass is repeated while the list's Count differs from its starting value, for at
		/// most 10 passes. Example: with 5 pairs, a Count of 3 after the first pass leads to a
		/// second pass; if Count stays at 5, only one pass runs.
		/// </summary>
		private void UpdateBatches(ManagedProject project, System.Threading.CancellationToken cancellationToken)
		{
			SyncBatchSnapshotList localPairList = new SyncBatchSnapshotList(project, Service.GetBatchSnapshots(project.Id), Server.GetBatchSnapshots(project.Id));

			int batchCount = localPairList.Count;

			if (batchCount == 0) return;

			int retryCounting = 10;
			do
			{
				// Pairs flagged ServerComplete are brought down only when CanRequestBatch allows
				// it for their status and activity.
				var pair = localPairList.GetOne(t => t.ServerComplete && CanRequestBatch(t), true);
				if (pair != null) RequestBatch(project, pair.Id);

				// Local-only batches get a server copy unless they are completed in export.
				pair = localPairList.GetOne(t => t.ServiceComplete && (!t.Activity.IsExportation || t.Status != ActivityStatus.Completed), true);
				if (pair != null) CreateServerBatch(project.Id, pair.Id);

				// ServiceNotComplete pairs only lose their local copy; nothing is sent to the
				// server.
				pair = localPairList.GetOne(t => t.ServiceNotComplete, true);
				if (pair != null) DeleteServiceBatch(project.Id, pair.Id);

				pair = localPairList.GetOne(t => t.ServerAnyServiceCanceled, true);
				if (pair != null) UpdateBatchClientCanceled(project.Id, pair.Id);

				pair = localPairList.GetOne(t => t.ServerDeletedServiceComplete, true);
				if (pair != null) DeleteBatch(project.Id, pair.Id);

				pair = localPairList.GetOne(t => t.ServerDeletedServiceNotComplete, true);
				if (pair != null) DeleteServiceBatch(project.Id, pair.Id);

				pair = localPairList.GetOne(t => t.ServerCompleteServiceRequested, true);
				// ServerCompleteServiceRequested is the only case that transfers content from the
				// server.
				if (pair != null) DownloadBatch(project.Id, pair.Id);

				pair = localPairList.GetOne(t => t.ServerEmptyServiceCompleteDiscarded, true);
				if (pair != null) UpdateServerBatchClientDiscarded(project.Id, pair.Id);

				pair = localPairList.GetOne(t => t.ServerCompleteServiceCompleteDiscarded, true);
				if (pair != null) UpdateServiceBatchClientDiscarded(project.Id, pair.Id);

				pair = localPairList.GetOne(t => t.ServerCompleteServiceComplete, true);
				// Marks the local copy DeleteRequested rather than deleting it at once.
				if (pair != null) SetStateServiceBatch(project.Id, pair.Id, ContentState.DeleteRequested);

				// This case and the next split the same flag by CanRequestBatch: requestable
				// batches get refreshed metadata, the others lose their local copy.
				pair = localPairList.GetOne(t => t.ServerCompleteServiceEmpty && CanRequestBatch(t), true);
				if (pair != null) UpdateServiceBatch(project.Id, pair.Id);

				pair = localPairList.GetOne(t => t.ServerCompleteServiceEmpty && !CanRequestBatch(t), true);
				if (pair != null) DeleteServiceBatch(project.Id, pair.Id);

				pair = localPairList.GetOne(t => t.ServerCompleteServiceDeleted, true);
				if (pair != null) DeleteServiceBatch(project.Id, pair.Id);

				pair = localPairList.GetOne(t => t.ServerEmptyServiceRequested, true);
				// A local request against an Empty server batch cannot be served, so it is marked
				// DownloadRequestedFailed.
				if (pair != null) SetStateServiceBatch(project.Id, pair.Id, ContentState.DownloadRequestedFailed);

				pair = localPairList.GetOne(t => t.ServerEmptyServiceEmpty, true);
				if (pair != null) DeleteServiceBatch(project.Id, pair.Id);

				// This case and the next split ServerEmptyServiceComplete by CanUploadBatch:
				// batches not ready for upload only push metadata, and ready ones send their
				// content.
				pair = localPairList.GetOne(t => t.ServerEmptyServiceComplete && !CanUploadBatch(project, t), true);
				if (pair != null) UpdateServerBatch(project.Id, pair.Id);

				pair = localPairList.GetOne(t => t.ServerEmptyServiceComplete && CanUploadBatch(project, t), true);
				if (pair != null) UploadBatch(project.Id, pair.Id);

				pair = localPairList.GetOne(t => t.ServerEmptyServiceDeleted, true);
				if (pair != null) DeleteBatch(project.Id, pair.Id);

				// Counts down the pass limit; the loop stops once it reaches zero even if the list
				// is still changing.
				retryCounting--;
			} while (retryCounting >= 1 && localPairList.Count != batchCount);
		}
	}
}
