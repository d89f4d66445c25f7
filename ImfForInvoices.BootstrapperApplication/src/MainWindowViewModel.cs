/*
 * Drives the setup window of a bootstrapper bundle through the engine's detect, plan and apply
 * phases. Engine events move an InstallState, and every change of that state raises change notices
 * for the texts and page flags that depend on it and makes the commands re-check whether they can
 * run. Detection chooses between installing, maintenance (repair or uninstall), a missing main
 * product and a newer copy that is already present. A command plans an action, a successful plan
 * starts apply, and the engine's progress callbacks carry a cancel request back to it. Without a
 * full UI the command line's action runs by itself and the window closes when it ends.
 */
namespace ImfForInvoices.BootstrapperApplication
{
    using System;
    using System.ComponentModel;
    using System.Globalization;
    using System.IO;
    using System.Reflection;
    using System.Windows;
    using System.Windows.Input;
    using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;

    /// <summary>
    /// The pages the setup window goes through.
    /// </summary>
    public enum InstallState
    {
        Initializing,
        NotPresent,
        Present,
        Applying,
        Applied,
        Canceled,
        Failed,
        /// <summary>
        /// Detection found nothing of the add-on and the main product is not installed; of the
        /// commands only Close is enabled here.
        /// </summary>
        MainProductMissing,
        /// <summary>
        /// Nothing of the add-on's packages is present, but a related bundle made detection report
        /// a downgrade; of the commands only Close is enabled here.
        /// </summary>
        AlreadyInstalled
    }

    /// <summary>
    /// MainWindowViewModel follows the engine through detect, plan and apply and gives the window
    /// its texts (from Strings) and commands.
    /// </summary>
    public class MainWindowViewModel : INotifyPropertyChanged
    {
        private readonly Model model;
        private InstallState state;
        private LaunchAction plannedAction;
        private bool licenseAccepted;
        /// <summary>
        /// Set by Cancel or ConfirmClose. The progress callbacks turn it into a cancel answer to
        /// the engine, and Finish then shows Canceled whatever the status.
        /// </summary>
        private bool cancelRequested;
        /// <summary>
        /// Set while related bundles are detected and read once, by DetectComplete, to choose
        /// AlreadyInstalled.
        /// </summary>
        private bool newerInstalled;
        /// <summary>
        /// Both progress values are engine percentages, averaged by Progress and reset by Plan.
        /// </summary>
        private int cacheProgress;
        private int executeProgress;
        private string errorMessage;

        public MainWindowViewModel(Model model)
        {
            this.model = model;
            this.State = InstallState.Initializing;

            BootstrapperApplication ba = model.Bootstrapper;
            ba.DetectRelatedBundle += this.DetectRelatedBundle;
            ba.DetectPackageComplete += this.DetectPackageComplete;
            ba.DetectComplete += this.DetectComplete;
            ba.PlanComplete += this.PlanComplete;
            ba.CacheAcquireProgress += this.CacheAcquireProgress;
            ba.ExecuteProgress += this.ExecuteProgress;
            ba.Error += this.Error;
            ba.ApplyComplete += this.ApplyComplete;

            // Install also needs the licence to be accepted, which is why the LicenseAccepted
            // setter asks the commands to re-check.
            this.InstallCommand = new RelayCommand(() => this.Plan(LaunchAction.Install), () => this.State == InstallState.NotPresent && this.LicenseAccepted);
            this.RepairCommand = new RelayCommand(() => this.Plan(LaunchAction.Repair), () => this.State == InstallState.Present);
            this.UninstallCommand = new RelayCommand(() => this.Plan(LaunchAction.Uninstall), () => this.State == InstallState.Present);
            // Cancel is offered once per apply: after a cancel request it stays disabled until the
            // next Plan resets the flag.
            this.CancelCommand = new RelayCommand(this.Cancel, () => this.State == InstallState.Applying && !this.cancelRequested);
            // Close is refused only while applying; during apply, closing the window goes through
            // ConfirmClose instead.
            this.CloseCommand = new RelayCommand(this.Close, () => this.State != InstallState.Applying);
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public Model Model
        {
            get { return this.model; }
        }

        public ICommand InstallCommand { get; private set; }

        public ICommand RepairCommand { get; private set; }

        public ICommand UninstallCommand { get; private set; }

        public ICommand CancelCommand { get; private set; }

        public ICommand CloseCommand { get; private set; }

        /// <summary>
        /// A label of the Strings table in the current language, for the window's fixed texts.
        /// </summary>
        public string this[string label]
        {
            get { return Strings.Instance.Get(label); }
        }

        public InstallState State
        {
            get
            {
                return this.state;
            }

            private set
            {
                // Every property derived from the state is announced here, so a new
                // state-dependent property has to join this list for the window to refresh it. The
                // requery makes the commands' conditions be evaluated again.
                this.state = value;
                this.Changed("State");
                this.Changed("Title");
                this.Changed("Message");
                this.Changed("IsLicensePage");
                this.Changed("IsMaintenancePage");
                this.Changed("IsApplying");
                this.Changed("IsDone");
                CommandManager.InvalidateRequerySuggested();
            }
        }

        public bool LicenseAccepted
        {
            get
            {
                return this.licenseAccepted;
            }

            set
            {
                this.licenseAccepted = value;
                this.Changed("LicenseAccepted");
                CommandManager.InvalidateRequerySuggested();
            }
        }

        public int Progress
        {
            // Cache and execute percentages count for half each, with integer division: cache 100
            // and execute 41 give 141 / 2 = 70.
            get { return (this.cacheProgress + this.executeProgress) / 2; }
        }

        public bool IsLicensePage
        {
            get { return this.State == InstallState.NotPresent; }
        }

        public bool IsMaintenancePage
        {
            get { return this.State == InstallState.Present; }
        }

        public bool IsApplying
        {
            get { return this.State == InstallState.Applying; }
        }

        public bool IsDone
        {
            // NotPresent and Present also count as done; this is false only while initializing or
            // applying.
            get { return this.State != InstallState.Applying && this.State != InstallState.Initializing; }
        }

        /// <summary>
        /// The licence text (RTF) for the current language, next to this assembly.
        /// </summary>
        public string LicenseFile
        {
            get { return Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), this["strLicFile"]); }
        }

        public string Title
        {
            get
            {
                switch (this.State)
                {
                    case InstallState.Initializing:
                        return this.Format("strMessageInitialize");
                    case InstallState.NotPresent:
                        return this.Format("strInstallLicenseTerms");
                    case InstallState.Present:
                        return this.Format("strMaintenanceTitle");
                    case InstallState.Applying:
                        // While a cancel is pending, the title switches to the canceling text.
                        // Otherwise the planned action picks the label, and Format puts the bundle
                        // name in it.
                        return this.cancelRequested ? this["strCanceling"] : this.Format(this.ByAction("strInstalling", "strRepairing", "strUninstalling"));
                    case InstallState.Applied:
                        return this[this.ByAction("strInstallComplete", "strRepairComplete", "strUninstallComplete")];
                    case InstallState.Canceled:
                        return this["strActionCanceled"];
                    case InstallState.MainProductMissing:
                        return this["strInstallIps"];
                    case InstallState.AlreadyInstalled:
                        return this.Format("strIsInstalled");
                    default:
                        return this["strInstallationStateUnknown"];
                }
            }
        }

        public string Message
        {
            get
            {
                switch (this.State)
                {
                    case InstallState.Present:
                        return this["strMaintenanceSubTitle"];
                    case InstallState.Applying:
                        return this.cancelRequested ? this["strPleaseWaitWhileCanceling"] : this.Format(this.ByAction("strPleaseWaitWhileInstalling", "strPleaseWaitWhileRepairing", "strPleaseWaitWhileUninstalling"));
                    case InstallState.Applied:
                        return this.Format(this.ByAction("strInstallThankyou", "strRepairThankyou", "strUninstallThankyou"));
                    case InstallState.Failed:
                        // The failure page shows the text kept by Error, DetectComplete or Finish.
                        return this.errorMessage;
                    default:
                        return string.Empty;
                }
            }
        }

        /// <summary>
        /// Asked by the window when it is being closed: while the engine applies, the user confirms
        /// and the engine is told to cancel; the window stays until ApplyComplete.
        /// </summary>
        public bool ConfirmClose()
        {
            if (this.State != InstallState.Applying)
            {
                return true;
            }

            // Answering No leaves everything as it is; either way the window stays open while
            // applying.
            if (MessageBox.Show(this.Format("strConfirmQuit"), this.model.BundleName, MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
            {
                this.cancelRequested = true;
                // Assigning the same state again raises the change notices, so the canceling texts
                // appear and CancelCommand is disabled. The next progress callback passes the
                // cancel to the engine.
                this.State = InstallState.Applying;
            }

            return false;
        }

        private string Format(string label)
        {
            // The label's text is used as a composite format string, with the bundle name as its
            // only argument.
            return string.Format(CultureInfo.CurrentCulture, this[label], this.model.BundleName);
        }

        private string ByAction(string install, string repair, string uninstall)
        {
            // Any action other than Uninstall or Repair, including the default value before any
            // plan, yields the install label.
            return this.plannedAction == LaunchAction.Uninstall ? uninstall : (this.plannedAction == LaunchAction.Repair ? repair : install);
        }

        private void Changed(string name)
        {
            PropertyChangedEventHandler handler = this.PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }

        private void OnUi(Action action)
        {
            // Invoke runs the action on the dispatcher's thread and waits for it, so engine
            // callbacks change the state and raise notices on the window's thread.
            this.model.Bootstrapper.Dispatcher.Invoke(action);
        }

        private void DetectRelatedBundle(object sender, DetectRelatedBundleEventArgs e)
        {
            // A newer or the same version of this add-on is already there.
            if (e.Operation == RelatedOperation.Downgrade)
            {
                this.newerInstalled = true;
            }
        }

        private void DetectPackageComplete(object sender, DetectPackageCompleteEventArgs e)
        {
            // Called for each package. One present package is enough to show the maintenance page,
            // and because the state then leaves Initializing, DetectComplete keeps it.
            if (e.State == PackageState.Present)
            {
                this.OnUi(() => this.State = InstallState.Present);
            }
        }

        private void DetectComplete(object sender, DetectCompleteEventArgs e)
        {
            this.OnUi(() =>
            {
                // A negative status is a failure HRESULT; Win32Exception turns it into the
                // system's message text.
                if (e.Status < 0)
                {
                    this.errorMessage = new System.ComponentModel.Win32Exception(e.Status).Message;
                    this.State = InstallState.Failed;
                }
                else if (this.State == InstallState.Initializing)
                {
                    // Nothing of the add-on is there yet: it can only be installed on top of the
                    // main product, and not over a newer version of itself.
                    if (!this.model.IsMainProductInstalled())
                    {
                        this.State = InstallState.MainProductMissing;
                    }
                    else if (this.newerInstalled)
                    {
                        this.State = InstallState.AlreadyInstalled;
                    }
                    else
                    {
                        this.State = InstallState.NotPresent;
                    }
                }

                // Without a full UI the command line's action runs at once.
                if (this.model.Bootstrapper.Command.Display != Display.Full)
                {
                    // Silent runs act only when the command line's action fits the detected state:
                    // Install on NotPresent, or any other action on Present. For example,
                    // Uninstall with nothing present, or any action after MainProductMissing, just
                    // closes.
                    if ((this.State == InstallState.NotPresent && this.model.Bootstrapper.Command.Action == LaunchAction.Install) ||
                        (this.State == InstallState.Present && this.model.Bootstrapper.Command.Action != LaunchAction.Install))
                    {
                        this.Plan(this.model.Bootstrapper.Command.Action);
                    }
                    else
                    {
                        this.Close();
                    }
                }
            });
        }

        private void Plan(LaunchAction action)
        {
            this.plannedAction = action;
            // The cancel flag and both progress values are reset so that a second run does not
            // inherit the first one's. Applying is set before planning so that the commands are
            // disabled at once.
            this.cancelRequested = false;
            this.cacheProgress = 0;
            this.executeProgress = 0;
            this.State = InstallState.Applying;
            this.model.PlanAction(action);
        }

        private void PlanComplete(object sender, PlanCompleteEventArgs e)
        {
            if (e.Status >= 0)
            {
                // A successful plan starts apply at once; a failed one ends the same way a failed
                // apply does.
                this.model.ApplyAction();
            }
            else
            {
                this.Finish(e.Status);
            }
        }

        private void CacheAcquireProgress(object sender, CacheAcquireProgressEventArgs e)
        {
            this.cacheProgress = e.OverallPercentage;
            this.Changed("Progress");
            // Answering Cancel is how a cancel request reaches the engine while it caches.
            e.Result = this.cancelRequested ? Result.Cancel : Result.Ok;
        }

        private void ExecuteProgress(object sender, ExecuteProgressEventArgs e)
        {
            this.executeProgress = e.OverallPercentage;
            this.Changed("Progress");
            // The same answer is given during execution, so a cancel takes effect at the next
            // progress report of either phase.
            e.Result = this.cancelRequested ? Result.Cancel : Result.Ok;
        }

        private void Error(object sender, Microsoft.Tools.WindowsInstallerXml.Bootstrapper.ErrorEventArgs e)
        {
            // The last message wins, and Finish prefers it over the generic text of the final
            // status.
            this.errorMessage = e.ErrorMessage;
            this.model.Engine.Log(LogLevel.Error, e.ErrorMessage);
        }

        private void ApplyComplete(object sender, ApplyCompleteEventArgs e)
        {
            this.Finish(e.Status);
        }

        private void Finish(int status)
        {
            this.model.FinalResult = status;
            this.OnUi(() =>
            {
                // A pending cancel shows Canceled whatever status the engine ended with.
                if (this.cancelRequested)
                {
                    this.State = InstallState.Canceled;
                }
                else if (status >= 0)
                {
                    this.State = InstallState.Applied;
                }
                else
                {
                    if (string.IsNullOrEmpty(this.errorMessage))
                    {
                        this.errorMessage = new System.ComponentModel.Win32Exception(status).Message;
                    }

                    this.State = InstallState.Failed;
                }

                // Without a full UI the dispatcher is shut down right after the result page is
                // set; with a full UI the final page waits for Close.
                if (this.model.Bootstrapper.Command.Display != Display.Full)
                {
                    this.Close();
                }
            });
        }

        private void Cancel()
        {
            if (MessageBox.Show(this["strConfirmCancel"], this.model.BundleName, MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
            {
                this.cancelRequested = true;
                this.State = InstallState.Applying;
            }
        }

        private void Close()
        {
            // Ends Dispatcher.Run in BootstrapperApplication.Run, which then quits the engine.
            this.model.Bootstrapper.Dispatcher.InvokeShutdown();
        }

        /// <summary>
        /// A command running an action, enabled while its condition holds.
        /// </summary>
        private class RelayCommand : ICommand
        {
            private readonly Action execute;
            private readonly Func<bool> canExecute;

            public RelayCommand(Action execute, Func<bool> canExecute)
            {
                this.execute = execute;
                this.canExecute = canExecute;
            }

            public event EventHandler CanExecuteChanged
            {
                // Hooking into RequerySuggested lets the InvalidateRequerySuggested calls in the
                // State and LicenseAccepted setters refresh every command's enabled state.
                add { CommandManager.RequerySuggested += value; }
                remove { CommandManager.RequerySuggested -= value; }
            }

            public bool CanExecute(object parameter)
            {
                return this.canExecute();
            }

            public void Execute(object parameter)
            {
                this.execute();
            }
        }
    }
}
