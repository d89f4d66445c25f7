using TorroVan.Types;
using TorroVan.Messages;

namespace TorroVan.Services.API
{
    /// <summary>
    /// Operations for TMS Reporting
    /// </summary>
    public class TMSReporting {

        /// <summary>
        /// Private constructor: only static members are exposed.
        /// </summary>
        private TMSReporting() {}


        /// <summary>
        /// Load the status of the TMS Report service
        /// </summary>
        /// <param name="connection_">Connection (see Connection.Connect)</param>
        /// <returns>TMS Report service information</returns>
        public static MTMSReportingServiceInfo LoadStatus(LowLevel.Connection connection_)
        {
            // A GET with no path or query parameters. Only {database} in the URL is resolved, by
            // the connection.
            return connection_.SendGet<MTMSReportingServiceInfo>("/database/code({database})/tmsreporting/status", new string[] { }, new LowLevel.IMessage[] { }, new string[] {  }, new LowLevel.IMessage[] {  });
        }
        
        /// <summary>
        /// Trigger a new TMS report with a header (optional) and custom parameters.
        /// </summary>
        /// <param name="params_">Mutable message: parameters of the new report to start</param>
        /// <param name="connection_">Connection (see Connection.Connect)</param>
        public static void TriggerReport(MTMSReportingRequest params_, LowLevel.Connection connection_)
        {
            // Fire-and-forget: the reply is read as object and discarded, so no report identifier
            // comes back to the caller.
            connection_.SendPost<object>("/database/code({database})/tmsreporting/report", new string[] { }, new LowLevel.IMessage[] { }, params_);
        }
    }
}
