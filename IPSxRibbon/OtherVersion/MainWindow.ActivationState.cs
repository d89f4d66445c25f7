/*
 * Handles several main-window behaviours: hiding quick-access buttons, named events from other
 * components, dropping files for scanning or as sample images, license activation with expiry and
 * volume warnings, image viewer zoom and visibility, and switching between navigator and designer
 * states. Dropped files go from OnPreviewDrop to ScanOrAddAsSample, which either scans them or
 * loads them as samples, depending on _state. CheckSafenetFeatures repeats the activation dialog
 * while IsActivated is false, then shows warnings and stamps LastLicenseMailCheckDate in
 * ManagedProjectServiceSettings. SetState keeps _state, ribbon tabs and panes in step, and
 * UpdateProperties reads that state to decide which operation and zone panels appear.
 */
using IPSx.Api;
using RenvaVel;
using IPSxCore;
using IPSxDesigner;
using IPSxDesigner.NodeComponents;
using NorbeTo;
using SydaDor;
using Microsoft.Windows.Controls.Ribbon;
using Microsoft.Win32;
using Next;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Net.Mail;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using WPFLocalizeExtension.Engine;
namespace IPSxRibbon
{
    public partial class MainWindow : RibbonWindow, IProgressListener, IApplication, IEventListener, INotifyPropertyChanged, IHierarchicalDataClipBoardHost, IException
    {
        /// <summary>
        /// Attaches hideButton_Click to the first item of the first quick-access button's context
        /// menu. Each guard returns early when the toolbar, that button or that menu item is
        /// missing, so an empty toolbar causes no exception.
        /// </summary>
        private void OnContextMenuOpeningEvent(object sender, ContextMenuEventArgs e)
        {
            if (quickAccessToolBar == null || quickAccessToolBar.Items.Count == 0)
                return;
            RibbonButton ropf = quickAccessToolBar.Items[0] as RibbonButton;
            if (ropf == null || ropf.ContextMenu.Items.Count == 0)
                return;
            RibbonMenuItem ritem = ropf.ContextMenu.Items[0] as RibbonMenuItem;
            if (ritem == null)
                return;
            // Removing before adding leaves exactly one subscription, since this runs every time a
            // context menu opens; without the removal, hideButton_Click would fire once per
            // earlier opening.
            ritem.Click -= hideButton_Click;
            ritem.Click += hideButton_Click;
        }
        /// <summary>
        /// Finds the button being hidden by comparing the clicked item's DataContext with each
        /// quick-access button's DataContext. It then clears the matching user setting and unchecks
        /// the matching menu entry so the two stay in step. An item that matches none of the four
        /// buttons changes nothing.
        /// </summary>
        private void hideButton_Click(object sender, RoutedEventArgs e)
        {
            if (!(sender is RibbonMenuItem ritem))
                return;
            if (ritem.DataContext == btnQuickAccessScan.DataContext)
            {
                UserSettings.Current.ShowQuickAccessScan = false;
                mnuQuickScan.IsChecked = false;
                return;
            }
            if (ritem.DataContext == btnQuickAccessExport.DataContext)
            {
                UserSettings.Current.ShowQuickAccessExport = false;
                mnuQuickExport.IsChecked = false;
                return;
            }
            if (ritem.DataContext == btnQuickAccessUndo.DataContext)
            {
                UserSettings.Current.ShowQuickAccessUndo = false;
                mnuQuickUndo.IsChecked = false;
                return;
            }
            if (ritem.DataContext == btnQuickAccessRedo.DataContext)
            {
                UserSettings.Current.ShowQuickAccessRedo = false;
                mnuQuickRedo.IsChecked = false;
                return;
            }
        }
        /// <summary>
        /// Dispatches named events. Update, Refresh and scanConfigure match ignoring case, while
        /// RenameProject must match exactly. Unknown names are ignored, and the method returns true
        /// for every name.
        /// </summary>
        public bool OnEvent(string name, object parameter)
        {
            if (name.Equals("Update", StringComparison.InvariantCultureIgnoreCase))
            {
                Tree.Update();
                List.Update();
            }
            else if (name.Equals("Refresh", StringComparison.InvariantCultureIgnoreCase))
            {
                UpdateTitle();
            }
            else if (name.Equals("RenameProject"))
            {
                RenameProject(parameter as string);
            }
            else if (name.Equals("scanConfigure", StringComparison.InvariantCultureIgnoreCase))
            {
                // The parameter is cast directly, so a non-bool parameter for this event throws
                // InvalidCastException.
                isScanConfiguring = (bool)parameter;
                // Requerying makes commands re-evaluate CanExecute after the flag changes; Invoke
                // blocks until that has run on the window's UI thread, even when the event came
                // from another thread.
                this.Dispatcher.Invoke(() =>
                {
                    CommandManager.InvalidateRequerySuggested();
                });
            }
            return true;
        }
        protected override void OnPreviewDragEnter(DragEventArgs e)
        {
            base.OnPreviewDragEnter(e);
        }

        protected override void OnPreviewDragOver(DragEventArgs e)
        {
            base.OnPreviewDragOver(e);
            // The adorner is only moved while DragDropHelper reports an active drag.
            if (DragDropHelper.IsDragging)
            {
                DragDropHelper.MoveAdorner(e);
            }
        }
        /// <summary>
        /// Drops are ignored while scanning or while the file menu is open. A plain file list is
        /// passed on as is; otherwise the drag-data helper is asked for embedded files, which are
        /// saved into the temp folder, and those copies are passed on.
        /// </summary>
        protected override void OnPreviewDrop(DragEventArgs e)
        {
            if (IsScanning)
                return;
            if (isFileMenuOpened)
                return;
            // Only a DataObject is handled; other IDataObject implementations leave the drop
            // unhandled.
            DataObject data = e.Data as DataObject;
            if (data == null)
                return;
            if (data.ContainsFileDropList())
            {
                // Marking the event handled keeps the drop from being processed again further
                // along the route.
                e.Handled = true;
                StringCollection files = data.GetFileDropList();
                int count = files.Count;
                if (count > 0)
                {
                    // The StringCollection is copied into an array because ScanOrAddAsSample takes
                    // string[].
                    string[] items = new string[count];
                    for (int i = 0; i < count; i++)
                    {
                        items[i] = files[i];
                    }

                    ScanOrAddAsSample(items);
                }
            }
            else
            {
                // 是否是从Outlook拖出来的数据
                CollectDropDataFromOutlook dragData = new CollectDropDataFromOutlook(e.Data);
                int fileCount = dragData.GetFileCount();
                if (fileCount > 0)
                {
                    e.Handled = true;
                    List<string> filenames = new List<string>(fileCount);
                    // The temp directory is turned into a full path without trailing separators so
                    // it can be compared with the parent of each target path below.
                    string tempDir = Path.GetFullPath(FileIO.GetTempPath()).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
                    for (int i = 0; i < fileCount; i++)
                    {
                        // GetFileName drops any directory part of the reported name, so "a\b.pdf"
                        // becomes "b.pdf"; names that come out empty are skipped.
                        string name = Path.GetFileName(dragData.GetFileName(i));
                        if (string.IsNullOrEmpty(name))
                            continue;
                        string temppath = Path.GetFullPath(Path.Combine(tempDir, name));
                        string parent = Path.GetDirectoryName(temppath);
                        // A target is written only when its full path sits directly in the temp
                        // directory. For example, a name of ".." resolves to the temp directory's
                        // parent, fails the case-insensitive comparison, and is skipped, so
                        // nothing is saved outside that folder.
                        if (parent == null || !string.Equals(parent.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar), tempDir, StringComparison.OrdinalIgnoreCase))
                            continue;
                        dragData.SaveFileContent(i, temppath);
                        filenames.Add(temppath);
                    }
                    // Only names that passed the checks are handed on; if none did, nothing
                    // further happens, although the event is already marked handled.
                    if (filenames.Count > 0)
                        ScanOrAddAsSample(filenames.ToArray());
                }
            }
        }
        /// <summary>
        /// In navigator state the files are scanned, but only with scan permission and only when
        /// any selected folder allows scanning. In designer state each readable file is loaded as a
        /// sample image into the image collection nearest to the last selected item.
        /// </summary>
        private void ScanOrAddAsSample(string[] files)
        {
            if (IsInNavigationMode)
            {
                if (!ScanPermission)
                    return;

                if (SelectedFolder != null && !CanScan(SelectedFolder.Node))
                    return;

                Scan(false, files);
            }
            else
            {
                // Targets come from the last selected designer item. An enclosing
                // IndexingDefinition supplies both images and operations; otherwise an enclosing
                // Settings supplies only operations through its parent collection. Whatever is
                // still null falls back to the current project's collections.
                IndexingDefinition indexingDefinition = null;
                ImageDefinitionCollection images = null;
                SettingsCollection operations = null;
                if (lastSelectedItem != null)
                {
                    Settings operation = lastSelectedItem.FindAncestorOfType<Settings>();
                    indexingDefinition = lastSelectedItem.FindAncestorOfType<IndexingDefinition>();
                    if (indexingDefinition != null)
                    {
                        images = indexingDefinition.CurrentImages;
                        operations = indexingDefinition.Operations;
                    }
                    else if (operation != null)
                        operations = operation.Parent as SettingsCollection;
                }
                Project project = Project.Current;
                if (operations == null)
                    operations = project.Operations;
                // Without any operations collection nothing is added, even when an image
                // collection could be found.
                if (operations == null)
                    return;

                if (images == null)
                    images = project.Images;
                bool needRefresh = false;
                foreach (string item in files)
                {
                    // Files that cannot be read are skipped without any message.
                    if (SystemVariables.CanRead(item, true))
                    {
                        try
                        {
                            // The target folder is the project directory joined with the relative
                            // samples folder; the path returned by Image.Load is what the new
                            // ImageDefinition is built from.
                            string samplePath = Path.Combine(SystemVariables.ProjectDirectory, SystemVariables.GetRelativeSamplesDir());
                            samplePath = IPSxCore.Image.Load(item, samplePath, Rotation.Rotate0, 0);
                            ImageDefinition def = new ImageDefinition(samplePath, images);

                            PageDefinition page = def.FindAncestorOfType<PageDefinition>();
                            // Tracks whether any added image belongs to a page with fingerprinting
                            // enabled, so fingerprints are recomputed once after the loop rather
                            // than once per file.
                            needRefresh |= (page != null && page.EnableFingerPrint);
                            images.CurrentImage = def;
                        }
                        catch (Exception ex)
                        {
                            // A failure on one file is logged, and the remaining files are still
                            // processed.
                            Log.TraceException(ex);
                        }
                    }
                }


                if (Project.Current != null && needRefresh)
                    Project.Current.UpdateFingerprints(false);
            }
        }

        private void OnShortcutOperations_Click(object sender, ExecutedRoutedEventArgs e)
        {
            expOperations.BringIntoView();
        }

        /// <summary>
        /// Shows the getting-started dialog only while the user setting allows it. Afterwards the
        /// setting becomes the inverse of the dialog's "don't show again" flag, so ticking it
        /// suppresses later calls.
        /// </summary>
        public void ShowGettingStarted()
        {
            if (!UserSettings.Current.ShowGettingStarted)
                return;
            GettingStarted control = new GettingStarted();
            CMessageBox msgBox = new CMessageBox(eMessageBoxButton.Ok, eMessageBoxImage.None, "", WPFLocalizeExtension.Engine.LocalizeDictionary.GetString("GettingStarted"), eMessageBoxResult.Ok, this, null, null, control, null, false);
            msgBox.ShowDialog();
            UserSettings.Current.ShowGettingStarted = !control.DontShowThisAgain;
        }

        /// <summary>
        /// The version check is queried only when the dependent-feature check passed, and a
        /// product-specific feature only when both passed, because &amp;&amp; short-circuits.
        /// Assembly names without a case here need only the general checks.
        /// </summary>
        public static bool IsActivated()
        {
            bool b = Feature.IsActivated(FeatureType.Dependent);
            if (b)
            {
                b = Feature.IsVersionActivated();
            }
            switch (SystemVariables.AssemblyName)
            {
                case "VelvaNia File":
                    return b && (Feature.IsActivated("IPS_10X_Express") || Feature.IsActivated("IPS_10X_Express_Invoice"));
                case "VelvaNia Security":
                    return b && Feature.IsActivated("IPS_11_IMS");
                case "IPSxForXtract":
                    return b && Feature.IsActivated("IPS_10X_ForXtract");
                case "xSuite Capture":
                    return b && Feature.IsActivated("IPS_10X_WMD");
                case "VIPScan":
                    return b && Feature.IsActivated("IPS_10X_VipScan");
                default:
                    return b;
            }
        }

        /// <summary>
        /// Sends a license warning with a fixed subject through the project service's email
        /// settings. Any exception, including one from a missing email service, is logged and
        /// swallowed, so a mail failure does not interrupt the license checks.
        /// </summary>
        private void SendMail(string message)
        {
            try
            {
                EmailService emailService = ManagedProjectServiceSettings.Settings.EmailService;
                MailMessage mail = emailService.CreateMessage("License Warning", message, true, null);
                emailService.Send(mail);
            }
            catch (Exception ex)
            {
                Log.TraceException(ex, "SendMail Exception");
            }

        }


        /// <summary>
        /// Forces activation first, then warns about remaining trial or demo days, the end date of
        /// a non-perpetual license, and volume-limited features with an alert set. Mails are sent
        /// only when EmailOnError is set and LastLicenseMailCheckDate allows it. That date is
        /// stamped with the current time before the volume check.
        /// </summary>
        public void CheckSafenetFeatures()
        {
            // Shows the activation dialog with the last feature error for as long as activation
            // fails.
            while (!IsActivated())
            {
                AutoActivate(Feature.GetLastError());
            }

            ManagedProjectServiceSettings settings = ManagedProjectServiceSettings.Settings;
            if (Feature.IsTrial || Feature.IsDemo)
            {
                int daysLeft = Feature.TrialDaysLeft;
                int daysTotal = Feature.TrialDaysTotal;
                string mailMsg = string.Empty;
                if (Feature.IsDemo)
                {
                    mailMsg = LocalizeDictionary.GetString("Demo");
                    // With 11 to 30 days left, a mail is sent only when the last check is more
                    // than 30 - daysLeft days old. For example, with 20 days left and a last check
                    // 12 days ago, lastCheck + 10 days is before today, so the mail goes out; a
                    // check 5 days ago sends nothing.
                    if (daysLeft <= 30 && daysLeft > 10)
                    {


                        if (settings.EmailOnError)
                        {
                            if (settings.LastLicenseMailCheckDate.AddDays(30 - daysLeft).Date < DateTime.Today.Date)
                            {
                                SendMail(string.Format(LocalizeDictionary.GetString("DemoWarningPlural0"), daysLeft, daysTotal));
                            }
                        }

                    }

                    // Negative day counts are treated as unknown and produce no countdown text.
                    // The singular wording is used when one day or fewer remains. From 10 days
                    // down, a mail is sent at most once per calendar day, because the check date
                    // is stamped later in this method.
                    if (daysLeft > -1 && daysTotal > -1)
                    {
                        mailMsg = daysLeft > 1 ? string.Format(LocalizeDictionary.GetString("DemoWarningPlural0"), daysLeft, daysTotal)
                            : string.Format(LocalizeDictionary.GetString("DemoWarningSingular0"), daysTotal);
                        if (settings.EmailOnError)
                        {
                            if (DateTime.Today.Date > settings.LastLicenseMailCheckDate.Date && daysLeft <= 10)
                            {
                                SendMail(mailMsg);
                            }
                        }
                    }
                }
                else
                {

                    // Trials use the same 30-day and 10-day bands as demos, with trial wording and
                    // no check for negative counts.
                    if (daysLeft <= 30 && daysLeft > 10)
                    {
                        if (settings.EmailOnError)
                        {
                            if (settings.LastLicenseMailCheckDate.AddDays(30 - daysLeft).Date < DateTime.Today.Date)
                            {
                                SendMail(string.Format(LocalizeDictionary.GetString("TrialWarningPlural0"), daysLeft, daysTotal));
                            }
                        }
                    }
                    if (daysLeft <= 10)
                    {
                        mailMsg = daysLeft > 1 ? string.Format(LocalizeDictionary.GetString("TrialWarningPlural0"), daysLeft, daysTotal)
                            : string.Format(LocalizeDictionary.GetString("TrialWarningSingular0"), daysTotal);
                        if (settings.EmailOnError)
                        {
                            if (DateTime.Today.Date > settings.LastLicenseMailCheckDate.Date)
                            {
                                SendMail(mailMsg);
                            }
                        }
                    }
                }
                // mailMsg stays empty for a trial with more than 10 days left, so no dialog is
                // shown then; a demo message starts from the localized Demo text.
                if (!string.IsNullOrEmpty(mailMsg))
                {
                    CMessageBox.Show(this, mailMsg, LocalizeDictionary.GetString("Warning"), eMessageBoxButton.Ok, eMessageBoxImage.Warning, eMessageBoxResult.Ok);
                }
            }
            // For a time-limited license the remaining days are fractional. For example, 10.5 days
            // falls in the 30-to-10 band and may only mail, while 10.0 or less also shows a dialog
            // on every call.
            if (!Safenet2.Instance.Perpetual)
            {
                DateTime licenseEnd = Safenet2.Instance.LicenseEnd;
                double daysLeft = (licenseEnd - DateTime.Now).TotalDays;
                if (daysLeft <= 30 && daysLeft > 10)
                {
                    if (settings.EmailOnError)
                    {
                        if (settings.LastLicenseMailCheckDate.AddDays(30 - daysLeft).Date < DateTime.Today.Date)
                        {
                            SendMail(string.Format(LocalizeDictionary.GetString("LicenseEndWarning0"), licenseEnd.ToString(LocalizeDictionary.Instance.Culture.DateTimeFormat.ShortDatePattern)));
                        }
                    }
                }
                else if (daysLeft <= 10)
                {
                    string msg = string.Format(LocalizeDictionary.GetString("LicenseEndWarning0"), licenseEnd.ToString(LocalizeDictionary.Instance.Culture.DateTimeFormat.ShortDatePattern));
                    CMessageBox.Show(this, msg, LocalizeDictionary.GetString("Warning"), eMessageBoxButton.Ok, eMessageBoxImage.Warning, eMessageBoxResult.Ok);

                    if (settings.EmailOnError)
                    {
                        if (DateTime.Now.Date > settings.LastLicenseMailCheckDate.Date)
                        {
                            SendMail(msg);
                        }
                    }
                }
            }

            // Stamping the date here is what limits the daily mails above to one per day.
            settings.LastLicenseMailCheckDate = DateTime.Now;

            StringBuilder sb = new StringBuilder();
            int count = 0;
            bool containsNew = false;
            foreach (IPSxCore.Feature f in Feature.ActiveFeatures)
            {
                // Collects one line for each volume-limited feature whose alert flag is set.
                // WarnedFeatures80 remembers feature ids that were already reported, so
                // containsNew is true only when some feature is flagged for the first time.
                if (f.IsVolume && f.IsLimited && f.VolumeAlert)
                {
                    string message;
                    if (f.VolumeLeft > 1)
                    {
                        message = string.Format(LocalizeDictionary.GetString("VolumeWarningDetailPlural0"), f.Name, f.VolumeLeft, f.VolumeTotal);
                    }
                    else
                    {
                        message = string.Format(LocalizeDictionary.GetString("VolumeWarningDetailSingular0"), f.Name, f.VolumeTotal);
                    }

                    sb.AppendLine(message);
                    count++;

                    if (!settings.WarnedFeatures80.Contains(f.SafenetId))
                    {
                        settings.WarnedFeatures80.Add(f.SafenetId);
                        containsNew = true;
                    }
                }
            }
            // Saving before the early return keeps the date stamp and the warned ids even when
            // there is no volume warning to show.
            ManagedProjectServiceSettings.Save();
            if (count < 1)
                return;
            StringBuilder all = new StringBuilder();
            // The header uses plural wording when more than one feature is listed. The dialog
            // appears whenever a feature is flagged, but the mail goes out only when a newly
            // flagged feature is among them.
            all.AppendLine(LocalizeDictionary.GetString(count > 1 ? "VolumeWarningPlural" : "VolumeWarningSingular"));
            all.AppendLine(sb.ToString());
            CMessageBox.Show(this, all.ToString(), LocalizeDictionary.GetString("Warning"), eMessageBoxButton.Ok, eMessageBoxImage.Warning, eMessageBoxResult.Ok);
            if (containsNew && settings.EmailOnError)
                SendMail(all.ToString());
        }

        /// <summary>
        /// When the client-tag feature is active and no hidden data is stored, asks for a tag
        /// through a 640x480 wizard. An empty choice stores nothing, so the wizard appears again on
        /// the next call.
        /// </summary>
        private void SelectOnce()
        {
            // Store to hidden data for dependend feature
            if (Feature.IsActivated(FeatureType.ClientTag) && string.IsNullOrEmpty(Feature.GetHiddenData()))
            {
                string tag = new WizardControl().SelectOnce(640, 480, this);
                if (!string.IsNullOrEmpty(tag))
                    Feature.UpdateHiddenData(tag);
            }
        }

        /// <summary>
        /// Shows a modal activation dialog with the given error. An explicit false result closes
        /// the main window, while a null result does not. License warning state is reset in either
        /// case.
        /// </summary>
        private void AutoActivate(string error = "")
        {
            ActivateControl control = new ActivateControl();
            control.Error = error;

            bool? result = new ContentDialog(control, LocalizeDictionary.GetString("Activation"), ScrollBarVisibility.Auto, ScrollBarVisibility.Auto, false, true, false, false, null, true)
            {
                Owner = this,
                Icon = this.Icon,
                SizeToContent = System.Windows.SizeToContent.WidthAndHeight,
                WindowStartupLocation = WindowStartupLocation.CenterScreen,
                ShowInTaskbar = false
            }.ShowDialog();
            if (result == false)
            {
                this.Close();
            }

            ManagedProjectServiceSettings.Settings.ResetWarningsLicense();
        }


        private void ImageZoom_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            // Each wheel step multiplies the current scale by 1.1 to zoom in or 0.9 to zoom out;
            // the two are not inverses, so one step in and one step out leaves 0.99 of the
            // starting scale.
            bool zoomIn = e.Delta > 0;
            double scale = zoomIn ? 1.1 : 0.9;
            ImageView.Scale(scale);
        }
        private void OnImageViewerIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // The zoom control is shown when the viewer becomes visible and collapsed in every
            // other case.
            if (e.NewValue.Equals(true))
            {
                ImageZoom.Visibility = Visibility.Visible;
            }
            else if (e.NewValue.Equals(false) && IsInNavigationMode)
            {
                ImageZoom.Visibility = Visibility.Collapsed;
            }
            else
            {
                ImageZoom.Visibility = Visibility.Collapsed;
            }
        }


        private void OnImageViewerMouseLeave(object sender, EventArgs e)
        {
            grdPosition.Visibility = Visibility.Hidden;
        }

        private void OnImageViewerMouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            grdPosition.Visibility = Visibility.Visible;
        }

        private void List_GotKeyboardFocus(object sender, System.Windows.Input.KeyboardFocusChangedEventArgs e)
        {
            // _treeHasFocus records whether the navigator tree or the list last received keyboard
            // focus.
            _treeHasFocus = false;
        }

        private void Tree_GotKeyboardFocus(object sender, System.Windows.Input.KeyboardFocusChangedEventArgs e)
        {
            _treeHasFocus = true;
        }

        private void Tree_SourceUpdated(object sender, System.Windows.Data.DataTransferEventArgs e)
        {
            UpdateProperties();
        }

        private void UpdateProperties()
        {
            // Calls itself again on the UI thread when called from another thread, because it
            // changes control visibility.
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.Invoke(UpdateProperties);
                return;
            }

            lock (this)
            {
                // Operations
                bool visibility = SystemVariables.ShowDesigner && IsInNavigationMode && SelectedItem != null && (SelectedItem.Type == ItemType.Document || SelectedItem.Type == ItemType.Product);
                Helper.SetVisibility(visibility, btnOperations);
                Helper.SetVisibility(visibility && (btnOperations.IsChecked == true), expOperations);
                operationsTree.Visibility = boolToVisibility(visibility && SystemVariables.ShowOperationsInNavigation);

                // Zone Properties
                zoneProperties.Visibility = Visibility.Collapsed;
                // Zone properties stay collapsed unless the item chosen here is a Zone. In
                // navigator state with operations shown, the item comes from the operations tree;
                // in designer state it is the first item selected in the project tree.
                IHierarchicalData item = null;
                if (IsInNavigationMode && SystemVariables.ShowOperationsInNavigation)
                    item = operationsTree.SelectedItem as IHierarchicalData;
                else if (IsInDesignMode && projectTree.SelectedItems != null)
                    item = projectTree.SelectedItems.FirstOrDefault();
                if (item == null)
                    return;

                Zone zone = item as Zone;
                zoneProperties.Visibility = boolToVisibility(zone != null);
                if (zone != null)
                    zoneProperties.Zone = zone;
            }
        }

        public ImageViewer ImageViewer { get { return ImageView; } }
        public bool IsInDesignMode { get { return _state == MainWindowState.Designer; } }
        public bool IsInNavigationMode { get { return _state == MainWindowState.Navigator; } }

        /// <summary>
        /// Leaving the designer first refreshes pages that have limited changes and confirms saving
        /// them. Pane visibility is applied even when the state is unchanged; everything after the
        /// equality check runs only on a real change. SaveState runs while _state still holds the
        /// outgoing state.
        /// </summary>
        private void SetState(MainWindowState state)
        {
            if (_state == MainWindowState.Designer && state != MainWindowState.Designer)
            {
                // Refresh Page
                if (Project.Current != null && Project.Current.HasLimitedChanges())
                {
                    root.UpdateAll();
                }
                SaveLimitedConfirm();
            }

            GlobalContext.InDesign = state == MainWindowState.Designer;
            LeftPane.Title = LocalizeDictionary.GetString(state == MainWindowState.Navigator ? "Navigation" : "Designer");
            Tree.Visibility = boolToVisibility(state == MainWindowState.Navigator);
            List.Visibility = boolToVisibility(state == MainWindowState.Navigator);
            projectTree.Visibility = boolToVisibility(state == MainWindowState.Designer);

            if (state == _state)
                return;
            SaveState();
            _state = state;
            operationsTree.IsInDesignMode = state == MainWindowState.Designer;

            if (state == MainWindowState.Designer)
            {
                #region Designer

                Selection.Instance.CurrentPage = null;
                Speedo.Visibility = Visibility.Collapsed;

                ImageView.Visibility = Visibility.Collapsed;
                ImageViewer.Instance.Set(null, null);
                btnDesigner.IsChecked = true;
                btnNavigation.IsChecked = false;
                Ribbon.SelectedItem = _lastTabInDesignerMode;
                ThumbnailZoom.Visibility = Visibility.Collapsed;

                designTab.Visibility = viewTab.Visibility = Visibility.Visible;
                homeTab.Visibility = Visibility.Collapsed;

                rbnGColor.Visibility = Visibility.Collapsed;
                if (!viewTab.IsSelected)
                    designTab.IsSelected = true;
                projectTree.Visibility = Visibility.Visible;
                PathBarBorder.Visibility = Visibility.Collapsed;
                Tree.Visibility = Visibility.Collapsed;
                List.Visibility = Visibility.Collapsed;
                scvDesigner.Visibility = Visibility.Visible;
                grdDesigner.Visibility = Visibility.Visible;


                // For this assembly name, a remembered designer path of just Document or Batch is
                // prefixed with the project's display name before selection; for example, "Batch"
                // becomes "MyProject/Batch".
                if (SystemVariables.AssemblyName == "IPSxForXtract" && _designerPath != null && Project.Current != null)
                {
                    if (_designerPath.Equals("Document") || _designerPath.Equals("Batch"))
                    {
                        _designerPath = Project.Current.DisplayName + "/" + _designerPath;
                    }
                }
                if (_designerPath != null)
                {
                    Select(_designerPath, Project.Current);
                }
                else
                {
                    // Without a remembered path, the tree is collapsed and its first top-level
                    // item, if any, is selected.
                    CollapseAll();
                    if (DesignerHelper.ProjectTree.Tree.Items.Count > 0)
                        DesignerHelper.SelectItem(DesignerHelper.ProjectTree.Tree.Items[0] as IHierarchicalData);
                    UpdateRightPanel(null);
                }
                Project.Current.ReadSettingsCounter();

                (ImageViewer.Instance.Tool) = lastDesignerTool;
                ContentDialog.DoHideAllInstances();

                #endregion
            }
            else
            {
                #region Navigator

                // Clears the image selection and the cached stream image so the navigator starts
                // without the designer's image.
                Selection.Instance.CurrentImageDefinition = null;
                Selection.Instance.CurrentImage = null;
                if (stream != null) stream.Global.Image = null;
                _image = null;

                if (Node.Pending.Children != null)
                {
                    // Removes every pending child node except the one named Home. ToList builds
                    // the list first, so removing from Children does not disturb the enumeration.
                    var nodes = Node.Pending.Children.Where(n => !n.Name.Equals("Home")).ToList();
                    if (nodes != null && nodes.Count > 0)
                    {
                        foreach (Node n in nodes)
                        {
                            Node.Pending.Children.Remove(n);
                        }
                        nodes.Clear();
                    }
                }



                // An edit still open on a valid editable control is ended before the navigator
                // takes over.
                EditableControl ctrl = editableObject as EditableControl;
                if (ctrl != null && ctrl.IsValid())
                {
                    ctrl.EndEdit();
                    editableObject = null;
                }

                Speedo.Visibility = speedoVisibility;
                btnDesigner.IsChecked = false;
                btnNavigation.IsChecked = true;
                ImageViewer.Tool = Tool.Move;
                Ribbon.SelectedItem = _lastTabInNavigationMode;
                homeTab.Visibility = viewTab.Visibility = Visibility.Visible;
                designTab.Visibility = Visibility.Collapsed;
                if (!viewTab.IsSelected)
                    homeTab.IsSelected = true;
                UpdateRightPanel(null);
                projectTree.Visibility = Visibility.Collapsed;
                PathBarBorder.Visibility = Visibility.Visible;
                scvDesigner.Visibility = Visibility.Collapsed;
                Tree.Visibility = Visibility.Visible;
                rbnGColor.Visibility = Visibility.Visible;

                // Check Fields button state
                if (Tree.Root != null && btnFields != null)
                    btnFields.Visibility = Visibility.Visible;
                // Check Operation button state
                if (operationsTree.Tree.Items.Count > 0)
                {
                    RequestPropertiesAndMoreVisibility(expOperations, Visibility.Visible);
                }

                // Restore the image in viewer
                if (lastImageInViewer != null && imageViewerVisibility == Visibility.Visible)
                {
                    ShowImage(lastImageInViewer.Node, null);
                }
                else if (SelectedItem != null && SelectedItem.Type == ItemType.Document)
                {
                    Goto(SelectedItem, true);
                }
                else if (imageViewerVisibility == Visibility.Collapsed)
                {
                    ImageViewer.Visibility = Visibility.Collapsed;
                }
                // lastImageInViewer is used once and then cleared, so a later switch does not
                // restore a stale image.
                if (lastImageInViewer != null)
                    lastImageInViewer = null;
                // Each of the three field sets is refreshed and then validated; Validate skips
                // sets that are null.
                Validate(Fields0);
                Validate(Fields1);
                Validate(Fields2);
                UpdateRightPanel(null);
                Project.Current.WriteSettingsCounters();

                #endregion
            }

            SetShowAndHides();
            // These change notifications let bindings that depend on the state pick up the new
            // value.
            OnPropertyChanged("ToolVisible");
            OnPropertyChanged("IsInNavigationMode");
            OnPropertyChanged("IsBtnOperationVisibile");
            OnPropertyChanged("IsInDesignMode");
            OnPropertyChanged("ShowTools");
            UpdateViews();
        }
        private static void Validate(FieldsetUI fields)
        {
            if (fields != null)
            {
                fields.Refresh();
                fields.Validate();
            }
        }
    }
}
