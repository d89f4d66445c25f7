/*
 * Declares the project operations a client runs against a remote store: reading and saving
 * projects, creating and deleting managed batches and projects, checking batches out and in, and
 * moving files. Most operations take a CancellationToken. Several come as both a Task-returning
 * form and a blocking form.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using IPSxCore;

namespace SydaDor {
	public interface IProjectAsyncService {
		Task<Project> GetProject(CancellationToken cancellationToken);

		Task<ManagedBatch> CreateManagedBatch(string batchName, Guid batchId,
			Guid versionId, CancellationToken cancellationToken);

		Task DeleteManagedBatch(Guid batchId, CancellationToken cancellationToken);

		Task CreateManagedProject(ManagedProject template, CancellationToken cancellationToken);

		/// <summary>
		/// The Task form yields no value, while the blocking Upload below returns a long for the
		/// same source and destination pair.
		/// </summary>
		Task UploadAsync(string localSource, string remoteDestination,
			CancellationToken cancellationToken);

		long Upload(string localSource, string remoteDestination,
			CancellationToken cancellationToken);

		/// <summary>
		/// DownloadAsync and Download take the same parameters and both yield an int, so callers
		/// choose between awaiting and blocking.
		/// </summary>
		Task<int> DownloadAsync(
			string remoteSource, string localDestination,
			CancellationToken cancellationToken);

		int Download(string remoteSource, string localDestination,
			CancellationToken cancellationToken);

		string GetFingerPrint(string filePath);
		long GetFileDateTime(string filePath);

		Task DeleteManagedProject(
			Guid projectId,
			CancellationToken cancellationToken);

		/// <summary>
		/// Unlike the parameterless GetProject, this overload and DownloadProject name the managed
		/// project to read.
		/// </summary>
		Task<Project> GetProject(ManagedProject managedProject, CancellationToken cancellationToken);
		Task<Project> DownloadProject(ManagedProject managedProject, CancellationToken cancellationToken);

		Task PutProject(ManagedProject managedProject, Project project, bool isNew,
			CancellationToken cancellationToken);

		Task BatchCheckOutAsync(Guid projectId, Guid batchId, Node rootNode, CancellationToken cancellationToken);

		Task BatchCheckInAsync(ManagedProject managedProject, Node batchNode,
			CancellationToken cancellationToken);

		string GetProjectFiles(ManagedProject managedProject, CancellationToken cancellationToken);
		string DownloadProjectFiles(ManagedProject managedProject, CancellationToken cancellationToken);
		long DownloadBatchSync(Guid projectId, Guid batchId, CancellationToken cancellationToken);
		long UploadBatchSync(Guid projectId, Guid batchId, CancellationToken cancellationToken);
	}
}
