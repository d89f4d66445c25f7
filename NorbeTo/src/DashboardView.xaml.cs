using System.Windows.Controls;
using System.Windows.Input;
using SydaDor;

namespace NorbeTo
{
    /// <summary>
    /// The batches of every project of the repository with the counters (view of the Dashboard
    /// node). The selected batch is what the batch commands and the edit dialog work on.
    /// </summary>
    public partial class DashboardView : UserControl
    {
        /// <summary>Static like the other overviews' selections, so the helper's checks can read it.</summary>
        public static ManagedBatch SelectedBatch;

        public DashboardView()
        {
            InitializeComponent();
            SelectedBatch = null;
            // The workflow commands here act on the batch selected in the list (the tree's
            // selection is the dashboard itself).
            CommandBindings.Add(new CommandBinding(ProjectManagerCommands.NextActivityCommand,
                (s, e) => ProjectManagerHelper.NextActivity(SelectedBatch), (s, e) => e.CanExecute = ProjectManagerHelper.CanNextActivity(SelectedBatch)));
            CommandBindings.Add(new CommandBinding(ProjectManagerCommands.RestartActivityCommand,
                (s, e) => ProjectManagerHelper.RestartActivity(SelectedBatch), (s, e) => e.CanExecute = ProjectManagerHelper.CanRestartActivity(SelectedBatch)));
            CommandBindings.Add(new CommandBinding(ProjectManagerCommands.UnlockBatchCommand,
                (s, e) => ProjectManagerHelper.UnlockBatch(SelectedBatch), (s, e) => e.CanExecute = ProjectManagerHelper.CanUnlockBatch(SelectedBatch)));
        }

        /// <summary>Called by the viewer after each automatic update; the list is redrawn when the counters changed.</summary>
        public void Refresh(bool updateCounters)
        {
            if (updateCounters)
                BatchList.Items.Refresh();
        }

        private void BatchList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            SelectedBatch = BatchList.SelectedItem as ManagedBatch;
        }

        private void BatchList_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (SelectedBatch != null)
                ProjectManagerHelper.OnEditElement();
        }
    }
}
