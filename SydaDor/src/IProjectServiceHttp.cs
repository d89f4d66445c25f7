/*
 * Defines the WCF contract for project management over HTTP. It covers login and logout, reading
 * users, groups, permissions, projects, batches and versions, locking batches and projects,
 * project counters, batch state and activity updates, and file queries. Apart from HttpPing and
 * Login, each operation takes the Guid returned by Login as its first argument, so a caller logs
 * in first and passes that token until Logout. Operations marked IsOneWay return nothing, and the
 * client does not wait for the service to process them.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using IPSxCore;

namespace SydaDor {
	/// <summary>
	/// SessionMode.Required means this contract works only over a binding that supports sessions,
	/// so calls through one proxy share one session.
	/// </summary>
	[ServiceContract(Namespace = "http://GARVAREN11Server", Name = "IProjectServiceHttp", SessionMode = SessionMode.Required)]
	public interface IProjectServiceHttp {
		[OperationContract]
		void HttpPing();

		[OperationContract] List<ManagedProjectTO> GetManagedProjectTable(Guid token);

		/// <summary>
		/// Takes a password hash and salt rather than a plain password, and interactive defaults to
		/// true when a C# caller omits it.
		/// </summary>
		[OperationContract]
		Guid Login(string userName, string passwordHash, string passwordSalt, bool interactive = true);

		/// <summary>
		/// Because this is one-way, the caller gets no confirmation and no fault back from it.
		/// </summary>
		[OperationContract(IsOneWay = true)] void Logout(Guid token);

		[OperationContract] UserCollection GetUserCollection(Guid token);
		[OperationContract] PermissionCollection GetPermissionCollection(Guid token);
		[OperationContract] GroupCollection GetGroupCollection(Guid token);

		[OperationContract]
		ManagedProjectCollection GetManagedProjectCollection(Guid token);

		[OperationContract] ManagedProject GetManagedProject(Guid token, Guid projectId, bool load);

		[OperationContract(IsOneWay = true)]
		void UploadManagedProject(Guid token, ManagedProject managedProject);

		[OperationContract] ActivityCollection GetActivityCollection(Guid token, Guid projectId);
		[OperationContract] BatchCollection GetBatchCollection(Guid token, Guid projectId);
		[OperationContract] Guid[] GetBatchIds(Guid token, Guid projectId);
		[OperationContract] BatchSnapshot[] GetBatchSnapshots(Guid token, Guid projectId);
		[OperationContract] VersionCollection GetVersionCollection(Guid token, Guid projectId);
		[OperationContract] ManagedBatch GetManagedBatch(Guid token, Guid projectId, Guid batchId);
		[OperationContract(IsOneWay = true)] void CommitProjectStats(Guid token, Guid projectId);
		[OperationContract(IsOneWay = true)] void UpdateManagedProjects(Guid token);
		[OperationContract(IsOneWay = true)] void UnzipManagedProjects(Guid token, string zipFilePath, string targetPath);
		[OperationContract] string[] ListContentDir(Guid token, string dirPath);
		/// <summary>
		/// WCF needs a unique operation name per contract, so each overload that reuses a method
		/// name gets its own Name, here ListContentDirSearchPattern.
		/// </summary>
		[OperationContract(Name = "ListContentDirSearchPattern")] string[] ListContentDir(Guid token, string dirPath, string searchPattern);

		[OperationContract(IsOneWay = true)] void DeleteFile(Guid token, string path);
		[OperationContract] bool CanUnlockBatch(Guid token, Guid batchId);
		[OperationContract] bool CanLockBatch(Guid token, Guid batchId);
		/// <summary>
		/// The lock and unlock attempts return a bool. The Blind overloads also take the project
		/// Guid and travel under their own operation names.
		/// </summary>
		[OperationContract] bool TryLockBatch(Guid token, ManagedBatch batch);
		[OperationContract] bool TryUnlockBatch(Guid token, ManagedBatch batch, bool force);
		[OperationContract(Name = "TryLockBatchBlind")] bool TryLockBatch(Guid token, Guid projectId, ManagedBatch batch);
		[OperationContract(Name = "TryUnlockBatchBlind")] bool TryUnlockBatch(Guid token, Guid projectId, ManagedBatch batch, bool force);

		/// <summary>
		/// Counters are read and written either by project and version Guids or through a
		/// ManagedProject. The ByID and ByProject operation names keep these overloads apart on the
		/// wire.
		/// </summary>
		[OperationContract(Name = "WriteCounterByID", IsOneWay = true)]
		void WriteCounter(Guid token, Guid projectId, Guid versionId, string name, int counter);

		[OperationContract(Name = "ReadCounterByID")]
		int ReadCounter(Guid token, Guid projectId, Guid versionId, string type, IndexingType indexingType);

		/// <summary>
		/// Does the same lookup as ReadCounterByID, and also hands back a date string through the
		/// out parameter.
		/// </summary>
		[OperationContract(Name = "ReadCounterAndDateByID")]
		int ReadCounter(Guid token, Guid projectId, Guid versionId, string type, out string date, IndexingType indexingType);

		[OperationContract(IsOneWay = true)] void WriteCounter(Guid token, ManagedProject project, string name, int counter);

		[OperationContract(Name = "ReadCounterByProject")]
		int ReadCounter(Guid token, ManagedProject project, string type, IndexingType indexingType);

		[OperationContract(Name = "ReadCounterAndDateByProject")]
		int ReadCounter(Guid token, ManagedProject project, string type, out string date, IndexingType indexingType);

		/// <summary>
		/// This is one-way, so the call cannot report the new counter value, and ReadCounter is
		/// needed to see it.
		/// </summary>
		[OperationContract(IsOneWay = true)]
		void IncrementCounter(Guid token, ManagedProject project, ItemType type, string name);

		[OperationContract(IsOneWay = true)] void WriteCounters(Guid token, ManagedProject project);
		[OperationContract(IsOneWay = true)] void WriteSettingsCounters(Guid token, ManagedProject project);

		[OperationContract] ManagedBatch CreateManagedBatch(Guid token, string batchName, Guid projectId, Guid batchId);
		[OperationContract(IsOneWay = true)] void CreateManagedProject(Guid token, ManagedProject template);
		[OperationContract] bool CanUnlockProject(Guid token, Guid projectId);
		[OperationContract] bool CanLockProject(Guid token, Guid projectId, bool exclusive);
		[OperationContract] bool TryLockProject(Guid token, ManagedProject project, bool exclusive);
		[OperationContract] bool TryUnlockProject(Guid token, ManagedProject project, bool force);
		[OperationContract] bool TryUnlockAllProjects(Guid token, bool force);
		[OperationContract(IsOneWay = true)] void SetProjectError(Guid token, Guid projectId, string error);
		[OperationContract] string GetProjectError(Guid token, Guid projectId, bool delete = false);
	[OperationContract] Guid GetClientId(Guid token);
	[OperationContract(IsOneWay = true)] void SetClientId(Guid token, bool reset);
	[OperationContract(IsOneWay = true)] void SaveManagedBatchState(Guid token, ManagedBatch managedBatch);
	[OperationContract] ContentState LoadManagedBatchState(Guid token, ManagedBatch managedBatch);
		[OperationContract(IsOneWay = true)] void UpdateManagedBatch(Guid token, ManagedBatch managedBatch);

		/// <summary>
		/// The Next and Index variants also record a status, user and comment. One takes a
		/// nextActivity flag, and the other takes an activity name with a sequenced flag.
		/// </summary>
		[OperationContract(Name = "UpdateManagedBatchNext", IsOneWay = true)]
		void UpdateManagedBatch(Guid token, ManagedBatch managedBatch, ActivityStatus status, Guid userId, string comment, bool nextActivity);

		[OperationContract(Name = "UpdateManagedBatchIndex", IsOneWay = true)]
		void UpdateManagedBatch(Guid token, ManagedBatch managedBatch, ActivityStatus status, Guid userId, string comment, string activity, bool sequenced);

		[OperationContract(IsOneWay = true)]
		void UpdateManagedBatchStats(Guid token, ManagedBatch managedBatch, int completionMax, int completionValue);

		[OperationContract] string GetFingerPrint(Guid token, string filePath);
		[OperationContract] long GetFileDateTime(Guid token, string filePath);

		[OperationContract(IsOneWay = true)] void DeleteManagedBatch(Guid token, Guid batchId);
		[OperationContract(IsOneWay = true)] void DeleteManagedProject(Guid token, Guid projectId);
	}
}
