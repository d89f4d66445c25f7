/*
 * Connects IImportBatchService to the static API.ImportBatch calls, appending the stored
 * connection to each. StartCreate returns an MCode, and CommitCreate and RollbackCreate take one.
 * This class keeps no record of open batches and enforces no order among these calls. Documents
 * and logs inside a batch are addressed by MString values rather than codes.
 */
using System.Collections.Generic;
using TorroVan.LowLevel;
using TorroVan.Messages;
using TorroVan.Types;

namespace TorroVan.Services.Proprietary
{
	/// <summary>
	/// Adapter over the static ImportBatch calls: each method passes its arguments on with the stored
	/// connection.
	/// </summary>
	internal class ImportBatchProprietaryService : IImportBatchService
	{
		/// <summary>
		/// Set in the constructor, and all nineteen methods pass it on.
		/// </summary>
		private Connection dcc;

		public ImportBatchProprietaryService(Connection dcc)
		{
			this.dcc = dcc;
		}

		public MCode StartCreate(MImportBatchCreateData batch_)
		{
			return API.ImportBatch.StartCreate(batch_, dcc);
		}

		public MInteger Count(MImportBatchSearchCriteria criteria_)
		{
			return API.ImportBatch.Count(criteria_, dcc);
		}

		public IList<MImportBatchInfo> Search(MImportBatchSearchCriteria criteria_)
		{
			return API.ImportBatch.Search(criteria_, dcc);
		}

		/// <summary>
		/// Returns MImportBatchFullInfo, a different type from the MImportBatchInfo items that
		/// Search returns.
		/// </summary>
		public MImportBatchFullInfo Load(MCode importbatch_)
		{
			return API.ImportBatch.Load(importbatch_, dcc);
		}

		/// <summary>
		/// Returns document info, while the other document calls take an MString document_
		/// alongside the tmpthisinstance code.
		/// </summary>
		public MImportBatchDocumentInfo AddDocument(MCode tmpthisinstance, MImportBatchDocumentCreateData document_)
		{
			return API.ImportBatch.AddDocument(tmpthisinstance, document_, dcc);
		}

		public MImportBatchDocumentInfo LoadDocument(MCode tmpthisinstance, MString document_)
		{
			return API.ImportBatch.LoadDocument(tmpthisinstance, document_, dcc);
		}

		public BinaryData DownloadDocument(MCode tmpthisinstance, MString document_)
		{
			return API.ImportBatch.DownloadDocument(tmpthisinstance, document_, dcc);
		}

		public void DownloadDocumentToFile(MCode tmpthisinstance, MString document_, MString destinationFile_)
		{
			API.ImportBatch.DownloadDocumentToFile(tmpthisinstance, document_, destinationFile_, dcc);
		}

		public MImportBatchDocumentInfo UpdateDocument(MCode tmpthisinstance, MString document_, MImportBatchDocumentUpdateData data_)
		{
			return API.ImportBatch.UpdateDocument(tmpthisinstance, document_, data_, dcc);
		}

		public void DeleteDocument(MCode tmpthisinstance, MString document_)
		{
			API.ImportBatch.DeleteDocument(tmpthisinstance, document_, dcc);
		}

		/// <summary>
		/// The log calls mirror the document calls: BinaryData in memory or a write to
		/// destinationFile_, plus a delete.
		/// </summary>
		public BinaryData DownloadLog(MCode tmpthisinstance, MString log_)
		{
			return API.ImportBatch.DownloadLog(tmpthisinstance, log_, dcc);
		}

		public void DownloadLogToFile(MCode tmpthisinstance, MString log_, MString destinationFile_)
		{
			API.ImportBatch.DownloadLogToFile(tmpthisinstance, log_, destinationFile_, dcc);
		}

		public void DeleteLog(MCode tmpthisinstance, MString log_)
		{
			API.ImportBatch.DeleteLog(tmpthisinstance, log_, dcc);
		}

		public void UpdateBatch(MCode tmpthisinstance, MImportBatchUpdateData data_)
		{
			API.ImportBatch.UpdateBatch(tmpthisinstance, data_, dcc);
		}

		public void CommitCreate(MCode tmpthisinstance)
		{
			API.ImportBatch.CommitCreate(tmpthisinstance, dcc);
		}

		public void RollbackCreate(MCode tmpthisinstance)
		{
			API.ImportBatch.RollbackCreate(tmpthisinstance, dcc);
		}

		/// <summary>
		/// Retry and Cancel return batch info from the static call, unlike Delete and the commit
		/// calls, which return nothing.
		/// </summary>
		public MImportBatchInfo Retry(MCode tmpthisinstance)
		{
			return API.ImportBatch.Retry(tmpthisinstance, dcc);
		}

		public MImportBatchInfo Cancel(MCode tmpthisinstance)
		{
			return API.ImportBatch.Cancel(tmpthisinstance, dcc);
		}

		public void Delete(MCode tmpthisinstance)
		{
			API.ImportBatch.Delete(tmpthisinstance, dcc);
		}
	}
}
