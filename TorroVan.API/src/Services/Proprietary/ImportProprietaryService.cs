/*
 * Forwards IImportService calls to API.Import with the stored connection last. Jobs and their runs
 * are counted and searched with separate criteria types. The run-level calls take the
 * tmpthisinstance code followed by a run code.
 */
using System.Collections.Generic;
using TorroVan.LowLevel;
using TorroVan.Messages;
using TorroVan.Types;

namespace TorroVan.Services.Proprietary
{
	/// <summary>
	/// Adapter over the static Import calls: each method passes its arguments on with the stored
	/// connection.
	/// </summary>
	internal class ImportProprietaryService : IImportService
	{
		/// <summary>
		/// Bound by the constructor, and no method swaps it.
		/// </summary>
		private Connection dcc;

		public ImportProprietaryService(Connection dcc)
		{
			this.dcc = dcc;
		}

		public MCode Create(MImportJobCreateData job_)
		{
			return API.Import.Create(job_, dcc);
		}

		public MInteger CountJobs(MImportJobSearchCriteria criteria_)
		{
			return API.Import.CountJobs(criteria_, dcc);
		}

		public IList<MImportJobInfo> SearchJobs(MImportJobSearchCriteria criteria_)
		{
			return API.Import.SearchJobs(criteria_, dcc);
		}

		public MImportJobInfo Load(MCode import_)
		{
			return API.Import.Load(import_, dcc);
		}

		public MInteger CountRuns(MImportJobRunSearchCriteria criteria_)
		{
			return API.Import.CountRuns(criteria_, dcc);
		}

		public IList<MImportJobRunInfo> SearchRuns(MImportJobRunSearchCriteria criteria_)
		{
			return API.Import.SearchRuns(criteria_, dcc);
		}

		/// <summary>
		/// Takes only the tmpthisinstance code and returns nothing, so no run code comes back to
		/// the caller from this method.
		/// </summary>
		public void Run(MCode tmpthisinstance)
		{
			API.Import.Run(tmpthisinstance, dcc);
		}

		public void Update(MCode tmpthisinstance, MImportJobUpdateData job_)
		{
			API.Import.Update(tmpthisinstance, job_, dcc);
		}

		public void Desactivate(MCode tmpthisinstance)
		{
			API.Import.Desactivate(tmpthisinstance, dcc);
		}

		public void Reactivate(MCode tmpthisinstance)
		{
			API.Import.Reactivate(tmpthisinstance, dcc);
		}

		public void Delete(MCode tmpthisinstance)
		{
			API.Import.Delete(tmpthisinstance, dcc);
		}

		/// <summary>
		/// Takes no run code, while CleanRun below narrows the call to one run_.
		/// </summary>
		public void CleanAllRuns(MCode tmpthisinstance)
		{
			API.Import.CleanAllRuns(tmpthisinstance, dcc);
		}

		public void CleanRun(MCode tmpthisinstance, MCode run_)
		{
			API.Import.CleanRun(tmpthisinstance, run_, dcc);
		}

		/// <summary>
		/// The run log can be fetched as BinaryData, written to destinationFile_, or sized as an
		/// MLong through GetRunLogSize.
		/// </summary>
		public BinaryData DownloadRunLog(MCode tmpthisinstance, MCode run_)
		{
			return API.Import.DownloadRunLog(tmpthisinstance, run_, dcc);
		}

		public void DownloadRunLogToFile(MCode tmpthisinstance, MCode run_, MString destinationFile_)
		{
			API.Import.DownloadRunLogToFile(tmpthisinstance, run_, destinationFile_, dcc);
		}

		/// <summary>
		/// Returns an MLong rather than the MInteger used by the count calls.
		/// </summary>
		public MLong GetRunLogSize(MCode tmpthisinstance, MCode run_)
		{
			return API.Import.GetRunLogSize(tmpthisinstance, run_, dcc);
		}
	}
}
