/*
 * Handles the main window's application menu, its window buttons, the side-pane splitters and many
 * ribbon commands. Clicking a menu item hides every backstage pane, then shows the one named by
 * the item's Tag and checks that item; commands such as OpenCreatePane reach the same handler
 * through Click, which opens the menu and raises the item's Click event. UpdateCommands works out
 * the visibility of menu items and ribbon controls from SystemVariables and the permission
 * properties, then asks CommandManager to requery, while the CanXxx handlers gate commands on
 * IsReady. The rest covers search, undo and redo, the quick access toolbar, display colour mode,
 * the web-verify flag kept in project parameters, output destinations and restarting to change
 * user.
 */
#region Using directives

using System;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.ComponentModel;
using System.Windows.Media;
using System.Windows.Controls;
using System.Collections.Generic;
using System.IO;
using System.Security;
using System.Diagnostics;
using System.Linq;
using System.Security.Principal;
using System.Text;
using System.Windows.Interop;
using System.Windows.Threading;
using IPSx.Api;
using RenvaVel;
using IPSxCore;
using IPSxDesigner;
using NorbeTo;
using DraneTia.Input;
using DraneTia.Printer;
using SydaDor;
using System.Windows.Controls.Ribbon;
using Microsoft.Win32;
using WPFLocalizeExtension.Engine;
using Application = System.Windows.Application;
using Binding = System.Windows.Data.Binding;
using Cursor = System.Windows.Input.Cursor;
using Cursors = System.Windows.Input.Cursors;
using DragEventArgs = System.Windows.DragEventArgs;
using Field = IPSxCore.Field;
using Image = System.Windows.Controls.Image;
using MouseEventArgs = System.Windows.Input.MouseEventArgs;
using Path = System.IO.Path;
using RadioButton = System.Windows.Controls.RadioButton;
using TreeView = System.Windows.Controls.TreeView;
using TreeViewItem = System.Windows.Controls.TreeViewItem;
using Window = System.Windows.Window;
using ResultContainer = RenvaVel.SearchControl.ResultContainer;

#endregion

namespace IPSxRibbon
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow
    {
        #region Methods

        /// <summary>
        /// Shared Click handler for the application menu items, driven by each item's Tag string.
        /// Create with templates hidden builds a project from the Default folder under Templates in
        /// the user data directory instead of showing a pane. Login and SaveAs only clear their own
        /// check mark. Every other tag hides the panes, sets the pane title to the localized Tag,
        /// shows the matching pane and records the tag in lastTag.
        /// </summary>
        private void mnAppPrin_Click(object sender, RoutedEventArgs e)
        {
            // Senders that are not MenuItems are ignored.
            var item = sender as MenuItem;
            if (item == null)
                return;

            // On a closed menu, an item with a command leaves it to the command, which opens the
            // menu and clicks the item again (Click); an item without one opens the menu itself.
            if (!isFileMenuOpened)
            {
                if (item.Command != null)
                    return;
                OnOpenFileMenu(item, e);
            }

            var tag = item.Tag as string;

            //create project automatically if templates are not shown
            if (tag == "Create" && !SystemVariables.ShowTemplates)
            {
                item.IsChecked = false;
                OnCreateProjectFrom(Path.Combine(SystemVariables.UserDataDir, "Templates", "Default"));
                return;
            }

            if (tag == "Login")
            {
                item.IsChecked = false;
                return;
            }

            // HidePanes(false) hides the four panes but skips ClosePanes, so focus is not sent to
            // the image view while another pane is about to be shown.
            if (tag != "SaveAs")
            {
                HidePanes(false);
                PaneTitle.Text = LocalizeDictionary.GetString(tag);
            }

            // Each pane-showing tag records itself in lastTag; PrintPreview and Print match cases
            // that do nothing, so all panes stay hidden and lastTag keeps its earlier value.
            switch (tag)
            {
                case "Info":
                    PaneInfo.Visibility = Visibility.Visible;
                    lastTag = tag;
                    break;
                case "Create":
                    PaneTemplates.Visibility = Visibility.Visible;
                    lastTag = tag;
                    break;
                case "Open":
                    SetProjectNavigatorMode();
                    PaneProjects.Visibility = Visibility.Visible;
                    lastTag = tag;
                    break;
                case "SaveAs":
                    item.IsChecked = false;
                    break;
                case "Manage":
                    BatchesPane.Visibility = Visibility.Visible;
                    lastTag = tag;
                    break;
                case "PrintPreview":
                    break;
                case "Print":
                    break;
            }

            // UncheckMenuItems clears the items of all five application menus before the clicked
            // one is checked, so at most one item shows as selected. SaveAs is left out, so the
            // item of the pane still on screen keeps its check.
            if (tag != "SaveAs")
            {
                UncheckMenuItems();
                item.IsChecked = true;
            }
        }

        /// <summary>
        /// Exactly one of the maximize and restore buttons is visible: maximize while not
        /// maximized, restore while maximized. Commands are then requeried, and the ribbon's item
        /// collection view is refreshed.
        /// </summary>
        private void Window_StateChanged(object sender, EventArgs e)
        {
            PART_MaximizeWindowButton.Visibility = boolToVisibility(WindowState != WindowState.Maximized);
            PART_RestoreWindowButton.Visibility = boolToVisibility(WindowState == WindowState.Maximized);
            CommandManager.InvalidateRequerySuggested();
            Ribbon.Items.Refresh();
        }

        private void PART_MaximizeWindowButton_Click(object sender, RoutedEventArgs e)
        {
            WindowState = WindowState.Maximized;
        }

        private void PART_RestoreWindowButton_Click(object sender, RoutedEventArgs e)
        {
            WindowState = WindowState.Normal;
        }

        /// <summary>
        /// The foreach loops cast every item to MenuItem, so these five menus must hold only
        /// MenuItems; any other item type would throw InvalidCastException.
        /// </summary>
        private void UncheckMenuItems()
        {
            foreach (MenuItem item in mnAppPrin.Items)
            {
                item.IsChecked = false;
            }
            foreach (MenuItem item in mnAppExit.Items)
            {
                item.IsChecked = false;
            }
            foreach (MenuItem item in mnAppManage.Items)
            {
                item.IsChecked = false;
            }
            foreach (MenuItem item in mnAppPrintHelp.Items)
            {
                item.IsChecked = false;
            }
				foreach (MenuItem item in mnAppInfo.Items)
				{
					item.IsChecked = false;
				}
        }

        /// <summary>
        /// Returns keyboard focus to the image view, but only when it is on screen, then requeries
        /// command states so buttons reflect the closed panes.
        /// </summary>
        private void ClosePanes()
        {
            if (ImageView.IsVisible)
                ImageView.Focus();
            CommandManager.InvalidateRequerySuggested();
        }

        /// <summary>
        /// With the default isClosing = true, hiding the panes also runs ClosePanes.
        /// mnAppPrin_Click passes false because it shows another pane right after.
        /// </summary>
        private void HidePanes(bool isClosing = true)
        {
            PaneInfo.Visibility = Visibility.Hidden;
            PaneProjects.Visibility = Visibility.Hidden;
            PaneTemplates.Visibility = Visibility.Hidden;
            BatchesPane.Visibility = Visibility.Hidden;
            if (isClosing)
                ClosePanes();
        }
        #endregion

        #region Methods - Splitter behavior

        /// <summary>
        /// Gives the centre column whatever width the two docked side columns leave. For example,
        /// Main 1200 wide with left 250 and right 300 gives a centre of 650. A negative remainder,
        /// as when the sides add up to more than the window, is clamped to 0.
        /// </summary>
        private void OnResize(object sender)
        {
            // Either docked pane without a column stops the calculation, leaving the centre width
            // unchanged.
            if (LeftPane.Column == null || RightPane.Column == null)
                return;
            double centerWidth = Main.ActualWidth - LeftPane.Column.Width.Value - RightPane.Column.Width.Value;
            if (centerWidth < 0)
                centerWidth = 0;

            // Column index 2 is the centre column; the leftover pixel count is applied as a star
            // value.
            Main.ColumnDefinitions[2].Width = new GridLength(centerWidth, GridUnitType.Star);
        }

        /// <summary>
        /// Records the column's actual width as the panel's preferred width only above 99 pixels. A
        /// drag to 250 is remembered, while a nearly collapsed 60 is not, so the last usable width
        /// is kept.
        /// </summary>
        private static void Resize(Next.DockPanel.DockPanel panel)
        {
            double width = panel.Column.ActualWidth;
            if (width > 99)
                panel.PreferedWidth = width;
        }

        /// <summary>
        /// The delta and completed handlers both record the width, so the preferred width follows
        /// the drag as it runs and ends at the final position; Handled stops the events from
        /// bubbling further.
        /// </summary>
        private void LeftSplitterDragDelta(object sender, DragDeltaEventArgs e)
        {
            Resize(LeftPane);
            e.Handled = true;
        }

        private void LeftSplitterDragCompleted(object sender, DragCompletedEventArgs e)
        {
            Resize(LeftPane);
            e.Handled = true;
        }

        private void RightSplitterDragDelta(object sender, DragDeltaEventArgs e)
        {
            Resize(RightPane);
            e.Handled = true;
        }

        private void RightSplitterDragCompleted(object sender, DragCompletedEventArgs e)
        {
            Resize(RightPane);
            e.Handled = true;
        }
        #endregion

        /// <summary>
        /// Escape closes the application menu only when startup is not limited and a project is
        /// open; otherwise the menu stays up.
        /// </summary>
        private void PART_Popup_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape && !IsLimitedOnStart && Project.Current != null)
                CloseApplicationMenu();
        }

        /// <summary>
        /// Looks only at the direct logical children of parent, without recursion, and matches them
        /// by Name; children with other names keep their visibility. A null parent, such as a
        /// control without a context menu, does nothing.
        /// </summary>
        private void UpdateCommands(FrameworkElement parent)
        {
            if (parent == null)
                return;
            foreach (var child in LogicalTreeHelper.GetChildren(parent).OfType<FrameworkElement>())
            {
                if (child.Name == "mnuCheck" || child.Name == "mnuCheck0" || child.Name == "mnuCheck1" ||
                    child.Name == "mnuCheck2")
                    child.Visibility = boolToVisibility(SystemVariables.ImageFiltering);
                if (child.Name == "mnuRename" || child.Name == "mnuRename0")
                    child.Visibility = boolToVisibility(SystemVariables.ShowRename);
                if (child.Name == "mnuRescan" || child.Name == "mnuRescan0")
                    child.Visibility = boolToVisibility(SystemVariables.ShowRescan);
                if (child.Name == "mnuAttach" || child.Name == "mnuDetach")
                    child.Visibility = boolToVisibility(AttachPermission);
                if (child.Name == "mnuReorder")
                    child.Visibility = boolToVisibility(ReorderPermission);
            }
        }

        /// <summary>
        /// Recomputes visibility for the tree and list context menus, the backstage items, the
        /// ribbon groups and the designer controls from SystemVariables and the permission
        /// properties. Instance.UpdateInputs runs before AvailableInputs is read below.
        /// </summary>
        private void UpdateCommands()
        {
            Instance.UpdateInputs();

            UpdateCommands(Tree.ContextMenu);
            UpdateCommands(List.ContextMenu);

            MenuItemPrint.Visibility = MenuItemPrintPreview.Visibility = boolToVisibility(SystemVariables.ShowPrint);
            MenuItemSaveProjectAs.Visibility = boolToVisibility(SystemVariables.ShowSaveAsProject);

            MenuItemLogin.Visibility = boolToVisibility(SystemVariables.ShowLogin);

            MenuItemCreateProject.Visibility = boolToVisibility(SystemVariables.ShowCreateProject);

            mnAppManage.Visibility = boolToVisibility(SystemVariables.ShowManage);
            mnAppManage0.Visibility = boolToVisibility(SystemVariables.ShowManage);
            mnAppManage1.Visibility = boolToVisibility(SystemVariables.ShowManage);

            // show starts as ShowRescan and builds up step by step. ctlModes needs rescan plus one
            // attach or insert option. ctlInputs needs more than one input plus rescan or a view
            // mode, and ctlSettings needs SettingsPermission plus any of those. Example: rescan
            // off, attach on, 2 inputs gives ctlModes hidden, then show becomes true, so ctlInputs
            // is visible and ctlSettings is visible if settings are permitted.
            bool show = SystemVariables.ShowRescan;
            btnRescan.Visibility = boolToVisibility(SystemVariables.ShowRescan);

            bool isViewMode = SystemVariables.ShowAttach || SystemVariables.ShowInsertAfter ||
                              SystemVariables.ShowInsertBefore;
            ctlModes.Visibility = boolToVisibility(show && isViewMode);
            show = show || isViewMode;

            // With zero or one available input the input selector is hidden.
            bool hasInputs = AvailableInputs != null && AvailableInputs.Count > 1;
            ctlInputs.Visibility = boolToVisibility(show && hasInputs);
            show = show || hasInputs;

            ctlSettings.Visibility = boolToVisibility(show && SettingsPermission);

            btnCapture.Visibility = boolToVisibility(DesignPermission && SystemVariables.ShowCapture);

            // Hide the designer tab if the UI properties disallow it or permissions required for design not granted. 
            LeftPaneTabs.Visibility = boolToVisibility(DesignPermission && SystemVariables.ShowDesigner);
            WizardInDesigner.Visibility = boolToVisibility(DesignPermission && SystemVariables.ShowWizardInDesigner);
            WizardInNavigation.Visibility = boolToVisibility(DesignPermission && SystemVariables.ShowWizardInNavigation);

            // Requery so the CanExecute handlers run again against the new permissions and
            // visibility.
            CommandManager.InvalidateRequerySuggested();
        }

        /// <summary>
        /// Static entry point that reaches the window's refresh through the Instance property.
        /// </summary>
        private static void Refresh()
        {
            Instance.UpdateCommands();
        }

        /// <summary>
        /// The designer command is available only when the window is ready and design permission is
        /// held.
        /// </summary>
        public void CanShowDesigner(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = IsReady() && DesignPermission;
        }

        /// <summary>
        /// Does nothing while processing. Otherwise it opens an edit on the current project and
        /// validates the three field sets before switching to the designer state. Refresh then
        /// applies visibility for the new state, and Project.Current is read without a null check.
        /// </summary>
        public void OnShowDesigner(object sender, RoutedEventArgs e)
        {
            if (IsProcessing)
                return;

            Project.Current.BeginEdit();
            Fields0.Validate();
            Fields1.Validate();
            Fields2.Validate();

            SetState(MainWindowState.Designer);
            Refresh();
        }

        void OnShowNavigator(object sender, RoutedEventArgs e)
        {
            SetState(MainWindowState.Navigator);
            Refresh();
        }

        /// <summary>
        /// A search string equal to the fixed literal, compared case-insensitively, starts the
        /// animation and returns no results. Any other string stops the animation and searches from
        /// root; with no root the result is empty.
        /// </summary>
        private IEnumerable<ResultContainer> OnSearch(string searchString)
        {
            var results = new ResultContainer[0];
            if (String.Compare(searchString, "tartealdjote", true) == 0)
            {
                StartAnim();
                return results;
            }
            StopAnim();

            if (root != null)
                return SearchInChildren(root, searchString);
            return results;
        }

        /// <summary>
        /// Lazy iterator: the first match comes from node using searchString, and each later match
        /// comes from GetNextField on the previous result's node, until it returns null. Because of
        /// yield, no search runs until the caller enumerates.
        /// </summary>
        private static IEnumerable<ResultContainer> SearchInChildren(Node node, string searchString)
        {
            var result = node.GetFirstField(searchString);
            while (result != null)
            {
                yield return result;
                result = result.Node.GetNextField();
            }
        }

        /// <summary>
        /// Null results and deleted nodes are ignored. Otherwise the node is shown, and when the
        /// result's Field is an IPSxCore.Field, focus moves to it in the fieldset UI that owns it,
        /// if there is one.
        /// </summary>
        private void OnNavigate(ResultContainer result)
        {
            var node = result?.Node;

            if (node == null || node.IsDeleted)
                return;
            Show(node, true, true, true, true);

            var field = result.Field as Field;
            if (field == null)
                return;
            FieldsetUI.GetOwner(field)?.FocusField(field);
        }

        /// <summary>
        /// After undoing, shows the selected node, or root when nothing is selected, then refreshes
        /// the views. Redo below follows the same steps.
        /// </summary>
        public void Undo()
        {
            UndoManager.Undo();
            var node = NodeSelection.SelectedNode ?? root;
            if (node != null)
                Show(node, false, false, false, true);
            UpdateViews();
        }

        /// <summary>
        /// When the window is not ready, CanExecute keeps the default of CanExecuteRoutedEventArgs,
        /// which is false, so undo is disabled.
        /// </summary>
        public void CanUndo(object sender, CanExecuteRoutedEventArgs e)
        {
            if (IsReady())
                UndoManager.CanUndo(sender, e);
        }

        public void Redo()
        {
            UndoManager.Redo();
            var node = NodeSelection.SelectedNode ?? root;
            if (node != null)
                Show(node, false, false, false, true);
            UpdateViews();
        }

        public void CanRedo(object sender, CanExecuteRoutedEventArgs e)
        {
            if (IsReady())
                UndoManager.CanRedo(sender, e);
        }

        /// <summary>
        /// Each quick-access menu entry toggles its own check mark and its button's visibility. A
        /// button is inserted into the toolbar at a fixed index (scan 0, export 1, undo 2, redo 3)
        /// only when it is not already there; later toggles just hide or show it.
        /// </summary>
        private void mnuQuickAccess_Click(object sender, RoutedEventArgs e)
        {
            if (Equals(sender, mnuQuickScan))
            {
                mnuQuickScan.IsChecked = !mnuQuickScan.IsChecked;
                btnQuickAccessScan.Visibility = boolToVisibility(mnuQuickScan.IsChecked);
                if (!quickAccessToolBar.Items.Contains(btnQuickAccessScan))
                    quickAccessToolBar.Items.Insert(0, btnQuickAccessScan);
            }
            else
            {
                if (Equals(sender, mnuQuickExport))
                {
                    mnuQuickExport.IsChecked = !mnuQuickExport.IsChecked;
                    btnQuickAccessExport.Visibility = boolToVisibility(mnuQuickExport.IsChecked);
                    if (!quickAccessToolBar.Items.Contains(btnQuickAccessExport))
                        quickAccessToolBar.Items.Insert(1, btnQuickAccessExport);
                }
                else
                {
                    if (Equals(sender, mnuQuickUndo))
                    {
                        mnuQuickUndo.IsChecked = !mnuQuickUndo.IsChecked;
                        btnQuickAccessUndo.Visibility = boolToVisibility(mnuQuickUndo.IsChecked);
                        if (!quickAccessToolBar.Items.Contains(btnQuickAccessUndo))
                            quickAccessToolBar.Items.Insert(2, btnQuickAccessUndo);
                    }
                    else
                    {
                        if (Equals(sender, mnuQuickRedo))
                        {
                            mnuQuickRedo.IsChecked = !mnuQuickRedo.IsChecked;
                            btnQuickAccessRedo.Visibility = boolToVisibility(mnuQuickRedo.IsChecked);
                            if (!quickAccessToolBar.Items.Contains(btnQuickAccessRedo))
                                quickAccessToolBar.Items.Insert(3, btnQuickAccessRedo);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The item's Tag picks the monitor icon on the parent menu button and
        /// Page.DefaultDisplayImageType: "BW" gives binary, "GS" gives grayscale, and any other tag
        /// gives colour. The list is refreshed last so its images follow the new display type.
        /// </summary>
        private void Color_Click(object sender, RoutedEventArgs e)
        {
            if (!(sender is RibbonMenuItem ribbonMenuItem))
                return;

            switch (ribbonMenuItem.Tag.ToString())
            {
                case "BW":
                    ribbonMenuItem.Parent.SetCurrentValue(RibbonMenuButton.SmallImageSourceProperty, TryFindResource("MetroMonitorBWImage") as ImageSource);
                    ribbonMenuItem.Parent.SetCurrentValue(RibbonMenuButton.LargeImageSourceProperty, TryFindResource("MetroMonitorBWImage") as ImageSource);
                    IPSxCore.Page.DefaultDisplayImageType = ImageType.Binary | ImageType.Bin;
                    break;
                case "GS":
                    ribbonMenuItem.Parent.SetCurrentValue(RibbonMenuButton.SmallImageSourceProperty, TryFindResource("MetroMonitorGSImage") as ImageSource);
                    ribbonMenuItem.Parent.SetCurrentValue(RibbonMenuButton.LargeImageSourceProperty, TryFindResource("MetroMonitorGSImage") as ImageSource);
                    IPSxCore.Page.DefaultDisplayImageType = ImageType.Grayscale | ImageType.Gray;
                    break;
                default:
                    ribbonMenuItem.Parent.SetCurrentValue(RibbonMenuButton.SmallImageSourceProperty, TryFindResource("MetroMonitorColorImage") as ImageSource);
                    ribbonMenuItem.Parent.SetCurrentValue(RibbonMenuButton.LargeImageSourceProperty, TryFindResource("MetroMonitorColorImage") as ImageSource);
                    IPSxCore.Page.DefaultDisplayImageType = ImageType.Color | ImageType.RGB;
                    break;
            }
            List.Refresh();
        }

        /// <summary>
        /// Checking a colour item only refreshes the list; the image type is set in Color_Click.
        /// </summary>
        private void Color_Check(object sender, RoutedEventArgs e)
        {
            if (!(sender is RibbonMenuItem))
                return;

            List.Refresh();
        }

        #region From Runtime.cs

        #region Open menu actions behavior

        /// <summary>
        /// Opens the application menu, then raises Click on the item as if the user had clicked it.
        /// This is the route that mnAppPrin_Click waits for when it returns early for items bound
        /// to a command on a closed menu.
        /// </summary>
        private void Click(MenuItem menuItem, ExecutedRoutedEventArgs e)
        {
            OnOpenFileMenu(menuItem, e);
            menuItem.RaiseEvent(new RoutedEventArgs(MenuItem.ClickEvent));
        }

        /// <summary>
        /// The create pane opens only for users holding the "Create Project" permission.
        /// </summary>
        private void OpenCreatePane(object o, ExecutedRoutedEventArgs e)
        {
            if (!SydaDor.SecurityManager.HasPermissions("Create Project"))
                return;
            Click(MenuItemCreateProject, e);
        }

        /// <summary>
        /// The open and manage panes open only when the current project can be closed and no scan
        /// is running.
        /// </summary>
        private void OpenOpenPane(object o, ExecutedRoutedEventArgs e)
        {
            if (ProjectManagerHelper.CanClose() && !IsScanning)
                Click(MenuItemOpenProjects, e);
        }

        private void OpenManagePane(object o, ExecutedRoutedEventArgs e)
        {
            if (ProjectManagerHelper.CanClose() && !IsScanning)
                Click(MenuItemManage, e);
        }

        /// <summary>
        /// Opens the menu with the Open Projects item passed as the selected item, but raises no
        /// Click, so no pane is chosen.
        /// </summary>
        private void OpenFileMenu(object o, RoutedEventArgs e)
        {
            if (ProjectManagerHelper.CanClose())
                OnOpenFileMenu(MenuItemOpenProjects, e);
        }

        /// <summary>
        /// Copies the current region colour into the split button's DataContext, so its bindings
        /// show that colour.
        /// </summary>
        private void ColorPicker_Click(object sender, RoutedEventArgs e)
        {
            if(sender is RibbonSplitButton r)
                r.DataContext = ColorPicker.RegionColor;
        }

        #endregion

        #region Expand/Collapse behavior

        /// <summary>
        /// Expand and collapse act either on the selected nodes (OnExpand, OnCollapse) or on every
        /// child of the master node (OnExpandAll, OnCollapseAll).
        /// </summary>
        private static void ExpandAll(IEnumerable<Node> nodes)
        {
            foreach (Node node in nodes)
                node.ExpandAll();
        }

        private void OnExpand(object sender, RoutedEventArgs e)
        {
            ExpandAll(NodeSelection.Nodes);
        }

        private void OnExpandAll(object sender, RoutedEventArgs e)
        {
            ExpandAll(Node.Master.Children);
        }

        private static void CollapseAll(IEnumerable<Node> nodes)
        {
            foreach (Node node in nodes)
                node.CollapseAll();
        }

        private void OnCollapse(object sender, RoutedEventArgs e)
        {
            CollapseAll(NodeSelection.Nodes);
        }

        private void OnCollapseAll(object sender, RoutedEventArgs e)
        {
            CollapseAll(Node.Master.Children);
        }
        #endregion

        #region Login menu actions behavior

        /// <summary>
        /// Changing user is always allowed, whatever the window state.
        /// </summary>
        private void CanChangeUser(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        /// <summary>
        /// Any answer other than Yes cancels before anything is saved. LoginAsked is set to true
        /// when no user is given; then the confirmation, the project configuration and the user
        /// settings are saved. The process is relaunched from its first module's file with
        /// /restart, and this instance shuts down.
        /// </summary>
        private void Restart(string user = null)
        {
            if (CMessageBox.Show(this, LocalizeDictionary.GetString("RestartNow"), LocalizeDictionary.GetString("Login"),
                    eMessageBoxButton.YesNo, eMessageBoxImage.Question, eMessageBoxResult.None) != eMessageBoxResult.Yes)
                return;
            UserSettings.Current.LoginAsked = user == null;
            SaveConfirm();
            ProjectManagerHelper.SaveConfiguration();
            UserSettings.Save();
            string fileName = System.Diagnostics.Process.GetCurrentProcess().Modules[0].FileName;
            // When that file name ends in vshost.exe, an error message is shown and the method
            // returns after saving but without restarting.
            if (fileName.EndsWith("vshost.exe", StringComparison.InvariantCultureIgnoreCase))
            {
                CMessageBox.Show(this, "Restart doesn't work if the application is launched from Visual Studio",LocalizeDictionary.GetString("Login"), eMessageBoxButton.OK, eMessageBoxImage.Error, eMessageBoxResult.None);
                return;
            }
            System.Diagnostics.Process.Start(fileName, "/restart");

            Application.Current.Shutdown();
        }

        private void OnChangeUser(object sender, ExecutedRoutedEventArgs e)
        {
            Restart();
        }
        #endregion

        #region Help menu - Links

        private void CanShowLinks(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = IsReady();
        }

        /// <summary>
        /// Hands the configured address to the shell, which opens it with the default handler.
        /// </summary>
        private void ShowVideo(object sender, RoutedEventArgs e)
        {
            System.Diagnostics.Process.Start(UserSettings.Current.Video);
        }

        private void ShowSupport(object sender, RoutedEventArgs e)
        {
            System.Diagnostics.Process.Start(UserSettings.Current.Support);
        }

        private void ShowFeedback(object sender, RoutedEventArgs e)
        {
            System.Diagnostics.Process.Start(UserSettings.Current.Support);
        }

        private void ShowRefill(object sender, RoutedEventArgs e)
        {
            System.Diagnostics.Process.Start(UserSettings.Current.Refill);
        }

        /// <summary>
        /// Runs the update check first, then passes the UpdateSettings instance to a modal message
        /// box owned by the main window.
        /// </summary>
        private void ShowUpdate(object sender, RoutedEventArgs e)
        {
            var update = new UpdateSettings();
            update.CheckForUpdate();

            var messageBox = new CMessageBox(eMessageBoxButton.OK, eMessageBoxImage.Update, "", LocalizeDictionary.GetString("Update"),
                eMessageBoxResult.OK, Application.Current.MainWindow, null, null, update, null, false);

            messageBox.ShowDialog();
        }

        private void ShowUpgrade(object sender, RoutedEventArgs e)
        {
            System.Diagnostics.Process.Start(UserSettings.Current.Upgrade);
        }

        #endregion

        #region Validation

        /// <summary>
        /// Reads the port from the project's WebVerifyPort parameter, falling back to 8082 when it
        /// is empty or missing. It then opens a localhost URL that carries the current UI language
        /// code.
        /// </summary>
        private void OnVerify(object sender, RoutedEventArgs e)
        {
            string port = Project.Current.GetParameter("WebVerifyPort");
            if (String.IsNullOrEmpty(port))
                port = "8082";
            System.Diagnostics.Process.Start($"http://localhost:{port}/profile_Verify_FS_1?Lang={UserSettings.Current.Language.Code}");
        }

        /// <summary>
        /// Besides enabling the command, this keeps the skip menu item's check mark in step: it is
        /// checked only when verification is shown and skipping is on.
        /// </summary>
        private void CanVerify(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = ShowVerify && !SkipVerify;
            MenuItemSkipWebVerify.IsChecked = ShowVerify && SkipVerify;
        }

        /// <summary>
        /// Flips the flag and saves the project so the choice persists.
        /// </summary>
        private void OnSwitchSkipVerify(object o, ExecutedRoutedEventArgs e)
        {
            SkipVerify = !SkipVerify;
            SaveProject(Project.Current);
        }

        /// <summary>
        /// Stored in the current project as the parameter "SkipWebVerify"; a missing project, a
        /// missing parameter or any value other than "Yes" reads as false. The setter writes the
        /// same Yes/No into ExportXtractErrors too, but updates only parameters that already exist,
        /// so setting true on a project without SkipWebVerify still reads false.
        /// </summary>
        private bool SkipVerify
        {
            get
            {
                if (Project.Current == null)
                    return false;
                ProjectParameter parameter = Project.Current.Parameters.GetParameter("SkipWebVerify");
                return parameter != null && parameter.Value == "Yes";
            }
            set
            {
                if (Project.Current == null)
                    return;

                ProjectParameter skipParameter = Project.Current.Parameters.GetParameter("SkipWebVerify");
                if (skipParameter != null)
                    skipParameter.Value = value ? "Yes" : "No";
                ProjectParameter errorsParameter = Project.Current.Parameters.GetParameter("ExportXtractErrors");
                if (errorsParameter != null)
                    errorsParameter.Value = value ? "Yes" : "No";

                Project.Current.Parameters.Update();
                OnPropertyChanged("SkipVerify");
            }
        }
        #endregion

        #region Masterdata

        /// <summary>
        /// Launches the executable by bare file name, so it is found through the usual
        /// process-start search, not a full path.
        /// </summary>
        private void OnLaunchMasterData(object sender, RoutedEventArgs e)
        {
            System.Diagnostics.Process.Start("BelviLin.exe");
        }

        #endregion

        #region Destination handler

        private void CanSetDestination(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = IsReady();
        }

        /// <summary>
        /// Works like a radio group: every output menu item is unchecked and the sender is checked.
        /// Each project output type is enabled only if its first destination's DisplayName equals
        /// the item's Tag, ignoring case, so a tag matching no destination disables them all. The
        /// project is then saved and the destination icon updated.
        /// </summary>
        private void Output_Click(object sender, RoutedEventArgs e)
        {
            foreach (Control item in AvailableOutputs)
            {
                ((RibbonMenuItem)item).IsChecked = false;
            }

            ((RibbonMenuItem)sender).IsChecked = true;
            var tag = ((RibbonMenuItem)sender).Tag;
            foreach (var outputType in Project.Current.OutputTypes)
            {
                outputType.IsEnabled = ((string)tag).Equals(outputType.Destinations[0].DisplayName,
                    StringComparison.InvariantCultureIgnoreCase);
            }

            SaveProject(Project.Current);

            var menu = sender as RibbonMenuItem;
            UpdateDestinationIcon(menu);
        }

        /// <summary>
        /// Disabled when the window is not ready or no project is open. Otherwise it needs
        /// SettingsPermission and a first enabled output type whose Index is not 0; if only the
        /// Index 0 output is enabled, the command stays disabled.
        /// </summary>
        private void CanConfigureDestination(object sender, CanExecuteRoutedEventArgs e)
        {
            if (!IsReady() || Project.Current == null)
            {
                e.CanExecute = false;
                return;
            }
            var outputType = Project.Current.OutputTypes.FirstOrDefault(o => o.IsEnabled);
            bool canExecute = outputType != null && outputType.Index != 0;

            e.CanExecute = SettingsPermission && canExecute;
        }

        /// <summary>
        /// Opens a 640 by 540 wizard on the first destination of each enabled output type in turn.
        /// The project is saved after each wizard that returns true; a cancelled or closed wizard
        /// saves nothing.
        /// </summary>
        private void OnConfigureDestination(object sender, ExecutedRoutedEventArgs e)
        {
            foreach (OutputType outputType in Project.Current.OutputTypes)
            {
                if (outputType.IsEnabled)
                {
                    var wizard = new WizardControl(outputType.Destinations[0], false);
                    bool? result = wizard.ShowDialog(640, 540, null);

                    if (result == true)
                        SaveProject(Project.Current);
                }
            }
        }
        #endregion

        #endregion
    }
}
