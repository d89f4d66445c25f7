/*
 * Adds a recent document by its code and lists or counts them, with no search criteria.
 */
#region Using directives
using System.Collections.Generic;
using TorroVan.Messages;

#endregion

namespace TorroVan.Services
{
	public interface IRecentDocumentsService : IService
	{
		void Create(MCode recentDocument_);
		IList<MCode> Search();
		MInteger Count();
	}
}
