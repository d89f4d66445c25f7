/*
 * Contract for active workflow tasks: searching, counting, summarising and loading them by
 * criteria or code. It also covers the actions a user takes on one task: accept, complete with or
 * without task data, reassign to another user, or unassign. The two subtask members at the end
 * take plainer parameter names and an MBool state.
 */
using System.Collections.Generic;
using TorroVan.LowLevel;
using TorroVan.Messages;
using TorroVan.Types;

namespace TorroVan.Services
{
	/// <summary>
	/// Active workflow tasks: search, load and the task actions of a user.
	/// </summary>
	public interface IActiveTaskService : IService
	{
		void AcceptTask(TorroVan.Messages.MCode tmpthisinstance);
		void CompleteTask(TorroVan.Messages.MCode tmpthisinstance);
		void CompleteTaskWithData(TorroVan.Messages.MCode tmpthisinstance, TorroVan.Messages.MWFTask data_);
		IList<TorroVan.Messages.MActiveTaskSummaryInfo> ComputeActiveTasksSummary(TorroVan.Messages.MActiveTaskSearchCriteria criteria_);
		TorroVan.Messages.MInteger Count(TorroVan.Messages.MActiveTaskSearchCriteria criteria_);
		TorroVan.Messages.MActiveTaskInfo Load(TorroVan.Messages.MCode activeTask_);
		void ReassignTask(TorroVan.Messages.MCode tmpthisinstance, TorroVan.Messages.MCode newUser_);
		IList<TorroVan.Messages.MActiveTaskInfo> Search(TorroVan.Messages.MActiveTaskSearchCriteria criteria_);
		IList<TorroVan.Messages.MCode> SearchDistinctGraphNames(TorroVan.Messages.MActiveTaskSearchCriteria data_);
		IList<TorroVan.Messages.MWFGraphNodePair> SearchDistinctNodeNames(TorroVan.Messages.MActiveTaskSearchCriteria data_);
		void UnassignTask(TorroVan.Messages.MCode tmpthisinstance);
		/// <summary>
		/// Both subtask members take an instance code and an MBool state; UpdateSubtaskLockState
		/// takes an MCode as its second argument instead of create data.
		/// </summary>
		void CreateSubtask(MCode instance, MTaskCreateData data, MBool state);
		void UpdateSubtaskLockState(MCode instance, MCode data, MBool state);
	}
}
