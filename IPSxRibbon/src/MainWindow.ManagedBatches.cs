/*
 * Manages managed batches and projects for the main window: checking batches out of a managed
 * project service into the shared root node tree, checking them back in, discarding and deleting
 * them, and loading, saving, renaming and cloning projects, plus a browse history. The batch
 * operations share one pattern. Each shows progress and stops data updates, then runs its work in
 * a Task. In the task's finally block, root is saved to the project cache and updates restart; on
 * success the window navigates to the resulting node through the dispatcher. A faulted task
 * reaches EndTask through a continuation, which rethrows on the UI thread.
 */
namespace IPSxRibbon
{
    using IPSx.Api;
    using RenvaVel;
    using IPSxCore;
    using IPSxCore.Exceptions;
    using IPSxCore.Expression;
    using IPSxDesigner;
    using NorbeTo;
    using DraneTia;
    using SydaDor;
    using System.Windows.Controls.Ribbon;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.IO;
    using System.Linq;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using System.Text;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Automation;
    using System.Windows.Automation.Peers;
    using System.Windows.Controls;
    using System.Windows.Input;
    using WPFLocalizeExtension.Engine;
#pragma warning disable 1591, 612, 618, 114, 108

    public partial class MainWindow : RibbonWindow, IProgressListener, IApplication, IEventListener, INotifyPropertyChanged, IHierarchicalDataClipBoardHost, IException
    {
        /// <summary>
        /// Downloads one batch into root and returns its node, or null when the node cannot be
        /// found afterwards. When the node has fields, a copy is sent as an "OnDownload" event.
        /// Values on that copy are then written back into the batch fields with matching names, so
        /// event handlers can change the downloaded data.
        /// </summary>
        private Node BatchCheckOut(IManagedProjectService service, ManagedBatch batch)
        {
            Guid id = batch.ProjectRef.Id;
            string name = batch.ProjectRef.Name;
            // RunSynchronously blocks until the batch is merged into root, so the Find on the next
            // line can see the new node.
            service.BatchCheckOut(id, batch.Id, root).RunSynchronously();
            Node node = root.Find(batch.Id);

            if (node == null)
                return null;

            ItemWithFields itemWithFields = node.GetItemWithFields();
            if (itemWithFields != null && itemWithFields.Fields.Any())
            {
                IPSxNode ipsxNode = new IPSxNode(0, batch.Id, batch.Name, itemWithFields.Kind);

                foreach (var field in itemWithFields.Fields)
                    ipsxNode.Fields.Add(new IPSxField(field.Name, field.Value));

                // The extra "CurrentUser" field also takes part in the write-back loop, so a batch
                // field with that name (matched without regard to case) receives the user's name.
                if (ProjectManager.CurrentUser != null)
                    ipsxNode.Fields.Add(new IPSxField("CurrentUser", ProjectManager.CurrentUser.Name));

                GlobalContext.SendEvent("OnDownload", ipsxNode);

                foreach (IPSxField ipsxField in ipsxNode.Fields)
                {
                    // Null values are skipped, so a handler cannot clear a field by setting it to
                    // null.
                    if (ipsxField.Value == null)
                        continue;

                    Field batchField = itemWithFields.Fields.FirstOrDefault(
                        (Field f) => string.Equals(f.Name, ipsxField.Label, StringComparison.InvariantCultureIgnoreCase));

                    if (batchField != null)
                    {
                        // A DateTime goes through the field's culture only for date, time and
                        // datetime fields; a DateTime aimed at a text field falls to the plain
                        // ToString below.
                        if (ipsxField.Value is DateTime && (batchField.Descriptor.Type.BaseType == BaseType.Datetime ||
                            batchField.Descriptor.Type.BaseType == BaseType.Date ||
                            batchField.Descriptor.Type.BaseType == BaseType.Time))
                        {
                            batchField.Value = ((DateTime)ipsxField.Value).ToString(batchField.Descriptor.Culture.Info);
                        }
                        else if (ipsxField.Value is double && (
                            batchField.Descriptor.Type.BaseType == BaseType.Decimal ||
                            batchField.Descriptor.Type.BaseType == BaseType.Money ||
                            batchField.Descriptor.Type.BaseType == BaseType.Percent ||
                            batchField.Descriptor.Type.BaseType == BaseType.Integer ||
                            batchField.Descriptor.Type.BaseType == BaseType.Integer64))
                        {
                            // Doubles are formatted, not rounded, even for Integer fields: 3.5
                            // becomes "3.5", or "3,5" under a culture that uses a decimal comma.
                            batchField.Value = ((double)ipsxField.Value).ToString(batchField.Descriptor.Culture.Info);
                        }
                        else
                        {
                            batchField.Value = ipsxField.Value.ToString();
                        }
                    }
                }
            }

            // The checkout is logged whether or not the node had fields.
            service.Log("CheckOut", name, batch.Name, batch.CurrentActivityLocalizedName, batch.CurrentActivityStatusDisplayName);

            return node;
        }

        /// <summary>
        /// Opens a batch picked by the user and loads its project when that project is not already
        /// open. A checked-in batch is locked and downloaded in a background task. A batch that is
        /// already out of the same project only closes the batch view. Every failure after the lock
        /// unlocks the batch again.
        /// </summary>
        private void OpenAndImport(ManagedBatch batch)
        {
            if (batch == null)
                return;

            IManagedProjectService service = ManagedProjectServiceFacade.LocalService;
            service.InitCancel();
            Guid id = batch.ProjectRef.Id;
            string name = batch.ProjectRef.Name;
            var project = ManagedProjectServiceFacade.ManagedProject;
            // loadProject stays true when no managed project is open; otherwise it is true only
            // for a different project id.
            bool loadProject = true;

            if (project != null)
                loadProject = id != project.Id;

            // Only a checked-in batch needs downloading; a batch that is already checked out is
            // just opened.
            bool checkoutBatch = batch.CheckedIn;

            // A failed lock throws before any window or project state is changed.
            if (checkoutBatch && !service.TryLockBatch(batch))
                throw new Exception(string.Format(LocalizeDictionary.GetString("UnableLockBatch"), batch.Name));

            // An in-progress validation activity is marked Cancelled, with the current user and a
            // localized reason, before the batch is taken.
            if (batch.CurrentActivityStatus == ActivityStatus.InProgress && batch.CurrentActivity.IsValidation)
                service.UpdateManagedBatch(batch, ActivityStatus.Cancelled, ProjectManager.CurrentUser.Id, LocalizeDictionary.GetString("UserCancelled"));

            if (loadProject)
            {
                // Only the project's identity is opened here; its data is loaded later inside the
                // task, by LoadProject.
                CloseProject(true);
                ManagedProjectServiceFacade.OpenProject(id, name);
            }
            else
            {
                CloseApplicationMenu();

                // Same project and batch already out: nothing is downloaded, no progress is shown
                // and nothing is navigated to.
                if (!checkoutBatch)
                {
                    BatchViewCustomItemMainApp.CloseWindow();
                    return;
                }
            }

            ShowOpeningProgress();
            StopDataUpdate(false);

            var globalTask = new Task(() =>
            {
                Node batchNode = null;

                try
                {
                    if (loadProject)
                    {
                        IsLoadingProject = true;
                        var getProjectTask = ManagedProjectServiceFacade.LoadProject();
                        getProjectTask.RunSynchronously();
                        ManagedProjectServiceFacade.EndLoadProject();
                        // A null result means the project did not load. The lock is released and
                        // the project list reopens; the return still runs the finally block below.
                        if (getProjectTask.Result == null)
                        {
                            if (checkoutBatch)
                                service.TryUnlockBatch(batch);
                            MenuOpenProjects(true);
                            return;
                        }
                        OnFinishLoading(getProjectTask.Result);
                    }

                    if (checkoutBatch == true)
                    {
                        // The progress window is queued to the dispatcher, with
                        // CancelBatchCheckout as its cancel action, while the download goes ahead
                        // on this task.
                        Dispatcher.BeginInvoke(new Action(() => IdrsProgressWindow.Show(LocalizeDictionary.GetString("Downloading"), LocalizeDictionary.GetString("Preparing"),
                        ManagedProjectServiceFacade.CancelBatchCheckout)));

                        batchNode = BatchCheckOut(service, batch);

                        if (batchNode == null)
                        {
                            service.TryUnlockBatch(batch);
                            return;
                        }
                    }
                }
                catch (Exception)
                {
                    // Unlocks and rethrows, so the task faults and the EndTask continuation
                    // reports the error.
                    if (batch != null)
                        service.TryUnlockBatch(batch);

                    throw;
                }
                finally
                {
                    // Runs on success, on failure and on each early return, so root is persisted
                    // and data updates always restart.
                    Storage.Save(root, Project.Current.Cache);

                    BatchViewCustomItemMainApp.CloseWindow();
                    IsLoadingProject = false;
                    HideModalProgress();
                    StartDataUpdate();
                }

                if (batchNode != null)
                {
                    // Invoke waits for the navigation on the UI thread, so it happens after the
                    // cleanup in finally.
                    Dispatcher.Invoke(new Action(() =>
                    {
                        Goto(batchNode);
                        Focus();
                        CommandManager.InvalidateRequerySuggested();
                    }));
                }
            });

            // NotOnRanToCompletion together with NotOnCanceled leaves only the Faulted state, so
            // EndTask runs only when the task threw.
            globalTask.ContinueWith(EndTask, TaskContinuationOptions.AttachedToParent | TaskContinuationOptions.NotOnRanToCompletion | TaskContinuationOptions.NotOnCanceled);
            globalTask.Start();
        }

        /// <summary>
        /// The checkout dialog opens only while the file menu is closed; DoCheckOut receives the
        /// batches chosen in it.
        /// </summary>
        private void OnCheckOut(object sender, ExecutedRoutedEventArgs e)
        {
            if (!isFileMenuOpened)
                BatchCheckOutControl.ShowDialog(DoCheckOut);
        }

        /// <summary>
        /// Checks out several batches in ascending LastMod order. Each batch is locked, its
        /// in-progress validation is cancelled, and then it is downloaded. Only the node from the
        /// last batch is navigated to, so if that batch yields null nothing is shown, even when
        /// earlier ones succeeded.
        /// </summary>
        private void DoCheckOut(ManagedBatch[] batches)
        {
            var orderedBatches = batches.OrderBy(b => b.LastMod).ToArray();
            var project = ManagedProjectServiceFacade.ManagedProject;
            IManagedProjectService service = ManagedProjectServiceFacade.LocalService;
            service.InitCancel();
            IdrsProgressWindow.Show(LocalizeDictionary.GetString("Downloading"), LocalizeDictionary.GetString("Preparing"), ManagedProjectServiceFacade.CancelBatchCheckout);
            ShowModalProgress();
            StopDataUpdate(false);

            var globalTask = new Task(() =>
            {
                Node batchNode = null;
                ManagedBatch currentBatch = null;

                try
                {
                    int done = 0;
                    int count = orderedBatches.Length;
                    // A single batch resets the progress with 0 rather than 1; counts above one
                    // are passed as they are.
                    IdrsProgressWindow.Instance.Reset(count > 1 ? count : 0);

                    foreach (ManagedBatch batch in orderedBatches)
                    {
                        currentBatch = batch;

                        // If a lock fails, the UserException stops the loop. The catch below
                        // unlocks only the batch in hand, and batches already downloaded stay
                        // checked out.
                        if (!service.TryLockBatch(batch))
                            throw new UserException(LocalizeDictionary.GetString("LockBatchError"));

                        if (batch.CurrentActivityStatus == ActivityStatus.InProgress && batch.CurrentActivity.IsValidation)
                            service.UpdateManagedBatch(batch, ActivityStatus.Cancelled, ProjectManager.CurrentUser.Id, LocalizeDictionary.GetString("UserCancelled"));

                        // Progress shows how many batches were finished before this one. For 3
                        // batches the values are 0, 1 and 2, then 3 after the loop.
                        IdrsProgressWindow.Instance.Set(done++);
                        IdrsProgressWindow.Instance.SetMessage(batch.DisplayName);
                        batchNode = BatchCheckOut(service, batch);
                    }

                    IdrsProgressWindow.Instance.Set(done);
                }
                catch (Exception)
                {
                    if (currentBatch != null)
                        service.TryUnlockBatch(currentBatch);
                    throw;
                }
                finally
                {
                    Storage.Save(root, Project.Current.Cache);
                    HideModalProgress();
                    StartDataUpdate();
                }

                if (batchNode != null)
                {
                    Dispatcher.Invoke(new Action(() =>
                    {
                        Goto(batchNode);
                        Focus();
                        CommandManager.InvalidateRequerySuggested();
                    }));
                }
            });

            globalTask.ContinueWith(EndTask, TaskContinuationOptions.AttachedToParent | TaskContinuationOptions.NotOnRanToCompletion | TaskContinuationOptions.NotOnCanceled);
            globalTask.Start();
        }

        /// <summary>
        /// Returns nodes to the service in ascending order of each tuple's long value. The bool
        /// picks between uploading the node and discarding local changes. Either way the node
        /// leaves root, and the finally block saves the tree without it.
        /// </summary>
        private void DoCheckIn(Tuple<Node, bool, long>[] items)
        {
            var orderedItems = items.OrderBy(i => i.Item3).ToArray();
            var project = ManagedProjectServiceFacade.ManagedProject;
            IManagedProjectService service = ManagedProjectServiceFacade.LocalService;
            service.InitCancel();
            IdrsProgressWindow.Show(LocalizeDictionary.GetString("Uploading"), LocalizeDictionary.GetString("Preparing"), ManagedProjectServiceFacade.CancelBatchCheckIn);
            ShowModalProgress();
            StopDataUpdate(false);

            var globalTask = new Task(() =>
            {
                ManagedBatch currentBatch = null;

                try
                {
                    int done = 0;
                    int count = orderedItems.Length;
                    IdrsProgressWindow.Instance.Reset(count > 1 ? count : 0);

                    foreach (var item in orderedItems)
                    {
                        Node node = item.Item1;
                        bool discardChanges = item.Item2;
                        // Nodes are matched to managed batches of the current activity by id.
                        // Unmatched nodes are skipped without touching progress or the tree.
                        var managedBatch = project.Activities.Current.ManagedBatches.FirstOrDefault(
                            (b) => b.Id == node.Id);
                        // Assigned before the null check; the catch only unlocks when a batch was
                        // found.
                        currentBatch = managedBatch;

                        if (managedBatch == null)
                            continue;
                        IdrsProgressWindow.Instance.Set(done++);
                        IdrsProgressWindow.Instance.SetMessage(managedBatch.DisplayName);
                        if (discardChanges)
                        {
                            // Discarding re-downloads the service's copy into the same node
                            // instead of uploading it.
                            service.BatchCheckOut(managedBatch.ProjectRef.Id, managedBatch.Id,
                                node).RunSynchronously();
                        }
                        else
                        {
                            service.BatchCheckIn(managedBatch.ProjectRef.Id, managedBatch.Id,
                                node);
                        }

                        // The node is removed only after its upload or reload returns; if one
                        // throws, that node stays in root.
                        node.Remove();
                    }

                    IdrsProgressWindow.Instance.Set(done);

                }
                catch (Exception)
                {
                    if (currentBatch != null)
                        service.TryUnlockBatch(currentBatch);

                    throw;
                }
                finally
                {
                    Storage.Save(root, Project.Current.Cache);
                    HideModalProgress();
                    StartDataUpdate();
                }
            });

            globalTask.ContinueWith(EndTask, TaskContinuationOptions.AttachedToParent | TaskContinuationOptions.NotOnRanToCompletion | TaskContinuationOptions.NotOnCanceled);
            globalTask.Start();
        }

        /// <summary>
        /// Discards local work for each node, in ascending order of the tuple's long value. It uses
        /// the batch check-in cancel action and the same skip, unlock and save rules as DoCheckIn.
        /// Here progress is reported after each discard rather than before it.
        /// </summary>
        private void DoDiscard(Tuple<Node, long>[] items)
        {
            var orderedItems = items.OrderBy(i => i.Item2).ToArray();
            var project = ManagedProjectServiceFacade.ManagedProject;
            IManagedProjectService service = ManagedProjectServiceFacade.LocalService;
            service.InitCancel();
            IdrsProgressWindow.Show(LocalizeDictionary.GetString("Discard"), LocalizeDictionary.GetString("Preparing"), ManagedProjectServiceFacade.CancelBatchCheckIn);
            ShowModalProgress();
            StopDataUpdate(false);

            var globalTask = new Task(() =>
            {
                ManagedBatch currentBatch = null;

                try
                {
                    int done = 0;
                    int count = orderedItems.Length;
                    IdrsProgressWindow.Instance.Reset(count > 1 ? count : 0);

                    foreach (var item in orderedItems)
                    {
                        Node node = item.Item1;
                        var managedBatch = project.Activities.Current.ManagedBatches.FirstOrDefault(
                            (b) => b.Id == node.Id);
                        currentBatch = managedBatch;

                        if (managedBatch == null)
                            continue;

                        // DiscardBatch comes before the progress update, so a throw here leaves
                        // the counter at the previous batch.
                        service.DiscardBatch(managedBatch.ProjectRef.Id, managedBatch.Id, node);

                        IdrsProgressWindow.Instance.Set(done++);
                        IdrsProgressWindow.Instance.SetMessage(managedBatch.DisplayName);
                        node.Remove();
                    }

                    IdrsProgressWindow.Instance.Set(done);
                }
                catch (Exception)
                {
                    if (currentBatch != null)
                        service.TryUnlockBatch(currentBatch);

                    throw;
                }
                finally
                {
                    Storage.Save(root, Project.Current.Cache);
                    HideModalProgress();
                    StartDataUpdate();
                }
            });

            globalTask.ContinueWith(EndTask, TaskContinuationOptions.AttachedToParent | TaskContinuationOptions.NotOnRanToCompletion | TaskContinuationOptions.NotOnCanceled);
            globalTask.Start();
        }

        /// <summary>
        /// Deletes a managed batch both locally and on the service, then selects a neighbour. The
        /// replacement is the next sibling, else the previous one, else the real parent. The local
        /// node is deleted even when the service lock fails; the service delete runs only with the
        /// lock.
        /// </summary>
        private void OnDeleteBatch(ManagedBatch managedBatch)
        {
            if (managedBatch == null)
                return;

            IManagedProjectService service = ManagedProjectServiceFacade.LocalService;
            Node nextNode = null;
            Node node = root.Find(managedBatch.Id);

            if (node != null)
            {
                nextNode = node.GetNextSibling() ?? node.GetPrevSibling() ?? node.RealParent;
                // isDeleting is true only for the length of the Delete call.
                isDeleting = true;
                Delete(true, true, false, new[] { node });
                isDeleting = false;
            }

            if (service.TryLockBatch(managedBatch))
                service.DeleteManagedBatch(managedBatch.Id).RunSynchronously();

            if (nextNode != null)
                Show(nextNode, true, true, false, true);
        }

        /// <summary>
        /// Acts on command-line options that ask for a scan, and returns at once otherwise. It
        /// optionally creates a batch or document first. When a folder is given, the current input
        /// type is replaced by a non-interactive file input for the scan, and the previous input
        /// type is put back afterwards.
        /// </summary>
        private void CreateAndScan()
        {
            if (cmdOptions == null || !cmdOptions.Scan)
                return;

            // Calls from other threads are re-queued onto the dispatcher and return at once, so
            // the body always runs on the UI thread.
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.BeginInvoke(new Action(CreateAndScan));
                return;
            }

            if (cmdOptions.NewBatch)
                OnCreate(ItemType.Batch, true);
            else if (cmdOptions.NewDocument)
                OnCreate(ItemType.Document, true);

            SydaDor.InputType inputType = Project.Current.InputType;

            if (!string.IsNullOrEmpty(cmdOptions.FromFolder))
            {
                Project.Current.InputType = new SydaDor.InputType("InputFile", "IRIScanPro5InputFile", "IRIScanPro5InputFile");
                var settings = Project.Current.InputType.Settings as DraneTia.InputFileSettings;
                // Imported files are deleted after reading and taken in last-modified order, with
                // no user interaction.
                settings.DeleteAfter = true;
                settings.IsInteractive = false;
                settings.Sorting = DraneTia.SortMode.LastModified;
                // The folder path is wrapped in double quotes to form a quoted literal in the path
                // expression.
                settings.Filepath.Expression = "\"" + cmdOptions.FromFolder + "\"";
            }

            Scan();
            cmdOptions.Clear();
            Project.Current.InputType = inputType;
        }

        /// <summary>
        /// Opens and loads a managed project, reopening the project list when OpenProject fails.
        /// Two continuations share the load task: the first runs only on success and the second
        /// only on a fault. Whichever one does not run ends cancelled.
        /// </summary>
        private async void LoadManagedProject(Guid projectId, string projectName)
        {
            if (!ManagedProjectServiceFacade.OpenProject(projectId, projectName))
            {
                MenuOpenProjects(true);
                return;
            }

            ManagedProjectServiceFacade.InitCancel();
            IsLoadingProject = true;
            ShowOpeningProgress();
            var getProjectTask = ManagedProjectServiceFacade.LoadProject();

            var tContinued = getProjectTask.ContinueWith((t) =>
            {
                ManagedProjectServiceFacade.EndLoadProject();
                if (t.Result == null)
                {
                    MenuOpenProjects(true);
                    IsLoadingProject = false;
                    HideModalProgress();
                    // A null project is turned into an error thrown through Dispatcher.Invoke,
                    // after the loading state and progress have been reset.
                    Application.Current.Dispatcher.Invoke(new Action(() => throw new Exception(LocalizeDictionary.GetString("LoadingProjectError"))));
                }
                OnFinishLoading(t.Result);
                IsLoadingProject = false;
                HideModalProgress();
                // After a successful load, any pending command-line scan runs; CreateAndScan moves
                // itself to the UI thread.
                CreateAndScan();
            }, TaskContinuationOptions.AttachedToParent | TaskContinuationOptions.NotOnFaulted | TaskContinuationOptions.NotOnCanceled);


            var tFaulted = getProjectTask.ContinueWith((t) =>
            {
                EndTask(t);
                IsLoadingProject = false;
                HideModalProgress();
            }, TaskContinuationOptions.AttachedToParent | TaskContinuationOptions.NotOnRanToCompletion | TaskContinuationOptions.NotOnCanceled);

            getProjectTask.Start();
            // Awaiting a faulted task, or a continuation that was cancelled because it did not
            // apply, throws. The empty catches absorb that, and the real error is reported by
            // EndTask.
            try
            {
                await getProjectTask;
                await tContinued;
            }
            catch (Exception)
            {
            }

            try
            {
                await getProjectTask;
                await tFaulted;
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Returns false without deleting when the project cannot be locked; otherwise deletes it
        /// synchronously while data updates are stopped.
        /// </summary>
        private bool DeleteManagedProject(Guid projectId, string projectName)
        {
            if (!ManagedProjectServiceFacade.LockProject(projectId, projectName))
                return false;

            StopDataUpdate(false);
            ManagedProjectServiceFacade.ProjectDeleteSync(projectId);
            StartDataUpdate();

            return true;
        }

        /// <summary>
        /// Saves a project locally and then exports it to the managed service. For a shared managed
        /// project, a fresh copy is loaded from the same file and only the edited input types are
        /// carried into it. For an unshared one, the managed activities are cloned into the project
        /// first. "scanConfigure" is sent true here and set false again by the export overload.
        /// </summary>
        private void SaveProject(SydaDor.Project project)
        {
            if (project == null)
                return;

            GlobalContext.SendEvent("scanConfigure", true);
            var currentManaged = ManagedProjectServiceFacade.ManagedProject;

            if (currentManaged != null)
            {
                if (currentManaged.ShareProject)
                {
                    // The null is cast to ProjectCollection so the compiler picks that constructor
                    // overload.
                    Project currentProject = new Project((ProjectCollection)null, true) { FilePath = project.FilePath };
                    currentProject.Load(true);
                    currentProject.InputTypes.Clear();

                    foreach (SydaDor.InputType type in project.InputTypes)
                        currentProject.InputTypes.Add(type);

                    currentProject.InputType = project.InputType;
                    project = currentProject;
                }
                else
                {
                    project.Activities = currentManaged.Activities.Clone(null);
                }
            }

            this.EndEdit();
            project.Save(null, null, true);
            Storage.Save(root, project.Cache);
            UndoManager.Clear();
            SaveProject(project, currentManaged, false);
        }

        /// <summary>
        /// Exports a project to the managed service on a background task, optionally deleting the
        /// local copy and reloading the exported project. _isSaving makes a call that arrives
        /// during a save return at once. The finally block clears the flag, closes progress,
        /// restarts updates and sends "scanConfigure" false.
        /// </summary>
        private async void SaveProject(SydaDor.Project project, ManagedProject managedProject, bool deleteReload)
        {
            if (_isSaving)
                return;
            _isSaving = true;
            CancellationTokenSource tokenSource = new CancellationTokenSource();
            IdrsProgressWindow.Show(LocalizeDictionary.GetString("Save"), LocalizeDictionary.GetString("Saving"), () => tokenSource.Cancel());
            var saveTask = new Task(() =>
            {
                try
                {
                    StopDataUpdate(true);
                    var exportedProject = ManagedProjectServiceFacade.ExportToService(project, managedProject);

                    if (deleteReload)
                        OnDeleteProject(project.DisplayName, true);

                    if (deleteReload && exportedProject != null)
                        LoadManagedProject(exportedProject.Id, exportedProject.Name);
                }
                finally
                {
                    _isSaving = false;
                    IdrsProgressWindow.Close();
                    StartDataUpdate();
                    GlobalContext.SendEvent("scanConfigure", false);
                }
            });
            var tContinued = saveTask.ContinueWith((t) => { EndTask(t); return t; }, TaskContinuationOptions.AttachedToParent | TaskContinuationOptions.NotOnRanToCompletion | TaskContinuationOptions.NotOnCanceled);
            saveTask.Start();

            // As in LoadManagedProject, the awaits only wait; exceptions from the task or the
            // cancelled continuation are absorbed, and faults are reported by EndTask.
            try
            {
                await saveTask;
                await tContinued;
            }
            catch (Exception)
            {
            }
        }

        private void RenameProject(string id)
        {
            if (string.IsNullOrEmpty(id))
                return;

            // new Guid throws a FormatException for a non-empty string that is not a valid Guid.
            RenameProject(new Guid(id));
        }

        private void RenameProject(Guid guid)
        {
            if (Project.Current == null)
                return;

            // Uses the open project's display name as the new name.
            RenameProject(guid, Project.Current.DisplayName);
        }

        /// <summary>
        /// Renames the local project linked to a managed project and exports it again under the new
        /// name. Nothing happens when renaming is disabled, the name is blank, or either project
        /// cannot be found.
        /// </summary>
        private void RenameProject(Guid guid, string name)
        {
            if (!SystemVariables.ShowRename || string.IsNullOrWhiteSpace(name))
                return;

            var managedProject = ManagedProjectServiceFacade.LocalService?.GetManagedProject(guid, true);

            if (managedProject == null)
                return;

            // The Info pane gives the open project its new name first, so that one is not found by
            // the managed project's (old) name.
            var project = ProjectCollection.Instance.Find(managedProject.Name) ?? (guid == ManagedProjectServiceFacade.ManagedProject?.Id ? Project.Current : null);

            if (project == null)
                return;

            bool isCurrentProject = false;

            // A display-name match, ignoring case, counts as the current project, so
            // Project.Current is renamed and the projects navigator is forced to refresh.
            if (Project.Current != null && string.Equals(Project.Current.DisplayName, project.DisplayName, StringComparison.InvariantCultureIgnoreCase))
            {
                isCurrentProject = true;
                project = Project.Current;
                ProjectsNavigatorControl.ForceRefresh = true;
            }

            project.Rename(name, isCurrentProject);
            UndoManager.Clear();
            StopDataUpdate(false);
            // Data updates restart even when the export throws; LastProject is only updated when
            // the export succeeds.
            try
            {
                ManagedProjectServiceFacade.ExportToService(project, managedProject);
            }
            finally
            {
                StartDataUpdate();
            }
            UserSettings.Current.LastProject = name;
        }

        /// <summary>
        /// Copies the current project's folder into the data directory's Projects folder and
        /// returns the new path, or null when the project has no path. Taken names get a growing
        /// number. With "Invoices" and "Invoices1" taken, the copy goes to "Invoices2".
        /// </summary>
        private static string CloneProject(string name)
        {
            string path = Project.Current.Path;

            if (path == null)
                return null;

            string destinationFolder = System.IO.Path.Combine(System.IO.Path.Combine(SystemVariables.GetDataDir(), "Projects"), name);
            int suffix = 1;

            while (Directory.Exists(destinationFolder))
            {
                destinationFolder =
                    System.IO.Path.Combine(System.IO.Path.Combine(SystemVariables.GetDataDir(), "Projects"), name + suffix++);
            }

            CloneDirectory(path, destinationFolder);
            return destinationFolder;
        }

        /// <summary>
        /// Reports a faulted task on the UI thread. If any inner exception is an
        /// OperationCanceledException (as a token's cancel throws), nothing is reported at all. The
        /// first UserException, found either directly or wrapped one level deep, is rethrown on its
        /// own. Otherwise the whole
        /// AggregateException is rethrown.
        /// </summary>
        private void EndTask(Task t)
        {
            if (t == null || t.Exception == null)
                return;

            if (t.Exception.InnerExceptions != null && t.Exception.InnerExceptions.Count > 0)
            {
                foreach (Exception ex in t.Exception.InnerExceptions)
                {
                    // Inner exceptions are checked in order, so whichever comes first, a
                    // cancellation or a UserException, decides the outcome.
                    if (ex is OperationCanceledException)
                        return;

                    Exception userException = null;

                    if (ex is UserException)
                        userException = ex;
                    else if (ex.InnerException is UserException)
                        userException = ex.InnerException;

                    if (userException != null)
                    {
                        // Throwing inside a dispatcher callback makes the exception surface
                        // through WPF's unhandled-exception handling on the UI thread.
                        Dispatcher.BeginInvoke(new Action(() => throw userException));
                        return;
                    }
                }
            }

            Dispatcher.BeginInvoke(new Action(() => throw t.Exception));
        }

        public int BatchReadyCount
        {
            get { return _batchReadyCount; }
            set
            {
                // The change notification is raised only when the value actually changes.
                if (_batchReadyCount == value)
                    return;

                _batchReadyCount = value;
                OnPropertyChanged("BatchReadyCount");
            }
        }

        private static bool IsAutomaticCapture
        {
            get
            {
                ManagedProject project = ManagedProjectServiceFacade.ManagedProject;

                if (project == null)
                    return false;

                // Automatic capture depends only on an activity named "Capture", matched without
                // regard to case.
                Activity activity = project.Activities.FirstOrDefault((a) => string.Equals(a.Name, "Capture", StringComparison.InvariantCultureIgnoreCase));
                return activity != null && activity.IsAutomatic;
            }
        }

        public int BrowseHistoryIndex
        {
            get { return historyIndex; }
            // Negative values are ignored, so browsing back from the first entry does nothing;
            // other values navigate through OpenFromHistory and must stay below the history count.
            set { if (value >= 0) OpenFromHistory(value); }
        }

        /// <summary>
        /// Entries are weak references. Collected nodes come out as null here, so positions keep
        /// matching BrowseHistoryIndex.
        /// </summary>
        public IEnumerable<Node> BrowseHistory
        {
            get
            {
                foreach (WeakReference weakReference in _history)
                    yield return weakReference.Target as Node;
            }
        }

        public IEnumerable<Node> BrowseBackHistory
        {
            get
            {
                // Walks from the entry before the current one down to 0, nearest first, and skips
                // collected nodes. With historyIndex 3 it yields entries 2, 1 and 0.
                int index = historyIndex;

                while (--index >= 0)
                {
                    var node = _history[index].Target as Node;

                    if (node != null)
                        yield return node;
                }
            }
        }

        public IEnumerable<Node> BrowseForwardHistory
        {
            get
            {
                // Walks from the entry after the current one to the end, skipping collected nodes.
                int count = _history.Count;
                int index = historyIndex + 1;

                while (index < count)
                {
                    var node = _history[index].Target as Node;

                    if (node != null)
                        yield return node;

                    ++index;
                }
            }
        }

        private void ClearHistory()
        {
            _history.Clear();
            // The index is reset to 0 even though the list is empty; StoreInHistory handles that
            // state.
            historyIndex = 0;
            OnHistoryChanged();
        }

        private void StoreInHistory(Node node)
        {
            // Forward entries are dropped before the new node is added. With 5 entries and
            // historyIndex 2, count is 2 and entries 3 and 4 go; the node is then stored at index
            // 3. On an empty list count is -1 and nothing is removed.
            int count = _history.Count - historyIndex - 1;

            if (count > 0)
                _history.RemoveRange(historyIndex + 1, count);

            historyIndex = _history.Count;
            _history.Add(new WeakReference(node));
            OnHistoryChanged();
        }

        private void OnHistoryChanged()
        {
            OnPropertyChanged("BrowseBackHistory");
            OnPropertyChanged("BrowseForwardHistory");
            OnPropertyChanged("BrowseHistory");
            OnPropertyChanged("BrowseHistoryIndex");
        }

        private void OpenFromHistory(int index)
        {
            if (index != historyIndex)
            {
                historyIndex = index;
                OnHistoryChanged();
            }

            // Target is null once the node has been collected, and that null is passed to Goto.
            Goto(_history[index].Target as Node);
        }

        private void OnBrowseBack(object sender, ExecutedRoutedEventArgs e)
        {
            // The decrement reads the index and sets it one lower through the setter, which
            // navigates, or does nothing at index 0.
            --BrowseHistoryIndex;
        }
    }
}
