/*
 * Forwards thesaurus operations to static API.Thesaurus calls, adding the Connection fixed at
 * construction as the last argument. Per-item calls take an MCode first. Results and exceptions
 * reach the caller unchanged, and no state is kept besides the connection.
 */
using System.Collections.Generic;
using TorroVan.LowLevel;
using TorroVan.Messages;
using TorroVan.Types;

namespace TorroVan.Services.Proprietary
{
	/// <summary>
	/// Adapter over the static Thesaurus calls: each method passes its arguments on with the stored
	/// connection.
	/// </summary>
	internal class ThesaurusProprietaryService : IThesaurusService
	{
		private Connection dcc;

		public ThesaurusProprietaryService(Connection dcc)
		{
			this.dcc = dcc;
		}

		public MCode Create(MThesaurusCreateData thesaurus_)
		{
			return API.Thesaurus.Create(thesaurus_, dcc);
		}

		public MInteger Count(MThesaurusSearchCriteria criteria_)
		{
			return API.Thesaurus.Count(criteria_, dcc);
		}

		/// <summary>
		/// SearchShortInfo and Search take the same criteria and differ only in element type:
		/// MThesaurusShortInfo versus MThesaurusInfo.
		/// </summary>
		public IList<MThesaurusShortInfo> SearchShortInfo(MThesaurusSearchCriteria criteria_)
		{
			return API.Thesaurus.SearchShortInfo(criteria_, dcc);
		}

		public IList<MThesaurusInfo> Search(MThesaurusSearchCriteria criteria_)
		{
			return API.Thesaurus.Search(criteria_, dcc);
		}

		public MThesaurusInfo Load(MCode thesaurus_)
		{
			return API.Thesaurus.Load(thesaurus_, dcc);
		}

		/// <summary>
		/// Takes MThesaurusData, not the MThesaurusCreateData given to Create. The MCode goes
		/// first, then the data, then the connection.
		/// </summary>
		public void Update(MCode tmpthisinstance, MThesaurusData data_)
		{
			API.Thesaurus.Update(tmpthisinstance, data_, dcc);
		}

		public void Desactivate(MCode tmpthisinstance)
		{
			API.Thesaurus.Desactivate(tmpthisinstance, dcc);
		}

		public void Reactivate(MCode tmpthisinstance)
		{
			API.Thesaurus.Reactivate(tmpthisinstance, dcc);
		}

		public void Delete(MCode tmpthisinstance)
		{
			API.Thesaurus.Delete(tmpthisinstance, dcc);
		}
	}
}
