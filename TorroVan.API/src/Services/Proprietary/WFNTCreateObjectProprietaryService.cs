using System.Collections.Generic;
using TorroVan.LowLevel;
using TorroVan.Messages;
using TorroVan.Types;

namespace TorroVan.Services.Proprietary
{
	/// <summary>
	/// Adapter over the static WFNTCreateObject calls: each method passes its arguments on with the stored
	/// connection.
	/// </summary>
	internal class WFNTCreateObjectProprietaryService : IWFNTCreateObjectService
	{
		private Connection dcc;

		public WFNTCreateObjectProprietaryService(Connection dcc)
		{
			this.dcc = dcc;
		}

		public MWFEventLogDetailCreateObject Report(MCode taskId_, MCode objectId_)
		{
			return API.WFNTCreateObject.Report(taskId_, objectId_, dcc);
		}
	}
}
