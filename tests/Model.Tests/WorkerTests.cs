/*
 * Runs a managed project through unattended processing. Publish builds a project from the Default
 * template with a three-image folder input and a folder output, then exports it. GiveToService
 * hands the project's activities to the service group. The tests then run the console worker in a
 * separate mono process, run one capture pass in this process through reflection, run the service
 * loop against a shell-script worker, and check the names the counters give. Each test gets its
 * own temp folder. Dispose resets the statically held project, context and managed project and
 * deletes that folder, so nothing carries into the next test.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using DraneTia;
using IPSxCore;
using IPSxCore.Expression;
using SydaDor;
using WPFLocalizeExtension.Engine;
using Xunit;
using ExecutionContext = SydaDor.ExecutionContext;

namespace Model.Tests
{
    /// <summary>
    /// Unattended processing of a managed project: the console worker's jobs as the service's
    /// TaskManager starts them, the service loop that starts them, and the names captures give.
    /// </summary>
    public class WorkerTests : IDisposable
    {
        /// <summary>
        /// A fresh folder for each test instance, because xunit makes one instance per test.
        /// Inputs, outputs and worker traces of one test never meet another's.
        /// </summary>
        readonly string dir = Path.Combine(Path.GetTempPath(), "ipsx-worker-" + Guid.NewGuid().ToString("N"));

        public WorkerTests()
        {
            // Start does the program's start only once per run and returns its cached result
            // afterwards, so every constructor may call it.
            WpfStandins.Start();
            Directory.CreateDirectory(dir);
        }

        public void Dispose()
        {
            // The model keeps the open project, the current project and the context statically,
            // and tests run one after another. Each is reset here, or the next test would start
            // with this test's project.
            ManagedProjectServiceFacade.CloseProject();
            Project.Current = null;
            Core.Context = null;
            // Recursive delete, so the inputs, outputs and any worker trace file written under the
            // folder go with it.
            Directory.Delete(dir, true);
        }

        static IManagedProjectService Service => ManagedProjectServiceFacade.LocalService;

        /// <summary>
        /// The desktop's Create from the Default template with a folder input of 3 images and a
        /// folder output, published with ExportToService.
        /// </summary>
        internal static ManagedProject Publish(string dir, string name, Action<Project> edit = null, Func<Project, ManagedProject> export = null)
        {
            // The input is dir/in with three 20×30 PNGs named page0 to page2. A second Publish
            // into the same dir would reuse and overwrite them.
            var input = Directory.CreateDirectory(Path.Combine(dir, "in")).FullName;
            for (int i = 0; i < 3; i++)
                using (var bitmap = new System.Drawing.Bitmap(20, 30))
                    bitmap.Save(Path.Combine(input, "page" + i + ".png"));
            var template = Path.Combine(WpfStandins.Root, "IPSxRibbon", "Templates", "Default", "project.ipsx");
            // A first load of the template with no collection, whose result is dropped, before
            // LoadFrom reads the same template into the project that is saved.
            new Project((ProjectCollection)null, true) { FilePath = template }.Load(true);
            var project = new Project(ProjectCollection.Instance, true);
            project.LoadFrom(template);
            // The GUID suffix makes the display name, and so the project's folder under the
            // projects directory, unique across tests and runs.
            project.DisplayName = name + Guid.NewGuid().ToString("N");
            project.FilePath = Path.Combine(SystemVariables.GetProjectDir(), project.DisplayName, "project.ipsx");
            // A project that saved no input shares the one Folders input (InputType.AllInputTypes):
            // a file list an earlier test gave it would be read instead of the folder.
            ((InputFileSettings)project.InputType.Settings).IncludeFiles = null;
            ((InputFileSettings)project.InputType.Settings).Filepath = new StringExpression("\"" + input + "\"");
            // The added output gets the XML format, and its single copy destination writes to
            // dir/out. Here and for the input, the path is quoted so the expression reads it as a
            // string literal.
            var output = (OutputType)project.OutputTypes.AddOutputType();
            output.Format = output.Formats.First(f => f.Id == "xml");
            ((ConnectorCopyFileSettings)output.Destinations.Single().Settings).Filepath = new StringExpression("\"" + Path.Combine(dir, "out") + "\"");
            // edit runs after these defaults and before Save, so its changes override them and are
            // saved and published with the project.
            edit?.Invoke(project);
            project.Save(null, null, false);
            // Without an export function, the saved project goes through ExportToService and the
            // resulting managed project is returned.
            return (export ?? (p => ManagedProjectServiceFacade.ExportToService(p)))(project);
        }

        /// <summary>As the Manage pane's ProjectViewCustom.SaveProject gives every activity to the service group.</summary>
        internal static void GiveToService(ManagedProject managed)
        {
            // Copies made with AuthorizedGroup set to the service group carry the group refs and
            // execution mode that setting leaves on them. Only those two values are copied back,
            // index by index, so the managed activities keep everything else.
            var copies = managed.Activities.Select(a => new Activity(null, a) { AuthorizedGroup = Group.ServiceGroupId }).ToArray();
            for (int i = 0; i < copies.Length; i++)
            {
                managed.Activities[i].AuthorizedGroupRefs = copies[i].AuthorizedGroupRefs;
                managed.Activities[i].ExecutionMode = copies[i].ExecutionMode;
            }
            // SaveProject runs between a project lock that must succeed and its release. A refused
            // lock fails the test instead of saving without one.
            Assert.True(Service.TryLockProject(managed, true));
            managed.Touch(null);
            ManagedProjectServiceFacade.ProjectManagerService.CurrentConfiguration.SaveProject(managed);
            Assert.True(Service.TryUnlockProject(managed, false));
        }

        /// <summary>IPSxConsole.exe as TaskManager starts it (under Mono, with the WPF stand-ins).</summary>
        static string Worker(string job, params object[] ids)
        {
            // The arguments are -job, the quoted application name, the quoted root directory and
            // the ids, the same order the service-loop test finds in its trace. The ids are passed
            // unquoted.
            var start = new ProcessStartInfo("mono", "\"" + Path.Combine(WpfStandins.Root, "bin", "IPSxConsole.exe") + "\" -" + job + " \"" + SystemVariables.ApplicationName + "\" \"" + SystemVariables.AppRootDir + "\" " + string.Join(" ", ids))
            { UseShellExecute = false, RedirectStandardError = true, RedirectStandardOutput = true };
            start.EnvironmentVariables["MONO_PATH"] = Path.GetDirectoryName(typeof(System.Windows.Media.Imaging.BitmapSource).Assembly.Location);
            start.EnvironmentVariables["MONO_IOMAP"] = "all";
            using (var process = Process.Start(start))
            {
                // Standard output is drained in the background so a full pipe cannot stall the
                // worker while standard error is read to its end.
                process.StandardOutput.ReadToEndAsync();
                var error = process.StandardError.ReadToEnd();
                // The worker gets a five-minute limit. The result is the exit code, a space, then
                // all of standard error; a clean run gives "0 ".
                Assert.True(process.WaitForExit(300000), job + " did not end");
                return process.ExitCode + " " + error;
            }
        }

        /// <summary>
        /// Public and non-public instance members, used to reach the launcher's and service's
        /// private methods and fields.
        /// </summary>
        static readonly BindingFlags Members = BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public;

        /// <summary>
        /// Call takes the first method with this name and argument count whose parameter types each
        /// accept the matching argument (a null accepts any), which separates overloads. If none
        /// matches, First throws InvalidOperationException.
        /// </summary>
        static object Call(object target, string name, params object[] args) =>
            target.GetType().GetMethods(Members).First(m => m.Name == name && m.GetParameters().Length == args.Length
                && m.GetParameters().Zip(args, (p, a) => a == null || p.ParameterType.IsInstanceOfType(a)).All(b => b)).Invoke(target, args);

        [Fact]
        public void AutoCaptureEndsAtTheLicenceRefusal_AnUnknownProjectAtItsLoadError()
        {
            // The worker exits 1 with the localized licence refusal for the capture activity on
            // standard error. Trim drops the line ending so the strings compare.
            var managed = Publish(dir, "Refused");
            Assert.Equal("1 " + string.Format(LocalizeDictionary.GetString("NoValidLicense0"), LocalizeDictionary.GetString("ActivityCapture")), Worker("autocapture", managed.Id).Trim());
            // A random GUID names no project, so the worker exits 1 with the load error instead.
            Assert.Equal("1 " + LocalizeDictionary.GetString("LoadingProjectError"), Worker("autocapture", Guid.NewGuid()).Trim());
        }

        /// <summary>
        /// -autocapture behind its licence check: its scan session and project load, then one
        /// pass of its loop (the node and run events reach the worker).
        /// </summary>
        internal static void CapturePass(ManagedProject managed)
        {
            // The launcher is made in this process through a constructor that may be non-public
            // (the true argument), so the test can drive and observe its pass.
            var launcher = Activator.CreateInstance(System.Type.GetType("IPSxConsole.Launcher, IPSxConsole", true), true);
            // One scanning context is opened before Load and another after data flow generation.
            // Only the second one is stopped at the end.
            Node.NewScanningContext();
            var project = (Project)Call(launcher, "Load", managed.Id);
            // The launcher is registered and the node handler attached only for the pass. Both are
            // undone in finally, so a failing Capture leaves neither attached.
            GlobalContext.Register(launcher);
            project.GenerateDataFlow();
            var session = Node.NewScanningContext();
            EventHandler<NodeEventArgs> onNode = (s, e) => Call(launcher, "OnNodeEvent", s, e);
            Node.NodeEventHandler += onNode;
            try
            {
                // One Capture call on the first scanning flow, with the master node and a closing
                // scan operation. It must return true.
                Assert.True((bool)Call(launcher, "Capture", new ExecutionContext(project.Scanning.First(), null, Node.Master, null, false, false, false, ScanOperation.Closing)));
            }
            finally
            {
                Node.NodeEventHandler -= onNode;
                GlobalContext.Unregister(launcher);
            }
            // The batch the pass keeps in its private _closingBatch is released after the handlers
            // are detached, and only then is the session stopped.
            Call(launcher, "ReleaseBatch", launcher.GetType().GetField("_closingBatch", Members).GetValue(launcher));
            Node.StopScanningContext(session);
        }

        [Fact]
        public void CapturePassChecksInItsBatch_ValidateAndExportAdvanceIt()
        {
            // The output is switched to TIFF, named by document name and image index, so the three
            // pages must give three distinct .tif files.
            var managed = Publish(dir, "Unattended", project =>
            {
                // A TIFF a page, each named by its page.
                var output = (OutputType)project.OutputTypes.Last();
                output.Format = OutputFormat.AllFormats.First(f => f.Id == "tif");
                output.Filename = new StringExpression("Document.Name + \"_\" + Image.Index");
            });
            GiveToService(managed);
            CapturePass(managed);

            // The pass leaves exactly one batch, with three pages under the master node. Its
            // snapshot reads "Capture Completed False 3": activity, status, locked and count.
            var batch = Service.GetBatchSnapshots(managed.Id).Single();
            Assert.Equal(3, Node.Master.Find(batch.Id).Descendants().Count(n => n.Type == ItemType.Page));
            Assert.Equal("Capture Completed False 3", batch.ActivityName + " " + batch.Status + " " + batch.Locked + " " + batch.Count);
            // The service moves a completed batch on; its workers validate and export it, each in a process
            // of its own, which finds the images only where the check-out put them.
            foreach (var (job, activity) in new[] { ("validate", "Validation"), ("export", "Exportation") })
            {
                // Each round puts the batch back in line: lock, set Waiting under the current
                // user, unlock. The worker then runs for the project and batch and must give "0 ".
                var managedBatch = Service.GetManagedBatch(managed.Id, batch.Id);
                Assert.True(Service.TryLockBatch(managedBatch));
                Service.UpdateManagedBatch(managedBatch, ActivityStatus.Waiting, ProjectManager.CurrentUser.Id, "", true);
                Service.TryUnlockBatch(managedBatch, false);
                Assert.Equal("0 ", Worker(job, managed.Id, batch.Id));
                batch = Service.GetBatchSnapshots(managed.Id).Single();
                Assert.Equal(activity + " Completed False", batch.ActivityName + " " + batch.Status + " " + batch.Locked);
            }
            // The TIFFs are counted only after export, one per page, anywhere below dir/out.
            Assert.Equal(3, Directory.GetFiles(Path.Combine(dir, "out"), "*.tif", SearchOption.AllDirectories).Length);
        }

        [Fact]
        public void ActivitiesGivenToTheServiceReadBackAutoAndItsLoopStartsTheirWorker()
        {
            var managed = Publish(dir, "Service");
            GiveToService(managed);
            // The project is read back into a fresh collection, so the assertion sees what
            // SaveProject stored rather than the object in memory.
            var read = ManagedProjectServiceFacade.ProjectManagerService.CurrentConfiguration.LoadProject(managed.Id, new ManagedProjectCollection());
            Assert.True(read.Capture.IsAutomatic);
            Assert.True(Service.CanLockProject(managed.Id, true));

            // The service loop (Run), its TaskManager starting a stand-in of the worker that notes its arguments.
            var started = Path.Combine(dir, "started");
            var worker = Path.Combine(dir, "worker");
            File.WriteAllText(worker, "#!/bin/sh\necho \"$@\" >> '" + started + "'\n");
            Process.Start("chmod", "+x \"" + worker + "\"").WaitForExit();
            // ConsolePath is static, so the real value is kept here and restored in finally.
            var consolePath = TaskManager.ConsolePath;
            TaskManager.ConsolePath = worker;
            // The service is built without its usual start, so its local service, task manager,
            // main process and tracker map are set by reflection. Each field is looked up on the
            // class first and then on its base class.
            var service = new IPSxService.BatchService();
            foreach (var (name, value) in new (string, object)[] { ("localService", ManagedProjectServiceFacade.LocalService), ("taskManager", new TaskManager()),
                ("mainProcess", Process.GetCurrentProcess()), ("_projectTrackers", new System.Collections.Generic.Dictionary<Guid, ProjectTracker>()) })
                (typeof(IPSxService.BatchService).GetField(name, Members) ?? typeof(IPSxService.BatchService).BaseType.GetField(name, Members)).SetValue(service, value);
            // Run is the service loop on its own thread. The poll below waits at most 600 × 100 ms
            // = 60 s for the project's id to appear in the trace.
            var loop = new Thread(() => Call(service, "Run"));
            loop.Start();
            try
            {
                for (int i = 0; i < 600 && !(File.Exists(started) && File.ReadAllText(started).Contains(managed.Id.ToString())); i++)
                    Thread.Sleep(100);
            }
            finally
            {
                ((AutoResetEvent)typeof(IPSxService.BatchService).GetField("doJob", Members).GetValue(service)).Set();
                // Setting doJob releases the loop if it is waiting on that event. The thread then
                // gets 10 s to end, and Join's result is not checked.
                loop.Join(10000);
                TaskManager.ConsolePath = consolePath;
            }
            // The shell's echo drops the quotes, so the trace shows the arguments separated by
            // single spaces.
            Assert.Contains("-autocapture " + SystemVariables.ApplicationName + " " + SystemVariables.AppRootDir + " " + managed.Id, File.ReadAllText(started));
        }

        [Fact]
        public void CapturedBatchesAndDocumentsTakeTheCountsOfTheirCounters()
        {
            // Both definitions are made defaults, so the batch and documents the capture creates
            // take these naming expressions.
            var managed = Publish(dir, "Naming", project =>
            {
                // As the naming pages build the rules.
                Project.Current = project;
                var letters = (BatchDefinition)IPSxDesigner.DesignerHelper.Add(project.Batches);
                letters.DisplayName = "Letters";
                letters.IsDefault = true;
                letters.IndexingType.Naming = new StringExpression("\"Scan\" + \"_\" + Batch.Counter");
                var invoice = (DocumentDefinition)IPSxDesigner.DesignerHelper.Add(project.Documents);
                invoice.DisplayName = "Invoice";
                invoice.IsDefault = true;
                invoice.IndexingType.Naming = new StringExpression("Document.Type + \"_\" + Document.Counter");
            });
            // The project is opened, loaded and ended through the facade. LoadProject gives an
            // unstarted task that runs here on this thread.
            Assert.True(ManagedProjectServiceFacade.OpenProject(managed.Id, managed.Name));
            var load = ManagedProjectServiceFacade.LoadProject();
            load.RunSynchronously();
            ManagedProjectServiceFacade.EndLoadProject();
            Project.Current = load.Result;
            Project.Current.Load(true);
            // With a counter of 5, the batches are named Scan_6 and Scan_7, while the document
            // counter starts from 1 in each batch: Scan_6: Invoice_1 Invoice_2, Scan_7: Invoice_1.
            var counter = Project.Current.BatchCounterValue;

            // As a capture: a batch of two documents, then a batch of one (the document counter resets).
            var run = GlobalContext.Instance;
            var first = run.NewBatch();
            run.NewDocument();
            run.NewDocument();
            var second = run.NewBatch();
            run.NewDocument();
            Assert.Equal("Scan_" + (counter + 1) + ": Invoice_1 Invoice_2, Scan_" + (counter + 2) + ": Invoice_1",
                string.Join(", ", new[] { first, second }.Select(b => b.Name + ": " + string.Join(" ", b.Node.Children.Select(d => d.Name)))));
        }
    }
}
