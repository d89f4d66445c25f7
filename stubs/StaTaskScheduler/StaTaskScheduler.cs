// Stand-in for the outside task scheduler "StaTaskScheduler": runs the tasks queued to it on a
// fixed number of its own single-threaded-apartment (STA) threads.
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

namespace System.Threading.Tasks.Schedulers
{
    public sealed class StaTaskScheduler : TaskScheduler, IDisposable
    {
        private BlockingCollection<Task> tasks = new BlockingCollection<Task>();
        private readonly List<Thread> threads;

        public StaTaskScheduler(int numberOfThreads)
        {
            if (numberOfThreads < 1) throw new ArgumentOutOfRangeException(nameof(numberOfThreads));
            threads = Enumerable.Range(0, numberOfThreads).Select(i =>
            {
                var thread = new Thread(() =>
                {
                    foreach (var task in tasks.GetConsumingEnumerable())
                        TryExecuteTask(task);
                });
                thread.IsBackground = true;
                thread.SetApartmentState(ApartmentState.STA);
                return thread;
            }).ToList();
            threads.ForEach(t => t.Start());
        }

        public override int MaximumConcurrencyLevel { get { return threads.Count; } }

        protected override void QueueTask(Task task)
        {
            tasks.Add(task);
        }

        protected override IEnumerable<Task> GetScheduledTasks()
        {
            return tasks.ToArray();
        }

        protected override bool TryExecuteTaskInline(Task task, bool taskWasPreviouslyQueued)
        {
            return Thread.CurrentThread.GetApartmentState() == ApartmentState.STA && TryExecuteTask(task);
        }

        public void Dispose()
        {
            if (tasks == null) return;
            tasks.CompleteAdding();
            foreach (var thread in threads) thread.Join();
            tasks.Dispose();
            tasks = null;
        }
    }
}
