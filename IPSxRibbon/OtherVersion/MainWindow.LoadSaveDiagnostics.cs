/*
 * Opens, saves and deletes projects for the main window, and packs projects, caches, logs and
 * system information into zip archives for diagnostics. OnFinishLoading makes the loaded project
 * current, loads it, may upgrade and save it, and asks once per managed project whether to trust
 * unvalidated scripts. It then runs LoadProject, which reads the scan flow and cache, and
 * UpdateProject, which rebuilds the scan-mode menu, permissions and title. Exports run on a
 * background task: DoExportProjects and DoExportLogs write temporary zip files through StoreFiles,
 * and EndExport then asks on the UI thread where to keep each one. Exception events are moved onto
 * the UI thread by SendExceptionEvent and passed to ExceptionEvent handlers.
 */
using Microsoft.Windows.Controls.Ribbon;

namespace IPSxRibbon
{
    using IPSxCore;
    using IPSxCore.Exceptions;
    using NorbeTo;
    using SydaDor;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Data;
    using System.Windows.Input;
    using System.Windows.Media;
    using Microsoft.Win32;
    using RenvaVel;
    using IPSxDesigner;
    using System.Diagnostics;
    using System.Xml.Serialization;
    using WPFLocalizeExtension.Engine;

    public partial class MainWindow : IProgressListener
    {
        #region CURRENT
        /// <summary>
        /// Loads project from managed projects
        /// </summary>
        private void OnLoadingProject(Guid id, string name)
        {
            // Loads the project, then turns the close-menu button back on. Unlike the descriptor
            // overload this does not switch to the dispatcher, so it must already run on the UI
            // thread because it touches WPF controls.
            LoadManagedProject(id, name);
            IsLimitedOnStart = false;
            btnCloseMenu.IsEnabled = true;
            btnCloseMenu.Opacity = 1;
        }

        /// <summary>
        /// Marshals itself onto the UI thread. Dispatcher.Invoke blocks the caller until the load
        /// has finished.
        /// </summary>
        private void OnLoadingProject(ManagedProjectTO descriptor)
        {
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.Invoke(new Action(() => OnLoadingProject(descriptor)));

                // The return stops the off-thread call from running the body a second time after
                // the dispatched call has done it.
                return;
            }

            if (descriptor != null)
            {
                LoadManagedProject(descriptor.Id, descriptor.Name);
                IsLimitedOnStart = false;
                btnCloseMenu.IsEnabled = true;
                btnCloseMenu.Opacity = 1;
            }
            else
            {
                // A null descriptor is treated as an error rather than ignored, with a localized
                // message.
                throw new Exception(LocalizeDictionary.GetString("NoProjectSelected"));
            }
        }

        /// <summary>
        /// Clear runs before anything else, so a missing cache file leaves an empty root instead of
        /// the previous project's items. CacheDirectory is set even when the file does not exist.
        /// </summary>
        private void LoadCache(string filepath)
        {
            Clear();

            SystemVariables.CacheDirectory = Path.GetDirectoryName(filepath);
            if (!File.Exists(filepath))
                return;

            // These serialization flags are set for all items before Storage.Load, and this method
            // does not restore them afterwards.
            Item.Serialization = Serialization.History | Serialization.Remove;
            try
            {
                Storage.Load(root, filepath, false);
            }
            catch (Exception e)
            {
                // A load failure is shown with the exception text appended and is not rethrown, so
                // the project still opens with whatever root holds.
                MessageBox.Show(LocalizeDictionary.GetString("ErrorImageCache") + e);
            }
        }

        /// <summary>
        /// Only the button and flag updates are marshalled to the UI thread. When OnFinishLoading
        /// calls this from inside its own Dispatcher.Invoke, the nested Invoke runs at once on the
        /// same thread.
        /// </summary>
        private void LoadProject(bool isLoadingCache = true)
        {
            Dispatcher.Invoke(new Action(() =>
            {
                IsLimitedOnStart = false;
                btnCloseMenu.IsEnabled = true;
                btnCloseMenu.Opacity = 1;
            }));

            Project project = Project.Current;
            _scanFlow = project.ScanningFlow;
            // The first post-scanning flow is used, or null when the project has none.
            _flow = project.PostScanning.FirstOrDefault();
            // UpdateProject rebuilds Inputs the same way from _scanFlow, so _scanFlow must be
            // assigned here first.
            Inputs = _scanFlow.EnumerateAllInCategory("Input").ToList();
            AvailableScanModes = ScanMode.All;
            Refresh();
            // Passing false skips loading the cache, updating it and starting the data update. The
            // default is to do all three.
            if (isLoadingCache)
            {
                LoadCache(project.Cache);
                UpdateCache();
                StartDataUpdate();
            }
        }

        /// <summary>
        /// A null project is ignored. The work is split into two synchronous Dispatcher.Invoke
        /// calls, so the second block (tree selection and speedometer layout) starts only after the
        /// first has loaded the project completely.
        /// </summary>
        private void OnFinishLoading(Project project)
        {
            if (project == null)
                return;

            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                CloseApplicationMenu();

                Idrs.Reset();
                Log.TraceInformation("Loading " + project.Path);

                // Project.Current is assigned before Load, so Load and every later step that reads
                // Project.Current see the new project.
                Project.Current = project;
                Project.Current.Load();

                #region Transformation to new IPSx project persistence
                // A project flagged for upgrade is saved straight after loading, so its upgraded
                // form is written to disk.
                if (Project.Current.Upgrade)
                {
                    SaveProject(Project.Current);
                }
                #endregion

                DesignerHelper.ProjectTree.Source = project;
                // When a managed project descriptor is available, its display name overrides the
                // project's own name.
                var descriptor = ManagedProjectServiceFacade.ManagedProject;
                if (descriptor != null)
                {
                    project.DisplayName = descriptor.DisplayName;
                }

                ResetOperations();
                if (Project.Current != null)
                {
                    Project.Current.UpdateDataContext();
                }

                // LoadProject must come before UpdateProject, because UpdateProject enumerates
                // inputs from the _scanFlow that LoadProject sets.
                LoadProject();
                UpdateProject(project);
                // Scripts that are not yet validated trigger a trust question only once per
                // managed project Id; later loads reuse the stored answer. Without a descriptor
                // there is no Id, so the question is skipped.
                if (!Project.Current.ScriptsValidated() && descriptor != null)
                {
                    // Example: on the first load the user answers Yes, so the scripts are
                    // validated and true is stored for this Id. On the next load ScriptAnswered is
                    // true and ScriptResponse returns true, so the scripts are validated without
                    // asking. After a stored No they stay unvalidated, and Refactor still runs
                    // either way.
                    bool isOk;
                    if (!Project.Current.ScriptAnswered(descriptor.Id.ToString()))
                    {
                        var msgRes = CMessageBox.Show(
                            this,
                            LocalizeDictionary.GetString("UntrustedScriptQuestion"),
                            LocalizeDictionary.GetString("UntrustedScriptQuestionTitle") + " " + Project.Current.DisplayName,
                            eMessageBoxButton.YesNo,
                            eMessageBoxImage.Question
                        );
                        if (msgRes == eMessageBoxResult.Yes)
                        {
                            Project.Current.ValidateScripts();
                            isOk = true;
                        }
                        else
                        {
                            isOk = false;
                        }

                        Project.Current.ScriptsWriteResponse(descriptor.Id.ToString(), isOk);
                    }
                    else if (Project.Current.ScriptResponse(descriptor.Id.ToString()))
                    {
                        Project.Current.ValidateScripts();
                    }
                    Project.Current.Refactor();
                }
            }));
            
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                // The cast yields null when the first tree item is not IHierarchicalData, and that
                // null is passed to SelectItem.
                if (DesignerHelper.ProjectTree.Tree.Items.Count > 0)
                {
                    // to force initialization of view model of sub nodes
                    DesignerHelper.SelectItem(DesignerHelper.ProjectTree.Tree.Items[0] as IHierarchicalData);
                }

                if (Project.Current.AutoSelectInvalid)
                {
                    FocusInvalidNodeField(SelectedItem);
                }
                // SpeedometerSize is used as an index into SpeedMeterSize, so a value outside that
                // array's range throws.
                Speedo.Width = SpeedMeterSize[Project.Current.SpeedometerSize];
                // SpeedometerLocation works as two bits: bit 0 set means right, and values 0 or 1
                // mean top. So 0 is top-left, 1 top-right, 2 bottom-left and 3 bottom-right.
                Speedo.HorizontalAlignment = (Project.Current.SpeedometerLocation & 1) == 0 ? HorizontalAlignment.Left : HorizontalAlignment.Right;
                Speedo.VerticalAlignment = Project.Current.SpeedometerLocation <= 1 ? VerticalAlignment.Top : VerticalAlignment.Bottom;
                Speedo.AutoDisplay = Project.Current.ShowSpeedometer;
                // The speedometer is visible only when the project enables it, the user has not
                // hidden it and the window is not in Designer state.
                Speedo.Visibility = Speedo.AutoDisplay && !UserSettings.Current.HideSpeedo && _state != MainWindowState.Designer ?
                    Visibility.Visible :
                    Visibility.Hidden;

                rbnSpeed.IsChecked = Project.Current.ShowSpeedometer;

                // Reapplies the current state so that state-dependent visuals match the newly
                // loaded project.
                SetState(_state);

                UpdateViews();
            }));
        }

        private void UpdateProject(Project project)
        {
            // The tree and list roots are detached before the update, so neither view keeps
            // showing the previous project's items.
            Tree.Root = null;
            List.Root = null;

            CloseApplicationMenu();
            Update();
            Inputs = _scanFlow.EnumerateAllInCategory("Input").ToList();

            // This collection replaces the ScanMode.All value that LoadProject assigned to
            // AvailableScanModes. It always starts with an empty CollectionContainer, followed by
            // up to four optional menu items chosen by the flags below.
            CompositeCollection ctx = new CompositeCollection(6) { new CollectionContainer { } };
            if (IsBundleVersion)
            {
                // The Settings entry is added only in the bundle version and is bound to the
                // scanner-settings command.
                ctx.Add(new RibbonMenuItem
                {
                    ImageSource = TryFindResource("MetroSettingsImage") as ImageSource,
                    Header = LocalizeDictionary.GetString("Settings"),
                    DataContext = Commands.ScannerSettings,
                    Command = Commands.ScannerSettings.Command,
                    CanAddToQuickAccessToolBarDirectly = false,
                });
            }

            if (SystemVariables.ShowInsertBefore)
            {
                ctx.Add(new RibbonMenuItem
                {
                    Header = LocalizeDictionary.GetString("InsertBefore"),
                    Command = ScannerCommands.InsertBefore,
                    CanAddToQuickAccessToolBarDirectly = false,
                });
            }

            if (SystemVariables.ShowInsertAfter)
            {
                ctx.Add(new RibbonMenuItem
                {
                    Header = LocalizeDictionary.GetString("InsertAfter"),
                    Command = ScannerCommands.InsertAfter,
                    CanAddToQuickAccessToolBarDirectly = false,
                });
            }

            if (SystemVariables.ShowAttach)
            {
                ctx.Add(new RibbonMenuItem
                {
                    Header = LocalizeDictionary.GetString("Attach"),
                    Command = ScannerCommands.Attach,
                    CanAddToQuickAccessToolBarDirectly = false,
                });
            }

            AvailableScanModes = ctx;

            MenuItemSaveProject.IsEnabled = true;
            UpdateInputs();
            UpdateOutputs();
            UpdatePermissions();
            UpdateCommands();
            // The last project is remembered by Properties.Name, not by DisplayName.
            UserSettings.Current.LastProject = project.Properties.Name;
            DesignerHelper.ProjectTree.Source = project;
            // Forces WPF to ask every command's CanExecute again, so CanSave and the other
            // handlers reflect the new project.
            CommandManager.InvalidateRequerySuggested();
            ManagedProjectServiceFacade.ProjectOpen = true;
            UpdateTitle();
        }

        #endregion

        #region PROJECT COMMANDS
        /// <summary>
        /// Besides answering CanExecute, this enables btnDesigner only while nothing is scanning or
        /// processing. That side effect runs every time WPF requeries the command.
        /// </summary>
        private void CanSave(object sender, CanExecuteRoutedEventArgs e)
        {
            btnDesigner.IsEnabled = !IsScanning && !IsProcessing;
            e.CanExecute = Project.Current != null && IsReady();
        }

        private void OnSave(object sender, ExecutedRoutedEventArgs e)
        {
            CloseApplicationMenu();
           
            SaveProject(Project.Current);
        }

        /// <summary>
        /// If the dialog is cancelled, nothing changes. On OK the project is renamed, takes a copy
        /// of the managed project's activities, writes its counters and is saved into a cloned
        /// folder. It is then exported to the managed-project service and reloaded from the
        /// descriptor that the service returns.
        /// </summary>
        private void OnSaveAs(object sender, ExecutedRoutedEventArgs e)
        {
            SaveAsControl control = new SaveAsControl(Project.Current);
            ContentDialog dialog = new ContentDialog(content: control, title: LocalizeDictionary.GetString("SaveAs"),
                 showMaximize: true, showMinimize: true)
            {
                Width = 450,
                Height = 170,
                ResizeMode = ResizeMode.NoResize
            };
            if (dialog.ShowDialog() == true)
            {
                ((HierarchicalData)Project.Current).DisplayName = control.DisplayName;

                var managed = ManagedProjectServiceFacade.ManagedProject;

                if (managed != null)
                {
                    Project.Current.Activities = managed.Activities.Clone(null);
                }

                Project.Current.WriteCountersLocal();
                // The save target is the folder returned by CloneProject with "project.ipsx"
                // appended.
                Project.Current.SaveAs(CloneProject(control.DisplayName) + "\\project.ipsx");
                // The undo history is cleared because the reloaded copy starts fresh.
                UndoManager.Clear();
                managed = ManagedProjectServiceFacade.ExportToService(Project.Current);

                // The Id of the newly exported descriptor is used, so the window reopens the copy
                // and not the original.
                OnLoadingProject(managed.Id, Project.Current.DisplayName);
            }
        }

        private static bool CanDeleteProject(string projectName)
        {
            // Allows deleting any project name.
            return true;
        }

        /// <summary>
        /// Deletes the specified project from the list of managed projects. 
        /// </summary>
        private void OnDeleteProject(string projectName, bool preserveCache)
        {
            // If the project being deleted is the one open, it is closed synchronously on the UI
            // thread before its folders are removed.
            if (Project.Current != null && Project.Current.DisplayName.Equals(projectName))
            {
                Dispatcher.Invoke(new Action(() => CloseProject()));
            }

            var projectDir = Path.Combine(SystemVariables.GetDataDir(), "Projects", projectName);
            if (Directory.Exists(projectDir))
                TryDeleteDirectory(new DirectoryInfo(projectDir));

            // With preserveCache set, the method returns here, so both the cache deletion and the
            // close-button reset below are skipped.
            if (preserveCache)
                return;

            var cache = Path.Combine(SystemVariables.GetDataDir(), "Cache", projectName);
            if (Directory.Exists(cache))
                TryDeleteDirectory(new DirectoryInfo(cache));

            // With no project open, the close-menu button is dimmed to 0.3 opacity and the limited
            // start mode comes back. This is the reverse of what loading a project does.
            if (Project.Current == null)
            {
                btnCloseMenu.IsEnabled = false;
                btnCloseMenu.Opacity = 0.3;
                IsLimitedOnStart = true;
            }
        }
        #endregion

        #region EXPORT / IMPORT
        private void ExportDiagData(Window owner)
        {
            // The project and cache choices are offered only while a managed project is open. Log
            // export is always offered.
            bool hasProject = ManagedProjectServiceFacade.ManagedProject != null;

            ExportUiOptions options = new ExportUiOptions()
            {
                ShowProject = hasProject,
                ShowCache = hasProject,
                ShowLog = true,
                Question = false,
                Description = LocalizeDictionary.GetString("ExportOptions")
            };

            if (ExportDialog.ShowDialog(owner, options, LocalizeDictionary.GetString("ExportDiagData")))
            {
                // The options chosen in the dialog are read from ExportDialog.Options, and
                // openLast is false, so nothing is reopened after the export.
                OnExportCurrent(ExportDialog.Options, false, owner);
            }
        }
        #endregion

        #region EXCEPTION EVENTS
        public event ExceptionEventHandler ExceptionEvent;

        /// <summary>
        /// UserException and ScannerException are ignored, and so are events whose Parameter is not
        /// a non-empty string. Any other exception shows an error box carrying the caller text,
        /// with ExportDiagData as the box's callback.
        /// </summary>
        private void OnExceptionEvent(AppEvent appEvent)
        {
            Exception e = appEvent.Exception;

            if (e is UserException || e is ScannerException)
            {
                return;
            }

            string caller = appEvent.Parameter as string;
            if (string.IsNullOrEmpty(caller))
            {
                return;
            }

            try
            {
                CMessageBox.Show(null, ExportDiagData, this, caller, true,
                     LocalizeDictionary.GetString("Error"),
                    eMessageBoxButton.OK, eMessageBoxImage.Error);
            }
            catch
            {
            }

            // The event is marked handled even when showing the message box failed, because that
            // failure is swallowed above.
            appEvent.IsHandled = true;
        }

        /// <summary>
        /// Re-invokes itself on the UI thread. Only events named "exception", compared
        /// case-insensitively, reach the handlers.
        /// </summary>
        public void SendExceptionEvent(AppEvent appEvent)
        {
            if (!CheckAccess())
            {
                Dispatcher.Invoke(new Action(() => SendExceptionEvent(appEvent)));
                return;
            }

            string eventName = appEvent.Name;
            if (string.IsNullOrWhiteSpace(eventName)) return;

            if (!string.Equals(eventName, "exception", StringComparison.InvariantCultureIgnoreCase))
            {
                return;
            }

            // Copying the delegate to a local keeps an unsubscribe between the null check and the
            // call from leaving a null to invoke.
            var exceptionEvent = ExceptionEvent;
            if (exceptionEvent == null) return;
            try
            {
                exceptionEvent(appEvent);
            }
            catch (Exception e)
            {
                // An exception thrown by a handler is not rethrown. It replaces
                // appEvent.Exception, so the caller can inspect it afterwards.
                appEvent.Exception = e;
            }
        }
        #endregion
        #region EXPORT PROJECTS

        /// <summary>
        /// When options.Project is set, the open managed project is looked up by Id in the
        /// service's project list, and the method throws if it is not found. Otherwise current
        /// stays null and only logs are exported.
        /// </summary>
        public void OnExportCurrent(ExportOptions options, bool openLast, Window owner)
        {
            ManagedProjectTO current = null;
            if (options.Project)
            {
                var managed = ManagedProjectServiceFacade.ManagedProject;
                var manager = ManagedProjectServiceFacade.ProjectManagerService.CurrentConfiguration;

                if (managed != null && manager.AllProjects != null && manager.AllProjects.Any())
                {
                    current = manager.AllProjects.FirstOrDefault(t => t.Id == managed.Id);
                }

                if (current == null)
                {
                    throw new Exception(LocalizeDictionary.GetString("NoProjectError"));
                }
            }
            OnExportProject(current, options, openLast, owner);
        }

        public void OnExportProject(ManagedProjectTO current, ExportOptions options, bool openLast, Window owner)
        {
            // Null stands for "no projects", which OnExportProjects treats as skipping the project
            // archive.
            ManagedProjectTO[] projects = current != null ? new [] { current } : null;
            OnExportProjects(projects, options, openLast, owner);
        }

        /// <summary>
        /// Shows a cancellable progress window, then runs the export on a task off the UI thread.
        /// The finally block closes the progress and modal state even when the export throws or is
        /// cancelled. Project and log archives are offered for saving one after the other.
        /// </summary>
        public void OnExportProjects(ManagedProjectTO[] projects, ExportOptions options, bool openLast, Window owner)
        {
            CancellationTokenSource cts = new CancellationTokenSource();
            CancellationToken token = cts.Token;
            IdrsProgressWindow.Show(LocalizeDictionary.GetString("Exporting"), LocalizeDictionary.GetString("Exporting"), () => cts.Cancel(), owner);
            ShowModalProgress();
            CMessageBox.ShowModal(owner);

            Task t1 = new Task(() =>
            {
                try
                {
                    Log.TraceInformation("OnExportProjects");
                    string tempName, fileName;

                    if (projects != null && projects.Any())
                    {
                        fileName = projects.First().Name;

                        tempName = DoExportProjects(projects, options.Cache, token);

                        Log.TraceInformation("OnExportProjects: project {0}", fileName);
                        // Dispatcher.Invoke blocks the task until the save dialog in EndExport is
                        // closed, so log export starts only after the project archive has been
                        // handled.
                        Dispatcher.Invoke(new Action(() => EndExport(tempName, fileName)));
                    }

                    if (options.Log != LogType.None)
                    {
                        // The suggested log file name is the application name followed by a
                        // yyyyMMdd_HHmmss timestamp.
                        fileName = SystemVariables.ApplicationName + " Logs - " + DateTime.Now.ToString("yyyyMMdd_HHmmss");

                        tempName = DoExportLogs(options.Log == LogType.Extended, token);

                        Log.TraceInformation("OnExportProjects: log {0}", fileName);
                        Dispatcher.Invoke(new Action(() => EndExport(tempName, fileName)));
                    }
                }
                finally
                {
                    Log.TraceInformation("OnExportProjects: done");
                    CMessageBox.HideModal(owner);
                    HideModalProgress();
                    IdrsProgressWindow.Close();
                }
            });

            t1.ContinueWith(t =>
            {
                // The continuation runs whether the task succeeded, failed or was cancelled, and
                // hands the task to EndTask.
                EndTask(t);
                if (openLast) OpenLastOrDefault();
            }, TaskContinuationOptions.AttachedToParent);

            t1.Start();
        }

        /// <summary>
        /// Runs a hidden process and blocks until it exits or the token is cancelled. It returns
        /// true only for exit code 0.
        /// </summary>
        private static bool GetExeOutput(string fileName, string arguments, string workingDir, CancellationToken token)
        {
            // Exited is subscribed before the process is started, so a process that finishes
            // quickly still sets the result.
            var tcs = new TaskCompletionSource<bool>();

            var process = new Process
            {
                EnableRaisingEvents = true,
                StartInfo =
                        {
                            UseShellExecute = false,
                            FileName = fileName,
                            CreateNoWindow = true,
                            WindowStyle = ProcessWindowStyle.Hidden,
                            Arguments = arguments,
                            WorkingDirectory = workingDir         
                        }
            };
            process.Exited += (sender, args) =>
            {
                // TrySetResult lets whichever comes first, exit or cancellation, decide the
                // result. After a kill, the later Exited event cannot overwrite the false.
                tcs.TrySetResult(process.ExitCode == 0);
            };

            process.Start();

            // If the token is already cancelled, Register runs this callback at once, so the
            // process is killed straight after it starts and the result is false.
            token.Register(() =>
            {
                try
                {
                    if (!process.HasExited)
                    {
                        process.Kill();
                    }
					tcs.TrySetResult(false);
                }
                catch (Exception e)
                {
                    Log.TraceException(e);
                }
            });

            // Task.Result blocks the calling thread, so this must not be called on the UI thread.
            return tcs.Task.Result;
        }

        /// <summary>
        /// Writes system.txt with program, licence and feature details, the CLR version and the
        /// systeminfo output, then has msinfo32 write system.nfo into the same timestamped temp
        /// folder. It returns the folder only when both tools succeed and the .nfo file exists, and
        /// otherwise returns null without deleting the folder.
        /// </summary>
        private string DumpInfo(CancellationToken token)
        {
            bool useProgressWindow = IdrsProgressWindow.Instance != null;

            string tmpDir = Path.Combine(SystemVariables.TempDir, DateTime.Now.ToString("yyyyMMddHHmmss"));
            if (!Directory.Exists(tmpDir)) Directory.CreateDirectory(tmpDir);

            string tmpFile = Path.Combine(tmpDir, "system.txt");

            if (useProgressWindow)
            {
                IdrsProgressWindow.Instance.SetCaption(LocalizeDictionary.GetString("Features"));
            }

            using (StreamWriter sw = new StreamWriter(tmpFile, true))
            {
                sw.WriteLine(SystemVariables.ApplicationName);
                sw.WriteLine("{0} {1}", LocalizeDictionary.GetString("ProgramVersion"), SystemVariables.ApplicationVersion);

                if (Feature.IsTrial)
                {
                    sw.WriteLine(Feature.TrialTitle);
                }

                sw.WriteLine("{0} {1}", LocalizeDictionary.GetString("SerialNumber"), Safenet2.Instance.SerialNumber);
                sw.WriteLine();

                if (Safenet2.Instance.Features != null)
                {
                    foreach (var feature in Safenet2.Instance.Features)
                    {
                        string actCode = feature.ActivationCode;

                        if (string.IsNullOrEmpty(actCode))
                        {
                            // A missing activation code is right-aligned to 36 characters, which
                            // gives 29 spaces followed by UNKNOWN.
                            actCode = String.Format("{0,36}", "UNKNOWN");
                        }

                        if (feature.IsVolume)
                        {
                            sw.WriteLine("{0} - {1} {2} ({3})", actCode, feature.Name, feature.VolumeInfo, feature.SafenetId);
                        }
                        else
                        {
                            sw.WriteLine("{0} - {1} ({2})", actCode, feature.Name, feature.SafenetId);
                        }
                    }

                    sw.WriteLine();
                }
            }

            if (useProgressWindow)
            {
                IdrsProgressWindow.Instance.SetCaption(LocalizeDictionary.GetString("SystemInfo"));
            }

            File.AppendAllText(tmpFile, "Current .NET CLR version: " + Environment.Version + Environment.NewLine);
            string cmd = Path.Combine(Environment.SystemDirectory, "systeminfo.exe");
            // systeminfo is run through cmd /C so that the >> redirection appends its output to
            // the quoted system.txt path.
            bool ok = GetExeOutput("cmd.exe", "/C " + cmd + " >> \"" + tmpFile + "\"", tmpDir, token);

            if (ok)
            {
                // The relative name works because msinfo32 runs with tmpDir as its working
                // directory. Any old file is deleted first, so its existence afterwards shows that
                // this run produced it.
                tmpFile = "system.nfo";

                string resultFile = Path.Combine(tmpDir, tmpFile);

                if (File.Exists(resultFile))
                    File.Delete(resultFile);

                cmd = Path.Combine(Environment.SystemDirectory, "msinfo32.exe");

                ok = GetExeOutput(cmd, "/nfo " + tmpFile, tmpDir, token);

                if (ok)
                {
                    ok = File.Exists(resultFile);
                }

                if (useProgressWindow)
                {
                    Dispatcher.BeginInvoke(new Action(() => IdrsProgressWindow.Instance.Show()), null);
                }
            }

            if (ok)
            {
                return tmpDir;
            }

            return null;
        }

        /// <summary>
        /// Closes the open managed project and remembers it, then opens each exported project in
        /// turn. For each one it zips the project folder under its name, and optionally the cache
        /// under name\.appdata and the batches under name\.programdata. The finally block reopens
        /// and unlocks the remembered project.
        /// </summary>
        private static string DoExportProjects(ManagedProjectTO[] projects, bool cache, CancellationToken token)
        {
            bool deleteFile = true;

            ManagedProject managed = null;
            ZipStorer zipOut = null;
            string tempName = Path.GetTempFileName();

            try
            {
                if (ManagedProjectServiceFacade.ProjectOpen)
                {
                    managed = ManagedProjectServiceFacade.ManagedProject;
                    ManagedProjectServiceFacade.CloseProject();
                }

                zipOut = ZipStorer.Create(tempName);

                if (IdrsProgressWindow.Instance != null)
                {
                    IdrsProgressWindow.Instance.SetTitle(LocalizeDictionary.GetString("ExportingProjects"), false);
                }

                foreach (var project in projects)
                {
                    string name = project.Name;
                    if (IdrsProgressWindow.Instance != null)
                    {
                        IdrsProgressWindow.Instance.SetCaption(name);
                    }

                    if (!ManagedProjectServiceFacade.OpenProject(project.Id, name))
                    {
                        // A project that cannot be opened aborts the whole export. deleteFile is
                        // still true, so the partial zip is removed.
                        return null;
                    }

                    // When the opened project differs from Project.Current by display name, it is
                    // loaded synchronously before its files are read.
                    if (Project.Current != null && Project.Current.DisplayName != name)
                    {
                        ManagedProjectServiceFacade.LoadProject().RunSynchronously();
                    }

                    string projectDir = Path.Combine(SystemVariables.GetDataDir(), "Projects", name);

                    if (projectDir != null)
                    {
                        // A missing project folder is not checked for here. The IOException that
                        // follows reaches the caller as a UserException through StoreFiles.
                        StoreFiles(projectDir, name, zipOut, token);
                    }

                    token.ThrowIfCancellationRequested();

                    if (cache)
                    {
                        projectDir = SystemVariables.GetCacheDirectory(name);

                        if (Directory.Exists(projectDir))
                        {
                            StoreFiles(projectDir, Path.Combine(name, ".appdata"), zipOut, token);
                        }

                        token.ThrowIfCancellationRequested();

                        projectDir = Path.Combine(SystemVariables.DefaultRepositoryPath, "LocalProjects", "Batches", project.Id.ToString());

                        if (Directory.Exists(projectDir))
                        {
                            StoreFiles(projectDir, Path.Combine(name, ".programdata"), zipOut, token);
                        }

                        token.ThrowIfCancellationRequested();
                    }

                    ManagedProjectServiceFacade.Log(LocalizeDictionary.GetString("Exported"), ManagedProjectServiceFacade.ManagedProject, null);
                    ManagedProjectServiceFacade.CloseProject();

                    token.ThrowIfCancellationRequested();
                }

                // Reached only after every project has been stored. Until this point the finally
                // block deletes the temp zip.
                deleteFile = false;

                return tempName;
            }
            finally
            {
                if (zipOut != null)
                {
                    zipOut.Close();

                    if (deleteFile)
                        FileIO.TryDelete(tempName);
                }

                if (managed != null)
                {
                    ManagedProjectServiceFacade.OpenProject(managed.Id, managed.Name);
                    ManagedProjectServiceFacade.TryUnlockProject(managed);
                }
            }
        }

        /// <summary>
        /// Archives service logs from two folders, both under the entry prefix "Service", then the
        /// XtractFS logs and the application logs. For an extended export it adds the system
        /// information. If DumpInfo fails, the whole archive is dropped and null is returned.
        /// </summary>
        private string DoExportLogs(bool extended, CancellationToken token)
        {
            bool deleteFile = true;

            ZipStorer zipOut = null;
            string tempName = Path.GetTempFileName();

            try
            {
                if (IdrsProgressWindow.Instance != null)
                {
                    IdrsProgressWindow.Instance.SetTitle(LocalizeDictionary.GetString("ExportingLogs"), false);
                }

                zipOut = ZipStorer.Create(tempName);

                string logPath = Path.Combine(SystemVariables.DefaultRepositoryPath, "LocalProjects", "Logs");

                if (Directory.Exists(logPath))
                {
                    StoreFiles(logPath, "Service", zipOut, token);
                }

                logPath = Path.Combine(SystemVariables.DefaultRepositoryPath, "Temp", "Logs");

                if (Directory.Exists(logPath))
                {
                    StoreFiles(logPath, "Service", zipOut, token);
                }

                logPath = XtractFS.Instance.LogsXFSPath;

                if (Directory.Exists(logPath))
                {
                    StoreFiles(logPath, "XtractFS", zipOut, token);
                }

                // Stop writing in logs
                Log.StopTracing();

                // If StoreFiles throws here (cancellation or an IO error turned into
                // UserException), StartTracing below still runs in the finally block.
                try
                {
                    StoreFiles(Log.LogDir, "Application", zipOut, token);
                }
                finally
                {
                    // Resume writing in logs
                    Log.StartTracing();
                }

                if (extended)
                {
                    token.ThrowIfCancellationRequested();
                    
                    string sysInfoDir = DumpInfo(token);
                    if (string.IsNullOrEmpty(sysInfoDir))
                    {
                        return null;
                    }

                    if (Directory.Exists(sysInfoDir))
                    {
                        StoreFiles(sysInfoDir, "System", zipOut, token);

                        // The temporary system-info folder is removed once its files are in the
                        // archive.
                        Directory.Delete(sysInfoDir, true);
                    }
                }

                deleteFile = false;

                return tempName;
            }
            finally
            {
                if (zipOut != null)
                {
                    zipOut.Close();

                    if (deleteFile)
                        FileIO.TryDelete(tempName);
                }
            }
        }

        /// <summary>
        /// Nothing happens for a null, empty or missing temp file. Otherwise the user picks a
        /// target, and the file is moved there with overwrite or deleted when the dialog is
        /// cancelled.
        /// </summary>
        private static void EndExport(string tempFileName, string fileName)
        {
            if (string.IsNullOrEmpty(tempFileName))
            {
                return;
            }

            if (!File.Exists(tempFileName))
            {
                return;
            }

            SaveFileDialog dlg = new SaveFileDialog();

            // The title falls back to GetString when TryGetString yields nothing.
            LocalizeDictionary.TryGetString("ExportSimple", out var tmp);
            if (string.IsNullOrEmpty(tmp))
            {
                tmp = LocalizeDictionary.GetString("ExportSimple");
            }

            dlg.Title = tmp;
            dlg.FileName = fileName;
            dlg.DefaultExt = ".zip";
            dlg.Filter = LocalizeDictionary.GetString("ZipFiles") + "|*.zip";

            // The last folder chosen is kept in _destinationFolder and offered again while it
            // exists. Otherwise the dialog starts on the desktop.
            var destinationFolder = !string.IsNullOrEmpty(_destinationFolder)
                                        && Directory.Exists(_destinationFolder)
                                            ? _destinationFolder
                                            : Environment.GetFolderPath(Environment.SpecialFolder.Desktop);

            dlg.InitialDirectory = destinationFolder;
            if (dlg.ShowDialog() == true)
            {
                string path = dlg.FileName;
                _destinationFolder = Path.GetDirectoryName(path);

                FileIO.TryMove(tempFileName, path, overwrite: true, deleteSourceFolder: true);
            }
            else
            {
                FileIO.TryDelete(tempFileName);
            }
        }

        /// <summary>
        /// IOExceptions are rethrown as UserException, one of the types OnExceptionEvent ignores.
        /// The IOException's own InnerException, not the IOException itself, becomes the inner
        /// exception.
        /// </summary>
        private static void StoreFiles(string source, string name, ZipStorer zip, CancellationToken token)
        {
            try
            {
                StoreFiles(source, source, name, zip, token);
            }
            catch (IOException e)
            {
                throw new UserException(e.Message, e.InnerException);
            }
        }

        /// <summary>
        /// Recurses through every subfolder while radical stays the top folder, so entries keep
        /// their relative paths. Example: radical C:\Logs, file C:\Logs\a\b.txt and name Service
        /// give "Service\a\b.txt". Files are stored uncompressed, and cancellation is checked after
        /// each file.
        /// </summary>
        private static void StoreFiles(string source, string radical, string name, ZipStorer zip, CancellationToken token)
        {
            foreach (string file in Directory.EnumerateFiles(source))
            {
                string simple = file.Replace(radical, string.Empty).TrimStart(new[] { '\\' } );
                string arname = Path.Combine(name, simple);
                zip.AddFile(ZipStorer.Compression.Store, file, arname, string.Empty);
                token.ThrowIfCancellationRequested();
            }

            foreach (string dir in Directory.EnumerateDirectories(source))
            {
                StoreFiles(dir, radical, name, zip, token);
            }
        }
        #endregion    
    }
}
