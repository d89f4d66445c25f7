/*
 * Covers managed batches moving through a project published to the service. Each test gets a
 * freshly exported, uniquely named project that is opened and loaded as the current managed
 * project, with UserDocuments pointed at a temporary folder. Capture runs the project's scanning
 * flow on two generated images into Node.Master. ForwardToValidation then moves the newest batch
 * on to Validation and reserves it for the current user. From there the tests check the batch in,
 * out and discard it, or export it and mark it passed, reading records back from the local
 * service. SummaryViewTests checks that the summary control's XAML binds only properties that
 * Summary has.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using IPSxCore;
using SydaDor;
using Xunit;

namespace Model.Tests
{
    /// <summary>
    /// Managed batches at Validation, through the desktop's own calls on a published
    /// project: a capture from files, check-in, check-out and discard, an export and its pass.
    /// </summary>
    public class ValidationTests : IClassFixture<FreshInstall>, IDisposable
    {
        /// <summary>
        /// The folder holds the images Capture writes and is also set as UserDocuments. The
        /// constructor creates it, so Dispose can delete it without checking.
        /// </summary>
        readonly string dir = Path.Combine(Path.GetTempPath(), "ipsx-validation-" + Guid.NewGuid().ToString("N"));

        // The desktop's Create from the Default template, ExportToService, then LoadManagedProject.
        public ValidationTests()
        {
            var template = Path.Combine(WpfStandins.Root, "IPSxRibbon", "Templates", "Default", "project.ipsx");
            new Project((ProjectCollection)null, true) { FilePath = template }.Load(true);
            // This project belongs to ProjectCollection.Instance, unlike the template, which is
            // loaded without a collection.
            var project = new Project(ProjectCollection.Instance, true);
            project.LoadFrom(template);
            // The Guid suffix gives each test's project its own name and its own folder under the
            // project directory.
            project.DisplayName = "Validation" + Guid.NewGuid().ToString("N");
            project.FilePath = Path.Combine(SystemVariables.GetProjectDir(), project.DisplayName, "project.ipsx");
            project.Save(null, null, false);
            // OpenProject must succeed before LoadProject is called.
            var managed = ManagedProjectServiceFacade.ExportToService(project);
            Assert.True(ManagedProjectServiceFacade.OpenProject(managed.Id, managed.Name));
            var load = ManagedProjectServiceFacade.LoadProject();
            // The task is run on this thread, so Result is ready without waiting. EndLoadProject
            // then follows, in that order.
            load.RunSynchronously();
            ManagedProjectServiceFacade.EndLoadProject();
            Project.Current = load.Result;
            Project.Current.Load(true);
            Directory.CreateDirectory(dir);
            SystemVariables.UserDocuments = dir;
        }

        public void Dispose()
        {
            // The managed project is closed before Project.Current is cleared.
            ManagedProjectServiceFacade.CloseProject();
            Project.Current = null;
            SystemVariables.UserDocuments = null;
            Directory.Delete(dir, true);
        }

        // Scan(files): Compile, then the scan thread's Execute on the project's scanning flow.
        DataFlow Capture()
        {
            var files = new[] { "page1.png", "page2.png" }.Select(n => Path.Combine(dir, n)).ToArray();
            foreach (var file in files)
                using (var bitmap = new Bitmap(20, 30))
                    bitmap.Save(file);
            // The file list goes into GenerateDataFlow, so the scanning flow's input reads these
            // two images.
            Project.Current.GenerateDataFlow(files);
            var flow = Project.Current.Scanning.First();
            // SharedSummary is static, so a new Summary is set before every run.
            GlobalContext.SharedSummary = new Summary();
            Assert.True(flow.Begin(Node.Master));
            Assert.True(flow.Prepare(null, Node.Master, Node.Master, false, false, ScanOperation.Append));
            // The loop has no pass limit. It ends only when the flow stops scanning.
            do flow.RunOnce(); while (flow.IsScanning);
            flow.End();
            return flow;
        }

        // OnFinishScanning's managed step: the captured batch is forwarded and reserved at Validation.
        static Node ForwardToValidation(out ManagedBatch batch)
        {
            // Every test calls Capture first, so this picks the batch Capture just added under
            // Node.Master.
            var node = Node.Master.Children.Last(n => n.Type == ItemType.Batch);
            var id = node.Id;
            batch = ManagedProjectServiceFacade.ManagedProject.Batches.Single(b => b.Id == id);
            // First the batch is forwarded with "Finish", which moves it on to Validation. Then it
            // is reserved there for the current user, and the assertion confirms the activity.
            ManagedProjectServiceFacade.UpdateManagedBatch(batch, ActivityStatus.Forwarded, ProjectManager.CurrentUser.Id, "Finish", false);
            ManagedProjectServiceFacade.UpdateManagedBatch(batch, ActivityStatus.Reserved, ProjectManager.CurrentUser.Id, "", true);
            Assert.True(batch.CurrentActivity.IsValidation);
            return node;
        }

        // The desktop's update (MainWindow.AutoUpdate): its updater reads the project again, then the batches come from the service.
        static void ReadBatchesAgain()
        {
            // A new local service's configuration reloads the project by id. The batches are then
            // refreshed from the service, so Activities.Current lists the forwarded batch.
            var updater = new ManagedProjectLocalService().ProjectManagerService.CurrentConfiguration;
            updater.LoadProject(ManagedProjectServiceFacade.ManagedProject.Id, updater.ManagedProjects);
            ManagedProjectServiceFacade.ManagedProject.UpdateBatchesFromService();
        }

        [Fact]
        public void CaptureOfTwoFilesCountsItsPages()
        {
            var summary = Capture().Summary;
            Assert.Equal(2, summary.ScannedPages);
            Assert.Equal(2, summary.PageCount);
        }

        [Fact]
        public void BatchAtValidationIsCheckedInCheckedOutAndDiscarded()
        {
            Capture();
            var node = ForwardToValidation(out var batch);
            var project = ManagedProjectServiceFacade.ManagedProject;
            IManagedProjectService service = ManagedProjectServiceFacade.LocalService;

            // DoCheckIn after the desktop's update: the batch is found, uploaded and taken off the desktop.
            ReadBatchesAgain();
            var found = project.Activities.Current.ManagedBatches.Single(b => b.Id == node.Id);
            service.BatchCheckIn(found.ProjectRef.Id, found.Id, node);
            // After check-in the batch is removed from the desktop's tree, as DoCheckIn does.
            node.Remove();
            // DoCheckOut, then DoDiscard.
            Assert.True(service.TryLockBatch(batch));
            service.BatchCheckOut(project.Id, batch.Id, Node.Master).RunSynchronously();
            // Check-out puts the batch back under Node.Master, where it is found by its id.
            node = Node.Master.Find(batch.Id);
            // Both captured pages must come back from the service.
            Assert.Equal(2, node.Descendants().Count(n => n.Type == ItemType.Page));
            // The batches are read again before the discard so that found is the current record.
            ReadBatchesAgain();
            found = project.Activities.Current.ManagedBatches.Single(b => b.Id == node.Id);
            service.DiscardBatch(found.ProjectRef.Id, found.Id, node);
            node.Remove();
            Assert.Equal(ActivityStatus.Discarded, service.GetManagedBatch(project.Id, batch.Id).CurrentActivityStatus);
        }

        [Fact]
        public void ExportedBatchPassesAndItsSummaryCountsItsPages()
        {
            Capture();
            var node = ForwardToValidation(out var batch);
            // A TIFF-to-folder output as the designer adds it; PrivateExport makes the export flow,
            // Process gives it the stored pages and marks the batch in progress at Exportation.
            ((OutputType)Project.Current.OutputTypes.AddOutputType()).Format = OutputFormat.AllFormats.First(f => f.Id == "tif");
            Project.Current.GenerateDataFlowForExportation(Path.GetDirectoryName(Project.Current.FilePath));
            var flow = Project.Current.Exportation.Single();
            var input = PluginManager.GetFactory("InputStorage").CreateSettings();
            input.SetOption("imageType", "All");
            // Inserting at index 0 puts the storage input ahead of everything in the export flow.
            // Its imageType is set to All.
            flow.InsertPlugin(0, input);
            ManagedProjectServiceFacade.UpdateManagedBatch(batch, ActivityStatus.InProgress, ProjectManager.CurrentUser.Id, "", "Exportation", true);

            // Processing, then Execute on the batch.
            GlobalContext.TemporaryStorage = true;
            GlobalContext.SharedSummary = new Summary();
            // Begin gets no root here. The batch node goes to Prepare as its first argument,
            // unlike Capture, which gave Node.Master as both roots.
            Assert.True(flow.Begin((Node)null));
            Assert.True(flow.Prepare(node, null, null, false, false, ScanOperation.Append));
            do flow.RunOnce(); while (flow.IsScanning);
            flow.End();

            Assert.True(node.IsExported && node.Children.All(n => n.IsExported));
            // Two pages are processed and two saved, and two files are created, one per page.
            Assert.Equal(new[] { 2, 2, 2 }, new[] { flow.Summary.ProcessedPages, flow.Summary.SavedPages, flow.Summary.CreatedFiles });
            // OnFinishProcessing's managed step after a clean export.
            ManagedProjectServiceFacade.UpdateManagedBatch(batch, node.IsExported ? ActivityStatus.Pass : ActivityStatus.Waiting, ProjectManager.CurrentUser.Id, "Finish", false);
            var read = ManagedProjectServiceFacade.LocalService.GetManagedBatch(batch.ProjectRef.Id, batch.Id);
            Assert.Equal(ActivityStatus.Pass, read.HistoryLog.Last().Status);
            // The last history entry is Pass while the current activity stays Exportation.
            Assert.True(read.CurrentActivity.IsExportation);
        }
    }

    public class SummaryViewTests
    {
        /// <summary>The summary view's rows bind properties the summary holds.</summary>
        [Fact]
        public void SummaryViewBindsTheSummarysCounts()
        {
            var xaml = File.ReadAllText(Path.Combine(WpfStandins.Root, "IPSxRibbon", "src", "SummaryControl.xaml"));
            // Only bindings of the form "{Binding Summary.Name}" match. For example "{Binding
            // Summary.SavedPages}" yields SavedPages, while a binding with options after the name
            // gives nothing.
            var paths = Regex.Matches(xaml, @"\{Binding Summary\.(\w+)\}").Cast<Match>().Select(m => m.Groups[1].Value).ToList();
            Assert.Contains("SavedPages", paths);
            // GetProperty with a name finds only public properties. Assert.All would pass on an
            // empty list, so the Contains check above ensures at least one binding was found.
            Assert.All(paths, p => Assert.NotNull(typeof(Summary).GetProperty(p)));
        }
    }
}
