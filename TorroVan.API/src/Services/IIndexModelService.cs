/*
 * Index model contract: create, load, count and search, plus per-instance update and lifecycle
 * calls.
 */
#region Using directives
using System.Collections.Generic;
using TorroVan.Messages;

#endregion

namespace TorroVan.Services
{
	public interface IIndexModelService : IService
	{
		MCode Create(MIndexModelCreateData definition_);
		MIndexModelInfo Load(MCode indexmodel_);

		MInteger Count(MIndexModelSearchCriteria criteria_);

		/// <summary>
		/// Returns only MCode values, where SearchWithCriteria returns full MIndexModelInfo
		/// entries.
		/// </summary>
		IList<MCode> SearchId(MIndexModelSearchCriteria criteria_);
		IList<MIndexModelInfo> SearchWithCriteria(MIndexModelSearchCriteria criteria_);
		/// <summary>
		/// Takes no criteria, unlike the two searches above.
		/// </summary>
		IList<MIndexModelInfo> Search();

		void Update(MCode tmpthisinstance, MIndexModelData model_);
		void Desactivate(MCode tmpthisinstance);
		void Reactivate(MCode tmpthisinstance);
		void Delete(MCode tmpthisinstance);
	}
}
