/*
 * Lists project templates, lets the user pick one and create a project from it, and sorts the list
 * when a column header is clicked. The control is its own data context, so the XAML binds to
 * ProjectTemplates and SelectedTemplate. Creating and refreshing are left to the host through the
 * OnCreateFrom, OnCreate and OnRefresh callbacks. A double-click and the CreateProject command
 * take the same path into templateItem_MouseDoubleClick. Header clicks cycle a column through
 * ascending, descending and unsorted, and OnColumnHeaderClick, Sort and SortBy share sortDirection
 * and lastHeaderClicked to do this.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.ServiceProcess;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using RenvaVel;
using IPSxCore;
using SydaDor;
using WPFLocalizeExtension.Engine;

namespace NorbeTo
{
    /// <summary>
    /// Interaktionslogik für ProjectTemplatesControl.xaml
    /// </summary>
    public partial class ProjectTemplatesControl : UserControl
    {
        #region Delegates

        /// <summary>
        /// Host callback used when no OnCreateFrom is set; it returns the new project's path, and
        /// null or empty means nothing was created.
        /// </summary>
        public delegate string Create();

        public Create OnCreate { get; set; }

        /// <summary>
        /// Host callback that receives the full path of the chosen template folder and returns the
        /// new project's path, or null or empty when nothing was created.
        /// </summary>
        public delegate string CreateFrom(string template);

        /// <summary>
        /// templateItem_MouseDoubleClick tests this field directly to choose between OnCreateFrom
        /// and OnCreate.
        /// </summary>
        private CreateFrom onCreateFrom;

        public CreateFrom OnCreateFrom
        {
            get { return this.onCreateFrom; }
            set { this.onCreateFrom = value; }
        }

        /// <summary>
        /// Called by UserControl_IsVisibleChanged with no null check, so it has to be assigned
        /// before the control's visibility changes.
        /// </summary>
        public delegate void Refresh();

        public Refresh OnRefresh { get; set; }

        #endregion

        #region Enums

        /// <summary>
        /// Each click on the same header moves one step: None to Ascending, Ascending to
        /// Descending, Descending back to None.
        /// </summary>
        private enum SortDirection
        {
            None,

            Ascending,

            Descending
        }

        #endregion

        #region Properties

        public static readonly DependencyProperty ProjectTemplatesProperty = DependencyProperty.Register("ProjectTemplates", typeof(IEnumerable<ManagedProjectTO>), typeof(ProjectTemplatesControl));

        public static readonly DependencyProperty SelectedTemplateProperty = DependencyProperty.Register("SelectedTemplate", typeof(ManagedProjectTO), typeof(ProjectTemplatesControl));

        public IEnumerable<ManagedProjectTO> ProjectTemplates
        {
            get { return (IEnumerable<ManagedProjectTO>)GetValue(ProjectTemplatesProperty); }
            set { SetValue(ProjectTemplatesProperty, value); }
        }

        /// <summary>
        /// Only cleared within this class, never set to an item, so a non-null value can only
        /// arrive through the dependency property, for example from a XAML binding.
        /// </summary>
        private ManagedProjectTO SelectedTemplate
        {
            get { return (ManagedProjectTO)GetValue(SelectedTemplateProperty); }
            set { SetValue(SelectedTemplateProperty, value); }
        }

        public static Action<string> OpeningCallback { get; set; }

        #endregion

        #region Fields

        private string sortProperty;

        /// <summary>
        /// The direction last applied. OnColumnHeaderClick works out the next step from it, so it
        /// is shared across all columns.
        /// </summary>
        private SortDirection sortDirection;

        private GridViewColumnHeader lastHeaderClicked;

        #endregion

        #region Constructor

        public ProjectTemplatesControl()
        {
            // The data context is set before InitializeComponent so that XAML bindings resolve
            // against this control's own properties from the start.
            this.DataContext = this;
            InitializeComponent();
            // The CreateProject command runs the same creation path as a double-click and is
            // enabled only while CanCreateProject sees a selected template.
            CommandBindings.Add(
                new CommandBinding(
                    Commands.CreateProject.Command,
                    (o, e) => OnCreateProject(o, e),
                    CanCreateProject));
        }

        #endregion

        #region Events

        /// <summary>
        /// Builds the path DataDir/Templates/&lt;template name&gt; and passes it to the create
        /// callback. It expects SelectedTemplate to be set. The achievement is recorded only when a
        /// non-empty project path comes back.
        /// </summary>
        private void templateItem_MouseDoubleClick(object sender, RoutedEventArgs e)
        {
            string projectpath = null;
            string template = System.IO.Path.Combine(SystemVariables.GetDataDir(), "Templates", SelectedTemplate.Name);
            if (onCreateFrom != null)
                projectpath = OnCreateFrom(template);
            else
                projectpath = OnCreate();
            if (String.IsNullOrEmpty(projectpath))
                return;
            UserSettings.Current.Achieve("AchievementFirstProject");
        }

        /// <summary>
        /// Drives the enabled state of CreateProject. The state turns false whenever the selection
        /// change handler clears SelectedTemplate.
        /// </summary>
        private void CanCreateProject(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = SelectedTemplate != null;
        }

        private void OnCreateProject(object sender, RoutedEventArgs e)
        {
            if (SelectedTemplate != null)
                templateItem_MouseDoubleClick(sender, e);
        }

        private void UserControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            OnRefresh();
        }

        private void SwitchViewButton_Click(object sender, RoutedEventArgs e)
        {
            // Toggles between the two view names. Any value other than "iconview", including null,
            // becomes "iconview".
            UserSettings.Current.ProjectsView = UserSettings.Current.ProjectsView == "iconview" ? "detailsview" : "iconview";
            CreateButton.Focus();
        }

        /// <summary>
        /// A plain single click clears the selection before the list handles it, so clicking empty
        /// space deselects. Double-clicks and Shift or Ctrl clicks are left alone, so double-click
        /// creation and multi-selection keep working.
        /// </summary>
        private void TemplatesBox_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ClickCount == 2 || Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift) || Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
            {
                return;
            }
            // If no ScrollViewer is found, the bounds check is skipped and the selection is
            // cleared anyway.
            var scrollViewer = Utilities.FindVisualChild<ScrollViewer>(this.TemplatesList);

            if (scrollViewer != null)
            {
                var hitTest = Mouse.GetPosition(scrollViewer);

                // Clicks outside the viewport land on the scrollbars and must not clear the
                // selection. For example, with ViewportWidth 300 a click at X = 310 returns early.
                if (hitTest.Y > scrollViewer.ViewportHeight || hitTest.X > scrollViewer.ViewportWidth)
                {
                    return;
                }
            }

            this.TemplatesList.SelectedItem = null;
        }

        private void TemplatesList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // A selection change event that adds nothing and removes nothing forces the list
            // selection to null.
            if (e.AddedItems.Count == 0 && e.RemovedItems.Count == 0)
            {
                this.TemplatesList.SelectedItem = null;
            }

            // With zero items or two or more items selected, SelectedTemplate is cleared, which
            // also disables CreateProject.
            if (this.TemplatesList.SelectedItems.Count != 1)
            {
                this.SelectedTemplate = null;
            }
        }

        private void OnColumnHeaderClick(object sender, RoutedEventArgs e)
        {
            GridViewColumnHeader gridViewColumnHeader = e.OriginalSource as GridViewColumnHeader;
            if ((gridViewColumnHeader == null) || gridViewColumnHeader.Role == GridViewColumnHeaderRole.Padding)
            {
                return;
            }
            SortDirection direction = SortDirection.None;
            // The previously sorted column is reset first. Its SortBy call also sets sortDirection
            // to None, so a newly clicked column always starts at Ascending. For example, Name is
            // Descending and then Size is clicked: Name is reset and Size becomes Ascending.
            if (lastHeaderClicked != null && gridViewColumnHeader != lastHeaderClicked)
            {
                Sort(lastHeaderClicked, SortDirection.None);
            }
            if(sortDirection == SortDirection.None)
            {
                direction = SortDirection.Ascending;
            }
            else if (sortDirection == SortDirection.Ascending)
            {
                direction = SortDirection.Descending;
            }
            else
            {
                direction = SortDirection.None;
            }

            Sort(gridViewColumnHeader, direction);
        }

        /// <summary>
        /// Takes the sort key from the column's DisplayMemberBinding path, or from the header text
        /// when there is no binding, applies it, then swaps in the matching arrow header template
        /// from Resources.
        /// </summary>
        private void Sort(GridViewColumnHeader columnHeader, SortDirection direction)
        {
            string columnName = String.Empty;
            BindingBase columnBinding = columnHeader.Column.DisplayMemberBinding;
            if (columnBinding != null)
            {
                // This assumes the DisplayMemberBinding is a Binding, because the cast throws for
                // other BindingBase types.
                columnName = ((Binding)columnBinding).Path.Path;
            }
            else
            {
                // A header that is not a string gives null here, and SortBy then only clears the
                // sort.
                columnName = columnHeader.Column.Header as string;
            }

            SortBy(columnName, direction);

            if (direction == SortDirection.Ascending)
            {
                columnHeader.Column.HeaderTemplate = Resources["HeaderTemplateArrowUp"] as DataTemplate;
            }
            else if (direction == SortDirection.Descending)
            {
                columnHeader.Column.HeaderTemplate = Resources["HeaderTemplateArrowDown"] as DataTemplate;
            }
            else
            {
                columnHeader.Column.HeaderTemplate = null;
            }

            // The header is recorded even when the direction is None, so the next click on another
            // column resets this one again.
            lastHeaderClicked = columnHeader;
        }

        private void SortBy(string property, SortDirection direction)
        {
            ICollectionView dataView = CollectionViewSource.GetDefaultView(this.TemplatesList.ItemsSource);
            sortProperty = property;
            sortDirection = direction;

            // This is only a default. When the direction is None, no sort description is added at
            // all.
            ListSortDirection sortdirection = ListSortDirection.Ascending;

            if (sortDirection == SortDirection.Ascending)
            {
                sortdirection = ListSortDirection.Ascending;
            }
            else if (sortDirection == SortDirection.Descending)
            {
                sortdirection = ListSortDirection.Descending;
            }

            // Clearing first keeps at most one sort description active at any time.
            TemplatesList.Items.SortDescriptions.Clear();
            if (sortDirection != SortDirection.None && !string.IsNullOrEmpty(property))
            {
                TemplatesList.Items.SortDescriptions.Add(new SortDescription(property, sortdirection));
            }
        }
        #endregion
    }
}
