/*
 * Caches MThesaurusInfo by code in front of an IThesaurusService, with Load answering from the
 * cache when it can and otherwise fetching and storing the result. Update, Desactivate, Reactivate
 * and Delete forward first and then evict that thesaurus, so a later Load fetches it again.
 * Create, Count, Search and SearchShortInfo pass through and leave the cache alone.
 */
using System;
using System.Collections.Generic;
using TorroVan.DataCache;
using TorroVan.Messages;

namespace TorroVan.Services.Cache {
	public class PresentationThesaurusService : IThesaurusService, IService {
		private IThesaurusService thesaurusService;
		private Cache<MCode, MThesaurusInfo> cache;

		public PresentationThesaurusService(IThesaurusService thesaurusService) {
			this.thesaurusService = thesaurusService;
			this.cache = new Cache<MCode, MThesaurusInfo>();
		}

		public MCode Create(MThesaurusCreateData thesaurus) {
			return thesaurusService.Create(thesaurus);
		}

		public MInteger Count(MThesaurusSearchCriteria criteria) {
			return thesaurusService.Count(criteria);
		}

		public IList<MThesaurusInfo> Search(MThesaurusSearchCriteria criteria) {
			return thesaurusService.Search(criteria);
		}

		public IList<MThesaurusShortInfo> SearchShortInfo(MThesaurusSearchCriteria criteria) {
			return thesaurusService.SearchShortInfo(criteria);
		}

		/// <summary>
		/// A null from the cache counts as a miss, and the fetched result is stored under the same
		/// code before it is returned.
		/// </summary>
		public MThesaurusInfo Load(MCode code) {
			MThesaurusInfo result = cache.Get(code);
			if (result != null) {
				return result;
			}
			result = thesaurusService.Load(code);
			cache.Put(code, result);
			return result;
		}

		public void Update(MCode thisInstance, MThesaurusData data) {
			thesaurusService.Update(thisInstance, data);
			cache.Remove(thisInstance);
		}

		public void Desactivate(MCode thisInstance) {
			thesaurusService.Desactivate(thisInstance);
			cache.Remove(thisInstance);
		}

		public void Reactivate(MCode thisInstance) {
			thesaurusService.Reactivate(thisInstance);
			cache.Remove(thisInstance);
		}

		public void Delete(MCode thisInstance) {
			thesaurusService.Delete(thisInstance);
			cache.Remove(thisInstance);
		}
	}
}
