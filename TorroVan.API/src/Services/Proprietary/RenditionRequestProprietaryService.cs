/*
 * Forwards rendition request operations to static API.RenditionRequest calls, adding the
 * Connection fixed at construction as the last argument. Some calls act on one request given by an
 * MCode, others on none. Results and exceptions pass through unchanged.
 */
using System.Collections.Generic;
using TorroVan.LowLevel;
using TorroVan.Messages;
using TorroVan.Types;

namespace TorroVan.Services.Proprietary
{
	/// <summary>
	/// Adapter over the static RenditionRequest calls: each method passes its arguments on with the stored
	/// connection.
	/// </summary>
	internal class RenditionRequestProprietaryService : IRenditionRequestService
	{
		private Connection dcc;

		public RenditionRequestProprietaryService(Connection dcc)
		{
			this.dcc = dcc;
		}

		public MInteger Count(MRenditionRequestSearchCriteria criteria_)
		{
			return API.RenditionRequest.Count(criteria_, dcc);
		}

		public MRenditionRequestInfo Load(MCode renditionrequest_)
		{
			return API.RenditionRequest.Load(renditionrequest_, dcc);
		}

		public IList<MRenditionRequestInfo> Search(MRenditionRequestSearchCriteria criteria_)
		{
			return API.RenditionRequest.Search(criteria_, dcc);
		}

		/// <summary>
		/// RetryAll and CancelAll pass no filter or code to the static call, only the connection.
		/// Retry and Cancel, by contrast, forward a single MCode.
		/// </summary>
		public void RetryAll()
		{
			API.RenditionRequest.RetryAll(dcc);
		}

		public void CancelAll()
		{
			API.RenditionRequest.CancelAll(dcc);
		}

		/// <summary>
		/// Loading and saving use the same MRenditionRequestConfiguration type, so a loaded value
		/// can be passed back to SaveConfiguration.
		/// </summary>
		public MRenditionRequestConfiguration LoadConfiguration()
		{
			return API.RenditionRequest.LoadConfiguration(dcc);
		}

		public void SaveConfiguration(MRenditionRequestConfiguration configuration_)
		{
			API.RenditionRequest.SaveConfiguration(configuration_, dcc);
		}

		public void Retry(MCode tmpthisinstance)
		{
			API.RenditionRequest.Retry(tmpthisinstance, dcc);
		}

		public void Cancel(MCode tmpthisinstance)
		{
			API.RenditionRequest.Cancel(tmpthisinstance, dcc);
		}
	}
}
