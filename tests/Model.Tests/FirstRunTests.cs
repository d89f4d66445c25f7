/*
 * Runs the desktop's first-run install and automatic sign-in once, then checks users, groups,
 * permissions, repository transfers, stored server settings, a managed project's batch round trip,
 * batch export and import, and the output lists against it. Every test shares the one FreshInstall
 * fixture and therefore the same configuration, current user and settings files. Any test that
 * changes shared state puts it back before it ends: the signed-in user, the remembered user, the
 * settings file and the repository file. This matters because xUnit does not fix the order of the
 * tests.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using IPSxCore;
using NorbeTo;
using SydaDor;
using Xunit;

namespace Model.Tests
{
    /// <summary>
    /// A fresh install (empty data and repository folders) started as the desktop's App.Main does:
    /// the first-run install, then LoginDialog.Login()'s automatic sign-in.
    /// </summary>
    public class FreshInstall
    {
        /// <summary>
        /// The initializer runs once, when xUnit builds the class fixture, so every test sees the
        /// install that this one call to Start produced; Login keeps its result for
        /// GuestSignsInAutomatically.
        /// </summary>
        public bool? Login = WpfStandins.Start();
    }

    public class FirstRunTests : IClassFixture<FreshInstall>
    {
        readonly FreshInstall install;

        public FirstRunTests(FreshInstall install)
        {
            this.install = install;
        }

        /// <summary>
        /// A property, not a field, so each use reads whatever configuration the service holds at
        /// that moment, including after SaveConfiguration.
        /// </summary>
        static ProjectManager Configuration => ManagedProjectServiceFacade.ProjectManagerService.CurrentConfiguration;

        [Fact]
        public void GuestSignsInAutomatically()
        {
            Assert.True(install.Login);
            // The automatic sign-in must have left guest as the current user, and guest must carry
            // Administrate for the later tests to edit the configuration.
            Assert.Equal("guest", ProjectManager.CurrentUser.Name);
            Assert.Contains("Administrate", Configuration.GetUserPermissions(ProjectManager.CurrentUser));
        }

        [Fact]
        public void AddedUserSignsInAndWrongPasswordIsRefused()
        {
            var group = Configuration.AddGroup("Scanners", "", new ObservableCollection<Guid>());
            // As PermissionsDialog.EndEdit adds one.
            new Permission("Scan", "", Configuration.Permissions);
            // Alice is put in the supervisors group and in the new Scanners group, by their ids.
            var user = Configuration.AddUser("alice", "", UserStatus.Active, new ObservableCollection<Guid> { Group.SupervisorsId, group.Id });
            // As ChangePasswordDialog.EndEdit sets it.
            user.Password = Crypto.HashPwd("secret");
            ProjectManagerHelper.SaveConfiguration();

            // Reads the access control back from the repository folder, so the assertions check
            // what SaveConfiguration wrote and not the objects in memory.
            var saved = AccessControl.Load(ProjectManager.LocalRepositoryPath);
            Assert.Single(saved.Permissions.ToArray(), p => p.Name == "Scan");
            Assert.Single(saved.Groups.ToArray(), g => g.Name == "Scanners");
            var service = ManagedProjectServiceFacade.LocalService;
            Assert.ThrowsAny<Exception>(() => service.Login("alice", "wrong"));
            Assert.True(service.Login("alice", "secret"));
            Assert.Equal("alice", ProjectManager.CurrentUser.Name);
            // Signs back in as guest, so tests that run afterwards still find guest as the current
            // user.
            Assert.True(service.Login("guest", ""));
        }

        [Fact]
        public void UnknownUserIsRefusedWhenNoUserIsRemembered()
        {
            var remembered = UserSettings.Current.AutoLoggedUser;
            // With no remembered user, the login below cannot fall back to one and has to fail for
            // an unknown name.
            UserSettings.Current.AutoLoggedUser = null;
            try
            {
                Assert.ThrowsAny<Exception>(() => ManagedProjectServiceFacade.LocalService.Login("nobody", ""));
            }
            finally
            {
                // Restored in finally, so a failing assertion does not leave the shared settings
                // changed.
                UserSettings.Current.AutoLoggedUser = remembered;
            }
        }

        [Fact]
        public void RepositoryFilesAreUploadedAndDownloadedOnlyWithASignedInToken()
        {
            var service = ManagedProjectServiceFacade.ProjectManagerService;
            var file = Path.Combine(Configuration.RepositoryPath, "upload.txt");
            // A random Guid is not a signed-in token, so the upload throws and no file may appear.
            Assert.ThrowsAny<Exception>(() => service.Upload(new UploadData(Guid.NewGuid(), "upload.txt", new MemoryStream(new byte[] { 1 }))));
            Assert.False(File.Exists(file));
            service.Upload(new UploadData(ProjectManager.CurrentUser.Id, "upload.txt", new MemoryStream(new byte[] { 1 })));
            Assert.ThrowsAny<Exception>(() => service.Download(new DownloadParameters(Guid.NewGuid(), "upload.txt")));
            // size is 1, the single byte uploaded above.
            Assert.Equal(1, service.Download(new DownloadParameters(ProjectManager.CurrentUser.Id, "upload.txt")).size);
            // Removes the file so the shared repository folder is as the install left it.
            File.Delete(file);
        }

        [Fact]
        public void ServerPasswordIsNotSavedAsTypedAndAnOlderPlainOneIsRead()
        {
            var path = ManagedProjectServiceSettings.ServiceSettingsPath;
            // The raw bytes are kept so the finally block can restore the file exactly.
            var before = File.ReadAllBytes(path);
            var settings = ManagedProjectServiceSettings.Settings;
            try
            {
                settings.CurrentServer = new ManagedProjectServer("localhost", 8080, "Main");
                settings.CurrentServerPassword = "Server-pw1";
                ManagedProjectServiceSettings.Save();
                Assert.DoesNotContain("Server-pw1", File.ReadAllText(path));

                // An older file that holds the password in plain text in a password attribute.
                File.WriteAllText(path, "<ManagedProjectServiceSettings safe=\"true\"><CurrentManagedProjectServer host=\"localhost\" name=\"Main\" port=\"8080\" user=\"alice\" password=\"Server-pw2\" /></ManagedProjectServiceSettings>");
                ManagedProjectServiceSettings.Load();
                // The assertion reads through the reference taken before Load, so it holds only if
                // Load refills that same Settings object.
                Assert.Equal("Server-pw2", settings.CurrentServerPassword);
            }
            finally
            {
                File.WriteAllBytes(path, before);
                // Reloads after the restore, so the shared settings again match the file.
                ManagedProjectServiceSettings.Load();
            }
        }

        [Fact]
        public void PublishedProjectIsListedAndItsBatchCheckedInCheckedOutAndDiscarded()
        {
            // The desktop's Create from the Default template, ExportToService, then LoadManagedProject and OnFinishLoading.
            var template = Path.Combine(WpfStandins.Root, "IPSxRibbon", "Templates", "Default", "project.ipsx");
            new Project((ProjectCollection)null, true) { FilePath = template }.Load(true);
            var project = new Project(ProjectCollection.Instance, true);
            project.LoadFrom(template);
            project.DisplayName = "Managed";
            project.FilePath = Path.Combine(SystemVariables.GetProjectDir(), "Managed", "project.ipsx");
            project.Save(null, null, false);
            // Publishes the saved project to the local service; the returned project's Id is what
            // every later call passes.
            var managed = ManagedProjectServiceFacade.ExportToService(project);
            Assert.Contains(ManagedProjectServiceFacade.LocalService.GetManagedProjectTable(), p => p.Id == managed.Id);
            Assert.Contains(managed.Activities, managed.Children.Cast<object>());
            // OpenProject has to succeed before LoadProject, and the finally block closes the
            // project whatever fails.
            Assert.True(ManagedProjectServiceFacade.OpenProject(managed.Id, managed.Name));
            try
            {
                var load = ManagedProjectServiceFacade.LoadProject();
                // The load task is run on this thread, then EndLoadProject completes it, before
                // its Result is used.
                load.RunSynchronously();
                ManagedProjectServiceFacade.EndLoadProject();
                Project.Current = load.Result;
                Project.Current.Load(true);

                // The desktop's OnCreate (Folder.Create, then FinalizeCreation) and the capture's
                // new batch (its managed batch is created) each advance the batch counter once.
                var counter = Project.Current.BatchCounterValue;
                var variables = new VariableCollection(GlobalContext.Instance.Variables);
                Project.Current.FinalizeCreation(Folder.Create(Node.Master, ItemType.Batch, ref variables).Node);
                var batch = GlobalContext.Instance.NewBatch(null, null, true);
                // Each of the two creations adds one, so a counter of 5 reads 7 here.
                Assert.Equal(counter + 2, Project.Current.BatchCounterValue);
                // As the capture: two page images.
                for (int i = 0; i < 2; i++)
                {
                    var file = Path.Combine(SystemVariables.GetDataDir(), "page" + i + ".png");
                    using (var bitmap = new System.Drawing.Bitmap(20, 30))
                        bitmap.Save(file);
                    // The loop index is passed for each image, 0 and then 1.
                    GlobalContext.Instance.NewImage(file, ImageType.None, false, i, null);
                }

                // DoCheckIn, DoCheckOut and DoDiscard.
                IManagedProjectService service = ManagedProjectServiceFacade.LocalService;
                // The batch is checked in, then its local node is removed, so the check-out has to
                // bring it back from the service.
                service.BatchCheckIn(managed.Id, batch.Guid, batch.Node);
                batch.Node.Remove();
                // The batch must be locked before it can be checked out.
                Assert.True(service.TryLockBatch(service.GetManagedBatch(managed.Id, batch.Guid)));
                service.BatchCheckOut(managed.Id, batch.Guid, Node.Master).RunSynchronously();
                var node = Node.Master.Find(batch.Guid);
                // Both captured pages come back, found by the batch's Guid under Node.Master.
                Assert.Equal(2, node.Descendants().Count(n => n.Type == ItemType.Page));
                service.DiscardBatch(managed.Id, batch.Guid, node);
                node.Remove();
                Assert.Equal(ActivityStatus.Discarded, service.GetManagedBatch(managed.Id, batch.Guid).CurrentActivityStatus);
                // After the discard the batch is Discarded and can be locked again.
                Assert.True(service.CanLockBatch(batch.Guid));
            }
            finally
            {
                ManagedProjectServiceFacade.CloseProject();
            }
        }

        [Fact]
        public void RepositoryTreeHoldsOneDashboard()
        {
            var dashboard = Configuration.Dashboard;
            // Two reads return the same instance, and that instance is among the configuration's
            // children, so the tree holds one dashboard, not a new one per read.
            Assert.Same(dashboard, Configuration.Dashboard);
            Assert.Contains(dashboard, Configuration.Children.Cast<object>());
        }

        [Fact]
        public void ExportedBatchImportsWithItsPages()
        {
            var dir = Path.Combine(Path.GetTempPath(), "firstrun-" + Guid.NewGuid().ToString("N"));
            try
            {
                var batch = new RootFolder("source").Node.Add(new Folder("B1", ItemType.Batch), false);
                batch.Add(new Page("p1"), false);
                batch.Add(new Page("p2"), false);
                Storage.Export(batch, Path.Combine(dir, "batch.ipsx"), true);

                var target = new RootFolder("target").Node;
                // The import goes into a separate root, so finding the batch there by its Id shows
                // that it came from the file and kept both pages.
                Storage.Import(target, Path.Combine(dir, "batch.ipsx"), HardwareMode.InPlace);

                Assert.Equal(2, target.Find(batch.Id).ChildCount);
            }
            finally
            {
                if (Directory.Exists(dir))
                    Directory.Delete(dir, true);
            }
        }

        [Fact]
        public void OutputFormatsAndDestinationsAreListed()
        {
            Assert.Contains(OutputFormat.AllFormats, f => f.Id == "pdf" && f.Settings != null);
            Assert.Contains(OutputFormat.AllFormats, f => f.Id == "xps");
            Assert.Contains(OutputDestination.AllDestinations, d => d.Id == "folder" && d.Settings != null);
        }
    }
}
