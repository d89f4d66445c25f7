/*
 * Static wrappers over per-report REST endpoints under /database/code({database})/report, where
 * the MCode given as tmpthisinstance fills {report}. One call reads progress info and one
 * downloads the report data. DownloadReportToFile chains that download into a copy to a local
 * file.
 */
using System;
using System.Collections.Generic;

using TorroVan.LowLevel;
using TorroVan.Messages;
using TorroVan.Types;

namespace TorroVan.Services.API
{
    /// <summary>
    /// REST calls of the Report service; only static members.
    /// </summary>
    public class Report
    {
        private Report()
        {
        }

        public static MReportInfo GetProgressInfo(MCode tmpthisinstance, Connection connection_)
        {
            return connection_.SendGet<MReportInfo>("/database/code({database})/report/code({report})/getprogressinfo", new string[] { "report" }, new IMessage[] { tmpthisinstance }, new string[0], new IMessage[0]);
        }

        public static BinaryData DownloadReport(MCode tmpthisinstance, Connection connection_)
        {
            return connection_.SendGet<BinaryData>("/database/code({database})/report/code({report})/downloadreport", new string[] { "report" }, new IMessage[] { tmpthisinstance }, new string[0], new IMessage[0]);
        }

        public static void DownloadReportToFile(MCode tmpthisinstance, MString destinationFile_, Connection connection_)
        {
            // The download completes before destinationFile_ is read. The using block disposes the
            // BinaryData after the copy, even if the copy throws.
            using (BinaryData data_ = DownloadReport(tmpthisinstance, connection_)) {
                data_.CopyToUnmanagedFile(destinationFile_.Value);
            }
        }
    }
}
