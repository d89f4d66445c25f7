/*
 * Manages the main window's lifecycle and persists its layout through the shared
 * UserSettings.Current object. At startup, OnContentRendered runs once while _isInitializing is
 * true. It sets display scale factors, loads plugins and managed projects, and checks a ".run"
 * marker file to detect an unclean previous exit. It then calls ApplyUserSettings to push the
 * stored geometry, pane states and ribbon visibility into the controls. On closing, OnClosing
 * saves the project, reads the live layout back with UpdateUserSettings and saves it. OnClosed
 * deletes the marker so the next start sees a clean exit.
 */
#region NameSpaces

using Microsoft.Win32;
using System.Windows.Controls.Ribbon;
using Next;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Media;
using System.Windows.Media;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Threading;
using WPFLocalizeExtension.Engine;

using IPSx.Api;

using IPSxCore;
using RenvaVel;
using IPSxDesigner;
using NorbeTo;
using SydaDor;

#endregion

namespace IPSxRibbon
{
    public partial class MainWindow : RibbonWindow, IProgressListener, IApplication, IEventListener, INotifyPropertyChanged, IHierarchicalDataClipBoardHost, IException
    {
        /// <summary>
        /// Bound ribbon state that OnFeaturesReady sets from whether the scan feature is activated.
        /// </summary>
        public bool HasScanModule
        {
            get { return _hasScanModule; }
            set
            {
                // Skipping unchanged values keeps bindings from getting redundant change
                // notifications.
                if (value == _hasScanModule)
                    return;

                _hasScanModule = value;
                OnPropertyChanged("HasScanModule");
            }
        }

        /// <summary>
        /// Cycles keyboard focus between the tree, the image or list area and the field panels, and
        /// only in navigation mode. For example, with focus inside the tree and the image view
        /// visible, focus moves to ImageViewer. With focus in the image or list area, the NextField
        /// command takes over instead.
        /// </summary>
        private void OnSwitchTab(object sender, ExecutedRoutedEventArgs e)
        {
            if (!IsInNavigationMode)
                return;

            // Stays null only until a branch below picks a target; a focused element that is not a
            // UIElement also falls back to Tree.
            UIElement firstFocus = null;
            UIElement focused = Keyboard.FocusedElement as UIElement;
            if (focused == null)
                firstFocus = Tree;
            else if (focused.Equals(ImageView) || FindAncestor<ImageViewer>(focused) != null || focused.Equals(List) || FindAncestor<IPSxDesigner.ListView>(focused) != null)
            {
                // Returns without calling Keyboard.Focus, so the navigation command alone decides
                // where focus lands.
                RenvaVel.NavigationCommands.NextField.Execute(null);
                return;
            }
            else if (FindAncestor<System.Windows.Controls.ScrollViewer>(focused, "grdFields") != null || FindAncestor<System.Windows.Controls.ScrollViewer>(focused, "expOperations") != null || FindAncestor<System.Windows.Controls.ScrollViewer>(focused, "expProperties") != null)
                firstFocus = Tree;
            else if (focused.Equals(Tree) || FindAncestor<IPSxDesigner.TreeView>(focused, "Tree") != null)
            {
                // The list takes focus only when the image view is not on screen.
                if (ImageView.IsVisible)
                    firstFocus = ImageViewer;
                else
                    firstFocus = List;
            }
            else
                firstFocus = Tree;

            Keyboard.Focus(firstFocus);
        }

        /// <summary>
        /// Walks up the visual tree, starting with current itself. Without a name, it returns the
        /// first element of type T. With a name, a T must also be a FrameworkElement whose Name
        /// matches, otherwise the search keeps climbing. For example, a TextBox inside a
        /// ScrollViewer named "grdFields" returns that ScrollViewer, while an unnamed ScrollViewer
        /// on the way is passed over. It returns null once the root is passed.
        /// </summary>
        private static T FindAncestor<T>(DependencyObject current, string name = null) where T : DependencyObject
        {
            do
            {
                if (current is T)
                {
                    if (string.IsNullOrEmpty(name))
                    {
                        return (T)current;
                    }
                    else if (current is FrameworkElement)
                    {
                        FrameworkElement frame = current as FrameworkElement;
                        if (frame.Name == name)
                        {
                            return (T)current;
                        }
                    }
                }
                // The loop ends when the topmost visual has no parent.
                current = VisualTreeHelper.GetParent(current);
            } while (current != null);
            return null;
        }

        /// <summary>
        /// The commands are static, so these gestures are added to collections that every window
        /// shares, and each call appends another entry.
        /// </summary>
        private static void SetShortcuts()
        {
            ApplicationCommands.Delete.InputGestures.Add(new KeyGesture(Key.Delete, ModifierKeys.None, "Delete"));
            ApplicationCommands.Cut.InputGestures.Add(new KeyGesture(Key.X, ModifierKeys.Control, "Ctrl+X"));
            ApplicationCommands.Copy.InputGestures.Add(new KeyGesture(Key.C, ModifierKeys.Control, "Ctrl+C"));
            ApplicationCommands.Paste.InputGestures.Add(new KeyGesture(Key.V, ModifierKeys.Control, "Ctrl+V"));
        }

        /// <summary>
        /// Refuses to close while a scan or processing run is active. Otherwise it saves the
        /// project, stores the layout and closes the project before base handling.
        /// </summary>
        protected override void OnClosing(CancelEventArgs e)
        {
            // if we're scanning or processing last scan result on this main menu , don't allow the user to close the application
            if (IsScanning || IsProcessing)
            {
                CMessageBox.Show(this, LocalizeDictionary.GetString("OnClosingWait"), LocalizeDictionary.GetString("Warning"),
                    eMessageBoxButton.OK, eMessageBoxImage.Warning, eMessageBoxResult.None);
                // Cancelling keeps the window open, and the return skips every save step below.
                e.Cancel = true;
                return;
            }

            // OnContentRendered checks this flag after its startup dialogs and stops early if a
            // close has begun.
            _isClosing = true;
            // For this assembly name, or for invoice projects, the project is saved without
            // asking; every other case goes through SaveConfirm.
            if ((IPSxCore.SystemVariables.AssemblyName == "VelvaNia File") || (SydaDor.Project.Current != null && SydaDor.Project.Current.Invoice))
                SaveProject(SydaDor.Project.Current);
            else
                SaveConfirm();

            // Before ApplyUserSettings has run, the controls do not yet hold the stored layout, so
            // reading them back would overwrite saved values.
            if (!_isInitializing)
            {
                // The settings object must be refreshed from the controls before Save writes it
                // out.
                UpdateUserSettings();
                UserSettings.Save();
            }

            CloseProject(true);

            base.OnClosing(e);
        }

        /// <summary>
        /// Stops auto update and the preview, disposes the image view, shuts down the application,
        /// and finally removes the crash marker.
        /// </summary>
        protected override void OnClosed(EventArgs e)
        {
            KillAutoUpdate();

            StopPreview();

            ImageView.Dispose();

            Application.Current.Shutdown(0);

            // mark clean exit
            if (File.Exists(_runFile))
                File.Delete(_runFile);

            base.OnClosed(e);
        }

        /// <summary>
        /// Performs the one-time startup when content is first rendered; the _isInitializing guard
        /// makes later renders return at once.
        /// </summary>
        private void OnContentRendered(object sender, EventArgs e)
        {
            if (!_isInitializing)
                return;

            // FromVisual gives null when the window is not connected to a presentation source, and
            // scale detection is then skipped.
            PresentationSource presentationSource = PresentationSource.FromVisual(this);
            if (presentationSource != null)
            {
                // M11 and M22 are the device scale per axis. Only 1.25 (120 DPI) and 1.5 (144 DPI)
                // are recorded; other factors such as 1.75 leave the system scale values
                // unchanged.
                double scaleX = presentationSource.CompositionTarget.TransformToDevice.M11;
                if (scaleX == 1.25 || scaleX == 1.5)
                    IPSxCore.SystemVariables.ScaleFactorX = scaleX;

                double scaleY = presentationSource.CompositionTarget.TransformToDevice.M22;
                if (scaleY == 1.25 || scaleY == 1.5)
                    IPSxCore.SystemVariables.ScaleFactorY = scaleY;
            }

            Node.SetCulture();
            Item.SetCulture();
            PDFConverter.Initialize();

            // A selection change makes WPF re-evaluate CanExecute, so ribbon commands enable or
            // disable to match.
            Selection.Instance.PropertyChanged += OnSelectionPropertyChanged;

            // The taskbar call below needs a native handle to exist.
            EnsureWindowHandle();
            Taskbar.EnableFullScreenNotification(windowHandle, true);
            // Converts the WPF size limits from device-independent units to device pixels; for
            // example, MinWidth 800 at a factor of 1.25 gives 1000.
            Point dip = DipHelper.GetSystemDpiFactor();
            minSize.cx = IPSxCore.Extensions.Value.ToInt(MinWidth * dip.X);
            minSize.cy = IPSxCore.Extensions.Value.ToInt(MinHeight * dip.Y);
            maxSize.cx = IPSxCore.Extensions.Value.ToInt(MaxWidth * dip.X);
            maxSize.cy = IPSxCore.Extensions.Value.ToInt(MaxHeight * dip.Y);

            AppHelper.CloseSplashScreen();

            // Subscribed ahead of UpdateFeatures further down, so a "Features" change raised from
            // then on reaches OnFeaturesReady.
            UserSettings.Current.PropertyChanged += OnUserSettingsChanged;

            CheckSafenetFeatures();

            ShowGettingStarted();

            // SelectOnce runs only for this one application name.
            if (IPSxCore.SystemVariables.ApplicationName == "MelmeNex 10")
                SelectOnce();

            // A close requested during the dialogs above ends startup here, before plugins,
            // projects and the crash check.
            if (_isClosing)
                return;

            // The scanner plugin is registered only when the feature is present and its DLL exists
            // beside the application; a failure is logged and startup continues.
            if (Feature.HasIsis())
            {
                try
                {
                    string path = Path.Combine(IPSxCore.SystemVariables.GetApplicationDir(), "DraneTia.Input.ScanIsis.dll");
                    if (File.Exists(path))
                        PluginManager.AddFactory(new InputScanIsisFactory(path), path, true);
                }
                catch (Exception err)
                {
                    Log.TraceException(err, LocalizeDictionary.GetString("ScannerPlugin"));
                }
            }

            // The update check runs off the UI thread, and its completion handler comes back on
            // the UI thread.
            BackgroundWorker check = new BackgroundWorker();
            check.DoWork += backgroudWorkerUpdate_DoWork;
            check.RunWorkerCompleted += backgroundWorker_RunWorkerCompleted;
            check.RunWorkerAsync();

            // From here on, closing the main window ends the application.
            Application.Current.ShutdownMode = ShutdownMode.OnMainWindowClose;

            // A limited start disables and dims the close-menu button and opens the file menu
            // straight away.
            if (IsLimitedOnStart)
            {
                btnCloseMenu.IsEnabled = false;
                btnCloseMenu.Opacity = 0.3;
                OnOpenFileMenu(null, new RoutedEventArgs());
            }

            // Settings are applied before _isInitializing is cleared, and only after that will
            // OnClosing store settings.
            ApplyUserSettings();
            _isInitializing = false;

            UserSettings.Current.UpdateFeatures(false);

            if (IsLimitedOnStart) // avoid color server overhead at startup
                return;

            // refresh workflow service instances list
            ManagedProjectServiceFacade.LocalService.TryUnlockAllProjects(true);
            // Projects are loaded one at a time, each run synchronously on the calling thread,
            // before they are synced.
            ProjectManager projectManager = ManagedProjectServiceFacade.ProjectManagerService.CurrentConfiguration;
            projectManager.LoadManagedProjects(true);
            foreach (ManagedProject project in projectManager.ManagedProjects)
                ManagedProjectServiceFacade.LocalService.LoadProject(project).RunSynchronously();

            // Auto update starts only after syncing; KillAutoUpdate in OnClosed stops it.
            projectManager.SyncAll(projectManager.ManagedProjects);
            StartAutoUpdate();

            // A command-line project name wins. Otherwise the last project is used only when both
            // the system flag and the user flag allow it. Matching uses case-sensitive ordinal
            // name equality, and no match leaves _lastProject null.
            ManagedProjectTO[] projects = AllProjects.ToArray();
            string last = string.Empty;
            if (cmdOptions != null)
                last = cmdOptions.ProjectName;
            if (string.IsNullOrEmpty(last) && IPSxCore.SystemVariables.OpenLastProject && UserSettings.Current.OpenLastProject)
                last = UserSettings.Current.LastProject;

            if (!string.IsNullOrEmpty(last))
                _lastProject = projects.FirstOrDefault(m => string.Equals(m.Name, last));

            // The marker is touched at startup and deleted in OnClosed, so finding it means the
            // previous session never reached that delete.
            _runFile = Path.Combine(IPSxCore.SystemVariables.TempDir, ".run");
            if (File.Exists(_runFile))
            {
                // With a known last project, the message names it and the export offers project
                // and cache; otherwise only the log is offered.
                bool isWorkflow = _lastProject != null;
                string message = isWorkflow ? string.Format(LocalizeDictionary.GetString("CrashMessage0"), _lastProject) : LocalizeDictionary.GetString("CrashMessage");
                message = string.Format("{0} {1}", message, LocalizeDictionary.GetString("ExportingLogsQuestion"));
                ExportUiOptions eo = new ExportUiOptions
                {
                    ShowProject = isWorkflow,
                    ShowCache = isWorkflow,
                    ShowLog = true,
                    Question = true,
                    Description = LocalizeDictionary.GetString("ExportOptions")
                };

                // When the user accepts the export, startup ends here: the marker is not
                // re-touched and no project is opened.
                if (ExportDialog.ShowDialog(this, eo, LocalizeDictionary.GetString("Warning"), message,
                    eMessageBoxImage.Warning))
                {
                    // export the last open project and the feedback
                    OnExportProject(_lastProject, ExportDialog.Options, true, this);
                    return;
                }
            }

            // Recreates the marker for this session.
            FileIO.Touch(_runFile);

            OpenLastOrDefault();
        }

        /// <summary>
        /// Fits the window into the maximum area reported for the primary screen. For example, a
        /// width of 2000 against a maximum of 1920 sets the state to maximized and clamps the width
        /// to 1920. A window that fits keeps whatever state the windowState field already holds.
        /// </summary>
        private void SetLocation()
        {
            double primaryW, primaryH;
            Win32.GetMaximum(interop.EnsureHandle(), out primaryW, out primaryH);
            // maximize if it's too large
            if (Width >= primaryW || Height >= primaryH)
                windowState = WindowState.Maximized;

            // shrink it to fit the current screen            
            if (Width > primaryW)
                Width = primaryW;
            if (Height > primaryH)
                Height = primaryH;

            WindowState = windowState;
        }

        /// <summary>
        /// Refreshes command availability on any selection property change.
        /// </summary>
        private void OnSelectionPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            CommandManager.InvalidateRequerySuggested();
        }

        /// <summary>
        /// Only the "Features" property matters here; every other change is ignored.
        /// </summary>
        private void OnUserSettingsChanged(object sender, PropertyChangedEventArgs e)
        {
            if (!string.Equals(e.PropertyName, "Features"))
                return;

            OnFeaturesReady();
        }

        /// <summary>
        /// Updates scan availability and rebuilds the quick access toolbar for the current feature
        /// set.
        /// </summary>
        private void OnFeaturesReady()
        {
            HasScanModule = IPSxCore.Feature.IsActivated(FeatureType.Scan);
            SetQuickAccessToolbar();
        }

        /// <summary>
        /// Empties undo history, clipboard contents, navigation history and the root data, in that
        /// order.
        /// </summary>
        private void Clear()
        {
            UndoManager.Clear();
            ClearClipboard();
            ClearHistory();
            root.Clear();
        }

        /// <summary>
        /// All three project-driven flags are false when no project is open.
        /// </summary>
        public bool ShowLogs
        {
            get { return SydaDor.Project.Current != null && SydaDor.Project.Current.ShowLogs; }
        }

        public bool ShowScanSummary
        {
            get { return SydaDor.Project.Current != null && SydaDor.Project.Current.ShowScanSummary; }
        }

        public bool ShowExportSummary
        {
            get { return SydaDor.Project.Current != null && SydaDor.Project.Current.ShowExportSummary; }
        }

        public bool ShowDestinations
        {
            // Takes the system-wide destinations flag rather than a per-project one, yet still
            // requires an open project.
            get { return SydaDor.Project.Current != null && IPSxCore.SystemVariables.ShowDestinationsInNavigation; }
        }

        public UserSettings CurrentUserSettings
        {
            get { return UserSettings.Current; }
        }

        /// <summary>
        /// Pushes the stored settings into the window, both side panes, the viewer, the list and
        /// the ribbon; OnContentRendered calls it once during startup.
        /// </summary>
        private void ApplyUserSettings()
        {
            bool invalid = false;
            // A stored position that throws on assignment or lies out of screen bounds falls back
            // to SetLocation, as does having no stored position.
            if (UserSettings.Current.MainWindowPosition != null)
            {
                try
                {
                    Top = UserSettings.Current.MainWindowPosition.Value.Y;
                    Left = UserSettings.Current.MainWindowPosition.Value.X;
                }
                catch
                {
                    invalid = true;
                }

                if (invalid || DockHelper.IsOutOfBounds(UserSettings.Current.MainWindowPosition.Value.X,
                        UserSettings.Current.MainWindowPosition.Value.Y, ActualWidth, ActualHeight))
                    SetLocation();
            }
            else
                SetLocation();

            // Restores the zoom and the list's row and column grid.
            ImageViewer.Instance.Scale(UserSettings.Current.ImageZoom);
            List.Update(UserSettings.Current.Rows, UserSettings.Current.Columns);

            // Size and maximized state come straight from the stored values.
            Width = UserSettings.Current.MainWindowWidth;
            Height = UserSettings.Current.MainWindowHeight;
            WindowState = UserSettings.Current.IsMainWindowMaximized ? WindowState.Maximized : WindowState.Normal;

            PathBar.Visibility = UserSettings.Current.ShowPath ? Visibility.Visible : Visibility.Collapsed;
            ImageView.Ruler = UserSettings.Current.ShowRulerInNavigation ? Visibility.Visible : Visibility.Collapsed;
            ImageView.ScrollBarVisibility = System.Windows.Controls.ScrollBarVisibility.Visible;
            ImageView.NavigatorVisibility = UserSettings.Current.ShowPanAndZoomInNavigation ? Visibility.Visible : Visibility.Hidden;
            ImageView.PanAndZoom.IsMinimized = UserSettings.Current.MinimizedPanAndZoom;
            StatusBar.Visibility = UserSettings.Current.ShowStatus ? Visibility.Visible : Visibility.Collapsed;

            // A stored width under 100 is treated as a hidden pane. For example, a width of 40
            // becomes state 2 with width 100, and the branch below then hides the pane.
            if (UserSettings.Current.LeftPaneWidth < 100)
            {
                UserSettings.Current.LeftPaneState = 2;
                UserSettings.Current.LeftPaneWidth = 100;
            }

            LeftPane.PreferedWidth = UserSettings.Current.LeftPaneWidth;
            // State 0 with an on-screen rectangle restores the pane as a floating window with a
            // 100-unit minimum size.
            if (UserSettings.Current.LeftPaneState == 0 && !DockHelper.IsOutOfBounds(UserSettings.Current.LeftPaneLeft, UserSettings.Current.LeftPaneTop, UserSettings.Current.LeftPaneWidth, UserSettings.Current.LeftPaneHeight))
            {
                LeftPane.Detach();
                LeftPane.Window.SetValue(Window.TopProperty, UserSettings.Current.LeftPaneTop);
                LeftPane.Window.SetValue(Window.LeftProperty, UserSettings.Current.LeftPaneLeft);
                LeftPane.Window.SetValue(Window.WidthProperty, Math.Max(UserSettings.Current.LeftPaneWidth, 100));
                LeftPane.Window.SetValue(Window.HeightProperty, Math.Max(UserSettings.Current.LeftPaneHeight, 100));
                LeftPane.Window.SetValue(Window.MinWidthProperty, 100d);
                LeftPane.Window.SetValue(Window.MinHeightProperty, 100d);

                // A floating window that matches, within one unit, the screen bounds found for a
                // point derived from its position and size is restored as maximized. This mirrors
                // UpdateUserSettings, which stores those bounds for a maximized pane.
                Int32Rect bounds = new Int32Rect(0, 0, 0, 0);
                bool match = DockHelper.GetBounds((LeftPane.Window.Left + LeftPane.Window.Width) / 2d, (LeftPane.Window.Top + LeftPane.Window.Height) / 2d, ref bounds);
                if (match && Math.Abs(LeftPane.Window.Top - bounds.Y) < 1
                    && Math.Abs(LeftPane.Window.Left - bounds.X) < 1
                    && Math.Abs(LeftPane.Window.Width - bounds.Width) < 1
                    && Math.Abs(LeftPane.Window.Height - bounds.Height) < 1)
                    LeftPane.Window.WindowState = WindowState.Maximized;
            }
            else if (UserSettings.Current.LeftPaneState == 2)
                LeftPane.Hide();
            else
                LeftPane.SetWidth(LeftPane.PreferedWidth, 100d);

            // Pane content is shown only after the pane's state has been settled.
            LeftPaneContent.Visibility = Visibility.Visible;

            // The right pane follows the same width, hide and float rules as the left.
            if (UserSettings.Current.RightPaneWidth < 100)
            {
                UserSettings.Current.RightPaneState = 2;
                UserSettings.Current.RightPaneWidth = 100;
            }

            RightPane.PreferedWidth = UserSettings.Current.RightPaneWidth;
            if (UserSettings.Current.RightPaneState == 0 && !DockHelper.IsOutOfBounds(UserSettings.Current.RightPaneLeft, UserSettings.Current.RightPaneTop, UserSettings.Current.RightPaneWidth, UserSettings.Current.RightPaneHeight))
            {
                RightPane.Detach();
                RightPane.Window.SetValue(Window.TopProperty, UserSettings.Current.RightPaneTop);
                RightPane.Window.SetValue(Window.LeftProperty, UserSettings.Current.RightPaneLeft);
                RightPane.Window.SetValue(Window.WidthProperty, Math.Max(UserSettings.Current.RightPaneWidth, 100));
                RightPane.Window.SetValue(Window.HeightProperty, Math.Max(UserSettings.Current.RightPaneHeight, 100));
                RightPane.Window.SetValue(Window.MinWidthProperty, 100d);
                RightPane.Window.SetValue(Window.MinHeightProperty, 100d);

                Int32Rect bounds = new Int32Rect(0, 0, 0, 0);
                bool match = DockHelper.GetBounds((RightPane.Window.Left + RightPane.Window.Width) / 2d, (RightPane.Window.Top + RightPane.Window.Height) / 2d, ref bounds);
                if (match && Math.Abs(RightPane.Window.Top - bounds.Y) < 1
                    && Math.Abs(RightPane.Window.Left - bounds.X) < 1
                    && Math.Abs(RightPane.Window.Width - bounds.Width) < 1
                    && Math.Abs(RightPane.Window.Height - bounds.Height) < 1)
                    RightPane.Window.WindowState = WindowState.Maximized;
            }
            else if (UserSettings.Current.RightPaneState == 2)
                RightPane.Hide();
            else
                RightPane.SetWidth(RightPane.PreferedWidth, 100d);

            RightPaneContent.Visibility = Visibility.Visible;

            // Each help link shows only when its setting is non-empty. The Help group appears if
            // any of four links is set, and Get More appears if refill or upgrade is set.
            RenvaVel.Helper.SetVisibility(!string.IsNullOrEmpty(UserSettings.Current.Video), RibbonVideo);
            RenvaVel.Helper.SetVisibility(!string.IsNullOrEmpty(UserSettings.Current.Support), RibbonSupport);
            RenvaVel.Helper.SetVisibility(!string.IsNullOrEmpty(UserSettings.Current.Feedback), RibbonFeedback);
            RenvaVel.Helper.SetVisibility(!string.IsNullOrEmpty(UserSettings.Current.Video) || !string.IsNullOrEmpty(UserSettings.Current.Support)
                || !string.IsNullOrEmpty(UserSettings.Current.Feedback) || !string.IsNullOrEmpty(UserSettings.Current.Refill), RibbonHelp);

            RenvaVel.Helper.SetVisibility(!string.IsNullOrEmpty(UserSettings.Current.Refill) || !string.IsNullOrEmpty(UserSettings.Current.Upgrade), RibbonGetMore);
            RenvaVel.Helper.SetVisibility(!string.IsNullOrEmpty(UserSettings.Current.Refill), RibbonRefill);
            RenvaVel.Helper.SetVisibility(!string.IsNullOrEmpty(UserSettings.Current.Upgrade), RibbonUpgrade);

            // For this assembly name, the home tab is renamed, ribbon items are reordered and
            // check-out is relabelled and hidden.
            if (IPSxCore.SystemVariables.AssemblyName == "VelvaNia File")
            {
                homeTab.Header = LocalizeDictionary.GetString("HOME");

                Move(homeTab.Items, 0, 2); // 編集の位置を変える
                Move(grpEdit.Items, 4, 2);
                Move(grpEdit.Items, 0, 2); // 取り消しを削除の前にする

                CheckOutIMF.Label = LocalizeDictionary.GetString("Tasks");
                CheckOut.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Removes the item, then inserts it into the shortened list. For example, [A,B,C,D] with
        /// source 0 and target 2 becomes [B,C,A,D]. Indices outside the list throw.
        /// </summary>
        private static void Move(System.Collections.IList collection, int source, int target)
        {
            object temp = collection[source];
            collection.RemoveAt(source);
            collection.Insert(target, temp);
        }

        /// <summary>
        /// Reads the live layout back into UserSettings.Current. For a docked pane, there is no
        /// window, so position and height are stored as -1.
        /// </summary>
        private void UpdateUserSettings()
        {
            UserSettings.Current.LeftPaneState = (int)LeftPane.State;
            UserSettings.Current.LeftPaneTop = LeftPane.Window?.Top ?? -1;
            UserSettings.Current.LeftPaneLeft = LeftPane.Window?.Left ?? -1;
            // A grid column narrower than 1 counts as collapsed, and the preferred width is stored
            // instead; a floating window's width takes precedence over both.
            double width = (Main.ColumnDefinitions[0].Width.Value < 1) ? LeftPane.PreferedWidth : Main.ColumnDefinitions[0].Width.Value;
            UserSettings.Current.LeftPaneWidth = LeftPane.Window?.Width ?? width;
            UserSettings.Current.LeftPaneHeight = LeftPane.Window?.Height ?? -1;
            // For a maximized floating pane, the screen bounds are stored, which is the shape
            // ApplyUserSettings recognises to maximize it again.
            if (LeftPane.Window != null && LeftPane.Window.WindowState == WindowState.Maximized)
            {
                Int32Rect bounds = new Int32Rect(0, 0, 0, 0);
                bool use = DockHelper.GetBounds((LeftPane.Window.Left + LeftPane.Window.Width) / 2d, (LeftPane.Window.Top + LeftPane.Window.Height) / 2d, ref bounds);
                if (use)
                {
                    UserSettings.Current.LeftPaneTop = bounds.Y;
                    UserSettings.Current.LeftPaneLeft = bounds.X;
                    UserSettings.Current.LeftPaneWidth = Math.Abs(bounds.Width);
                    UserSettings.Current.LeftPaneHeight = Math.Abs(bounds.Height);
                }
            }

            // The right pane's docked width comes from grid column 4.
            UserSettings.Current.RightPaneState = (int)RightPane.State;
            UserSettings.Current.RightPaneTop = RightPane.Window?.Top ?? -1;
            UserSettings.Current.RightPaneLeft = RightPane.Window?.Left ?? -1;
            width = (Main.ColumnDefinitions[4].Width.Value < 1) ? RightPane.PreferedWidth : Main.ColumnDefinitions[4].Width.Value;
            UserSettings.Current.RightPaneWidth = RightPane.Window?.Width ?? width;
            UserSettings.Current.RightPaneHeight = RightPane.Window?.Height ?? -1;
            if (RightPane.Window != null && RightPane.Window.WindowState == WindowState.Maximized)
            {
                Int32Rect bounds = new Int32Rect(0, 0, 0, 0);
                bool use = DockHelper.GetBounds((RightPane.Window.Left + RightPane.Window.Width) / 2d, (RightPane.Window.Top + RightPane.Window.Height) / 2d, ref bounds);
                if (use)
                {
                    UserSettings.Current.RightPaneTop = bounds.Y;
                    UserSettings.Current.RightPaneLeft = bounds.X;
                    UserSettings.Current.RightPaneWidth = Math.Abs(bounds.Width);
                    UserSettings.Current.RightPaneHeight = Math.Abs(bounds.Height);
                }
            }

            // Main window size and maximized state are stored as they are at close.
            UserSettings.Current.IsMainWindowMaximized = WindowState == WindowState.Maximized;
            UserSettings.Current.MainWindowWidth = Width;
            UserSettings.Current.MainWindowHeight = Height;
            UserSettings.Current.MainWindowPosition = new Point(Instance.Left, Instance.Top);

            // Zoom and the list grid are stored so ApplyUserSettings can restore them.
            UserSettings.Current.ImageZoom = ImageViewer.ZoomFactor;
            UserSettings.Current.Rows = List.Rows;
            UserSettings.Current.Columns = List.Columns;

            UserSettings.Current.ShowPath = PathBar.Visibility == Visibility.Visible;
            UserSettings.Current.ShowStatus = StatusBar.Visibility == Visibility.Visible;

            // Ruler and pan-and-zoom visibility go to the navigation or the designer settings pair
            // depending on the current mode.
            if (IsInNavigationMode)
            {
                UserSettings.Current.ShowRulerInNavigation = visibilityToBool(ImageViewer.Ruler);
                UserSettings.Current.ShowPanAndZoomInNavigation = visibilityToBool(ImageViewer.NavigatorVisibility);
            }
            else
            {
                UserSettings.Current.ShowRulerInDesigner = visibilityToBool(ImageViewer.Ruler);
                UserSettings.Current.ShowPanAndZoomInDesigner = visibilityToBool(ImageViewer.NavigatorVisibility);
            }

            UserSettings.Current.MinimizedPanAndZoom = ImageView.PanAndZoom.IsMinimized;
            // The quick access buttons are stored as visible or not.
            UserSettings.Current.ShowQuickAccessScan = visibilityToBool(btnQuickAccessScan.Visibility);
            UserSettings.Current.ShowQuickAccessUndo = visibilityToBool(btnQuickAccessUndo.Visibility);
            UserSettings.Current.ShowQuickAccessRedo = visibilityToBool(btnQuickAccessRedo.Visibility);
            UserSettings.Current.ShowQuickAccessExport = visibilityToBool(btnQuickAccessExport.Visibility);

            // Remembers the folder last used in the sample images picker.
            UserSettings.Current.LastSampleFolder = IPSxDesigner.DesignerHelper.ImagesPickerDialog.InitialPath;
        }

        /// <summary>
        /// Static handler that forwards to the window instance, and only for "InputType" changes.
        /// </summary>
        private static void project_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName.Equals("InputType"))
                Instance.UpdateInputs();
        }

        /// <summary>
        /// Needs an open project; input settings of any type other than InputScanSettings are
        /// skipped by the null-conditional call.
        /// </summary>
        private static void UpdateScanners()
        {
            (SydaDor.Project.Current.InputType.Settings as InputScanSettings)?.RefreshList(false);
        }
    }
}
