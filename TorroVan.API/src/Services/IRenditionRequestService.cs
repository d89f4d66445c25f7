/*
 * Rendition requests are counted, loaded and searched, and retried or cancelled either all at once
 * or one by instance code. One configuration is loaded and saved.
 */
#region Using directives
using System.Collections.Generic;
using TorroVan.Messages;
using TorroVan.Types;

#endregion

namespace TorroVan.Services
{
	public interface IRenditionRequestService : IService
	{
		MInteger Count(MRenditionRequestSearchCriteria criteria_);
		MRenditionRequestInfo Load(MCode renditionrequest_);
		IList<MRenditionRequestInfo> Search(MRenditionRequestSearchCriteria criteria_);
		/// <summary>
		/// The bulk calls take no arguments.
		/// </summary>
		void RetryAll();
		void CancelAll();

		MRenditionRequestConfiguration LoadConfiguration();
		void SaveConfiguration(MRenditionRequestConfiguration configuration_);

		void Retry(MCode tmpthisinstance);
		void Cancel(MCode tmpthisinstance);
	}
}
