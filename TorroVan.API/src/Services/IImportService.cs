/*
 * Import jobs are created, searched, loaded, run, updated, deactivated, reactivated and deleted.
 * Their runs are counted, searched and cleaned, and each run's log can be read.
 */
#region Using directives
using System.Collections.Generic;
using TorroVan.Messages;
using TorroVan.Types;

#endregion

namespace TorroVan.Services
{
	public interface IImportService : IService
	{
		MCode Create(MImportJobCreateData job_);
		MInteger CountJobs(MImportJobSearchCriteria criteria_);
		IList<MImportJobInfo> SearchJobs(MImportJobSearchCriteria criteria_);
		MImportJobInfo Load(MCode import_);

		MInteger CountRuns(MImportJobRunSearchCriteria criteria_);
		IList<MImportJobRunInfo> SearchRuns(MImportJobRunSearchCriteria criteria_);

		void Run(MCode tmpthisinstance);
		void Update(MCode tmpthisinstance, MImportJobUpdateData job_);
		void Desactivate(MCode tmpthisinstance);
		void Reactivate(MCode tmpthisinstance);
		void Delete(MCode tmpthisinstance);
		void CleanAllRuns(MCode tmpthisinstance);
		/// <summary>
		/// Run-level calls take the job's MCode first and the run's MCode second.
		/// </summary>
		void CleanRun(MCode tmpthisinstance, MCode run_);
		BinaryData DownloadRunLog(MCode tmpthisinstance, MCode run_);
		void DownloadRunLogToFile(MCode tmpthisinstance, MCode run_, MString destinationFile_);
		/// <summary>
		/// Returns the run log's size as an MLong rather than its content.
		/// </summary>
		MLong GetRunLogSize(MCode tmpthisinstance, MCode run_);
	}
}
