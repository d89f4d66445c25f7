/*
 * Import batch contract. Creation spans StartCreate, which returns an MCode, and CommitCreate or
 * RollbackCreate, which take such a code. Documents inside a batch are added, loaded, downloaded,
 * updated and deleted by an MString name under the batch code. Logs are downloaded or deleted the
 * same way.
 */
#region Using directives
using System.Collections.Generic;
using TorroVan.Messages;
using TorroVan.Types;

#endregion

namespace TorroVan.Services
{
	public interface IImportBatchService : IService
	{
		MCode StartCreate(MImportBatchCreateData batch_);
		MInteger Count(MImportBatchSearchCriteria criteria_);
		IList<MImportBatchInfo> Search(MImportBatchSearchCriteria criteria_);
		MImportBatchFullInfo Load(MCode importbatch_);

		MImportBatchDocumentInfo AddDocument(MCode tmpthisinstance, MImportBatchDocumentCreateData document_);
		MImportBatchDocumentInfo LoadDocument(MCode tmpthisinstance, MString document_);
		BinaryData DownloadDocument(MCode tmpthisinstance, MString document_);
		void DownloadDocumentToFile(MCode tmpthisinstance, MString document_, MString destinationFile_);
		MImportBatchDocumentInfo UpdateDocument(MCode tmpthisinstance, MString document_, MImportBatchDocumentUpdateData data_);
		void DeleteDocument(MCode tmpthisinstance, MString document_);

		BinaryData DownloadLog(MCode tmpthisinstance, MString log_);
		void DownloadLogToFile(MCode tmpthisinstance, MString log_, MString destinationFile_);
		void DeleteLog(MCode tmpthisinstance, MString log_);

		void UpdateBatch(MCode tmpthisinstance, MImportBatchUpdateData data_);
		void CommitCreate(MCode tmpthisinstance);
		void RollbackCreate(MCode tmpthisinstance);
		/// <summary>
		/// Unlike the other instance calls, Retry and Cancel return an MImportBatchInfo.
		/// </summary>
		MImportBatchInfo Retry(MCode tmpthisinstance);
		MImportBatchInfo Cancel(MCode tmpthisinstance);
		void Delete(MCode tmpthisinstance);
	}
}
