using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Threading;
using IPSxCore;
using RenvaVel;
using SydaDor;
using WPFLocalizeExtension.Engine;

namespace IPSxRibbon
{
    /// <summary>The "getting started" box shown at start; its tick turns the box off.</summary>
    public class GettingStarted : UserControl
    {
        private readonly CheckBox _dontShow = new CheckBox { Content = LocalizeDictionary.GetString("DontShowThisAgain"), Margin = new Thickness(4) };

        public GettingStarted()
        {
            var panel = new StackPanel();
            panel.Children.Add(new TextBlock { Text = LocalizeDictionary.GetString("GettingStartedText"), TextWrapping = TextWrapping.Wrap, Margin = new Thickness(4) });
            panel.Children.Add(_dontShow);
            Content = panel;
        }

        public bool DontShowThisAgain => _dontShow.IsChecked == true;
    }

    /// <summary>
    /// The activation dialog of the licence loop: shows the licence runtime's last error; OK makes
    /// the runtime read the licence again (the window's loop then checks it once more).
    /// </summary>
    public class ActivateControl : EditableControl
    {
        private readonly TextBlock _error = new TextBlock { TextWrapping = TextWrapping.Wrap, Margin = new Thickness(4), MaxWidth = 400 };

        public ActivateControl()
        {
            var panel = new StackPanel();
            panel.Children.Add(new TextBlock { Text = LocalizeDictionary.GetString("ActivationText"), TextWrapping = TextWrapping.Wrap, Margin = new Thickness(4), MaxWidth = 400 });
            panel.Children.Add(_error);
            Content = panel;
        }

        public string Error
        {
            get => _error.Text;
            set => _error.Text = value;
        }

        public override void EndEdit()
        {
            Safenet2.Instance.ReInit();
            Feature.ResetActiveFeatures();
        }
    }

    /// <summary>Asks the name under which the current project is saved (Save as).</summary>
    public class SaveAsControl : EditableControl
    {
        private readonly TextBox _name = new TextBox { Margin = new Thickness(4) };

        public SaveAsControl(Project project)
        {
            _name.Text = project?.DisplayName;
            var panel = new StackPanel();
            panel.Children.Add(new TextBlock { Text = LocalizeDictionary.GetString("Name"), Margin = new Thickness(4) });
            panel.Children.Add(_name);
            Content = panel;
        }

        public string DisplayName => _name.Text?.Trim();

        public override bool IsValid() => !string.IsNullOrEmpty(DisplayName) && DisplayName.IndexOfAny(Path.GetInvalidFileNameChars()) < 0;
    }

    /// <summary>
    /// The pause between two scans of a paused (flatbed) scan: counts down, then scans again, unless
    /// the user scans at once or finishes.
    /// </summary>
    public class CountDownControl : UserControl
    {
        public delegate void OnScan();

        private const int Seconds = 10;
        private static Window _window;
        private readonly TextBlock _text = new TextBlock { Margin = new Thickness(8), FontSize = 16 };
        private readonly DispatcherTimer _timer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(1) };
        private OnScan _scan;
        private int _left;

        private CountDownControl()
        {
            var scanNow = new Button { Content = LocalizeDictionary.GetString("Scan"), Margin = new Thickness(4) };
            scanNow.Click += (s, e) => ScanNow();
            var finish = new Button { Content = LocalizeDictionary.GetString("Finish"), Margin = new Thickness(4) };
            finish.Click += (s, e) => Finish();
            var buttons = new StackPanel { Orientation = System.Windows.Controls.Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right };
            buttons.Children.Add(scanNow);
            buttons.Children.Add(finish);
            var panel = new StackPanel();
            panel.Children.Add(_text);
            panel.Children.Add(buttons);
            Content = panel;
            _timer.Tick += (s, e) =>
            {
                if (--_left <= 0)
                    ScanNow();
                else
                    ShowLeft();
            };
        }

        public static CountDownControl InitDialog(string title, Window owner)
        {
            var control = new CountDownControl();
            _window = new Window { Title = title, Owner = owner, Content = control, SizeToContent = SizeToContent.WidthAndHeight, ResizeMode = ResizeMode.NoResize, WindowStartupLocation = WindowStartupLocation.CenterScreen, Topmost = true };
            _window.Closing += (s, e) =>
            {
                // Closing only hides the box: it is shown again at the next pause.
                e.Cancel = true;
                control.Finish();
            };
            return control;
        }

        public void Init(InputScanSettings settings, OnScan scan)
        {
            _scan = scan;
        }

        public static void Show()
        {
            _window?.Show();
        }

        /// <summary>A scan runs: no count down meanwhile.</summary>
        public void StartScanning()
        {
            _timer.Stop();
            Dispatcher.Invoke(() => _text.Text = LocalizeDictionary.GetString("Scanning"));
        }

        /// <summary>The scan ended: the count down to the next one starts.</summary>
        public void OnFinishScanning()
        {
            Dispatcher.Invoke(() =>
            {
                _left = Seconds;
                ShowLeft();
                _window?.Show();
                _timer.Start();
            });
        }

        private void ShowLeft() => _text.Text = string.Format("{0} {1}", LocalizeDictionary.GetString("NextScanIn"), _left);

        private void ScanNow()
        {
            _timer.Stop();
            _scan?.Invoke();
        }

        private void Finish()
        {
            _timer.Stop();
            _window?.Hide();
        }
    }

    /// <summary>Lists the current managed project's checked-in batches; OK checks out the chosen ones.</summary>
    public class BatchCheckOutControl : EditableControl
    {
        private readonly ListBox _list = new ListBox { SelectionMode = SelectionMode.Extended, MinHeight = 200, MinWidth = 300 };

        public BatchCheckOutControl()
        {
            var manager = ManagedProjectServiceFacade.ProjectManagerService.CurrentConfiguration;
            _list.ItemsSource = manager.ProjectBatches.Where(b => b.CheckedIn).ToList();
            _list.DisplayMemberPath = "Name";
            Content = _list;
        }

        public ManagedBatch[] SelectedBatches => _list.SelectedItems.OfType<ManagedBatch>().ToArray();

        public override bool IsValid() => _list.SelectedItems.Count > 0;

        public static void ShowDialog(Action<ManagedBatch[]> checkOut)
        {
            var control = new BatchCheckOutControl();
            var dialog = new ContentDialog(control, LocalizeDictionary.GetString("CheckOut")) { Owner = Application.Current.MainWindow };
            if (dialog.ShowDialog() == true)
                checkOut(control.SelectedBatches);
        }
    }

    /// <summary>
    /// The dialog of a new batch or document: its name and,
    /// for a batch, whether scanning starts once it is created.
    /// </summary>
    public class CreateFolderControl : EditableControl
    {
        private readonly Folder _folder;
        private readonly TextBox _name = new TextBox { Margin = new Thickness(4), MinWidth = 250 };
        private readonly CheckBox _startScan = new CheckBox { Content = LocalizeDictionary.GetString("StartScanAtCreation"), Margin = new Thickness(4) };

        public static CreateFolderControl Current { get; private set; }

        public CreateFolderControl(Folder folder, Node parent, VariableCollection variables)
        {
            _folder = folder;
            _name.Text = folder.Name;
            var panel = new StackPanel();
            panel.Children.Add(_name);
            if (folder.Node.Type == ItemType.Batch)
                panel.Children.Add(_startScan);
            Content = panel;
        }

        public bool IsStartScanAtCreationEnabled => _startScan.IsChecked == true;

        public override bool IsValid() => !string.IsNullOrWhiteSpace(_name.Text);

        public override void EndEdit() => _folder.Name = _name.Text.Trim();

        public static bool? ShowDialog(Folder folder, string title, string description, Window owner,
            WindowStartupLocation location, Node parent, VariableCollection variables)
        {
            Current = new CreateFolderControl(folder, parent, variables);
            var dialog = new ContentDialog(Current, title ?? LocalizeDictionary.GetString("Create"))
            {
                Owner = owner ?? Application.Current.MainWindow,
                WindowStartupLocation = location,
                SizeToContent = SizeToContent.WidthAndHeight,
                Description = description
            };
            return dialog.ShowDialog();
        }
    }

    /// <summary>Shows an input type's settings panel in a dialog.</summary>
    public static class InputTypeSettingsControl
    {
        public static bool? ShowDialog(FrameworkElement userInterface, Window owner = null)
        {
            var dialog = new ContentDialog(userInterface, LocalizeDictionary.GetString("InputSettings"))
            {
                Owner = owner ?? Application.Current.MainWindow,
                SizeToContent = SizeToContent.WidthAndHeight
            };
            return dialog.ShowDialog();
        }
    }

    /// <summary>Converter of the ribbon groups' visibility; shows every group while the window starts.</summary>
    public class GroupContentToVisibilityConverter : IValueConverter
    {
        public static bool IsStarting { get; set; }

        public object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (IsStarting)
                return Visibility.Visible;
            return value is System.Collections.IEnumerable items && items.Cast<object>().Any(i => !(i is UIElement e) || e.Visibility == Visibility.Visible)
                ? Visibility.Visible : Visibility.Collapsed;
        }

        public object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture) => throw new NotSupportedException();
    }

    /// <summary>
    /// The Info pane of the application menu: the open project's name, its managed project's
    /// activities and counters (ProjectViewCustom) and the log settings. Apply saves them with
    /// the data update stopped, renames the project when the name changed, and refreshes the
    /// permissions, which follow the activities' groups. The hooks are set by the window
    /// (InitApplicationMenuPanes).
    /// </summary>
    public class ProjectPropertiesControl : UserControl
    {
        private readonly TextBox _name = new TextBox { Margin = new Thickness(4), MinWidth = 250, HorizontalAlignment = HorizontalAlignment.Left };
        private readonly ContentControl _managed = new ContentControl { Margin = new Thickness(4) };
        private readonly Button _apply = new Button { Content = LocalizeDictionary.GetString("Apply"), Margin = new Thickness(4), HorizontalAlignment = HorizontalAlignment.Left };

        public static Action RefreshPermCallback { get; set; }
        public static Action StartDataUpdate { get; set; }
        public static Action<bool> StopDataUpdate { get; set; }
        public static Action<string> OnRename { get; set; }

        public ProjectPropertiesControl()
        {
            var panel = new StackPanel();
            panel.Children.Add(new TextBlock { Text = LocalizeDictionary.GetString("Name"), Margin = new Thickness(4) });
            panel.Children.Add(_name);
            panel.Children.Add(_managed);
            panel.Children.Add(_apply);
            panel.Children.Add(new LogSettingsControl());
            Content = panel;
            _apply.Click += (s, e) => Apply();
            // Each time the pane is shown it reads the project open then.
            IsVisibleChanged += (s, e) =>
            {
                if (IsVisible)
                    Load();
            };
        }

        /// <summary>Changing the project needs the design permission; renaming it, the rename switch too.</summary>
        public void UpdatePermissions()
        {
            _apply.IsEnabled = SecurityManager.HasPermissions("Design");
            _name.IsEnabled = _apply.IsEnabled && SystemVariables.ShowRename;
        }

        private void Load()
        {
            var managedProject = ManagedProjectServiceFacade.ManagedProject;
            _name.Text = Project.Current?.DisplayName;
            var view = managedProject == null ? null : new NorbeTo.ProjectViewCustom(managedProject);
            _managed.Content = view;
            view?.BeginEdit();
        }

        private void Apply()
        {
            var managedProject = ManagedProjectServiceFacade.ManagedProject;
            if (Project.Current == null || managedProject == null)
                return;
            StopDataUpdate(false);
            try
            {
                (_managed.Content as EditableControl)?.EndEdit();
            }
            finally
            {
                StartDataUpdate();
            }
            // The window renames the managed project's files to the open project's new name.
            var name = _name.Text?.Trim();
            if (!string.IsNullOrEmpty(name) && name != Project.Current.DisplayName)
            {
                Project.Current.DisplayName = name;
                OnRename(managedProject.Id.ToString());
            }
            RefreshPermCallback();
        }
    }

    /// <summary>
    /// The Manage pane of the application menu: the managed projects, and the batches of the one
    /// open (as the data update keeps them, read each time the pane is shown). Choosing another
    /// project closes the open one and loads it; a batch is opened (checked out when needed),
    /// deleted, or shown in its detail window (double click). The hooks are set by the window
    /// (InitApplicationMenuPanes).
    /// </summary>
    public class BatchesViewMainApp : UserControl
    {
        private readonly ComboBox _projects = new ComboBox { DisplayMemberPath = "Name", Margin = new Thickness(4), MinWidth = 250, HorizontalAlignment = HorizontalAlignment.Left };
        private readonly ListView _batches = new ListView { SelectionMode = SelectionMode.Single, MinHeight = 200, Margin = new Thickness(4) };
        private readonly Button _open = new Button { Content = LocalizeDictionary.GetString("Open"), Margin = new Thickness(4) };
        private readonly Button _delete = new Button { Content = LocalizeDictionary.GetString("Delete"), Margin = new Thickness(4) };

        public static Action<ManagedProjectTO> OpeningCallback { get; set; }
        public static Action<ManagedBatch> OpenAndImportCallback { get; set; }
        public static Func<ManagedBatch, bool> CanOpenAndImportCallback { get; set; }
        public static Action<ManagedBatch> OnDeleteBatch { get; set; }
        public static Action CloseCallBack { get; set; }

        public BatchesViewMainApp()
        {
            var view = new GridView();
            view.Columns.Add(new GridViewColumn { Header = LocalizeDictionary.GetString("Name"), DisplayMemberBinding = new Binding("Name"), Width = 200 });
            view.Columns.Add(new GridViewColumn { Header = LocalizeDictionary.GetString("Activity"), DisplayMemberBinding = new Binding("CurrentActivityLocalizedName"), Width = 150 });
            view.Columns.Add(new GridViewColumn { Header = LocalizeDictionary.GetString("Status"), DisplayMemberBinding = new Binding("CurrentActivityStatusDisplayName"), Width = 150 });
            _batches.View = view;
            var buttons = new StackPanel { Orientation = System.Windows.Controls.Orientation.Horizontal };
            buttons.Children.Add(_open);
            buttons.Children.Add(_delete);
            var panel = new DockPanel();
            DockPanel.SetDock(_projects, Dock.Top);
            DockPanel.SetDock(buttons, Dock.Top);
            panel.Children.Add(_projects);
            panel.Children.Add(buttons);
            panel.Children.Add(_batches);
            Content = panel;

            _projects.SelectionChanged += (s, e) =>
            {
                var project = _projects.SelectedItem as ManagedProjectTO;
                if (project == null || project.Id == ManagedProjectServiceFacade.ManagedProject?.Id)
                    return;
                CloseCallBack();
                OpeningCallback(project);
            };
            _batches.SelectionChanged += (s, e) => UpdateButtons();
            _batches.MouseDoubleClick += (s, e) =>
            {
                if (SelectedBatch != null)
                    BatchViewCustomItemMainApp.Show(SelectedBatch);
            };
            _open.Click += (s, e) => OpenAndImportCallback(SelectedBatch);
            _delete.Click += (s, e) =>
            {
                var batch = SelectedBatch;
                OnDeleteBatch(batch);
                _batches.ItemsSource = ((IEnumerable<ManagedBatch>)_batches.ItemsSource).Where(b => b != batch).ToList();
            };
            IsVisibleChanged += (s, e) =>
            {
                if (IsVisible)
                    Load();
            };
        }

        private ManagedBatch SelectedBatch => _batches.SelectedItem as ManagedBatch;

        /// <summary>The lists as they stand (the data update fills the batches on its own thread, so a copy is shown).</summary>
        private void Load()
        {
            var manager = ManagedProjectServiceFacade.ProjectManagerService?.CurrentConfiguration;
            if (manager == null)
                return;
            var projects = manager.AllProjects.ToList();
            _projects.ItemsSource = projects;
            _projects.SelectedItem = projects.FirstOrDefault(p => p.Id == ManagedProjectServiceFacade.ManagedProject?.Id);
            _batches.ItemsSource = manager.ProjectBatches.ToList();
            UpdateButtons();
        }

        private void UpdateButtons()
        {
            _open.IsEnabled = CanOpenAndImportCallback(SelectedBatch);
            _delete.IsEnabled = SelectedBatch != null;
        }
    }

    /// <summary>
    /// The detail window of a managed batch (NorbeTo's BatchViewCustomItem) with the button that
    /// opens it; CloseWindow closes the detail windows once a batch is opened.
    /// </summary>
    public class BatchViewCustomItemMainApp : UserControl
    {
        private static readonly List<Window> Windows = new List<Window>();

        public static Action<ManagedBatch> OpenAndImportCallback { get; set; }
        public static Func<ManagedBatch, bool> CanOpenAndImportCallback { get; set; }

        public BatchViewCustomItemMainApp(ManagedBatch batch)
        {
            var open = new Button { Content = LocalizeDictionary.GetString("Open"), Margin = new Thickness(8, 8, 8, 0), HorizontalAlignment = HorizontalAlignment.Left, IsEnabled = CanOpenAndImportCallback(batch) };
            open.Click += (s, e) => OpenAndImportCallback(batch);
            var panel = new DockPanel();
            DockPanel.SetDock(open, Dock.Top);
            panel.Children.Add(open);
            panel.Children.Add(new NorbeTo.BatchViewCustomItem(batch));
            Content = panel;
        }

        /// <summary>Shows the batch's detail window until it is closed.</summary>
        public static void Show(ManagedBatch batch)
        {
            var window = new Window
            {
                Title = batch.Name,
                Content = new BatchViewCustomItemMainApp(batch),
                Owner = Application.Current.MainWindow,
                Width = 640,
                Height = 420,
                WindowStartupLocation = WindowStartupLocation.CenterOwner
            };
            window.Closed += (s, e) => Windows.Remove(window);
            Windows.Add(window);
            window.ShowDialog();
        }

        /// <summary>Closes the batch detail windows that are open (also from the opening task's thread).</summary>
        public static void CloseWindow()
        {
            foreach (var window in Windows.ToList())
                window.Dispatcher.Invoke(() => window.Close());
            Windows.Clear();
        }
    }

    /// <summary>The log settings: the trace level, and the export of the diagnostic data (ExportDiag, set by the window).</summary>
    public class LogSettingsControl : UserControl
    {
        /// <summary>Exports the diagnostic data (logs, system information) from the log settings.</summary>
        public static Action<Window> ExportDiag { get; set; }

        public LogSettingsControl()
        {
            var level = new ComboBox { ItemsSource = new[] { LogLevel.Error, LogLevel.Warning, LogLevel.Debug, LogLevel.Info, LogLevel.Document, LogLevel.Scanning }, SelectedItem = Log.LogLevel, Margin = new Thickness(4), MinWidth = 150 };
            level.SelectionChanged += (s, e) => Log.LogLevel = (LogLevel)level.SelectedItem;
            var export = new Button { Content = LocalizeDictionary.GetString("ExportDiagData"), Margin = new Thickness(4) };
            export.Click += (s, e) => ExportDiag(Window.GetWindow(this));
            var panel = new StackPanel { Orientation = System.Windows.Controls.Orientation.Horizontal };
            panel.Children.Add(new TextBlock { Text = LocalizeDictionary.GetString("Logging"), Margin = new Thickness(4), VerticalAlignment = VerticalAlignment.Center });
            panel.Children.Add(level);
            panel.Children.Add(export);
            Content = panel;
        }
    }
}
