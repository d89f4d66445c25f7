/*
 * Caches MTaskCommentInfo by code in front of an ITaskCommentService. Load serves from the cache
 * when it can and otherwise fetches and stores the result, while Update and Delete forward and
 * then drop the entry. Every member is an explicit interface implementation, so callers reach them
 * only through an ITaskCommentService reference.
 */
using System;
using TorroVan.DataCache;
using TorroVan.Messages;

namespace TorroVan.Services.Cache {
	public class PresentationTaskCommentService : ITaskCommentService, IService {
		private ITaskCommentService taskCommentService;
		private Cache<MCode, MTaskCommentInfo> cache;

		public PresentationTaskCommentService(ITaskCommentService taskCommentService) {
			this.taskCommentService = taskCommentService;
			this.cache = new Cache<MCode, MTaskCommentInfo>();
		}

		/// <summary>
		/// Creating a comment does not touch the cache; the new comment enters it on its first
		/// Load.
		/// </summary>
		MCode ITaskCommentService.Create(MTaskCommentData comment) {
			return taskCommentService.Create(comment);
		}

		MInteger ITaskCommentService.Count(MTaskCommentSearchCriteria criteria) {
			return taskCommentService.Count(criteria);
		}

		System.Collections.Generic.IList<MTaskCommentInfo> ITaskCommentService.Search(MTaskCommentSearchCriteria criteria) {
			return taskCommentService.Search(criteria);
		}

		MTaskCommentInfo ITaskCommentService.Load(MCode code) {
			MTaskCommentInfo result = cache.Get(code);
			if (result != null) {
				return result;
			}
			result = taskCommentService.Load(code);
			cache.Put(code, result);
			return result;
		}

		void ITaskCommentService.Update(MCode thisInstance, MTaskCommentData data) {
			taskCommentService.Update(thisInstance, data);
			cache.Remove(thisInstance);
		}

		void ITaskCommentService.Delete(MCode thisInstance) {
			taskCommentService.Delete(thisInstance);
			cache.Remove(thisInstance);
		}
	}
}
