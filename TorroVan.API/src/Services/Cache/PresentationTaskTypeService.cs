/*
 * Caches MTaskTypeInfo by code in front of an ITaskTypeService. Load returns a cached entry when
 * one is present and otherwise fetches, stores and returns it. Update, Desactivate, Reactivate and
 * Delete forward and then evict, so the next Load sees the new state. Create, Count and both
 * searches pass straight through without reading or filling the cache.
 */
using System;
using TorroVan.DataCache;
using TorroVan.Messages;

namespace TorroVan.Services.Cache {
	public class PresentationTaskTypeService : ITaskTypeService, IService {
		private ITaskTypeService taskTypeService;
		private Cache<MCode, MTaskTypeInfo> cache;

		public PresentationTaskTypeService(ITaskTypeService taskTypeService) {
			this.taskTypeService = taskTypeService;
			this.cache = new Cache<MCode, MTaskTypeInfo>();
		}

		public MCode Create(MTaskTypeCreateData definition) {
			return taskTypeService.Create(definition);
		}

		public MInteger Count(MTaskTypeSearchCriteria criteria) {
			return taskTypeService.Count(criteria);
		}

		public System.Collections.Generic.IList<MTaskTypeInfo> SearchInfo(MTaskTypeSearchCriteria criteria) {
			return taskTypeService.SearchInfo(criteria);
		}

		public System.Collections.Generic.IList<MCode> SearchCode(MTaskTypeSearchCriteria criteria) {
			return taskTypeService.SearchCode(criteria);
		}

		public MTaskTypeInfo Load(MCode instance) {
			MTaskTypeInfo result = cache.Get(instance);
			if (result != null) {
				return result;
			}
			result = taskTypeService.Load(instance);
			cache.Put(instance, result);
			return result;
		}

		/// <summary>
		/// Eviction follows the forwarded call, so if the update throws, the cached entry is kept
		/// along with the unchanged task type.
		/// </summary>
		public void Update(MCode thisInstance, MTaskTypeData data) {
			taskTypeService.Update(thisInstance, data);
			cache.Remove(thisInstance);
		}

		public void Desactivate(MCode thisInstance) {
			taskTypeService.Desactivate(thisInstance);
			cache.Remove(thisInstance);
		}

		public void Reactivate(MCode thisInstance) {
			taskTypeService.Reactivate(thisInstance);
			cache.Remove(thisInstance);
		}

		public void Delete(MCode thisInstance) {
			taskTypeService.Delete(thisInstance);
			cache.Remove(thisInstance);
		}
	}
}
