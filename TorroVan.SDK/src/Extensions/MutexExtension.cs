using System;
using System.Collections.Generic;
using System.Threading;

namespace TorroVan.SDK.Extensions
{
	public static class MutexExtension
	{
		/// <summary>
		/// Tracks the owner thread of each mutex so a thread can re-enter without waiting again.
		/// All access to this dictionary goes through mutexOwnersLock.
		/// </summary>
		private static readonly Dictionary<Mutex, int> mutexOwners = new Dictionary<Mutex, int>();
		private static readonly object mutexOwnersLock = new object();

		public static bool CustomOwnMutex(this Thread t, Mutex m)
		{
			int ownerThreadId = -1;
			lock (mutexOwnersLock)
			{
				if (!mutexOwners.TryGetValue(m, out ownerThreadId))
				{
					return false;
				}
			}

			return ownerThreadId == t.ManagedThreadId;
		}

		/// <summary>
		/// Allocate the mutex for the current thread.
		/// </summary>
		/// <param name="m"></param>
		public static bool CustomAllocateMutex(this Mutex m, out bool alreadyOwned)
		{
			if (CustomOwnMutex(Thread.CurrentThread, m))
			{
				alreadyOwned = true;
				return true;
			}

			alreadyOwned = false;
			try
			{
				if (!m.WaitOne())
				{
					return false;
				}
			}
			catch (AbandonedMutexException)
			{
				// Abandoned mutexes are just weird. We can still use it
			}
			lock (mutexOwnersLock)
			{
				mutexOwners[m] = Thread.CurrentThread.ManagedThreadId;
			}
			return true;
		}

		public static bool CustomAllocateMutex(this Mutex m)
		{
			bool dummy=false;
			return CustomAllocateMutex(m, out dummy);
		}

		/// <summary>
		/// With a timeout that runs out, it returns false and records no ownership.
		/// </summary>
		public static bool CustomAllocateMutex(this Mutex m, int timeout, out bool alreadyOwned)
		{
			if (CustomOwnMutex(Thread.CurrentThread, m))
			{
				alreadyOwned = true;
				return true;
			}

			alreadyOwned = false;
			try
			{
				if (!m.WaitOne(timeout))
				{
					return false;
				}
			}
			catch (AbandonedMutexException)
			{
				// Abandoned mutexes are just weird. We can still use it
			}
			lock (mutexOwnersLock)
			{
				mutexOwners[m] = Thread.CurrentThread.ManagedThreadId;
			}
			return true;
		}

		public static bool CustomAllocateMutex(this Mutex m, int timeout)
		{
			bool dummy = false;
			return CustomAllocateMutex(m, timeout, out dummy);
		}

		/// <summary>
		/// Release the mutex for the current thread.
		/// </summary>
		/// <param name="m"></param>
		public static bool CustomReleaseMutex(this Mutex m)
		{
			if (!CustomOwnMutex(Thread.CurrentThread, m))
			{
				return false;
			}
			try
			{
				lock (mutexOwnersLock)
				{
					mutexOwners.Remove(m);
				}
				m.ReleaseMutex();
			}
			catch (ApplicationException)
			{
				// Thrown when the mutex was not actually released
				// Should not be harmful, because it is due to abandoned locks
			}
			catch (ObjectDisposedException)
			{
				// Thrown when the mutex was already released and its handle is closed
				// Should not be harmful, because it is due to abandoned locks
			}

			return true;
		}
	}
}
