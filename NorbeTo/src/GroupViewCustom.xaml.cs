/*
 * Edits a group's name, description, icon and permissions in a dialog, restoring on cancel the
 * values captured by the constructor. The select-all and unselect-all commands and the toggle
 * handler flip each GroupPermission's Active flag, refresh the list and, in most cases, push the
 * flags into the group through UpdatePermissions. EndEdit persists through the saveConfig callback
 * and, when the signed-in user belongs to the edited group and its permissions differ from the
 * snapshot, offers to restart the application. GroupNameValidator checks the name's format and its
 * uniqueness among the other groups, using the static currentId set by the constructor to exclude
 * the group being edited.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using RenvaVel;
using IPSxCore;
using SydaDor;
using WPFLocalizeExtension.Engine;

namespace NorbeTo
{
    /// <summary>
    /// Logique d'interaction pour GroupViewCustom.xaml
    /// </summary>
    public partial class GroupViewCustom : EditableControl
    {
        private Action saveConfig;
        /// <summary>
        /// Static, so GroupNameValidator can read it; it holds the Id of the last non-null group
        /// passed to the constructor and keeps that value when a null group is passed.
        /// </summary>
        public static Guid currentId;

        // stock old values
        private string oldName;
        private string oldDescription;
        /// <summary>
        /// Built as a new collection from the group's permissions at construction, so CancelEdit
        /// can restore it and PermissionChanged can compare against it.
        /// </summary>
        private ObservableCollection<Guid> oldPermissions;
        private string oldIconPath;
        /// <summary>
        /// When true, CancelEdit also removes the group from its parent's children, undoing its
        /// creation.
        /// </summary>
        private bool isNew = false;

        public GroupViewCustom(Group group, Action saveConfig, bool isNew)
        {
            // Memorize old values
            if (group != null) { 
                currentId = group.Id;
                oldName = group.Name;
                oldDescription = group.Description;
                oldPermissions = new ObservableCollection<Guid>(group.Permissions);
                oldIconPath = group.IconPath;
            } 
            InitializeComponent();

            // Subscribed before DataContext is assigned, so the icon combo box is synced for the
            // initial group as well as for later changes.
            DataContextChanged += OnDataContextChanged;
            DataContext = group;
            this.isNew = isNew;
            this.saveConfig = saveConfig;
            CommandBindings.Add(new CommandBinding(Commands.SelectAllPermissionsCommand, OnSelectAll, CanSelectAll));
            CommandBindings.Add(new CommandBinding(Commands.UnselectAllPermissionsCommand, OnUnselectAll, CanUnselectAll));
        }

        /// <summary>
        /// Toggles every row: if all are active they are all deactivated, otherwise all are
        /// activated. Example: three rows with two active gives three active. With an empty list
        /// `all` stays true and neither loop runs.
        /// </summary>
        private void Test(object sender, RoutedEventArgs e)
        {
            bool all = true;
            foreach(object o in PermissionList.Items)
                { if (!(o as GroupPermission).Active) all = false; }
            if (all)
            {
                foreach (object o in PermissionList.Items)
                { if ((o as GroupPermission).Active) (o as GroupPermission).Active = false; }
            }
            else
            {
                foreach (object o in PermissionList.Items)
                { if (!(o as GroupPermission).Active) (o as GroupPermission).Active = true; }
            }
            (DataContext as SydaDor.Group).UpdatePermissions(); 
            // Refresh redraws the rows, because the Active flags were changed on the items
            // directly.
            PermissionList.Items.Refresh();
        }

        /// <summary>
        /// Unlike OnUnselectAll, this handler and chkSelect_Checked only change the Active flags
        /// and refresh; they do not call UpdatePermissions on the group.
        /// </summary>
        private void chkSelect_Unchecked(object sender, RoutedEventArgs e)
        {
            // Unselect all items
            foreach (object o in PermissionList.Items)
                { if ((o as GroupPermission).Active) (o as GroupPermission).Active = false; }
            PermissionList.Items.Refresh();
        }

        private void chkSelect_Checked(object sender, RoutedEventArgs e)
        {
            // Select all items
            foreach (object o in PermissionList.Items)
                { if (!(o as GroupPermission).Active) (o as GroupPermission).Active = true; }
            PermissionList.Items.Refresh();
        }

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Selects the combo box item that matches the group's icon, falling back to the first
            // item; a change of selection raises cbIcons_SelectionChanged, which writes the
            // selected icon back to the group.
            var icon = ProjectManagerHelper.GetGroupIcon(this.cbIcons.ItemsSource, this.DataContext as SydaDor.Group);
            if (icon != null) this.cbIcons.SelectedItem = icon;
				else this.cbIcons.SelectedIndex = 0;
        }

        /// <summary>
        /// Both commands can always execute, whatever the current flags are.
        /// </summary>
        private void CanSelectAll(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        private void OnSelectAll(object sender, ExecutedRoutedEventArgs e)
        {
            foreach (object o in PermissionList.Items)
                { if (!(o as GroupPermission).Active) (o as GroupPermission).Active = true; }
            PermissionList.Items.Refresh();
            (DataContext as SydaDor.Group).UpdatePermissions();
        }

        private void CanUnselectAll(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        private void OnUnselectAll(object sender, ExecutedRoutedEventArgs e)
        {
            foreach (object o in PermissionList.Items)
                { if ((o as GroupPermission).Active) (o as GroupPermission).Active = false; }
            PermissionList.Items.Refresh();
			(DataContext as SydaDor.Group).UpdatePermissions();
        }

        /// <summary>
        /// Only clears the highlighted row selection; the Active flags are untouched.
        /// </summary>
        private void PermissionList_LostFocus(object sender, RoutedEventArgs e)
        {
            PermissionList.UnselectAll();
        }

        private void cbIcons_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // This runs on every selection change, including those made by OnDataContextChanged,
            // so the group's icon follows the combo box.
            ProjectManagerHelper.SetGroupIcon(this.cbIcons.SelectedItem as BitmapImage, this.DataContext as SydaDor.Group);
        }

        private void PermissionList_PreviewMouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
        }

        /// <summary>
        /// Recurses through the logical tree, so a validation error on any descendant of obj makes
        /// the whole result false.
        /// </summary>
        private bool IsValid(DependencyObject obj)
        {
            // The dependency object is valid if it has no errors and all
            // of its children (that are dependency objects) are error-free.
            return !System.Windows.Controls.Validation.GetHasError(obj) &&
            System.Linq.Enumerable.All(LogicalTreeHelper.GetChildren(obj).OfType<DependencyObject>(), IsValid);
        }

        /// <summary>
        /// Restores the values captured by the constructor, drops a newly created group from its
        /// parent, and then saves, so the reverted state is what gets persisted.
        /// </summary>
        public override void CancelEdit()
        {
            var group = DataContext as Group;
            // Retablissement des valeurs
            group.Name = oldName;
            group.Description = oldDescription;
            // Assigns the snapshot collection itself back to the group.
            group.Permissions = oldPermissions;
            group.IconPath = oldIconPath;

				// remove created group 
				if (isNew && group.Parent != null)
					group.Parent.Children.Remove(group);

            saveConfig();
        }

        /// <summary>
        /// Returns true if either collection is null, the counts differ, or any old Guid is missing
        /// from current. Example: old {A,B} and current {B,A} gives false, while old {A,B} and
        /// current {B,C} gives true because A is missing.
        /// </summary>
        private bool PermissionChanged(ICollection<Guid> current)
        {
            if (current == null || oldPermissions == null) return true;
            if (oldPermissions.Count != current.Count) return true;
            foreach (var i in oldPermissions)
                if (!current.Contains(i)) return true;
            return false;
        }

        /// <summary>
        /// Saves first, so the configuration is written even when the restart prompt is declined or
        /// skipped.
        /// </summary>
        public override void EndEdit()
        {
            saveConfig();

            Group group = DataContext as Group;

            // Invite de se deconnecter si on change les permisisons d'un groupe auquel l'utilisateur actif appartient
            if (ProjectManager.CurrentUser.Membership != group.Id) return;

            if (PermissionChanged(group.Permissions))
            {
                if ((CMessageBox.Show(Application.Current.MainWindow, LocalizeDictionary.GetString("GroupPermissionChange"), LocalizeDictionary.GetString("Info"), eMessageBoxButton.YesNo, eMessageBoxImage.Question, eMessageBoxResult.Yes)) == eMessageBoxResult.Yes)
                {
                    // The path of the main module of the running process is both checked and used
                    // to start the new instance.
                    var executable = System.Diagnostics.Process.GetCurrentProcess().Modules[0].FileName;
                    // Compares the last 10 characters of the path, the length of "vshost.exe", and
                    // refuses the restart with a message when they match.
                    if (executable.Substring(executable.Length - 10).CompareTo("vshost.exe") == 0)
                    {
                        CMessageBox.Show(Application.Current.MainWindow, "Restart doesn't work if the application is launched from Visual Studio", LocalizeDictionary.GetString("Info"), eMessageBoxButton.OK, eMessageBoxImage.Error, eMessageBoxResult.OK);
                    }
                    else
                    {
                        // Configuration and user settings are saved before a new instance is
                        // started with "/restart" and the current one shuts down.
                        ProjectManagerHelper.SaveConfiguration();
                        UserSettings.Save();
                        System.Diagnostics.Process.Start(executable, "/restart");
                        Application.Current.Shutdown();
                    }

                }
            }
        }

        public override bool CanAccept()
        {
            // Only NameBox and its logical children are validated, so an invalid name blocks
            // accepting the dialog.
            return IsValid(NameBox);
        }

        public static bool ShowDialog(Group group, bool isNew)
        {
            // ProjectManagerHelper.SaveConfiguration becomes the saveConfig callback that EndEdit
            // and CancelEdit call.
            var dlg = new ContentDialog(new GroupViewCustom(group, ProjectManagerHelper.SaveConfiguration, isNew), LocalizeDictionary.GetString("Group"), ScrollBarVisibility.Disabled, ScrollBarVisibility.Disabled, true, true, true)
            {
                Owner = Application.Current.MainWindow,
                Width = 700,
                Height = 400,
                MinHeight = 400,
                MinWidth = 700,
                ResizeMode = ResizeMode.NoResize
            };
            return dlg.ShowDialog() == true;
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // For the supervisors group the name, the description, the permission rows and
            // btnCheck are made read-only or disabled.
            if ((DataContext as Group).IsSupervisors)
            {
                NameBox.IsReadOnly = true;
                DescriptionBox.IsReadOnly = true;
                foreach (var obj in PermissionList.Items)
                {
                    // ContainerFromItem yields null for rows with no generated container, and
                    // those rows are skipped and stay enabled.
                    ListViewItem item = PermissionList.ItemContainerGenerator.ContainerFromItem(obj) as ListViewItem;
                    if (item != null)
                        item.IsEnabled = false;
                }
                btnCheck.IsEnabled = false;
            }
        }
    }


    /// <summary>
    /// Permet de valider le nom du groupe lors de la saisie
    /// </summary>
    public class GroupNameValidator : ValidationRule
    {
        /// <summary>
        /// Rejects null or empty names, a leading or trailing space, and any character outside
        /// digits, ASCII letters, space, parentheses, underscore and hyphen. Example: "Team (A)-1"
        /// passes the format check, while " Team" and "Équipe" fail it.
        /// </summary>
        public override ValidationResult Validate(object value, System.Globalization.CultureInfo cultureInfo)
        {
            string pattern = "^[0-9A-Za-z ()_-]+$";

            var name = (string)value;

            if (string.IsNullOrEmpty(name))
            {
                return new ValidationResult(false, "Group name cannot be empty");
            }

            var begin = Convert.ToChar(name.Substring(0, 1));
            var end = Convert.ToChar(name.Substring(name.Length-1, 1));
            if (begin == ' ' || end == ' ' || !System.Text.RegularExpressions.Regex.IsMatch(name, pattern))
                 return new ValidationResult(false, "First caracter must be a letter");

            // Compares DisplayName with the value and ignores the group whose Id is currentId, so
            // keeping a group's own name passes while taking another group's name fails.
            if (ManagedProjectServiceFacade.ProjectManagerService.CurrentConfiguration.Groups.Count(x => x.DisplayName == (value as string) && x.Id != GroupViewCustom.currentId) > 0)
                return new ValidationResult(false, "Group name must be unique");

            return new ValidationResult(true, null);
        }
    }
}
