using System.Collections.Generic;
using TorroVan.LowLevel;
using TorroVan.Messages;
using TorroVan.Types;

namespace TorroVan.Services.Proprietary
{
	/// <summary>
	/// Adapter over the static RecentDocuments calls: each method passes its arguments on with the stored
	/// connection.
	/// </summary>
	internal class RecentDocumentsProprietaryService : IRecentDocumentsService
	{
		private Connection dcc;

		public RecentDocumentsProprietaryService(Connection dcc)
		{
			this.dcc = dcc;
		}

		public void Create(MCode recentDocument_)
		{
			API.RecentDocuments.Create(recentDocument_, dcc);
		}

		public IList<MCode> Search()
		{
			return API.RecentDocuments.Search(dcc);
		}

		public MInteger Count()
		{
			return API.RecentDocuments.Count(dcc);
		}
	}
}
