using System.Collections.Generic;
using TorroVan.LowLevel;
using TorroVan.Messages;
using TorroVan.Types;

namespace TorroVan.Services.Proprietary
{
	/// <summary>
	/// Adapter over the static WFNTVerify calls: each method passes its arguments on with the stored
	/// connection.
	/// </summary>
	internal class WFNTVerifyProprietaryService : IWFNTVerifyService
	{
		private Connection dcc;

		public WFNTVerifyProprietaryService(Connection dcc)
		{
			this.dcc = dcc;
		}

		public MBool TryToCompleteTask(MCode taskId_)
		{
			return API.WFNTVerify.TryToCompleteTask(taskId_, dcc);
		}

		public MBool CreateVerifyTask(MCode task_)
		{
			return API.WFNTVerify.CreateVerifyTask(task_, dcc);
		}
	}
}
