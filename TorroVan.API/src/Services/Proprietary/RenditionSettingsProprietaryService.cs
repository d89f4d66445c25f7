/*
 * Forwards rendition settings operations to static API.RenditionSettings calls, adding the
 * Connection stored at construction as the last argument. Create returns an MCode, and the
 * per-item calls take that same type first. Results and exceptions reach the caller unchanged.
 */
using System.Collections.Generic;
using TorroVan.LowLevel;
using TorroVan.Messages;
using TorroVan.Types;

namespace TorroVan.Services.Proprietary
{
	/// <summary>
	/// Adapter over the static RenditionSettings calls: each method passes its arguments on with the stored
	/// connection.
	/// </summary>
	internal class RenditionSettingsProprietaryService : IRenditionSettingsService
	{
		private Connection dcc;

		public RenditionSettingsProprietaryService(Connection dcc)
		{
			this.dcc = dcc;
		}

		/// <summary>
		/// Returns the MCode from the static Create unchanged. That MCode type is what Load,
		/// Update, Desactivate, Reactivate and Delete accept.
		/// </summary>
		public MCode Create(MRenditionSettingsCreateData renditionSettings_)
		{
			return API.RenditionSettings.Create(renditionSettings_, dcc);
		}

		public IList<MRenditionSettingsInfo> Search(MRenditionSettingsSearchCriteria criteria_)
		{
			return API.RenditionSettings.Search(criteria_, dcc);
		}

		/// <summary>
		/// Takes the same MRenditionSettingsSearchCriteria type as Search and forwards it without
		/// change.
		/// </summary>
		public MInteger Count(MRenditionSettingsSearchCriteria criteria_)
		{
			return API.RenditionSettings.Count(criteria_, dcc);
		}

		public MRenditionSettingsInfo Load(MCode renditionsettings_)
		{
			return API.RenditionSettings.Load(renditionsettings_, dcc);
		}

		public void Update(MCode tmpthisinstance, MRenditionSettingsData renditionSettingsData_)
		{
			API.RenditionSettings.Update(tmpthisinstance, renditionSettingsData_, dcc);
		}

		public void Desactivate(MCode tmpthisinstance)
		{
			API.RenditionSettings.Desactivate(tmpthisinstance, dcc);
		}

		public void Reactivate(MCode tmpthisinstance)
		{
			API.RenditionSettings.Reactivate(tmpthisinstance, dcc);
		}

		public void Delete(MCode tmpthisinstance)
		{
			API.RenditionSettings.Delete(tmpthisinstance, dcc);
		}
	}
}
