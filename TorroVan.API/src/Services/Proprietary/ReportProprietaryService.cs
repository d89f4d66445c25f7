using System.Collections.Generic;
using TorroVan.LowLevel;
using TorroVan.Messages;
using TorroVan.Types;

namespace TorroVan.Services.Proprietary
{
	/// <summary>
	/// Adapter over the static Report calls: each method passes its arguments on with the stored
	/// connection.
	/// </summary>
	internal class ReportProprietaryService : IReportService
	{
		private Connection dcc;

		public ReportProprietaryService(Connection dcc)
		{
			this.dcc = dcc;
		}

		public MReportInfo GetProgressInfo(MCode tmpthisinstance)
		{
			return API.Report.GetProgressInfo(tmpthisinstance, dcc);
		}

		public BinaryData DownloadReport(MCode tmpthisinstance)
		{
			return API.Report.DownloadReport(tmpthisinstance, dcc);
		}

		public void DownloadReportToFile(MCode tmpthisinstance, MString destinationFile_)
		{
			API.Report.DownloadReportToFile(tmpthisinstance, destinationFile_, dcc);
		}
	}
}
