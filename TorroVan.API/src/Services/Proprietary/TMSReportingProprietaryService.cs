using System.Collections.Generic;
using TorroVan.LowLevel;
using TorroVan.Messages;
using TorroVan.Types;

namespace TorroVan.Services.Proprietary
{
	/// <summary>
	/// Adapter over the static TMSReporting calls: each method passes its arguments on with the stored
	/// connection.
	/// </summary>
	internal class TMSReportingProprietaryService : ITMSReportingService
	{
		private Connection dcc;

		public TMSReportingProprietaryService(Connection dcc)
		{
			this.dcc = dcc;
		}

		public MTMSReportingServiceInfo LoadStatus()
		{
			return API.TMSReporting.LoadStatus(dcc);
		}

		public void TriggerReport(MTMSReportingRequest params_)
		{
			API.TMSReporting.TriggerReport(params_, dcc);
		}
	}
}
