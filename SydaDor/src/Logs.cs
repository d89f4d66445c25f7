using System;
using System.IO;
using IPSxCore;
using WPFLocalizeExtension.Engine;

namespace SydaDor
{
    /// <summary>
    /// One line of the repository's service log ("date|ip|user|project|batch|activity|status|message",
    /// as ProjectManagerService.Log writes it).
    /// </summary>
    public class LogEntry
    {
        public LogEntry(string line)
        {
            var parts = line.Split(new[] { '|' }, 8);
            Date = parts[0];
            Ip = parts.Length > 1 ? parts[1] : null;
            User = parts.Length > 2 ? parts[2] : null;
            Project = parts.Length > 3 ? parts[3] : null;
            Batch = parts.Length > 4 ? parts[4] : null;
            Activity = parts.Length > 5 ? parts[5] : null;
            Status = parts.Length > 6 ? parts[6] : null;
            Message = parts.Length > 7 ? parts[7] : null;
        }

        public string Date { get; private set; }
        public string Ip { get; private set; }
        public string User { get; private set; }
        public string Project { get; private set; }
        public string Batch { get; private set; }
        public string Activity { get; private set; }
        public string Status { get; private set; }
        public string Message { get; private set; }

        public override string ToString() => Date + "  " + User + "  " + Project + "  " + Batch + "  " + Activity + "  " + Status + "  " + Message;
    }

    /// <summary>
    /// The entries of the repository's current service log ("Logs\current"); Update takes the
    /// lines written since the last call (all of them again after the log was rotated).
    /// </summary>
    public class Logs : HierarchicalDataCollection<LogEntry>
    {
        private readonly ProjectManager _manager;
        private long _position;

        public Logs(ProjectManager manager)
        {
            _manager = manager;
        }

        public string FilePath => Path.Combine(_manager.RepositoryPath, "Logs", "current");

        public override string DisplayName => LocalizeDictionary.GetString("Logs");

        public override void Update()
        {
            // The automatic update calls this from its own thread; the list bound to the view
            // takes its new entries on the UI thread.
            var dispatcher = System.Windows.Application.Current?.Dispatcher;
            if (dispatcher != null && !dispatcher.CheckAccess())
            {
                dispatcher.Invoke(Update);
                return;
            }
            if (!File.Exists(FilePath))
                return;
            using (var stream = new FileStream(FilePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete))
            {
                if (stream.Length < _position)
                {
                    Clear();
                    _position = 0;
                }
                stream.Seek(_position, SeekOrigin.Begin);
                var reader = new StreamReader(stream);
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    if (line.Length > 0)
                        Add(new LogEntry(line));
                }
                _position = stream.Length;
            }
        }
    }

    public partial class ProjectManager
    {
        private Logs _logs;

        /// <summary>The service log of the repository (read on each Update).</summary>
        public Logs Logs => _logs ?? (_logs = new Logs(this));
    }
}
