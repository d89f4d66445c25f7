using TorroVan.Messages;
using TorroVan.Types;


namespace TorroVan.Services.Cache
{
    /// <summary>
    /// Report proxy implementation with cache service.
    /// </summary>
    public class PresentationReportService : IReportService
    {
        
        /// <summary>
        /// The report service.
        /// </summary>
        private IReportService reportService;
        
        
        /// <summary>
        /// Constructs a new <see cref="PresentationReportService"/> being the actual proxy implementation with the cache service.
        /// </summary>
        public PresentationReportService(IReportService reportService)
        {
            // There is no cache here. Every method passes straight through to the back-end report
            // service.
            this.reportService = reportService;
        }
        
        /// <remarks>
        /// Gets the progress info container for a given report.
        /// </remarks>
        public MReportInfo GetProgressInfo(MCode tmpthisinstance)
        {
            // Progress is read from the back end each time, so repeated polls see the current
            // state.
            return this.reportService.GetProgressInfo(tmpthisinstance);
        }
        
        /// <remarks>
        /// Downloads a report.
        /// </remarks>
        public BinaryData DownloadReport(MCode tmpthisinstance)
        {
            // DownloadReport returns the data itself, while DownloadReportToFile writes it to the
            // given destination file.
            return this.reportService.DownloadReport(tmpthisinstance);
        }
        
        /// <remarks>
        /// Downloads a report in file.
        /// </remarks>
        public void DownloadReportToFile(MCode tmpthisinstance, MString destinationFile_)
        {
            this.reportService.DownloadReportToFile(tmpthisinstance, destinationFile_);
        }
    }
}
