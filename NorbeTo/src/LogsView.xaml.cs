/*
 * Displays log entries in the Log list, and a double-click on a selected entry opens a details
 * dialog, owned by the main window, that sizes itself to its content. Refresh has an empty body.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using RenvaVel;
using NorbeTo.ProjectManagement;
using SydaDor;
using WPFLocalizeExtension.Engine;

namespace NorbeTo
{
    /// <summary>
    /// Logique d'interaction pour LogsView.xaml
    /// </summary>
    public partial class LogsView
    {
        public LogsView()
        {
            this.InitializeComponent();
        }

        public void Refresh()
        {
        }   

        private void Log_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // A double-click with nothing selected does nothing; otherwise the selected item is
            // passed to LogDetails as a LogEntry in a non-resizable dialog at least 400 wide.
            if (Log.SelectedItem != null && Log.SelectedItem != null)
            {
                new ContentDialog(new LogDetails(Log.SelectedItem as LogEntry), LocalizeDictionary.GetString("Details"), ScrollBarVisibility.Disabled, ScrollBarVisibility.Disabled, false, true, false)
                {
                    Owner = Application.Current.MainWindow,
                    MinWidth = 400,
                    ResizeMode = ResizeMode.NoResize,
                    SizeToContent = SizeToContent.WidthAndHeight,

                }.ShowDialog();
            }
        }		
    }
}
