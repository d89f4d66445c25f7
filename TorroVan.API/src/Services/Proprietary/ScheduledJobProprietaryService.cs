/*
 * Forwards scheduled job operations to static API.ScheduledJob calls, adding the Connection stored
 * at construction as the last argument. The methods cover jobs themselves, their runs and job
 * types. Run-level calls take the job's MCode followed by a run MCode, and the log downloads add a
 * destination when writing to a file. Results and exceptions pass through to the caller unchanged.
 */
using System.Collections.Generic;
using TorroVan.LowLevel;
using TorroVan.Messages;
using TorroVan.Types;

namespace TorroVan.Services.Proprietary
{
	/// <summary>
	/// Adapter over the static ScheduledJob calls: each method passes its arguments on with the stored
	/// connection.
	/// </summary>
	internal class ScheduledJobProprietaryService : IScheduledJobService
	{
		/// <summary>
		/// Assigned once in the constructor and passed as the last argument of every static call
		/// below.
		/// </summary>
		private Connection dcc;

		public ScheduledJobProprietaryService(Connection dcc)
		{
			this.dcc = dcc;
		}

		public MCode Create(MScheduledJobCreateData job_)
		{
			return API.ScheduledJob.Create(job_, dcc);
		}

		public MInteger Count(MScheduledJobSearchCriteria criteria_)
		{
			return API.ScheduledJob.Count(criteria_, dcc);
		}

		public IList<MScheduledJobInfo> Search(MScheduledJobSearchCriteria criteria_)
		{
			return API.ScheduledJob.Search(criteria_, dcc);
		}

		public MScheduledJobInfo Load(MCode scheduledjob_)
		{
			return API.ScheduledJob.Load(scheduledjob_, dcc);
		}

		/// <summary>
		/// Counting and searching runs use MScheduledJobRunSearchCriteria, a separate type from the
		/// job criteria taken by Count and Search.
		/// </summary>
		public MInteger CountRuns(MScheduledJobRunSearchCriteria criteria_)
		{
			return API.ScheduledJob.CountRuns(criteria_, dcc);
		}

		public IList<MScheduledJobRunInfo> SearchRuns(MScheduledJobRunSearchCriteria criteria_)
		{
			return API.ScheduledJob.SearchRuns(criteria_, dcc);
		}

		/// <summary>
		/// Takes no criteria; only the connection goes to the static call.
		/// </summary>
		public IList<MScheduledJobTypeInfo> SearchJobTypes()
		{
			return API.ScheduledJob.SearchJobTypes(dcc);
		}

		public MScheduledJobTypeInfo LoadJobType(MCode jobtype_)
		{
			return API.ScheduledJob.LoadJobType(jobtype_, dcc);
		}

		public void Run(MCode tmpthisinstance)
		{
			API.ScheduledJob.Run(tmpthisinstance, dcc);
		}

		public void CleanAllRuns(MCode tmpthisinstance)
		{
			API.ScheduledJob.CleanAllRuns(tmpthisinstance, dcc);
		}

		/// <summary>
		/// Two MCode values are passed in order: tmpthisinstance, then run_. Swapping them would
		/// still compile because both share the same type.
		/// </summary>
		public void CleanRun(MCode tmpthisinstance, MCode run_)
		{
			API.ScheduledJob.CleanRun(tmpthisinstance, run_, dcc);
		}

		/// <summary>
		/// Returns the BinaryData from the static call. DownloadRunLogToFile instead forwards a
		/// destination MString and returns nothing.
		/// </summary>
		public BinaryData DownloadRunLog(MCode tmpthisinstance, MCode run_)
		{
			return API.ScheduledJob.DownloadRunLog(tmpthisinstance, run_, dcc);
		}

		public void DownloadRunLogToFile(MCode tmpthisinstance, MCode run_, MString destinationFile_)
		{
			API.ScheduledJob.DownloadRunLogToFile(tmpthisinstance, run_, destinationFile_, dcc);
		}

		public void Update(MCode tmpthisinstance, MScheduledJobUpdateData job_)
		{
			API.ScheduledJob.Update(tmpthisinstance, job_, dcc);
		}

		public void Desactivate(MCode tmpthisinstance)
		{
			API.ScheduledJob.Desactivate(tmpthisinstance, dcc);
		}

		public void Reactivate(MCode tmpthisinstance)
		{
			API.ScheduledJob.Reactivate(tmpthisinstance, dcc);
		}

		public void Delete(MCode tmpthisinstance)
		{
			API.ScheduledJob.Delete(tmpthisinstance, dcc);
		}
	}
}
