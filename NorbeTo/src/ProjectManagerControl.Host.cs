using System.IO;
using System.Windows;
using IPSxCore;

namespace NorbeTo
{
    /// <summary>
    /// While the project manager is shown: the tree shows the configuration (selection restored
    /// from the stored state) and the automatic update runs; on leaving, the selection is stored
    /// and the update stops.
    /// </summary>
    public partial class ProjectManagerControl
    {
        private static string StatePath => Path.Combine(SystemVariables.GetDataDir(), "projectmanagerstate.xml");

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            ProjectManagerCommands.Initialize();
            ElementStateOperations.Load(StatePath);
            ProjectManagerHelper.InitTree();
            ProjectManagerHelper.TrySelectItem();
            ProjectManagerHelper.StartAutoUpdate();
        }

        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
            ProjectManagerHelper.KillAutoUpdate();
            ElementStateOperations.Persistency.state.SelectionStatus = ProjectManagerHelper.GetSelectedItem();
            ElementStateOperations.Save();
        }
    }
}
