using System;
using System.Globalization;

namespace IPSxCore
{
    /// <summary>A point in pixels or hundredths of an inch, the companion of IpsRect.</summary>
    public class IpsPoint
    {
        public int X { get; set; }
        public int Y { get; set; }

        public IpsPoint(int x, int y)
        {
            X = x;
            Y = y;
        }

        public IpsPoint() { }
    }
}

namespace IPSxCore.Notifier
{
    /// <summary>"Ago" texts for notifications: "just now", "5 minutes ago", "yesterday"...</summary>
    public static class AgoExtensions
    {
        /// <summary>How long ago date was; with isDateOnly, whole days ("today", "3 days ago").</summary>
        public static string ToString(this DateTime date, bool isDateOnly, IFormatProvider formatProvider)
        {
            if (isDateOnly)
            {
                int days = (int)(DateTime.Today - date.Date).TotalDays;
                if (days <= 0) return "today";
                if (days == 1) return "yesterday";
                if (days < 30) return days + " days ago";
                return date.ToString("d", formatProvider ?? CultureInfo.CurrentCulture);
            }
            return (DateTime.Now - date).ToString(false, formatProvider);
        }

        /// <summary>The span as its largest unit ("just now", "2 hours ago"); isDateOnly counts whole days.</summary>
        public static string ToString(this TimeSpan span, bool isDateOnly, IFormatProvider formatProvider)
        {
            if (isDateOnly || span.TotalDays >= 1)
            {
                int days = (int)span.TotalDays;
                return days <= 0 ? "today" : days == 1 ? "yesterday" : days + " days ago";
            }
            if (span.TotalHours >= 1) return Plural((int)span.TotalHours, "hour");
            if (span.TotalMinutes >= 1) return Plural((int)span.TotalMinutes, "minute");
            return "just now";
        }

        private static string Plural(int count, string unit) => count + " " + unit + (count == 1 ? "" : "s") + " ago";
    }
}

namespace IPSxCore
{
    /// <summary>The icon a notification is shown with.</summary>
    public enum NotifyIcon
    {
        None,
        Info,
        Warning,
        Error,
    }

    /// <summary>
    /// Notifications of a background program (the batch service): the message, a resource key
    /// or a text, goes to the log at the level its icon stands for.
    /// </summary>
    public class NotifyHelper
    {
        public void Notify(string message, NotifyIcon icon)
        {
            string text = WPFLocalizeExtension.Engine.LocalizeDictionary.TryGetString(message, out string localized) && !string.IsNullOrEmpty(localized) ? localized : message;
            switch (icon)
            {
                case NotifyIcon.Error:
                    Log.TraceError(text);
                    break;
                case NotifyIcon.Warning:
                    Log.TraceWarning(text);
                    break;
                default:
                    Log.TraceInformation(text);
                    break;
            }
        }
    }
}
