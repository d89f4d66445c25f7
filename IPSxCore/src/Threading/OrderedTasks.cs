/*
 * Wraps a semaphore and a bounded blocking queue of tasks, both sized by maxThreads. Wait and
 * Release claim and return one of the maxThreads slots. Add blocks once maxThreads tasks are
 * queued and waits until a consumer takes one. Consumers get tasks in the order they were added,
 * either one at a time through TryTake, which gives up and returns false after takeTimeout
 * milliseconds, or through GetConsumingEnumerable, which ends once CompleteAdding has been called
 * and the queue is empty. Every wait throws OperationCanceledException when the token is
 * cancelled.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace IPSxCore.Threading
{
    public class OrderedTasks<T> : IDisposable
    {
        private readonly SemaphoreSlim _semaphoreSlim;

        private readonly CancellationToken _cancellationToken;

        private readonly BlockingCollection<Task<T>> _blockingCollection;

        private readonly int _takeTimeout;

        /// <summary>
        /// Uses one slot, no cancellation and a 30-second take timeout.
        /// </summary>
        public OrderedTasks() : this(1, CancellationToken.None, 30000)
        {

        }
        
        public OrderedTasks(int maxThreads, CancellationToken cancellationToken, int takeTimeout = 30000)
        {
            _cancellationToken = cancellationToken;
            _semaphoreSlim = new SemaphoreSlim(maxThreads);
            _blockingCollection = new BlockingCollection<Task<T>>(maxThreads);
            _takeTimeout = takeTimeout;
        }

        public IEnumerable<Task<T>> GetConsumingEnumerable()
        {
            return _blockingCollection.GetConsumingEnumerable(_cancellationToken);
        }

        public bool TryTake(out Task<T> task)
        {
            var taken = _blockingCollection.TryTake(out task, _takeTimeout, _cancellationToken);
            return taken;
        }

        public void CompleteAdding()
        {
            _blockingCollection.CompleteAdding();
        }

        public void Add(Task<T> taskItem)
        {
            _blockingCollection.Add(taskItem, _cancellationToken);
        }

        public void Wait()
        {
            _semaphoreSlim.Wait(_cancellationToken);
        }

        public void Release()
        {
            _semaphoreSlim.Release();
        }

        public void Dispose()
        {
            _semaphoreSlim?.Dispose();
            _blockingCollection?.Dispose();
        }
    }
}
