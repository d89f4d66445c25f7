/*
 * Lists the current configuration's groups, with commands and handlers to create, edit, copy,
 * paste and delete them, header-click sorting and column widths kept in user settings. The
 * constructor binds the list to the configuration's group collection, hides the button grid on a
 * server, registers the four command bindings and restores saved widths. Selection is mirrored
 * into the static SelectedGroup, which copy uses, while edit and delete read
 * GroupList.SelectedItem directly. Copy puts only the group's Guid on the clipboard, and paste
 * looks that Guid up and clones the group it finds. Sort state is carried between clicks in
 * sortDirection and lastHeaderClicked.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using RenvaVel;
using IPSxCore;
using SydaDor;
using WPFLocalizeExtension.Engine;

namespace NorbeTo
{
    public partial class GroupsOverView
    {
        /// <summary>
        /// Static, so it is shared by all instances and reset by each constructor. It keeps the
        /// last non-null selection, because the selection handler ignores a cleared selection.
        /// </summary>
        public static SydaDor.Group SelectedGroup;
        /// <summary>
        /// A single direction for the whole view rather than one per column. OnColumnHeaderClick
        /// cycles it from one value to the next.
        /// </summary>
        private SortDirection sortDirection = SortDirection.None;
        private GridViewColumnHeader lastHeaderClicked;

        public GroupsOverView()
        {
            InitializeComponent();
            SelectedGroup = null;
            DataContext = ManagedProjectServiceFacade.ProjectManagerService.CurrentConfiguration.Groups;
            if (SystemVariables.IsServer)
            {
                GridButtons.Visibility = Visibility.Collapsed;
            }

            CommandBindings.Add(new CommandBinding(Commands.Delete.Command, OnDelete, CanDelete));
            CommandBindings.Add(new CommandBinding(Commands.Edit.Command, OnEdit, CanEdit));
            CommandBindings.Add(new CommandBinding(Commands.Copy.Command, OnCopy, CanCopy));
            CommandBindings.Add(new CommandBinding(Commands.Paste.Command, OnPaste, CanPaste));

            // Makes WPF re-run the CanExecute handlers now that the bindings exist, so
            // command-bound controls show the right enabled state at once.
            CommandManager.InvalidateRequerySuggested();

            GridView view = this.GroupList.View as GridView;
            if (view == null)
            {
                return;
            }
            // A stored value of -1 or less means no saved width, and the column keeps its XAML
            // width. The view must have at least three columns, or this indexing throws.
            if (IPSxCore.UserSettings.Current.GroupsColumn0 > -1)
            {
                view.Columns[0].Width = IPSxCore.UserSettings.Current.GroupsColumn0;
            }
            if (IPSxCore.UserSettings.Current.GroupsColumn1 > -1)
            {
                view.Columns[1].Width = IPSxCore.UserSettings.Current.GroupsColumn1;
            }
            if (IPSxCore.UserSettings.Current.GroupsColumn2 > -1)
            {
                view.Columns[2].Width = IPSxCore.UserSettings.Current.GroupsColumn2;
            }

            // A header that is not a GridViewColumnHeader becomes null here and is skipped, so
            // that column's width is never saved.
            ListenToSizeChanged(view.Columns[0].Header as GridViewColumnHeader);
            ListenToSizeChanged(view.Columns[1].Header as GridViewColumnHeader);
            ListenToSizeChanged(view.Columns[2].Header as GridViewColumnHeader);
        }

        private void ListenToSizeChanged(FrameworkElement header)
        {
            if (header == null)
            {
                return;
            }
            header.SizeChanged += OnSizeChanged;
        }

        void ContextMenu_Opened(object sender, RoutedEventArgs e)
        {
            BringIntoView();
            // Sets the menu item's enabled state when the menu opens.
            itCopy.IsEnabled = CanCopy();
        }

        private static string ClipboardName
        {
            // Using a different clipboard format name on server and client means a group copied in
            // one is not found by CanPaste or OnPaste in the other.
            get { return SystemVariables.IsServer ? "MiviRiaSvrGroupCopy" : "MiviRiaGroupCopy"; }
        }

        private static void CanPaste(object sender, CanExecuteRoutedEventArgs e)
        {
            object data = Clipboard.GetData(ClipboardName);
            // Paste is enabled only while the copied Guid still matches a group in the
            // configuration. A group deleted after copying disables it.
            e.CanExecute = data != null && ProjectManagerHelper.FindGroup((Guid)data) != null;
        }

        private static void OnPaste(object sender, ExecutedRoutedEventArgs e)
        {
            object data = Clipboard.GetData(ClipboardName);
            if (data == null)
            {
                return;
            }

            // Works from the group as it is now, because only its Guid was put on the clipboard.
            Group group = ProjectManagerHelper.FindGroup((Guid)data).Clone() as Group;
            if (group == null)
            {
                return;
            }

            // The clone gets a fresh Id so it does not share the source's Id, which FindGroup and
            // the membership check in CanDelete compare against.
            group.Id = Guid.NewGuid();

            group.Parent = ProjectManagerHelper.Configuration.Groups;
            // Sets Parent to the configuration's group collection, then passes the source group's
            // name to GenerateName.
            group.GenerateName(group.Name);
        }

        private void Copy()
        {
            if (SelectedGroup == null)
            {
                return;
            }
            Clipboard.SetData(ClipboardName, SelectedGroup.Id);
        }

        /// <summary>
        /// The bool form serves the context menu. The overload below wraps it for the Copy
        /// command's CanExecute.
        /// </summary>
        private static bool CanCopy()
        {
            return (SelectedGroup != null);
        }

        private static void CanCopy(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = CanCopy();
        }

        private void OnCopy(object sender, ExecutedRoutedEventArgs e)
        {
            Copy();
        }

        private void itCopy_Click(object sender, RoutedEventArgs e)
        {
            Copy();
        }

        private void GroupList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (GroupList.SelectedItem != null)
            {
                SelectedGroup = (GroupList.SelectedItem as Group);
            }
        }

        private void CanDelete(object sender, CanExecuteRoutedEventArgs e)
        {
            Group group = GroupList.SelectedItem as Group;
            // Disabled for the supervisors group and for the group whose Id equals the current
            // user's Membership. This blocks users from deleting the group they belong to.
            e.CanExecute = group != null && !group.IsSupervisors && (ProjectManager.CurrentUser.Membership != group.Id);
        }

        private void OnDelete(object sender, ExecutedRoutedEventArgs e)
        {
            DeleteGroup();
        }

        private void CanEdit(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = GroupList.SelectedItem != null;
        }

        private void OnEdit(object sender, ExecutedRoutedEventArgs e)
        {
            EditGroup();
        }

        private void GroupList_PreviewMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // With nothing selected, EditGroup returns without opening anything.
            EditGroup();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // The new group starts with an empty id collection. It must be selected before
            // EditGroup runs, because EditGroup reads GroupList.SelectedItem. Authorized groups
            // are reset and the configuration is saved only after EditGroup returns.
            Group group = ProjectManagerHelper.Configuration.AddGroup(null, LocalizeDictionary.GetString("GroupDescription"), new ObservableCollection<Guid>());
            GroupList.SelectedItem = group;
            EditGroup(true);
            ProjectManagerHelper.Configuration.ResetAuthorizeGroups();
            ProjectManagerHelper.SaveConfiguration();
        }

        void GroupList_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key != Key.Delete)
            {
                return;
            }
            // The Delete key is marked handled even when nothing is selected. For the supervisors
            // group the user gets an info message instead of a delete. The own-membership case is
            // refused silently by DeleteGroup.
            e.Handled = true;
            Group group = GroupList.SelectedItem as Group;
            if (group == null)
            {
                return;
            }
            if (group.IsSupervisors)
            {
                CMessageBox.Show(LocalizeDictionary.GetString("SupervisorReadOnlyMessage"), LocalizeDictionary.GetString("Info"), eMessageBoxButton.OK, eMessageBoxImage.Asterisk);
            }
            else
            {
                DeleteGroup();
            }
        }

        private void EditGroup(bool isNew = false)
        {
            Group group = GroupList.SelectedItem as Group;
            if (group == null)
            {
                return;
            }
            GroupViewCustom.ShowDialog(group, isNew);
        }

        
        /// <summary>
        /// Repeats the CanDelete guards because the Delete key handler reaches it without going
        /// through the command. It asks for confirmation, removes the group from the configuration,
        /// accepts the hosting ContentDialog if there is one, saves the configuration and clears
        /// SelectedGroup.
        /// </summary>
        private void DeleteGroup()
        {
            Group group = GroupList.SelectedItem as Group;
            if (group == null || group.IsSupervisors || ProjectManager.CurrentUser.Membership == group.Id)
            {
                return;
            }

            // A null Members collection counts as 0 members and gets the plain confirmation. For
            // example, a group with 3 members gets the second prompt, with 3 formatted into the
            // GroupContainsUsersError text.
            int groupMemberCount = group.Members != null ? group.Members.Count() : 0;

            if (groupMemberCount == 0)
            {
                if (CMessageBox.Show(LocalizeDictionary.GetString("Delete") + " " + group.DisplayName + "?", LocalizeDictionary.GetString("ConfirmDeleteTitle"), eMessageBoxButton.YesNo, eMessageBoxImage.Question, eMessageBoxResult.None) != eMessageBoxResult.Yes)
                {
                    return;
                }
            }
            else
            {
                if (CMessageBox.Show(LocalizeDictionary.GetString("Delete") + " " + group.DisplayName + " ?\n" + String.Format(LocalizeDictionary.GetString("GroupContainsUsersError"), groupMemberCount) + "", LocalizeDictionary.GetString("ConfirmDeleteTitle"), eMessageBoxButton.YesNo, eMessageBoxImage.Question, eMessageBoxResult.None) != eMessageBoxResult.Yes)
                {
                    return;
                }
            }

            ManagedProjectServiceFacade.ProjectManagerService.CurrentConfiguration.Groups.Remove(group);

            // Looks up the visual tree for a ContentDialog hosting this view. When the view is not
            // hosted in one, this is null and the accept step is skipped.
            ContentDialog dialog = RenvaVel.Helper.FindAncestor<ContentDialog>(this);
            if (dialog != null)
            {
                dialog.Accept();
            }
            ProjectManagerHelper.SaveConfiguration();
            SelectedGroup = null;
        }

        /// <summary>
        /// Static because it reads only the header it receives. The padding header, which fills the
        /// space to the right of the last column, is ignored. Widths are matched to their setting
        /// by the header Names col0 to col2.
        /// </summary>
        static void OnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            GridViewColumnHeader header = e.OriginalSource as GridViewColumnHeader;
            if (header == null || header.Role == GridViewColumnHeaderRole.Padding)
                return;
            if (header.Name == "col0")
            {
                IPSxCore.UserSettings.Current.GroupsColumn0 = e.NewSize.Width;
            }
            if (header.Name == "col1")
            {
                IPSxCore.UserSettings.Current.GroupsColumn1 = e.NewSize.Width;
            }
            if (header.Name == "col2")
            {
                IPSxCore.UserSettings.Current.GroupsColumn2 = e.NewSize.Width;
            }
        }

        void OnColumnHeaderClick(object sender, RoutedEventArgs e)
        {
            GridViewColumnHeader columnHeader = e.OriginalSource as GridViewColumnHeader;

            if (columnHeader == null || columnHeader.Role == GridViewColumnHeaderRole.Padding)
                return;

            // Before a different column is sorted, the previous column is sorted with None, which
            // hides its arrows and resets the shared sortDirection. For example, after A is sorted
            // ascending, clicking B resets A and then sorts B ascending instead of descending.
            if (this.lastHeaderClicked != null)
                if (columnHeader != this.lastHeaderClicked)
                    this.Sort(this.lastHeaderClicked, SortDirection.None);

            SortDirection direction;
            // The cycle on repeated clicks of one header is None, then Ascending, then Descending,
            // then back to None.
            if (this.sortDirection == SortDirection.None)
                direction = SortDirection.Ascending;
            else
                if (this.sortDirection == SortDirection.Ascending)
                    direction = SortDirection.Descending;
                else
                    direction = SortDirection.None;

            this.Sort(columnHeader, direction);
        }

    
        void Sort(GridViewColumnHeader columnHeader, SortDirection direction)
        {
            string sortBy;
            // The sort property comes from the column's binding path first, then from a header
            // that is plain text. The col0 to col2 names are the fallback, so a templated col1
            // with no binding sorts by "Members.Count".
            var columnAsBinding = columnHeader.Column.DisplayMemberBinding;
            if (columnAsBinding != null)
            {
                sortBy = ((Binding)columnAsBinding).Path.Path;
            }
            else
            {
                sortBy = columnHeader.Column.Header as string;
            }

            if (sortBy == null)
            {
                if (columnHeader.Name == "col0")
                    sortBy = "DisplayName";
                else
                    if (columnHeader.Name == "col1")
                        sortBy = "Members.Count";
                    else
                        if (columnHeader.Name == "col2")
                            sortBy = "Description";
            }
            this.SortBy(sortBy, direction);

            // A column without a header template returns here before lastHeaderClicked is updated,
            // so it is never reset on a later click.
            if (columnHeader.Column.HeaderTemplate == null)
                return;

            // FindName needs the element the template was applied to, so the header's
            // ContentPresenter is looked up first.
            ContentPresenter cps = FindVisualChild<ContentPresenter>(columnHeader);
            Path arrowUp = (Path)columnHeader.Column.HeaderTemplate.FindName("ArrowUp", cps);
            Path arrowDown = (Path)columnHeader.Column.HeaderTemplate.FindName("ArrowDown", cps);

            bool isAscending = (direction == SortDirection.Ascending);
            // ArrowUp shows for descending order and ArrowDown for ascending order. None hides
            // both arrows.
            arrowUp.Visibility = (direction == SortDirection.Descending) ? Visibility.Visible : Visibility.Hidden;
            arrowDown.Visibility = isAscending ? Visibility.Visible : Visibility.Hidden;

            this.lastHeaderClicked = columnHeader;
        }

        enum SortDirection { None, Ascending, Descending }

        /// <summary>
        /// Stores the direction for the next header click, then replaces every existing sort, so at
        /// most one column is sorted at a time. With None or an empty property the list stays
        /// unsorted. The Ascending default below is then never used.
        /// </summary>
        void SortBy(string property, SortDirection direction)
        {
            this.sortDirection = direction;

            ListSortDirection sortDirection = ListSortDirection.Ascending;

            if (this.sortDirection == SortDirection.Ascending)
                sortDirection = ListSortDirection.Ascending;
            else
                if (this.sortDirection == SortDirection.Descending)
                    sortDirection = ListSortDirection.Descending;

            this.GroupList.Items.SortDescriptions.Clear();

            if (this.sortDirection != SortDirection.None)
                if (!string.IsNullOrEmpty(property))
                    this.GroupList.Items.SortDescriptions.Add(new SortDescription(property, sortDirection));
        }

        /// <summary>
        /// Depth-first search that returns the first child of the requested type, checking each
        /// child before descending into it. Returns null when there is no match.
        /// </summary>
        childItem FindVisualChild<childItem>(DependencyObject obj) where childItem : DependencyObject
        {
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(obj); i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(obj, i);
                if (child is childItem)
                    return (childItem)child;
                else
                {
                    childItem childOfChild = FindVisualChild<childItem>(child);
                    if (childOfChild != null)
                        return childOfChild;
                }
            }
            return null;
        }
    }
}
