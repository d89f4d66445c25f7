using System;
using TorroVan.SDK.SearchEngine;

namespace TorroVan.SDK.EventHandling
{
	/// <summary>
	/// Event data carrying one value.
	/// </summary>
	public class EventArgs<T> : EventArgs
	{
		public EventArgs(T value)
		{
			this.Value = value;
		}

		public T Value { get; private set; }
	}

	/// <summary>
	/// Event data carrying two values.
	/// </summary>
	public class EventArgs<T, U> : EventArgs
	{
		public EventArgs(T value1, U value2)
		{
			this.Value1 = value1;
			this.Value2 = value2;
		}

		public T Value1 { get; private set; }
		public U Value2 { get; private set; }
	}

	/// <summary>
	/// A context was created by a log-in.
	/// </summary>
	public class ContextCreatedEventArgs : EventArgs
	{
		public ContextCreatedEventArgs(Context context)
		{
			this.Context = context;
		}

		public Context Context { get; private set; }
	}

	/// <summary>
	/// A log-in failed: the error and the context, if one was created.
	/// </summary>
	public class ContextErrorEventArgs : EventArgs
	{
		public ContextErrorEventArgs(Exception exception, Context context)
		{
			this.Exception = exception;
			this.Context = context;
		}

		public Exception Exception { get; private set; }
		public Context Context { get; private set; }
	}

	/// <summary>
	/// A query to run.
	/// </summary>
	public class QueryEventArgs : EventArgs
	{
	}
}
