using System.Collections.Generic;
using TorroVan.LowLevel;
using TorroVan.Messages;
using TorroVan.Types;

namespace TorroVan.Services.Proprietary
{
	/// <summary>
	/// Adapter over the static WFNTUpload calls: each method passes its arguments on with the stored
	/// connection.
	/// </summary>
	internal class WFNTUploadProprietaryService : IWFNTUploadService
	{
		private Connection dcc;

		public WFNTUploadProprietaryService(Connection dcc)
		{
			this.dcc = dcc;
		}

		public MWFEventLogDetailUpload Upload(MCode taskId_, MWFTaskUploadData data_)
		{
			return API.WFNTUpload.Upload(taskId_, data_, dcc);
		}
	}
}
