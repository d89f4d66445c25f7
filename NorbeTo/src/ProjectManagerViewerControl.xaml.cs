/*
 * Shows one shared view control chosen by the type of the selected data. Setting SelectedData
 * fires OnSelectionChanged, which calls SetView. SetView assigns the view to Current, the most
 * recently constructed instance, not to the instance whose property changed. Each view is a static
 * singleton created the first time its type is selected, then reused by all instances. Refresh
 * runs on the UI thread, updates an optional status control and the dashboard when it is shown,
 * then asks WPF to re-check commands.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using RenvaVel;
using IPSxCore;
using SydaDor;

namespace NorbeTo
{
    /// <summary>
    /// Interaction logic for ProjectManagerViewerControl.xaml
    /// </summary>
    public partial class ProjectManagerViewerControl
    {
        /// <summary>
        /// Set by each constructor; SetView writes to it, so it must be set before any selection
        /// change arrives.
        /// </summary>
        public static ProjectManagerViewerControl Current;
        private static ProjectsOverView _projectsOverView;
        /// <summary>
        /// Created on first use and kept for the process, so the overview keeps its state between
        /// selections.
        /// </summary>
        private static ProjectsOverView ProjectsOverView => _projectsOverView ?? (_projectsOverView = new ProjectsOverView());
        private static GroupsOverView _groupsOverView;
        private static GroupsOverView GroupsOverView => _groupsOverView ?? (_groupsOverView = new GroupsOverView());
        private static UsersOverView _usersOverView;
        private static UsersOverView UsersOverView => _usersOverView ?? (_usersOverView = new UsersOverView());
        private static PermissionsOverView _permissionsOverView;
        private static PermissionsOverView PermissionsOverView => _permissionsOverView ?? (_permissionsOverView = new PermissionsOverView());
        private static ActivitiesOverView _activitiesOverView;
        private static ActivitiesOverView ActivitiesOverView => _activitiesOverView ?? (_activitiesOverView = new ActivitiesOverView());
        private static DashboardView _dashboardView;
        private static DashboardView DashboardView => _dashboardView ?? (_dashboardView = new DashboardView());
        private static LogsView _logsView;
        private static LogsView LogsView => _logsView ?? (_logsView = new LogsView());

        public ProjectManagerViewerControl()
        {
            Current = this;
            // Makes bindings in the markup that have no explicit source resolve against this
            // control's own View and SelectedData.
            DataContext = this;

            InitializeComponent();
        }

        public IHierarchicalData SelectedData
        {
            get { return (IHierarchicalData)GetValue(SelectedDataProperty); }
            set { SetValue(SelectedDataProperty, value); }
        }

        public static readonly DependencyProperty SelectedDataProperty =
            DependencyProperty.Register("SelectedData", typeof(IHierarchicalData), typeof(ProjectManagerViewerControl), new FrameworkPropertyMetadata(null, OnSelectionChanged));

        /// <summary>
        /// Ignores d and routes through the static SetView, which changes Current's view.
        /// </summary>
        private static void OnSelectionChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SetView(e.NewValue as IHierarchicalData);
       }

        /// <summary>
        /// The first matching type check wins. A null selection clears the view, and an unmatched
        /// type leaves the previous view shown.
        /// </summary>
        private static void SetView(IHierarchicalData selection)
        {
            if (selection == null)
            {
                Current.View = null;
            }
            else if (selection is ManagedProjectCollection)
            {
                Current.View = ProjectsOverView;
            }
            else if (selection is UserCollection)
            {
                Current.View = UsersOverView;
            }
            else if (selection is GroupCollection)
            {
                Current.View = GroupsOverView;
            }
            else if (selection is PermissionCollection)
            {
                Current.View = PermissionsOverView;
            }
            else if (selection is ActivityCollection)
            {
                Current.View = ActivitiesOverView;
            }
            else if (selection is Dashboard)
            {
                Current.View = DashboardView;
            }
            else if (selection is Logs)
            {
                Current.View = LogsView;
            }
        }

        public static readonly DependencyProperty ViewProperty =
            DependencyProperty.Register("View", typeof(UserControl), typeof(ProjectManagerViewerControl), new FrameworkPropertyMetadata(null));

        public UserControl View
        {
            get { return (UserControl)GetValue(ViewProperty); }
            set { SetValue(ViewProperty, value); }
        }

        /// <summary>
        /// Can be called from any thread. A call off the UI thread is queued asynchronously and
        /// returns before the refresh happens.
        /// </summary>
        public void Refresh(ServiceStatusControl serviceStatusControl, bool updateCounters)
        {
            if (!Dispatcher.CheckAccess())
            {
                // Execute the same method, but on the UI thread.
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    // Re-enters on the UI thread, where CheckAccess passes, with the captured
                    // arguments.
                    Refresh(serviceStatusControl, updateCounters);
                }));

                return;
            }

            if (serviceStatusControl != null)
            {
                serviceStatusControl.Refresh();
            }

            // With no view shown, the command requery below is skipped as well.
            if (View == null)
            {
                return;
            }

            (View as DashboardView)?.Refresh(updateCounters);

            // Makes WPF re-evaluate CanExecute on commands, so bound buttons reflect the refreshed
            // state.
            CommandManager.InvalidateRequerySuggested();
        }
    }
}
