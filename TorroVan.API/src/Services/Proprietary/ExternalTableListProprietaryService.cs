/*
 * Implements IExternalTableListService by handing every call to API.ExternalTableList together
 * with the stored connection. Test takes and returns the same full-info type. SearchEntries and
 * SearchValues share one load-data argument type, but the first returns a list of entries and the
 * second a single values object.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using TorroVan.LowLevel;
using TorroVan.Messages;
using TorroVan.Types;

namespace TorroVan.Services.Proprietary
{
	/// <summary>
	/// [12.28] External table list
	/// </summary>
	internal class ExternalTableListProprietaryService : IExternalTableListService
	{
		/// <summary>
		/// Connection passed last to each forwarded call and fixed at construction.
		/// </summary>
		private Connection dcc;




		public ExternalTableListProprietaryService(Connection dcc) {
			this.dcc = dcc;
		}




		#region Interface implementation

		public MCode Create(MExternalTableListCreateData ExternalTableList_) {
			return API.ExternalTableList.Create(ExternalTableList_,dcc);
		}

		public MInteger Count(MExternalTableListSearchCriteria criteria_) {
			return API.ExternalTableList.Count(criteria_,dcc);
		}

		public IList<MExternalTableListInfo> Search(MExternalTableListSearchCriteria criteria_) {
			return API.ExternalTableList.Search(criteria_,dcc);
		}

		public MExternalTableListInfo Load(MCode externaltablelist_) {
			return API.ExternalTableList.Load(externaltablelist_,dcc);
		}

		public MExternalTableListFullInfo Test(MExternalTableListFullInfo info_) {
			return API.ExternalTableList.Test(info_,dcc);
		}

		public IList<MExternalTableListEntryData> SearchEntries(MExternalTableListLoadData criteria_) {
			return API.ExternalTableList.SearchEntries(criteria_,dcc);
		}

		public MExternalTableListValuesEntriesData SearchValues(MExternalTableListLoadData data_) {
			return API.ExternalTableList.SearchValues(data_,dcc);
		}

		/// <summary>
		/// The MCode in tmpthisinstance comes first in Update, Desactivate, Reactivate and Delete,
		/// ahead of any data and the connection.
		/// </summary>
		public void Update(MCode tmpthisinstance,MExternalTableListData data_) {
			API.ExternalTableList.Update(tmpthisinstance,data_,dcc);
		}

		public void Desactivate(MCode tmpthisinstance) {
			API.ExternalTableList.Desactivate(tmpthisinstance,dcc);
		}

		public void Reactivate(MCode tmpthisinstance) {
			API.ExternalTableList.Reactivate(tmpthisinstance,dcc);
		}

		public void Delete(MCode tmpthisinstance) {
			API.ExternalTableList.Delete(tmpthisinstance,dcc);
		}

		#endregion
	}
}
