/*
 * Forwards logging searches, loads and configuration calls to static API.Logging methods, adding
 * the Connection fixed at construction as the last argument. Results and exceptions pass through
 * unchanged.
 */
using System.Collections.Generic;
using TorroVan.LowLevel;
using TorroVan.Messages;
using TorroVan.Types;

namespace TorroVan.Services.Proprietary
{
	/// <summary>
	/// Adapter over the static Logging calls: each method passes its arguments on with the stored
	/// connection.
	/// </summary>
	internal class LoggingProprietaryService : ILoggingService
	{
		private Connection dcc;

		public LoggingProprietaryService(Connection dcc)
		{
			this.dcc = dcc;
		}

		public MInteger Count(MLoggingSearchCriteria criteria_)
		{
			return API.Logging.Count(criteria_, dcc);
		}

		public IList<MLoggingShortData> Search(MLoggingSearchCriteria criteria_)
		{
			return API.Logging.Search(criteria_, dcc);
		}

		public MLoggingData Load(MCode logging_)
		{
			return API.Logging.Load(logging_, dcc);
		}

		public void SaveConfiguration(MLoggingConfiguration configuration_)
		{
			API.Logging.SaveConfiguration(configuration_, dcc);
		}

		/// <summary>
		/// Takes no argument besides the stored connection. It returns the MLoggingConfiguration
		/// type that SaveConfiguration sends back through the same connection.
		/// </summary>
		public MLoggingConfiguration LoadConfiguration()
		{
			return API.Logging.LoadConfiguration(dcc);
		}
	}
}
