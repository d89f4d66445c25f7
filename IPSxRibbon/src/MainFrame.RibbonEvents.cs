/*
 * Handles the main window's ribbon and menu commands: resetting the view when a project loads,
 * Save and Save As, deleting a project's data and cache folders, showing error messages, and
 * exporting diagnostic data. The export path runs OnExportCurrent, then OnExportProject, then
 * OnExportProjects, which starts a background task. That task calls DoExportProjects and/or
 * DoExportLogs to build zip files in temp files, then hands each file to EndExport on the UI
 * thread so the user can pick a destination. DoExportProjects closes any open managed project
 * while it works and reopens it afterwards. The CanExecute handlers enable commands based on
 * readiness, permissions, design mode and the current selection.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using RenvaVel;
using System.Diagnostics;
using IPSxCore;
using IPSxCore.Exceptions;
using IPSxDesigner;
using NorbeTo;
using SydaDor;
using Microsoft.Win32;
using Window = System.Windows.Window;
using System.Windows.Controls.Ribbon;
using Engine = WPFLocalizeExtension.Engine;

namespace IPSxRibbon
{
    public partial class MainWindow
    {
        #region Project

        /// <summary>
        /// Clears the tree and list roots before Update rebuilds the shared root. It then rebuilds
        /// the scan-mode menu, enables saving, and refreshes inputs, outputs, permissions and
        /// commands. Only after that does it record the project, mark it open and refresh the
        /// title.
        /// </summary>
        private void UpdateProject(Project project)
        {
            Tree.Root = null;
            List.Root = null;

            CloseApplicationMenu();

            Update();

            // Inputs holds every entry of _flow in the "Input" category, materialised into a list.
            Inputs = _flow.EnumerateAllInCategory("Input").ToList();

            // The capacity of 6 is only an initial size. At most five entries are added below: the
            // container plus up to four menu items.
            var scanModes = new CompositeCollection(6);
            // The CollectionContainer always comes first, ahead of the optional menu items. Its
            // Collection is not set here.
            scanModes.Add(new CollectionContainer());

            // The Settings entry appears only in the bundle version. It binds both its DataContext
            // and its Command to Commands.ScannerSettings.
            if (IsBundleVersion)
            {
                scanModes.Add(new RibbonMenuItem
                {
                    ImageSource = TryFindResource("MetroSettingsImage") as System.Windows.Media.ImageSource,
                    Header = Engine.LocalizeDictionary.GetString("Settings"),
                    DataContext = Commands.ScannerSettings,
                    Command = Commands.ScannerSettings.Command,
                    CanAddToQuickAccessToolBarDirectly = false
                });
            }

            // Each insert mode appears only when its SystemVariables flag is set. None of these
            // entries can be added to the Quick Access Toolbar directly.
            if (SystemVariables.ShowInsertBefore)
            {
                scanModes.Add(new RibbonMenuItem
                {
                    Header = Engine.LocalizeDictionary.GetString("InsertBefore"),
                    Command = ScannerCommands.InsertBefore,
                    CanAddToQuickAccessToolBarDirectly = false
                });
            }

            if (SystemVariables.ShowInsertAfter)
            {
                scanModes.Add(new RibbonMenuItem
                {
                    Header = Engine.LocalizeDictionary.GetString("InsertAfter"),
                    Command = ScannerCommands.InsertAfter,
                    CanAddToQuickAccessToolBarDirectly = false
                });
            }

            if (SystemVariables.ShowAttach)
            {
                scanModes.Add(new RibbonMenuItem
                {
                    Header = Engine.LocalizeDictionary.GetString("Attach"),
                    Command = ScannerCommands.Attach,
                    CanAddToQuickAccessToolBarDirectly = false
                });
            }

            // Assigned only once all optional items have been added, so AvailableScanModes
            // receives the finished collection.
            AvailableScanModes = scanModes;

            MenuItemSaveProject.IsEnabled = true;

            UpdateInputs();
            UpdateOutputs();

            UpdatePermissions();
            UpdateCommands();

            // The last project is remembered by Properties.Name, not by DisplayName.
            UserSettings.Current.LastProject = project.Properties.Name;
            DesignerHelper.ProjectTree.Source = project;
            // Makes WPF re-run the CanExecute handlers in this class (CanSave, CanExport and
            // others) against the new project state.
            CommandManager.InvalidateRequerySuggested();

            // DoExportProjects reads ProjectOpen to decide whether it must close the project and
            // reopen it later.
            ManagedProjectServiceFacade.ProjectOpen = true;

            UpdateTitle();
        }

        #endregion

        #region Save

        /// <summary>
        /// Besides answering CanExecute, this also sets btnDesigner's enabled state. WPF re-queries
        /// CanExecute often, so the button follows the scanning and processing flags.
        /// </summary>
        private void CanSave(object sender, CanExecuteRoutedEventArgs e)
        {
            btnDesigner.IsEnabled = !IsScanning && !IsProcessing;
            // Saving requires both a current project and IsReady().
            e.CanExecute = Project.Current != null && IsReady();
        }

        private void OnSave(object sender, ExecutedRoutedEventArgs e)
        {
            // The application menu is closed before the save runs.
            CloseApplicationMenu();
            SaveProject(Project.Current);
        }

        /// <summary>
        /// Shows SaveAsControl in a fixed 450x170 dialog. If ShowDialog returns anything other than
        /// true (cancel or close), the method does nothing.
        /// </summary>
        private void OnSaveAs(object sender, ExecutedRoutedEventArgs e)
        {
            var control = new SaveAsControl(Project.Current);
            var folderDialog = new ContentDialog(control, Engine.LocalizeDictionary.GetString("SaveAs"))
            {
                Width = 450,
                Height = 170,
                ResizeMode = ResizeMode.NoResize
            };

            var result = folderDialog.ShowDialog();
            if (result != true) return;

            // The display name must be set before CloneProject and ExportToService use it.
            Project.Current.DisplayName = control.DisplayName;
            var managedProject = ManagedProjectServiceFacade.ManagedProject;
            // Activities are replaced by managedProject.Activities.Clone(null) only when a managed
            // project exists. Otherwise the project keeps its own activities.
            if (managedProject != null)
            {
                Project.Current.Activities = managedProject.Activities.Clone(null);
            }
            Project.Current.WriteCountersLocal();
            // The project is written as project.ipsx inside the folder path that CloneProject
            // returns for the new display name.
            Project.Current.SaveAs(CloneProject(control.DisplayName) + @"\project.ipsx");
            // Undo history is cleared after the save.
            UndoManager.Clear();

            // The project is registered with the service. The returned managed project's Id is
            // then used to load the new copy through OnLoadingProject.
            managedProject = ManagedProjectServiceFacade.ExportToService(Project.Current);
            OnLoadingProject(managedProject.Id, Project.Current.DisplayName);
        }

        #endregion

        private static bool CanDeleteProject(string projectName)
        {
            // Returns true for every project name.
            return true;
        }

        /// <summary>
        /// May run off the UI thread. The matching open project is therefore closed through a
        /// synchronous Dispatcher.Invoke. The name match uses ordinal, case-sensitive Equals on
        /// DisplayName.
        /// </summary>
        private void OnDeleteProject(string projectName, bool preserveCache)
        {
            if (Project.Current != null && Project.Current.DisplayName.Equals(projectName))
            {
                Dispatcher.Invoke(new Action(() => CloseProject(false)));
            }

            // The data folder is always removed when present: DataDir\Projects\<name>.
            var dataPath = Path.Combine(SystemVariables.GetDataDir(), "Projects", projectName);
            if (Directory.Exists(dataPath))
            {
                TryDeleteDirectory(new DirectoryInfo(dataPath));
            }
            // With preserveCache set, the method stops here. The cache is kept and the close-menu
            // state is left as it was.
            if (preserveCache) return;

            // The cache folder is DataDir\Cache\<name>.
            var cachePath = Path.Combine(SystemVariables.GetDataDir(), "Cache", projectName);
            if (Directory.Exists(cachePath))
            {
                TryDeleteDirectory(new DirectoryInfo(cachePath));
            }

            // When no project remains open, the close menu is greyed out (opacity 0.3) and
            // IsLimitedOnStart is set.
            if (Project.Current != null) return;

            btnCloseMenu.IsEnabled = false;
            btnCloseMenu.Opacity = 0.3;
            IsLimitedOnStart = true;
        }

        #region Menu Diag
        /// <summary>
        /// The Project and Cache options are offered only while a managed project exists; Log is
        /// always offered. If the dialog confirms, the chosen options go to OnExportCurrent with
        /// openLast false.
        /// </summary>
        private void ExportDiagData(Window owner)
        {
            var exist = ManagedProjectServiceFacade.ManagedProject != null;
            var defaultOptions = new ExportUiOptions
            {
                ShowProject = exist,
                ShowCache = exist,
                ShowLog = true,
                Question = false,
                Description = Engine.LocalizeDictionary.GetString("ExportOptions")
            };

            if (ExportDialog.ShowDialog(owner, defaultOptions, Engine.LocalizeDictionary.GetString("ExportDiagData"), null))
            {
                OnExportCurrent(ExportDialog.Options, false, owner);
            }
        }

        private void OnExceptionEvent(AppEvent appEvent)
        {
            // UserException instances are ignored here. This includes the ones StoreFiles raises
            // from IOExceptions.
            if (appEvent.Exception is UserException) return;

            // The message text comes from Parameter. Without a non-empty string, the event is left
            // unhandled.
            var text = appEvent.Parameter as string;
            if (string.IsNullOrEmpty(text))
            {
                return;
            }

            try
            {
                // ExportDiagData is passed to the message box together with this window and the
                // error text.
                CMessageBox.Show(null, ExportDiagData, this, text, true,
                    Engine.LocalizeDictionary.GetString("Error"));
            }
            catch
            {
            }

            // Marked handled even if showing the box threw, because that exception is swallowed
            // above.
            appEvent.IsHandled = true;
        }

        public event ExceptionEventHandler ExceptionEvent;

        /// <summary>
        /// Re-enters itself on the UI thread via a synchronous Dispatcher.Invoke, so a background
        /// caller waits until handling finishes.
        /// </summary>
        public void SendExceptionEvent(AppEvent appEvent)
        {
            if (!CheckAccess())
            {
                Dispatcher.Invoke(new Action(() => SendExceptionEvent(appEvent)));
                return;
            }

            string name = appEvent.Name;
            // Only events named "exception" (ignoring case) are forwarded. Null, blank or other
            // names are dropped.
            if (string.IsNullOrWhiteSpace(name) || !string.Equals("exception", name, StringComparison.InvariantCultureIgnoreCase))
            {
                return;
            }

            // The handler is copied to a local so a subscriber removed after the null check cannot
            // cause a null call.
            var handler = ExceptionEvent;
            if (handler == null)
            {
                return;
            }

            try
            {
                handler(appEvent);
            }
            catch (Exception exception)
            {
                // An exception thrown by a handler is not propagated. It overwrites
                // appEvent.Exception instead.
                appEvent.Exception = exception;
            }
        }
        #endregion

        /// <summary>
        /// When options.Project is set, finds the configuration entry whose Id matches the open
        /// managed project. It throws NoProjectError if there is no managed project, no entries, or
        /// no match. When options.Project is not set, current stays null and only the logs are
        /// exported.
        /// </summary>
        public void OnExportCurrent(ExportOptions options, bool openLast, Window owner)
        {
            ManagedProjectTO current = null;

            if (options.Project)
            {
                var project = ManagedProjectServiceFacade.ManagedProject;
                var configuration = ManagedProjectServiceFacade.ProjectManagerService.CurrentConfiguration;

                if ((project != null) && (configuration.AllProjects != null)
                    && configuration.AllProjects.Any())
                {
                    current = configuration.AllProjects.FirstOrDefault(t => t.Id == project.Id);
                }

                if (current == null)
                    throw new Exception(Engine.LocalizeDictionary.GetString("NoProjectError"));

            }

            OnExportProject(current, options, openLast, owner);
        }

        public void OnExportProject(ManagedProjectTO current, ExportOptions options, bool openLast, Window owner)
        {
            // A null list tells OnExportProjects to skip the project zip.
            var list = current != null ? new[] { current } : null;
            OnExportProjects(list, options, openLast, owner);
        }

        /// <summary>
        /// The progress window's cancel callback cancels cts, which stops the task through token.
        /// ShowModalProgress and CMessageBox.ShowModal are undone in the task's finally block. The
        /// task is created unstarted so the continuation is attached before Start runs it.
        /// </summary>
        public void OnExportProjects(ManagedProjectTO[] projects, ExportOptions options, bool openLast, Window owner)
        {
            var cts = new CancellationTokenSource();
            var token = cts.Token;

            IdrsProgressWindow.Show(Engine.LocalizeDictionary.GetString("Exporting"), Engine.LocalizeDictionary.GetString("Exporting"),
                () => cts.Cancel(), owner);
            ShowModalProgress();
            CMessageBox.ShowModal(owner);

            // Start Task
            var task = new Task(() =>
            {
                try
                {
                    Log.TraceInformation("OnExportProjects");

                    // Project export and log export are independent. When both run, the user gets
                    // two zip files and two save dialogs in turn.
                    if (projects != null && projects.Any())
                    {
                        // The first project's name becomes the default file name, even when
                        // several projects are exported.
                        var name = projects.First().Name;
                        var file = DoExportProjects(projects, options.Cache, token);
                        Log.TraceInformation("OnExportProjects: project {0}", name);
                        // Dispatcher.Invoke blocks the task until the user closes the save dialog.
                        // The temp file therefore stays in place while EndExport moves or deletes
                        // it.
                        Dispatcher.Invoke(() => EndExport(file, name));
                    }

                    if (options.Log != RenvaVel.LogType.None)
                    {
                        // The default log zip name is the application name plus " Logs - " and a
                        // yyyyMMdd_HHmmss timestamp.
                        var name = SystemVariables.ApplicationName + " Logs - " + DateTime.Now.ToString("yyyyMMdd_HHmmss");
                        // LogType.Extended additionally adds the system information dump.
                        var file = DoExportLogs(options.Log == RenvaVel.LogType.Extended, token);
                        Log.TraceInformation("OnExportProjects: log {0}", name);
                        Dispatcher.Invoke(() => EndExport(file, name));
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
            // Runs after the task ends, whether it succeeded, faulted or was cancelled. EndTask
            // receives the task, and OpenLastOrDefault runs only when openLast was requested.
            task.ContinueWith(t =>
            {
                EndTask(t);
                if (openLast)
                {
                    OpenLastOrDefault();
                }
            }, TaskContinuationOptions.AttachedToParent);
            task.Start();
            // End Task
        }

        /// <summary>
        /// Runs a program hidden and blocks the calling thread until it exits or the token is
        /// cancelled. It returns true only for exit code 0. Output is not captured; callers
        /// redirect it inside the command line.
        /// </summary>
        private static bool GetExeOutput(string fileName, string arguments, string workingDir, CancellationToken token)
        {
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
                },
            };

            // Configure the process's exit event handler, before the start so a quick exit is not missed
            process.Exited += delegate { tcs.TrySetResult(process.ExitCode == 0); };

            process.Start();

            // When the CancellationToken is set kill the process and mark the Task as cancelled
            token.Register(() =>
            {
                try
                {
                    if (!process.HasExited) process.Kill();
                    tcs.TrySetResult(false);
                }
                catch (Exception ex)
                {
                    Log.TraceException(ex);
                }
            });

            // Blocks on Result, so this must run on a background thread, as it does under
            // OnExportProjects.
            return tcs.Task.Result;
        }

        /// <summary>
        /// Creates a timestamped folder under TempDir and builds system.txt in it: application
        /// name, version, trial title, serial number, one line per licence feature, the CLR
        /// version, and systeminfo output. It then has msinfo32 write system.nfo. Returns the
        /// folder only if both external tools succeed; otherwise it returns null.
        /// </summary>
        private string DumpInfo(CancellationToken token)
        {
            var useUI = IdrsProgressWindow.Instance != null;
            // The folder name has one-second resolution. Two dumps within the same second share
            // the folder, and StreamWriter's append mode adds to the existing system.txt.
            var folder = Path.Combine(SystemVariables.TempDir, DateTime.Now.ToString("yyyyMMddHHmmss"));
            if (!Directory.Exists(folder))
            {
                Directory.CreateDirectory(folder);
            }
            var fileName = Path.Combine(folder, "system.txt");

            if (useUI)
            {
                IdrsProgressWindow.Instance.SetCaption(Engine.LocalizeDictionary.GetString("Features"));
            }

            using (var sw = new StreamWriter(fileName, true))
            {
                sw.WriteLine(SystemVariables.ApplicationName);
                sw.WriteLine("{0} {1}", Engine.LocalizeDictionary.GetString("ProgramVersion"), SystemVariables.ApplicationVersion);

                if (Feature.IsTrial)
                {
                    sw.WriteLine(Feature.TrialTitle);
                }

                sw.WriteLine("{0} {1}", Engine.LocalizeDictionary.GetString("SerialNumber"), Safenet2.Instance.SerialNumber);
                sw.WriteLine();

                foreach (var feature in Safenet2.Instance.Features)
                {
                    var code = feature.ActivationCode;
                    if (string.IsNullOrEmpty(code))
                    {
                        // A missing code is replaced by "UNKNOWN" right-aligned to 36 characters,
                        // which means 29 leading spaces, so the column lines up with real codes.
                        code = string.Format("{0,36}", "UNKNOWN");
                    }

                    // Volume features put VolumeInfo between the name and the SafenetId in
                    // parentheses.
                    if (feature.IsVolume)
                    {
                        sw.WriteLine("{0} - {1} {2} ({3})", code, feature.Name, feature.VolumeInfo, feature.SafenetId);
                    }
                    else
                    {
                        sw.WriteLine("{0} - {1} ({2})", code, feature.Name, feature.SafenetId);
                    }
                }
                sw.WriteLine();
            }

            if (useUI)
            {
                IdrsProgressWindow.Instance.SetCaption(Engine.LocalizeDictionary.GetString("SystemInfo"));
            }

            File.AppendAllText(fileName, "Current .NET CLR version: " + Environment.Version + Environment.NewLine);
            var info = Path.Combine(Environment.SystemDirectory, "systeminfo.exe");
            // cmd.exe /C runs systeminfo.exe with >> so its output is appended to the quoted
            // system.txt path.
            var success = GetExeOutput("cmd.exe", "/C " + info + " >> \"" + fileName + "\"", folder, token);

            if (success)
            {
                // fileName is reused as the bare name system.nfo. msinfo32 resolves it against the
                // working directory folder, while nfoFile is the full path used for checks.
                fileName = "system.nfo";
                var nfoFile = Path.Combine(folder, fileName);
                if (File.Exists(nfoFile))
                {
                    File.Delete(nfoFile);
                }

                if (useUI)
                {
                    // This runs on the background task, so the progress window is hidden through
                    // the dispatcher while msinfo32 runs and shown again afterwards. BeginInvoke
                    // only queues the change and does not wait.
                    Dispatcher.BeginInvoke(new Action(() => IdrsProgressWindow.Instance.Hide()));
                }

                info = Path.Combine(Environment.SystemDirectory, "msinfo32.exe");
                success = GetExeOutput(info, "/nfo " + fileName, folder, token);
                if (success)
                {
                    // msinfo32 counts as successful only if it exits with 0 and the .nfo file now
                    // exists.
                    success = File.Exists(nfoFile);
                }

                if (useUI)
                {
                    Dispatcher.BeginInvoke(new Action(() => IdrsProgressWindow.Instance.Show()));
                }
            }

            return success ? folder : null;
        }

        /// <summary>
        /// Static worker that zips each project into one temp file. If the service already has a
        /// project open, that project is closed first and reopened in finally. ready stays true on
        /// an early return, exception or cancellation, so finally deletes the partial zip. Only a
        /// full run clears it and returns the temp path.
        /// </summary>
        private static string DoExportProjects(ManagedProjectTO[] projects,
            bool cache, CancellationToken token)
        {
            var ready = true;
            ManagedProject old = null;
            ZipStorer zipper = null;
            var temp = Path.GetTempFileName();

            try
            {
                //======================================================
                // Capturar los datos del pryecto seleccionado
                //======================================================

                if (ManagedProjectServiceFacade.ProjectOpen)
                {
                    old = ManagedProjectServiceFacade.ManagedProject;
                    ManagedProjectServiceFacade.CloseProject(false);
                }


                zipper = ZipStorer.Create(temp);

                if (IdrsProgressWindow.Instance != null)
                {
                    IdrsProgressWindow.Instance.SetTitle(Engine.LocalizeDictionary.GetString("ExportingProjects"), false);
                }

                foreach (var project in projects)
                {
                    // Each project's entries are grouped under a top-level folder named after the
                    // project.
                    var name = project.Name;

                    if (IdrsProgressWindow.Instance != null)
                    {
                        IdrsProgressWindow.Instance.SetCaption(name);
                    }

                    //===================================================
                    // Se abre el proyecto
                    //===================================================

                    if (!ManagedProjectServiceFacade.OpenProject(project.Id, name))
                        return null;

                    // Loads the project only when a current project exists under a different
                    // display name. RunSynchronously runs the load task on this worker thread.
                    if (Project.Current != null && Project.Current.DisplayName != name)
                    {
                        ManagedProjectServiceFacade.LoadProject().RunSynchronously();
                    }


                    //===================================================
                    // Almacenar los datos del proyecto
                    //===================================================
                    var folder = Path.Combine(SystemVariables.GetDataDir(), "Projects", name);
                    if (folder != null)
                    {
                        // Project data goes under <name>\ in the zip.
                        StoreFiles(folder, name, zipper, token);
                    }
                    token.ThrowIfCancellationRequested();

                    //===================================================
                    // Almacenar la caché (imágenes)
                    //===================================================
                    if (cache)
                    {
                        folder = SystemVariables.GetCacheDirectory(name);
                        if (Directory.Exists(folder))
                        {
                            // Cache images go under <name>\.appdata.
                            StoreFiles(folder, Path.Combine(name, ".appdata"), zipper, token);
                        }
                        token.ThrowIfCancellationRequested();

                        // The batch folder is keyed by the project Id, not its name, and is stored
                        // under <name>\.programdata.
                        folder = Path.Combine(SystemVariables.DefaultRepositoryPath, "LocalProjects", "Batches", project.Id.ToString());
                        if (Directory.Exists(folder))
                        {
                            StoreFiles(folder, Path.Combine(name, ".programdata"), zipper, token);
                        }
                        token.ThrowIfCancellationRequested();
                    }


                    //===================================================
                    // Se deja un registro del backup
                    //===================================================
                    ManagedProjectServiceFacade.Log(Engine.LocalizeDictionary.GetString("Exported"));
                    // Each project is logged as exported and closed before the next one is opened,
                    // and cancellation is checked after each one.
                    ManagedProjectServiceFacade.CloseProject(false);
                    token.ThrowIfCancellationRequested();
                }

                // Clearing ready keeps the finished zip for the caller.
                ready = false;
                return temp;
            }
            finally
            {
                if (zipper != null)
                {
                    zipper.Close();
                    if (ready)
                    {
                        FileIO.TryDelete(temp);
                    }
                }

                // The previously open project is reopened and unlocked even after a failure or
                // cancellation.
                if (old != null)
                {
                    ManagedProjectServiceFacade.OpenProject(old.Id, old.Name);
                    ManagedProjectServiceFacade.TryUnlockProject(old, false);
                }
            }
        }

        /// <summary>
        /// Collects logs into one temp zip: service logs from two folders, both merged under
        /// Service; XtractFS logs; the application's own logs; and, when extended is set, the
        /// DumpInfo folder under System. The same ready flag as DoExportProjects ensures the
        /// partial zip is deleted on any early exit.
        /// </summary>
        private string DoExportLogs(bool extended, CancellationToken token)
        {
            var ready = true;
            ZipStorer zipper = null;
            var temp = Path.GetTempFileName();

            try
            {
                if (IdrsProgressWindow.Instance != null)
                {
                    IdrsProgressWindow.Instance.SetTitle(Engine.LocalizeDictionary.GetString("ExportingLogs"), false);
                }

                zipper = ZipStorer.Create(temp);

                //===================================================
                // Almacenar los logs del service
                //===================================================
                var folder = Path.Combine(SystemVariables.DefaultRepositoryPath, "LocalProjects", "Logs");
                if (Directory.Exists(folder))
                {
                    StoreFiles(folder, "Service", zipper, token);
                }

                folder = Path.Combine(SystemVariables.DefaultRepositoryPath, "Temp", "Logs");
                if (Directory.Exists(folder))
                {
                    StoreFiles(folder, "Service", zipper, token);
                }

                //===================================================
                // Almacenar los logs del XFS
                //===================================================
                folder = XtractFS.Instance.LogsXFSPath;
                if (Directory.Exists(folder))
                {
                    StoreFiles(folder, "XtractFS", zipper, token);
                }


                //===================================================
                // Almacenar los logs del aplicativo
                //===================================================
                Log.StopTracing();
                try
                {
                    StoreFiles(Log.LogDir, "Application", zipper, token);
                }
                finally
                {
                    Log.StartTracing();
                }

                if (extended)
                {
                    token.ThrowIfCancellationRequested();
                    var sub = DumpInfo(token);
                    if (string.IsNullOrEmpty(sub))
                    {
                        // A failed system dump aborts the whole log export. ready is still true,
                        // so the zip is deleted and null reaches EndExport, which then does
                        // nothing.
                        return null;
                    }

                    if (Directory.Exists(sub))
                    {
                        StoreFiles(sub, "System", zipper, token);
                        // The temporary dump folder is removed once its files are in the zip.
                        Directory.Delete(sub, true);
                    }
                }

                ready = false;
                return temp;
            }
            finally
            {
                if (zipper != null)
                {
                    zipper.Close();
                    if (ready)
                    {
                        FileIO.TryDelete(temp);
                    }
                }
            }
        }

        /// <summary>
        /// Ignores a null, empty or missing temp file. Otherwise it asks where to save the zip,
        /// starting in the last chosen folder if it still exists, or else on the Desktop. OK moves
        /// the temp file there and remembers its folder; cancel deletes it.
        /// </summary>
        private static void EndExport(string tempFileName, string fileName)
        {
            if (string.IsNullOrEmpty(tempFileName)) return;
            if (!File.Exists(tempFileName)) return;

            {
                var dialog = new SaveFileDialog();

                string title;
                // TryGetString may leave title empty; GetString is then called as the fallback.
                Engine.LocalizeDictionary.TryGetString("ExportSimple", out title);
                dialog.Title = string.IsNullOrEmpty(title) ? Engine.LocalizeDictionary.GetString("ExportSimple") : title;
                dialog.FileName = fileName;
                dialog.DefaultExt = ".zip";
                // The filter is the localized label followed by |*.zip.
                dialog.Filter = Engine.LocalizeDictionary.GetString("ZipFiles") + "|*.zip";
                var folder = !string.IsNullOrEmpty(_destinationFolder) && Directory.Exists(_destinationFolder)
                    ? _destinationFolder
                    : Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
                dialog.InitialDirectory = folder;

                if (dialog.ShowDialog() == true)
                {
                    var fileOut = dialog.FileName;
                    // _destinationFolder is shared by every later export in this process.
                    _destinationFolder = Path.GetDirectoryName(fileOut);
                    FileIO.TryMove(tempFileName, fileOut);
                }
                else
                {
                    FileIO.TryDelete(tempFileName);
                }
            }
        }

        /// <summary>
        /// Starts the recursive walk with radical equal to source, so entry names are relative to
        /// the root folder. IOExceptions become UserExceptions that keep the message and the
        /// original inner exception.
        /// </summary>
        private static void StoreFiles(string source, string name, ZipStorer zip, CancellationToken token)
        {
            try
            {
                StoreFiles(source, source, name, zip, token);
            }
            catch (IOException ioe)
            {
                throw new UserException(ioe.Message, ioe.InnerException);
            }
        }

        /// <summary>
        /// Adds each file uncompressed (Store), then recurses into subdirectories, checking
        /// cancellation after every file. Every occurrence of radical is removed from the path,
        /// then leading backslashes are trimmed. Example: radical C:\Data\P, file
        /// C:\Data\P\sub\a.txt and name P give the entry P\sub\a.txt.
        /// </summary>
        private static void StoreFiles(string source, string radical, string name, ZipStorer zip, CancellationToken token)
        {
            var files = Directory.EnumerateFiles(source);
            foreach (var file in files)
            {
                var local = file.Replace(radical, string.Empty).TrimStart('\\');
                var fileOut = Path.Combine(name, local);
                zip.AddFile(ZipStorer.Compression.Store, file, fileOut, string.Empty);
                token.ThrowIfCancellationRequested();
            }

            var directories = Directory.EnumerateDirectories(source);
            foreach (var directory in directories)
            {
                StoreFiles(directory, radical, name, zip, token);
            }
        }

        #region Menu Image

        /// <summary>
        /// True when SelectedItem yields a node, whether from the image view or the selection.
        /// </summary>
        private bool HasSelection()
        {
            return (SelectedItem != null);
        }

        private void CanRotate(object sender, CanExecuteRoutedEventArgs e)
        {
            // Without readiness or rotate permission, CanExecute keeps its default false.
            if (!IsReady() || !RotatePermission) return;

            if (IsInDesignMode)
            {
                e.CanExecute = ImageView.IsVisible;
                return;
            }

            var result = false;

            // Needs a selection and either a visible image view or an item whose Type is Batch or
            // later in ItemType's order.
            if (HasSelection())
            {
                if (ImageView.IsVisible)
                {
                    result = true;
                }
                else if (SelectedItem.Type >= ItemType.Batch)
                {
                    result = true;
                }
            }

            e.CanExecute = result;
        }

        /// <summary>
        /// Delegates to ImageViewer.IsReady only when rotation is permitted; otherwise the command
        /// stays disabled.
        /// </summary>
        private void CanAutoRotate(object sender, CanExecuteRoutedEventArgs e)
        {
            if (RotatePermission)
                ImageViewer.IsReady(sender, e);
        }

        private void HasParent(object sender, CanExecuteRoutedEventArgs e)
        {
            var node = SelectedItem;
            // Enabled for any selected node that is not the root.
            e.CanExecute = (node != null) && (!node.IsRoot);
        }

        /// <summary>
        /// Enabled when SelectedItem is deleted or has a deleted side. Failing that, it is enabled
        /// when any of SelectedItems is deleted. Null entries are skipped.
        /// </summary>
        private void CanUndelete(object sender, CanExecuteRoutedEventArgs e)
        {
            if (!IsReady() || !UndeletePermission) return;

            var node = SelectedItem;
            if (node != null)
            {
                if (node.IsDeleted || node.HasDeletedSide)
                {
                    e.CanExecute = true;
                    return;
                }
            }

            var nodes = SelectedItems;
            e.CanExecute = (nodes != null) && nodes.Any(n => n != null && n.IsDeleted);
        }

        #endregion

        #region Menu Project

        private void CanExport(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = CanExport(SelectedItems);
        }

        private void CanExportAll(object sender, CanExecuteRoutedEventArgs e)
        {
            // Export All checks every child of root, not just the selection.
            e.CanExecute = CanExport(root.Children);
        }

        private void CanDiscard(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = CanDiscard(SelectedItems);
        }

        /// <summary>
        /// Returns false when the window is busy, in design mode, the file menu is open, or the
        /// project forbids export. Null or empty input also gives false. Otherwise it returns true
        /// at the first node whose batch has pages and whose managed batch can be exported or
        /// submitted. Nodes lacking a batch, pages or handle are skipped.
        /// </summary>
        private bool CanExport(IEnumerable<Node> nodes)
        {
            if (!IsReady() || IsInDesignMode || isFileMenuOpened) return false;
            if (Project.Current != null && !Project.Current.CanExport) return false;

            if (nodes == null || !nodes.Any()) return false;

            foreach (var node in nodes)
            {
                var batch = node.GetBatch();
                if (batch?.Node == null || !batch.Node.HasPages()) continue;

                var handle = GetManagedBatch(node);
                if (handle == null) continue;

                if (handle.CanExport()) return true;
                if (handle.CanSubmit()) return true;
            }

            return false;
        }

        private bool CanDiscard(IEnumerable<Node> nodes)
        {
            if (!IsReady() || IsInDesignMode || isFileMenuOpened) return false;
            // Discarding is also blocked by the project's CanExport flag. Apart from that, it
            // follows the same node walk as CanExport but asks CanDiscard.
            if (Project.Current != null && !Project.Current.CanExport) return false;

            if (nodes == null || !nodes.Any()) return false;

            foreach (var node in nodes)
            {
                var batch = node.GetBatch();
                if (batch?.Node == null || !batch.Node.HasPages()) continue;

                var handle = GetManagedBatch(node);
                if (handle != null && handle.CanDiscard()) return true;
            }

            return false;
        }

        #endregion

        #region Menu Operation

        /// <summary>
        /// Needs no scan in progress, no running processThread, and a non-deleted selection.
        /// </summary>
        private void CanProcess(object sender, CanExecuteRoutedEventArgs e)
        {
            if (!IsReady() || IsInDesignMode || isFileMenuOpened) return;

            if (Project.Current != null && !Project.Current.CanExport) return;

            var node = SelectedItem;
            // The last clause is false only for a root folder without children. Any other node
            // type, or any non-root folder, qualifies.
            e.CanExecute = !IsScanning && (processThread == null) && (node != null) && (!node.IsDeleted)
                && ((node.Type != ItemType.Folder) || (!node.IsRoot) || node.HasChildren());
        }
        #endregion

        /// <summary>
        /// Resets everything tied to the previous project: history, selection, designer tree
        /// selection, designer path, the document, the image view, details and the field panels. It
        /// then rebuilds the tree from root, shows its first child, and refills global variables.
        /// </summary>
        private void Update()
        {
            ClearHistory();
            Selection.Instance.Clear();

            foreach (var item in DesignerHelper.ProjectTree.SelectedItems)
            {
                item.IsSelected = false;
            }
            _designerPath = null;
            lastOperationTreeSelection = null;

            document = null;
            ImageView.Set(null, null, false, true);
            Details.Set(null);

            // root is created once as a "Home" folder and reused by later calls. Its children are
            // only created while it has none.
            if (root == null)
            {
                root = new RootFolder("Home").Node;
            }

            if (!root.HasChildren())
            {
                root.CreateChildren();
            }

            Fields0.Node = null;
            Fields1.Node = null;
            Fields2.Node = null;

            btnFields.IsChecked = true;

            List.Root = null;
            Tree.Root = root.Item;

            // Shows root's first child, or root itself when it has no children.
            var node = root;

            if ((node.Children != null) && (node.Children.Count > 0))
            {
                node = root.Children[0];
            }

            Show(node, false, true, true, true);

            // Variables are cleared before the system variables are set again, so stale values do
            // not survive.
            GlobalContext.Instance.ClearVariables();
            GlobalContext.Instance.SetSystemVariables();
        }

        #region Properties
        /// <summary>
        /// The image view's node takes precedence while the view is visible. Otherwise the first
        /// node of NodeSelection is returned, or null when nothing is selected.
        /// </summary>
        public Node SelectedItem
        {
            get
            {
                if (ImageView.IsVisible && ImageView.Node != null)
                    return ImageView.Node;

                return (!NodeSelection.Nodes.Any()) ? null : NodeSelection.Nodes[0];
            }
        }
        #endregion
    }
}
