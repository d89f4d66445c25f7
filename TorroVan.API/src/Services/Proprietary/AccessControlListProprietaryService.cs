/*
 * Forwards each IAccessControlListService call to the matching static member of
 * API.AccessControlList. The caller's arguments go first and the connection goes last. Each static
 * result is returned unchanged.
 */
using System.Collections.Generic;
using TorroVan.LowLevel;
using TorroVan.Messages;
using TorroVan.Types;

namespace TorroVan.Services.Proprietary
{
	/// <summary>
	/// Adapter over the static AccessControlList calls: each method passes its arguments on with the stored
	/// connection.
	/// </summary>
	internal class AccessControlListProprietaryService : IAccessControlListService
	{
		/// <summary>
		/// Assigned only in the constructor and never replaced, so an instance stays bound to one
		/// connection for its whole life and every call runs over it.
		/// </summary>
		private Connection dcc;

		/// <summary>
		/// Stores the connection without a check, so a null value reaches every static call as it
		/// is.
		/// </summary>
		public AccessControlListProprietaryService(Connection dcc)
		{
			this.dcc = dcc;
		}

		public MCode Create(MAccessControlListCreateData tmpparamaccesControlList)
		{
			return API.AccessControlList.Create(tmpparamaccesControlList, dcc);
		}

		public MInteger Count(MAccessControlListSearchCriteria tmpparamcriteria)
		{
			return API.AccessControlList.Count(tmpparamcriteria, dcc);
		}

		public IList<MAccessControlListInfo> Search(MAccessControlListSearchCriteria criteria)
		{
			return API.AccessControlList.Search(criteria, dcc);
		}

		public MAccessControlListInfo Load(MCode tmpparamcode)
		{
			return API.AccessControlList.Load(tmpparamcode, dcc);
		}

		/// <summary>
		/// LoadInstance takes the same MCode as Load but returns MAccessControlListInstanceInfo
		/// instead of MAccessControlListInfo.
		/// </summary>
		public MAccessControlListInstanceInfo LoadInstance(MCode tmpparamcode)
		{
			return API.AccessControlList.LoadInstance(tmpparamcode, dcc);
		}

		public void Update(MCode tmpthisinstance, MAccessControlListData tmpparamdata)
		{
			API.AccessControlList.Update(tmpthisinstance, tmpparamdata, dcc);
		}

		public void Desactivate(MCode tmpthisinstance)
		{
			API.AccessControlList.Desactivate(tmpthisinstance, dcc);
		}

		public void Reactivate(MCode tmpthisinstance)
		{
			API.AccessControlList.Reactivate(tmpthisinstance, dcc);
		}

		public void Delete(MCode tmpthisinstance)
		{
			API.AccessControlList.Delete(tmpthisinstance, dcc);
		}
	}
}
