using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using SydaDor;

namespace IPSxService
{
    /// <summary>
    /// The service's notices: to the log (IPSxCore.NotifyHelper) and, while the tray notification
    /// is switched on in the service settings, as a tray balloon. A project pass is framed by Init
    /// and ProjectNotify, which tells how many of its batches were done or fell in error meanwhile.
    /// </summary>
    internal class NotifyHelper : IPSxCore.NotifyHelper
    {
        private static readonly BatchStatus[] Notified = { BatchStatus.Done, BatchStatus.OnError };
        private readonly Dictionary<Guid, int[]> _counts = new Dictionary<Guid, int[]>();

        public new void Notify(string message, IPSxCore.NotifyIcon icon)
        {
            base.Notify(message, icon);
            if (ManagedProjectServiceSettings.Settings.EnableTrayIconNotification)
                TrayIconNotification.Show(message, icon);
        }

        public void Init(ManagedProject project)
        {
            _counts[project.Id] = Notified.Select(status => Count(project, status)).ToArray();
        }

        public void ProjectNotify(ManagedProject project)
        {
            if (!_counts.TryGetValue(project.Id, out var before))
                return;
            _counts.Remove(project.Id);
            for (int i = 0; i < Notified.Length; i++)
            {
                int added = Count(project, Notified[i]) - before[i];
                if (added > 0)
                    Notify(project.Name + " - " + added + " " + Notified[i], Notified[i] == BatchStatus.OnError ? IPSxCore.NotifyIcon.Error : IPSxCore.NotifyIcon.Info);
            }
        }

        private static int Count(ManagedProject project, BatchStatus status)
        {
            return project.TodayCounter != null && project.TodayCounter.TryGetValue(status, out var count) ? count : 0;
        }
    }

    /// <summary>The tray icon that shows the service's notices as balloons.</summary>
    internal static class TrayIconNotification
    {
        private static readonly object _lock = new object();
        private static System.Windows.Forms.NotifyIcon _icon;
        private static bool _stopped;

        public static void Show(string message, IPSxCore.NotifyIcon icon)
        {
            lock (_lock)
            {
                if (_stopped)
                    return;
                if (_icon == null)
                    _icon = new System.Windows.Forms.NotifyIcon { Icon = System.Drawing.SystemIcons.Application, Text = BatchService.Name, Visible = true };
                _icon.ShowBalloonTip(5000, BatchService.Name, WPFLocalizeExtension.Engine.LocalizeDictionary.TryGetString(message, out var text) && !string.IsNullOrEmpty(text) ? text : message,
                    icon == IPSxCore.NotifyIcon.Error ? ToolTipIcon.Error : icon == IPSxCore.NotifyIcon.Warning ? ToolTipIcon.Warning : ToolTipIcon.Info);
            }
        }

        /// <summary>Removes the icon; no notice is shown after it.</summary>
        public static void StopNotifications()
        {
            lock (_lock)
            {
                _stopped = true;
                _icon?.Dispose();
                _icon = null;
            }
        }
    }
}
