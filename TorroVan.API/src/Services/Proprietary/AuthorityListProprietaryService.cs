/*
 * Relays IAuthorityListService calls to API.AuthorityList, keeping the argument order and adding
 * the connection last. Besides whole-list operations, it forwards PartialUpdate and three entry
 * calls. These take the tmpthisinstance code first and then an entry code or entry data.
 */
using System.Collections.Generic;
using TorroVan.LowLevel;
using TorroVan.Messages;
using TorroVan.Types;

namespace TorroVan.Services.Proprietary
{
	/// <summary>
	/// Adapter over the static AuthorityList calls: each method passes its arguments on with the stored
	/// connection.
	/// </summary>
	internal class AuthorityListProprietaryService : IAuthorityListService
	{
		/// <summary>
		/// The only field; it is set by the constructor and reused by every call.
		/// </summary>
		private Connection dcc;

		public AuthorityListProprietaryService(Connection dcc)
		{
			this.dcc = dcc;
		}

		public MCode Create(MAuthorityListCreateData tmpparamauthorityList)
		{
			return API.AuthorityList.Create(tmpparamauthorityList, dcc);
		}

		public MInteger Count(MAuthorityListSearchCriteria tmpparamcriteria)
		{
			return API.AuthorityList.Count(tmpparamcriteria, dcc);
		}

		public IList<MAuthorityListInfo> Search(MAuthorityListSearchCriteria tmpparamcriteria)
		{
			return API.AuthorityList.Search(tmpparamcriteria, dcc);
		}

		public MAuthorityListInfo Load(MCode tmpparamcode)
		{
			return API.AuthorityList.Load(tmpparamcode, dcc);
		}

		public void Desactivate(MCode tmpthisinstance)
		{
			API.AuthorityList.Desactivate(tmpthisinstance, dcc);
		}

		public void Reactivate(MCode tmpthisinstance)
		{
			API.AuthorityList.Reactivate(tmpthisinstance, dcc);
		}

		public void Delete(MCode tmpthisinstance)
		{
			API.AuthorityList.Delete(tmpthisinstance, dcc);
		}

		/// <summary>
		/// Update sends a full MAuthorityListData, while PartialUpdate below sends
		/// MAuthorityListPartialUpdateData; this class does not merge or compare the two.
		/// </summary>
		public void Update(MCode tmpthisinstance, MAuthorityListData data)
		{
			API.AuthorityList.Update(tmpthisinstance, data, dcc);
		}

		public void PartialUpdate(MCode tmpthisinstance, MAuthorityListPartialUpdateData partialData)
		{
			API.AuthorityList.PartialUpdate(tmpthisinstance, partialData, dcc);
		}

		/// <summary>
		/// Returns the MCode from the static call, the same type that UpdateEntry and DeleteEntry
		/// take as their second argument.
		/// </summary>
		public MCode AddEntry(MCode tmpthisinstance, MAuthorityListEntryData entry)
		{
			return API.AuthorityList.AddEntry(tmpthisinstance, entry, dcc);
		}

		/// <summary>
		/// Both the entry code and the new entry data go through, and AddEntry and UpdateEntry
		/// share MAuthorityListEntryData.
		/// </summary>
		public void UpdateEntry(MCode tmpthisinstance, MCode alentry, MAuthorityListEntryData entry)
		{
			API.AuthorityList.UpdateEntry(tmpthisinstance, alentry, entry, dcc);
		}

		public void DeleteEntry(MCode tmpthisinstance, MCode entry)
		{
			API.AuthorityList.DeleteEntry(tmpthisinstance, entry, dcc);
		}
	}
}
