/*
 * Forwards link category operations to static API.LinkCategory calls, adding the Connection stored
 * at construction as the final argument. No other state is kept between calls. Results, including
 * the MCode from Create, come back unchanged, and exceptions from the static calls propagate to
 * the caller.
 */
using System.Collections.Generic;
using TorroVan.LowLevel;
using TorroVan.Messages;
using TorroVan.Types;

namespace TorroVan.Services.Proprietary
{
	/// <summary>
	/// Adapter over the static LinkCategory calls: each method passes its arguments on with the stored
	/// connection.
	/// </summary>
	internal class LinkCategoryProprietaryService : ILinkCategoryService
	{
		private Connection dcc;

		public LinkCategoryProprietaryService(Connection dcc)
		{
			this.dcc = dcc;
		}

		/// <summary>
		/// Returns the MCode from API.LinkCategory.Create unchanged. Load, Update, UpdateRules,
		/// Desactivate, Reactivate and Delete all take that same MCode type.
		/// </summary>
		public MCode Create(MLinkCategoryCreateData category_)
		{
			return API.LinkCategory.Create(category_, dcc);
		}

		public MInteger Count(MLinkCategorySearchCriteria criteria_)
		{
			return API.LinkCategory.Count(criteria_, dcc);
		}

		public IList<MLinkCategoryInfo> Search(MLinkCategorySearchCriteria criteria_)
		{
			return API.LinkCategory.Search(criteria_, dcc);
		}

		public MLinkCategoryInfo Load(MCode linkcategory_)
		{
			return API.LinkCategory.Load(linkcategory_, dcc);
		}

		public void Update(MCode tmpthisinstance, MLinkCategoryData category_)
		{
			API.LinkCategory.Update(tmpthisinstance, category_, dcc);
		}

		/// <summary>
		/// Rules go through a separate call from Update, so changing the rules needs only an
		/// MLinkCategoryRules and not an MLinkCategoryData, and the reverse is also true.
		/// </summary>
		public void UpdateRules(MCode tmpthisinstance, MLinkCategoryRules rules_)
		{
			API.LinkCategory.UpdateRules(tmpthisinstance, rules_, dcc);
		}

		public void Desactivate(MCode tmpthisinstance)
		{
			API.LinkCategory.Desactivate(tmpthisinstance, dcc);
		}

		public void Reactivate(MCode tmpthisinstance)
		{
			API.LinkCategory.Reactivate(tmpthisinstance, dcc);
		}

		public void Delete(MCode tmpthisinstance)
		{
			API.LinkCategory.Delete(tmpthisinstance, dcc);
		}
	}
}
