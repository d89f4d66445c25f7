/*
 * Sends each IIndexModelService call to API.IndexModel with the stored connection appended. There
 * are three search shapes: Search with no criteria, SearchId returning codes, and
 * SearchWithCriteria returning MIndexModelInfo items.
 */
using System.Collections.Generic;
using TorroVan.LowLevel;
using TorroVan.Messages;
using TorroVan.Types;

namespace TorroVan.Services.Proprietary
{
	/// <summary>
	/// Adapter over the static IndexModel calls: each method passes its arguments on with the stored
	/// connection.
	/// </summary>
	internal class IndexModelProprietaryService : IIndexModelService
	{
		/// <summary>
		/// Assigned in the constructor and used by all ten methods.
		/// </summary>
		private Connection dcc;

		public IndexModelProprietaryService(Connection dcc)
		{
			this.dcc = dcc;
		}

		public MCode Create(MIndexModelCreateData definition_)
		{
			return API.IndexModel.Create(definition_, dcc);
		}

		public MIndexModelInfo Load(MCode indexmodel_)
		{
			return API.IndexModel.Load(indexmodel_, dcc);
		}

		public MInteger Count(MIndexModelSearchCriteria criteria_)
		{
			return API.IndexModel.Count(criteria_, dcc);
		}

		public IList<MCode> SearchId(MIndexModelSearchCriteria criteria_)
		{
			return API.IndexModel.SearchId(criteria_, dcc);
		}

		public IList<MIndexModelInfo> SearchWithCriteria(MIndexModelSearchCriteria criteria_)
		{
			return API.IndexModel.SearchWithCriteria(criteria_, dcc);
		}

		/// <summary>
		/// Passes only the connection, so no filter reaches the static call.
		/// </summary>
		public IList<MIndexModelInfo> Search()
		{
			return API.IndexModel.Search(dcc);
		}

		public void Update(MCode tmpthisinstance, MIndexModelData model_)
		{
			API.IndexModel.Update(tmpthisinstance, model_, dcc);
		}

		/// <summary>
		/// Desactivate, Reactivate and Delete each take just the tmpthisinstance code, and this
		/// class does not track which state a model is in.
		/// </summary>
		public void Desactivate(MCode tmpthisinstance)
		{
			API.IndexModel.Desactivate(tmpthisinstance, dcc);
		}

		public void Reactivate(MCode tmpthisinstance)
		{
			API.IndexModel.Reactivate(tmpthisinstance, dcc);
		}

		public void Delete(MCode tmpthisinstance)
		{
			API.IndexModel.Delete(tmpthisinstance, dcc);
		}
	}
}
