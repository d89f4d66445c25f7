/*
 * Implements IDocumentProcessingService by forwarding each call, with the stored connection
 * appended, to API.DocumentProcessing. Process returns an MCode, and the load, download and delete
 * methods each take an MCode for the processing they work on. The methods keep no state beyond the
 * connection.
 */
using System.Collections.Generic;

using TorroVan.LowLevel;
using TorroVan.Messages;
using TorroVan.Types;

namespace TorroVan.Services.Proprietary
{
	/// <summary>
	/// [12.32] Document processing
	/// </summary>
	internal class DocumentProcessingProprietaryService : IDocumentProcessingService
	{
		/// <summary>
		/// Connection passed last to each forwarded call; it is set only in the constructor.
		/// </summary>
		private Connection dcc;




		public DocumentProcessingProprietaryService(Connection dcc) {
			this.dcc = dcc;
		}




		#region Interface implementation

		public MCode Process(MDocumentProcessingCreateData data_) {
			return API.DocumentProcessing.Process(data_,dcc);
		}

		public IList<MDocumentProcessingShortInfo> SearchShortInfo(MDocumentProcessingSearchCriteria criteria_) {
			return API.DocumentProcessing.SearchShortInfo(criteria_,dcc);
		}

		public MDocumentProcessingShortInfo LoadShortInfo(MCode documentProcessing_) {
			return API.DocumentProcessing.LoadShortInfo(documentProcessing_,dcc);
		}

		public MDocumentProcessingInfo LoadInfo(MCode documentProcessing_) {
			return API.DocumentProcessing.LoadInfo(documentProcessing_,dcc);
		}

		/// <summary>
		/// name_ selects what to download from the processing given by tmpthisinstance; the Page
		/// variants add a page code before the name.
		/// </summary>
		public BinaryData Download(MCode tmpthisinstance,MString name_) {
			return API.DocumentProcessing.Download(tmpthisinstance,name_,dcc);
		}

		/// <summary>
		/// Writes to destinationFile_ instead of returning BinaryData, as DownloadPageToFile also
		/// does.
		/// </summary>
		public void DownloadToFile(MCode tmpthisinstance,MString name_,MString destinationFile_) {
			API.DocumentProcessing.DownloadToFile(tmpthisinstance,name_,destinationFile_,dcc);
		}

		public BinaryData DownloadPage(MCode tmpthisinstance,MCode page_,MString name_) {
			return API.DocumentProcessing.DownloadPage(tmpthisinstance,page_,name_,dcc);
		}

		public void DownloadPageToFile(MCode tmpthisinstance,MCode page_,MString name_,MString destinationFile_) {
			API.DocumentProcessing.DownloadPageToFile(tmpthisinstance,page_,name_,destinationFile_,dcc);
		}

		public void Delete(MCode tmpthisinstance) {
			API.DocumentProcessing.Delete(tmpthisinstance,dcc);
		}

		#endregion
	}
}
