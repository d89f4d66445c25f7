/*
 * Link category contract: create, count, search and load, plus per-instance update and lifecycle
 * calls.
 */
#region Using directives
using System.Collections.Generic;
using TorroVan.Messages;

#endregion

namespace TorroVan.Services
{
	public interface ILinkCategoryService : IService
	{
		MCode Create(MLinkCategoryCreateData category_);

		MInteger Count(MLinkCategorySearchCriteria criteria_);
		IList<MLinkCategoryInfo> Search(MLinkCategorySearchCriteria criteria_);
		MLinkCategoryInfo Load(MCode linkcategory_);
		void Update(MCode tmpthisinstance, MLinkCategoryData category_);
		/// <summary>
		/// Rules are changed through this separate call with MLinkCategoryRules, apart from Update.
		/// </summary>
		void UpdateRules(MCode tmpthisinstance, MLinkCategoryRules rules_);

		void Desactivate(MCode tmpthisinstance);
		void Reactivate(MCode tmpthisinstance);
		void Delete(MCode tmpthisinstance);
	}
}
