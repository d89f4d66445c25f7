/*
 * Shows a modal picker whose selections are written straight into a caller-supplied list of user
 * ids. ShowDialog builds the control with the ids to offer (NotMembers, which the XAML binds to
 * through DataContext = this) and the caller's list. It hosts the control in a ContentDialog with
 * a localized title and description, then returns that dialog's result. Selection changes edit the
 * caller's list as they happen, whatever the dialog result turns out to be.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using IPSxCore;
using RenvaVel;
using SydaDor;
using WPFLocalizeExtension.Engine;

namespace NorbeTo
{
    /// <summary>
    /// Interaction logic for GroupMembersDialog.xaml
    /// </summary>
    public partial class GroupMembersDialog
    {
        public static readonly DependencyProperty NotMembersProperty = DependencyProperty.Register(
            "NotMembers",
            typeof(IEnumerable<Guid>),
            typeof(GroupMembersDialog));

        public GroupMembersDialog()
        {
            DataContext = this;
            InitializeComponent();
        }

        public IEnumerable<Guid> NotMembers
        {
            get { return (IEnumerable<Guid>)GetValue(NotMembersProperty); }
            set { SetValue(NotMembersProperty, value); }
        }

        /// <summary>
        /// Holds the caller's own list, not a copy. The constructor never sets it, so the selection
        /// handler depends on ShowDialog having supplied one.
        /// </summary>
        List<Guid> Members { get; set; }

        public static bool? ShowDialog(IEnumerable<Guid> notMembers, List<Guid> members, Window owner = null, string description = null)
        {
            GroupMembersDialog content = new GroupMembersDialog() { NotMembers = notMembers, Members = members};
            var childWindow = new RenvaVel.ContentDialog(content, WPFLocalizeExtension.Engine.LocalizeDictionary.GetString("AddMember"))
            {
                Owner = owner ?? Application.Current.MainWindow,
                SizeToContent = SizeToContent.WidthAndHeight,
                ResizeMode = ResizeMode.NoResize,
                Description = description ?? WPFLocalizeExtension.Engine.LocalizeDictionary.GetString("SelectUser")
            };
            return childWindow.ShowDialog();
        }

        private void MembersList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The casts in both loops expect every list item to be a User. Add does not check for
            // duplicates, and Remove drops only the first matching id.
            foreach (User user in e.AddedItems)
                Members.Add(user.Id);
            foreach (User user in e.RemovedItems)
                Members.Remove(user.Id);
        }
    }
}
