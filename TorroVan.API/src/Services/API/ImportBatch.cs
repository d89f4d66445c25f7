/*
 * Wraps the import-batch REST endpoints as static calls. Each call builds a path template under
 * /database/code({database})/importbatch and hands it to the given Connection, together with
 * placeholder names, their values and either a body or query parameters. StartCreate returns an
 * MCode, the same type every per-batch method takes as tmpthisinstance to fill {importbatch}.
 * Count and Search hit the same URL and differ only in the format query value. The two ToFile
 * helpers chain a download into a local file copy and dispose the downloaded data afterwards. The
 * class holds no fields, so each call is one independent request over the connection passed in.
 */
using System;
using System.Collections.Generic;

using TorroVan.LowLevel;
using TorroVan.Messages;
using TorroVan.Types;

namespace TorroVan.Services.API
{
    /// <summary>
    /// REST calls of the ImportBatch service; only static members.
    /// </summary>
    public class ImportBatch
    {
        /// <summary>
        /// Private so the class cannot be instantiated; every call goes through the static methods.
        /// </summary>
        private ImportBatch()
        {
        }

        public static MCode StartCreate(MImportBatchCreateData batch_, Connection connection_)
        {
            // No placeholder beyond {database} is named, so both arrays are empty. batch_ travels
            // as the POST body, and the returned MCode identifies the new batch.
            return connection_.SendPost<MCode>("/database/code({database})/importbatch/startcreate", new string[0], new IMessage[0], batch_);
        }

        public static MInteger Count(MImportBatchSearchCriteria criteria_, Connection connection_)
        {
            // Count and Search share this URL, and the format value decides the reply:
            // format=count yields an MInteger here, while Search sends format=info for the info
            // list. Names and values are parallel arrays matched by position.
            return connection_.SendGet<MInteger>("/database/code({database})/importbatch", new string[0], new IMessage[0], new string[] { "format", "criteria" }, new IMessage[] { new MCode("count"), criteria_ });
        }

        public static IList<MImportBatchInfo> Search(MImportBatchSearchCriteria criteria_, Connection connection_)
        {
            return connection_.SendGet<IList<MImportBatchInfo>>("/database/code({database})/importbatch", new string[0], new IMessage[0], new string[] { "format", "criteria" }, new IMessage[] { new MCode("info"), criteria_ });
        }

        public static MImportBatchFullInfo Load(MCode importbatch_, Connection connection_)
        {
            // The single name "importbatch" pairs with importbatch_ to fill {importbatch}. The
            // last two empty arrays mean no query string is sent.
            return connection_.SendGet<MImportBatchFullInfo>("/database/code({database})/importbatch/code({importbatch})", new string[] { "importbatch" }, new IMessage[] { importbatch_ }, new string[0], new IMessage[0]);
        }

        public static MImportBatchDocumentInfo AddDocument(MCode tmpthisinstance, MImportBatchDocumentCreateData document_, Connection connection_)
        {
            // tmpthisinstance fills {importbatch} in the path, and document_ is the POST body.
            return connection_.SendPost<MImportBatchDocumentInfo>("/database/code({database})/importbatch/code({importbatch})/adddocument", new string[] { "importbatch" }, new IMessage[] { tmpthisinstance }, document_);
        }

        public static MImportBatchDocumentInfo LoadDocument(MCode tmpthisinstance, MString document_, Connection connection_)
        {
            // The document is passed here as a query parameter, whereas UpdateDocument and
            // DeleteDocument put it in the path as {document}.
            return connection_.SendGet<MImportBatchDocumentInfo>("/database/code({database})/importbatch/code({importbatch})/loaddocument", new string[] { "importbatch" }, new IMessage[] { tmpthisinstance }, new string[] { "document" }, new IMessage[] { document_ });
        }

        public static BinaryData DownloadDocument(MCode tmpthisinstance, MString document_, Connection connection_)
        {
            return connection_.SendGet<BinaryData>("/database/code({database})/importbatch/code({importbatch})/downloaddocument", new string[] { "importbatch" }, new IMessage[] { tmpthisinstance }, new string[] { "document" }, new IMessage[] { document_ });
        }

        public static void DownloadDocumentToFile(MCode tmpthisinstance, MString document_, MString destinationFile_, Connection connection_)
        {
            // The download finishes before destinationFile_ is read. The using block disposes the
            // BinaryData after the copy, also when the copy throws.
            using (BinaryData data_ = DownloadDocument(tmpthisinstance, document_, connection_)) {
                data_.CopyToUnmanagedFile(destinationFile_.Value);
            }
        }

        public static MImportBatchDocumentInfo UpdateDocument(MCode tmpthisinstance, MString document_, MImportBatchDocumentUpdateData data_, Connection connection_)
        {
            // Two placeholders are filled by position: tmpthisinstance for {importbatch}, then
            // document_ for {document}. Reordering the value array would swap them in the URL.
            return connection_.SendPut<MImportBatchDocumentInfo>("/database/code({database})/importbatch/code({importbatch})/document/value({document})/updatedocument", new string[] { "importbatch", "document" }, new IMessage[] { tmpthisinstance, document_ }, data_);
        }

        public static void DeleteDocument(MCode tmpthisinstance, MString document_, Connection connection_)
        {
            // The result is typed Object and the return is not used, so only the success or
            // failure of the request matters.
            connection_.SendDelete<Object>("/database/code({database})/importbatch/code({importbatch})/document/value({document})/deletedocument", new string[] { "importbatch", "document" }, new IMessage[] { tmpthisinstance, document_ });
        }

        public static BinaryData DownloadLog(MCode tmpthisinstance, MString log_, Connection connection_)
        {
            // Same shape as DownloadDocument, with the log name sent as the "log" query parameter.
            return connection_.SendGet<BinaryData>("/database/code({database})/importbatch/code({importbatch})/downloadlog", new string[] { "importbatch" }, new IMessage[] { tmpthisinstance }, new string[] { "log" }, new IMessage[] { log_ });
        }

        public static void DownloadLogToFile(MCode tmpthisinstance, MString log_, MString destinationFile_, Connection connection_)
        {
            // Mirrors DownloadDocumentToFile: the log is fully downloaded, copied to the file,
            // then disposed.
            using (BinaryData data_ = DownloadLog(tmpthisinstance, log_, connection_)) {
                data_.CopyToUnmanagedFile(destinationFile_.Value);
            }
        }

        public static void DeleteLog(MCode tmpthisinstance, MString log_, Connection connection_)
        {
            connection_.SendDelete<Object>("/database/code({database})/importbatch/code({importbatch})/log/value({log})/deletelog", new string[] { "importbatch", "log" }, new IMessage[] { tmpthisinstance, log_ });
        }

        public static void UpdateBatch(MCode tmpthisinstance, MImportBatchUpdateData data_, Connection connection_)
        {
            connection_.SendPut<Object>("/database/code({database})/importbatch/code({importbatch})/updatebatch", new string[] { "importbatch" }, new IMessage[] { tmpthisinstance }, data_);
        }

        public static void CommitCreate(MCode tmpthisinstance, Connection connection_)
        {
            // The body is null, so the batch code in the path is the whole request.
            connection_.SendPost<Object>("/database/code({database})/importbatch/code({importbatch})/commitcreate", new string[] { "importbatch" }, new IMessage[] { tmpthisinstance }, null);
        }

        public static void RollbackCreate(MCode tmpthisinstance, Connection connection_)
        {
            connection_.SendPost<Object>("/database/code({database})/importbatch/code({importbatch})/rollbackcreate", new string[] { "importbatch" }, new IMessage[] { tmpthisinstance }, null);
        }

        public static MImportBatchInfo Retry(MCode tmpthisinstance, Connection connection_)
        {
            return connection_.SendPost<MImportBatchInfo>("/database/code({database})/importbatch/code({importbatch})/retry", new string[] { "importbatch" }, new IMessage[] { tmpthisinstance }, null);
        }

        public static MImportBatchInfo Cancel(MCode tmpthisinstance, Connection connection_)
        {
            return connection_.SendPost<MImportBatchInfo>("/database/code({database})/importbatch/code({importbatch})/cancel", new string[] { "importbatch" }, new IMessage[] { tmpthisinstance }, null);
        }

        public static void Delete(MCode tmpthisinstance, Connection connection_)
        {
            connection_.SendDelete<Object>("/database/code({database})/importbatch/code({importbatch})", new string[] { "importbatch" }, new IMessage[] { tmpthisinstance });
        }
    }
}
