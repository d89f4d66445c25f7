/*
 * Shows the managed projects in a sortable list and publishes the current selection through the
 * static SelectedProject for other code. A double-click opens a fixed-size modal dialog that hosts
 * ProjectViewCustom for the selected project. The Delete command is gated and carried out by
 * ProjectManagerHelper, and this list only requires exactly one selected row. Header clicks cycle
 * a column through ascending, descending and unsorted, and show this by toggling arrow shapes
 * inside the header template. Whenever the bound data refreshes, BatchList_TargetUpdated resets
 * every column's filter button and sort state.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using RenvaVel;
using IPSxCore;
using SydaDor;
using WPFLocalizeExtension.Engine;

namespace NorbeTo
{
    /// <summary>
    /// UserControl for the ManagedServices
    /// </summary>
    public partial class ProjectsOverView : UserControl
    {
        #region Public
        /// <summary>
        /// The selcted Project in the Projectsoverview
        /// </summary>
        public static ManagedProject                SelectedProject;
        #endregion

        #region Private
        /// <summary>
        /// States of the columnheaders
        /// </summary>
        private enum SortDirection  : int   {
                                                /// <summary>
                                                /// Header clicks step None, then Ascending, then
                                                /// Descending, then back to None.
                                                /// </summary>
                                                None,
                                                Ascending,
                                                Descending
                                            }

        /// <summary>
        /// Current sorted Columns
        /// </summary>
        private string                      sortProperty;
        /// <summary>
        /// Current Sort Direction
        /// </summary>
        private SortDirection               sortDirection;
        /// <summary>
        /// last klicked header
        /// </summary>
        private GridViewColumnHeader        lastHeaderClicked;
        #endregion

        /// <summary>
        /// default ctor
        /// </summary>
        public ProjectsOverView()
        {
            // SelectedProject is static, so creating any instance clears the selection that all
            // instances share. The Delete command is then bound to this control.
            InitializeComponent();

            //Standard SelectProject
            SelectedProject = null;

            //add command to the overview
            this.CommandBindings.Add (  new CommandBinding (    Commands.Delete.Command,
                                                                OnDeleteProject,
                                                                CanDeleteProject        ) );

        }

        #region Commandbinding methods
            /// <summary>
            /// Returns the state of the ProjectManager for canDelete
            /// </summary>
            /// <param name="sender">Commandbinding</param>
            /// <param name="e">CanExecute flag</param>
            private void CanDeleteProject(object sender, CanExecuteRoutedEventArgs e)
            {
                // Whether deletion is possible is decided entirely by ProjectManagerHelper, not by
                // this list's selection.
                e.CanExecute = ProjectManagerHelper.CanDeleteElement();
            }

            /// <summary>
            /// Deletes the project
            /// </summary>
            /// <param name="sender">Commandbinding</param>
            /// <param name="e">Executed flag</param>
            private void OnDeleteProject(object sender, ExecutedRoutedEventArgs e)
            {
                // DeleteElement receives no item. This handler only ensures that exactly one row
                // is selected before calling it.
                if (ProjectList.SelectedItems.Count == 1)
                {
                    ProjectManagerHelper.DeleteElement();
                }
            }
        #endregion

        /// <summary>
        /// Preview double click event for going into the  ManagedProjectview
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ProjectList_PreviewMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (ProjectList.SelectedItem != null)
            {
                // The "as" cast gives null for any item that is not a ManagedProject, and then no
                // dialog opens.
                SelectedProject = ProjectList.SelectedItem as ManagedProject;
                if (SelectedProject != null)
                {
                    // ShowDialog blocks until the editor closes. The dialog is owned by the main
                    // window and fixed at 550 by 380 pixels.
                    new ContentDialog(new ProjectViewCustom(SelectedProject), SelectedProject.DisplayName, ScrollBarVisibility.Disabled, ScrollBarVisibility.Disabled, false, true, false, false, null, true)
                    {
                        Owner = Application.Current.MainWindow,
                        Width = 550,
                        Height = 380,
                        ResizeMode = ResizeMode.NoResize
                    }.ShowDialog();
                }
            }
        }

        #region Listview Sorting

        /// <summary>
        /// Clickevent of the columnheader
        /// </summary>
        /// <param name="sender">Listview</param>
        /// <param name="e">Click event</param>
        private void OnColumnHeaderClick(object sender, RoutedEventArgs e)
        {
            // Clicks on padding headers or on elements that are not headers are ignored.
            GridViewColumnHeader    gridViewColumnHeader = e.OriginalSource as GridViewColumnHeader;
                                    
            if ((gridViewColumnHeader == null) || gridViewColumnHeader.Role == GridViewColumnHeaderRole.Padding)
            {
                return;
            }

            SortDirection direction = SortDirection.None;
            // Resetting the previous column also sets sortDirection to None, so a newly clicked
            // column starts at Ascending.
            if (lastHeaderClicked != null && gridViewColumnHeader != lastHeaderClicked)
            {
                Sort(lastHeaderClicked, SortDirection.None);
            }
            
            // For example, after Ascending on the same column the next click gives Descending, and
            // the click after that gives None.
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
        /// sorts the listview via a columnheader and direction
        /// </summary>
        /// <param name="columnHeader"></param>
        /// <param name="direction"></param>
        private void Sort(GridViewColumnHeader columnHeader, SortDirection direction)
        {
            // The sort key comes from the DisplayMemberBinding path, or from the header text when
            // there is no binding.
            string columnName = String.Empty;
            BindingBase columnBinding = columnHeader.Column.DisplayMemberBinding;
            if (columnBinding != null)
            {
                columnName = ((Binding)columnBinding).Path.Path;
            }
            else
            {
                columnName = columnHeader.Column.Header as string;
            }

            // When there is no binding and the header is not a string, the sort falls back to the
            // Name property. For example, a header holding a control sorts by Name.
            if(columnName == null)
            {
                columnName = "Name";
            }
            SortBy(columnName, direction);

            // Arrows are updated only for headers that have a template. lastHeaderClicked is also
            // set only here, so a column without a template is never reset by the next click
            // elsewhere.
            if (columnHeader.Column.HeaderTemplate != null)
            {
              // FindName needs the ContentPresenter the template was applied to. If that presenter
              // is not found, both arrows stay null and nothing is toggled.
              ContentPresenter contentPresenter     = Utilities.FindVisualChild<ContentPresenter>(columnHeader); 
              Path             arrowUp              = contentPresenter != null ? (Path)columnHeader.Column.HeaderTemplate.FindName( "ArrowUp" , contentPresenter ) : null;
              Path             arrowDown            = contentPresenter != null ? (Path)columnHeader.Column.HeaderTemplate.FindName( "ArrowDown" , contentPresenter ) : null;
              

              if (arrowUp == null || arrowDown == null)
              {
                  // The header has no arrows to update.
              }
              else if (direction == SortDirection.Ascending)
              {
                  // Ascending shows the shape named ArrowDown, and Descending shows the shape
                  // named ArrowUp.
                  arrowUp.Visibility                = Visibility.Hidden;
                  arrowDown.Visibility              = Visibility.Visible;
              }
              else if (direction == SortDirection.Descending)
              {
                  arrowDown.Visibility              = Visibility.Hidden;
                  arrowUp.Visibility                = Visibility.Visible;
              }
              else
              {
                  // None hides both arrows.
                  arrowDown.Visibility              = Visibility.Hidden;
                  arrowUp.Visibility                = Visibility.Hidden;
              }

              this.lastHeaderClicked                = columnHeader;

            }

        }

        /// <summary>
        /// Sorts by a property and direction
        /// </summary>
        /// <param name="property"></param>
        /// <param name="direction"></param>
        private void SortBy(string property, SortDirection direction)
        {
            sortProperty                            = property;
            sortDirection                           = direction;

            ListSortDirection sortdirection         = ListSortDirection.Ascending;

            if (sortDirection == SortDirection.Ascending)
            {
                sortdirection                       = ListSortDirection.Ascending;
            }
            else if (sortDirection == SortDirection.Descending)
            {
                sortdirection                       = ListSortDirection.Descending;
            }

            // Clearing first keeps at most one sort description. None, or an empty property,
            // leaves the list unsorted.
            ProjectList.Items.SortDescriptions.Clear();
            if (sortDirection != SortDirection.None && !String.IsNullOrEmpty(property))
            {
                ProjectList.Items.SortDescriptions.Add(new SortDescription(property, sortdirection));
            }
        }

        /// <summary>
        /// Resets the lists after the elements have been changed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BatchList_TargetUpdated(object sender, DataTransferEventArgs e)
        {
            // Filter buttons are disabled when the sender is not an ItemsControl, or when it has
            // an ItemsSource with zero items. A null ItemsSource leaves them enabled.
            bool enable                                     = true;
            ItemsControl itemsControl                       = sender as ItemsControl;

            //Sind keine Elemente vorhanden, ist der Button nicht enabled
            if(   (itemsControl == null) 
               || (itemsControl.ItemsSource != null && itemsControl.Items.Count == 0) )
            {
                enable                                      = false;
            }

            GridView gridView                               = ProjectList.View as GridView;

            if (gridView != null)
            {
                foreach (GridViewColumn column in gridView.Columns)
                {
                    // Only columns whose Header is a GridViewColumnHeader object are handled.
                    // Plain text headers are skipped.
                    GridViewColumnHeader gvHeader           = column.Header as GridViewColumnHeader;

                    if (gvHeader != null)
                    {
                        ContentPresenter columnContentPresenter = Utilities.FindVisualChild<ContentPresenter>(gvHeader);

                        // For each column, the filter button's state is reset and Sort is then
                        // called with None. This clears the sort descriptions and hides the
                        // arrows, so after a data refresh the list is unsorted and sortDirection
                        // is None.
                        if (gvHeader.Column != null)
                        {
                            // The filter button is looked up by name inside the header template.
                            // It is only looked up when both the template and its presenter exist.
                            Button filterButton = gvHeader.Column.HeaderTemplate != null && columnContentPresenter != null ? (Button)gvHeader.Column.HeaderTemplate.FindName("FilterButton", columnContentPresenter) : null;

                            if (filterButton != null)
                            {
                                ContentPresenter filterContentPresenter = Utilities.FindVisualChild<ContentPresenter>(filterButton);

                                Path checkedIcon = (Path)filterButton.ContentTemplate.FindName("FilterCheckedIcon", filterContentPresenter);

                                if (checkedIcon != null)
                                {
                                    // The checked filter icon is hidden on every refresh, whatever
                                    // filter was shown before.
                                    checkedIcon.Visibility                  = Visibility.Hidden;
                                }

                                // Every handled column's filter button gets the same enabled
                                // state, taken from the item count above.
                                filterButton.IsEnabled                      = enable;
                            }

                            //Sortieren ist immer moeglich
                            Sort(gvHeader, SortDirection.None);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// SelectionChanged-Methodik mit dem Anklicken eines aktiven Objekts => Activemanager
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ProjectList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The static SelectedProject mirrors the list selection. An empty selection, or an
            // item that is not a ManagedProject, sets it to null.
            if (ProjectList.SelectedItem != null)
            {
                SelectedProject = ProjectList.SelectedItem as ManagedProject;
            }
            else
            {
                SelectedProject = null;
            }
        }

        #endregion
    }
}
