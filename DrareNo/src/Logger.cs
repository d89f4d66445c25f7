/*
 * Sends the connectors' trace messages through one shared TraceSource, with one file listener for
 * each application name. StartTracing replaces that application's listener and sets the level of
 * the shared switch. StopTracing closes the listener, and once no listener is left it turns the
 * source off. Each message is flushed as soon as it is written. The General.Logger class passes
 * three of these calls on to this one.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;

namespace DrareNo
{
    /// <summary>
    /// Trace output of the connectors. Nothing is written until a host starts tracing into a
    /// file; level 1 keeps errors only, 2 adds information, 3 and above everything.
    /// </summary>
    public static class Logger
    {
        private static readonly TraceSource Source = new TraceSource("DrareNo", SourceLevels.Off);
        private static readonly Dictionary<string, TraceListener> Listeners = new Dictionary<string, TraceListener>();

        public static void StartTracing(string application, SourceLevels levels, string folder, string file, string context, int level)
        {
            lock (Listeners)
            {
                // Closes any earlier listener of the same application, so a restart does not write
                // to two files; this is safe inside the lock because C# locks are reentrant.
                StopTracing(application);
                Directory.CreateDirectory(folder);
                var listener = new TextWriterTraceListener(Path.Combine(folder, file), application)
                {
                    TraceOutputOptions = TraceOptions.DateTime
                };
                Listeners[application] = listener;
                Source.Listeners.Add(listener);
                // The switch is shared, so the last call sets the level for every application. For
                // example, level 2 with levels Verbose gives Information, and level 2 with levels
                // Warning gives Warning.
                Source.Switch.Level = level <= 1 ? SourceLevels.Error & levels
                    : level == 2 ? SourceLevels.Information & levels
                    : levels;
                TraceInformation($"Tracing started ({context})");
            }
        }

        public static void StopTracing(string application)
        {
            lock (Listeners)
            {
                if (!Listeners.TryGetValue(application, out var listener))
                    return;
                Listeners.Remove(application);
                Source.Listeners.Remove(listener);
                listener.Flush();
                listener.Close();
                // With no listener left, tracing is off again, as it was at start.
                if (Listeners.Count == 0)
                    Source.Switch.Level = SourceLevels.Off;
            }
        }

        private static void Trace(TraceEventType type, string message)
        {
            // Each line starts with the local time in milliseconds, and the flush puts it in the
            // file even if StopTracing is never called.
            Source.TraceEvent(type, 0, $"{DateTime.Now:yyyy-MM-dd HH:mm:ss.fff} {message}");
            Source.Flush();
        }

        public static void TraceVerbose(string message) => Trace(TraceEventType.Verbose, message);

        public static void TraceVerbose(string format, params object[] args) => Trace(TraceEventType.Verbose, string.Format(format, args));

        public static void TraceVerbose(string message, Exception exception) => Trace(TraceEventType.Verbose, $"{message}{Environment.NewLine}{exception}");

        public static void TraceInformation(string message) => Trace(TraceEventType.Information, message);

        public static void TraceWarning(string message) => Trace(TraceEventType.Warning, message);

        public static void TraceError(string message) => Trace(TraceEventType.Error, message);

        public static void TraceException(Exception exception) => Trace(TraceEventType.Error, exception?.ToString());
    }
}

namespace DrareNo.General
{
    /// <summary>
    /// The same trace output under the name some connectors import it by.
    /// </summary>
    public static class Logger
    {
        public static void TraceVerbose(string message) => DrareNo.Logger.TraceVerbose(message);

        public static void TraceInformation(string message) => DrareNo.Logger.TraceInformation(message);

        public static void TraceException(System.Exception exception) => DrareNo.Logger.TraceException(exception);
    }
}
