/*
 * Requests usage and task reports by forwarding each report description to the same-named static
 * method on API.Stats, together with the Connection kept from construction. All eight methods
 * return an MCode rather than report contents. The monthly, yearly and two average DCObject
 * reports share MDCObjectUsageReport as input, while the plain creation report takes
 * MDCObjectProgressionUsageReport.
 */
using TorroVan.Messages;
using TorroVan.LowLevel;

namespace TorroVan.Services.Proprietary
{
	internal class StatsProprietaryService : IStatsService, IService
	{
		/// <summary>
		/// Connection passed as the final argument to every API.Stats call. It is set only by the
		/// constructor.
		/// </summary>
		private Connection dcc;

		public StatsProprietaryService(Connection dcc) 
		{
			this.dcc = dcc;
		}
		
		
		public MCode ComputeAuthoryListUsageReport(MAuthorityListUsageReport reportDescription_)
		{
			return API.Stats.ComputeAuthoryListUsageReport(reportDescription_, dcc);
		}
		
		public MCode ComputeThesaurusConceptUsageReport(MThesaurusConceptUsageReport reportDescription_)
		{
			return API.Stats.ComputeThesaurusConceptUsageReport(reportDescription_, dcc);
		}
		
		/// <summary>
		/// Takes a different description type from the four DCObject reports below it, so a
		/// description built for those cannot be reused here.
		/// </summary>
		public MCode ComputeDCObjectCreationReport(MDCObjectProgressionUsageReport reportDescription_)
		{
			return API.Stats.ComputeDCObjectCreationReport(reportDescription_, dcc);
		}
		
		public MCode ComputeDCObjectMonthlyCreationReport(MDCObjectUsageReport reportDescription_)
		{
			return API.Stats.ComputeDCObjectMonthlyCreationReport(reportDescription_, dcc);
		}
		
		public MCode ComputeDCObjectYearlyCreationReport(MDCObjectUsageReport reportDescription_)
		{
			return API.Stats.ComputeDCObjectYearlyCreationReport(reportDescription_, dcc);
		}
		
		public MCode ComputeDCObjectAverageDailyCreationReport(MDCObjectUsageReport reportDescription_)
		{
			return API.Stats.ComputeDCObjectAverageDailyCreationReport(reportDescription_, dcc);
		}
		
		public MCode ComputeDCObjectAverageMonthlyCreationReport(MDCObjectUsageReport reportDescription_)
		{
			return API.Stats.ComputeDCObjectAverageMonthlyCreationReport(reportDescription_, dcc);
		}
		
		public MCode ComputeTaskReport(MTaskReport reportDescription_)
		{
			return API.Stats.ComputeTaskReport(reportDescription_, dcc);
		}
	}
}
