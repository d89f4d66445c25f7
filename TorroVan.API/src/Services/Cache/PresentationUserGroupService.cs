/*
 * Wraps another IUserGroupService so that Load is answered from a cache keyed by group code, held
 * by each instance. Creates, counts and searches pass straight through. Update, Desactivate,
 * Reactivate and Delete run on the inner service first and then evict the group's code.
 */
using System;
using System.Collections.Generic;
using TorroVan.DataCache;
using TorroVan.Messages;
using TorroVan.Types;

namespace TorroVan.Services.Cache {
	/// <summary>
	/// User groups are cached by code for Load; every change evicts the changed group.
	/// </summary>
	public class PresentationUserGroupService : IUserGroupService {
		private IUserGroupService userGroupService;
		/// <summary>
		/// Filled only by Load and emptied per code by the change methods.
		/// </summary>
		private Cache<MCode, MUserGroupInfo> cache;

		public PresentationUserGroupService(IUserGroupService userGroupService) {
			this.userGroupService = userGroupService;
			this.cache = new Cache<MCode, MUserGroupInfo>();
		}

		public MCode Create(MUserGroupCreateData definition_) {
			return userGroupService.Create(definition_);
		}

		public MInteger Count(MUserGroupSearchCriteria criteria_) {
			return userGroupService.Count(criteria_);
		}

		public IList<MCode> SearchCode(MUserGroupSearchCriteria criteria_) {
			return userGroupService.SearchCode(criteria_);
		}

		public IList<MUserGroupShortInfo> SearchShortInfo(MUserGroupSearchCriteria criteria_) {
			return userGroupService.SearchShortInfo(criteria_);
		}

		/// <summary>
		/// Search results are not put into the cache, so SearchInfo and Load fetch independently.
		/// </summary>
		public IList<MUserGroupInfo> SearchInfo(MUserGroupSearchCriteria criteria_) {
			return userGroupService.SearchInfo(criteria_);
		}

		public MUserGroupInfo Load(MCode usergroup_) {
			// A cached group is returned without calling the inner service; on a miss the result
			// is fetched and stored.
			MUserGroupInfo result = cache.Get(usergroup_);
			if (result != null) {
				return result;
			}
			result = userGroupService.Load(usergroup_);
			cache.Put(usergroup_, result);
			return result;
		}

		/// <summary>
		/// Eviction follows the inner call, so an update that throws leaves the cache untouched.
		/// </summary>
		public void Update(MCode tmpthisinstance, MUserGroupUpdateData data_) {
			userGroupService.Update(tmpthisinstance, data_);
			cache.Remove(tmpthisinstance);
		}

		public void Desactivate(MCode tmpthisinstance) {
			userGroupService.Desactivate(tmpthisinstance);
			cache.Remove(tmpthisinstance);
		}

		public void Reactivate(MCode tmpthisinstance) {
			userGroupService.Reactivate(tmpthisinstance);
			cache.Remove(tmpthisinstance);
		}

		public void Delete(MCode tmpthisinstance) {
			userGroupService.Delete(tmpthisinstance);
			cache.Remove(tmpthisinstance);
		}
	}
}
