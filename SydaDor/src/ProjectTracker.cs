/*
 * Tracks processing throughput and refresh state for one project. ProcessStarted records a batch
 * with its image count and start time, and ProcessComplete moves it to a completion queue and
 * records an images-per-minute sample. ComputeProcessSpeed turns the last day of completions and
 * the last ten samples into statistics written onto the ManagedProject. The tracker also keeps a
 * registry of batch ids, a one-shot first-time flag and the last project modification time seen,
 * which UpdateRequired compares against.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

using IPSxCore;

namespace SydaDor
{
    /// <summary>
    /// One batch run: its id, its image count and the time it started or was last restarted.
    /// </summary>
    public class BatchItem
    {
        public BatchItem(Guid id, int count)
        {
            Id = id;
            ImageCount = count;
            TimeStamp = DateTime.Now;
        }

        public void Touch()
        {
            TimeStamp = DateTime.Now;
        }

        public Guid Id { get; }

        public DateTime TimeStamp { get; private set; }

        public int ImageCount { get; }
    }

    public class ProjectTracker
    {
        /// <summary>
        /// Number of recent images-per-minute samples that are averaged into AvgIpm.
        /// </summary>
        private const int AvgIpmRange = 10;
        /// <summary>
        /// Completed batches in completion order, trimmed from the front by age of start time in
        /// ComputeProcessSpeed.
        /// </summary>
        private readonly Queue<BatchItem> _queue;
        /// <summary>
        /// Batches that have started but not yet completed.
        /// </summary>
        private readonly List<BatchItem> _list;
        private DateTime _lastUpdate;
        private readonly List<Guid> _batches;
        private int _processesPerDay;
        private int _ipd;
        private int _ipm;
        private int _avgIpm;
        private readonly Queue<int> _avgIpmQueue;
        private ManagedProject _project;
        private bool _firstTimeFlag = true;

        public ProjectTracker(ManagedProject project)
        {

            Init(project);
            _queue = new Queue<BatchItem>();
            _avgIpmQueue = new Queue<int>();
            _list = new List<BatchItem>();
            _lastUpdate = DateTime.MinValue;
            _batches = new List<Guid>();
        }

        public void Init(ManagedProject project)
        {
            _project = project;
        }

        public bool IsOnError { get; set; }

        /// <summary>
        /// Returns true on the first read only and false on every later read, because reading
        /// clears the flag.
        /// </summary>
        public bool FirstTimeFlag
        {
            get
            {
                if (!_firstTimeFlag)
                {
                    return false;
                }
                _firstTimeFlag = false;
                return true;
            }
        }

        /// <summary>
        /// True when the project's project.ipsx file is missing under the data directory, or when
        /// its modification time differs from the one stored by SetUpdated. Before any SetUpdated
        /// call the stored value is DateTime.MinValue.
        /// </summary>
        public bool UpdateRequired()
        {
            var filename = Path.Combine(SystemVariables.GetDataDir(), "Projects", _project.DisplayName, "project.ipsx");
            if (!File.Exists(filename))
            {
                return true;
            }
            return DateTime.Compare(_lastUpdate, _project.ModificationDateTime) != 0;
        }

        public void SetUpdated()
        {
            _lastUpdate = _project.ModificationDateTime;
        }

        public void RegisterBatch(Guid id)
        {
            if (_batches.Contains(id))
            {
                return;
            }
            _batches.Add(id);
        }

        public void ForgetBatch(Guid id)
        {
            if (!_batches.Contains(id))
            {
                return;
            }
            _batches.Remove(id);
        }

        public bool IsBatchRegistered(Guid id)
        {
            return _batches.Contains(id);
        }

        /// <summary>
        /// A zero image count is ignored. A second start for a batch that is already running resets
        /// its start time rather than adding a new entry.
        /// </summary>
        public void ProcessStarted(Guid id, int count)
        {
            if (count == 0)
            {
                return;
            }

            var found = (from b in _list where b.Id == id select b).FirstOrDefault();

            if (found == null)
            {
                _list.Add(new BatchItem(id, count));
                return;
            }
            found.Touch();
        }


        /// <summary>
        /// Unknown ids are ignored. The rate is images divided by minutes since start, so 300
        /// images after 2.5 minutes gives 120. When the division or the checked cast fails, the
        /// exception is traced and the previous rate and samples stay.
        /// </summary>
        public void ProcessComplete(Guid batchId)
        {
            var found = (from b in _list where b.Id == batchId select b).FirstOrDefault();
            if (found == null)
            {
                return;
            }
            _queue.Enqueue(found);
            try
            {
                _ipm = checked((int)Math.Round(found.ImageCount / (DateTime.Now - found.TimeStamp).TotalMinutes));
                _avgIpmQueue.Enqueue(_ipm);
            }
            catch (Exception e)
            {
                Log.TraceException(e);
            }

            // Keeps only the newest AvgIpmRange samples.
            while (_avgIpmQueue.Count > AvgIpmRange)
            {
                _avgIpmQueue.Dequeue();
            }

            _list.Remove(found);
        }

        /// <summary>
        /// Drops completions from the front of the queue while their start time is more than a day
        /// old, then publishes four values. These are the last rate, the rounded mean of the kept
        /// samples (100, 120 and 131 give 117), the total images of the queued completions and how
        /// many completions are queued.
        /// </summary>
        public void ComputeProcessSpeed()
        {
            var now = DateTime.Now;

            // remove old values
            while (_queue.Count > 0 && (now - _queue.Peek().TimeStamp).TotalDays > 1)
            {
                _queue.Dequeue();
            }

            _processesPerDay = _queue.Count;

            _avgIpm = _avgIpmQueue.Count > 0 ? (int)Math.Round(_avgIpmQueue.Sum() / (double)_avgIpmQueue.Count) : 0;

            _ipd = _queue.Sum(i => i.ImageCount);

            _project.Ipm = _ipm;
            _project.AvgIpm = _avgIpm;
            _project.Ipd = _ipd;
            _project.ProcessesPerDay = _processesPerDay;
        }

        /// <summary>
        /// Clears the counters and the pending and completed batches, but not the batch registry or
        /// the last update time. The project keeps its last published numbers until
        /// ComputeProcessSpeed runs again.
        /// </summary>
        public void ResetStatistics()
        {
            _queue.Clear();
            _avgIpmQueue.Clear();
            _list.Clear();
            _ipm = 0;
            _avgIpm = 0;
            _ipd = 0;
            _processesPerDay = 0;
        }

        public Guid Id => _project.Id;
    }
}
