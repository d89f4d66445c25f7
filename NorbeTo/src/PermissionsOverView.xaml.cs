using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using SydaDor;

namespace NorbeTo
{
    /// <summary>The permissions of the repository (view of the PermissionCollection node).</summary>
    public partial class PermissionsOverView : UserControl
    {
        public PermissionsOverView()
        {
            InitializeComponent();
        }

        private void PermissionList_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            ProjectManagerHelper.EditPermission(PermissionList.SelectedItem as Permission);
        }

        private void PermissionList_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Delete)
                Delete_Click(sender, e);
        }

        /// <summary>The selection is handed on live: each removal from the permissions leaves it.</summary>
        private void Delete_Click(object sender, RoutedEventArgs e)
        {
            if (PermissionList.SelectedItems.Count > 0)
                ProjectManagerHelper.DeletePermissions(PermissionList.SelectedItems.Cast<Permission>());
        }
    }
}
