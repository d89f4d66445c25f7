/*
 * Wraps import-job operations as requests through the Connection, under
 * /database/code({database})/import with {database} left to the Connection. Jobs are created,
 * counted, searched and loaded. Each job is then addressed by {import} to run, update,
 * desactivate, reactivate or delete, and its runs by a second {run} placeholder to clean them or
 * fetch their logs. A run log can be returned as data, written to a file, or only sized with
 * GetRunLogSize.
 */
using System;
using System.Collections.Generic;

using TorroVan.LowLevel;
using TorroVan.Messages;
using TorroVan.Types;

namespace TorroVan.Services.API
{
    /// <summary>
    /// REST calls of the Import service; only static members.
    /// </summary>
    public class Import
    {
        /// <summary>
        /// Private so the type is never instantiated.
        /// </summary>
        private Import()
        {
        }

        /// <summary>
        /// POSTs the job data and returns the MCode from the reply; the per-job methods below take
        /// such a code.
        /// </summary>
        public static MCode Create(MImportJobCreateData job_, Connection connection_)
        {
            return connection_.SendPost<MCode>("/database/code({database})/import", new string[0], new IMessage[0], job_);
        }

        /// <summary>
        /// Jobs and runs each have their own count and search routes, so these four requests never
        /// share a URL.
        /// </summary>
        public static MInteger CountJobs(MImportJobSearchCriteria criteria_, Connection connection_)
        {
            return connection_.SendGet<MInteger>("/database/code({database})/import/countjobs", new string[0], new IMessage[0], new string[] { "criteria" }, new IMessage[] { criteria_ });
        }

        public static IList<MImportJobInfo> SearchJobs(MImportJobSearchCriteria criteria_, Connection connection_)
        {
            return connection_.SendGet<IList<MImportJobInfo>>("/database/code({database})/import/searchjobs", new string[0], new IMessage[0], new string[] { "criteria" }, new IMessage[] { criteria_ });
        }

        /// <summary>
        /// Binds the code to {import}, the same way each per-job method binds tmpthisinstance.
        /// </summary>
        public static MImportJobInfo Load(MCode import_, Connection connection_)
        {
            return connection_.SendGet<MImportJobInfo>("/database/code({database})/import/code({import})", new string[] { "import" }, new IMessage[] { import_ }, new string[0], new IMessage[0]);
        }

        /// <summary>
        /// Run criteria use a separate type from job criteria.
        /// </summary>
        public static MInteger CountRuns(MImportJobRunSearchCriteria criteria_, Connection connection_)
        {
            return connection_.SendGet<MInteger>("/database/code({database})/import/countruns", new string[0], new IMessage[0], new string[] { "criteria" }, new IMessage[] { criteria_ });
        }

        public static IList<MImportJobRunInfo> SearchRuns(MImportJobRunSearchCriteria criteria_, Connection connection_)
        {
            return connection_.SendGet<IList<MImportJobRunInfo>>("/database/code({database})/import/searchruns", new string[0], new IMessage[0], new string[] { "criteria" }, new IMessage[] { criteria_ });
        }

        /// <summary>
        /// POST with a null body; the run route segment is all that names the action.
        /// </summary>
        public static void Run(MCode tmpthisinstance, Connection connection_)
        {
            connection_.SendPost<Object>("/database/code({database})/import/code({import})/run", new string[] { "import" }, new IMessage[] { tmpthisinstance }, null);
        }

        public static void Update(MCode tmpthisinstance, MImportJobUpdateData job_, Connection connection_)
        {
            connection_.SendPut<Object>("/database/code({database})/import/code({import})", new string[] { "import" }, new IMessage[] { tmpthisinstance }, job_);
        }

        public static void Desactivate(MCode tmpthisinstance, Connection connection_)
        {
            connection_.SendPost<Object>("/database/code({database})/import/code({import})/desactivate", new string[] { "import" }, new IMessage[] { tmpthisinstance }, null);
        }

        public static void Reactivate(MCode tmpthisinstance, Connection connection_)
        {
            connection_.SendPost<Object>("/database/code({database})/import/code({import})/reactivate", new string[] { "import" }, new IMessage[] { tmpthisinstance }, null);
        }

        public static void Delete(MCode tmpthisinstance, Connection connection_)
        {
            connection_.SendDelete<Object>("/database/code({database})/import/code({import})", new string[] { "import" }, new IMessage[] { tmpthisinstance });
        }

        /// <summary>
        /// CleanAllRuns binds only {import}, while CleanRun below also binds {run}.
        /// </summary>
        public static void CleanAllRuns(MCode tmpthisinstance, Connection connection_)
        {
            connection_.SendPost<Object>("/database/code({database})/import/code({import})/cleanallruns", new string[] { "import" }, new IMessage[] { tmpthisinstance }, null);
        }

        public static void CleanRun(MCode tmpthisinstance, MCode run_, Connection connection_)
        {
            connection_.SendPost<Object>("/database/code({database})/import/code({import})/run/code({run})/cleanrun", new string[] { "import", "run" }, new IMessage[] { tmpthisinstance, run_ }, null);
        }

        /// <summary>
        /// Names go in the order import, run, matching the order of their values; the caller owns
        /// the returned BinaryData.
        /// </summary>
        public static BinaryData DownloadRunLog(MCode tmpthisinstance, MCode run_, Connection connection_)
        {
            return connection_.SendGet<BinaryData>("/database/code({database})/import/code({import})/run/code({run})/downloadrunlog", new string[] { "import", "run" }, new IMessage[] { tmpthisinstance, run_ }, new string[0], new IMessage[0]);
        }

        public static void DownloadRunLogToFile(MCode tmpthisinstance, MCode run_, MString destinationFile_, Connection connection_)
        {
            // The using block disposes the log after the copy, also if the copy throws.
            using (BinaryData data_ = DownloadRunLog(tmpthisinstance, run_, connection_)) {
                data_.CopyToUnmanagedFile(destinationFile_.Value);
            }
        }

        /// <summary>
        /// Same two path values as DownloadRunLog, returning an MLong from the reply instead of the
        /// data.
        /// </summary>
        public static MLong GetRunLogSize(MCode tmpthisinstance, MCode run_, Connection connection_)
        {
            return connection_.SendGet<MLong>("/database/code({database})/import/code({import})/run/code({run})/getrunlogsize", new string[] { "import", "run" }, new IMessage[] { tmpthisinstance, run_ }, new string[0], new IMessage[0]);
        }
    }
}
