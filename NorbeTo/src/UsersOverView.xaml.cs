using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using SydaDor;

namespace NorbeTo
{
    /// <summary>The users of the repository (view of the UserCollection node).</summary>
    public partial class UsersOverView : UserControl
    {
        /// <summary>Static so the helper's edit and delete checks can read it.</summary>
        public static User SelectedUser;

        public UsersOverView()
        {
            InitializeComponent();
            SelectedUser = null;
        }

        private void UserList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            SelectedUser = UserList.SelectedItem as User;
        }

        private void UserList_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (SelectedUser != null)
                ProjectManagerHelper.OnEditElement();
        }

        private void ChangePassword_Click(object sender, RoutedEventArgs e)
        {
            ProjectManagerHelper.ChangePassword(SelectedUser);
        }
    }
}
