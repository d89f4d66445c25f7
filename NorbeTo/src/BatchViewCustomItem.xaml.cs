using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using SydaDor;

namespace NorbeTo
{
    /// <summary>
    /// One batch of the dashboard: its project, activity, status, owner and history, with the
    /// workflow commands on it (the dialog has no frame, so it closes on its own button).
    /// </summary>
    public partial class BatchViewCustomItem : UserControl
    {
        public BatchViewCustomItem(ManagedBatch batch)
        {
            InitializeComponent();
            DataContext = batch;
            Batch = batch;
            CommandBindings.Add(new CommandBinding(ProjectManagerCommands.NextActivityCommand,
                (s, e) => ProjectManagerHelper.NextActivity(Batch), (s, e) => e.CanExecute = ProjectManagerHelper.CanNextActivity(Batch)));
            CommandBindings.Add(new CommandBinding(ProjectManagerCommands.RestartActivityCommand,
                (s, e) => ProjectManagerHelper.RestartActivity(Batch), (s, e) => e.CanExecute = ProjectManagerHelper.CanRestartActivity(Batch)));
            CommandBindings.Add(new CommandBinding(ProjectManagerCommands.UnlockBatchCommand,
                (s, e) => ProjectManagerHelper.UnlockBatch(Batch), (s, e) => e.CanExecute = ProjectManagerHelper.CanUnlockBatch(Batch)));
        }

        public ManagedBatch Batch { get; private set; }
    }
}
