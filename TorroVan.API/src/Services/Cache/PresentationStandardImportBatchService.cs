/*
 * Exposes the standard import batch operations by passing every call, with its arguments
 * unchanged, to the IStandardImportBatchService given at construction and returning that service's
 * result as is. No cache is kept here, unlike in the caching wrappers beside it. Each load, search
 * and count therefore reaches the wrapped service every time, and no write needs an eviction step.
 * Calls on a batch's content take the batch code first, then the unit, document and page codes
 * down to the level being addressed. Exceptions from the wrapped service pass through uncaught.
 */
using System.Collections.Generic;
using TorroVan.Messages;
using TorroVan.Types;

namespace TorroVan.Services.Cache {
	public class PresentationStandardImportBatchService : IStandardImportBatchService, IService {
		/// <summary>
		/// The only state in this class is the service that every member delegates to; it is set
		/// once and never replaced.
		/// </summary>
		private IStandardImportBatchService stdImportBatchService;

		/// <summary>
		/// The argument is stored without a null check, so a null service surfaces only as a
		/// NullReferenceException on the first delegated call.
		/// </summary>
		public PresentationStandardImportBatchService(IStandardImportBatchService standardImportBatchService) {
			stdImportBatchService = standardImportBatchService;
		}

		/// <summary>
		/// Returns the document code produced by the wrapped service without recording it, so later
		/// document and page calls must supply it again together with the same batch and unit
		/// codes.
		/// </summary>
		public MCode AddDocument(MCode tmpthisinstance, MCode unit_, MSIDocumentCreateData document_) {
			return stdImportBatchService.AddDocument(tmpthisinstance, unit_, document_);
		}

		public MCode AddPage(MCode tmpthisinstance, MCode unit_, MCode document_, MSIPageCreateData page_) {
			return stdImportBatchService.AddPage(tmpthisinstance, unit_, document_, page_);
		}

		public MCode AddUnit(MCode tmpthisinstance, MSIUnitCreateData unit_) {
			return stdImportBatchService.AddUnit(tmpthisinstance, unit_);
		}

		/// <summary>
		/// CancelBatch, CommitBatch, DeleteBatch, RetryBatch and RollbackBatch each take only the
		/// batch code, and no order between them is enforced at this level.
		/// </summary>
		public void CancelBatch(MCode tmpthisinstance) {
			stdImportBatchService.CancelBatch(tmpthisinstance);
		}

		public void CommitBatch(MCode tmpthisinstance) {
			stdImportBatchService.CommitBatch(tmpthisinstance);
		}

		/// <summary>
		/// Counting and searching take the same MSIBatchSearchCriteria type, so one criteria object
		/// can be passed to both CountBatch and SearchBatchShortInfo.
		/// </summary>
		public MInteger CountBatch(MSIBatchSearchCriteria criteria_) {
			return stdImportBatchService.CountBatch(criteria_);
		}

		public void DeleteBatch(MCode tmpthisinstance) {
			stdImportBatchService.DeleteBatch(tmpthisinstance);
		}

		public void DeleteDocument(MCode tmpthisinstance, MCode unit_, MCode document_) {
			stdImportBatchService.DeleteDocument(tmpthisinstance, unit_, document_);
		}

		public void DeletePage(MCode tmpthisinstance, MCode unit_, MCode document_, MCode page_) {
			stdImportBatchService.DeletePage(tmpthisinstance, unit_, document_, page_);
		}

		public void DeleteUnit(MCode tmpthisinstance, MCode unit_) {
			stdImportBatchService.DeleteUnit(tmpthisinstance, unit_);
		}

		public BinaryData DownloadDocument(MCode tmpthisinstance, MCode unit_, MCode document_) {
			return stdImportBatchService.DownloadDocument(tmpthisinstance, unit_, document_);
		}

		public BinaryData DownloadPage(MCode tmpthisinstance, MCode unit_, MCode document_, MCode page_) {
			return stdImportBatchService.DownloadPage(tmpthisinstance, unit_, document_, page_);
		}

		/// <summary>
		/// Batch-level loads take the batch code alone, while unit, document and page loads need
		/// the full chain of parent codes.
		/// </summary>
		public MSIBatchInfo LoadBatchInfo(MCode importbatch_) {
			return stdImportBatchService.LoadBatchInfo(importbatch_);
		}

		public MSIBatchShortInfo LoadBatchShortInfo(MCode importbatch_) {
			return stdImportBatchService.LoadBatchShortInfo(importbatch_);
		}

		public MSIDocumentInfo LoadDocumentInfo(MCode tmpthisinstance, MCode unit_, MCode document_) {
			return stdImportBatchService.LoadDocumentInfo(tmpthisinstance, unit_, document_);
		}

		public MSIDocumentShortInfo LoadDocumentShortInfo(MCode tmpthisinstance, MCode unit_, MCode document_) {
			return stdImportBatchService.LoadDocumentShortInfo(tmpthisinstance, unit_, document_);
		}

		public MSIPageInfo LoadPageInfo(MCode tmpthisinstance, MCode unit_, MCode document_, MCode page_) {
			return stdImportBatchService.LoadPageInfo(tmpthisinstance, unit_, document_, page_);
		}

		public MSIPageShortInfo LoadPageShortInfo(MCode tmpthisinstance, MCode unit_, MCode document_, MCode page_) {
			return stdImportBatchService.LoadPageShortInfo(tmpthisinstance, unit_, document_, page_);
		}

		public MSIUnitInfo LoadUnitInfo(MCode tmpthisinstance, MCode unit_) {
			return stdImportBatchService.LoadUnitInfo(tmpthisinstance, unit_);
		}

		public MSIUnitShortInfo LoadUnitShortInfo(MCode tmpthisinstance, MCode unit_) {
			return stdImportBatchService.LoadUnitShortInfo(tmpthisinstance, unit_);
		}

		public void RetryBatch(MCode tmpthisinstance) {
			stdImportBatchService.RetryBatch(tmpthisinstance);
		}

		public void RollbackBatch(MCode tmpthisinstance) {
			stdImportBatchService.RollbackBatch(tmpthisinstance);
		}

		public IList<MSIBatchShortInfo> SearchBatchShortInfo(MSIBatchSearchCriteria criteria_) {
			return stdImportBatchService.SearchBatchShortInfo(criteria_);
		}

		/// <summary>
		/// Returns the wrapped service's MCode for the new batch unchanged; nothing about the batch
		/// is stored here.
		/// </summary>
		public MCode StartCreateBatch(MSIBatchCreateData batch_) {
			return stdImportBatchService.StartCreateBatch(batch_);
		}

		public void UpdateBatch(MCode tmpthisinstance, MSIBatchUpdateData data_) {
			stdImportBatchService.UpdateBatch(tmpthisinstance, data_);
		}

		public void UpdateDocument(MCode tmpthisinstance, MCode unit_, MCode document_, MSIDocumentUpdateData data_) {
			stdImportBatchService.UpdateDocument(tmpthisinstance, unit_, document_, data_);
		}

		public void UpdatePage(MCode tmpthisinstance, MCode unit_, MCode document_, MCode page_, MSIPageUpdateData data_) {
			stdImportBatchService.UpdatePage(tmpthisinstance, unit_, document_, page_, data_);
		}

		public void UpdateUnit(MCode tmpthisinstance, MCode unit_, MSIUnitUpdateData data_) {
			stdImportBatchService.UpdateUnit(tmpthisinstance, unit_, data_);
		}

		public void UploadDocument(MCode tmpthisinstance, MCode unit_, MCode document_, BinaryData uploadedFile_) {
			stdImportBatchService.UploadDocument(tmpthisinstance, unit_, document_, uploadedFile_);
		}

		public void UploadPage(MCode tmpthisinstance, MCode unit_, MCode document_, MCode page_, BinaryData uploadedFile_) {
			stdImportBatchService.UploadPage(tmpthisinstance, unit_, document_, page_, uploadedFile_);
		}

		/// <summary>
		/// These download variants address a document or page by its own code alone, without the
		/// batch and unit codes that the other downloads require.
		/// </summary>
		public BinaryData DownloadDocumentDirectly(MCode document_) {
			return stdImportBatchService.DownloadDocumentDirectly(document_);
		}

		public BinaryData DownloadPageAsBitonalTiff(MCode page_) {
			return stdImportBatchService.DownloadPageAsBitonalTiff(page_);
		}

		public BinaryData DownloadPageAsPdf(MCode page_) {
			return stdImportBatchService.DownloadPageAsPdf(page_);
		}

		public BinaryData DownloadPageAsJpeg(MCode page_) {
			return stdImportBatchService.DownloadPageAsJpeg(page_);
		}

		/// <summary>
		/// The ToFile variants pass the destination path through as an MString and return nothing,
		/// so whatever is written to that path comes from the wrapped service.
		/// </summary>
		public void DownloadDocumentDirectlyToFile(MCode document_, MString destinationFile_) {
			stdImportBatchService.DownloadDocumentDirectlyToFile(document_, destinationFile_);
		}

		public void DownloadPageAsBitonalTiffToFile(MCode page_, MString destinationFile_) {
			stdImportBatchService.DownloadPageAsBitonalTiffToFile(page_, destinationFile_);
		}

		public void DownloadPageAsPdfToFile(MCode page_, MString destinationFile_) {
			stdImportBatchService.DownloadPageAsPdfToFile(page_, destinationFile_);
		}

		public void DownloadPageAsJpegToFile(MCode page_, MString destinationFile_) {
			stdImportBatchService.DownloadPageAsJpegToFile(page_, destinationFile_);
		}

		/// <summary>
		/// The source path is passed through as is; nothing is read or checked at this level.
		/// </summary>
		public void UploadDocumentFromFile(MCode tmpthisinstance, MCode unit_, MCode document_, MString fileToUpload_) {
			stdImportBatchService.UploadDocumentFromFile(tmpthisinstance, unit_, document_, fileToUpload_);
		}

		public void DownloadDocumentToFile(MCode tmpthisinstance, MCode unit_, MCode document_, MString destinationFile_) {
			stdImportBatchService.DownloadDocumentToFile(tmpthisinstance, unit_, document_, destinationFile_);
		}

		public void UploadPageFromFile(MCode tmpthisinstance, MCode unit_, MCode document_, MCode page_, MString fileToUpload_) {
			stdImportBatchService.UploadPageFromFile(tmpthisinstance, unit_, document_, page_, fileToUpload_);
		}

		public void DownloadPageToFile(MCode tmpthisinstance, MCode unit_, MCode document_, MCode page_, MString destinationFile_) {
			stdImportBatchService.DownloadPageToFile(tmpthisinstance, unit_, document_, page_, destinationFile_);
		}

		/// <summary>
		/// The name_ argument is passed through without interpretation, alongside the document
		/// code.
		/// </summary>
		public BinaryData DownloadDocumentResult(MCode document_, MString name_) {
			return stdImportBatchService.DownloadDocumentResult(document_, name_);
		}

		public void DownloadDocumentResultToFile(MCode document_, MString name_, MString destinationFile_) {
			stdImportBatchService.DownloadDocumentResultToFile(document_, name_, destinationFile_);
		}
	}
}
