/*
 * Wraps an IStorageEnginesService and caches the MStorageEngineInfo returned by Load, keyed by
 * engine code. Load looks in the cache first and asks the wrapped service only on a miss, storing
 * what it gets back. Desactivate, Reactivate and ActivateReadOnly call the wrapped service and
 * then evict that engine's entry, so the next Load fetches it again. Searches, counts and
 * configuration calls go straight through and neither read nor change the cache.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using TorroVan.DataCache;
using TorroVan.Messages;

namespace TorroVan.Services.Cache {
	public class PresentationStorageEnginesService : IStorageEnginesService, IService {
		private IStorageEnginesService storageEnginesService;
		private Cache<MCode, MStorageEngineInfo> cache;

		public PresentationStorageEnginesService(IStorageEnginesService storageEnginesService) {
			this.storageEnginesService = storageEnginesService;
			this.cache = new Cache<MCode, MStorageEngineInfo>();
		}

		public IList<MCode> SearchCode(MStorageEngineSearchCriteria criteria) {
			return storageEnginesService.SearchCode(criteria);
		}

		public IList<MStorageEngineInfo> SearchInfo(MStorageEngineSearchCriteria criteria) {
			return storageEnginesService.SearchInfo(criteria);
		}

		public MInteger Count(MStorageEngineSearchCriteria criteria) {
			return storageEnginesService.Count(criteria);
		}

		/// <summary>
		/// Example: the first Load(A) misses, fetches from the wrapped service and caches the
		/// result, and a second Load(A) is served from the cache. After Reactivate(A) the entry is
		/// gone, so the following Load(A) fetches again. Whenever Get yields null, the wrapped
		/// service is asked.
		/// </summary>
		public MStorageEngineInfo Load(MCode id) {
			MStorageEngineInfo result = cache.Get(id);
			if (result != null) {
				return result;
			}
			
			result = storageEnginesService.Load(id);
			cache.Put(id, result);
			return result;
		}

		public void Desactivate(MCode thisInstance) {
			// The state change runs first, so if it throws, the eviction is skipped and the cached
			// entry, which still matches the unchanged engine, remains.
			storageEnginesService.Desactivate(thisInstance);
			cache.Remove(thisInstance);
		}

		public void Reactivate(MCode thisInstance) {
			storageEnginesService.Reactivate(thisInstance);
			cache.Remove(thisInstance);
		}

		public void ActivateReadOnly(MCode thisInstance) {
			storageEnginesService.ActivateReadOnly(thisInstance);
			cache.Remove(thisInstance);
		}

		public MEngineConfiguration LoadConfiguration(MCode thisInstance) {
			return storageEnginesService.LoadConfiguration(thisInstance);
		}

		public void UpdateConfiguration(MCode thisInstance, MEngineConfiguration configuration_) {
			storageEnginesService.UpdateConfiguration(thisInstance, configuration_);
		}

		public void DeleteConfiguration(MCode thisInstance) {
			storageEnginesService.DeleteConfiguration(thisInstance);
		}
	}
}
