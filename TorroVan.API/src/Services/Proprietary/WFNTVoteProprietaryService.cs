using System.Collections.Generic;
using TorroVan.LowLevel;
using TorroVan.Messages;
using TorroVan.Types;

namespace TorroVan.Services.Proprietary
{
	/// <summary>
	/// Adapter over the static WFNTVote calls: each method passes its arguments on with the stored
	/// connection.
	/// </summary>
	internal class WFNTVoteProprietaryService : IWFNTVoteService
	{
		private Connection dcc;

		public WFNTVoteProprietaryService(Connection dcc)
		{
			this.dcc = dcc;
		}

		public MBool Vote(MCode taskId_, MWFTaskVote data_, MBool answer_, MBool isanonymous_)
		{
			return API.WFNTVote.Vote(taskId_, data_, answer_, isanonymous_, dcc);
		}
	}
}
