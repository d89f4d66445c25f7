/*
 * Shows either the results of a finished scan or export run, built from a Summary, or a live view
 * of logs, steps, timers, variables and compilation errors for a Project. The static ShowDialog,
 * ShowLogs and ShowErrors methods wrap the control in a ContentDialog. The logs and errors dialogs
 * are kept in static fields and reused, and Prepare rebinds the project and resets edit state on
 * each reuse. In project mode the control listens for application "break" events, records the step
 * and tells the sender whether to pause. Continue sends a "continue" event back, and _paused and
 * _cancel carry the pause state between these calls.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using RenvaVel;
using IPSxCore;
using SydaDor;
using WPFLocalizeExtension.Engine;

namespace IPSxRibbon
{
    /// <summary>
    /// Interaction logic for SummaryControl.xaml
    /// </summary>
    public partial class SummaryControl : IEditableObject
    {
        public static readonly DependencyProperty ProjectProperty
            = DependencyProperty.Register("Project", typeof(Project), typeof(SummaryControl));

        /// <summary>
        /// The level combo box maps its index to LogLevel by casting in both directions, so these
        /// entries must stay in the numeric order of the LogLevel values.
        /// </summary>
        private readonly List<string> _levels = new List<string> { "Critical", "Warning", "Debug" };
        private readonly Window _owner;
        /// <summary>
        /// True after a break event arrived while the project was debugging; it enables the
        /// Continue button and tells DisposePause whether a run is waiting.
        /// </summary>
        private bool _paused;
        /// <summary>
        /// Set by DisposePause so later break events are ignored; only BeginEdit (and so Prepare)
        /// clears it again.
        /// </summary>
        private bool _cancel;
        /// <summary>
        /// Static so one logs window and one errors window are reused across calls rather than
        /// opened again each time.
        /// </summary>
        private static ContentDialog _dlgLogs;
        private static ContentDialog _dlgErrors;

        public Project Project
        {
            get => (Project)GetValue(ProjectProperty);
            private set => SetValue(ProjectProperty, value);
        }

        public Summary Summary { get; set; }

        public ObservableCollection<Timer> Timers { get; } = new ObservableCollection<Timer>();

        public ObservableCollection<VariableInfo> Variables { get; } = new ObservableCollection<VariableInfo>();

        /// <summary>
        /// Summary mode: scanning selects the scanned counters, while false selects the processed
        /// and saved counters of an export run.
        /// </summary>
        public SummaryControl(Summary summary, Window owner = null, bool scanning = true)
        {
            Summary = summary;
            DataContext = this;

            InitializeComponent();

            grdTabs.Visibility = Visibility.Collapsed;
            grdHeader.Visibility = Visibility.Visible;
            grdErrors.Visibility = Visibility.Collapsed;
            // The outputs area appears only when the summary lists at least one directory.
            grdOutputs.Visibility = Summary.Directories.Any() ? Visibility.Visible : Visibility.Collapsed;

            Helper.SetVisibility(scanning, lblScannedPages, tblScannedPages, lblScannedImages, tblScannedImages);
            Helper.SetVisibility(!scanning, lblProcessedPages, tblProcessedPages, lblProcessedImages, tblProcessedImages, lblPagesSaved, tblPagesSaved);

            // The files-created row is shown only for non-scanning runs, and never when the
            // assembly name is IPSxForXtract.
            lblFilesCreated.Visibility = tblFilesCreated.Visibility = scanning || SystemVariables.AssemblyName == "IPSxForXtract" ? Visibility.Collapsed : Visibility.Visible;


            // For VelvaNia export runs, an existing invoices.xlsx output (matched by suffix,
            // ignoring case) is added as a created URL so it is listed with the results.
            if (SystemVariables.VelvaNia() && !scanning)
            {
                var file = summary.Files.Find(f => f.Path.EndsWith("invoices.xlsx", StringComparison.InvariantCultureIgnoreCase));
                if (file != null &&
                    !String.IsNullOrEmpty(file.Path))
                {
                    summary.AddCreatedUrl(file.Path);
                }
            }

            Level.ItemsSource = _levels;
            // Starts the selector at the current global log level.
            Level.SelectedIndex = (int)Log.LogLevel;

            _owner = owner;
        }

        /// <summary>
        /// Project mode: steps true shows the tabbed logs, steps, timers and variables view, and
        /// false shows only the errors grid.
        /// </summary>
        public SummaryControl(Project project, Window owner = null, bool steps = true)
        {
            Project = project;
            DataContext = this;

            InitializeComponent();

            grdTabs.Visibility = steps ? Visibility.Visible : Visibility.Collapsed;
            grdErrors.Visibility = !steps ? Visibility.Visible : Visibility.Collapsed;
            grdHeader.Visibility = Visibility.Collapsed;
            grdOutputs.Visibility = Visibility.Collapsed;

            PluginManager.Application.Event += OnAppEvent;

            // These lists show the shared Log collections directly, so clearing them here empties
            // them for every view.
            lstLogs.ItemsSource = Log.Logs;
            lstSteps.ItemsSource = Log.Steps;
            lstVariables.ItemsSource = Variables;

            Level.ItemsSource = _levels;
            Level.SelectedIndex = (int)Log.LogLevel;

            _owner = owner;
        }

        private void UpdateControls()
        {
            btnContinue.IsEnabled = _paused;
        }

        /// <summary>
        /// Rebuilds the timer and variable snapshots from Log.Timers and the global context; a
        /// global whose name Project.Current.FindVariable cannot resolve is skipped.
        /// </summary>
        private void Update()
        {
            Timers.Clear();
            foreach (var name in Log.Timers.Keys)
            {
                Timers.Add(Log.Timers[name]);
            }

            // Rebinds ItemsSource to the rebuilt collection after it has been refilled.
            lstTimers.ItemsSource = Timers;

            Variables.Clear();
            foreach (var name in GlobalContext.Instance.Variables.Keys)
            {
                var variable = Project.Current.FindVariable(name);
                if (variable != null)
                {
                    Variables.Add(new VariableInfo(variable, GlobalContext.Instance.Variables[name]));
                }
            }

            lstVariables.ItemsSource = Variables;
        }

        private void OnAppEvent(AppEvent appEvent)
        {
            // Only unhandled "break" events are processed, and only while no DisposePause has
            // cancelled this session.
            if (_cancel || appEvent.Name != "break" || appEvent.IsHandled)
            {
                return;
            }

            if (!(appEvent.Parameter is Step step))
            {
                return;
            }

            // Keeps the newest-first step list at 1000 entries: with 1000 steps, index 999 is
            // removed, leaving 999, and the insert below brings it back to 1000.
            while (Log.Steps.Count > 999)
            {
                Log.Steps.RemoveAt(999);
            }

            Log.Steps.Insert(0, step);
            lstLogs.SelectedIndex = 0;

            // The result tells the sender whether to pause, and it is true only while the project
            // is debugging; marking the event handled makes this handler, and any other that
            // checks IsHandled, skip it.
            appEvent.Result = Project.Current.Debugging;
            appEvent.IsHandled = true;

            _paused = Project.Current.Debugging;
            // The lists are refreshed only while the control is visible; a hidden control updates
            // on the next Refresh.
            if (Visibility == Visibility.Visible)
            {
                Update();
                UpdateControls();
            }
        }

        #region IEditableObject

        /// <summary>
        /// Clears the cancel flag so break events are handled again, and drops the old variable
        /// snapshot.
        /// </summary>
        public void BeginEdit()
        {
            _cancel = false;
            Variables.Clear();
        }

        public void EndEdit()
        {
            DisposePause();
        }

        public void CancelEdit()
        {
            DisposePause();
        }

        /// <summary>
        /// If a run is paused, sends continue so it resumes, then sets _cancel so later breaks are
        /// ignored until the next BeginEdit.
        /// </summary>
        private void DisposePause()
        {
            if (!_paused)
            {
                return;
            }

            Continue();

            _paused = false;
            _cancel = true;
        }

        #endregion

        /// <summary>
        /// Used when a static dialog is reused, so the existing control is rebound to the new
        /// project with fresh edit state.
        /// </summary>
        public void Prepare(Project project)
        {
            Project = project;
            BeginEdit();
        }

        private void DirectoryLink_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (!(sender is FrameworkElement element))
            {
                return;
            }

            // The element's Tag holds the directory or link to open, which is passed to
            // Process.Start as text.
            Process.Start(element.Tag.ToString());
        }

        /// <summary>
        /// Double-clicking a compilation error selects its plugin in the main window; nothing
        /// happens unless the owner is a MainWindow.
        /// </summary>
        private void listViewItem_MouseDoubleClick(object sender, RoutedEventArgs e)
        {
            MainWindow mainWindow = _owner as MainWindow;
            if (mainWindow == null)
                return;
            if (!(errorsList.SelectedItem is CompilationError error))
                return;

            var plugin = error.Plugin;
            mainWindow.SelectItem(plugin);
        }

        #region Dialogs

        /// <summary>
        /// Shows a modal summary sized to its content height and returns true however the dialog
        /// was closed.
        /// </summary>
        public static bool? ShowDialog(Summary summary, Window owner = null, string title = null, string description = null, bool scanning = true)
        {
            if (owner == null)
            {
                owner = Application.Current.MainWindow;
            }

            if (title == null)
            {
                title = scanning ? "ScanSummaryTitle".GetString() : "ExportSummaryTitle".GetString();
            }

            // The control keeps the given owner for its own use, but the dialog itself is always
            // owned by the application's main window.
            var dlg = new ContentDialog(new SummaryControl(summary, owner, scanning), title, ScrollBarVisibility.Auto, ScrollBarVisibility.Disabled, false, true, false, false, summary.Report, true)
            {
                SizeToContent = SizeToContent.Height,
                Owner = Application.Current.MainWindow,
                Width = 600,
                ResizeMode = ResizeMode.NoResize,
                Description = null
            };

            // When the project enables auto-close, the dialog closes after ScanSummaryTimeout
            // seconds.
            if (Project.Current.AutoCloseScanSummary)
            {
                dlg.Timeout = TimeSpan.FromSeconds(Project.Current.ScanSummaryTimeout);
            }

            dlg.ShowDialog();

            return true;
        }

        /// <summary>
        /// The first call builds a modeless, resizable logs window; later calls reuse it via
        /// Prepare, so owner and title apply only on the first call.
        /// </summary>
        public static void ShowLogs(Project project, Window owner = null, string title = null, string description = null)
        {
            if (_dlgLogs == null)
            {
                if (owner == null)
                {
                    owner = Application.Current.MainWindow;
                }

                if (title == null)
                {
                    title = "Logs";
                }

                _dlgLogs = new ContentDialog(new SummaryControl(project, owner), title, ScrollBarVisibility.Auto, ScrollBarVisibility.Disabled, false, false, false, true, null, true)
                {
                    HasOkButton = false,
                    SizeToContent = SizeToContent.Manual,
                    Owner = owner,
                    MinHeight = 400,
                    Height = 400,
                    Width = 600,
                    ResizeMode = ResizeMode.CanResizeWithGrip,
                    Description = null
                };
            }
            else
            {
                ((SummaryControl)_dlgLogs.UserContent).Prepare(project);
            }

            ((Window)_dlgLogs).Show();
        }

        /// <summary>
        /// Reuses the existing errors control when the dialog's content is a SummaryControl;
        /// otherwise it builds a new one with steps false so that only the errors grid shows.
        /// </summary>
        public static void ShowErrors(Project project, Window owner = null, string title = null, string description = null)
        {
            SummaryControl control = null;
            if (_dlgErrors != null)
            {
                control = ((ContentControl)_dlgErrors).Content as SummaryControl;
            }

            if (control == null)
            {
                if (owner == null)
                {
                    owner = Application.Current.MainWindow;
                }

                if (title == null)
                {
                    title = "Errors".GetString();
                }

                control = new SummaryControl(project, owner, false);
                _dlgErrors = new ContentDialog(control, title, ScrollBarVisibility.Auto, ScrollBarVisibility.Disabled, false, true, false, true, null, true)
                {
                    HasOkButton = false,
                    SizeToContent = SizeToContent.Manual,
                    Owner = owner,
                    MinHeight = 400,
                    Height = 400,
                    Width = 600,
                    ResizeMode = ResizeMode.CanResizeWithGrip,
                    Description = null
                };
            }
            else
            {
                control.Prepare(project);
            }

            ((Window)_dlgErrors).Show();
        }

        #endregion

        private void btnRefresh_Click(object sender, RoutedEventArgs e)
        {
            Refresh();
        }

        /// <summary>
        /// Resumes the paused run and disables Continue until the next break event sets _paused
        /// again.
        /// </summary>
        private void btnContinue_Click(object sender, RoutedEventArgs e)
        {
            Continue();
            _paused = false;

            UpdateControls();
        }

        private void Continue()
        {
            PluginManager.SendEvent(new AppEvent("continue", null) { Sender = this });
        }

        #region Logs

        private void Level_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The selected index is cast straight to LogLevel, so index 0 is the first listed
            // level, Critical.
            Log.LogLevel = (LogLevel)Level.SelectedIndex;
        }

        /// <summary>
        /// Empties the shared log list, then refreshes timers and variables.
        /// </summary>
        private void Clear(object sender, RoutedEventArgs e)
        {
            Log.Logs.Clear();
            Refresh();
        }

        /// <summary>
        /// Empties the shared step history, then refreshes timers and variables.
        /// </summary>
        private void ClearSteps(object sender, RoutedEventArgs e)
        {
            Log.Steps.Clear();
            Refresh();
        }

        #endregion

        #region Timers

        /// <summary>
        /// Removes all recorded timers, so the refresh that follows shows an empty timer list.
        /// </summary>
        private void ClearTimers(object sender, RoutedEventArgs e)
        {
            Log.Timers.Clear();
            Refresh();
        }

        #endregion

        /// <summary>
        /// Rebuilds the snapshots and re-enables or disables Continue from the current pause state.
        /// </summary>
        private void Refresh()
        {
            Update();
            UpdateControls();
        }
    }

    /// <summary>
    /// Pairs a variable definition with its current value converted to text; a null value leaves
    /// Value null.
    /// </summary>
    public class VariableInfo
    {
        public IPSxCore.Expression.Variable Variable { get; }
        public string Value { get; }

        public VariableInfo(IPSxCore.Expression.Variable variable, object value)
        {
            Variable = variable;
            if (value != null)
            {
                Value = value.ToString();
            }
        }
    }
}
