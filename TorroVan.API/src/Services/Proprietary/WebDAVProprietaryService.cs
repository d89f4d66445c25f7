using System.Collections.Generic;
using TorroVan.LowLevel;
using TorroVan.Messages;
using TorroVan.Types;

namespace TorroVan.Services.Proprietary
{
	/// <summary>
	/// Adapter over the static WebDAV calls: each method passes its arguments on with the stored
	/// connection.
	/// </summary>
	internal class WebDAVProprietaryService : IWebDAVService
	{
		private Connection dcc;

		public WebDAVProprietaryService(Connection dcc)
		{
			this.dcc = dcc;
		}

		public MDatabaseWebDAVOptions LoadConfiguration()
		{
			return API.WebDAV.LoadConfiguration(dcc);
		}

		public void SaveConfiguration(MDatabaseWebDAVOptions webdavConfiguration_)
		{
			API.WebDAV.SaveConfiguration(webdavConfiguration_, dcc);
		}

		public MBool ValidateWebDAVCompatibility()
		{
			return API.WebDAV.ValidateWebDAVCompatibility(dcc);
		}
	}
}
