/*
 * Defines the project manager's own routed commands and, in a static constructor, registers one
 * class-level binding per command on ProjectManagerControl. Each binding pairs a command with a
 * ProjectManagerHelper job and its enabling check. The registration happens once, the first time
 * the class is touched, so Initialize must be reached before the control handles these commands.
 * The handlers ignore their sender and arguments, because the jobs and checks read the helper's
 * static state, mainly the selected data.
 */
using System.Windows.Input;
using RenvaVel;

namespace NorbeTo
{
    /// <summary>
    /// The commands of the project manager (server connection, batch workflow, users, groups and
    /// permissions). The element commands (RenvaVel Add/Edit/Delete/ChangePassword) and these are
    /// bound once for every ProjectManagerControl to the ProjectManagerHelper jobs on the selected
    /// data; the settings control binds the connect/disconnect pair itself.
    /// </summary>
    public static class ProjectManagerCommands
    {
        /// <summary>
        /// Text and name are fixed strings that nothing in this class localizes, and the
        /// constructor below registers no binding for this pair.
        /// </summary>
        public static readonly RoutedUICommand ConnectServiceCommand = new RoutedUICommand("Connect", "ConnectService", typeof(ProjectManagerCommands));
        public static readonly RoutedUICommand DisconnectServiceCommand = new RoutedUICommand("Disconnect", "DisconnectService", typeof(ProjectManagerCommands));
        public static readonly RoutedUICommand NextActivityCommand = new RoutedUICommand("NextActivity", "NextActivity", typeof(ProjectManagerCommands));
        public static readonly RoutedUICommand RestartActivityCommand = new RoutedUICommand("RestartActivity", "RestartActivity", typeof(ProjectManagerCommands));
        public static readonly RoutedUICommand UnlockBatchCommand = new RoutedUICommand("UnlockBatch", "UnlockBatch", typeof(ProjectManagerCommands));
        public static readonly RoutedUICommand AddGroupMembersCommand = new RoutedUICommand("AddMember", "AddGroupMembers", typeof(ProjectManagerCommands));
        public static readonly RoutedUICommand AddGroupMembershipsCommand = new RoutedUICommand("AddMembership", "AddGroupMemberships", typeof(ProjectManagerCommands));
        public static readonly RoutedUICommand AddAuthorizedGroupsCommand = new RoutedUICommand("AddAuthorizedGroup", "AddAuthorizedGroups", typeof(ProjectManagerCommands));
        public static readonly RoutedUICommand TestOdbcCommand = new RoutedUICommand("TestOdbc", "TestOdbc", typeof(ProjectManagerCommands));
        public static readonly RoutedUICommand DoMigrationCommand = new RoutedUICommand("Migration", "DoMigration", typeof(ProjectManagerCommands));

        /// <summary>
        /// A static constructor runs at most once per application domain, so each binding is
        /// registered once however many ProjectManagerControls exist.
        /// </summary>
        static ProjectManagerCommands()
        {
            // The RenvaVel element commands are application-wide, but these bindings act only when
            // such a command routes through a ProjectManagerControl.
            Bind(Commands.Add.Command, () => ProjectManagerHelper.AddElement(), ProjectManagerHelper.CanAddElement);
            Bind(Commands.Edit.Command, ProjectManagerHelper.OnEditElement, ProjectManagerHelper.CanEditElement);
            Bind(Commands.Delete.Command, ProjectManagerHelper.DeleteElement, ProjectManagerHelper.CanDeleteElement);
            // Change password is enabled only while the selected data is a SydaDor.User, and it
            // stays disabled for any other selection or none.
            Bind(Commands.ChangePassword.Command, ProjectManagerHelper.ChangePassword, () => ProjectManagerHelper.SelectedData is SydaDor.User);
            Bind(NextActivityCommand, ProjectManagerHelper.NextActivity, ProjectManagerHelper.CanNextActivity);
            Bind(RestartActivityCommand, ProjectManagerHelper.RestartActivity, ProjectManagerHelper.CanRestartActivity);
            Bind(UnlockBatchCommand, ProjectManagerHelper.UnlockBatch, ProjectManagerHelper.CanUnlockBatch);
            Bind(AddGroupMembersCommand, ProjectManagerHelper.AddGroupMembers, ProjectManagerHelper.CanAddGroupMembers);
            Bind(AddGroupMembershipsCommand, ProjectManagerHelper.AddGroupMemberships, ProjectManagerHelper.CanAddGroupMemberships);
            Bind(AddAuthorizedGroupsCommand, ProjectManagerHelper.AddAuthorizedGroups, ProjectManagerHelper.CanAddAuthorizedGroup);
            Bind(TestOdbcCommand, ProjectManagerHelper.TestOdbc, ProjectManagerHelper.CanTestOdbc);
            Bind(DoMigrationCommand, ProjectManagerHelper.DoMigration, ProjectManagerHelper.CanDoMigration);
        }

        /// <summary>Touching the class binds the commands (the tree's XAML does so when it loads).</summary>
        public static void Initialize()
        {
        }

        /// <summary>
        /// Wraps a parameterless job and check into a CommandBinding, dropping the routed sender
        /// and arguments, so a job cannot tell which element or command parameter triggered it.
        /// </summary>
        private static void Bind(ICommand command, System.Action execute, System.Func<bool> canExecute)
        {
            // A class binding serves every ProjectManagerControl instance without adding to its
            // CommandBindings, and canExecute's answer enables or disables the buttons bound to
            // the command.
            CommandManager.RegisterClassCommandBinding(typeof(ProjectManagerControl), new CommandBinding(command,
                (s, e) => execute(),
                (s, e) => e.CanExecute = canExecute()));
        }
    }
}
