/*
 * WPF control whose list, on a double click, passes the selected activity to
 * ProjectManagerHelper.SelectData.
 */
using System.Windows.Controls;
using NorbeTo;
using SydaDor;

namespace NorbeTo
{
    /// <summary>
    /// Interaction logic for ActivitiesOverView.xaml
    /// </summary>
    public partial class ActivitiesOverView : UserControl
    {
        public ActivitiesOverView()
        {
            InitializeComponent();
        }

        private void ListView_PreviewMouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // The "as" cast yields null when nothing is selected or the selected item is not an
            // Activity.
            ProjectManagerHelper.SelectData(ActivityList.SelectedItem as Activity);
        }
    }
}
