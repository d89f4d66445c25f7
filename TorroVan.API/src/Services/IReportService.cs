/*
 * Reads a report's progress and downloads it, either as BinaryData or to a destination file, by
 * its code.
 */
#region Using directives
using TorroVan.Messages;
using TorroVan.Types;

#endregion

namespace TorroVan.Services
{
	public interface IReportService : IService
	{
		MReportInfo GetProgressInfo(MCode tmpthisinstance);
		BinaryData DownloadReport(MCode tmpthisinstance);
		void DownloadReportToFile(MCode tmpthisinstance, MString destinationFile_);
	}
}
