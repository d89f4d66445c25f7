/*
 * External table lists are created, counted, searched and loaded here, and their entries and
 * values can be read. Update and lifecycle calls act on an instance's MCode.
 */
#region Using directives
using System.Collections.Generic;
using TorroVan.Messages;

#endregion

namespace TorroVan.Services
{
	public interface IExternalTableListService : IService
	{
		MCode Create(MExternalTableListCreateData ExternalTableList_);
		MInteger Count(MExternalTableListSearchCriteria criteria_);
		IList<MExternalTableListInfo> Search(MExternalTableListSearchCriteria criteria_);
		MExternalTableListInfo Load(MCode externaltablelist_);
		/// <summary>
		/// Takes and returns an MExternalTableListFullInfo and needs no existing instance code.
		/// </summary>
		MExternalTableListFullInfo Test(MExternalTableListFullInfo info_);
		IList<MExternalTableListEntryData> SearchEntries(MExternalTableListLoadData criteria_);
		MExternalTableListValuesEntriesData SearchValues(MExternalTableListLoadData data_);
		void Update(MCode tmpthisinstance, MExternalTableListData data_);
		void Desactivate(MCode tmpthisinstance);
		void Reactivate(MCode tmpthisinstance);
		void Delete(MCode tmpthisinstance);
	}
}
