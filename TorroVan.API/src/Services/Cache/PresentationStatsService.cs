/*
 * Forwards each report computation to the IStatsService given at construction and returns that
 * service's MCode unchanged. The class holds no state besides that service and caches nothing, so
 * every call reaches the wrapped service.
 */
using TorroVan.Messages;

namespace TorroVan.Services.Cache {
	public class PresentationStatsService : IStatsService, IService {
		/// <summary>
		/// Set once in the constructor without a null check, so a null service fails only when a
		/// report is requested.
		/// </summary>
		private IStatsService statsService;

		public PresentationStatsService(IStatsService statsService) {
			this.statsService = statsService;
		}

		public MCode ComputeAuthoryListUsageReport(MAuthorityListUsageReport reportDescription) {
			return statsService.ComputeAuthoryListUsageReport(reportDescription);
		}

		public MCode ComputeThesaurusConceptUsageReport(MThesaurusConceptUsageReport reportDescription) {
			return statsService.ComputeThesaurusConceptUsageReport(reportDescription);
		}

		/// <summary>
		/// Takes MDCObjectProgressionUsageReport, whereas the monthly, yearly and average variants
		/// below all take MDCObjectUsageReport.
		/// </summary>
		public MCode ComputeDCObjectCreationReport(MDCObjectProgressionUsageReport reportDescription) {
			return statsService.ComputeDCObjectCreationReport(reportDescription);
		}

		public MCode ComputeDCObjectMonthlyCreationReport(MDCObjectUsageReport reportDescription) {
			return statsService.ComputeDCObjectMonthlyCreationReport(reportDescription);
		}

		public MCode ComputeDCObjectYearlyCreationReport(MDCObjectUsageReport reportDescription) {
			return statsService.ComputeDCObjectYearlyCreationReport(reportDescription);
		}

		public MCode ComputeDCObjectAverageDailyCreationReport(MDCObjectUsageReport reportDescription) {
			return statsService.ComputeDCObjectAverageDailyCreationReport(reportDescription);
		}

		public MCode ComputeDCObjectAverageMonthlyCreationReport(MDCObjectUsageReport reportDescription) {
			return statsService.ComputeDCObjectAverageMonthlyCreationReport(reportDescription);
		}

		public MCode ComputeTaskReport(MTaskReport reportDescription) {
			return statsService.ComputeTaskReport(reportDescription);
		}
	}
}
