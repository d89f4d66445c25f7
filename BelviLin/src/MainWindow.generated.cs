/*
 * Hosts the main ribbon window of a CSV data editor, which loads, validates, edits and saves one
 * shared DataFile through the ctlContent grid control. The constructor parks the window off-screen
 * and wires the command bindings and the close storyboard. OnLoaded hooks the window procedure and
 * may load a default CSV from a folder named in the registry; the first OnContentRendered then
 * stores DPI-scaled size limits and centres the window. A static window procedure answers taskbar
 * and min/max-info messages using those limits and the static instance. New, Open, language change
 * and window closing pass through CheckForChanges, which may offer to save and reports whether the
 * action may go ahead.
 */
namespace BelviLin {
    using System;
    using System.Diagnostics;
    using System.Windows;
    using System.Windows.Automation;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Documents;
    using System.Windows.Ink;
    using System.Windows.Input;
    using System.Windows.Interop;
    using System.Windows.Markup;
    using System.Windows.Media;
    using System.Windows.Media.Animation;
    using System.Windows.Shapes;
    using System.Windows.Threading;
    using Microsoft.Windows.Themes;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Data;
    using System.Text;
    using System.Linq;
    using System.Xml;
    using System.Runtime.CompilerServices;
    using System.Runtime.CompilerServices;
    using WPFLocalizeExtension.Attached;
    using WPFLocalizeExtension.Engine;
    using IPSxCore;
    using IPSxCore.Extensions;
    using RenvaVel;
    using NorbeTo;
    
    
    /// <summary>
    /// MainWindow
    /// </summary>
    public partial class MainWindow : System.Windows.Controls.Ribbon.RibbonWindow {
        
        /// <summary>
        /// Minimum size in device pixels, set once in OnContentRendered from MinWidth and MinHeight
        /// times the DPI factor; read by the static WindowProc and by UpdateMax.
        /// </summary>
        private static Int32Size _minSize;
        
        /// <summary>
        /// Maximum size in device pixels, set with _minSize and passed to Win32.GetMinMaxInfo in
        /// WindowProc.
        /// </summary>
        private static Int32Size _maxSize;
        
        /// <summary>
        /// Set by the constructor; the static WindowProc reaches instance state only through it.
        /// </summary>
        private static MainWindow _instance = null;
        
        /// <summary>
        /// Stays true until InitManager runs, so the setup in OnContentRendered happens on the
        /// first render only.
        /// </summary>
        private bool _isInitializing = true;
        
        private WindowInteropHelper _interop;
        
        /// <summary>
        /// Zero until WindowHandle first asks _interop for the handle, then cached.
        /// </summary>
        private IntPtr _windowHandle;
        
        /// <summary>
        /// Loaded from the "animOnClose" resource in InitFileMenu; CloseApplicationMenu plays it,
        /// so it needs InitFileMenu to have run first.
        /// </summary>
        private Storyboard _animOnClose = null;
        
        /// <summary>
        /// Pane that OnOpenFileMenu reopens; MnAppPrin_Click stores only "Info" here.
        /// </summary>
        private string _lastTag = "Info";
        
        /// <summary>
        /// Set by SaveDataFile when its dialog is dismissed; CheckForChanges clears it before
        /// saving and reads it afterwards to learn that nothing was written.
        /// </summary>
        private bool _saveCancelled = false;
        
        /// <summary>
        /// Hooks WindowProc into this window's messages and makes this the application's main
        /// window. If the registry gives an install folder containing
        /// cfg\db\src\Master_Creditor.csv, that file is loaded before the columns, title and
        /// language list are set up.
        /// </summary>
        private void OnLoaded(object sender, RoutedEventArgs e) {
            var source = HwndSource.FromHwnd(WindowHandle);
            source.AddHook(WindowProc);

            Application.Current.MainWindow = this;

            string folder = null;
            // The key is opened read-only; a missing key or a non-string value leaves folder null,
            // and then no file is loaded.
            var regKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"SOFTWARE\BRAROZO\IRISPowerscan 10", false);
            if (regKey != null)
                folder = regKey.GetValue("X4D") as string;

            if (!string.IsNullOrEmpty(folder))
            {
                var masterCreditor = folder + @"\cfg\db\src\Master_Creditor.csv";
                if (System.IO.File.Exists(masterCreditor))
                    LoadDataFile(masterCreditor);
            }

            // Runs even when no file was loaded, so the grid always has its columns.
            ctlContent.FillColumns();
            SetTitle();

            InitializeLanguageSelectionCombobox();
        }
        /// <summary>
        /// Handles two messages and marks them handled: the taskbar notification message and
        /// WM_GETMINMAXINFO. Both reread the taskbar state first so the usable area follows the
        /// taskbar. For WM_GETMINMAXINFO the stored device-pixel limits are written into the
        /// structure at lParam. Every other message passes through, and zero is always returned.
        /// </summary>
        private static IntPtr WindowProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled) {
            if (msg == Taskbar.NotifyMessage) {
                Taskbar.Instance.ReadState();
                _instance.UpdateMax(hwnd);

                handled = true;
            }
            else if (msg == (int)WM.GETMINMAXINFO) {
                Taskbar.Instance.ReadState();
                Win32.GetMinMaxInfo(hwnd, lParam, _minSize, _maxSize);
                _instance.UpdateMax(hwnd);

                handled = true;
            }

            return IntPtr.Zero;
        }
        /// <summary>
        /// Converts the current maximum area from device pixels to device-independent units and
        /// stores it in MaxWidth and MaxHeight; for example, 2880 pixels at a factor of 1.5 gives
        /// MaxWidth 1920. A minimum above the new maximum is lowered to match it, so the window
        /// never gets a minimum larger than its maximum; otherwise the minimum is restored from
        /// _minSize.
        /// </summary>
        private void UpdateMax(IntPtr hwnd) {
            // Any handle other than this window's is ignored.
            if (hwnd != WindowHandle)
                return;

            Win32.GetMaximum(hwnd, out double maxWidth, out double maxHeight);

            var factor = DipHelper.GetSystemDpiFactor();
            maxWidth /= factor.X;
            maxHeight /= factor.Y;

            // The limits are only set when the value changed.
            if (maxWidth != MaxWidth) {
                MaxWidth = maxWidth;

                if (maxWidth < MinWidth)
                    MinWidth = maxWidth;
                else
                    MinWidth = _minSize.cx / factor.Y;
            }

            if (maxHeight != MaxHeight) {
                MaxHeight = maxHeight;

                if (maxHeight < MinHeight)
                    MinHeight = maxHeight;
                else
                    MinHeight = _minSize.cy / factor.Y;
            }
        }
        /// <summary>
        /// On the first render only, it enables taskbar full-screen notifications and converts the
        /// XAML size limits to device pixels for WindowProc. For example, MinWidth 800 at a factor
        /// of 1.25 gives 1000. It then centres the window and ends initialization.
        /// </summary>
        private void OnContentRendered(object sender, EventArgs e) {
            if (_isInitializing == false)
                return;

            Taskbar.EnableFullScreenNotification(WindowHandle, true);

            var factor = DipHelper.GetSystemDpiFactor();

            _minSize.cx = (MinWidth * factor.X).ToInt();
            _minSize.cy = (MinHeight * factor.Y).ToInt();

            _maxSize.cx = (MaxWidth * factor.X).ToInt();
            _maxSize.cy = (MaxHeight * factor.Y).ToInt();

            SetLocation();
            InitManager();
        }
        /// <summary>
        /// From here on, closing this main window shuts the application down, and later renders
        /// skip setup.
        /// </summary>
        private void InitManager() {
            Application.Current.ShutdownMode = ShutdownMode.OnMainWindowClose;

            _isInitializing = false;
        }
        /// <summary>
        /// Centres the window on the maximum area and chooses its state. If either dimension
        /// reaches the area, the window is maximized, and a dimension larger than the area is
        /// clipped to it. With a factor of 1, an area of 1920x1040 and a window of 1200x800 give
        /// Left 360 and Top 120.
        /// </summary>
        private void SetLocation() {
            var windowState = WindowState.Normal;

            // Moves the window from its off-screen constructor position before measuring.
            Left = 0;
            Top = 0;

            Win32.GetMaximum(WindowHandle, out double maxWidth, out double maxHeight);

            if (Width >= maxWidth || Height >= maxHeight)
                windowState = WindowState.Maximized;

            if (Width > maxWidth) Width = maxWidth;
            if (Height > maxHeight) Height = maxHeight;

            var dpi = DipHelper.GetSystemDpiFactor();

            Left = (maxWidth - (Width * dpi.X)) / 2;
            Top = (maxHeight - (Height * dpi.Y)) / 2;

            // Negative offsets, from a window wider or taller than the area after scaling, are
            // clamped to the origin.
            if (Left < 0)
                Left = 0;
            if (Top < 0)
                Top = 0;

            // The state is applied last, after the normal size and position above are set.
            WindowState = windowState;
        }

        /// <summary>
        /// Shows the restore button only while maximized and the maximize button otherwise, then
        /// asks WPF to query CanExecute again for the commands.
        /// </summary>
        private void Window_StateChanged(object sender, EventArgs e) {
            if (WindowState == WindowState.Maximized) {
                PART_MaximizeWindowButton.Visibility = Visibility.Collapsed;
                PART_RestoreWindowButton.Visibility = Visibility.Visible;
                PART_RestoreWindowButton.IsEnabled = true;
            }
            else {
                PART_RestoreWindowButton.Visibility = Visibility.Collapsed;
                PART_MaximizeWindowButton.Visibility = Visibility.Visible;
                PART_MaximizeWindowButton.IsEnabled = true;
            }

            CommandManager.InvalidateRequerySuggested();
        }
        /// <summary>
        /// Does nothing when there are no user settings. Otherwise, text typed into a cell that is
        /// still being edited is pushed into its DataValue, so HasChanges and a save can see it. If
        /// the user cancels, the close is stopped and the DataValue gets its old text back while
        /// the editor keeps the typed text. Otherwise the settings are saved and closing goes on.
        /// </summary>
        protected override void OnClosing(System.ComponentModel.CancelEventArgs e) {
            if (UserSettings.Current == null)
                return;

            // This is required to not lose the user changes, in the currernt active cell
            string errOldValue = "";
            bool errInEditMode = false;
            DataValue editedValue = null;
            System.Windows.Controls.DataGridCell editedCell = null;
            if (ctlContent.list != null)
            {
                var currentCell = ctlContent.list.CurrentCell;
                // Column is null when there is no current cell, and GetCellContent can return
                // null; in both cases there is no edit to push.
                FrameworkElement element = currentCell.Column?.GetCellContent(currentCell.Item);
                if (element != null)
                {
                    editedCell = (System.Windows.Controls.DataGridCell)element.Parent;
                    if (editedCell.IsEditing)
                    {
                        errInEditMode = true;
                        // Column index
                        int colIndex = DataFile.Instance.Headers.FindIndex(c => c.Name == editedCell.Column.Header.ToString());

                        editedValue = ((List<DataValue>)editedCell.DataContext)[colIndex];
                        // Only TextBox and ComboBox editors are read; any other editor leaves the
                        // DataValue and errOldValue unchanged.
                        if (editedCell.Content is System.Windows.Controls.TextBox)
                        {
                            errOldValue = editedValue.Data;
                            editedValue.Data = (editedCell.Content as System.Windows.Controls.TextBox).Text;
                        }
                        if (editedCell.Content is System.Windows.Controls.ComboBox)
                        {
                            errOldValue = editedValue.Data;
                            editedValue.Data = (editedCell.Content as System.Windows.Controls.ComboBox).Text;
                        }
                    }
                }
            }

            // wants to close?
            if (CheckForChanges() == false)
            {
                e.Cancel = true;
                // Revert the changes
                if (errInEditMode == true)
                {
                    if (editedCell.Content is System.Windows.Controls.TextBox)
                    {
                        // The editor text is read before Data is restored and written back
                        // afterwards, so the editor still shows what the user typed.
                        string newV = (editedCell.Content as System.Windows.Controls.TextBox).Text;
                        editedValue.Data = errOldValue;
                        (editedCell.Content as System.Windows.Controls.TextBox).Text = newV;
                    }
                    if (editedCell.Content is System.Windows.Controls.ComboBox)
                    {
                        string newV = (editedCell.Content as System.Windows.Controls.ComboBox).Text;
                        editedValue.Data = errOldValue;
                        (editedCell.Content as System.Windows.Controls.ComboBox).Text = newV;
                    }
                }
            }
            else
            {
                // Settings are saved only once the close is confirmed.
                UserSettings.Save();
                base.OnClosing(e);
            }
        }
        protected override void OnClosed(EventArgs e) {
            // Shuts down explicitly, in addition to the OnMainWindowClose mode set in InitManager.
            Application.Current.Shutdown();

            base.OnClosed(e);
        }

        /// <summary>
        /// Called from the constructor; binds the file-menu commands and hooks the close
        /// storyboard's completion.
        /// </summary>
        private void InitFileMenu() {
            SetFileMenuCommandBindings();

            _animOnClose = (Storyboard)FindResource("animOnClose");
            _animOnClose.Completed += AnimOnClose_Completed;
        }

        /// <summary>
        /// Clears the menu checks, re-queries the commands and plays the close animation; the popup
        /// collapses only when the animation completes.
        /// </summary>
        private void CloseApplicationMenu() {
            UncheckMenuItems();
            ClosePanes();
            _animOnClose.Begin(this);
        }

        private void UncheckMenuItems() {
            foreach (MenuItem item in mnAppPrin.Items)
                item.IsChecked = false;

            foreach (MenuItem item in mnAppSec.Items)
                item.IsChecked = false;
        }

        private void ClosePanes() {
            CommandManager.InvalidateRequerySuggested();
        }

        /// <summary>
        /// Collapses the info pane. MnAppPrin_Click passes false when it is about to show a pane,
        /// which skips the command re-query.
        /// </summary>
        private void HidePanes(bool isClosing = true) {
            PaneInfo.Visibility = Visibility.Collapsed;

            if (isClosing)
                ClosePanes();
        }
        private void PART_Popup_KeyDown(object sender, KeyEventArgs e) {
            if (e.Key == Key.Escape) {
                CloseApplicationMenu();
            }
        }
        private void BtnCloseMenu_Click(object sender, RoutedEventArgs e) {
            CloseApplicationMenu();
            HidePanes(true);
        }
        private void AnimOnClose_Completed(object sender, EventArgs e) {
            PART_Popup.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// When the popup becomes visible, it starts the overlay, close-button and opaque-rectangle
        /// storyboards; hiding it runs no animation here.
        /// </summary>
        private void PART_Popup_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e) {
            if (PART_Popup.Visibility == Visibility.Visible) {
                var animBtnClose = (Storyboard)FindResource("animBtnClose");
                var animOverlay = (Storyboard)FindResource("animOverlay");
                var animOpaqueRect = (Storyboard)FindResource("animOpaqueRect");

                animOverlay.Begin(this);
                animBtnClose.Begin(this);
                animOpaqueRect.Begin(this);
            }
        }

        /// <summary>
        /// Acts on the clicked item's Tag. New, Save and SaveAs run their action and then close the
        /// menu and panes. Open loads only when CheckForChanges allows it, and it closes the menu
        /// only if a second CheckForChanges call returns true. Any other tag shows a pane titled
        /// with tag.GetString(); only "Info" has a pane, and it is remembered for OnOpenFileMenu.
        /// </summary>
        private void MnAppPrin_Click(object sender, RoutedEventArgs e) {
            MenuItem item = sender as MenuItem;

            string tag = item.Tag as string;

            if (tag == "New") {
                NewDataFile();

                CloseApplicationMenu();
                HidePanes(true);
            }
            else if (tag == "Open") {
                if (CheckForChanges())
                    LoadDataFile();

                if (CheckForChanges())
                    CloseApplicationMenu();

                HidePanes(true);
            }
            else if (tag == "Save") {
                SaveDataFile();

                // The menu closes even when the save dialog was dismissed.
                CloseApplicationMenu();
                HidePanes(true);
            }
            else if (tag == "SaveAs") {
                SaveDataFile(true);

                CloseApplicationMenu();
                HidePanes(true);
            }
            else {
                HidePanes(false);
                PaneTitle.Text = tag.GetString();

                switch (tag) {
                    case "Info": PaneInfo.Visibility = Visibility.Visible; _lastTag = tag; break;
                }

                UncheckMenuItems();
                item.IsChecked = true;
            }
        }

        /// <summary>
        /// Data and grid are reset only after CheckForChanges allows it, so cancelling keeps the
        /// current data.
        /// </summary>
        private void NewDataFile() {
            if (!CheckForChanges())
                return;

            DataFile.Reset();
            ctlContent.Reset();
            SetTitle();

            // Clears the file path shown in the info pane.
            PanePathInfo.Text = null;
        }

        /// <summary>
        /// Asks for a CSV file and loads it; a dismissed dialog changes nothing. When several files
        /// are selected, FileName gives only the first.
        /// </summary>
        private void LoadDataFile() {
            var dlg = new Microsoft.Win32.OpenFileDialog();
            dlg.Title = "Load".GetString();
            dlg.Multiselect = true;

            dlg.RestoreDirectory = true;
            dlg.Filter = "Comma delimited|*.csv";

            if (dlg.ShowDialog(this) != true)
                return;

            LoadDataFile(dlg.FileName);

        }
        /// <summary>
        /// Reads the file into the shared DataFile and rebuilds the grid columns and row tooltips.
        /// It then validates every cell by row and header index before resetting the grid; for
        /// example, 3 rows and 4 headers make 12 Validate calls. The title is first set to the bare
        /// file name and then completed by SetTitle.
        /// </summary>
        private void LoadDataFile(string path)
        {
            Title = System.IO.Path.GetFileNameWithoutExtension(path);
            DataFile.Instance.Read(path);
            ctlContent.FillColumns();
            ctlContent.SetRowToolTip();
            for (int i = 0; i < DataFile.Instance.Rows.Count; i++)
            {
                for (int j = 0; j < DataFile.Instance.Headers.Count; j++)
                    DataFile.Instance.Validate(i, j);
            }
            ctlContent.Reset();
            SetTitle();

            PanePathInfo.Text = path;
        }

        /// <summary>
        /// Writes to the current path, or asks for a path when saveAs is true or none is set. A
        /// dismissed dialog sets _saveCancelled and writes nothing. The flag is not cleared here,
        /// so callers reset it first, as CheckForChanges does.
        /// </summary>
        private void SaveDataFile(bool saveAs = false) {
            var filePath = DataFile.Instance.CSVDataFilePath;

            if (saveAs || string.IsNullOrEmpty(filePath)) {
                var dlg = new Microsoft.Win32.SaveFileDialog();
                dlg.Title = "SaveAs".GetString();
                dlg.RestoreDirectory = true;
                dlg.Filter = "Comma delimited|*.csv";

                if (dlg.ShowDialog(this) != true)
                {
                    _saveCancelled = true;
                    return;
                }

                filePath = dlg.FileName;

                Title = System.IO.Path.GetFileNameWithoutExtension(filePath);
            }

            DataFile.Instance.Write(filePath);
            SetTitle();

            PanePathInfo.Text = filePath;
        }

        /// <summary>
        /// Gives "untitled - " plus the application name while the data file has no path; otherwise
        /// the file name without its extension is used. For example, ...\list.csv gives "list - "
        /// plus the name.
        /// </summary>
        private void SetTitle() {
            string name = "untitled";
            string path = DataFile.Instance.CSVDataFilePath;
            if (path != null)
                name = System.IO.Path.GetFileNameWithoutExtension(path);

            Title = name + " - " + SystemVariables.ApplicationName;

        }

        /// <summary>
        /// New, Open and Save have only an Executed handler, and WPF treats such bindings as always
        /// executable.
        /// </summary>
        private void SetFileMenuCommandBindings() {
            CommandBindings.Add(new CommandBinding(RenvaVel.Commands.OpenFileMenu, OnOpenFileMenu, CanOpenFileMenu));
            CommandBindings.Add(new CommandBinding(SystemCommands.CloseWindowCommand, OnClose, CanClose));
            CommandBindings.Add(new CommandBinding(ApplicationCommands.Help, OnHelp, CanHelp));
            CommandBindings.Add(new CommandBinding(ApplicationCommands.New, OnNew));
            CommandBindings.Add(new CommandBinding(ApplicationCommands.Open, OnOpen));
            CommandBindings.Add(new CommandBinding(ApplicationCommands.Save, OnSave));
        }

        public void OnNew(object sender, ExecutedRoutedEventArgs e)
        {
            NewDataFile();
        }

        public void OnOpen(object sender, ExecutedRoutedEventArgs e)
        {
            LoadDataFile();
        }

        public void OnSave(object sender, ExecutedRoutedEventArgs e)
        {
            SaveDataFile();
        }
        private void CanOpenFileMenu(object sender, CanExecuteRoutedEventArgs e) {
            e.CanExecute = ProjectManagerHelper.CanClose();
        }

        /// <summary>
        /// Shows and focuses the menu popup. If Info was the last pane, a click on its item is
        /// replayed so the menu opens on that pane.
        /// </summary>
        private void OnOpenFileMenu(object sender, RoutedEventArgs e) {
            PART_Popup.Visibility = Visibility.Visible;
            PART_Popup.Focus();

            switch (_lastTag) {
                case "Info":
                    MenuItemInfo.RaiseEvent(new RoutedEventArgs(MenuItem.ClickEvent));
                    break;

            }
        }

        private void CanHelp(object sender, CanExecuteRoutedEventArgs e) {
            e.CanExecute = true;
        }

        /// <summary>
        /// Shows help, then closes the application menu.
        /// </summary>
        private void OnHelp(object sender, ExecutedRoutedEventArgs e) {
            HelpProvider.Show(null);

            CloseApplicationMenu();
        }

        private void CanClose(object sender, CanExecuteRoutedEventArgs e) {
            e.CanExecute = true;
        }

        /// <summary>
        /// Close runs OnClosing, which calls CheckForChanges again; after a save there are no
        /// changes left, so that second call returns true without asking.
        /// </summary>
        private void OnClose(object sender, ExecutedRoutedEventArgs e) {
            if (CheckForChanges())
                Close();
        }

        /// <summary>
        /// Returns true when the caller may go ahead, and returns true at once if nothing changed.
        /// Otherwise it asks Yes/No/Cancel. Yes saves and returns false only if the save dialog was
        /// dismissed, No returns true without saving, and Cancel returns false.
        /// </summary>
        private bool CheckForChanges()
        {
            if (!DataFile.Instance.HasChanges())
                return true;

            var result = CMessageBox.Show(this, "DoYouWantToSaveChanges".GetString(), "Master Data Editor", eMessageBoxButton.YesNoCancel, eMessageBoxImage.Question);

            if (result == eMessageBoxResult.Yes)
            {
                _saveCancelled = false;
                SaveDataFile();
                if (_saveCancelled)
                    return false;
            }
            else
            {
                return result != eMessageBoxResult.Cancel;
            }

            return true;
        }

        #region Version 5 component languages

        /// <summary>
        /// Lists the languages and selects the one matching the saved culture, using the first
        /// entry when Find returns a negative index. Setting SelectedIndex can raise
        /// OnLanguageSelectionChanged.
        /// </summary>
        private void InitializeLanguageSelectionCombobox() {

            cbLanguages.ItemsSource = Languages.Singleton;

            int index = Languages.Find(UserSettings.Current.Language.Culture);
            if (index < 0)
                index = 0;

            cbLanguages.SelectedIndex = index;
        }
        /// <summary>
        /// Maps the selected item to a language by its two-letter code, using the first entry if
        /// there is no match, and stores it in the settings when it differs. After OK, and if
        /// CheckForChanges allows it, the settings are saved and the executable is started again
        /// with /restart while this instance shuts down. If the unsaved-change prompt is cancelled,
        /// the old language is put back in both the settings and the combo box. If the warning
        /// itself is cancelled, the new language stays in the settings without a restart.
        /// </summary>
        private void OnLanguageSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count > 0)
            {
                var culture = (e.AddedItems[0] as Language)?.Culture;

                var index = Languages.FindByCode(culture.TwoLetterISOLanguageName);
                if (index < 0)
                    index = 0;

                var ciNew = Languages.GetAt(index);

                var ciOld = UserSettings.Current.Language;
                if (ciNew == ciOld)
                    return;

                UserSettings.Current.Language = ciNew;

                if (CMessageBox.Show(Application.Current.MainWindow,
                    "UserLanguageColorChange".GetString(),
                    "Info".GetString(),
                    eMessageBoxButton.OKCancel,
                    eMessageBoxImage.Warning) == eMessageBoxResult.OK)
                {
                    if (!CheckForChanges())
                    {
                        UserSettings.Current.Language = ciOld;
                        cbLanguages.SelectedItem = ciOld;
                        return;
                    }

                    var process = Process.GetCurrentProcess();
                    var filename = process.Modules[0].FileName;

                    // Compares the last ten characters of the main module path with "vshost.exe".
                    // In that case only a message is shown, and the new language stays in the
                    // settings.
                    if (filename.Substring(filename.Length - 10).CompareTo("vshost.exe") == 0)
                    {
                        CMessageBox.Show(Application.Current.MainWindow, "Restart doesn't work if the application is launched from Visual Studio");
                    }
                    else
                    {
                        UserSettings.Save();

                        Process.Start(filename, "/restart");
                        Application.Current.Shutdown();
                    }
                }
            }
        }
        #endregion
        /// <summary>
        /// Application version as text, available to bindings because the window is its own
        /// DataContext.
        /// </summary>
        public string Version { get { return SystemVariables.ApplicationVersion.ToString(); } }

        /// <summary>
        /// EnsureHandle creates the native window if needed, so the handle exists even before the
        /// window is shown; it is used when hooking WindowProc and in the taskbar and size calls.
        /// </summary>
        private IntPtr WindowHandle {
            get {
                if (_windowHandle == IntPtr.Zero)
                    _windowHandle = _interop.EnsureHandle();

                return _windowHandle;
            }
        }

        /// <summary>
        /// Publishes the instance for WindowProc and makes the window its own binding source. An
        /// exception from command setup or InitializeComponent is logged, and construction goes on.
        /// With a manual start location at -2000,-2000, the window stays off-screen until
        /// SetLocation centres it after the first render. The bindings below use XAML elements such
        /// as ctlContent and Ribbon, so they come after InitializeComponent.
        /// </summary>
        public MainWindow() {
            _instance = this;

            _interop = new WindowInteropHelper(this);
            this.DataContext = this;

            try {
                RenvaVel.Commands.Initialize();

                InitializeComponent();

            }
            catch (Exception ex) {
                Log.TraceException(ex);
            }

            WindowStartupLocation = WindowStartupLocation.Manual;
            Top = -2000;
            Left = -2000;

            SetCommandBindings();
            InitFileMenu();

            Ribbon.Title = SystemVariables.ApplicationName;
            Title = SystemVariables.ApplicationName;

            Ribbon.ContextMenuOpening += RibbonContextMenuOpening;
        }

        /// <summary>
        /// Marking the event handled stops the ribbon's context menu from opening.
        /// </summary>
        private static void RibbonContextMenuOpening(object sender, System.Windows.Controls.ContextMenuEventArgs e) {
            e.Handled = true;
        }
        /// <summary>
        /// Restores a minimized window before activating it, so activation brings it into view.
        /// </summary>
        public void ActivateMe()
        {
            if (this.WindowState == System.Windows.WindowState.Minimized)
                this.WindowState = System.Windows.WindowState.Normal;

            this.Activate();
        }
        /// <summary>
        /// The arguments are ignored; the existing window is simply brought to the front.
        /// </summary>
        public void OnNewInstance(string[] args)
        {
            ActivateMe();
        }

        /// <summary>
        /// Cut, copy, paste, add, edit and delete go to the content control's handlers for this
        /// window. The zoom commands are registered as class bindings on Window, so they apply to
        /// every window of the application.
        /// </summary>
        private void SetCommandBindings() {
            CommandBindings.Add(new CommandBinding(DxCommands.Cut.Command, ctlContent.OnCut, ctlContent.CanCut));
            CommandBindings.Add(new CommandBinding(DxCommands.Copy.Command, ctlContent.OnCopy, ctlContent.CanCopy));
            CommandBindings.Add(new CommandBinding(DxCommands.Paste.Command, ctlContent.OnPaste, ctlContent.CanPaste));
            CommandBindings.Add(new CommandBinding(DxCommands.Add.Command, ctlContent.OnAdd, ctlContent.CanAdd));
            CommandBindings.Add(new CommandBinding(DxCommands.Edit.Command, ctlContent.OnEdit, ctlContent.CanEdit));
            CommandBindings.Add(new CommandBinding(DxCommands.Delete.Command, ctlContent.OnDelete, ctlContent.CanDelete));
            CommandManager.RegisterClassCommandBinding(typeof(Window), new CommandBinding(RenvaVel.Commands.ZoomDecrease.Command, ctlContent.OnZoomDecrease));
            CommandManager.RegisterClassCommandBinding(typeof(Window), new CommandBinding(RenvaVel.Commands.ZoomIncrease.Command, ctlContent.OnZoomIncrease));
        }
    }
}
