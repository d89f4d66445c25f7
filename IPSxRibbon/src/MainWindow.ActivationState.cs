/*
 * Routes dropped files, runs the license and volume checks, and switches the main window between a
 * navigation mode and a designer mode. It also lays out the right-hand panel. SetState drives the
 * mode switch: it calls SaveState to record the view state of the mode being left, toggles ribbon
 * tabs and panes for the new mode, and then rebuilds the right pane through UpdateRightPanel,
 * which calls UpdateProperties first. The current mode is held in the shared _state field, and
 * IsInDesignMode and IsInNavigationMode read it. CheckSafenetFeatures first loops through
 * AutoActivate until IsActivated holds. It then raises trial, demo, license-end and volume
 * warnings as dialogs and, when enabled, as e-mails. A stored last-check date limits how often
 * those e-mails are sent.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Mail;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using RenvaVel;
using IPSxCore;
using IPSxDesigner;
using Microsoft.Win32;
using System.Windows.Controls.Ribbon;
using Next.DockPanel;
using Color = System.Windows.Media.Color;
using System.Text;
using System.Windows.Controls.Primitives;
using SydaDor;
using WPFLocalizeExtension.Engine;
using Application = System.Windows.Application;
using CheckBox = System.Windows.Controls.CheckBox;
using ComboBox = System.Windows.Controls.ComboBox;
using Image = IPSxCore.Image;
using MenuItem = System.Windows.Controls.Ribbon.RibbonMenuItem;
using MessageBox = System.Windows.MessageBox;
using RadioButton = System.Windows.Controls.RadioButton;
using TextBox = System.Windows.Controls.TextBox;
using File = System.IO.File;

// ReSharper disable once CheckNamespace
namespace IPSxRibbon
{
    public partial class MainWindow
    {
        #region Scan

        /// <summary>
        /// Files are handled by mode. In navigation mode they are scanned into the current folder.
        /// Otherwise each readable file is imported as a sample image into the image deposit
        /// nearest the last designer selection.
        /// </summary>
        private void ScanOrAddAsSample(string[] files)
        {
            // A scan needs scan permission. When a folder is selected, that folder's node must
            // also accept a scan; otherwise the call returns without doing anything.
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
                // The deposit and the operations collection come from the nearest
                // IndexingDefinition ancestor of the last selected item. If there is no such
                // ancestor but there is a Settings ancestor, only the operations collection is
                // taken, from that Settings' parent. Anything still missing falls back to the
                // current project's Operations and Images.
                IndexingDefinition indexingDefinition;
                ImageDefinitionCollection deposit = null;
                SettingsCollection settingsCollection = null;
                if (lastSelectedItem != null)
                {
                    Settings settings = lastSelectedItem.FindAncestorOfType<Settings>();
                    indexingDefinition = lastSelectedItem.FindAncestorOfType<IndexingDefinition>();
                    if (indexingDefinition != null)
                    {
                        deposit = indexingDefinition.CurrentImages;
                        settingsCollection = indexingDefinition.Operations;
                    }
                    else if (settings != null)
                        settingsCollection = settings.Parent as SettingsCollection;
                }

                Project project = Project.Current;
                if (settingsCollection == null)
                    settingsCollection = project.Operations;
                // If even the project has no operations collection, the import stops before any
                // file is read.
                if (settingsCollection == null)
                    return;
                if (deposit == null)
                    deposit = project.Images;

                // Records whether any new image landed under a page with fingerprinting enabled,
                // so fingerprints are rebuilt once after the loop rather than once per file.
                bool addedToFingerPrintPage = false;
                foreach (string file in files)
                {
                    if (SystemVariables.CanRead(file, true))
                    {
                        try
                        {
                            // Image.Load stores the file under the project's samples directory and
                            // returns a path, which is reused in `directory` as the source of the
                            // new ImageDefinition.
                            string directory = Path.Combine(SystemVariables.ProjectDirectory,
                                SystemVariables.GetRelativeSamplesDir());
                            directory = Image.Load(file, directory, Rotation.Rotate0, 0);
                            ImageDefinition imageDefinition = new ImageDefinition(directory, deposit);
                            PageDefinition pageDefinition =
                                imageDefinition.FindAncestorOfType<PageDefinition>();

                            // The |= keeps the flag true once any file sets it. EnableFingerPrint
                            // is compared with true, so a null value counts as disabled.
                            addedToFingerPrintPage |= pageDefinition != null &&
                                                      pageDefinition.EnableFingerPrint == true;
                            // Each successful import becomes the deposit's current image, so after
                            // the loop the last file that loaded is the one selected.
                            deposit.CurrentImage = imageDefinition;
                        }
                        catch (Exception exception)
                        {
                            // A file that fails to load is logged and skipped, so the rest of the
                            // batch is still imported.
                            Log.TraceException(exception);
                        }
                    }
                }

                if (Project.Current != null && addedToFingerPrintPage)
                    Project.Current.UpdateFingerprints(false);
            }
        }

        #endregion

        private void OnShortcutOperations_Click(object sender, ExecutedRoutedEventArgs e)
        {
            expOperations.BringIntoView();
        }

        public void ShowGettingStarted()
        {
            // Nothing is shown once the user setting is off. After the modal dialog closes, the
            // setting is updated from the control's checkbox.
            if (!UserSettings.Current.ShowGettingStarted)
                return;
            GettingStarted gettingStarted = new GettingStarted();
            new CMessageBox(eMessageBoxButton.YesNo, eMessageBoxImage.None, "",
                LocalizeDictionary.GetString("GettingStarted"),
                eMessageBoxResult.Yes, this, userControl: gettingStarted).ShowDialog();
            // Ticking "don't show again" stores false, so later calls return at the first check.
            // Leaving it unticked stores true.
            UserSettings.Current.ShowGettingStarted = !gettingStarted.DontShowThisAgain;
        }

        /// <summary>
        /// The perpetual-usage feature is required first. The running assembly name then picks
        /// which product feature must also be active. Any assembly name not listed needs only the
        /// perpetual-usage feature.
        /// </summary>
        public static bool IsActivated()
        {
            if (!Feature.IsActivated(FeatureType.PerpetualUsage))
                return false;
            switch (SystemVariables.AssemblyName)
            {
                case "VelvaNia File":
                    // For this assembly name, either of two features is enough.
                    return Feature.IsActivated("IPS_10X_Express") ||
                           Feature.IsActivated("IPS_10X_Express_Invoice");
                case "IPSxForXtract":
                    return Feature.IsActivated("IPS_10X_ForXtract");
                case "xFlowCapture":
                    return Feature.IsActivated("IPS_10X_WMD");
                case "VIPScan":
                    return Feature.IsActivated("IPS_10X_VipScan");
                default:
                    return true;
            }
        }

        /// <summary>
        /// Any exception from building or sending the warning mail is logged and swallowed, so a
        /// mail failure does not interrupt the license checks that call this.
        /// </summary>
        private void SendMail(string message)
        {
            try
            {
                var emailService = ManagedProjectServiceSettings.Settings.EmailService;
                MailMessage mailMessage =
                    emailService.CreateMessage("License Warning", message, true);
                emailService.Send(mailMessage);
            }
            catch (Exception ex)
            {
                Log.TraceException(ex, "SendMail Exception");
            }
        }

        public void CheckSafenetFeatures()
        {
            // The activation dialog is reopened, with the latest license error, until IsActivated
            // succeeds.
            while (!IsActivated())
            {
                var error = Feature.GetLastError();
                AutoActivate(error);
            }
            ManagedProjectServiceSettings settings = ManagedProjectServiceSettings.Settings;
            // For a demo, the message starts as the generic "Demo" text and is replaced by a
            // countdown when day counts are available. For a trial, it stays empty, and no dialog
            // appears, until ten or fewer days remain.
            if (Feature.IsTrial || Feature.IsDemo)
            {
                int trialDaysLeft = Feature.TrialDaysLeft;
                int trialDaysTotal = Feature.TrialDaysTotal;
                var message = string.Empty;
                if (Feature.IsDemo)
                {
                    message = LocalizeDictionary.GetString("Demo");
                    //Message prior planning a demo license expiration still not activated
                    if (trialDaysLeft <= 30 && trialDaysLeft > 10)
                    {
                        // In the 11–30 day window a reminder mail goes only if the stored check
                        // date, moved forward by 30 minus the days left, is before today. With 20
                        // days left the offset is 10 days; with 12 days left it is 18 days.
                        if ((settings.EmailOnError == true))
                            if (settings.LastLicenseMailCheckDate.AddDays(30 - trialDaysLeft).Date <
                                DateTime.Today.Date)
                            {
                                SendMail(string.Format(LocalizeDictionary.GetString("DemoWarningPlural0"), trialDaysLeft,
                                    trialDaysTotal));
                            }
                    }

                    // The countdown text is used only when both counts are above -1. At one day or
                    // less the singular text is used, and it shows only the total.
                    if (trialDaysLeft > -1 && trialDaysTotal > -1)
                    {
                        message = trialDaysLeft > 1
                            ? string.Format(LocalizeDictionary.GetString("DemoWarningPlural0"), trialDaysLeft, trialDaysTotal)
                            : string.Format(LocalizeDictionary.GetString("DemoWarningSingular0"), trialDaysTotal);
                        if ((settings.EmailOnError == true))
                        {
                            // In the last ten days a mail is sent when today is after the stored
                            // check date. Because that date is advanced to now further down on
                            // every call, this happens at most once per calendar day.
                            if (DateTime.Today.Date > settings.LastLicenseMailCheckDate.Date && trialDaysLeft <= 10)
                            {
                                SendMail(message);
                            }
                        }
                    }
                }
                else
                {
                    // The trial branch applies the same 11–30 day reminder rule as the demo
                    // branch, using the trial texts.
                    if (trialDaysLeft <= 30 && trialDaysLeft > 10)
                    {
                        if ((settings.EmailOnError == true))
                        {
                            if (settings.LastLicenseMailCheckDate.AddDays(30 - trialDaysLeft).Date <
                                DateTime.Today.Date)
                            {
                                SendMail(string.Format(LocalizeDictionary.GetString("TrialWarningPlural0"), trialDaysLeft,
                                    trialDaysTotal));
                            }
                        }
                    }

                    // At ten or fewer days, including zero or negative values, a trial warning
                    // message is built and a daily mail may be sent.
                    if (trialDaysLeft <= 10)
                    {
                        message = trialDaysLeft > 1
                            ? string.Format(LocalizeDictionary.GetString("TrialWarningPlural0"), trialDaysLeft, trialDaysTotal)
                            : string.Format(LocalizeDictionary.GetString("TrialWarningSingular0"), trialDaysTotal);
                        if ((settings.EmailOnError == true))
                        {
                            if (DateTime.Today.Date > settings.LastLicenseMailCheckDate.Date)
                            {
                                SendMail(message);
                            }
                        }
                    }
                }

                // The dialog opens only when a message was built. Its Yes/No result is not used.
                if (!string.IsNullOrEmpty(message))
                    CMessageBox.Show(this, message, LocalizeDictionary.GetString("Warning"), eMessageBoxButton.YesNo, eMessageBoxImage.Warning,
                        eMessageBoxResult.Yes);
            }

            // For a non-perpetual license, the days left are a fractional count from now. Between
            // 10 and 30 days only a limited reminder mail is possible. At 10 days or fewer,
            // including a date already past, the dialog shows on every call and a mail may follow
            // at most once a day.
            if (!Safenet2.Instance.Perpetual)
            {
                DateTime end = Safenet2.Instance.LicenseEnd;
                double ts = (end - DateTime.Now).TotalDays;
                if (ts <= 30 && ts > 10)
                {
                    if (settings.EmailOnError == true)
                        if (settings.LastLicenseMailCheckDate.AddDays(30 - ts).Date < DateTime.Today.Date)
                        {
                            SendMail(string.Format(LocalizeDictionary.GetString("LicenseEndWarning0"),
                                end.ToString(LocalizeDictionary.Instance.Culture.DateTimeFormat.ShortDatePattern)));
                        }
                }
                else if (ts <= 10)
                {
                    var message = string.Format(LocalizeDictionary.GetString("LicenseEndWarning0"),
                        end.ToString(LocalizeDictionary.Instance.Culture.DateTimeFormat.ShortDatePattern));
                    CMessageBox.Show(this, message, LocalizeDictionary.GetString("Warning"), eMessageBoxButton.YesNo,
                        eMessageBoxImage.Warning, eMessageBoxResult.Yes);
                    if ((settings.EmailOnError == true))
                    {
                        if (DateTime.Now.Date > settings.LastLicenseMailCheckDate.Date)
                        {
                            SendMail(message);
                        }
                    }
                }
            }

            // The check date is stamped after all the date tests, even when no mail went out. It
            // is persisted by the Save call below.
            settings.LastLicenseMailCheckDate = DateTime.Now;

            //Check Volume
            StringBuilder volumeLimited = new StringBuilder();
            int volumeWarningsCount = 0;
            bool saveEmmiter = false;
            // Only features that are volume-based, limited and alert-enabled are reported. Each
            // adds one detail line, using the singular text when one or fewer units are left.
            foreach (Feature f in Feature.ActiveFeatures)
            {
                if ((f.IsVolume) && (f.IsLimited) && (f.VolumeAlert))
                {
                    string limited;
                    if (f.VolumeLeft > 1)
                    {
                        limited = string.Format(LocalizeDictionary.GetString("VolumeWarningDetailPlural0"), f.Name,
                            f.VolumeLeft, f.VolumeTotal);
                    }
                    else
                    {
                        limited = string.Format(LocalizeDictionary.GetString("VolumeWarningDetailSingular0"), f.Name,
                            f.VolumeTotal);
                    }

                    volumeLimited.AppendLine(limited);
                    volumeWarningsCount++;
                    // WarnedFeatures80 records features already reported. The e-mail below goes
                    // out only if at least one feature is reported for the first time, while the
                    // dialog appears on every call that has warnings.
                    if (!settings.WarnedFeatures80.Contains(f.SafenetId))
                    {
                        settings.WarnedFeatures80.Add(f.SafenetId);
                        saveEmmiter = true;
                    }
                }
            }

            // Saving before the early return keeps the new check date and warned-feature list even
            // when there are no volume warnings.
            ManagedProjectServiceSettings.Save();
            if (volumeWarningsCount < 1)
                return;
            StringBuilder alert = new StringBuilder();
            // The resource key is built from the count: two or more warnings give
            // "VolumeWarningPlural", one gives "VolumeWarningSingular".
            alert.AppendLine(LocalizeDictionary.GetString("VolumeWarning" + (volumeWarningsCount > 1 ? "Plural" : "Singular")));
            alert.AppendLine(volumeLimited.ToString());
            CMessageBox.Show(this, alert.ToString(), LocalizeDictionary.GetString("Warning"), eMessageBoxButton.YesNo, eMessageBoxImage.Warning,
                eMessageBoxResult.Yes);
            if (saveEmmiter && settings.EmailOnError == true)
            {
                SendMail(alert.ToString());
            }
        }

        private void SelectOnce()
        {
            // The selection wizard runs only when the activated feature is present and no hidden
            // data is stored. A non-empty wizard result is written back through UpdateHiddenData.
            if (Feature.IsActivated(FeatureType.Activated) && string.IsNullOrEmpty(Feature.GetHiddenData()))
            {
                WizardControl wizardControl = new WizardControl();
                string data = wizardControl.SelectOnce(640, 480, this);
                if (!string.IsNullOrEmpty(data))
                {
                    Feature.UpdateHiddenData(data);
                }
            }
        }

        private void AutoActivate(string error = "")
        {
            // The error text from the last license check is handed to the activation control
            // before the modal dialog opens.
            ActivateControl activateControl = new ActivateControl();
            activateControl.Error = error;
            var value = new ContentDialog(activateControl, LocalizeDictionary.GetString("Activation"))
            {
                Owner = this,
                Icon = this.Icon,
                SizeToContent = SizeToContent.WidthAndHeight,
                WindowStartupLocation = WindowStartupLocation.CenterScreen,
                ShowInTaskbar = false
            }.ShowDialog();
            // Only an explicit false result closes the main window; a null result does not. The
            // stored license-warning state is reset after either outcome.
            if (value == false)
                Close();

            ManagedProjectServiceSettings.Settings.ResetWarningsLicense();
        }

        #region Zoom handling events

        private void ImageZoom_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            // A positive wheel delta scales by 1.1 and any other delta, including zero, scales by
            // 0.9.
            ImageView.Scale(e.Delta > 0 ? 1.1 : 0.9);
        }

        private void OnImageViewerIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // The zoom control is shown only when the viewer becomes visible. Every other case
            // collapses it, whichever mode is active.
            if (e.NewValue.Equals(true))
                ImageZoom.Visibility = Visibility.Visible;
            else if (e.NewValue.Equals(false) && IsInNavigationMode)
                ImageZoom.Visibility = Visibility.Collapsed;
            else
                ImageZoom.Visibility = Visibility.Collapsed;
        }

        #region Tree key events
        private void OnImageViewerMouseLeave(object sender, EventArgs e)
        {
            // The position readout is visible only while the pointer is over the image viewer.
            grdPosition.Visibility = Visibility.Hidden;
        }

        private void OnImageViewerMouseEnter(object sender, MouseEventArgs e)
        {
            grdPosition.Visibility = Visibility.Visible;
        }

        private void List_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            // _treeHasFocus records whether the tree or the list most recently received keyboard
            // focus.
            _treeHasFocus = false;
        }

        private void Tree_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            _treeHasFocus = true;
        }

        private void Tree_SourceUpdated(object sender, DataTransferEventArgs e)
        {
            UpdateProperties();
        }

        /// <summary>
        /// Recomputes the operations controls and the zone property editor.
        /// </summary>
        private void UpdateProperties()
        {
            // Calls from other threads are re-invoked synchronously on the UI thread and then
            // return, so the body below always runs on the dispatcher thread.
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.Invoke(UpdateProperties);
                return;
            }
            lock (this)
            {
                bool showProperties = SystemVariables.ShowDesigner;
                // Operations are offered only when the designer is enabled, navigation mode is
                // active, and the selection is an Image or a Zone.
                showProperties &= IsInNavigationMode && SelectedItem != null &&
                                  (SelectedItem.Type == ItemType.Image || SelectedItem.Type == ItemType.Zone);

                Helper.SetVisibility(showProperties,
                    btnOperations);
                // The operations expander also needs the operations toggle button to be checked.
                Helper.SetVisibility(showProperties && (btnOperations.IsChecked == true),
                    expOperations);
                operationsTree.Visibility = boolToVisibility(showProperties && SystemVariables.ShowOperationsInNavigation);

                // Zone properties are collapsed first and shown again only if the chosen item is a
                // Zone. The item comes from the operations tree in navigation mode when operations
                // are shown there, or from the first project-tree selection in designer mode.
                zoneProperties.Visibility = Visibility.Collapsed;
                IHierarchicalData selectedTypeItem = null;
                if (IsInNavigationMode && SystemVariables.ShowOperationsInNavigation)
                {
                    selectedTypeItem = operationsTree.SelectedItem as IHierarchicalData;
                }
                else if (IsInDesignMode && projectTree.SelectedItems != null)
                {
                    selectedTypeItem = projectTree.SelectedItems.FirstOrDefault();
                }

                // With no item chosen, the zone editor stays collapsed.
                if (selectedTypeItem == null)
                    return;
                Zone zone = selectedTypeItem as Zone;
                zoneProperties.Visibility = boolToVisibility(zone != null);
                if (zone != null)
                    zoneProperties.Zone = zone;
            }
        }
        #endregion

        public ImageViewer ImageViewer => ImageView;

        public bool IsInDesignMode => _state == MainWindowState.Designer;

        public bool IsInNavigationMode => _state == MainWindowState.Navigator;

        /// <summary>
        /// Leaving designer mode first applies pending limited changes through root.UpdateAll and
        /// then asks to save them. The left-pane visibility lines run before the same-state check,
        /// so calling SetState with the current mode only re-syncs those panes.
        /// </summary>
        private void SetState(MainWindowState state)
        {
            if (_state == MainWindowState.Designer && state != MainWindowState.Designer)
            {
                if (Project.Current != null && Project.Current.HasLimitedChanges())
                {
                    root.UpdateAll();
                }
                SaveLimitedConfirm();
            }
            GlobalContext.InDesign = (state == MainWindowState.Designer);
            LeftPane.Title = LocalizeDictionary.GetString(state == MainWindowState.Navigator ? "Navigation" : "Designer");
            Tree.Visibility = boolToVisibility(state == MainWindowState.Navigator);
            List.Visibility = boolToVisibility(state == MainWindowState.Navigator);
            projectTree.Visibility = boolToVisibility(state == MainWindowState.Designer);
            if (state == _state)
                return;
            // SaveState branches on _state, so it must run before _state is overwritten or it
            // would save the wrong mode's view.
            SaveState();
            _state = state;
            operationsTree.IsInDesignMode = (state == MainWindowState.Designer);
            if (state == MainWindowState.Designer)
            {
                Speedo.Visibility = Visibility.Collapsed;
                ImageView.Visibility = Visibility.Collapsed;
                btnDesigner.IsChecked = true;
                btnNavigation.IsChecked = false;
                Ribbon.SelectedItem = _lastTabInDesignerMode;
                ThumbnailZoom.Visibility = Visibility.Collapsed;

                designTab.Visibility = Visibility.Visible;
                viewTab.Visibility = Visibility.Visible;
                homeTab.Visibility = Visibility.Collapsed;
                rbnGColor.Visibility = Visibility.Collapsed;
                if (viewTab.IsSelected == false)
                    designTab.IsSelected = true;

                projectTree.Visibility = Visibility.Visible;
                PathBarBorder.Visibility = Visibility.Collapsed;
                Tree.Visibility = Visibility.Collapsed;
                List.Visibility = Visibility.Collapsed;
                scvDesigner.Visibility = Visibility.Visible;
                grdDesigner.Visibility = Visibility.Visible;

                // Designer mode restores the path saved when designer was last left. Without one,
                // the tree is collapsed and its first root item is selected.
                if (_designerPath != null)
                    this.Select(_designerPath, Project.Current);
                else
                {
                    this.CollapseAll();
                    if (DesignerHelper.ProjectTree.Tree.Items.Count > 0)
                        DesignerHelper.SelectItem(DesignerHelper.ProjectTree.Tree.Items[0] as IHierarchicalData);
                    UpdateRightPanel();
                }
                Project.Current.ReadSettingsCounter();

                ImageViewer.Instance.Tool = lastDesignerTool;
                ContentDialog.DoHideAllInstances();
            }
            else
            {
                // Leaving designer clears the current image in Selection, in the stream context
                // and in _image, so navigation does not start on a designer image.
                Selection.Instance.CurrentImageDefinition = null;
                Selection.Instance.CurrentImage = null;
                StreamContext streamContext = stream;
                if (streamContext != null)
                    streamContext.Global.Image = null;
                _image = null;
                // Every pending child except the one named "Home" is removed. ToList materialises
                // the list first, so removing from Children does not alter a collection that is
                // being enumerated.
                var toRemove = Node.Pending.Children.Where(n => !n.Name.Equals("Home")).ToList();
                if (toRemove.Count > 0)
                {
                    foreach (var n in toRemove)
                    {
                        Node.Pending.Children.Remove(n);
                    }

                    toRemove.Clear();
                }

                // An edit in progress is ended only when the control reports valid. Otherwise
                // editableObject is kept as it is.
                if (editableObject is EditableControl editableControl && editableControl.IsValid())
                {
                    editableControl.EndEdit();
                    editableObject = null;
                }
                Speedo.Visibility = speedoVisibility;
                btnDesigner.IsChecked = false;
                btnNavigation.IsChecked = true;
                ImageViewer.Tool = Tool.Selection;
                Ribbon.SelectedItem = _lastTabInNavigationMode;
                homeTab.Visibility = Visibility.Visible;
                viewTab.Visibility = Visibility.Visible;
                designTab.Visibility = Visibility.Collapsed;
                if (viewTab.IsSelected == false)
                    homeTab.IsSelected = true;

                UpdateRightPanel();
                projectTree.Visibility = Visibility.Collapsed;
                PathBarBorder.Visibility = Visibility.Visible;
                scvDesigner.Visibility = Visibility.Collapsed;
                Tree.Visibility = Visibility.Visible;

                // The viewer replaces the list only when exactly one node is selected and it is an
                // image.
                bool showImage = NodeSelection.Nodes != null && NodeSelection.Nodes.Count == 1 &&
                                 NodeSelection.Nodes[0].Type == ItemType.Image;

                List.Visibility = boolToVisibility(!showImage);
                ImageViewer.Visibility = boolToVisibility(showImage);
                rbnGColor.Visibility = Visibility.Visible;

                if (Tree.Root != null && btnFields != null)
                    btnFields.Visibility = Visibility.Visible;
                if (operationsTree.Tree.Items.Count > 0)
                    RequestPropertiesAndMoreVisibility(expOperations, Visibility.Visible);
                // The image saved on leaving navigation wins if the viewer was visible then.
                // Otherwise a selected image node is opened. lastImageInViewer is cleared
                // afterwards, so it is used only once.
                if (lastImageInViewer != null && imageViewerVisibility == Visibility.Visible)
                    ShowImage(lastImageInViewer.Node);
                else if (SelectedItem != null && SelectedItem.Type == ItemType.Image)
                    Goto(SelectedItem, true);
                else if (imageViewerVisibility == Visibility.Collapsed)
                    ImageViewer.Visibility = Visibility.Collapsed;

                if (lastImageInViewer != null)
                    lastImageInViewer = null;
                Validate(Fields0);
                Validate(Fields1);
                Validate(Fields2);
                UpdateRightPanel();
            }
            SetShowAndHides();
            // These notifications let bindings on the mode-dependent properties refresh after the
            // switch.
            OnPropertyChanged("ToolVisible");
            OnPropertyChanged("IsInNavigationMode");
            OnPropertyChanged("IsBtnOperationVisibile");
            OnPropertyChanged("IsInDesignMode");
            OnPropertyChanged("ShowTools");
            UpdateViews();
        }

        private static void Validate(FieldsetUI fields)
        {
            // A null fieldset is skipped. Refresh runs before Validate so validation sees current
            // values.
            if (fields == null)
                return;
            fields.Refresh();
            fields.Validate();
        }

        private void UpdateRightPanel(FrameworkElement properties = null)
        {
            UpdateProperties();
            // While scanning, unless FieldsPanelRefresh is set, the selection is treated as null
            // and all field zones are hidden further down.
            Node selectedNode = (!SystemVariables.FieldsPanelRefresh && GlobalContext.Instance.IsScanning) ? null : this.SelectedItem;

            bool isFieldsVisible = SystemVariables.ShowDesigner;
            isFieldsVisible &= _state == MainWindowState.Navigator && selectedNode != null &&
                               (selectedNode.Type == ItemType.Image || selectedNode.Type == ItemType.Zone);
            // A properties element is displayed only in designer mode, but it is assigned as
            // content whenever one is passed.
            bool showProperties = _state == MainWindowState.Designer && properties != null;
            expProperties.Visibility = boolToVisibility(showProperties || zoneProperties.IsVisible);
            Properties.Visibility = boolToVisibility(showProperties);
            if (properties != null)
                Properties.Content = properties;
            // Zones 0 and 1 count as visible when a field list exists, even an empty one. Zone 2
            // needs at least one field.
            bool isFieldsZone0Visible = Fields0.FieldsSource?.Fields != null;
            bool isFieldsZone1Visible = Fields1.FieldsSource?.Fields != null;
            bool isFieldsZone2Visible = Fields2.FieldsSource != null && Fields2.FieldsSource.Fields != null &&
                                        Fields2.FieldsSource.Fields.Any();
            bool areFieldsVisible = _state == MainWindowState.Navigator &&
                                    (isFieldsZone0Visible || isFieldsZone1Visible || isFieldsZone2Visible);
            if (!SystemVariables.FieldsPanelRefresh && GlobalContext.Instance.IsScanning)
            { 
                areFieldsVisible = false;
                isFieldsZone0Visible = false;
                isFieldsZone1Visible = false;
                isFieldsZone2Visible = false;
            }

            if (areFieldsVisible)
            {
                // When fields are visible and a document zone is selected, the pane switches from
                // the operations toggle to the fields toggle.
                if (this.SelectedItem.Type == ItemType.DocumentZone)
                {
                    btnOperations.IsChecked = false;
                    btnFields.IsChecked = true;
                }
            }

            Helper.SetVisibility(isFieldsZone0Visible, Fields0);
            Helper.SetVisibility(isFieldsZone1Visible, Fields1);
            Helper.SetVisibility(isFieldsZone2Visible, Fields2);

            btnFields.Visibility = boolToVisibility(areFieldsVisible && isFieldsVisible);
            grdFields.Visibility = boolToVisibility(areFieldsVisible && btnFields.IsChecked == true);
            // Each hidden zone is reset: its source is cleared, it is rebuilt empty, and its focus
            // is dropped. Zone 0 also clears _focusedField.
            if (isFieldsZone2Visible == false)
            {
                Fields2.Set(null);
                Fields2.Create();
                Fields2.FocusedItem = null;
            }

            if (isFieldsZone1Visible == false)
            {
                Fields1.Set(null);
                Fields1.Create();
                Fields1.FocusedItem = null;
            }

            if (isFieldsZone0Visible == false)
            {
                Fields0.Set(null);
                Fields0.Create();
                Fields0.FocusedItem = null;
                _focusedField = null;
            }

            btnOperations.Visibility = boolToVisibility(areFieldsVisible && isFieldsVisible);
            bool rightPanelVisibility = areFieldsVisible || isFieldsVisible || showProperties
                                        || zoneProperties.IsVisible;
            RightPane.Visibility = boolToVisibility(rightPanelVisibility);
            // A pane that is meant to be visible but has no window yet is shown so that one is
            // created.
            if (rightPanelVisibility && RightPane.Window == null)
                RightPane.Show();
            RightSplitter.Visibility = boolToVisibility(RightPane.State == DockPanelState.Animated
                                                        && rightPanelVisibility);
            // The width is 0 when the pane is collapsed or hidden, 40 when it is docked collapsed,
            // and otherwise the preferred width.
            if (RightPane.Visibility == Visibility.Collapsed || RightPane.State == DockPanelState.Hidden)
                RightPane.SetWidth(0);
            else if (RightPane.State == DockPanelState.Collapsed)
                RightPane.SetWidth(40);
            else
                RightPane.SetWidth(RightPane.PreferedWidth, 100);
            // The title follows a priority: fields first, then operations, then properties.
            if (areFieldsVisible && btnFields.IsChecked == true)
                RightPane.Title = LocalizeDictionary.GetString("Fields");
            else if (isFieldsVisible && btnOperations.IsChecked == true)
                RightPane.Title = LocalizeDictionary.GetString("Operations");
            else
                RightPane.Title = LocalizeDictionary.GetString("Properties");
        }

        private void SaveState()
        {
            // Records the view state of the mode being left. Designer stores its tool, tab and
            // selection path and drops the selection. Navigator stores its visibilities, image and
            // tab, unselects any field, and deselects the operations-tree item.
            switch (_state)
            {
                case MainWindowState.Designer:
                    lastDesignerTool = ImageViewer.Instance.Tool;
                    _lastTabInDesignerMode = Ribbon.SelectedItem as RibbonTab;
                    _designerPath = GetPath(lastSelectedItem);
                    lastSelectedItem = null;

                    break;
                case MainWindowState.Navigator:
                    speedoVisibility = Speedo.Visibility;
                    imageViewerVisibility = ImageView.Visibility;
                    lastImageInViewer = ImageViewer.Instance.Image;
                    FieldsetUI.UnselectField();
                    _lastTabInNavigationMode = Ribbon.SelectedItem as RibbonTab;
                    lastOperationTreeSelection = operationsTree.SelectedItem as IHierarchicalData;
                    if (lastOperationTreeSelection != null)
                        lastOperationTreeSelection.IsSelected = false;
                    break;
            }
        }

        private bool Select(string path, IHierarchicalData item)
        {
            // Matches the path one segment at a time: the first segment must equal the item's
            // DisplayName. The remainder is then tried on each child, and if no child matches, the
            // item itself is selected. For "A/B" on item "A", a child "B" is selected if present,
            // otherwise "A" is. For "A" alone, "A" is selected.
            if (string.IsNullOrEmpty(path))
                return false;
            int i = path.IndexOf("/", StringComparison.Ordinal);
            string part = i > 0 ? path.Substring(0, i) : path;
            if (part != item.DisplayName)
                return false;

            if (i > -1 && item.Children != null)
            {
                path = path.Substring(i + 1);
                foreach (IHierarchicalData child in item.Children.OfType<IHierarchicalData>())
                    if (Select(path, child))
                        return true;
            }

            Select(item, true);
            item.IsSelected = true;
            return true;
        }

        private static string GetPath(IHierarchicalData item)
        {
            // Builds a slash-separated path from the root down, and a ZoneCollection adds no
            // segment. Root "P", page "Q", a zone collection and zone "Z" give "P/Q/Z".
            if (item.Parent != null)
                return GetPath(item.Parent) + (item is ZoneCollection ? "" : "/" + item.DisplayName);
            return item.DisplayName;
        }
    }

    #endregion
}
