namespace TorroVan.Services.API 
{
    using TorroVan.LowLevel;
    using TorroVan.Types;
    using TorroVan.Schema;
    using TorroVan.Services;
    using TorroVan.Persistence;
    using TorroVan.Messages;
    using TorroVan.Persistence.Security;
    
    /// <summary>
    /// Static class offering computation of statistics
    /// </summary>
    public class Stats 
    {
        /// <summary>
        /// The class is static in use; the private constructor blocks instances.
        /// </summary>
        private Stats(){}
        
        /// <summary>
        /// Compute the number of linked DCObjects for each AuthorityItem based on the request
        /// </summary>
        /// <param name="reportDescription_">Report parameters, i.e. the authority list</param>
        /// <param name="connection_"></param>
        /// <returns>Code of the generated report with requested information</returns>
        public static MCode ComputeAuthoryListUsageReport(MAuthorityListUsageReport reportDescription_, Connection connection_)
        {
            // The call returns only a report code, not its content; the report has to be fetched
            // separately by that code.
            return connection_.SendPost<MCode>("/database/code({database})/stats/authoritylist/usagereport", new string[0], new IMessage[0], reportDescription_);
        }

        /// <summary>
        /// Compute the number of linked DCObjects for each ThesaurusConcept based on the request
        /// </summary>
        /// <param name="reportDescription_">Parameters of the report, i.e. the Thesaurus</param>
        /// <param name="connection_"></param>
        /// <returns>Code of the generated report with requested information</returns>
        public static MCode ComputeThesaurusConceptUsageReport(MThesaurusConceptUsageReport reportDescription_, Connection connection_)
        {
            // No path placeholders besides {database}, so empty name and value arrays are passed.
            return connection_.SendPost<MCode>("/database/code({database})/stats/thesaurusconcept/usagereport", new string[0], new IMessage[0], reportDescription_);
        }

        /// <summary>
        /// Compute the number of created DCObjects which progressed up to a given state (e.g b40, b60 activities)
        /// </summary>
        /// <param name="reportDescription_">Parameters of the report</param>
        /// <param name="connection_"></param>
        /// <returns>Code of the generated report with requested information</returns>
        public static MCode ComputeDCObjectCreationReport(MDCObjectProgressionUsageReport reportDescription_, Connection connection_)
        {
            // The target state the count is taken up to is carried in reportDescription_, not in
            // the URL.
            return connection_.SendPost<MCode>("/database/code({database})/stats/dcobject/creationreport", new string[0], new IMessage[0], reportDescription_);
        }

        /// <summary>
        /// Compute the number of DCObjects by type on a monthly basis
        /// </summary>
        /// <param name="reportDescription_">Parameters of the repot</param>
        /// <param name="connection_"></param>
        /// <returns>Code of the generated report with requested information</returns>
        public static MCode ComputeDCObjectMonthlyCreationReport(MDCObjectUsageReport reportDescription_, Connection connection_)
        {
            // The monthly, yearly and average reports share one parameter type and differ only by
            // URL.
            return connection_.SendPost<MCode>("/database/code({database})/stats/dcobject/monthlycreationreport", new string[0], new IMessage[0], reportDescription_);
        }

        /// <summary>
        /// Compute the number of DCObjects by type on a yearly basis
        /// </summary>
        /// <param name="reportDescription_">Parameters of the report</param>
        /// <param name="connection_"></param>
        /// <returns>Code of the generated report with requested information</returns>
        public static MCode ComputeDCObjectYearlyCreationReport(MDCObjectUsageReport reportDescription_, Connection connection_)
        {
            // The same parameters as the monthly report, grouped by year on the server.
            return connection_.SendPost<MCode>("/database/code({database})/stats/dcobject/yearlycreationreport", new string[0], new IMessage[0], reportDescription_);
        }

        /// <summary>
        /// Compute the average number of DCObjects created per day
        /// </summary>
        /// <param name="reportDescription_">Parameters of the report</param>
        /// <param name="connection_"></param>
        /// <returns>Code of the generated report with requested information</returns>
        public static MCode ComputeDCObjectAverageDailyCreationReport(MDCObjectUsageReport reportDescription_, Connection connection_)
        {
            // The averaging is done on the server; the client sends only the parameters.
            return connection_.SendPost<MCode>("/database/code({database})/stats/dcobject/averagedailycreationreport", new string[0], new IMessage[0], reportDescription_);
        }
        
        /// <summary>
        /// Compute the average number of DCObjects created per month
        /// </summary>
        /// <param name="reportDescription_">Parameters of the report</param>
        /// <param name="connection_"></param>
        /// <returns>Code of the generated report with requested information</returns>
        public static MCode ComputeDCObjectAverageMonthlyCreationReport(MDCObjectUsageReport reportDescription_, Connection connection_)
        {
            // A per-month average built from the same parameter type as the other creation
            // reports.
            return connection_.SendPost<MCode>("/database/code({database})/stats/dcobject/averagemonthlycreationreport", new string[0], new IMessage[0], reportDescription_);
        }

        /// <summary>
        /// Compute the number of tasks progressed up to a given status for a given user
        /// </summary>
        /// <param name="reportDescription_">Parameters of the report</param>
        /// <param name="connection_"></param>
        /// <returns>Code of the generated report with requested information</returns>
        public static MCode ComputeTaskReport(MTaskReport reportDescription_, Connection connection_)
        {
            // The user and status filters travel in the body; the URL names no user.
            return connection_.SendPost<MCode>("/database/code({database})/stats/task", new string[0], new IMessage[0], reportDescription_);
        }
    }
}
