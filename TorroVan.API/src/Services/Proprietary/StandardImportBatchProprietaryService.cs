/*
 * Forwards every standard import batch operation to the static API.StandardImportBatch methods,
 * passing the Connection stored at construction last and returning results unchanged. Items are
 * addressed through a chain of codes, always in the same order: tmpthisinstance for the batch,
 * then unit_, document_ and page_, so a page call needs all four. Each Add method returns an MCode
 * of the type the next level's calls expect. Content transfers come in pairs, one working on
 * in-memory BinaryData and one on a file path given as an MString.
 */
using System.Collections.Generic;
using TorroVan.Messages;
using TorroVan.LowLevel;

namespace TorroVan.Services.Proprietary
{
	internal class StandardImportBatchProprietaryService : IStandardImportBatchService, IService
	{
		/// <summary>
		/// Connection appended to every forwarded call. It is assigned only in the constructor, so
		/// a single instance always talks over the same connection.
		/// </summary>
		private Connection dcc;

		public StandardImportBatchProprietaryService(Connection dcc) 
		{
			this.dcc = dcc;
		}
		
		
		/// <summary>
		/// The returned MCode has the type the batch-level methods below take as tmpthisinstance.
		/// This class keeps no copy of it, so the caller must hold on to it.
		/// </summary>
		public MCode StartCreateBatch(MSIBatchCreateData batch_)
		{
			return API.StandardImportBatch.StartCreateBatch(batch_, dcc);
		}
		
		/// <summary>
		/// Count and both batch searches take the same MSIBatchSearchCriteria, so one criteria
		/// object can size a result before SearchBatchShortInfo fetches it.
		/// </summary>
		public MInteger CountBatch(MSIBatchSearchCriteria criteria_)
		{
			return API.StandardImportBatch.CountBatch(criteria_, dcc);
		}
		
		public IList<MSIBatchShortInfo> SearchBatchShortInfo(MSIBatchSearchCriteria criteria_)
		{
			return API.StandardImportBatch.SearchBatchShortInfo(criteria_, dcc);
		}
		
		public MSIBatchShortInfo LoadBatchShortInfo(MCode batch_)
		{
			return API.StandardImportBatch.LoadBatchShortInfo(batch_, dcc);
		}
		
		public MSIBatchInfo LoadBatchInfo(MCode batch_)
		{
			return API.StandardImportBatch.LoadBatchInfo(batch_, dcc);
		}
		
		/// <summary>
		/// Unlike DownloadDocument further down, these document and page downloads take only the
		/// item's own code, with no batch or unit codes.
		/// </summary>
		public TorroVan.Types.BinaryData DownloadDocumentDirectly(MCode document_)
		{
			return API.StandardImportBatch.DownloadDocumentDirectly(document_, dcc);
		}
		
		public void DownloadDocumentDirectlyToFile(MCode document_, MString destinationFile_)
		{
			API.StandardImportBatch.DownloadDocumentDirectlyToFile(document_, destinationFile_, dcc);
		}
		
		/// <summary>
		/// Adds a name_ string next to the document code; both go to API.StandardImportBatch
		/// unchanged, and the ToFile form also takes destinationFile_.
		/// </summary>
		public TorroVan.Types.BinaryData DownloadDocumentResult(MCode document_, MString name_)
		{
			return API.StandardImportBatch.DownloadDocumentResult(document_, name_, dcc);
		}
		
		public void DownloadDocumentResultToFile(MCode document_, MString name_, MString destinationFile_)
		{
			API.StandardImportBatch.DownloadDocumentResultToFile(document_, name_, destinationFile_, dcc);
		}
		
		/// <summary>
		/// A page can be fetched as bitonal TIFF, PDF or JPEG. Each format has an in-memory form
		/// returning BinaryData and a ToFile form returning nothing.
		/// </summary>
		public TorroVan.Types.BinaryData DownloadPageAsBitonalTiff(MCode page_)
		{
			return API.StandardImportBatch.DownloadPageAsBitonalTiff(page_, dcc);
		}
		
		public void DownloadPageAsBitonalTiffToFile(MCode page_, MString destinationFile_)
		{
			API.StandardImportBatch.DownloadPageAsBitonalTiffToFile(page_, destinationFile_, dcc);
		}
		
		public TorroVan.Types.BinaryData DownloadPageAsPdf(MCode page_)
		{
			return API.StandardImportBatch.DownloadPageAsPdf(page_, dcc);
		}
		
		public void DownloadPageAsPdfToFile(MCode page_, MString destinationFile_)
		{
			API.StandardImportBatch.DownloadPageAsPdfToFile(page_, destinationFile_, dcc);
		}
		
		public TorroVan.Types.BinaryData DownloadPageAsJpeg(MCode page_)
		{
			return API.StandardImportBatch.DownloadPageAsJpeg(page_, dcc);
		}
		
		public void DownloadPageAsJpegToFile(MCode page_, MString destinationFile_)
		{
			API.StandardImportBatch.DownloadPageAsJpegToFile(page_, destinationFile_, dcc);
		}
		
		/// <summary>
		/// The batch lifecycle calls (update, commit, rollback, retry, cancel, delete) each take
		/// the batch code first. No order among them is checked in this class.
		/// </summary>
		public void UpdateBatch(MCode tmpthisinstance, MSIBatchUpdateData data_)
		{
			API.StandardImportBatch.UpdateBatch(tmpthisinstance, data_, dcc);
		}
		
		public void CommitBatch(MCode tmpthisinstance)
		{
			API.StandardImportBatch.CommitBatch(tmpthisinstance, dcc);
		}
		
		public void RollbackBatch(MCode tmpthisinstance)
		{
			API.StandardImportBatch.RollbackBatch(tmpthisinstance, dcc);
		}
		
		public void RetryBatch(MCode tmpthisinstance)
		{
			API.StandardImportBatch.RetryBatch(tmpthisinstance, dcc);
		}
		
		public void CancelBatch(MCode tmpthisinstance)
		{
			API.StandardImportBatch.CancelBatch(tmpthisinstance, dcc);
		}
		
		public void DeleteBatch(MCode tmpthisinstance)
		{
			API.StandardImportBatch.DeleteBatch(tmpthisinstance, dcc);
		}
		
		/// <summary>
		/// The returned MCode is the type later unit-level calls take as unit_, always passed after
		/// the batch code.
		/// </summary>
		public MCode AddUnit(MCode tmpthisinstance, MSIUnitCreateData unit_)
		{
			return API.StandardImportBatch.AddUnit(tmpthisinstance, unit_, dcc);
		}
		
		/// <summary>
		/// The short-info and full-info loads take the same two codes and differ only in the
		/// message type returned; the same pairing repeats at the document and page levels.
		/// </summary>
		public MSIUnitShortInfo LoadUnitShortInfo(MCode tmpthisinstance, MCode unit_)
		{
			return API.StandardImportBatch.LoadUnitShortInfo(tmpthisinstance, unit_, dcc);
		}
		
		public MSIUnitInfo LoadUnitInfo(MCode tmpthisinstance, MCode unit_)
		{
			return API.StandardImportBatch.LoadUnitInfo(tmpthisinstance, unit_, dcc);
		}
		
		public void UpdateUnit(MCode tmpthisinstance, MCode unit_, MSIUnitUpdateData data_)
		{
			API.StandardImportBatch.UpdateUnit(tmpthisinstance, unit_, data_, dcc);
		}
		
		public void DeleteUnit(MCode tmpthisinstance, MCode unit_)
		{
			API.StandardImportBatch.DeleteUnit(tmpthisinstance, unit_, dcc);
		}
		
		/// <summary>
		/// The returned MCode is the type document-level calls take as document_, which needs both
		/// the batch and unit codes before it.
		/// </summary>
		public MCode AddDocument(MCode tmpthisinstance, MCode unit_, MSIDocumentCreateData document_)
		{
			return API.StandardImportBatch.AddDocument(tmpthisinstance, unit_, document_, dcc);
		}
		
		public MSIDocumentShortInfo LoadDocumentShortInfo(MCode tmpthisinstance, MCode unit_, MCode document_)
		{
			return API.StandardImportBatch.LoadDocumentShortInfo(tmpthisinstance, unit_, document_, dcc);
		}
		
		public MSIDocumentInfo LoadDocumentInfo(MCode tmpthisinstance, MCode unit_, MCode document_)
		{
			return API.StandardImportBatch.LoadDocumentInfo(tmpthisinstance, unit_, document_, dcc);
		}
		
		/// <summary>
		/// A document's content can be sent in two ways: as BinaryData already in memory, or, in
		/// UploadDocumentFromFile, as a path in fileToUpload_.
		/// </summary>
		public void UploadDocument(MCode tmpthisinstance, MCode unit_, MCode document_, TorroVan.Types.BinaryData uploadedFile_)
		{
			API.StandardImportBatch.UploadDocument(tmpthisinstance, unit_, document_, uploadedFile_, dcc);
		}
		
		public void UploadDocumentFromFile(MCode tmpthisinstance, MCode unit_, MCode document_, MString fileToUpload_)
		{
			API.StandardImportBatch.UploadDocumentFromFile(tmpthisinstance, unit_, document_, fileToUpload_, dcc);
		}
		
		/// <summary>
		/// Needs the full batch, unit and document chain, unlike DownloadDocumentDirectly, which
		/// takes the document code alone.
		/// </summary>
		public TorroVan.Types.BinaryData DownloadDocument(MCode tmpthisinstance, MCode unit_, MCode document_)
		{
			return API.StandardImportBatch.DownloadDocument(tmpthisinstance, unit_, document_, dcc);
		}
		
		public void DownloadDocumentToFile(MCode tmpthisinstance, MCode unit_, MCode document_, MString destinationFile_)
		{
			API.StandardImportBatch.DownloadDocumentToFile(tmpthisinstance, unit_, document_, destinationFile_, dcc);
		}
		
		public void UpdateDocument(MCode tmpthisinstance, MCode unit_, MCode document_, MSIDocumentUpdateData data_)
		{
			API.StandardImportBatch.UpdateDocument(tmpthisinstance, unit_, document_, data_, dcc);
		}
		
		public void DeleteDocument(MCode tmpthisinstance, MCode unit_, MCode document_)
		{
			API.StandardImportBatch.DeleteDocument(tmpthisinstance, unit_, document_, dcc);
		}
		
		/// <summary>
		/// Pages sit at the deepest level, so this and every later page call take four codes:
		/// batch, unit, document, then page.
		/// </summary>
		public MCode AddPage(MCode tmpthisinstance, MCode unit_, MCode document_, MSIPageCreateData page_)
		{
			return API.StandardImportBatch.AddPage(tmpthisinstance, unit_, document_, page_, dcc);
		}
		
		public MSIPageShortInfo LoadPageShortInfo(MCode tmpthisinstance, MCode unit_, MCode document_, MCode page_)
		{
			return API.StandardImportBatch.LoadPageShortInfo(tmpthisinstance, unit_, document_, page_, dcc);
		}
		
		public MSIPageInfo LoadPageInfo(MCode tmpthisinstance, MCode unit_, MCode document_, MCode page_)
		{
			return API.StandardImportBatch.LoadPageInfo(tmpthisinstance, unit_, document_, page_, dcc);
		}
		
		/// <summary>
		/// Mirrors the document uploads: BinaryData here, and a path in fileToUpload_ in
		/// UploadPageFromFile.
		/// </summary>
		public void UploadPage(MCode tmpthisinstance, MCode unit_, MCode document_, MCode page_, TorroVan.Types.BinaryData uploadedFile_)
		{
			API.StandardImportBatch.UploadPage(tmpthisinstance, unit_, document_, page_, uploadedFile_, dcc);
		}
		
		public void UploadPageFromFile(MCode tmpthisinstance, MCode unit_, MCode document_, MCode page_, MString fileToUpload_)
		{
			API.StandardImportBatch.UploadPageFromFile(tmpthisinstance, unit_, document_, page_, fileToUpload_, dcc);
		}
		
		public TorroVan.Types.BinaryData DownloadPage(MCode tmpthisinstance, MCode unit_, MCode document_, MCode page_)
		{
			return API.StandardImportBatch.DownloadPage(tmpthisinstance, unit_, document_, page_, dcc);
		}
		
		public void DownloadPageToFile(MCode tmpthisinstance, MCode unit_, MCode document_, MCode page_, MString destinationFile_)
		{
			API.StandardImportBatch.DownloadPageToFile(tmpthisinstance, unit_, document_, page_, destinationFile_, dcc);
		}
		
		public void UpdatePage(MCode tmpthisinstance, MCode unit_, MCode document_, MCode page_, MSIPageUpdateData data_)
		{
			API.StandardImportBatch.UpdatePage(tmpthisinstance, unit_, document_, page_, data_, dcc);
		}
		
		/// <summary>
		/// Deleting needs the same four-code chain as every other page operation.
		/// </summary>
		public void DeletePage(MCode tmpthisinstance, MCode unit_, MCode document_, MCode page_)
		{
			API.StandardImportBatch.DeletePage(tmpthisinstance, unit_, document_, page_, dcc);
		}
	}
}
