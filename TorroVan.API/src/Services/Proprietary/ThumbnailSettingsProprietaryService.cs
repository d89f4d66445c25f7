/*
 * Forwards thumbnail settings operations to static API.ThumbnailSettings calls, adding the
 * Connection stored at construction as the last argument. Per-item calls take an MCode first.
 * Results and exceptions pass through unchanged.
 */
using System.Collections.Generic;
using TorroVan.LowLevel;
using TorroVan.Messages;
using TorroVan.Types;

namespace TorroVan.Services.Proprietary
{
	/// <summary>
	/// Adapter over the static ThumbnailSettings calls: each method passes its arguments on with the stored
	/// connection.
	/// </summary>
	internal class ThumbnailSettingsProprietaryService : IThumbnailSettingsService
	{
		private Connection dcc;

		public ThumbnailSettingsProprietaryService(Connection dcc)
		{
			this.dcc = dcc;
		}

		/// <summary>
		/// Returns the MCode from the static Create unchanged. That same type is what Load, Update,
		/// Desactivate, Reactivate and Delete take.
		/// </summary>
		public MCode Create(MThumbnailSettingsCreateData thumbnail_)
		{
			return API.ThumbnailSettings.Create(thumbnail_, dcc);
		}

		/// <summary>
		/// Count and Search take the same MThumbnailSettingsSearchCriteria, forwarded without
		/// change.
		/// </summary>
		public MInteger Count(MThumbnailSettingsSearchCriteria searchCriteria_)
		{
			return API.ThumbnailSettings.Count(searchCriteria_, dcc);
		}

		public System.Collections.Generic.IList<MThumbnailSettingsInfo> Search(MThumbnailSettingsSearchCriteria searchCriteria_)
		{
			return API.ThumbnailSettings.Search(searchCriteria_, dcc);
		}

		public MThumbnailSettingsInfo Load(MCode thumbnailsettings_)
		{
			return API.ThumbnailSettings.Load(thumbnailsettings_, dcc);
		}

		/// <summary>
		/// Takes MThumbnailSettingsData, a different type from the MThumbnailSettingsCreateData
		/// used by Create.
		/// </summary>
		public void Update(MCode tmpthisinstance, MThumbnailSettingsData thumbnail_)
		{
			API.ThumbnailSettings.Update(tmpthisinstance, thumbnail_, dcc);
		}

		public void Desactivate(MCode tmpthisinstance)
		{
			API.ThumbnailSettings.Desactivate(tmpthisinstance, dcc);
		}

		public void Reactivate(MCode tmpthisinstance)
		{
			API.ThumbnailSettings.Reactivate(tmpthisinstance, dcc);
		}

		public void Delete(MCode tmpthisinstance)
		{
			API.ThumbnailSettings.Delete(tmpthisinstance, dcc);
		}
	}
}
