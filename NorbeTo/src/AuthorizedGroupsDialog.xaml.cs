using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using RenvaVel;
using SydaDor;
using WPFLocalizeExtension.Engine;

namespace NorbeTo
{
    /// <summary>Picks groups (of the ids offered) to authorise for an activity.</summary>
    public partial class AuthorizedGroupsDialog : UserControl
    {
        private List<Guid> Selected { get; set; }

        public AuthorizedGroupsDialog()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The ids of the groups picked are put into selected as the selection changes; the
        /// caller takes them only when the result is true.
        /// </summary>
        public static bool? ShowDialog(IEnumerable<Guid> groups, List<Guid> selected, Window owner = null)
        {
            var content = new AuthorizedGroupsDialog { Selected = selected };
            content.GroupsList.ItemsSource = groups == null ? null : ProjectManagerHelper.FindGroups(groups);
            return new ContentDialog(content, LocalizeDictionary.GetString("AddAuthorizedGroup"))
            {
                Owner = owner ?? Application.Current.MainWindow,
                SizeToContent = SizeToContent.WidthAndHeight,
                ResizeMode = ResizeMode.NoResize,
                Description = LocalizeDictionary.GetString("SelectGroup")
            }.ShowDialog();
        }

        private void GroupsList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            foreach (Group g in e.AddedItems)
                Selected.Add(g.Id);
            foreach (Group g in e.RemovedItems)
                Selected.Remove(g.Id);
        }
    }
}
