/*
 * Document processing contract: starting a run, looking runs up in short or full form, downloading
 * named content for a whole run or for one page, and deleting a run.
 */
#region Using directives
using System.Collections.Generic;
using TorroVan.Messages;
using TorroVan.Types;

#endregion

namespace TorroVan.Services
{
	public interface IDocumentProcessingService : IService
	{
		MCode Process(MDocumentProcessingCreateData data_);
		IList<MDocumentProcessingShortInfo> SearchShortInfo(MDocumentProcessingSearchCriteria criteria_);
		MDocumentProcessingShortInfo LoadShortInfo(MCode documentProcessing_);
		MDocumentProcessingInfo LoadInfo(MCode documentProcessing_);
		BinaryData Download(MCode tmpthisinstance, MString name_);
		void DownloadToFile(MCode tmpthisinstance, MString name_, MString destinationFile_);
		/// <summary>
		/// Page downloads put the page's MCode between the instance code and the name.
		/// </summary>
		BinaryData DownloadPage(MCode tmpthisinstance, MCode page_, MString name_);
		void DownloadPageToFile(MCode tmpthisinstance, MCode page_, MString name_, MString destinationFile_);
		void Delete(MCode tmpthisinstance);
	}
}
