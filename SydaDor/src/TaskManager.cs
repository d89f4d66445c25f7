using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using IPSxCore;

namespace SydaDor
{
    /// <summary>A worker process the service started for a project.</summary>
    public class ProjectTask
    {
        /// <summary>Id of the worker process (its log is "IPSxConsole-&lt;pid&gt;").</summary>
        public int pid;
        public Guid projectId;
        /// <summary>0 capture, 1 validation, 2 exportation.</summary>
        public int activity;
        public Guid batchId;
        public Process process;

        public bool HasExited
        {
            get
            {
                try { return process == null || process.HasExited; }
                catch (InvalidOperationException) { return true; }
            }
        }
    }

    /// <summary>
    /// Runs the service's work in IPSxConsole worker processes: "-autocapture" (one long-lived
    /// capture worker a project, woken by a start signal file and ended by deleting its up signal
    /// file), "-validate" and "-export" (one batch each, at most Tasks at a time).
    /// The arguments are "-&lt;job&gt; "&lt;AppName&gt;" "&lt;AppRootDir&gt;" &lt;project id&gt; [&lt;batch id&gt;]".
    /// </summary>
    public class TaskManager
    {
        public const int DefaultTasks = 2;
        public const int CaptureActivity = 0;
        public const int ValidationActivity = 1;
        public const int ExportationActivity = 2;

        private readonly List<ProjectTask> _tasks = new List<ProjectTask>();
        private ProcessPriorityClass _priority = ProcessPriorityClass.Normal;

        /// <summary>How many workers besides the capture workers may run at once.</summary>
        public int Tasks { get; set; } = DefaultTasks;

        /// <summary>The program the workers run.</summary>
        public static string ConsolePath { get; set; } = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "IPSxConsole.exe");

        #region Signals

        public static string GetSignalDir(Guid projectId)
        {
            return Path.Combine(ProjectManager.LocalRepositoryPath, "Signals", projectId.ToString());
        }

        /// <summary>Created to ask the project's capture worker for one capture pass; it deletes it when done.</summary>
        public static string GetStartSignal(Guid projectId)
        {
            return Path.Combine(GetSignalDir(projectId), "start.signal");
        }

        /// <summary>Present while the project's capture worker should run; deleting it ends the worker.</summary>
        public static string GetUpSignal(Guid projectId)
        {
            return Path.Combine(GetSignalDir(projectId), "up.signal");
        }

        public static string GetSignalFilter()
        {
            return "*.signal";
        }

        #endregion

        private ProjectTask[] Running
        {
            get
            {
                lock (_tasks)
                    return _tasks.Where(t => !t.HasExited).ToArray();
            }
        }

        public bool IsFull => Running.Count(t => t.activity != CaptureActivity) >= Tasks;

        private ProjectTask Find(Guid projectId, int activity, Guid batchId)
        {
            return Running.FirstOrDefault(t => t.projectId == projectId && t.activity == activity && t.batchId == batchId);
        }

        private bool Start(string job, Guid projectId, int activity, Guid batchId)
        {
            var arguments = string.Format("-{0} \"{1}\" \"{2}\" {3}", job, SystemVariables.ApplicationName, SystemVariables.AppRootDir, projectId);
            if (batchId != Guid.Empty)
                arguments += " " + batchId;
            try
            {
                var process = Process.Start(new ProcessStartInfo(ConsolePath, arguments)
                {
                    UseShellExecute = false,
                    CreateNoWindow = true,
                    WorkingDirectory = Path.GetDirectoryName(ConsolePath),
                });
                if (process == null)
                    return false;
                try { process.PriorityClass = _priority; } catch (Exception) { }
                lock (_tasks)
                    _tasks.Add(new ProjectTask { pid = process.Id, projectId = projectId, activity = activity, batchId = batchId, process = process });
                return true;
            }
            catch (Exception ex)
            {
                Log.TraceException(ex, "TaskManager " + arguments);
                return false;
            }
        }

        /// <summary>A capture pass can be asked for when the previous one has been taken up.</summary>
        public bool CanCapture(Guid projectId)
        {
            return !File.Exists(GetStartSignal(projectId));
        }

        /// <summary>
        /// Starts the project's capture worker if needed, else asks it for a capture pass. The
        /// worker writes the up signal once it watches for start signals (a start signal written
        /// before would not wake it), so a pass is asked for only then.
        /// </summary>
        public bool Capture(Guid projectId)
        {
            var signalDir = GetSignalDir(projectId);
            Directory.CreateDirectory(signalDir);
            if (Find(projectId, CaptureActivity, Guid.Empty) == null)
            {
                if (IsFull)
                    return false;
                FileIO.TryDelete(GetStartSignal(projectId));
                FileIO.TryDelete(GetUpSignal(projectId));
                return Start("autocapture", projectId, CaptureActivity, Guid.Empty);
            }
            if (!File.Exists(GetUpSignal(projectId)))
                return false;
            FileIO.Touch(GetStartSignal(projectId));
            return true;
        }

        public bool CanValidate(Guid projectId, Guid batchId)
        {
            return Find(projectId, ValidationActivity, batchId) == null;
        }

        public bool Validate(Guid projectId, Guid batchId)
        {
            return !IsFull && Start("validate", projectId, ValidationActivity, batchId);
        }

        public bool CanExport(Guid projectId, Guid batchId)
        {
            return Find(projectId, ExportationActivity, batchId) == null;
        }

        public bool Export(Guid projectId, Guid batchId)
        {
            return !IsFull && Start("export", projectId, ExportationActivity, batchId);
        }

        /// <summary>Ends the project's workers of that activity (a capture worker by its up signal).</summary>
        public void ResetTask(Guid projectId, int activity)
        {
            if (activity == CaptureActivity)
            {
                FileIO.TryDelete(GetStartSignal(projectId));
                FileIO.TryDelete(GetUpSignal(projectId));
                return;
            }
            foreach (var task in Running.Where(t => t.projectId == projectId && t.activity == activity))
                Kill(task);
        }

        /// <summary>The project's finished workers, each handed out once.</summary>
        public ProjectTask[] ConsumeCompletedTasks(Guid projectId)
        {
            lock (_tasks)
            {
                var completed = _tasks.Where(t => t.projectId == projectId && t.HasExited).ToArray();
                foreach (var task in completed)
                    _tasks.Remove(task);
                return completed;
            }
        }

        /// <summary>Ends the workers of projects no longer in projectIds.</summary>
        public void Synchronize(Guid[] projectIds)
        {
            foreach (var projectId in Running.Select(t => t.projectId).Distinct().Where(p => !projectIds.Contains(p)).ToArray())
            {
                ResetTask(projectId, CaptureActivity);
                ResetTask(projectId, ValidationActivity);
                ResetTask(projectId, ExportationActivity);
            }
        }

        public void UpdatePriorities(ProcessPriorityClass priority)
        {
            _priority = priority;
            foreach (var task in Running)
            {
                try { task.process.PriorityClass = priority; } catch (Exception) { }
            }
        }

        public void KillAll()
        {
            foreach (var task in Running)
            {
                if (task.activity == CaptureActivity)
                    FileIO.TryDelete(GetUpSignal(task.projectId));
                Kill(task);
            }
            lock (_tasks)
                _tasks.Clear();
        }

        private static void Kill(ProjectTask task)
        {
            try
            {
                if (!task.HasExited)
                    task.process.Kill();
            }
            catch (Exception ex)
            {
                Log.TraceException(ex, "TaskManager.Kill");
            }
        }
    }
}
