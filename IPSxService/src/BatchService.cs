/*
 * Runs a Windows service that repeatedly walks the managed projects and starts capture, validation
 * and export tasks through a task manager. OnStart prepares the environment and starts three
 * threads: Run, the main project loop; AutoCheck, which calls CheckServices every 3 seconds to
 * follow the settings file, remote server reachability, access control and the connected client
 * user; and autoUpdate, which synchronizes with the server every 5 seconds. The threads share
 * state through volatile flags and lock-guarded properties. Each thread owns an AutoResetEvent
 * that, once set, ends its loop, and KillAll signals them in turn on stop.
 */
using IPSx.Api;
using IPSxCore;
using DraneTia;
using SydaDor;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Configuration;
using System.Configuration.Install;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.AccessControl;
using System.Security.Principal;
using System.ServiceProcess;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Win32;
using System.Net.Mail;

namespace IPSxService
{
    public class BatchService : ManagedService
    {

        //  P R O P E R T I E S

        public static string Description = "VelvaNia File Service";

        /// <summary>
        /// Guards ClientUser and ServiceDelay, which the Run, check and update threads all read or
        /// write.
        /// </summary>
        private object lockObj;
        private Thread thread;
        private Thread updateThread;
        private Thread checkThread;
        /// <summary>
        /// Stop signals: Run, AutoCheck and autoUpdate each wait on their own event with a timeout,
        /// so a timeout means "keep working" and a signal means "leave the loop".
        /// </summary>
        private AutoResetEvent doJob;
        private AutoResetEvent doAutoUpdate;
        private AutoResetEvent doAutoCheck;
        private BatchStatus[] statusToNotify;
        /// <summary>
        /// Last write times of the activation file and the service settings file. Both start at
        /// MinValue plus one second, so a file that is missing on the first check still differs
        /// from the MinValue marker and forces one initial reload.
        /// </summary>
        private DateTime lastActivationsWrite;
        private DateTime lastServicesWrite;
        /// <summary>
        /// Result of the previous activation check, returned unchanged when the activation file has
        /// not changed.
        /// </summary>
        private bool lastCheck;
        /// <summary>
        /// Bit set of activated language modules from the last check: 1, 2 and 4 for the three
        /// module features checked in CheckActivations.
        /// </summary>
        private int lastModuleSet;
        private NotifyHelper notifyHelper;
        private TaskManager taskManager;
        private Process mainProcess;
        private User _clientUser;
        private int _serviceDelay;
        private SynchronizeToServer sync;
        /// <summary>
        /// Written by the check and Run threads and read by the update thread. Synchronization runs
        /// only while all three are true.
        /// </summary>
        private volatile bool serverUsable;
        private volatile bool clientConnected;
        private volatile bool hasShare;
        /// <summary>
        /// Access control loaded from the local repository at start. CheckServices compares every
        /// freshly loaded copy against it.
        /// </summary>
        private AccessControl referenceAccessControl;

        private static string _name;

        public User ClientUser
        {
            get
            {
                lock (lockObj)
                    return _clientUser;
            }
            set
            {
                lock (lockObj)
                    _clientUser = value;
            }
        }

        public int ServiceDelay
        {
            get
            {
                lock (lockObj)
                    return _serviceDelay;
            }
            set
            {
                lock (lockObj)
                    _serviceDelay = value;
            }
        }

        /// <summary>
        /// Caches the service name in a static field. The name is read from the "serviceName" app
        /// setting in the executable's configuration. Any failure, such as a missing file or key,
        /// makes the null Value access throw, which falls back to the default name. An empty
        /// configured value is not cached, so it is read again on the next call.
        /// </summary>
        public static string Name
        {
            get
            {
                if (!string.IsNullOrEmpty(_name))
                    return _name;
                try
                {
                    _name = ConfigurationManager.OpenExeConfiguration("VelvaNia File Service.exe").AppSettings.Settings["serviceName"].Value;
                }
                catch
                {
                    _name = "VelvaNia File Service";
                }
                return _name;
            }
        }


        //  M E T H O D S

        public BatchService()
        {
            this.lockObj = new object();
            this.doJob = new AutoResetEvent(false);
            this.doAutoUpdate = new AutoResetEvent(false);
            this.doAutoCheck = new AutoResetEvent(false);
            this.statusToNotify = new BatchStatus[3]
            {
        BatchStatus.Error,
        BatchStatus.Warning,
        BatchStatus.Done
            };
            this.lastActivationsWrite = DateTime.MinValue.AddSeconds(1.0);
            this.lastServicesWrite = DateTime.MinValue.AddSeconds(1.0);
            this.notifyHelper = new NotifyHelper();
            // The Windows service name comes from the configuration, so the same binary can be
            // installed under another name.
            this.ServiceName = BatchService.Name;
        }

        /// <summary>
        /// Called every 3 seconds by AutoCheck. It reloads service settings when their file
        /// changed, decides whether to rebuild the remote connection, refreshes access control and
        /// tracks the connected client user. Returns early until OnStart has found a local service.
        /// </summary>
        private void CheckServices()
        {
            if (this.localService == null)
                return;
            ProjectManager currentConfiguration = this.localService.ProjectManagerService.CurrentConfiguration;
            string path = Path.Combine(currentConfiguration.RepositoryPath, "Server");
            bool reconnect = false;
            string manageProjectServicesFilePath = ManagedProjectServiceSettings.ServiceSettingsPath;
            bool serverReachable = false;
            // A missing settings file counts as a change only once: the marker is set to MinValue,
            // so later checks with the file still absent do nothing.
            if (string.IsNullOrEmpty(manageProjectServicesFilePath) || !File.Exists(manageProjectServicesFilePath))
            {
                if (this.lastServicesWrite != DateTime.MinValue)
                {
                    reconnect = true;
                    this.lastServicesWrite = DateTime.MinValue;
                }
            }
            else
            {
                FileInfo fileInfo = new FileInfo(manageProjectServicesFilePath);
                DateTime lastWriteTime = fileInfo.LastWriteTime;
                // A file written less than 3 seconds ago is not taken yet. Its time is not stored,
                // so it is picked up on a later check. Example: written 1 s ago gives reconnect
                // false; 4 s later, with the time still different, it gives true.
                reconnect = lastWriteTime != this.lastServicesWrite && (DateTime.Now - lastWriteTime).TotalSeconds > 3.0;
                if (reconnect)
                    this.lastServicesWrite = lastWriteTime;
            }
            if (reconnect)
            {
                ManagedProjectServiceSettings.Load();
                ManagedProjectServiceSettings settings = ManagedProjectServiceSettings.Settings;
                this.ServiceDelay = settings.ServiceDelay;
                // When remote mode is off or no server is configured, reconnect stays true after a
                // reload, so the connection is always rebuilt in that case.
                if (settings.UseRemoteServer && settings.CurrentServer != null)
                {
                    // After a reload, the connection is only rebuilt when the remote mode or the
                    // server name actually changed. Otherwise reconnect becomes false, and the ping
                    // branch below re-evaluates availability.
                    reconnect = this.useRemote != settings.UseRemoteServer;
                    if (!reconnect)
                        reconnect = !string.Equals(this.hostName, settings.CurrentServer.Name);
                }
                // hostName becomes empty when no server is configured, so enabling a server later
                // always differs by name.
                this.hostName = settings.CurrentServer != null ? settings.CurrentServer.Name : string.Empty;
                this.useRemote = settings.UseRemoteServer;
            }
            // serverReachable holds whether the server is reachable right now. A change from the last known
            // serverUsable forces a reconnect and a notification.
            if (!reconnect && this.useRemote)
            {
                // Without a remote service object, CheckRemoteService alone decides whether to
                // reconnect, and the server counts as unreachable for this pass.
                ManagedProjectRemoteService remoteService = ManagedProjectServiceFacade.RemoteService;
                if (remoteService == null)
                {
                    reconnect = ManagedProjectServiceFacade.CheckRemoteService();
                    serverReachable = false;
                }
                else
                {
                    remoteService.CheckAvailability();
                    serverReachable = remoteService.Available;
                    if (serverReachable)
                    {
                        try
                        {
                            remoteService.Ping();
                        }
                        catch (Exception ex)
                        {
                            IPSxCore.Log.TraceInformation("Server ping exception: " + ex.Message);
                            serverReachable = false;
                        }
                    }
                    // Reconnect only when reachability flipped. Example: serverUsable is true and
                    // Ping throws, so serverReachable is false, reconnect is true and the
                    // connection is rebuilt and reported as disconnected.
                    reconnect = serverReachable != this.serverUsable;
                }
            }
            if (reconnect)
            {
                // serverUsable is cleared before rebuilding, so the update thread skips
                // synchronization while SetRemoteService replaces the remote service.
                this.serverUsable = false;
                ManagedProjectServiceFacade.SetRemoteService(this.useRemote);
                // In local mode this is always false, so a reconnect there is logged and notified
                // as "Server disconnected".
                serverReachable = this.useRemote && ManagedProjectServiceFacade.RemoteService != null;
                this.serverUsable = serverReachable;
                string message = "Server " + (serverReachable ? "connected" : "disconnected");
                this.ServiceLog(message);
                this.notifyHelper.Notify(message, IPSxCore.NotifyIcon.None);
            }
            AccessControl accessControl = null;
            // Access control comes from the server when it is reachable. If the download or the
            // following ping fails, it comes from the "Server" copy in the repository. In local
            // mode, or if nothing was loaded, it comes from the repository root.
            if (this.useRemote)
            {
                if (serverReachable)
                {
                    ManagedProjectRemoteService remote = ManagedProjectServiceFacade.RemoteService;
                    try
                    {
                        accessControl = AccessControl.Download(remote as ProjectManagerRemoteService);
                        remote.Ping();
                    }
                    catch (Exception ex)
                    {
                        this.Log("Connection error", ex.Message);
                        serverReachable = false;
                    }
                }
                if (!serverReachable)
                    accessControl = AccessControl.Load(path);
            }
            if (accessControl == null)
                accessControl = AccessControl.Load(currentConfiguration.RepositoryPath);
            // When the loaded copy differs from the reference, the reference is first pushed into
            // the server configuration, whose groups, permissions and users are saved to the
            // "Server" folder. It is then applied to the local configuration. A server failure is
            // only logged; the local update still runs.
            if (this.referenceAccessControl.HasChanges(accessControl))
            {
                if (serverReachable)
                {
                    try
                    {
                        ProjectManager serverConfiguration = ManagedProjectServiceFacade.RemoteService.ProjectManagerService.CurrentConfiguration;
                        serverConfiguration.AccessControl.Update(this.referenceAccessControl, true);
                        if (!Directory.Exists(path))
                            Directory.CreateDirectory(path);
                        serverConfiguration.SaveGroups(path);
                        serverConfiguration.SavePermissions(path);
                        serverConfiguration.SaveUsers(path);
                    }
                    catch (Exception ex)
                    {
                        this.Log("Connection error", ex.Message);
                    }
                }
                currentConfiguration.AccessControl.Update(this.referenceAccessControl, false);
            }
            Guid clientId = this.localService.GetClientId();
            // The automatic user is treated the same as no client, so it never becomes ClientUser.
            if (clientId == User.AutomaticUserId)
                clientId = Guid.Empty;
            bool clientChanged;
            // Example: ClientUser is null and the id is empty, so nothing changed. ClientUser is
            // set and the id becomes empty, so it changed and ClientUser is cleared, which stops
            // synchronization through clientConnected.
            if (this.ClientUser == null)
            {
                clientChanged = clientId != Guid.Empty;
            }
            else
            {
                Guid id = this.ClientUser.Id;
                clientChanged = clientId != id;
            }
            if (clientChanged)
            {
                // An id not found among the configuration's users also leaves ClientUser null and
                // clientConnected false.
                this.ClientUser = clientId == Guid.Empty ? null : currentConfiguration.Users.FirstOrDefault(u => u.Id == clientId);
                this.clientConnected = this.ClientUser != null;
            }
        }
        /// <summary>
        /// Runs at the start of every Run cycle. It re-reads licensing only when the activation
        /// file in the shared data directory changed, using the same missing-file and 3-second
        /// rules as CheckServices. Otherwise it returns the previous result. Returns whether
        /// background processing is licensed.
        /// </summary>
        private bool CheckActivations()
        {
            bool flag = false;
            string str = Path.Combine(SystemVariables.GetSharedDataDir(), "IPSx", "LocalProjects", "lservrc");
            if (string.IsNullOrEmpty(str) || !File.Exists(str))
            {
                if (this.lastActivationsWrite != DateTime.MinValue)
                {
                    flag = true;
                    this.lastActivationsWrite = DateTime.MinValue;
                }
            }
            else
            {
                FileInfo fileInfo = new FileInfo(str);
                DateTime lastWriteTime = fileInfo.LastWriteTime;
                flag = lastWriteTime != this.lastActivationsWrite && (DateTime.Now - lastWriteTime).TotalSeconds > 3.0;
                if (flag)
                    this.lastActivationsWrite = lastWriteTime;
            }
            if (!flag)
                return this.lastCheck;
            // Re-initializes the existing licensing instance or creates one, then clears cached
            // active features, so the Feature queries below see the new file.
            if (Safenet2.HasInstance)
                Safenet2.Instance.ReInit();
            else
                Safenet2.Create(null);
            Feature.ResetActiveFeatures();
            bool active = Feature.HasBackgroundProcessing();
            this.hasShare = Feature.HasShare();
            if (active)
            {
                this.ServiceLog("ActivationOk");
                this.notifyHelper.Notify("ActivationOk", IPSxCore.NotifyIcon.None);
            }
            else
            {
                this.ServiceLog("NoValidBatchServiceLicense");
                this.notifyHelper.Notify("NoValidBatchServiceLicense", IPSxCore.NotifyIcon.None);
            }
            // Builds the module bit set. Example: the first and third module features activated
            // gives 1 + 4 = 5.
            int num = 0;
            if (Feature.IsActivated("IPS_10X_Arabic"))
                ++num;
            if (Feature.IsActivated("IPS_10X_Hebrew"))
                num += 2;
            if (Feature.IsActivated("IPS_10X_Asian"))
                num += 4;
            // If processing was already active and the module set changed, the process exits with
            // code 1. While processing was not active, Manager.Start runs with all modules on each
            // change. That includes the first change after startup, because lastCheck starts
            // false.
            if (this.lastCheck)
            {
                if (num != this.lastModuleSet)
                    Environment.Exit(1);
            }
            else
                Manager.Start(true, Modules.All, true);
            this.lastModuleSet = num;
            this.lastCheck = active;
            return active;
        }

        /// <summary>
        /// Logs and notifies the stop, then runs KillAll on a separate STA thread. OnStop therefore
        /// returns without waiting for the worker threads' joins of up to 3 seconds each.
        /// </summary>
        protected override void OnStop()
        {
            this.ServiceLog("Stopped");
            this.notifyHelper.Notify(BatchService.Name + " " + WPFLocalizeExtension.Engine.LocalizeDictionary.GetString("Stopped"), IPSxCore.NotifyIcon.None);
            TrayIconNotification.StopNotifications();
            Thread thread = new Thread(new ThreadStart(this.KillAll)) { Name = "KillAll" };
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
        }

        protected override void OnPause()
        {
        }

        protected override void OnContinue()
        {
        }

        /// <summary>
        /// Configures global context and system variables before any project code runs. The working
        /// directory becomes the install directory, so relative paths resolve there.
        /// </summary>
        protected override void OnStart(string[] args)
        {
            Directory.SetCurrentDirectory(SystemVariables.InstallDir);
            GlobalContext.KeepOriginal = true;
            GlobalContext.AutoCreateBatch = true;
            GlobalContext.BackgroundProcessing = true;
            SystemVariables.IsService = true;
            // The executable's file name selects the application root directory and service name.
            // Four names are recognized, each with its hosting-process variant; any other name
            // leaves the loaded values untouched.
            string fileName = Process.GetCurrentProcess().Modules[0].FileName;
            string fileNameWithoutExtension = Path.GetFileName(fileName);
            if (fileNameWithoutExtension == "VelvaNia File Service.exe" || fileNameWithoutExtension == "VelvaNia File Service.vshost.exe")
            {
                SystemVariables.AppRootDir = "VelvaNia File";
                SystemVariables.ServiceName = "VelvaNia File Service";
            }
            if (fileNameWithoutExtension == "IPSxServiceForXtract.exe" || fileNameWithoutExtension == "IPSxServiceForXtract.vshost.exe")
            {
                SystemVariables.AppRootDir = "IPSxForXtract";
                SystemVariables.ServiceName = "IPSxServiceForXtract";
            }
            if (fileNameWithoutExtension == "xFlowCaptureService.exe" || fileNameWithoutExtension == "xFlowCaptureService.vshost.exe")
            {
                SystemVariables.AppRootDir = "xFlowCapture";
                SystemVariables.ServiceName = "xFlowCaptureService";
            }
            if (fileNameWithoutExtension == "M-Files Capture Service.exe" || fileNameWithoutExtension == "M-Files Capture Service.vshost.exe")
            {
                SystemVariables.AppRootDir = "M-Files Capture";
                SystemVariables.ServiceName = "M-Files Capture Service";
            }
            string appName = null;
            // Outside the hosting process, the application name is the last folder of the base
            // directory. Example: a base directory "C:\Apps\Tool\" becomes "C:\Apps\Tool" after
            // GetDirectoryName, then "Tool". Under the hosting process a fixed default name is
            // used.
            if (fileName.Substring(fileName.Length - 10).CompareTo("vshost.exe") != 0)
                appName = Path.GetDirectoryName(AppDomain.CurrentDomain.BaseDirectory);
            if (appName != null)
            {
                int length = appName.LastIndexOf("\\");
                if (length > -1)
                    appName = appName.Substring(length + 1);
            }
            else
                appName = "MelmeNex Express";
            SystemVariables.ApplicationName = appName;
            SystemVariables.IsSharedData = true;
            Safenet2.Create(null);
            Core.Context = new Context();
            SystemVariables.Load();
            Manager.CheckIdrsDlls();
            Manager.CheckIdrsResources();
            string dataDir = SystemVariables.GetDataDir();
            // Seeds the data directory from the archive only when userSettings.xml is missing.
            // Existing settings are left alone.
            if (!File.Exists(Path.Combine(dataDir, "userSettings.xml")))
                Manager.CopyFiles("DataMain.zip", dataDir, false);
            string localRepositoryPath = ProjectManager.LocalRepositoryPath;
            string version1 = Manager.GetVersion(Path.Combine(SystemVariables.InstallDir, "Install.xml"), "system");
            // When the user copy of Install.xml in the local repository has a different "user"
            // version than the "system" version, the local projects archive is unpacked. The user
            // version is then stamped, so this happens once per version change.
            if (Manager.GetVersion(Path.Combine(localRepositoryPath, "Install.xml"), "user") != version1)
            {
                Manager.CopyFiles("LocalProjects\\LocalProjects.zip", ProjectManager.LocalRepositoryPath, false);
                Manager.SetVersion(Path.Combine(localRepositoryPath, "Install.xml"), version1);
            }
            // The thread's UI culture drives localization, the default OCR language and all three
            // culture settings.
            CultureInfo currentUiCulture = Thread.CurrentThread.CurrentUICulture;
            WPFLocalizeExtension.Engine.LocalizeDictionary.Instance.Culture = currentUiCulture;
            OcrSettings.DefaultLanguage = Languages.GetIdrsLanguage(currentUiCulture);
            IPSxGlobal.Instance.InterfaceCulture =
            IPSxGlobal.Instance.ParsingCulture =
            IPSxGlobal.Instance.FormattingCulture = currentUiCulture;
            // The service acts as the automatic user on a multi-client local repository.
            ProjectManager.CurrentUser = User.AutomaticUser;
            ManagedProjectServiceFacade.ReposType = ReposType.MultiClientLocal;
            ConnectorMail.IsPegasusMode = true;
            this.localService = ManagedProjectServiceFacade.LocalService;
            // Without a local service only an event log entry is written. No thread starts, and
            // CheckServices and KillAll have no worker threads to use.
            if (this.localService == null)
            {
                this.EventLog.WriteEntry("No local service available. Exiting.");
            }
            else
            {
                IPSxCore.Log.LogLevel = ManagedProjectServiceSettings.Settings.ServiceLogLevel;
                PluginManager.Application = this;
                PluginManager.Application.Event += new AppEventHandler(this.OnAppEvent);
                this.localService.GetClientId();
                ProjectManager currentConfiguration = this.localService.ProjectManagerService.CurrentConfiguration;
                // Baseline access control that CheckServices compares every later load against.
                this.referenceAccessControl = AccessControl.Load(currentConfiguration.RepositoryPath);
                this.sync = new SynchronizeToServer();
                this._projectTrackers = new Dictionary<Guid, ProjectTracker>();
                this.taskManager = new TaskManager() { Tasks = ManagedProjectServiceSettings.Settings.ServiceTasks };
                this.mainProcess = Process.GetCurrentProcess();
                // The main loop runs at above-normal priority on an STA thread. Run reads the
                // fields set just above, so they must be assigned before Start.
                this.thread = new Thread(new ThreadStart(this.Run)) { Priority = ThreadPriority.AboveNormal };
                this.thread.SetApartmentState(ApartmentState.STA);
                this.thread.Start();
                this.StartAutoCheck();
                this.StartAutoUpdate();
                this.ServiceLog("Started");
                this.notifyHelper.Notify(BatchService.Name + " " + WPFLocalizeExtension.Engine.LocalizeDictionary.GetString("Started"), IPSxCore.NotifyIcon.None);
            }
        }

        /// <summary>
        /// Stops threads in order: check and update threads first, then the Run loop through doJob.
        /// A Run thread still alive after 3 s is aborted, and UnlockAll releases what it may have
        /// held. Manager and task manager processes are stopped last.
        /// </summary>
        private void KillAll()
        {
            this.StopAutoCheck();
            this.StopAutoUpdate();
            if (this.thread != null)
            {
                this.doJob.Set();
                if (!this.thread.Join(3000))
                {
                    this.thread.Abort();
                    this.UnlockAll();
                }
                this.thread = null;
            }
            Manager.Stop();
            this.taskManager.KillAll();
        }

        /// <summary>
        /// Does nothing while a check thread exists. The event is reset first, so a signal left
        /// from an earlier stop cannot end the new loop at once.
        /// </summary>
        private void StartAutoCheck()
        {
            if (this.checkThread != null)
                return;
            this.doAutoCheck.Reset();
            this.checkThread = new Thread(new ThreadStart(this.AutoCheck))
            {
                Name = "Check"
            };
            this.checkThread.SetApartmentState(ApartmentState.STA);
            this.checkThread.Start();
        }

        /// <summary>
        /// Signals the loop, waits up to 3 s, aborts if still running, then resets the event so a
        /// later StartAutoCheck starts clean.
        /// </summary>
        private void StopAutoCheck()
        {
            if (this.checkThread == null)
                return;
            this.doAutoCheck.Set();
            if (!this.checkThread.Join(3000))
                this.checkThread.Abort();
            this.checkThread = null;
            this.doAutoCheck.Reset();
        }

        private void StartAutoUpdate()
        {
            if (this.updateThread != null)
                return;
            this.doAutoUpdate.Reset();
            this.updateThread = new Thread(new ThreadStart(this.autoUpdate))
            {
                Name = "Update"
            };
            this.updateThread.SetApartmentState(ApartmentState.STA);
            this.updateThread.Start();
        }

        private void StopAutoUpdate()
        {
            if (this.updateThread == null)
                return;
            this.doAutoUpdate.Set();
            if (!this.updateThread.Join(3000))
                this.updateThread.Abort();
            this.updateThread = null;
            this.doAutoUpdate.Reset();
        }

        /// <summary>
        /// Synchronization loop: the wait is 5 s minus the time since the last pass began, with at
        /// least 1 ms. Example: a sync taking 2 s leaves a wait of about 3 s; one taking 6 s leaves
        /// 1 ms. A signal on doAutoUpdate ends the loop.
        /// </summary>
        protected void autoUpdate()
        {
            DateTime dateTime = DateTime.MinValue;
            while (true)
            {
                int millisecondsTimeout = 5000 - (int)DateTime.Now.Subtract(dateTime).TotalMilliseconds;
                if (millisecondsTimeout < 1)
                    millisecondsTimeout = 1;
                if (!this.doAutoUpdate.WaitOne(millisecondsTimeout))
                {
                    dateTime = DateTime.Now;
                    // Synchronizes only with a usable server, a connected client user and the
                    // share feature activated. A failing Run is logged and retried on the next
                    // pass.
                    if (this.serverUsable && this.clientConnected && this.hasShare)
                    {
                        bool failed = false;
                        string errorMessage = string.Empty;
                        this.sync.Init(ManagedProjectServiceFacade.RemoteService, this.ClientUser);
                        try
                        {
                            this.sync.Run();
                        }
                        catch (Exception ex)
                        {
                            failed = true;
                            errorMessage = ex.Message;
                        }
                        if (failed)
                            this.Log("Synchronizer exception", errorMessage);
                    }
                }
                else
                    break;
            }
        }

        /// <summary>
        /// Runs CheckServices every 3 seconds until signalled, then logs out of the remote service
        /// if one exists.
        /// </summary>
        protected void AutoCheck()
        {
            while (!this.doAutoCheck.WaitOne(3000))
                this.CheckServices();
            if (ManagedProjectServiceFacade.RemoteService != null)
                ManagedProjectServiceFacade.RemoteService.Logout();
        }

        /// <summary>
        /// Main processing loop. After startup cleanup, each cycle checks activations, reloads
        /// projects and visits every project once in round-robin order, starting tasks through the
        /// task manager. Cycles are separated by ServiceDelay pauses that also serve as stop
        /// checks. A set doJob ends the method, either by break or by return.
        /// </summary>
        protected void Run()
        {
            UserSettings current = UserSettings.Current;
            this.RemoveAllError();
            this.UnlockAll();
            this.RemoveAllLocks();
            WatchedFileUtils.CheckIndexFile();
            // Project where the next cycle starts. It is set whenever a project is skipped because
            // the task manager was full.
            Guid parentId = Guid.Empty;
            ProjectManager currentConfiguration = this.localService.ProjectManagerService.CurrentConfiguration;
            ManagedProjectServiceSettings settings = ManagedProjectServiceSettings.Settings;
            EmailService emailService = settings.EmailService;
            this.ServiceDelay = settings.ServiceDelay;
            ProcessPriorityClass priorityClass = this.mainProcess.PriorityClass;
            this.ServiceLog("Task manager uses " + this.taskManager.Tasks + " slots");
            this.ServiceLog("Service delay set to " + this.ServiceDelay + " ms");
            while (true)
            {
                // Refreshes the process so an external priority change is seen and passed to the
                // running tasks.
                this.mainProcess.Refresh();
                if (priorityClass != this.mainProcess.PriorityClass)
                {
                    this.ServiceLog("Updating priority from " + priorityClass.ToString() + " to " + this.mainProcess.PriorityClass.ToString());
                    priorityClass = this.mainProcess.PriorityClass;
                    this.taskManager.UpdatePriorities(priorityClass);
                }
                bool failed = false;
                try
                {
                    this.CheckActivations();
                    XtractFS.Instance.GenerateLicense();
                    this.currentService = this.localService;
                    this.currentProject = null;
                    this.currentBatch = null;
                    currentConfiguration.LoadManagedProjects(false);
                    // A 1 ms wait polls for a stop request without pausing the cycle.
                    if (this.doJob.WaitOne(1))
                        break;
                    ManagedProjectTO[] projects = this.currentService.Projects.ToArray();
                    // With no projects the loop just sleeps for ServiceDelay, which also works as
                    // the stop check.
                    if (!projects.Any())
                    {
                        if (this.doJob.WaitOne(this.ServiceDelay))
                            break;
                    }
                    else
                    {
                        List<Guid> projectIds = projects.Select(p => p.Id).ToList();
                        this.taskManager.Synchronize(projectIds.ToArray());
                        // Rotates the visit order. Example: projects [A, B, C] with parentId B
                        // gives B, C, A. Since taskManagerFull stays set, every later automatic
                        // project in the cycle also overwrites parentId. So with A, B and C all
                        // automatic and the manager full at A, the next cycle starts at C.
                        int startIndex = projectIds.IndexOf(parentId);
                        if (startIndex < 0)
                            startIndex = 0;
                        int count = projectIds.Count;
                        bool taskManagerFull = false;
                        bool taskStarted = false;
                        for (int index1 = 0; index1 < projectIds.Count; ++index1)
                        {
                            Guid pid = projectIds[(startIndex + index1) % count];
                            this.currentProject = this.currentService.GetManagedProject(pid, false);
                            this.currentBatch = null;
                            // In remote mode only shared projects are processed. The others are
                            // skipped entirely.
                            if (!this.useRemote || this.currentProject.ShareProject)
                            {
                                ProjectTracker projectTracker;
                                // Trackers live across cycles and are keyed by project id. Init
                                // refreshes an existing tracker with the reloaded project.
                                if (this._projectTrackers.TryGetValue(this.currentProject.Id, out projectTracker))
                                    projectTracker.Init(this.currentProject);
                                else
                                    this._projectTrackers[this.currentProject.Id] = projectTracker = new ProjectTracker(this.currentProject);
                                string projectError = this.currentService.GetProjectError(pid, false);
                                // A project in error still has its completed tasks consumed and
                                // their logs appended. The notification and optional email are
                                // sent only on the transition into error, which IsOnError records.
                                if (!string.IsNullOrEmpty(projectError))
                                {
                                    foreach (ProjectTask projectTask in this.taskManager.ConsumeCompletedTasks(pid))
                                        this.localService.ConcatLog("IPSxConsole-" + projectTask.pid.ToString());
                                    if (!projectTracker.IsOnError)
                                    {
                                        projectTracker.IsOnError = true;
                                        this.notifyHelper.Notify(this.currentProject.Name + " - " + projectError, NotifyIcon.Error);
                                        if (settings.EmailOnError)
                                        {
                                            MailMessage message = emailService.CreateMessage(WPFLocalizeExtension.Engine.LocalizeDictionary.GetString("Error") + " - " + this.currentProject.Name, projectError, true, (IEnumerable<string>)null);
                                            emailService.TrySend(message);
                                        }
                                    }
                                }
                                else
                                {
                                    // Clearing the flag lets the next error notify again.
                                    projectTracker.IsOnError = false;
                                    bool updateRequired = projectTracker.UpdateRequired();
                                    // When an update is needed and loading fails, the project is
                                    // skipped for this cycle. SetUpdated is not called, so the
                                    // update is retried next cycle.
                                    if (updateRequired && !this.LoadManagedProject())
                                    {
                                    }
                                    else
                                    {
                                        if (updateRequired)
                                            projectTracker.SetUpdated();
                                        this.notifyHelper.Init(this.currentProject);
                                        if (this.currentProject.Invoice)
                                            XtractFS.Instance.CleanUpDiscardedBatches();
                                        if (this.currentProject.Capture != null)
                                        {
                                            // Automatic capture runs only for the service group.
                                            // After a project update, or for non-automatic
                                            // capture, the capture task is reset instead of
                                            // started.
                                            if (this.currentProject.Capture.IsAutomatic && this.currentProject.Capture.AuthorizedGroup == Group.ServiceGroupId)
                                            {
                                                if (updateRequired)
                                                    this.taskManager.ResetTask(pid, 0);
                                                else
                                                {
                                                    // Once the task manager is reported full, taskManagerFull
                                                    // stays set for the rest of the cycle. The current
                                                    // project is remembered so the next cycle starts
                                                    // there.
                                                    if (!taskManagerFull)
                                                        taskManagerFull = this.taskManager.IsFull;
                                                    if (taskManagerFull)
                                                    {
                                                        parentId = pid;
                                                    }
                                                    else
                                                    {
                                                        // Before the tracker's first capture, dead batches
                                                        // are removed and cached work is recovered.
                                                        if (projectTracker.FirstTimeFlag)
                                                        {
                                                            this.RemoveDeadBatches();
                                                            this.RecoverFromCache();
                                                        }
                                                        if (this.taskManager.CanCapture(pid))
                                                        {
                                                            taskStarted = this.taskManager.Capture(pid);
                                                            // After a task is started, the loop pauses for
                                                            // ServiceDelay. taskStarted then suppresses the
                                                            // end-of-cycle pause.
                                                            if (taskStarted && this.doJob.WaitOne(this.ServiceDelay))
                                                                return;
                                                        }
                                                    }
                                                }
                                            }
                                            else
                                                this.taskManager.ResetTask(pid, 0);
                                            // Snapshot-based steps need at least one batch.
                                            // Without batches, processing goes straight to
                                            // completed tasks.
                                            BatchSnapshot[] batchSnapshots = this.currentService.GetBatchSnapshots(pid);
                                            if (batchSnapshots != null && batchSnapshots.Length != 0)
                                            {
                                                if (this.doJob.WaitOne(1))
                                                    return;
                                                // Each error batch is emailed once. Non-error
                                                // batches are registered; an error batch that is
                                                // registered gets an email and is forgotten.
                                                // Example: a batch seen ready, then in error, is
                                                // emailed once; on later cycles it is no longer
                                                // registered and gets no email.
                                                if (settings.EmailOnError && settings.EmailOnBatchError)
                                                {
                                                    foreach (BatchSnapshot batchSnapshot in batchSnapshots)
                                                    {
                                                        if (batchSnapshot.Status == ActivityStatus.Error)
                                                        {
                                                            if (projectTracker.IsBatchRegistered(batchSnapshot.Id))
                                                            {
                                                                this.currentBatch = this.currentService.GetManagedBatch(this.currentProject.Id, batchSnapshot.Id);
                                                                projectTracker.ForgetBatch(this.currentBatch.Id);
                                                                MailMessage message = emailService.CreateMessage(string.Format("{0} - {1} / {2}", WPFLocalizeExtension.Engine.LocalizeDictionary.GetString("Error"), this.currentProject.Name, this.currentBatch.Name), this.currentBatch.CurrentActivityStatusComment, true, (IEnumerable<string>)null);
                                                                string sendResult = emailService.TrySend(message) ? "success" : "failure";
                                                                this.Log(string.Format("Sending email to {0}: {1}", emailService.To, sendResult), (string)null);
                                                            }
                                                        }
                                                        else
                                                            projectTracker.RegisterBatch(batchSnapshot.Id);
                                                    }
                                                }
                                                BatchSnapshot requestSnapshot;
                                                // Requests at most one batch per project per cycle:
                                                // the first that is unlocked, has absent content, is
                                                // Ready and whose current activity is authorized.
                                                if ((requestSnapshot = batchSnapshots.FirstOrDefault<BatchSnapshot>((Func<BatchSnapshot, bool>)(b =>
                                                 {
                                                     if (b.Locked || b.ContentState != ContentState.Absent || b.Status != ActivityStatus.Ready)
                                                         return false;
                                                     return ((Collection<Activity>)this.currentProject.Activities)[b.Activity].IsAuthorized;
                                                 }))) != null)
                                                {
                                                    this.currentBatch = this.currentService.GetManagedBatch(pid, requestSnapshot.Id);
                                                    this.DoRequestBatch();
                                                }
                                                // Only in local mode: unlocked discarded batches
                                                // outside activity 2 return to ready, and available
                                                // completed ones outside activity 2 move to their
                                                // next activity.
                                                if (!this.useRemote)
                                                {
                                                    foreach (BatchSnapshot batchSnapshot in batchSnapshots.Where<BatchSnapshot>((Func<BatchSnapshot, bool>)(b =>
                                                    {
                                                        if (!b.Locked && b.Activity != 2)
                                                            return b.Status == ActivityStatus.Discarded;
                                                        return false;
                                                    })))
                                                    {
                                                        this.currentBatch = this.currentService.GetManagedBatch(pid, batchSnapshot.Id);
                                                        this.DoSwitchDiscardedToReady();
                                                    }
                                                    foreach (BatchSnapshot batchSnapshot in batchSnapshots.Where<BatchSnapshot>((Func<BatchSnapshot, bool>)(b =>
                                                    {
                                                        if (b.Available && b.Activity != 2)
                                                            return b.Status == ActivityStatus.Completed;
                                                        return false;
                                                    })))
                                                    {
                                                        this.currentBatch = this.currentService.GetManagedBatch(pid, batchSnapshot.Id);
                                                        this.DoSwitchToNextActivity();
                                                    }
                                                }
                                                // Without a validation step, continue skips
                                                // exportation, statistics, completed-task handling
                                                // and the stats commit for this project in this
                                                // cycle. The missing-exportation check below does
                                                // the same.
                                                if (this.currentProject.Validation == null)
                                                    continue;
                                                if (this.currentProject.Validation.IsAutomatic && this.currentProject.Validation.AuthorizedGroup == Group.ServiceGroupId)
                                                {
                                                    if (!taskManagerFull)
                                                        taskManagerFull = this.taskManager.IsFull;
                                                    if (taskManagerFull)
                                                    {
                                                        parentId = pid;
                                                    }
                                                    else
                                                    {
                                                        BatchSnapshot batchSnapshot;
                                                        if ((batchSnapshot = batchSnapshots.FirstOrDefault<BatchSnapshot>((Func<BatchSnapshot, bool>)(b =>
                                                         {
                                                             // Validation picks the first available batch at
                                                             // activity 1 that the worker takes: Waiting or Started.
                                                             if (b.Available && b.Activity == 1)
                                                                 return b.Status == ActivityStatus.Waiting || b.Status == ActivityStatus.Started;
                                                             return false;
                                                         }))) != null && this.taskManager.CanValidate(pid, batchSnapshot.Id))
                                                        {
                                                            taskStarted = this.taskManager.Validate(pid, batchSnapshot.Id);
                                                            if (taskStarted && this.doJob.WaitOne(this.ServiceDelay))
                                                                return;
                                                        }
                                                    }
                                                }
                                                if (this.currentProject.Exportation == null)
                                                    continue;
                                                if (this.currentProject.Exportation.IsAutomatic && this.currentProject.Exportation.AuthorizedGroup == Group.ServiceGroupId)
                                                {
                                                    if (!taskManagerFull)
                                                        taskManagerFull = this.taskManager.IsFull;
                                                    if (taskManagerFull)
                                                    {
                                                        parentId = pid;
                                                    }
                                                    else
                                                    {
                                                        BatchSnapshot batchSnapshot;
                                                        // Export picks the first available batch waiting at
                                                        // activity 2.
                                                        if ((batchSnapshot = batchSnapshots.FirstOrDefault<BatchSnapshot>((Func<BatchSnapshot, bool>)(b =>
                                                        {
                                                            if (b.Available && b.Activity == 2)
                                                                return b.Status == ActivityStatus.Waiting;
                                                            return false;
                                                        }))) != null && this.taskManager.CanExport(pid, batchSnapshot.Id))
                                                        {
                                                            taskStarted = this.taskManager.Export(pid, batchSnapshot.Id);
                                                            if (taskStarted)
                                                            {
                                                                if (this.doJob.WaitOne(this.ServiceDelay))
                                                                    return;
                                                                // Progress is recorded only after the pause, with
                                                                // the batch id and its page count. ProcessComplete
                                                                // closes it when the task finishes.
                                                                projectTracker.ProcessStarted(batchSnapshot.Id, batchSnapshot.Count);
                                                            }
                                                        }
                                                    }
                                                }
                                                this.currentProject.UpdateStatistics(batchSnapshots);
                                            }
                                            // Tasks that ended since the last cycle are drained.
                                            // An activity-2 task counts as Done only when its
                                            // batch is gone or complete. Every drained task
                                            // appends its console log by process id.
                                            ProjectTask[] completedTasks = this.taskManager.ConsumeCompletedTasks(pid);
                                            foreach (ProjectTask projectTask in completedTasks)
                                            {
                                                if (projectTask.activity == 2)
                                                {
                                                    ManagedBatch managedBatch = this.currentService.GetManagedBatch(this.currentProject.Id, projectTask.batchId);
                                                    if (managedBatch == null || managedBatch.IsComplete)
                                                    {
                                                        this.currentProject.Increment(BatchStatus.Done);
                                                        projectTracker.ProcessComplete(projectTask.batchId);
                                                    }
                                                }
                                                this.localService.ConcatLog("IPSxConsole-" + projectTask.pid.ToString());
                                            }
                                            // Processing speed is recomputed only when at least
                                            // one task finished.
                                            if (completedTasks.Any())
                                                projectTracker.ComputeProcessSpeed();
                                            currentConfiguration.CommitProjectStats(this.currentProject.Id);
                                            this.notifyHelper.ProjectNotify(this.currentProject);
                                        }
                                    }
                                }
                            }
                        }
                        // The end-of-cycle pause is skipped when the last start attempt in the
                        // cycle started a task, which paused already.
                        if (!taskStarted && this.doJob.WaitOne(this.ServiceDelay))
                            break;
                    }
                }
                catch (Exception ex)
                {
                    failed = true;
                    this.Log("Error", ex.Message, true);
                    this.notifyHelper.Notify(ex.Message, NotifyIcon.Error);
                }
                // An exception ends only the current cycle. The error is stored on the project
                // being processed, if any, and all locks are released before the loop continues.
                if (failed)
                {
                    this.GetLastError();
                    if (this.currentService != null && this.currentProject != null)
                        this.currentService.SetProjectError(this.currentProject.Id, this.GetLastError());
                    this.UnlockAll();
                }
            }
        }

        protected override bool OnPowerEvent(PowerBroadcastStatus powerStatus)
        {
            return false;
        }

        protected override void OnSessionChange(SessionChangeDescription changeDescription)
        {
        }

        protected override void OnShutdown()
        {
        }
    }
}
