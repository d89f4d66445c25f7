/*
 * Builds log entries that tie a message to a project and batch, and sends them as "log"
 * application events. A static threshold decides which leveled traces reach that event. Callers
 * use Log for message identifiers that are to be localized and Trace for ready-made text with a
 * level, and both paths also write to System.Diagnostics.Trace. Each entry captures the project
 * name, batch name, current activity and status when it is constructed, and ToString joins them
 * with the message.
 */
using System;

using IPSxCore;

namespace SydaDor
{
    public class LogContext
    {
        #region Static

        public static LogLevel LogLevel { get; set; }

        #endregion

        #region Constructors

        public string Message { get; private set; }

        public string Project { get; private set; }

        public string Batch { get; private set; }

        public string Activity { get; private set; }

        public string Status { get; private set; }

        public string Header { get; private set; }

        /// <summary>
        /// When the batch has a project reference, its project name replaces the given project's
        /// name. Either argument may be null, which leaves the matching fields null.
        /// </summary>
        private void Init(ManagedProject project, ManagedBatch batch)
        {
            if (project != null)
            {
                Project = project.Name;
            }

            if (batch != null)
            {
                if (batch.ProjectRef != null)
                {
                    Project = batch.ProjectRef.Name;
                }
                Batch = batch.Name;
                Activity = batch.CurrentActivityLocalizedName;
                Status = batch.CurrentActivityStatusDisplayName;
            }
        }

        public LogContext(ManagedProject project, ManagedBatch batch, string message)
        {
            Init(project, batch);
            Message = message;
        }

        public LogContext(ManagedProject project, ManagedBatch batch, string message, LogLevel level)
        {
            Init(project, batch);
            // Prefixes the level's enum name, so Warning with "disk full" gives "Warning. disk
            // full".
            Message = level + ". " + message;
        }

        #endregion

        #region Static

        /// <summary>
        /// There are three shapes: with no project the result is the bare message, a project
        /// without a batch gives "P: msg", and a project with a batch gives "P - B
        /// (Activity/Status): msg".
        /// </summary>
        public override string ToString()
        {
            if (Project == null)
            {
                return Message;
            }


            return Batch == null ? Project + ": " + Message : Project + " - " + Batch + " (" + Activity + "/" + Status + "): " + Message;
        }

        /// <summary>
        /// Looks up messageId in the localization dictionary, falling back to the id itself, then
        /// fills its {0} placeholder with info and appends the exception text in parentheses. If
        /// the format fails, the unformatted text is kept. With no id the result is the exception
        /// text alone, or null when that is empty too. For example, an unresolved id X with info a
        /// and exception boom gives "X (boom)".
        /// </summary>
        private static string Translate(string messageId, string info, string exceptionMessage)
        {
            string translatedMessage = null;

            if (!String.IsNullOrEmpty(messageId))
            {
                string message;

                if (!WPFLocalizeExtension.Engine.LocalizeDictionary.TryGetString(messageId, out message))
                {
                    message = messageId;
                }

                if (!string.IsNullOrEmpty(info) && !string.IsNullOrEmpty(message))
                {
                    try
                    {
                        message = string.Format(message, info);
                    }
                    catch
                    {
                        // ignored
                    }
                }

                translatedMessage = message;

                if (!String.IsNullOrEmpty(exceptionMessage))
                {
                    translatedMessage += " (" + exceptionMessage + ")";
                }
            }
            else if (!String.IsNullOrEmpty(exceptionMessage))
            {
                translatedMessage = exceptionMessage;
            }

            return translatedMessage;
        }

        /// <summary>
        /// Unlike Trace, this path has no level filter and no level prefix, so the translated text
        /// is always traced and sent.
        /// </summary>
        public static void Log(ManagedProject project, ManagedBatch batch, string message, string info, string exception)
        {
            var str = Translate(message, info, exception);
            System.Diagnostics.Trace.TraceInformation(str);
            Log(new LogContext(project, batch, str));
        }

        public static void Trace(ManagedProject project, ManagedBatch batch, string message, LogLevel level)
        {
            // Only Warning maps to a trace warning; every other level, including any level not
            // listed here, is traced as information.
            switch (level)
            {
                case LogLevel.Info:
                case LogLevel.Debug:
                    System.Diagnostics.Trace.TraceInformation(message);
                    break;
                case LogLevel.Warning:
                    System.Diagnostics.Trace.TraceWarning(message);
                    break;
                default:
                    System.Diagnostics.Trace.TraceInformation(message);
                    break;
            }

            // The event is sent only when the message level does not exceed the static LogLevel in
            // the enum's numeric order.
            if (LogLevel < level)
            {
                return;
            }
            Log(new LogContext(project, batch, message, level));
        }


        /// <summary>
        /// Both Log and Trace send their entries here, where each is wrapped in an AppEvent named
        /// "log" that carries the LogContext.
        /// </summary>
        private static void Log(object context)
        {
            PluginManager.SendEvent(new AppEvent("log", context));
        }

        #endregion
    }
}
