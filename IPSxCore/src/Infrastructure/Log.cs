/*
 * Collects the application's diagnostics in one static place. Messages pass a level check and
 * Format, then go to System.Diagnostics.Trace, and warnings and errors are also copied with a
 * time-of-day prefix into Logs. StartTracing attaches one file listener under the data folder and
 * StopTracing detaches it, so the file receives messages only between the two calls. Step timing
 * pairs Start, which hands out a fresh Timer per run, with Stop, which folds that run into the
 * named total in Timers. One lock guards the listener, Logs, Exceptions and Timers.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;

namespace IPSxCore
{
    /// <summary>
    /// Trace levels; a message is kept when its level is at or below Log.LogLevel.
    /// Low and Normal are the older names of Error and Warning.
    /// </summary>
    public enum LogLevel
    {
        Error = 0,
        Low = 0,
        Warning = 1,
        Normal = 1,
        Debug = 2,
        Info = 3,
        Document = 4,
        Scanning = 5,
    }

    /// <summary>
    /// Time spent in one named step, summed over all its runs.
    /// </summary>
    public class Timer
    {
        /// <summary>
        /// Each instance times a single run. The totals kept in Log.Timers are separate Timer
        /// objects whose stopwatch is never started.
        /// </summary>
        private readonly Stopwatch _stopwatch = new Stopwatch();

        public Timer(string name)
        {
            Name = name;
        }

        public string Name { get; }
        /// <summary>
        /// Only Log.Stop fills Count, Elapsed and Last, and only on the totals, so on a per-run
        /// timer they stay zero.
        /// </summary>
        public int Count { get; internal set; }
        public TimeSpan Elapsed { get; internal set; }
        public TimeSpan Last { get; internal set; }

        internal void Begin() => _stopwatch.Restart();

        internal TimeSpan End()
        {
            _stopwatch.Stop();
            return _stopwatch.Elapsed;
        }

        /// <summary>
        /// After runs of 30 ms and 50 ms, a total named Scan reads "Scan: 2 x, 80 ms", and Last
        /// holds 50 ms.
        /// </summary>
        public override string ToString() => $"{Name}: {Count} x, {Elapsed.TotalMilliseconds:0} ms";
    }

    /// <summary>
    /// Application trace: writes to the trace listeners (a file in LogDir once Initialize ran),
    /// keeps the warnings and errors in Logs and the step timings in Timers.
    /// </summary>
    public static class Log
    {
        private static readonly object _lock = new object();
        private static TextWriterTraceListener _listener;

        /// <summary>
        /// The default Warning lets warnings and errors through but drops TraceInformation, which
        /// needs Debug or higher.
        /// </summary>
        public static LogLevel LogLevel { get; set; } = LogLevel.Warning;

        public static ObservableCollection<string> Logs { get; } = new ObservableCollection<string>();

        public static ObservableCollection<object> Steps { get; } = new ObservableCollection<object>();

        public static Dictionary<string, Timer> Timers { get; } = new Dictionary<string, Timer>();

        /// <summary>Exceptions traced since the last ClearExceptions.</summary>
        public static List<Exception> Exceptions { get; } = new List<Exception>();

        public static string LogDir => Path.Combine(SystemVariables.GetDataDir(), "Logs");

        public static string LogFile => Path.Combine(LogDir, SystemVariables.ProcessName + ".log");

        public static void Initialize()
        {
            StartTracing();
        }

        public static void StartTracing()
        {
            lock (_lock)
            {
                // Repeated calls return here, so at most one file listener is attached.
                if (_listener != null) return;
                // The folder must exist before the listener opens the file in it.
                Directory.CreateDirectory(LogDir);
                _listener = new TextWriterTraceListener(LogFile, "IPSxLog");
                Trace.Listeners.Add(_listener);
                Trace.AutoFlush = true;
            }
        }

        /// <summary>Closes the log file so it can be copied.</summary>
        public static void StopTracing()
        {
            lock (_lock)
            {
                if (_listener == null) return;
                // The listener is detached before it is closed, so later trace calls don't write
                // to a closed writer. Clearing the field lets StartTracing attach a new one.
                Trace.Listeners.Remove(_listener);
                _listener.Flush();
                _listener.Close();
                _listener = null;
            }
        }

        public static void TraceInformation(string message, params object[] args)
        {
            if (LogLevel < LogLevel.Debug) return;
            Trace.TraceInformation(Format(message, args));
        }

        public static void TraceWarning(string message, params object[] args)
        {
            if (LogLevel < LogLevel.Warning) return;
            message = Format(message, args);
            Trace.TraceWarning(message);
            Add(message);
        }

        public static void TraceError(string message, params object[] args)
        {
            message = Format(message, args);
            Trace.TraceError(message);
            Add(message);
        }

        public static void TraceException(Exception exception, string message = null)
        {
            if (exception == null) return;
            lock (_lock) Exceptions.Add(exception);
            // The trace gets the full exception text with its stack, while Logs gets only the
            // message. For example, message "Reporting" with an exception saying "Access denied"
            // appears in Logs as "Reporting: Access denied" after the time.
            string text = string.IsNullOrEmpty(message) ? exception.ToString() : message + ": " + exception;
            Trace.TraceError(text);
            Add(string.IsNullOrEmpty(message) ? exception.Message : message + ": " + exception.Message);
        }

        public static void ClearExceptions()
        {
            lock (_lock) Exceptions.Clear();
        }

        /// <summary>Starts timing the step name; pass the result to Stop.</summary>
        public static Timer Start(string name)
        {
            var timer = new Timer(name);
            timer.Begin();
            return timer;
        }

        public static void Stop(Timer timer)
        {
            if (timer == null) return;
            // The stopwatch is stopped before the lock is taken, so time spent waiting for the
            // lock is not counted in the run.
            TimeSpan elapsed = timer.End();
            lock (_lock)
            {
                // The first Stop of a name creates its total, and later Stops of the same name add
                // to it.
                if (!Timers.TryGetValue(timer.Name, out Timer total))
                    Timers[timer.Name] = total = new Timer(timer.Name);
                total.Count++;
                total.Elapsed += elapsed;
                total.Last = elapsed;
            }
            if (LogLevel >= LogLevel.Debug)
                Trace.TraceInformation($"{timer.Name}: {elapsed.TotalMilliseconds:0} ms");
        }

        private static string Format(string message, object[] args)
        {
            // Without arguments the text is used as is, so braces in a plain message never reach
            // string.Format, which throws on unmatched braces.
            return args == null || args.Length == 0 ? message : string.Format(message, args);
        }

        private static void Add(string message)
        {
            // The lock is needed because ObservableCollection is not safe for concurrent writers.
            // Each entry starts with the time of day, e.g. "14:05:09 ".
            lock (_lock) Logs.Add(DateTime.Now.ToString("HH:mm:ss ") + message);
        }
    }
}
