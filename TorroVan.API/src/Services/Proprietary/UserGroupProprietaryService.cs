/*
 * Forwards user group operations to static API.UserGroup calls, adding the Connection fixed at
 * construction as the last argument. Per-item calls take an MCode first. Return values and
 * exceptions pass straight through, and nothing is cached between calls.
 */
using System.Collections.Generic;
using TorroVan.LowLevel;
using TorroVan.Messages;
using TorroVan.Types;

namespace TorroVan.Services.Proprietary
{
	/// <summary>
	/// Adapter over the static UserGroup calls: each method passes its arguments on with the stored
	/// connection.
	/// </summary>
	internal class UserGroupProprietaryService : IUserGroupService
	{
		private Connection dcc;

		public UserGroupProprietaryService(Connection dcc)
		{
			this.dcc = dcc;
		}

		public MCode Create(MUserGroupCreateData definition_)
		{
			return API.UserGroup.Create(definition_, dcc);
		}

		public MInteger Count(MUserGroupSearchCriteria criteria_)
		{
			return API.UserGroup.Count(criteria_, dcc);
		}

		/// <summary>
		/// Three search forms share MUserGroupSearchCriteria and differ only in element type:
		/// MCode, MUserGroupShortInfo or MUserGroupInfo.
		/// </summary>
		public IList<MCode> SearchCode(MUserGroupSearchCriteria criteria_)
		{
			return API.UserGroup.SearchCode(criteria_, dcc);
		}

		public IList<MUserGroupShortInfo> SearchShortInfo(MUserGroupSearchCriteria criteria_)
		{
			return API.UserGroup.SearchShortInfo(criteria_, dcc);
		}

		public IList<MUserGroupInfo> SearchInfo(MUserGroupSearchCriteria criteria_)
		{
			return API.UserGroup.SearchInfo(criteria_, dcc);
		}

		public MUserGroupInfo Load(MCode usergroup_)
		{
			return API.UserGroup.Load(usergroup_, dcc);
		}

		/// <summary>
		/// Takes MUserGroupUpdateData, not the MUserGroupCreateData given to Create.
		/// </summary>
		public void Update(MCode tmpthisinstance, MUserGroupUpdateData data_)
		{
			API.UserGroup.Update(tmpthisinstance, data_, dcc);
		}

		public void Desactivate(MCode tmpthisinstance)
		{
			API.UserGroup.Desactivate(tmpthisinstance, dcc);
		}

		public void Reactivate(MCode tmpthisinstance)
		{
			API.UserGroup.Reactivate(tmpthisinstance, dcc);
		}

		public void Delete(MCode tmpthisinstance)
		{
			API.UserGroup.Delete(tmpthisinstance, dcc);
		}
	}
}
