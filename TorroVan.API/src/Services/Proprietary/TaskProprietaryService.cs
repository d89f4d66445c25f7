/*
 * Forwards task operations to the static API.Task methods, passing the Connection stored at
 * construction last and returning results unchanged. The methods before GetTransferBasketForReject
 * take criteria, paging, a task type or a task code. The rest act on one task named by
 * tmpthisinstance. Moves use different data types: Reject, Finish and Transfer take MTaskMoveData;
 * Reassign, Split and Diffuse each take their own type; and Accept, Progress, Unassign, Archive
 * and Cancel share MTaskData.
 */
using System.Collections.Generic;
using TorroVan.Messages;
using TorroVan.LowLevel;

namespace TorroVan.Services.Proprietary
{
	internal class TaskProprietaryService : ITaskService, IService
	{
		/// <summary>
		/// Connection appended to every API.Task call. It is set only in the constructor.
		/// </summary>
		private Connection dcc;

		public TaskProprietaryService(Connection dcc) 
		{
			this.dcc = dcc;
		}
		
		
		public MCode Create(MTaskCreateData definition_)
		{
			return API.Task.Create(definition_, dcc);
		}
		
		/// <summary>
		/// Returns MLong, while Count below returns MInteger, so callers handling both must treat
		/// them as distinct types.
		/// </summary>
		public MLong CountTasksOfTypeWithOpportunityDate(MCode tasktype_)
		{
			return API.Task.CountTasksOfTypeWithOpportunityDate(tasktype_, dcc);
		}
		
		public MInteger Count(MTaskSearchCriteria criteria_)
		{
			return API.Task.Count(criteria_, dcc);
		}
		
		public IList<MTaskInfo> Search(MTaskSearchCriteria criteria_)
		{
			return API.Task.Search(criteria_, dcc);
		}
		
		/// <summary>
		/// Takes the same MTaskSearchCriteria as Search and Count, but returns MTaskFullInfo items
		/// instead of MTaskInfo.
		/// </summary>
		public IList<MTaskFullInfo> SearchFullInfo(MTaskSearchCriteria criteria_)
		{
			return API.Task.SearchFullInfo(criteria_, dcc);
		}
		
		public MTaskInfo Load(MCode task_)
		{
			return API.Task.Load(task_, dcc);
		}
		
		public void ActivateInopportuneTasks()
		{
			API.Task.ActivateInopportuneTasks(dcc);
		}
		
		/// <summary>
		/// Both per-user searches take only MSearchPaging and no user argument.
		/// </summary>
		public IList<MCode> SearchTypesOfTaskToDoForCurrentUser(MSearchPaging paging_)
		{
			return API.Task.SearchTypesOfTaskToDoForCurrentUser(paging_, dcc);
		}
		
		public IList<MCode> SearchTypesOfTaskToMonitorForCurrentUser(MSearchPaging paging_)
		{
			return API.Task.SearchTypesOfTaskToMonitorForCurrentUser(paging_, dcc);
		}
		
		public IList<MTaskSummaryInfo> ComputeTasksSummary(MTaskSummaryCriteria criteria_)
		{
			return API.Task.ComputeTasksSummary(criteria_, dcc);
		}
		
		public MCode GetTransferBasketForReject(MCode tmpthisinstance)
		{
			return API.Task.GetTransferBasketForReject(tmpthisinstance, dcc);
		}
		
		public MCode GetTransferBasketForFinish(MCode tmpthisinstance)
		{
			return API.Task.GetTransferBasketForFinish(tmpthisinstance, dcc);
		}
		
		public void MarkNotify(MCode tmpthisinstance, MTaskNotificationData notificationData_)
		{
			API.Task.MarkNotify(tmpthisinstance, notificationData_, dcc);
		}
		
		public void Accept(MCode tmpthisinstance, MTaskData data_)
		{
			API.Task.Accept(tmpthisinstance, data_, dcc);
		}
		
		public void Progress(MCode tmpthisinstance, MTaskData data_)
		{
			API.Task.Progress(tmpthisinstance, data_, dcc);
		}
		
		public void Reassign(MCode tmpthisinstance, MTaskReassignData reassignData_)
		{
			API.Task.Reassign(tmpthisinstance, reassignData_, dcc);
		}
		
		public void Unassign(MCode tmpthisinstance, MTaskData data_)
		{
			API.Task.Unassign(tmpthisinstance, data_, dcc);
		}
		
		public void Reject(MCode tmpthisinstance, MTaskMoveData data_)
		{
			API.Task.Reject(tmpthisinstance, data_, dcc);
		}
		
		/// <summary>
		/// Split and Diffuse return a list of MCode values, straight from API.Task, while the other
		/// moves return nothing.
		/// </summary>
		public IList<MCode> Split(MCode tmpthisinstance, MTaskSplitData splitData_)
		{
			return API.Task.Split(tmpthisinstance, splitData_, dcc);
		}
		
		public IList<MCode> Diffuse(MCode tmpthisinstance, MTaskDiffusionData diffusionData_)
		{
			return API.Task.Diffuse(tmpthisinstance, diffusionData_, dcc);
		}
		
		public void Finish(MCode tmpthisinstance, MTaskMoveData data_)
		{
			API.Task.Finish(tmpthisinstance, data_, dcc);
		}
		
		public void Archive(MCode tmpthisinstance, MTaskData data_)
		{
			API.Task.Archive(tmpthisinstance, data_, dcc);
		}
		
		public void Cancel(MCode tmpthisinstance, MTaskData data_)
		{
			API.Task.Cancel(tmpthisinstance, data_, dcc);
		}
		
		public void Transfer(MCode tmpthisinstance, MTaskMoveData data_)
		{
			API.Task.Transfer(tmpthisinstance, data_, dcc);
		}
		
		public void Delete(MCode tmpthisinstance)
		{
			API.Task.Delete(tmpthisinstance, dcc);
		}
	}
}
