namespace TorroVan.Services.API 
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.IO;
    using TorroVan.LowLevel;
    using TorroVan.Types;
    using TorroVan.Schema;
    using TorroVan.Services;
    using TorroVan.Persistence;
    using TorroVan.Messages;
    using TorroVan.Persistence.Security;
    
    /// <summary>
    /// Static class offering management services for standard import batches
    /// </summary>
    public class StandardImportBatch 
    {
        /// <summary>
        /// The private constructor prevents instantiation, so every member is reached statically
        /// with an explicit Connection.
        /// </summary>
        private StandardImportBatch(){}
        
        /// <summary>
        /// Start the creation of a batch
        /// </summary>
        /// <param name="batch_">Information needed to create the batch. Note that the units and documents are not defined at this point.</param>
        /// <param name="connection_"></param>
        /// <returns>The code of the new batch</returns>
        public static MCode StartCreateBatch(MSIBatchCreateData batch_, Connection connection_)
        {
            // Empty name and value arrays mean no template segment other than {database} is filled
            // here; the connection is left to supply that one. The batch is created bare, and
            // units, documents and pages are added afterwards through their own calls.
            return connection_.SendPost<MCode>("/database/code({database})/standardimportbatch", new string[0], new IMessage[0], batch_);
        }
        
        /// <summary>
        /// Count batches matching search criteria
        /// </summary>
        /// <param name="criteria_">Search criteria, can therefore be null</param>
        /// <param name="connection_"></param>
        /// <returns>The number of matching batches</returns>
        public static MInteger CountBatch(MSIBatchSearchCriteria criteria_, Connection connection_)
        {
            // Count and search share one URL and differ only in the "format" query value; "count"
            // makes the server answer with a number instead of a list. criteria_ may be null, and
            // it is passed through as is.
            return connection_.SendGet<MInteger>("/database/code({database})/standardimportbatch", new string[0], new IMessage[0], new string[] { "format", "criteria" }, new IMessage[] { new MCode("count"), criteria_ });
        }

        /// <summary>
        /// Search batches that match criteria and return their description
        /// </summary>
        /// <param name="criteria_">Search criteria, can be null</param>
        /// <param name="connection_"></param>
        /// <returns>List of matching batches. No author, creation date ot statistics are given</returns>
        public static IList<MSIBatchShortInfo> SearchBatchShortInfo(MSIBatchSearchCriteria criteria_, Connection connection_)
        {
            // The same URL as CountBatch, with "shortinfo" selecting the list of short
            // descriptions. The query names and values arrays must stay the same length and in
            // matching order.
            return connection_.SendGet<IList<MSIBatchShortInfo>>("/database/code({database})/standardimportbatch", new string[0], new IMessage[0], new string[] { "format", "criteria" }, new IMessage[] { new MCode("shortinfo"), criteria_ });
        }

        /// <summary>
        /// Load information about a given batch 
        /// </summary>
        /// <param name="batch_">The code of the batch</param>
        /// <param name="connection_"></param>
        /// <returns>The batch description, with no statistics, and all units and documents informations.</returns>
        public static MSIBatchShortInfo LoadBatchShortInfo(MCode batch_, Connection connection_)
        {
            // The "{batch}" placeholder name must match the first names array entry exactly, or
            // the code is not substituted into the path.
            return connection_.SendGet<MSIBatchShortInfo>("/database/code({database})/standardimportbatch/code({batch})", new string[] { "batch" }, new IMessage[] { batch_ }, new string[] { "format" }, new IMessage[] { new MCode("shortinfo") });
        }

        /// <summary>
        /// Load information about a given batch
        /// </summary>
        /// <param name="batch_">The code of the batch</param>
        /// <param name="connection_"></param>
        /// <returns>The batch description, with statistics, and all units and documents informations</returns>
        public static MSIBatchInfo LoadBatchInfo(MCode batch_, Connection connection_)
        {
            // Only the "format" value differs from LoadBatchShortInfo; "info" asks the server to
            // include statistics in the reply.
            return connection_.SendGet<MSIBatchInfo>("/database/code({database})/standardimportbatch/code({batch})", new string[] { "batch" }, new IMessage[] { batch_ }, new string[] { "format" }, new IMessage[] { new MCode("info") });
        }

        /// <summary>
        /// Download the PDF file of the document (the PDF file uploaded
        /// is the result of the initial processing in bitonal - it is available for download
        /// once the document is successfully uploaded)
        /// </summary>
        /// <param name="document_">Code of the document</param>
        /// <param name="connection_"></param>
        /// <returns>The binary file</returns>
        public static BinaryData DownloadDocumentDirectly(MCode document_, Connection connection_)
        {
            // This path addresses the document by its code alone, without batch or unit, unlike
            // DownloadDocument. The returned BinaryData is owned by the caller, who must dispose
            // it.
            return connection_.SendGet<BinaryData>("/database/code({database})/standardimportbatch/document/code({document})/file", new string[] { "document" }, new IMessage[] { document_ }, new string[0], new IMessage[0]);
        }

        /// <summary>
        /// Download the PDF file of the document  (the PDF file uploaded
        /// is the result of the initial processing in bitonal - it is available for download
        /// once the document is successfully uploaded)
        /// </summary>
        /// <param name="document_">Code of the document</param>
        /// <param name="destinationFile_">Path on disk of the file to creata</param>
        /// <param name="connection_"></param>
        public static void DownloadDocumentDirectlyToFile(MCode document_, MString destinationFile_, Connection connection_)
        {
            // The path is checked before any request is sent, so a bad argument never costs a
            // download.
            if (destinationFile_ == null || String.IsNullOrWhiteSpace(destinationFile_.Value))
            {
                throw new ArgumentException("Destination file name is null or empty", "destinationFile_");
            }

            // The using block disposes the downloaded data even when directory creation or the
            // copy throws.
            using (BinaryData binaryData = DownloadDocumentDirectly(document_, connection_))
            {
                // GetDirectoryName yields an empty string for a bare file name such as "out.pdf".
                // That case is skipped below and the file is written to the current directory.
                string directory = Path.GetDirectoryName(destinationFile_.Value);
                // CreateDirectory also creates any missing parent folders, so a deep destination
                // path works in one call.
                if (!String.IsNullOrEmpty(directory) && !Directory.Exists(directory))
                {
                    Directory.CreateDirectory(directory);
                }

                // The target file is written only after the whole download has succeeded, so a
                // failed request leaves no partial file.
                binaryData.CopyToUnmanagedFile(destinationFile_.Value);
            }
        }
        
        /// <summary>
        /// Download a file attached to the result of the processing of a document
        /// </summary>
        /// <param name="document_">Code of the document</param>
        /// <param name="name_">Name of the file as known on the server = MSIDocument.ResultName</param>
        /// <param name="connection_"></param>
        /// <returns>The binary file</returns>
        public static BinaryData DownloadDocumentResult(MCode document_, MString name_, Connection connection_)
        {
            // name_ goes in the query string, not the path, so it is not constrained by the path
            // template.
            return connection_.SendGet<BinaryData>("/database/code({database})/standardimportbatch/document/code({document})/resultfile", new string[] { "document" }, new IMessage[] { document_ }, new string[] { "name" }, new IMessage[] { name_ });
        }

        /// <summary>
        /// Download a file attached to the result of the processing of a document
        /// </summary>
        /// <param name="document_">Code of the document</param>
        /// <param name="name_">Name of the file as known on the server = MSIDocument.ResultName</param>
        /// <param name="destinationFile_">Path on disk of the file to creata</param>
        /// <param name="connection_"></param>
        public static void DownloadDocumentResultToFile(MCode document_, MString name_, MString destinationFile_, Connection connection_)
        {
            // The same checks and steps as DownloadDocumentDirectlyToFile, applied to a processing
            // result file.
            if (destinationFile_ == null || String.IsNullOrWhiteSpace(destinationFile_.Value))
            {
                throw new ArgumentException("Destination file name is null or empty", "destinationFile_");
            }
            // The downloaded data is disposed when the block ends, whether the write succeeds or
            // fails.
            using (BinaryData binaryData = DownloadDocumentResult(document_, name_, connection_))
            {
                // A relative destination with no folder part gives an empty directory, and the
                // creation step is skipped.
                string directory = Path.GetDirectoryName(destinationFile_.Value);
                if (!String.IsNullOrEmpty(directory) && !Directory.Exists(directory))
                {
                    Directory.CreateDirectory(directory);
                }

                // Writing happens only after a successful download.
                binaryData.CopyToUnmanagedFile(destinationFile_.Value);
            }
        }

        /// <summary>
        /// Creates a TIFF file for the page, compatible with ISIS records (in bitonal mode, using CCITT Group 4 compression)
        /// </summary>
        /// <param name="page_">Code of the page</param>
        /// <param name="connection_"></param>
        /// <returns>TIFF file, stored in binary data</returns>
        public static BinaryData DownloadPageAsBitonalTiff(MCode page_, Connection connection_)
        {
            // The page is addressed by its code alone; the server produces the TIFF conversion and
            // the client only receives bytes.
            return connection_.SendGet<BinaryData>("/database/code({database})/standardimportbatch/page/code({page})/tiffile", new string[] { "page" }, new IMessage[] { page_ }, new string[0], new IMessage[0]);
        }

        /// <summary>
        /// Creates a TIFF file for the page, compatible with ISIS records (in bitonal, using CCITT Group 4 compression) and stores it in a destination file
        /// </summary>
        /// <param name="page_">Code of the page</param>
        /// <param name="destinationFile_">Path of file to create</param>
        /// <param name="connection_"></param>
        public static void DownloadPageAsBitonalTiffToFile(MCode page_, MString destinationFile_, Connection connection_)
        {
            // The path is validated before the request is sent.
            if (destinationFile_ == null || String.IsNullOrWhiteSpace(destinationFile_.Value))
            {
                throw new ArgumentException("Destination file name is null or empty", "destinationFile_");
            }
            // The data is disposed after it is written to disk, or if any step throws.
            using (BinaryData binaryData = DownloadPageAsBitonalTiff(page_, connection_))
            {
                // An empty directory part means the current directory, so nothing is created.
                string directory = Path.GetDirectoryName(destinationFile_.Value);
                if (!String.IsNullOrEmpty(directory) && !Directory.Exists(directory))
                {
                    Directory.CreateDirectory(directory);
                }

                // The write follows directory creation; reversing the order would fail for a
                // missing folder.
                binaryData.CopyToUnmanagedFile(destinationFile_.Value);
            }
        }

        /// <summary>
        /// Creates a PDF file for the page
        /// </summary>
        /// <param name="page_">Code of the page</param>
        /// <param name="connection_"></param>
        /// <returns>PDF file, stored in binary data</returns>
        public static BinaryData DownloadPageAsPdf(MCode page_, Connection connection_)
        {
            // The PDF is produced by the server for a single page, addressed by its code alone.
            return connection_.SendGet<BinaryData>("/database/code({database})/standardimportbatch/page/code({page})/pdffile", new string[] { "page" }, new IMessage[] { page_ }, new string[0], new IMessage[0]);
        }

        /// <summary>
        /// Creates a PDF file for the page and stores it in a file
        /// </summary>
        /// <param name="page_">Code of the page</param>
        /// <param name="destinationFile_">Path of file to create</param>
        /// <param name="connection_"></param>
        public static void DownloadPageAsPdfToFile(MCode page_, MString destinationFile_, Connection connection_)
        {
            // An empty or whitespace-only path is rejected before the request is sent.
            if (destinationFile_ == null || String.IsNullOrWhiteSpace(destinationFile_.Value))
            {
                throw new ArgumentException("Destination file name is null or empty", "destinationFile_");
            }
            // The downloaded data is released when the block exits.
            using (BinaryData binaryData = DownloadPageAsPdf(page_, connection_))
            {
                // A missing parent folder is created; a bare file name skips this step.
                string directory = Path.GetDirectoryName(destinationFile_.Value);
                if (!String.IsNullOrEmpty(directory) && !Directory.Exists(directory))
                {
                    Directory.CreateDirectory(directory);
                }

                // The file is written only once the PDF has been fully received.
                binaryData.CopyToUnmanagedFile(destinationFile_.Value);
            }
        }
        
        /// <summary>
        /// Creates a JPEG file for the page
        /// </summary>
        /// <param name="page_">Code of the page</param>
        /// <param name="connection_"></param>
        /// <returns>JPEG file, stored in binary data</returns>
        public static BinaryData DownloadPageAsJpeg(MCode page_, Connection connection_)
        {
            // The JPEG is produced by the server for a single page, addressed by its code alone.
            return connection_.SendGet<BinaryData>("/database/code({database})/standardimportbatch/page/code({page})/jpgfile", new string[] { "page" }, new IMessage[] { page_ }, new string[0], new IMessage[0]);
        }
        
        /// <summary>
        /// Creates a JPEG file for the page and stores it in a destination file
        /// </summary>
        /// <param name="page_">Code of the page</param>
        /// <param name="destinationFile_">Path of file to create</param>
        /// <param name="connection_"></param>
        public static void DownloadPageAsJpegToFile(MCode page_, MString destinationFile_, Connection connection_)
        {
            // The path is validated first, so no request is made with an unusable destination.
            if (destinationFile_ == null || String.IsNullOrWhiteSpace(destinationFile_.Value))
            {
                throw new ArgumentException("Destination file name is null or empty", "destinationFile_");
            }
            // The data is disposed on both success and failure.
            using (BinaryData binaryData = DownloadPageAsJpeg(page_, connection_))
            {
                // For a relative name without a folder, the directory is empty and creation is
                // skipped.
                string directory = Path.GetDirectoryName(destinationFile_.Value);
                if (!String.IsNullOrEmpty(directory) && !Directory.Exists(directory))
                {
                    Directory.CreateDirectory(directory);
                }

                // The file is written after the directory exists.
                binaryData.CopyToUnmanagedFile(destinationFile_.Value);
            }
        }
        
        /// <summary>
        /// Modifies informations about an existing batch
        /// </summary>
        /// <param name="standardimportbatch_">The code of the batch</param>
        /// <param name="data_">The new information about the batch</param>
        /// <param name="connection_"></param>
        public static void UpdateBatch(MCode standardimportbatch_, MSIBatchUpdateData data_, Connection connection_)
        {
            // Object as the type argument means any response body is ignored; failures surface
            // only as exceptions thrown by the connection.
            connection_.SendPost<Object>("/database/code({database})/standardimportbatch/code({standardimportbatch})", new string[] { "standardimportbatch" }, new IMessage[] { standardimportbatch_ }, data_);
        }
        
        /// <summary>
        /// Begin commit of all documents
        /// </summary>
        /// <param name="standardimportbatch_">The code of the batch</param>
        /// <param name="connection_"></param>
        public static void CommitBatch(MCode standardimportbatch_, Connection connection_)
        {
            // A null body sends the POST with no content; the commit only starts here, and
            // progress has to be read back through LoadBatchInfo.
            connection_.SendPost<Object>("/database/code({database})/standardimportbatch/code({standardimportbatch})/commit", new string[] { "standardimportbatch" }, new IMessage[] { standardimportbatch_ }, null);
        }

        /// <summary>
        /// Start rollbacking the batch
        /// </summary>
        /// <param name="standardimportbatch_">The code of the batch</param>
        /// <param name="connection_"></param>
        public static void RollbackBatch(MCode standardimportbatch_, Connection connection_)
        {
            // Like commit, this only starts the rollback; the call returns before the rollback has
            // finished.
            connection_.SendPost<Object>("/database/code({database})/standardimportbatch/code({standardimportbatch})/rollback", new string[] { "standardimportbatch" }, new IMessage[] { standardimportbatch_ }, null);
        }

        /// <summary>
        /// Retry a failed process
        /// </summary>
        /// <param name="standardimportbatch_">The code of the batch</param>
        /// <param name="connection_"></param>
        /// <remarks>
        /// the following batches can be retried : <br />
        /// IdentificationError, ExtractionError, RollbackFailed (back to rollbacking 
        /// process) <br />
        /// IntegrationError, CommitFailed (documents go back to uploaded state, 
        /// processing starts again),
        /// </remarks>
        public static void RetryBatch(MCode standardimportbatch_, Connection connection_)
        {
            // The server decides, from the batch state, whether a retry is allowed; the client
            // performs no state check.
            connection_.SendPost<Object>("/database/code({database})/standardimportbatch/code({standardimportbatch})/retry", new string[] { "standardimportbatch" }, new IMessage[] { standardimportbatch_ }, null);
        }
        
        /// <summary>
        /// *
        /// Cancel processing of documents 
        /// (documents previously identified as PartiallyIntegrated stay that way) *
        /// Cancel rollback progress * if prior to PartiallyCancelled
        /// </summary>
        /// <param name="standardimportbatch_">The code of the batch</param>
        /// <param name="connection_"></param>
        /// <remarks>
        /// allowed in : * identified * extracted * integrated * identificationinprogress
        /// * extractioninprogress * commitinprogress * rollbackinprogress *
        /// identificationerror * extractionerror * integrationerror state * rollbackfailed
        /// * commitfailed
        /// </remarks>
        public static void CancelBatch(MCode standardimportbatch_, Connection connection_)
        {
            // The client sends cancel in any state; the states listed in the remarks are enforced
            // by the server.
            connection_.SendPost<Object>("/database/code({database})/standardimportbatch/code({standardimportbatch})/cancel", new string[] { "standardimportbatch" }, new IMessage[] { standardimportbatch_ }, null);
        }
        
        /// <summary>
        /// Delete a batch. If import of documents already occured, the DELETE request cancels the 
        /// import...
        /// </summary>
        /// <param name="standardimportbatch_">The code of the batch</param>
        /// <param name="connection_"></param>
        public static void DeleteBatch(MCode standardimportbatch_, Connection connection_)
        {
            // DELETE carries no body, so only the path identifies the batch.
            connection_.SendDelete<Object>("/database/code({database})/standardimportbatch/code({standardimportbatch})", new string[] { "standardimportbatch" }, new IMessage[] { standardimportbatch_ });
        }

        /// <summary>
        /// Add a unit to a batch
        /// </summary>
        /// <param name="standardimportbatch_">The code of the batch</param>
        /// <param name="unit_">Information about the unit.</param>
        /// <param name="connection_"></param>
        /// <returns>The code of the unit added to the batch</returns>
        public static MCode AddUnit(MCode standardimportbatch_, MSIUnitCreateData unit_, Connection connection_)
        {
            // The returned code is what AddDocument and later calls need as their unit argument.
            return connection_.SendPost<MCode>("/database/code({database})/standardimportbatch/code({standardimportbatch})/unit", new string[] { "standardimportbatch" }, new IMessage[] { standardimportbatch_ }, unit_);
        }

        /// <summary>
        /// Return with no statistics information about a given unit
        /// </summary>
        /// <param name="standardimportbatch_">The code of the batch</param>
        /// <param name="unit_">The code of the unit</param>
        /// <param name="connection_"></param>
        /// <returns>Unit information, with no statistics</returns>
        public static MSIUnitShortInfo LoadUnitShortInfo(MCode standardimportbatch_, MCode unit_, Connection connection_)
        {
            // Both placeholders are filled in array order, batch first and unit second, matching
            // their order in the names array.
            return connection_.SendGet<MSIUnitShortInfo>("/database/code({database})/standardimportbatch/code({standardimportbatch})/unit/code({unit})", new string[] { "standardimportbatch", "unit" }, new IMessage[] { standardimportbatch_, unit_ }, new string[] { "format" }, new IMessage[] { new MCode("shortinfo") });
        }

        /// <summary>
        /// Return information, including statistics, about a given unit
        /// </summary>
        /// <param name="standardimportbatch_">The code of the batch containing the unit</param>
        /// <param name="unit_">The unit code</param>
        /// <param name="connection_"></param>
        /// <returns>Unit information</returns>
        public static MSIUnitInfo LoadUnitInfo(MCode standardimportbatch_, MCode unit_, Connection connection_)
        {
            // The same URL as LoadUnitShortInfo, with "info" adding statistics.
            return connection_.SendGet<MSIUnitInfo>("/database/code({database})/standardimportbatch/code({standardimportbatch})/unit/code({unit})", new string[] { "standardimportbatch", "unit" }, new IMessage[] { standardimportbatch_, unit_ }, new string[] { "format" }, new IMessage[] { new MCode("info") });
        }

        /// <summary>
        /// Change some of a unit information
        /// </summary>
        /// <param name="standardimportbatch_">The code of the batch containing the unit</param>
        /// <param name="unit_">The unit code</param>
        /// <param name="data_">The new information</param>
        /// <param name="connection_"></param>
        public static void UpdateUnit(MCode standardimportbatch_, MCode unit_, MSIUnitUpdateData data_, Connection connection_)
        {
            // data_ is sent as the POST body; the path selects which unit is updated.
            connection_.SendPost<Object>("/database/code({database})/standardimportbatch/code({standardimportbatch})/unit/code({unit})", new string[] { "standardimportbatch", "unit" }, new IMessage[] { standardimportbatch_, unit_ }, data_);
        }
        
        /// <summary>
        /// Delete a unit
        /// </summary>
        /// <param name="standardimportbatch_">The code of the batch containing the unit</param>
        /// <param name="unit_">The unit code</param>
        /// <param name="connection_"></param>
        public static void DeleteUnit(MCode standardimportbatch_, MCode unit_, Connection connection_)
        {
            // The unit is addressed through its batch, so both codes must belong together.
            connection_.SendDelete<Object>("/database/code({database})/standardimportbatch/code({standardimportbatch})/unit/code({unit})", new string[] { "standardimportbatch", "unit" }, new IMessage[] { standardimportbatch_, unit_ });
        }

        /// <summary>
        /// Add a document to a batch
        /// </summary>
        /// <param name="standardimportbatch_">The code of the batch</param>
        /// <param name="unit_">The code of the unit</param>
        /// <param name="document_">Information about the document to add. Note that at this point the document has no associated
        /// file. This will be set once the file is uloaded.</param>
        /// <param name="connection_"></param>
        /// <returns>The code of the document added to the batch</returns>
        public static MCode AddDocument(MCode standardimportbatch_, MCode unit_, MSIDocumentCreateData document_, Connection connection_)
        {
            // The document is created without a file; UploadDocument attaches one afterwards.
            return connection_.SendPost<MCode>("/database/code({database})/standardimportbatch/code({standardimportbatch})/unit/code({unit})/document", new string[] { "standardimportbatch", "unit" }, new IMessage[] { standardimportbatch_, unit_ }, document_);
        }

        /// <summary>
        /// Return wihtout statistics a document selecetd by its code
        /// </summary>
        /// <param name="standardimportbatch_">The code of the batch</param>
        /// <param name="unit_">The code of the unit</param>
        /// <param name="document_">The code of the document</param>
        /// <param name="connection_"></param>
        /// <returns>The document information, without statistics</returns>
        public static MSIDocumentShortInfo LoadDocumentShortInfo(MCode standardimportbatch_, MCode unit_, MCode document_, Connection connection_)
        {
            // Three placeholders are filled; the names and values arrays must stay aligned.
            return connection_.SendGet<MSIDocumentShortInfo>("/database/code({database})/standardimportbatch/code({standardimportbatch})/unit/code({unit})/document/code({document})", new string[] { "standardimportbatch", "unit", "document" }, new IMessage[] { standardimportbatch_, unit_, document_ }, new string[] { "format" }, new IMessage[] { new MCode("shortinfo") });
        }

        /// <summary>
        /// Return document information selected by its code
        /// </summary>
        /// <param name="standardimportbatch_">The code of the batch</param>
        /// <param name="unit_">The code of the unit</param>
        /// <param name="document_">The code of the document</param>
        /// <param name="connection_"></param>
        /// <returns>The document information</returns>
        public static MSIDocumentInfo LoadDocumentInfo(MCode standardimportbatch_, MCode unit_, MCode document_, Connection connection_)
        {
            // The same URL as LoadDocumentShortInfo, with "info" adding statistics.
            return connection_.SendGet<MSIDocumentInfo>("/database/code({database})/standardimportbatch/code({standardimportbatch})/unit/code({unit})/document/code({document})", new string[] { "standardimportbatch", "unit", "document" }, new IMessage[] { standardimportbatch_, unit_, document_ }, new string[] { "format" }, new IMessage[] { new MCode("info") });
        }
        
        /// <summary>
        /// Upload a file to a document
        /// </summary>
        /// <param name="standardimportbatch_">The code of the batch</param>
        /// <param name="unit_">The code of the unit</param>
        /// <param name="document_">The code of the document</param>
        /// <param name="inputFile_">The file to upload</param>
        /// <param name="connection_"></param>
        public static void UploadDocument(MCode standardimportbatch_, MCode unit_, MCode document_, BinaryData inputFile_, Connection connection_)
        {
            // The data is sent with PUT, not POST, and stays owned by the caller, who disposes it.
            connection_.SendPutFile<Object>("/database/code({database})/standardimportbatch/code({standardimportbatch})/unit/code({unit})/document/code({document})/file", new string[] { "standardimportbatch", "unit", "document" }, new IMessage[] { standardimportbatch_, unit_, document_ }, inputFile_);
        }

        /// <summary>
        /// Upload a file to a document 
        /// </summary>
        /// <param name="standardimportbatch_">The code of the batch</param>
        /// <param name="unit_">The code of the unit</param>
        /// <param name="document_">The code of the document</param>
        /// <param name="fileToUpload_">Path of the file on disk</param>
        /// <param name="connection_"></param>
        public static void UploadDocumentFromFile(MCode standardimportbatch_, MCode unit_, MCode document_, MString fileToUpload_, Connection connection_)
        {
            // Both checks run before any data is read, so bad input fails fast without touching
            // the network.
            if (fileToUpload_ == null || string.IsNullOrWhiteSpace(fileToUpload_.Value))
            {
                throw new ArgumentException("File name to upload is null or empty", "fileToUpload_");
            }
            // An explicit FileNotFoundException carrying the path gives a clearer error than a
            // failure raised later while reading.
            if (!File.Exists(fileToUpload_.Value))
            {
                throw new FileNotFoundException("File to upload not found", fileToUpload_.Value);
            }

            // The using block releases the loaded file data once the upload returns or throws.
            using (BinaryData inputFile = new BinaryData()) 
            {
                // The false argument is passed to SetFromFile as is; its meaning is defined by
                // BinaryData.
                inputFile.SetFromFile(fileToUpload_.Value, false);
                UploadDocument(standardimportbatch_, unit_, document_, inputFile, connection_);
            }
        }

        /// <summary>
        /// Download the file of a document
        /// </summary>
        /// <param name="standardimportbatch_">The code of the batch</param>
        /// <param name="unit_">The code of the unit</param>
        /// <param name="document_">The code of the document</param>
        /// <param name="connection_"></param>
        /// <returns></returns>
        public static BinaryData DownloadDocument(MCode standardimportbatch_, MCode unit_, MCode document_, Connection connection_)
        {
            // This is the nested form of DownloadDocumentDirectly, where the document is addressed
            // through its batch and unit.
            return connection_.SendGet<BinaryData>("/database/code({database})/standardimportbatch/code({standardimportbatch})/unit/code({unit})/document/code({document})/file", new string[] { "standardimportbatch", "unit", "document" }, new IMessage[] { standardimportbatch_, unit_, document_ }, new string[0], new IMessage[0]);
        }

        /// <summary>
        /// Download the file of a document
        /// </summary>
        /// <param name="standardimportbatch_">The code of the batch</param>
        /// <param name="unit_">The code of the unit</param>
        /// <param name="document_">The code of the document</param>
        /// <param name="destinationFile_">Path of the file to create</param>
        /// <param name="connection_"></param>
        public static void DownloadDocumentToFile(MCode standardimportbatch_, MCode unit_, MCode document_, MString destinationFile_, Connection connection_)
        {
            // The path is validated before the download starts.
            if (destinationFile_ == null || String.IsNullOrWhiteSpace(destinationFile_.Value))
            {
                throw new ArgumentException("Destination file name is null or empty", "destinationFile_");
            }
            // The data is disposed whether or not the write succeeds.
            using (BinaryData binaryData = DownloadDocument(standardimportbatch_, unit_, document_, connection_))
            {
                // An empty directory part, from a bare file name, skips folder creation.
                string directory = Path.GetDirectoryName(destinationFile_.Value);
                if (!String.IsNullOrEmpty(directory) && !Directory.Exists(directory))
                {
                    Directory.CreateDirectory(directory);
                }

                // The file is written only after a complete download.
                binaryData.CopyToUnmanagedFile(destinationFile_.Value);
            }
        }

        /// <summary>
        /// Update the information for a given document
        /// </summary>
        /// <param name="standardimportbatch_">The code of the batch</param>
        /// <param name="unit_">The code of the unit</param>
        /// <param name="document_">The code of the document</param>
        /// <param name="data_">The new document information</param>
        /// <param name="connection_"></param>
        public static void UpdateDocument(MCode standardimportbatch_, MCode unit_, MCode document_, MSIDocumentUpdateData data_, Connection connection_)
        {
            // The path fixes the target document; data_ carries only the new values.
            connection_.SendPost<Object>("/database/code({database})/standardimportbatch/code({standardimportbatch})/unit/code({unit})/document/code({document})", new string[] { "standardimportbatch", "unit", "document" }, new IMessage[] { standardimportbatch_, unit_, document_ }, data_);
        }
        
        /// <summary>
        /// Remove a document
        /// </summary>
        /// <param name="standardimportbatch_">The code of the batch</param>
        /// <param name="unit_">The code of the unit</param>
        /// <param name="document_">The code of the document</param>
        /// <param name="connection_"></param>
        public static void DeleteDocument(MCode standardimportbatch_, MCode unit_, MCode document_, Connection connection_)
        {
            // Deletion needs all three codes because the path nests document under unit under
            // batch.
            connection_.SendDelete<Object>("/database/code({database})/standardimportbatch/code({standardimportbatch})/unit/code({unit})/document/code({document})", new string[] { "standardimportbatch", "unit", "document" }, new IMessage[] { standardimportbatch_, unit_, document_ });
        }

        /// <summary>
        /// Add a page to a document
        /// </summary>
        /// <param name="standardimportbatch_">The code of the batch</param>
        /// <param name="unit_">The code of the unit</param>
        /// <param name="document_">The code of the document</param>
        /// <param name="page_">Information about the page to create.</param>
        /// <param name="connection_"></param>
        /// <returns>The code of the new page</returns>
        public static MCode AddPage(MCode standardimportbatch_, MCode unit_, MCode document_, MSIPageCreateData page_, Connection connection_)
        {
            // The returned page code feeds UploadPage and the other page calls.
            return connection_.SendPost<MCode>("/database/code({database})/standardimportbatch/code({standardimportbatch})/unit/code({unit})/document/code({document})/page", new string[] { "standardimportbatch", "unit", "document" }, new IMessage[] { standardimportbatch_, unit_, document_ }, page_);
        }
        
        /// <summary>
        /// Return a page information without statistics    
        /// </summary>
        /// <param name="standardimportbatch_">The code of the batch</param>
        /// <param name="unit_">The code of the unit</param>
        /// <param name="document_">The code of the document</param>
        /// <param name="page_">The code of the page</param>
        /// <param name="connection_"></param>
        /// <returns>The page information without additional statistics</returns>
        public static MSIPageShortInfo LoadPageShortInfo(MCode standardimportbatch_, MCode unit_, MCode document_, MCode page_, Connection connection_)
        {
            // Four placeholders are filled in the same order as the path segments.
            return connection_.SendGet<MSIPageShortInfo>("/database/code({database})/standardimportbatch/code({standardimportbatch})/unit/code({unit})/document/code({document})/page/code({page})", new string[] { "standardimportbatch", "unit", "document", "page" }, new IMessage[] { standardimportbatch_, unit_, document_, page_ }, new string[] { "format" }, new IMessage[] { new MCode("shortinfo") });
        }

        /// <summary>
        /// Return information about a given page
        /// </summary>
        /// <param name="standardimportbatch_">The code of the batch</param>
        /// <param name="unit_">The code of the unit</param>
        /// <param name="document_">The code of the document</param>
        /// <param name="page_">The code of the page</param>
        /// <param name="connection_"></param>
        /// <returns>The page information</returns>
        public static MSIPageInfo LoadPageInfo(MCode standardimportbatch_, MCode unit_, MCode document_, MCode page_, Connection connection_)
        {
            // The same URL as LoadPageShortInfo, with "info" adding statistics.
            return connection_.SendGet<MSIPageInfo>("/database/code({database})/standardimportbatch/code({standardimportbatch})/unit/code({unit})/document/code({document})/page/code({page})", new string[] { "standardimportbatch", "unit", "document", "page" }, new IMessage[] { standardimportbatch_, unit_, document_, page_ }, new string[] { "format" }, new IMessage[] { new MCode("info") });
        }

        /// <summary>
        /// Upload an image to a page
        /// </summary>
        /// <param name="standardimportbatch_">The code of the batch</param>
        /// <param name="unit_">The code of the unit</param>
        /// <param name="document_">The code of the document</param>
        /// <param name="page_">The code of the page</param>
        /// <param name="inputFile_">The image to upload</param>
        /// <param name="connection_"></param>
        public static void UploadPage(MCode standardimportbatch_, MCode unit_, MCode document_, MCode page_, BinaryData inputFile_, Connection connection_)
        {
            // The image is uploaded with PUT; the caller keeps ownership of inputFile_.
            connection_.SendPutFile<Object>("/database/code({database})/standardimportbatch/code({standardimportbatch})/unit/code({unit})/document/code({document})/page/code({page})/file", new string[] { "standardimportbatch", "unit", "document", "page" }, new IMessage[] { standardimportbatch_, unit_, document_, page_ }, inputFile_);
        }

        /// <summary>
        /// Upload an image to a page from a file
        /// </summary>
        /// <param name="standardimportbatch_">The code of the batch</param>
        /// <param name="unit_">The code of the unit</param>
        /// <param name="document_">The code of the document</param>
        /// <param name="page_">The code of the page</param>
        /// <param name="fileToUpload_">The path of the file o disk</param>
        /// <param name="connection_"></param>
        public static void UploadPageFromFile(MCode standardimportbatch_, MCode unit_, MCode document_, MCode page_, MString fileToUpload_, Connection connection_)
        {
            // The same validation as UploadDocumentFromFile: empty path first, then existence.
            if (fileToUpload_ == null || string.IsNullOrWhiteSpace(fileToUpload_.Value))
            {
                throw new ArgumentException("File name to upload is null or empty", "fileToUpload_");
            }
            // The existence check is made before the read; a file removed in between fails inside
            // SetFromFile.
            if (!File.Exists(fileToUpload_.Value))
            {
                throw new FileNotFoundException("File to upload not found", fileToUpload_.Value);
            }

            // The page image data is disposed after the upload completes or fails.
            using (BinaryData inputFile = new BinaryData())
            {
                inputFile.SetFromFile(fileToUpload_.Value, false);
                UploadPage(standardimportbatch_, unit_, document_, page_, inputFile, connection_);
            }
        }

        /// <summary>
        /// Return the image of a page
        /// </summary>
        /// <param name="standardimportbatch_">The code of the batch</param>
        /// <param name="unit_">The code of the unit</param>
        /// <param name="document_">The code of the document</param>
        /// <param name="page_">The code of the page</param>
        /// <param name="connection_"></param>
        /// <returns>The image of the page</returns>
        public static BinaryData DownloadPage(MCode standardimportbatch_, MCode unit_, MCode document_, MCode page_, Connection connection_)
        {
            // This returns the uploaded page image as stored, unlike the TIFF, PDF and JPEG calls,
            // which request conversions.
            return connection_.SendGet<BinaryData>("/database/code({database})/standardimportbatch/code({standardimportbatch})/unit/code({unit})/document/code({document})/page/code({page})/file", new string[] { "standardimportbatch", "unit", "document", "page" }, new IMessage[] { standardimportbatch_, unit_, document_, page_ }, new string[0], new IMessage[0]);
        }

        /// <summary>
        /// Dowload the image of a page
        /// </summary>
        /// <param name="standardimportbatch_">The code of the batch</param>
        /// <param name="unit_">The code of the unit</param>
        /// <param name="document_">The code of the document</param>
        /// <param name="page_">The code of the page</param>
        /// <param name="destinationFile_">The path of the file to create on the local filesystem</param>
        /// <param name="connection_"></param>
        public static void DownloadPageToFile(MCode standardimportbatch_, MCode unit_, MCode document_, MCode page_, MString destinationFile_, Connection connection_)
        {
            // The destination is validated before any network call.
            if (destinationFile_ == null || String.IsNullOrWhiteSpace(destinationFile_.Value))
            {
                throw new ArgumentException("Destination file name is null or empty", "destinationFile_");
            }
            // The data is disposed at the end of the block.
            using (BinaryData binaryData = DownloadPage(standardimportbatch_, unit_, document_, page_, connection_))
            {
                // A bare file name gives no directory, so nothing is created.
                string directory = Path.GetDirectoryName(destinationFile_.Value);
                if (!String.IsNullOrEmpty(directory) && !Directory.Exists(directory))
                {
                    Directory.CreateDirectory(directory);
                }

                // The write happens only after the image has been fully downloaded.
                binaryData.CopyToUnmanagedFile(destinationFile_.Value);
            }
        }

        /// <summary>
        /// Update the information about a page
        /// </summary>
        /// <param name="standardimportbatch_">The code of the batch</param>
        /// <param name="unit_">The code of the unit</param>
        /// <param name="document_">The code of the document</param>
        /// <param name="page_">The code of the page</param>
        /// <param name="data_">New information about the page</param>
        /// <param name="connection_"></param>
        public static void UpdatePage(MCode standardimportbatch_, MCode unit_, MCode document_, MCode page_, MSIPageUpdateData data_, Connection connection_)
        {
            // The page information is replaced through a POST to the page path.
            connection_.SendPost<Object>("/database/code({database})/standardimportbatch/code({standardimportbatch})/unit/code({unit})/document/code({document})/page/code({page})", new string[] { "standardimportbatch", "unit", "document", "page" }, new IMessage[] { standardimportbatch_, unit_, document_, page_ }, data_);
        }

        /// <summary>
        /// Remove a page
        /// </summary>
        /// <param name="standardimportbatch_">The code of the batch</param>
        /// <param name="unit_">The code of the unit</param>
        /// <param name="document_">The code of the document</param>
        /// <param name="page_">The code of the page</param>
        /// <param name="connection_"></param>
        public static void DeletePage(MCode standardimportbatch_, MCode unit_, MCode document_, MCode page_, Connection connection_)
        {
            // This removes the page record with DELETE and sends no body.
            connection_.SendDelete<Object>("/database/code({database})/standardimportbatch/code({standardimportbatch})/unit/code({unit})/document/code({document})/page/code({page})", new string[] { "standardimportbatch", "unit", "document", "page" }, new IMessage[] { standardimportbatch_, unit_, document_, page_ });
        }
    }
}
