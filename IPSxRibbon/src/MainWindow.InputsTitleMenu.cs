/*
 * Builds and maintains the main window's input-source menu, window title, file-menu overlay and
 * the can-execute rules for scanning, rescanning, wizard, add, delete and image-display commands.
 * UpdateInputs rebuilds one menu item per project input type, stores them in AvailableInputs and
 * in the settings split button, and inputType_Click maps a clicked item back to the same index in
 * Project.Current.InputTypes. It then saves the project, refreshes scanners and swaps the scan
 * icons through UpdateInputIcon. The file menu is driven by the shared isFileMenuOpened flag:
 * OnOpenFileMenu sets it and shows PART_Popup, while CloseApplicationMenu clears it and starts the
 * closing animation. Most command checks also read this flag.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;

using System.Windows.Controls.Ribbon;

using System.IO;
using System.Windows.Threading;
using System.Windows.Interop;
using WPFLocalizeExtension.Extensions;
using WPFLocalizeExtension.Engine;

using IPSxCore;
using SydaDor;
using RenvaVel;
using NorbeTo;
using IPSxDesigner;
using IPSx.Api;

namespace IPSxRibbon
{
    public partial class MainWindow : RibbonWindow, IProgressListener, IApplication, IPSx.Api.IEventListener, System.ComponentModel.INotifyPropertyChanged, IHierarchicalDataClipBoardHost, IPSxCore.IException
    {
        #region Methods
        /*
         * Updates the inputs according to selected settings
         */
        private void UpdateInputs()
        {
            // The split button is looked up as a resource and emptied first, so a project with no
            // input types leaves it with no entries.
            var mnu = TryFindResource("rsbSettings") as RibbonSplitButton;
            if (mnu != null)
            {
                mnu.ItemsSource = null;
            }

            var project = Project.Current;
            // Without a current project or any input type there is nothing to list;
            // AvailableInputs and the icon keep their previous state.
            if (project == null || project.InputTypes.Count == 0)
            {
                return;
            }

            var list = project.InputTypes;
            var inputTypes = new List<Control>();

            // Set when any input type has settings whose name starts with "InputScan"; the menu is
            // then shown even if only one input type exists.
            bool goTo = false;

            foreach (var itype in list)
            {
                if(itype.Settings != null && itype.Settings.Name.StartsWith("InputScan"))
                {
                    goTo = true;
                }

                string header = itype.DisplayName;
                // Only under this assembly name is the display name treated as a localization key,
                // falling back to the raw name when no translation exists.
                if (SystemVariables.AssemblyName == "VelvaNia File" && !string.IsNullOrEmpty(header))
                {
                    if (!WPFLocalizeExtension.Engine.LocalizeDictionary.TryGetString(itype.DisplayName, out header))
                    {
                        header = itype.DisplayName;
                    }
                }

                var control = new RibbonMenuItem()
                {
                    Header = header
                };

                // Removing the handler before adding it keeps exactly one Click subscription on
                // the item.
                control.Click -= new RoutedEventHandler(inputType_Click);
                control.Click += new RoutedEventHandler(inputType_Click);
                inputTypes.Add(control);
            }
            // A new collection replaces the old one on every call. It is filled only when there
            // are at least two input types, so with a single type inputType_Click finds no index
            // and does nothing.
            AvailableInputs = new ObservableCollection<Control>();
            // Items are added in the same order as project.InputTypes, so an item's position here
            // matches its input type's position; inputType_Click relies on this to pick the type.
            if (inputTypes.Count > 1)
            {
                foreach (var item in inputTypes)
                {
                    AvailableInputs.Add(item);
                }
            }
            // Defaults the current input type to the first entry so later code, including
            // UpdateInputIcon, always has one to read.
            if (Project.Current.InputType == null && Project.Current.InputTypes != null && Project.Current.InputTypes.Count > 0)
            {
                Project.Current.InputType = Project.Current.InputTypes[0];
            }
            // Example: three input types with the second current gives i = 1, so the second menu
            // item is checked.
            var i = Project.Current.InputTypes.IndexOf(Project.Current.InputType);
            if (i > -1 && i < AvailableInputs.Count)
            {
                (AvailableInputs.ElementAt(i) as RibbonMenuItem).IsChecked = true;
            }
            // Scanners are refreshed after the current input type is settled, because they depend
            // on it.
            UpdateScanners();
            // The checked item is the same RibbonMenuItem object held by AvailableInputs, so both
            // lists show the same checked state.
            if ((goTo || inputTypes.Count > 1))
            {
                i = list.IndexOf(project.InputType);
                if (i > -1)
                {
                    (inputTypes[i] as RibbonMenuItem).IsChecked = true;
                }
                // The separator and the Select entry are added only to the menu list, after the
                // input items, so AvailableInputs indices still line up with InputTypes; with
                // three types the menu shows five entries.
                inputTypes.Add(new RibbonSeparator());
                inputTypes.Add(new RibbonMenuItem()
                {
                    Header = WPFLocalizeExtension.Engine.LocalizeDictionary.GetString("Select"),
                    Command = ScannerCommands.Select,
                    ToolTip = WPFLocalizeExtension.Engine.LocalizeDictionary.GetString("Select"),
                    CanAddToQuickAccessToolBarDirectly = false
                });
                if (mnu != null)
                {
                    mnu.ItemsSource = inputTypes;
                    mnu.Visibility = System.Windows.Visibility.Visible;
                }
            }
            UpdateInputIcon();
            // Notifies bindings on the "GroupsUpdate" property so ribbon groups that depend on the
            // input setup re-evaluate.
            OnPropertyChanged("GroupsUpdate");

        }

        

        /// <summary>
        /// Handles a click on one of the input-type menu items, making that input type current and
        /// persisting the choice.
        /// </summary>
        private void inputType_Click(object sender, RoutedEventArgs e)
        {
            if (Project.Current == null)
            {
                return;
            }

            // All items are unchecked first, so only the clicked one ends up checked, like a radio
            // group.
            foreach (MenuItem control in AvailableInputs)
            {
                (control as RibbonMenuItem).IsChecked = false;
            }
            // The position of the sender in AvailableInputs is used as the index into InputTypes;
            // a sender not in the list (index -1) is ignored.
            int index = IPSxCore.Extension.IndexOf<object>(AvailableInputs, sender);
            if (index < 0)
            {
                return;
            }

            (sender as RibbonMenuItem).IsChecked = true;
            Project.Current.InputType = Project.Current.InputTypes.ElementAt(index);

            UpdateInputIcon();
            // The project is saved right after the switch so the chosen input type persists.
            SaveProject(Project.Current);

            UpdateScanners();

            // For scanner inputs the device list is refreshed. If no scanner is assigned
            // afterwards, SetScanner is called to pick one.
            var inputScanSettings = Project.Current.InputType.Settings as IPSxCore.InputScanSettings;
            if (inputScanSettings != null)
            {
                inputScanSettings.RefreshList(false);
                if (inputScanSettings.Scanner == null)
                {
                    SetScanner();
                }
            }

        }

        /// <summary>
        /// Picks the icons for the scan button, the quick-access button and the list from the
        /// current input type. It expects Project.Current.InputType to be non-null, which
        /// UpdateInputs ensures whenever the project has input types.
        /// </summary>
        private void UpdateInputIcon()
        {
            var dp = btnscan;
            // The "InputFile" plugin means input comes from files on disk, so IsFolder is set and
            // folder-open images replace the scanner images.
            if (Project.Current.InputType.Plugin.CompareTo("InputFile") == 0)
            {
                IsFolder = true;
                dp.SetCurrentValue(RibbonMenuButton.SmallImageSourceProperty,
                TryFindResource("FolderOpenImage") as ImageSource);
                dp.SetCurrentValue(RibbonMenuButton.LargeImageSourceProperty,
                    TryFindResource("FolderOpenImage") as ImageSource);
                IPSxCore.Page.DefaultDisplayImageType = ImageType.Color;
                List.IconSmart = TryFindResource("FolderOpenImage") as ImageSource;
                this.btnQuickAccessScan.SmallImageSource = TryFindResource("FolderOpenImage") as ImageSource;
            }
            else
            {
                IsFolder = false;
                // For scanner inputs the image set depends on IsExpress: the standard logo images,
                // or the smart-scanner images in express mode.
                if (!IsExpress)
                {
                    dp.SetCurrentValue(RibbonMenuButton.SmallImageSourceProperty,
                    TryFindResource("MetroLogoScanImage") as ImageSource);
                    dp.SetCurrentValue(RibbonMenuButton.LargeImageSourceProperty,
                        TryFindResource("MetroLogoScanImage") as ImageSource);
                    IPSxCore.Page.DefaultDisplayImageType = ImageType.Color;
                    List.IconSmart = TryFindResource("MetroScanImage") as ImageSource;
                    this.btnQuickAccessScan.SmallImageSource = TryFindResource("MetroLogoScanImage") as ImageSource;
                }
                else
                {
                    dp.SetCurrentValue(RibbonMenuButton.SmallImageSourceProperty,
                    TryFindResource("MetroScannerSmartImage") as ImageSource);
                    dp.SetCurrentValue(RibbonMenuButton.LargeImageSourceProperty,
                        TryFindResource("MetroScannerSmartImage") as ImageSource);
                    IPSxCore.Page.DefaultDisplayImageType = ImageType.Color;
                    List.IconSmart = TryFindResource("MetroScannerSmartImage") as ImageSource;
                    this.btnQuickAccessScan.SmallImageSource = TryFindResource("MetroScannerSmartImage") as ImageSource;
                }
                
            }
        }

        /// <summary>
        /// Mirrors the Details toggle into the project's ShowDetails flag; a null IsChecked counts
        /// as unchecked.
        /// </summary>
        private void rbnDetails_Click(object sender, RoutedEventArgs e)
        {
            if (Project.Current == null)
            {
                return;
            }
            Project.Current.ShowDetails = rbnDetails.IsChecked == true;
            UpdateDetails();
        }

        /*
         * Display an achievement when we receive such a notification
         * The achievement control comes from RenvaVel
         */
        private void OnAchievementDone(Achievement done)
        {
            // Notifications may arrive on a worker thread, so the call is re-dispatched
            // synchronously to the UI thread before the dialog is shown.
            if (!this.CheckAccess())
            {
                this.Dispatcher.Invoke(new Action(() =>
                {
                    this.OnAchievementDone(done);
                }));
                return;
            }
            AchievementDoneDialog.ShowDialog(done, null);
        }

        /// <summary>
        /// An empty title leaves only the application name. Otherwise the result is "title -
        /// application name", copied to the ribbon and to the application-menu title text.
        /// </summary>
        private void SetTitle(string title)
        {
            if (string.IsNullOrEmpty(title))
            {
                Title = SystemVariables.ApplicationName;
            }
            else
            {
                Title = title + " - " + SystemVariables.ApplicationName;
            }
            Ribbon.Title = Title;
            this.txtAMTitle.Text = this.Title;
        }

        /*
         * Sets the title of the window based on the language
         */
        private void UpdateTitle()
        {
            if (Project.Current == null)
            {
                return;
            }

            // The lookup key joins the project display name with the upper-case two-letter
            // interface language. For example, project "Invoices" with a French interface gives
            // "Title[Invoices].FR".
            string culture = IPSxGlobal.Instance.InterfaceCulture.TwoLetterISOLanguageName.ToUpper();
            string key = string.Format("Title[{0}].{1}", Project.Current.DisplayName, culture);
            // A user-defined string for that key wins; without one the project's display name is
            // used.
            SetTitle(UserSettings.Current.Strings.ContainsKey(key) ?
                UserSettings.Current.Strings[key] : Project.Current.DisplayName);
        }

        /*
         * Clone an entire directory 
         */
        static void CloneDirectory(string sourceDirectoryPath, string destinationDirectoryPath)
        {
            // Copies every file and, recursively, every subfolder from the source into the
            // destination, creating destination folders as needed.
            if (!Directory.Exists(destinationDirectoryPath))
            {
                Directory.CreateDirectory(destinationDirectoryPath);
            }
            foreach (string file in Directory.EnumerateFiles(sourceDirectoryPath))
            {
                // Adding 1 to the source length also strips the separator. For example, source
                // "C:\a" and file "C:\a\b.txt" give "b.txt", which is then joined onto the
                // destination.
                string strippedDirectoryPath = file.Substring(sourceDirectoryPath.Length + 1);
                string newDirectoryPath = Path.Combine(destinationDirectoryPath, strippedDirectoryPath);

                // File.Copy without the overwrite flag throws if a file of that name already
                // exists in the destination.
                File.Copy(file, newDirectoryPath);
            }

            foreach (string directory in Directory.EnumerateDirectories(sourceDirectoryPath))
            {
                string strippedDirectoryPath = directory.Substring(sourceDirectoryPath.Length + 1);
                string newDirectoryPath = Path.Combine(destinationDirectoryPath, strippedDirectoryPath);
                // Each subdirectory gets the same treatment, so nested folders are copied to any
                // depth.
                CloneDirectory(directory, newDirectoryPath);
            }
        }

        /*
         * Shows the helps user guide
         */
        private void OnHelp()
        {
            // After the guide is shown, the application menu is closed when a project is open, an
            // achievement is recorded and the Help menu item is unchecked so it can be selected
            // again.
            HelpProvider.Show(null);

            if (Project.Current != null)
            {
                this.CloseApplicationMenu();
            }
            UserSettings.Current.Achieve("AchievementUserGuideOpened");
            MenuItemHelp.IsChecked = false;
        }

        /*
         * Show user guide on command
         */
        private void OnHelp(object sender, RoutedEventArgs e)
        {
            OnHelp();
        }

        /// <summary>
        /// Decides whether scanning may add to the given node. Null nodes, nodes outside any batch,
        /// and the ScanAfterValidation setting all allow it. Otherwise it walks up the parents to
        /// the enclosing batch, which must be managed and not currently in a validation or
        /// exportation activity.
        /// </summary>
        private bool CanScan(Node node)
        {
            if (node == null)
            {
                return true;
            }
            if (SystemVariables.ScanAfterValidation)
            {
                return true;
            }
            while (node != null && node.Type != ItemType.Batch)
            {
                node = node.Parent;
            }
            if (node == null)
            {
                return true;
            }
            var batch = GetManagedBatch(node);
            return batch != null && !batch.CurrentActivity.IsValidation && !batch.CurrentActivity.IsExportation;
        }
        #endregion

        #region Can execute
        private void CanScan(object sender, CanExecuteRoutedEventArgs e)
        {
            // Automatic capture, an open file menu or scan configuration in progress disable
            // scanning outright.
            if (IsAutomaticCapture || isFileMenuOpened || isScanConfiguring)
            {
                e.CanExecute = false;
                return;
            }

            // Without ScanPermission, CanExecute keeps its default of false. With it, the general
            // readiness check runs first and the selected folder's batch state can still veto it.
            if (ScanPermission)
            {
                IsReady(sender, e);
                if (SelectedFolder != null && !CanScan(SelectedFolder.Node))
                {
                    e.CanExecute = false;
                }
            }
        }

        private void CanStop(object sender, CanExecuteRoutedEventArgs e)
        {
            // Stopping is allowed while scanning, unless stop is disabled, or while processing. It
            // is blocked while a stop or a rescan is already under way.
            e.CanExecute = !isStopping && !isRescanning && ((IsScanning && !DisableStopScan) || IsProcessing);
        }

        private void CanRescan(object sender, CanExecuteRoutedEventArgs e)
        {
            // Each early return leaves CanExecute at its default false.
            if (!IsReady() || IsInDesignMode || isFileMenuOpened || !ScanPermission)
            {
                return;
            }

            var node = SelectedItem;
            // A multi-selection that starts with a batch cannot be rescanned.
            if (SelectedItems != null && SelectedItems.Count() > 1 &&
                SelectedItems.ElementAt(0).Type == ItemType.Batch)
            {
                return;
            }
            if (SelectedFolder != null && !CanScan(SelectedFolder.Node))
            {
                return;
            }

            // Requires no scan and no processing thread in progress, and a selected node that is
            // neither deleted nor locked. A root folder qualifies only if it has children.
            e.CanExecute = !IsScanning && processThread == null && node != null && !node.IsDeleted && !node.IsLocked &&
                (node.Type != ItemType.Folder || !node.IsRoot || node.HasChildren());
        }
        private void CanSetSource(object sender, CanExecuteRoutedEventArgs e)
        {
            // Without scan permission the source cannot be changed; otherwise the usual readiness
            // rule applies.
            if (!ScanPermission)
            {
                e.CanExecute = false;
                return;
            }
            IsReady(sender, e);
        }

        private void IsReady(object sender, CanExecuteRoutedEventArgs e)
        {
            // Besides setting CanExecute, this keeps the Designer button disabled while scanning
            // or processing, and the check runs on every command re-query.
            this.btnDesigner.IsEnabled = !IsScanning && !IsProcessing;
            e.CanExecute = Project.Current != null && !isFileMenuOpened && IsReady();
        }

        private void IsPrinting(object sender, CanExecuteRoutedEventArgs e)
        {
            // Printing is never available from this handler.
            e.CanExecute = false;
        }
        #endregion

        #region Can execute



        /*
         * Method invoked by the click event of the btnWizard button, that shows the wizard control.
         */
        private void ShowWizard(object sender, RoutedEventArgs e)
        {
            // Under this assembly name the wizard builds project options at 640 by 480. When it
            // succeeds, the project's options are fully replaced by the wizard's options.
            if (IPSxCore.SystemVariables.AssemblyName == "VelvaNia File")
            {
                IPSxDesigner.WizardControl wizard = new IPSxDesigner.WizardControl();
                Project project = Project.Current;
                bool? result = wizard.CreateProject(project, 640, 480, this);

                if (result == true)
                {
                    project.Options.Clear();
                    foreach (var key in wizard.Options.Keys)
                    {
                        project.Options[key] = wizard.Options[key];
                    }
                }

                return;

            }
            Zone zone = null;
            // A zone selected in the image viewer, if any, is handed to the wizard as its starting
            // point.
            if (ImageView != null && ImageViewer.Instance.Zones != null)
            {
                zone = ImageViewer.Instance.Zones.SelectedItem;
            }
            // In design mode the wizard works on the first item selected in the project tree
            // rather than on a scanned node.
            if (IsInDesignMode)
            {
                IHierarchicalData item = null;
                if (IPSxDesigner.DesignerHelper.ProjectTree.SelectedItems.Any())
                {
                    item = IPSxDesigner.DesignerHelper.ProjectTree.SelectedItems.First();
                }

                var wizardRes = new IPSxDesigner.WizardControl(zone, null, item);
                wizardRes.ShowDialog(640, 540, null);

                return;
            }

            var node = SelectedItem;

            var wiz = new IPSxDesigner.WizardControl(zone, node, null);
            // For a zones node, the image path comes from its first child. A visible image in
            // ImageView overrides it because it is assigned afterwards.
            if (node != null && node.HasChildren() && node.Type == ItemType.Zones)
            {
                wiz.PathOnDisk = node.Children[0].Item.PathOnDisk;
            }

            wiz.FromDesigner = false;
            if (ImageView?.Image != null && ImageView.Visibility == System.Windows.Visibility.Visible)
            {
                wiz.PathOnDisk = ImageView.Image.PathOnDisk;
            }
            wiz.ShowDialog(640, 540, null);

        }

        private void CanShowWizard(object sender, CanExecuteRoutedEventArgs e)
        {
            // The wizard needs readiness, design permission and a closed file menu, and is always
            // unavailable under the "IPSxForXtract" assembly name.
            e.CanExecute = IsReady() && DesignPermission && !isFileMenuOpened;
            e.CanExecute &= SystemVariables.AssemblyName != "IPSxForXtract";
        }

        #region Tree
        #region Actions
        /// <summary>
        /// Adds elements under the first item selected in the designer's project tree; nothing
        /// happens if nothing is selected.
        /// </summary>
        private void OnAdd(object sender, RoutedEventArgs e)
        {
            if (IPSxDesigner.DesignerHelper.ProjectTree.SelectedItems.Any() == false)
            {
                return;
            }

            this.AddElements(IPSxDesigner.DesignerHelper.ProjectTree.SelectedItems.First());
        }

        private void CanAdd(object sender, CanExecuteRoutedEventArgs e)
        {
            if (Project.Current == null)
            {
                e.CanExecute = false;
                return;
            }

            var item = IPSxDesigner.DesignerHelper.ProjectTree.SelectedItems.FirstOrDefault();
            // Zones, zone collections and project properties never accept additions.
            if (item == null ||
                item is Zone || item is ZoneCollection ||
                item is ProjectProperties)
            {
                e.CanExecute = false;
                return;
            }

            // Settings accept additions only when their factory is "ImageProcessing"; other
            // settings leave CanExecute at its default false.
            if (item is Settings)
            {
                var settings = item as Settings;

                if (settings.Factory.Name.Equals("ImageProcessing"))
                {
                    e.CanExecute = true;
                }
            }
            else
            {
                e.CanExecute = true;
            }
        }
        #endregion

        #region Delete


        /// <summary>
        /// Decides whether the current designer selection can be deleted. Collection nodes defer to
        /// their list view's own selection, and for batch definitions, document definitions and
        /// project parameters no selected entry may be a default one. Any other item uses its own
        /// IsRemovable flag.
        /// </summary>
        private bool CanDeleteInDesign()
        {
            // No second delete can start while one is in progress.
            if (isDeleting)
            {
                return false;
            }
            var items = IPSxDesigner.DesignerHelper.ProjectTree.SelectedItems.ToList();
            if (items.Any() == false)
            {
                return false;
            }
            var item = IPSxDesigner.DesignerHelper.ProjectTree.SelectedItems.FirstOrDefault();

            if (item == null)
            {
                return false;
            }
            if (item is BatchFieldsDefinition && FieldDescriptorCollectionControl.CurrentListView != null)
            {
                return FieldDescriptorCollectionControl.CurrentListView.SelectedItems.Count > 0;
            }
            if (item is DocumentFieldsDefinition && FieldDescriptorCollectionControl.CurrentListView != null)
            {
                return FieldDescriptorCollectionControl.CurrentListView.SelectedItems.Count > 0;
            }
            if (item is BatchDefinitionCollection && BatchDefinitionsProperties.CurrentListView != null)
            {
                // Default batch definitions cannot be removed; the command is enabled only when
                // none of the selected entries is a default.
                return BatchDefinitionsProperties.CurrentListView.SelectedItems.Cast<BatchDefinition>().Any(b => b.IsDefault) == false;
            }
            if (item is DocumentDefinitionCollection && DocumentDefinitionsProperties.CurrentListView != null)
            {
                return DocumentDefinitionsProperties.CurrentListView.SelectedItems.Cast<DocumentDefinition>().Any(d => d.IsDefault) == false;
            }
            if (item is ProjectParametersCollection && ProjectParametersControl.CurrentListView != null)
            {
                return ProjectParametersControl.CurrentListView.SelectedItems.Cast<ProjectParameter>().Any(p => p.IsDefault) == false;
            }
            if (item is PageDefinitionCollection && PagesProperties.CurrentListView != null)
            {
                return PagesProperties.CurrentListView.SelectedItems.Count > 0;
            }
            if (item is ImageDefinitionCollection && SampleListControl.CurrentListView != null)
            {
                return SampleListControl.CurrentListView.SelectedItems.Count > 0;
            }
            if (item is OutputTypeCollection && OutputTypesControl.CurrentListView != null)
            {
                return OutputTypesControl.CurrentListView.SelectedItems.Count > 0;
            }
            if (item is FieldDescriptorCollection && FieldDescriptorCollectionControl.CurrentListView != null)
            {
                return FieldDescriptorCollectionControl.CurrentListView.SelectedItems.Count > 0;
            }
            if (item is DataSourceTypeCollection && DataSourceTypesProperties.CurrentListView != null)
            {
                return DataSourceTypesProperties.CurrentListView.SelectedItems.Count > 0;
            }

            // When no matching list view is open, the first selected tree item decides through
            // IsRemovable.
            return items.First().IsRemovable;
        }
        #endregion

        public List<IHierarchicalData> ClipboardItems
        {
            get
            {
                // Clipboard operations work only on the designer tree, so outside design mode, or
                // while tree use is disabled, there are no items.
                if (IsInDesignMode == false || disableUsingTree)
                {
                    return null;
                }
                return IPSxDesigner.DesignerHelper.ProjectTree.Tree.SelectedItems.ToList();
            }
        }

        #endregion

        public void CanShowColor(object sender, CanExecuteRoutedEventArgs e)
        {
            // When the image viewer is shown it decides. Otherwise the command is enabled if any
            // selected node has a color image.
            if (ImageView.IsVisible)
            {
                ImageView.CanShowColor(sender, e);
                return;

            }
            var items = SelectedItems;
            e.CanExecute = items != null && items.Any(node => node.GetColor() != null);
        }

        public void CanShowGrayscale(object sender, CanExecuteRoutedEventArgs e)
        {
            // Same rule as CanShowColor, but for grayscale images.
            if (ImageView.IsVisible)
            {
                ImageView.CanShowGrayscale(sender, e);
                return;
            }
            var items = SelectedItems;
            e.CanExecute = items != null && items.Any(node => node.GetGrayscale() != null);
        }

        public void CanShowBlackAndWhite(object sender, CanExecuteRoutedEventArgs e)
        {
            // Same rule as CanShowColor, but for bitonal images.
            if (ImageView.IsVisible)
            {
                ImageView.CanShowBlackAndWhite(sender, e);
                return;
            }
            var items = SelectedItems;
            e.CanExecute = items != null && items.Any(node => node.GetBitonal() != null);
        }
        #endregion

        #region Show images
        /*
         * generic method to change the type of images displayed (color, gray scale, bitonal)
         */
        public void Show(ImageType type)
        {
            // The type becomes the global default for pages and list items, and the list is
            // redrawn before the current view is updated.
            IPSxCore.Page.DefaultDisplayImageType = type;
            Next.ItemHelper.ImageType = type;
            this.List.Update();
            if (ImageView.IsVisible)
            {
                var node = ImageView.Node;
                if (node == null)
                {
                    return;
                }
                // A zone collection has no image of its own, so its real parent is used instead.
                if (node.Type == ItemType.ZoneCollection)
                {
                    node = node.RealParent;
                }
                if (node.RealParent != null)
                {
                    // Every sibling under the same real parent switches type, and Goto reloads the
                    // node so the viewer shows the new image.
                    Node.SetDisplayType(node.RealParent.Children, type);
                }
                Goto(node, false);
                return;
            }
            // With the viewer hidden, only the selected nodes change display type.
            Node.SetDisplayType(SelectedItems, type);
        }
        #endregion

        #region Show in color
        /*
         *  show the image in color
         */

        public void OnShowColor(object o, ExecutedRoutedEventArgs e)
        {
            Show(ImageType.Color);
        }

        #endregion

        #region Show in gray scale
        /*
         *  Show the image in gray scale
         */
        public void OnShowGrayscale(object o, ExecutedRoutedEventArgs e)
        {
            Show(ImageType.Grayscale);

        }
        #endregion

        #region Show 1-bit images
        /*
         * Show 1-bit images
         */
        public void OnShowBlackAndWhite(object o, ExecutedRoutedEventArgs e)
        {
            Show(ImageType.BlackAndWhite);
        }
        #endregion

        #region File Menu

        /*
         * When the file menu is opened, swap the project navigator to its corresponding mode
         */
        private void OnOpenFileMenu(object sender, RoutedEventArgs e)
        {
            // Opening twice is ignored, so the panel is set up only once per opening.
            if (isFileMenuOpened)
            {
                return;
            }
            isFileMenuOpened = true;

            // Any edit in progress is committed before the file menu covers the content.
            if (editableObject is EditableControl)
            {
                (editableObject as EditableControl).EndEdit();
            }

            // Key tips are dismissed so they do not stay drawn over the popup.
            System.Windows.Controls.KeyTipService.DismissKeyTips();

            PART_Popup.Visibility = System.Windows.Visibility.Visible;
            PART_Popup.Focus();

            // Reopens the page used last. Rename, Save, SaveAs, PrintPreview and Print open no
            // page, and an unknown tag falls back to the project list.
            switch (lastTag)
            {
                case "Create":
                    MenuItemCreateProject.RaiseEvent(new RoutedEventArgs(MenuItem.ClickEvent));
                    break;
                case "Open":
                    MenuItemOpenProjects.RaiseEvent(new RoutedEventArgs(MenuItem.ClickEvent));
                    break;
                case "Manage":
                    MenuItemManage.RaiseEvent(new RoutedEventArgs(MenuItem.ClickEvent));
                    break;
                case "Info":
                    MenuItemInfo.RaiseEvent(new RoutedEventArgs(MenuItem.ClickEvent));
                    break;
                case "Rename":
                    break;
                case "Save":
                    break;
                case "SaveAs":
                    break;
                case "PrintPreview":
                    break;
                case "Print":
                    break;
                default:
                    MenuItemOpenProjects.RaiseEvent(new RoutedEventArgs(MenuItem.ClickEvent));
                    break;
            }
            // The main content is hidden while the file menu is up, and the project navigator
            // switches to its file-menu mode.
            MainContent.Visibility = System.Windows.Visibility.Collapsed;
            SetProjectNavigatorMode();

        }

        private void btnCloseMenu_Click(object sender, RoutedEventArgs e)
        {
            // Does nothing if the file menu is already closed; otherwise it closes the menu and
            // hides the side panes.
            if (!isFileMenuOpened)
            {
                return;
            }

            CloseApplicationMenu();
            HidePanes(true);
        }

        /// <summary>
        /// Asks only when there are changes. Yes saves the current project, and any other answer
        /// discards edits with CancelEdit. The caller must ensure Project.Current is set whenever
        /// hasChange is true.
        /// </summary>
        private void SaveConfirm(bool hasChange)
        {
            if (!hasChange)
            {
                return;
            }
            if (CMessageBox.Show(this, LocalizeDictionary.GetString("DoYouWantToSaveChanges"),
                LocalizeDictionary.GetString("Save") + " " + Project.Current.DisplayName, eMessageBoxButton.YesNo,
                eMessageBoxImage.Question, eMessageBoxResult.None) == eMessageBoxResult.Yes)
            {
                SaveProject(Project.Current);
            }
            else
            {
                Project.Current.CancelEdit();
            }
        }

        private void SaveConfirm()
        {
            // Full-change check; SaveLimitedConfirm below asks only about the project's limited
            // change set.
            SaveConfirm(Project.Current != null && Project.Current.HasChanges());
        }

        private void SaveLimitedConfirm()
        {
            SaveConfirm(Project.Current != null && Project.Current.HasLimitedChanges());
        }

        private void CloseApplicationMenu()
        {
            // Does nothing when the menu is not open, so repeated calls are harmless.
            if (!isFileMenuOpened)
            {
                return;
            }

            isFileMenuOpened = false;

            // Scan/design mode, menu items and panes are restored before the closing animation
            // starts; the popup itself is hidden only in animOnClose_Completed.
            SetScanAndDesignMode();
            UncheckMenuItems();
            ClosePanes();
            animOnClose.Begin(this); //animate on close

            isFileMenuOpened = true;
            MainContent.Visibility = System.Windows.Visibility.Visible;
            isFileMenuOpened = false;

        }

        private void animOnClose_Completed(object sender, EventArgs e)
        {
            // Runs when the closing animation finishes. It collapses the popup and refreshes the
            // ribbon items so they redraw after the overlay is gone.
            PART_Popup.Visibility = System.Windows.Visibility.Collapsed;
            Ribbon.Items.Refresh();
        }

        #endregion
        #region Service switching

        private void CanSwitchService(object sender, CanExecuteRoutedEventArgs e)
        {
            // Only users with the "Manage Service" permission can toggle the service.
            e.CanExecute = SecurityManager.HasPermissions("Manage Service");
        }

        private void OnSwitchService(object sender, ExecutedRoutedEventArgs e)
        {
            // Starting takes priority: the service is stopped only when it cannot be started and
            // stopping is possible.
            if (ProjectManagerHelper.CanStartService())
            {
                ProjectManagerHelper.StartService(Dispatcher);
            }
            else if (ProjectManagerHelper.CanStopService())
            {
                ProjectManagerHelper.StopService(Dispatcher);
            }
        }



        #endregion

        /// <summary>
        /// Fires on both showing and hiding, but the overlay, close-button and opaque-rectangle
        /// animations run only when the popup becomes visible.
        /// </summary>
        private void PART_Popup_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            //show the panel
            if (PART_Popup.Visibility == System.Windows.Visibility.Visible)
            {
                Storyboard animOverlay = (Storyboard)FindResource("animOverlay");
                Storyboard animBtn = (Storyboard)FindResource("animBtnClose");
                Storyboard animOpaque = (Storyboard)FindResource("animOpaqueRect");
                animOverlay.Begin(this); // animate on open
                animBtn.Begin(this);
                animOpaque.Begin(this);
            }
        }
    }
}
