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
    // Left empty: DateTimeExtensions has "using IPSxCore.Notifier;", which needs the namespace to exist.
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
