/*
 * Displays a single log entry by binding the entry passed to the constructor as the control's
 * DataContext.
 */
using System.Windows;
using System.Windows.Controls;

namespace NorbeTo.ProjectManagement
{
    /// <summary>
    /// Logique d'interaction pour LogDetails.xaml
    /// </summary>
    public partial class LogDetails : UserControl
    {
        public LogDetails(SydaDor.LogEntry log)
        {
            InitializeComponent();
            DataContext = log;
        }
    }
}
