/*
 * Shows a modal picker that records selected group ids into a caller-supplied list, and lets a
 * double-click accept the choice. ShowDialog binds the groups to offer through NotMemberGroups
 * (DataContext = this), passes in the caller's MemberGroups list and stores the hosting
 * ContentDialog in the static dlg. The selection handler adds and removes ids in that list as
 * items change. The double-click handler calls Accept on the dialog held in dlg. The list is
 * changed in place, whatever the dialog result.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using RenvaVel;
using IPSxCore;
using SydaDor;
using WPFLocalizeExtension.Engine;

namespace NorbeTo
{
    /// <summary>
    /// Interaction logic for GroupMembershipsDialog.xaml
    /// </summary>
    public partial class GroupMembershipsDialog
    {
        public static readonly DependencyProperty NotMemberGroupsProperty = DependencyProperty.Register(
            "NotMemberGroups",
            typeof(IEnumerable<Guid>),
            typeof(GroupMembershipsDialog));

        /// <summary>
        /// Static, so every instance shares it: the double-click handler always accepts the dialog
        /// created by the most recent ShowDialog call.
        /// </summary>
        public static RenvaVel.ContentDialog dlg;

        public GroupMembershipsDialog()
        {
            DataContext = this;
            InitializeComponent();
        }

        public IEnumerable<Guid> NotMemberGroups
        {
            get { return (IEnumerable<Guid>)GetValue(NotMemberGroupsProperty); }
            set { SetValue(NotMemberGroupsProperty, value); }
        }

        public List<Guid> MemberGroups { get; set; }

        public static bool? ShowDialog(IEnumerable<Guid> notMemberGroups, List<Guid> memberGroups, Window owner = null, string description = null)
        {
            GroupMembershipsDialog content = new GroupMembershipsDialog { NotMemberGroups = notMemberGroups, MemberGroups = memberGroups };
            dlg = new RenvaVel.ContentDialog(content, WPFLocalizeExtension.Engine.LocalizeDictionary.GetString("AddGroupMembership"))
            {
                Owner = owner ?? Application.Current.MainWindow,
                SizeToContent = SizeToContent.WidthAndHeight,
                ResizeMode = ResizeMode.NoResize,
                Description = description ?? WPFLocalizeExtension.Engine.LocalizeDictionary.GetString("SelectGroupSimple")
            };
            return dlg.ShowDialog();
        }

        private void GroupsList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            foreach (Group g in e.AddedItems)
            {
                // Writes into the caller's list. Add does not check for duplicates, and Remove
                // below drops only the first matching id.
                MemberGroups.Add(g.Id);
            }
            foreach (Group g in e.RemovedItems)
            {
                MemberGroups.Remove(g.Id);
            }
        }

        private void GroupList_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // A double-click that leaves nothing selected, such as one on empty space, does not
            // accept the dialog.
            if (GroupList.SelectedItem == null)
            {
                return;
            }
            dlg.Accept();
        }
    }
}
