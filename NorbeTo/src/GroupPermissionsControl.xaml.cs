/*
 * Shows a group's permissions in a fixed 600×480 modal dialog, centered on screen and titled and
 * described with the localized "Permissions" string. The static ShowDialog builds the control
 * around the given group and reports true only when the dialog closes with a true result.
 */
using System.Windows;
using System.Windows.Controls;
using RenvaVel;
using SydaDor;
using WPFLocalizeExtension.Engine;

namespace NorbeTo
{
    /// <summary>
    /// Logique d'interaction pour GroupPermissionsControl.xaml
    /// </summary>
    public partial class GroupPermissionsControl
    {
        public Group Group { get; set; }

        public GroupPermissionsControl()
        {
            DataContext = this;
            InitializeComponent();
        }

        public GroupPermissionsControl(Group group)
        {
            // The group itself becomes the data context, so XAML bindings resolve against Group
            // members; the Group property is not set on this path.
            this.DataContext = group;
            InitializeComponent();
        }

        public static bool ShowDialog(Group group)
        {
            var dialog = new ContentDialog(new GroupPermissionsControl(group), LocalizeDictionary.GetString("Permissions"), ScrollBarVisibility.Auto, ScrollBarVisibility.Auto, true, true, true)
            {
                Width = 600,
                Height = 480,
                ResizeMode = ResizeMode.NoResize,
                Description = LocalizeDictionary.GetString("Permissions"),
				WindowStartupLocation = WindowStartupLocation.CenterScreen
				};

            return dialog.ShowDialog() == true;

        }
    }
}
