/*
 * Puts a cache of MTaskInfo, keyed by task code, in front of an ITaskService. Load checks the
 * cache and, on a miss, fetches from the wrapped service and stores the result. Calls that change
 * one task, such as accept, progress, reassign, reject, finish, archive, cancel, unassign,
 * transfer, notify marking and delete, forward first and then evict that task's entry so the next
 * Load fetches it again. Searches, counts, summaries and basket lookups always go to the wrapped
 * service.
 */
using System;
using TorroVan.DataCache;
using TorroVan.Messages;

namespace TorroVan.Services.Cache {
	public class PresentationTaskService : ITaskService, IService {
		private ITaskService taskService;
		/// <summary>
		/// Holds only what Load returned; results from Search and SearchFullInfo are not put into
		/// it, so a search does not fill the cache for later loads.
		/// </summary>
		private Cache<MCode, MTaskInfo> cache;

		public PresentationTaskService(ITaskService taskService) {
			this.taskService = taskService;
			this.cache = new Cache<MCode, MTaskInfo>();
		}

		public MCode Create(MTaskCreateData definition) {
			return taskService.Create(definition);
		}

		public MInteger Count(MTaskSearchCriteria criteria) {
			return taskService.Count(criteria);
		}

		public System.Collections.Generic.IList<MTaskInfo> Search(MTaskSearchCriteria criteria) {
			return taskService.Search(criteria);
		}

		public System.Collections.Generic.IList<MTaskFullInfo> SearchFullInfo(MTaskSearchCriteria criteria) {
			return taskService.SearchFullInfo(criteria);
		}

		/// <summary>
		/// Example: calling Load(T) after Accept(T) misses, because Accept removed T, so the
		/// accepted state is fetched and cached anew.
		/// </summary>
		public MTaskInfo Load(MCode instance) {
			MTaskInfo result = cache.Get(instance);
			if (result != null) {
				return result;
			}
			result = taskService.Load(instance);
			cache.Put(instance, result);
			return result;
		}

		/// <summary>
		/// Takes no task code and evicts nothing, so cached MTaskInfo entries stay as they are
		/// until a per-task call removes them.
		/// </summary>
		public void ActivateInopportuneTasks() {
			taskService.ActivateInopportuneTasks();
		}

		public void MarkNotify(MCode thisInstance, MTaskNotificationData notificationData) {
			// Forwarding before eviction means a call that throws leaves the cache untouched,
			// which matches the unchanged task.
			taskService.MarkNotify(thisInstance, notificationData);
			cache.Remove(thisInstance);
		}

		public void Accept(MCode thisInstance, MTaskData data) {
			taskService.Accept(thisInstance, data);
			cache.Remove(thisInstance);
		}

		public void Progress(MCode thisInstance, MTaskData data) {
			taskService.Progress(thisInstance, data);
			cache.Remove(thisInstance);
		}

		public void Reassign(MCode thisInstance, MTaskReassignData reassignData) {
			taskService.Reassign(thisInstance, reassignData);
			cache.Remove(thisInstance);
		}

		public void Reject(MCode thisInstance, MTaskMoveData data) {
			taskService.Reject(thisInstance, data);
			cache.Remove(thisInstance);
		}

		public void Finish(MCode thisInstance, MTaskMoveData data) {
			taskService.Finish(thisInstance, data);
			cache.Remove(thisInstance);
		}

		public void Archive(MCode thisInstance, MTaskData data) {
			taskService.Archive(thisInstance, data);
			cache.Remove(thisInstance);
		}

		public void Cancel(MCode thisInstance, MTaskData data) {
			taskService.Cancel(thisInstance, data);
			cache.Remove(thisInstance);
		}

		public void Delete(MCode thisInstance) {
			taskService.Delete(thisInstance);
			cache.Remove(thisInstance);
		}

		public System.Collections.Generic.IList<MCode> SearchTypesOfTaskToDoForCurrentUser(MSearchPaging paging) {
			return taskService.SearchTypesOfTaskToDoForCurrentUser(paging);
		}

		public System.Collections.Generic.IList<MCode> SearchTypesOfTaskToMonitorForCurrentUser(MSearchPaging paging) {
			return taskService.SearchTypesOfTaskToMonitorForCurrentUser(paging);
		}

		public MLong CountTasksOfTypeWithOpportunityDate(MCode taskTypeCode) {
			return taskService.CountTasksOfTypeWithOpportunityDate(taskTypeCode);
		}

		public void Unassign(MCode thisInstance, MTaskData data) {
			taskService.Unassign(thisInstance, data);
			cache.Remove(thisInstance);
		}

		public System.Collections.Generic.IList<MCode> Split(MCode thisInstance, MTaskSplitData splitData) {
			return taskService.Split(thisInstance, splitData);
		}

		public void Transfer(MCode thisInstance, MTaskMoveData data) {
			taskService.Transfer(thisInstance, data);
			cache.Remove(thisInstance);
		}

		/// <summary>
		/// Basket lookups take a task code but their results are not cached, so each call asks the
		/// wrapped service.
		/// </summary>
		public MCode GetTransferBasketForReject(MCode taskCode) {
			return taskService.GetTransferBasketForReject(taskCode);
		}

		public MCode GetTransferBasketForFinish(MCode taskCode) {
			return taskService.GetTransferBasketForFinish(taskCode);
		}

		public System.Collections.Generic.IList<MCode> Diffuse(MCode thisInstance, MTaskDiffusionData diffusionData) {
			return taskService.Diffuse(thisInstance, diffusionData);
		}

		public System.Collections.Generic.IList<MTaskSummaryInfo> ComputeTasksSummary(MTaskSummaryCriteria criteria) {
			return taskService.ComputeTasksSummary(criteria);
		}
	}
}
