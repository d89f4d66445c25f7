/*
 * Scheduled job contract covering jobs, their runs and the available job types. Jobs are created,
 * searched, loaded, run, updated, deactivated, reactivated and deleted. Runs are counted, searched
 * and cleaned, and each run's log can be read.
 */
#region Using directives
using System.Collections.Generic;
using TorroVan.Messages;
using TorroVan.Types;

#endregion

namespace TorroVan.Services
{
	public interface IScheduledJobService : IService
	{
		MCode Create(MScheduledJobCreateData job_);

		MInteger Count(MScheduledJobSearchCriteria criteria_);
		IList<MScheduledJobInfo> Search(MScheduledJobSearchCriteria criteria_);
		MScheduledJobInfo Load(MCode scheduledjob_);

		MInteger CountRuns(MScheduledJobRunSearchCriteria criteria_);
		IList<MScheduledJobRunInfo> SearchRuns(MScheduledJobRunSearchCriteria criteria_);

		/// <summary>
		/// Job types are listed with no criteria and loaded by their own code.
		/// </summary>
		IList<MScheduledJobTypeInfo> SearchJobTypes();
		MScheduledJobTypeInfo LoadJobType(MCode jobtype_);

		void Run(MCode tmpthisinstance);
		void CleanAllRuns(MCode tmpthisinstance);
		/// <summary>
		/// Takes the job's code first and then the run's code.
		/// </summary>
		void CleanRun(MCode tmpthisinstance, MCode run_);
		BinaryData DownloadRunLog(MCode tmpthisinstance, MCode run_);
		void DownloadRunLogToFile(MCode tmpthisinstance, MCode run_, MString destinationFile_);
		void Update(MCode tmpthisinstance, MScheduledJobUpdateData job_);
		void Desactivate(MCode tmpthisinstance);
		void Reactivate(MCode tmpthisinstance);
		void Delete(MCode tmpthisinstance);
	}
}
