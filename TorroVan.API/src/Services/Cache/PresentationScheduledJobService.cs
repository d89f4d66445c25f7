using TorroVan.Messages;
using System.Collections.Generic;
using TorroVan.Types;

namespace TorroVan.Services.Cache
{
    /// <summary>
    /// Scheduled Job proxy implementation with cache service.
    /// </summary>
    public class PresentationScheduledJobService : IScheduledJobService
    {

        /// <summary>
        /// The scheduled job service.
        /// </summary>
        private IScheduledJobService scheduledJobService;

        /// <summary>
        /// Constructs a new <see cref="PresentationScheduledJobService"/> being the actual proxy implementation with the cache service.
        /// </summary>
        public PresentationScheduledJobService(IScheduledJobService scheduledJobService)
        {
            // There is no cache here. Every method passes straight through to the back-end
            // scheduled job service.
            this.scheduledJobService = scheduledJobService;
        }

        /// <remarks>
        /// Create a job.
        /// </remarks>
        public MCode Create(MScheduledJobCreateData job)
        {
            // The job is created on the back end, which returns its code.
            return scheduledJobService.Create(job);
        }

        /// <remarks>
        /// Returns the number of jobs corresponding to the criteria.
        /// </remarks>
        public MInteger Count(MScheduledJobSearchCriteria criteria)
        {
            // Count and Search take the same criteria type, so a count matches the results a
            // search with those criteria would return.
            return scheduledJobService.Count(criteria);
        }

        /// <remarks>
        /// Gets a range of jobs.
        /// </remarks>
        public IList<MScheduledJobInfo> Search(MScheduledJobSearchCriteria criteria)
        {
            return scheduledJobService.Search(criteria);
        }

        /// <remarks>
        /// Loads the metadata of a scheduled job.
        /// </remarks>
        public MScheduledJobInfo Load(MCode id)
        {
            return scheduledJobService.Load(id);
        }

        /// <remarks>
        /// Counts the number of scheduled job runs corresponding to the criteria.
        /// </remarks>
        public MInteger CountRuns(MScheduledJobRunSearchCriteria criteria)
        {
            // Runs have their own criteria type. CountRuns and SearchRuns form the paging pair for
            // the runs of jobs.
            return scheduledJobService.CountRuns(criteria);
        }

        /// <remarks>
        /// Searches a range of scheduled job runs.
        /// </remarks>
        public IList<MScheduledJobRunInfo> SearchRuns(MScheduledJobRunSearchCriteria criteria)
        {
            return scheduledJobService.SearchRuns(criteria);
        }

        /// <remarks>
        /// Returns the all scheduled job type definitions.
        /// </remarks>
        public IList<MScheduledJobTypeInfo> SearchJobTypes()
        {
            // Job types are reread from the back end on every call.
            return scheduledJobService.SearchJobTypes();
        }

        /// <remarks>
        /// Returns a scheduled job type definition.
        /// </remarks>
        public MScheduledJobTypeInfo LoadJobType(MCode id)
        {
            return scheduledJobService.LoadJobType(id);
        }

        /// <remarks>
        /// Forces a scheduled job execution.
        /// </remarks>
        public void Run(MCode tmpthisinstance)
        {
            // Run starts the job now through the back end, separately from its schedule.
            scheduledJobService.Run(tmpthisinstance);
        }

        /// <remarks>
        /// Updates a job.
        /// </remarks>
        public void Update(MCode tmpthisinstance, MScheduledJobUpdateData job)
        {
            scheduledJobService.Update(tmpthisinstance, job);
        }

        /// <remarks>
        /// Desactivates the job and sets its next start date to null.
        /// </remarks>
        public void Desactivate(MCode tmpthisinstance)
        {
            // According to the back end's contract, disabling a job also clears its next start
            // date. Reactivate makes it eligible for the scheduler again.
            scheduledJobService.Desactivate(tmpthisinstance);
        }

        /// <remarks>
        /// Activates the job so that it can be run by the scheduler.
        /// </remarks>
        public void Reactivate(MCode tmpthisinstance)
        {
            scheduledJobService.Reactivate(tmpthisinstance);
        }

        /// <remarks>
        /// Deletes all runs of a given scheduled job.
        /// </remarks>
        public void CleanAllRuns(MCode tmpthisinstance)
        {
            // CleanAllRuns removes every run of the job. CleanRun removes only the run whose code
            // is given.
            scheduledJobService.CleanAllRuns(tmpthisinstance);
        }

        /// <remarks>
        /// Deletes a specific run of a given scheduled job.
        /// </remarks>
        public void CleanRun(MCode tmpthisinstance, MCode run)
        {
            scheduledJobService.CleanRun(tmpthisinstance, run);
        }

        /// <remarks>
        /// Downloads a run's log file from a recorded one.
        /// </remarks>
        public BinaryData DownloadRunLog(MCode tmpthisinstance, MCode run)
        {
            // Both log downloads need the job code and the run code. The ToFile variant writes to
            // the given destination file instead of returning the data.
            return scheduledJobService.DownloadRunLog(tmpthisinstance, run);
        }

        /// <remarks>
        /// Deletes a given scheduled job.
        /// </remarks>
        public void Delete(MCode tmpthisinstance)
        {
            // Deleting a job removes the job itself, unlike CleanAllRuns, which removes only its
            // runs.
            scheduledJobService.Delete(tmpthisinstance);
        }

        /// <remarks>
        /// Downloads a run's log file from a recorded one to a file.
        /// </remarks>
        public void DownloadRunLogToFile(MCode tmpthisinstance, MCode run_, MString destinationFile_)
        {
            scheduledJobService.DownloadRunLogToFile(tmpthisinstance, run_, destinationFile_);
        }
    }
}
