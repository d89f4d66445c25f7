/*
 * Runs projects without a user interface on top of the managed project service. It keeps a
 * snapshot of the managed projects, refreshed by GetManagedProjects, and loads a project by name
 * or id as Project.Current. It polls for batches waiting in Validation and checks them out, and it
 * imports zipped project folders and exports them to the service. It runs capture and export data
 * flows, reporting each batch's export status back to the service. GetManagedProjects must run
 * before any lookup by name, because _projects starts out null.
 */
using System;
using System.Windows.Threading;

using System.Threading;
using System.Diagnostics;

using System.IO;
using System.Collections.Generic;
using System.Linq;

using IPSxCore;
using WPFLocalizeExtension.Engine;

namespace SydaDor
{
    public class ConsoleApplication : IApplication
    {
        /// <summary>
        /// Snapshot filled by GetManagedProjects and searched by Find and Delete.
        /// </summary>
        ManagedProjectTO[] _projects;
        protected IContext Context;
        protected VariableCollection Variables;

        /// <summary>
        /// Exact, case-sensitive name match; the first match wins and null means no project has
        /// that name.
        /// </summary>
        protected ManagedProjectTO Find(string name)
        {
            return _projects.FirstOrDefault(project => (project.Name == name));
        }

        /// <summary>
        /// Selects the managed project in the service facade, then opens
        /// Projects\&lt;name&gt;\project.ipsx under the data directory. Returns null when the name
        /// is unknown or the file is missing.
        /// </summary>
        protected Project Load(string name)
        {
            var managedProject = Find(name);
            if(managedProject != null)
            {
                ManagedProjectServiceFacade.SetManagedProject(ManagedProjectServiceFacade.ProjectManagerService.CurrentConfiguration.FindProject(managedProject.Id));

                string directory = SystemVariables.GetDataDir();
                string path = Path.Combine(directory, "Projects", name, "project.ipsx");
                if(File.Exists(path))
                {
                    var project = new Project(null, true) { FilePath = path };

                    // The project is made current before Load, so it is already current while
                    // loading.
                    Project.Current = project;
                    project.Load(true);
                    SystemVariables.CacheDirectory = Path.GetDirectoryName(project.Cache);
                    project.ReloadCounters();

                    return project;
                }
            }

            return null;
        }

        /// <summary>
        /// A lock file named after the id in the temp directory keeps two loads of the same project
        /// from overlapping. The method gives up with null if the lock cannot be taken within the
        /// 30000 wait it passes.
        /// </summary>
        protected Project Load(Guid projectId)
        {
            string serviceId = Path.Combine(SystemVariables.TempDir, projectId.ToString());
            serviceId = Path.ChangeExtension(serviceId, "lock");
            if(!FileIO.TryFileLock(serviceId, 30000))
            {
                return null;
            }

            try
            {
                var manager = ManagedProjectServiceFacade.ProjectManagerService.CurrentConfiguration;
                var managedProject = manager.LoadProject(projectId, manager.ManagedProjects);
                if(managedProject == null)
                {
                    Log.TraceInformation("PluginLaucher: Load(), managedProject = null");
                    return null;
                }

                ManagedProjectServiceFacade.SetManagedProject(managedProject);

                // The repository's copy (Projects\<id>, as ExportToService uploads it) brought up
                // to date in the data folder's Projects\<name>.
                string path = Path.Combine(ManagedProjectServiceFacade.LocalService.DownloadProjectFiles(managedProject), "project.ipsx");

                if(File.Exists(path))
                {
                    var project = new Project(null, true) { FilePath = path };
                    Project.Current = project;
                    project.Load(true);
                    // The script steps run only when the project already holds an answer for this
                    // managed project. Scripts are validated only on a positive answer, while
                    // Refactor runs after any recorded answer.
                    if(Project.Current.ScriptAnswered(managedProject.Id.ToString()))
                    {
                        bool response = Project.Current.ScriptResponse(managedProject.Id.ToString());
                        if(response)
                        {
                            Project.Current.ValidateScripts();
                        }

                        Project.Current.Refactor();
                    }
                    project.ReloadCounters();
                    project.UpdateDataContext();
                    // Empties the current scanning context's directory of leftover files before
                    // the project is used.
                    FileIO.TryDeleteDirectory(Node.CurrentScanningContext.DirectoryName, "*.*");
                    SystemVariables.CacheDirectory = Path.GetDirectoryName(project.Cache);
                    Log.TraceInformation("PluginLaucher: Load(), project loaded");
                    return project;
                }
                else
                {
                    Log.TraceInformation("PluginLaucher: Load(), path \"" + path + "\" doesn't exist");
                }
            }
            finally
            {
                // Runs on every exit after the lock is taken, including the null returns, so the
                // lock file never outlives this call.
                FileIO.Delete(serviceId, true);
            }

            return null;
        }

        /// <summary>
        /// Reports an activity status for the node's batch to the service under the current user.
        /// Nothing happens when the node has no matching managed batch.
        /// </summary>
        protected void UpdateBatch(Node node, string activity, ActivityStatus status)
        {
            var managedBatch = GetManagedBatch(node);
            if(managedBatch != null)
            {
                ManagedProjectServiceFacade.UpdateManagedBatch(managedBatch, status, ProjectManager.CurrentUser.Id, "no comment", activity, true);
            }
        }

        #region Capture

        /// <summary>
        /// Polling runs 48 passes with a 2500 ms sleep after each, about two minutes in total.
        /// </summary>
        int capture_retry = 48;
        int capture_timer = 2500;

        /// <summary>
        /// Gathers batches that sit in Validation and are not in process across all polling passes,
        /// then checks each one out synchronously. Returns false for an unknown project or when
        /// nothing was found.
        /// </summary>
        protected bool Download(string name)
        {
            var project = Find(name);
            if(project == null)
            {
                return false;
            }

            IManagedProjectService service = ManagedProjectServiceFacade.CurrentService;

            List<ManagedBatch> batches = new List<ManagedBatch>();
            for(int k = 0; k < capture_retry; ++k)
            {
                foreach(var batch in service.GetBatchCollection(project.Id))
                {
                    if((batch.CurrentActivityName == "Validation") && (batch.CurrentActivityStatus == ActivityStatus.NotInProcess))
                    {
                        // A batch seen in several passes is added only once, matched by Id.
                        bool found = false;
                        foreach (var item in batches)
                        {
                            if(item.Id == batch.Id)
                            {
                                found = true;
                                break;
                            }

                        }
                        if(!found)
                        {
                            batches.Add(batch);
                        }
                    }
                }

                Thread.Sleep(capture_timer);
            }

            if(batches.Count < 1)
            {
                return false;
            }

            foreach(var batch in batches)
            {
                service.BatchCheckOut(project.Id, batch.Id, Node.Master).RunSynchronously();
            }

            return true;
        }

        #endregion

        /// <summary>
        /// Deletes only the first project with that name, then refreshes the snapshot; an unknown
        /// name does nothing.
        /// </summary>
        protected void Delete(string name)
        {
            foreach(var project in _projects)
            {
                if(project.Name == name)
                {
                    ManagedProjectServiceFacade.ProjectDelete(project.Id).RunSynchronously();
                    GetManagedProjects();

                    return;
                }
            }
        }

        /// <summary>
        /// Clears the Watches folder under the app settings directory. Directory.GetFiles requires
        /// that folder to exist.
        /// </summary>
        protected void Cleanup()
        {
            string watch = Path.Combine(SystemVariables.AppSettingsDir, "Watches");
            var files = Directory.GetFiles(watch);
            foreach(string item in files)
            {
                // Tries once to delete the file, ignoring errors, so a file that stays locked
                // is left in place.
                if(File.Exists(item))
                {
                    try
                    {
                        File.Delete(item);
                    }
                    catch
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Extracts a zip into the data folder's Projects directory, where each top-level folder in
        /// the archive becomes a project folder. Every such project is then exported to the service
        /// and the project list is reloaded.
        /// </summary>
        protected void Import(string path)
        {
            List<string> names = new List<string>();
            string repository = Path.Combine(SystemVariables.GetDataDir(), "Projects");

            var zip = ZipStorer.Open(path, FileAccess.Read);
            string prefix = string.Empty;
            string root = string.Empty;

            foreach(var entry in zip.ReadCentralDir())
            {
                // The first path segment of each entry names the project folder. An entry without
                // '/' has no project folder and is skipped.
                var values = entry.FilenameInZip.Split(new[] { '/' }, 2);
                if(values.Length < 2)
                {
                    continue;
                }
                string current = values[0];
                // Only a change of folder creates the directory and records the name. Entries of
                // one folder that appear in several runs are recorded again, which is why names
                // goes through Distinct later.
                if(current != prefix)
                {
                    prefix = current;
                    string name = current;

                    root = Path.Combine(repository, name);
                    if(IsWithin(repository, root))
                    {
                        Directory.CreateDirectory(root);
                        names.Add(name);
                    }
                }

                string target = Path.Combine(root, values[1]);
                // An entry is skipped when its folder or its resolved path leaves the repository.
                // "Alpha/../../x" resolves outside Projects\Alpha, so it is not extracted.
                if(!IsWithin(repository, root) || !IsWithin(root, target))
                {
                    continue;
                }

                zip.ExtractFile(entry, target);
            }

            // The project of each folder seen in the archive is exported to the service.
            foreach(string name in names.Distinct())
            {
                ManagedProjectServiceFacade.ExportToService(ProjectCollection.Instance.Load(Path.Combine(repository, name, "project.ipsx"), true, true));
            }

            GetManagedProjects();
        }

        /// <summary>
        /// Both paths are made absolute and end in exactly one separator before a case-insensitive
        /// prefix test. Without that separator, C:\Data\Projects2 would pass as inside
        /// C:\Data\Projects. A path equal to the base counts as inside.
        /// </summary>
        private static bool IsWithin(string baseDir, string path)
        {
            string basePath = Path.GetFullPath(baseDir).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            string fullPath = Path.GetFullPath(path).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            return fullPath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Runs the flow once over the context's input, stepping until it stops scanning. When
        /// Begin or Prepare fails it returns false at once, without End or FreeContext.
        /// </summary>
        protected bool Capture(ExecutionContext context)
        {
            var flow = context.Flow;

            if(!flow.Begin(context.Output))
            {
                return false;
            }

            if(!flow.Prepare(context.Input, context.Output, context.InsertPoint, context.IsRescanning, context.IsAttaching, context.Operation))
            {
                return false;
            }

            do
            {
                flow.RunOnce();
            } while(flow.IsScanning);

            flow.End();
            flow.FreeContext(false);

            return true;
        }

        /// <summary>
        /// Runs the export flow for one input node with the current project's export directory,
        /// context and document and batch counters loaded into the flow's global variables.
        /// Requires Project.Current. Any exception is swallowed and reported as false.
        /// </summary>
        protected bool Process(ExecutionContext context, DataFlow flow, Node input)
        {
            try
            {
                if(!flow.Begin(context.Output))
                {
                    return false;
                }

                if(!flow.Prepare(input, context.Output, context.InsertPoint, context.IsRescanning, context.IsAttaching, context.Operation))
                {
                    return false;
                }
                flow.Context.Global.Variables["ExportDir"] = Project.Current.ExportDirectory;
                Core.Context = Project.Current;
                flow.Context.Global.ResetFeatureUsage();

                var variables = flow.Context.Global.Variables;
                Project.Current.GetCounters(ItemType.Document, ref variables);
                Project.Current.GetCounters(ItemType.Batch, ref variables);
                do
                {
                    flow.RunOnce();
                } while(flow.IsScanning);

                flow.End();
                flow.FreeContext(false);
                return true;
            }
            catch
            {
            }

            return false;
        }

        /// <summary>
        /// Makes sure the flow starts with an input plugin, inserting an InputStorage plugin for
        /// all image types at position 0 when no Input-category plugin exists. It then switches the
        /// global context to temporary storage and export mode with a fresh shared summary.
        /// </summary>
        protected bool Process(ExecutionContext context)
        {
            DataFlow flow = context.Flow;
            Settings set = flow.FindByCategory("Input");
            if(set == null)
            {
                set = PluginManager.GetFactory("InputStorage").CreateSettings();
                if(set != null)
                {
                    set.SetOption("imageType", "All");
                    flow.InsertPlugin(0, set);
                }
            }

            GlobalContext.TemporaryStorage = true;
            GlobalContext.Instance.IsExporting = true;
            GlobalContext.SharedSummary = new Summary();

            // Each input is marked InProgress, then Terminated or Failed. The first failure stops
            // the loop, so later inputs keep their earlier status.
            foreach(var input in context.Inputs)
            {
                UpdateBatch(input, "Exportation", ActivityStatus.InProgress);
                bool result = Process(context, flow, input);

                if(result == false)
                {
                    UpdateBatch(input, "Exportation", ActivityStatus.Failed);
                    return false;
                }

                UpdateBatch(input, "Exportation", ActivityStatus.Terminated);
            }

            return true;
        }

        #region IApplication

        /// <summary>
        /// Console mode has no dispatcher, window or abort event, so these members report null or
        /// zero.
        /// </summary>
        public Dispatcher Dispatcher
        {
            get { return null; }
        }

        public IntPtr WindowHandle
        {
            get { return IntPtr.Zero; }
        }

        public EventWaitHandle AbortEvent
        {
            get { return null; }
        }

        public IntPtr AbortEventHandle
        {
            get { return IntPtr.Zero; }
        }

        public event AppEventHandler Event;

        /// <summary>
        /// Events with a blank name are dropped. An exception from a handler is stored on the event
        /// instead of propagating, and it stops any handlers that come later in the invocation
        /// list.
        /// </summary>
        public void SendEvent(AppEvent appEvent)
        {
            if(string.IsNullOrWhiteSpace(appEvent.Name))
            {
                return;
            }
            var handler = Event;

            if(handler != null)
            {
                try
                {
                    handler(appEvent);
                }
                catch(Exception ex)
                {
                    appEvent.Exception = ex;
                }
            }
        }

        /// <summary>
        /// Posting is not supported here and does nothing.
        /// </summary>
        public void PostEvent(AppEvent appEvent)
        {
        }

        #endregion

        #region ManagedProjectService

        /// <summary>
        /// Reloads the managed projects and replaces the snapshot with a wrapper for each one. When
        /// the service yields no list, the previous snapshot is kept.
        /// </summary>
        protected void GetManagedProjects()
        {
            var manager = ManagedProjectServiceFacade.ProjectManagerService.CurrentConfiguration;
            manager.LoadManagedProjects(false);
            var managedProjects = manager.ManagedProjects;

            if(managedProjects == null)
            {
                return;
            }

            var projects = new List<ManagedProjectTO>();
            foreach(var item in managedProjects.ToArray())
            {
                projects.Add(new ManagedProjectTO(item, manager));
            }

            _projects = projects.ToArray();
        }

        /// <summary>
        /// Maps a node to its managed batch through the node's batch Guid. Returns null when there
        /// is no selected managed project, no node, no batch or no matching Id.
        /// </summary>
        protected ManagedBatch GetManagedBatch(Node node)
        {
            var managedProject = ManagedProjectServiceFacade.ManagedProject;
            if(managedProject == null)
            {
                return null;
            }

            if(node == null)
            {
                return null;
            }

            var batch = node.GetBatch();
            if(batch == null)
            {
                return null;
            }

            return managedProject.Batches.ToArray().FirstOrDefault(m => m.Id == batch.Guid);
        }

        #endregion

        /// <summary>
        /// Empty hook for derived applications.
        /// </summary>
        protected virtual void OnAddItemEvent(object sender)
        {
        }
    }
}
