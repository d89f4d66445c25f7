/*
 * Contract for authority lists: create, count, search and load by code, change a list's state, and
 * replace it whole with Update or in part with PartialUpdate. It also covers editing entries.
 * Entry members take the list code as tmpthisinstance; AddEntry returns an MCode, and UpdateEntry
 * and DeleteEntry name the entry by a second code.
 */
using System.Collections.Generic;
using TorroVan.LowLevel;
using TorroVan.Messages;
using TorroVan.Types;

namespace TorroVan.Services
{
	/// <summary>
	/// Authority lists (lists of allowed values) and their entries.
	/// </summary>
	public interface IAuthorityListService : IService
	{
		TorroVan.Messages.MCode Create(TorroVan.Messages.MAuthorityListCreateData tmpparamauthorityList);
		TorroVan.Messages.MInteger Count(TorroVan.Messages.MAuthorityListSearchCriteria tmpparamcriteria);
		IList<TorroVan.Messages.MAuthorityListInfo> Search(TorroVan.Messages.MAuthorityListSearchCriteria tmpparamcriteria);
		TorroVan.Messages.MAuthorityListInfo Load(TorroVan.Messages.MCode tmpparamcode);
		void Desactivate(TorroVan.Messages.MCode tmpthisinstance);
		void Reactivate(TorroVan.Messages.MCode tmpthisinstance);
		void Delete(TorroVan.Messages.MCode tmpthisinstance);
		void Update(TorroVan.Messages.MCode tmpthisinstance, TorroVan.Messages.MAuthorityListData data);
		/// <summary>
		/// PartialUpdate takes its own data type, separate from the MAuthorityListData that Update
		/// takes.
		/// </summary>
		void PartialUpdate(TorroVan.Messages.MCode tmpthisinstance, TorroVan.Messages.MAuthorityListPartialUpdateData partialData);
		TorroVan.Messages.MCode AddEntry(TorroVan.Messages.MCode tmpthisinstance, TorroVan.Messages.MAuthorityListEntryData entry);
		void UpdateEntry(TorroVan.Messages.MCode tmpthisinstance, TorroVan.Messages.MCode alentry, TorroVan.Messages.MAuthorityListEntryData entry);
		void DeleteEntry(TorroVan.Messages.MCode tmpthisinstance, TorroVan.Messages.MCode entry);
	}
}
