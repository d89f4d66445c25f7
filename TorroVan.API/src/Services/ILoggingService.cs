/*
 * Log entries are searched as short data and loaded in full, and a single logging configuration is
 * saved and loaded.
 */
#region Using directives
using System.Collections.Generic;
using TorroVan.Messages;
using TorroVan.Types;

#endregion

namespace TorroVan.Services
{
	public interface ILoggingService : IService
	{
		MInteger Count(MLoggingSearchCriteria criteria_);
		IList<MLoggingShortData> Search(MLoggingSearchCriteria criteria_);
		MLoggingData Load(MCode logging_);

		void SaveConfiguration(MLoggingConfiguration configuration_);
		MLoggingConfiguration LoadConfiguration();
	}
}
