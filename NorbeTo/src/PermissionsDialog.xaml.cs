/*
 * A dialog validates a permission name, then renames an existing permission or creates a new one
 * in a collection, and saves the configuration. ShowAddDialog passes only the target collection,
 * and ShowEditDialog passes only the permission. Both go through Show, which wraps the content in
 * a ContentDialog owned by the main window.
 */
using System.Linq;
using System.Windows;
using RenvaVel;
using SydaDor;
using WPFLocalizeExtension.Engine;

namespace NorbeTo
{
    /// <summary>Name and description of a permission: a new one added to the permissions, or an existing one edited.</summary>
    public partial class PermissionsDialog : EditableControl
    {
        private readonly Permission _permission;
        private readonly PermissionCollection _permissions;

        private PermissionsDialog(Permission permission, PermissionCollection permissions)
        {
            InitializeComponent();
            _permission = permission;
            // When editing, the collection is the permission's Parent. If that Parent is not a
            // PermissionCollection, _permissions stays null and CanAccept skips the duplicate
            // check.
            _permissions = permissions ?? permission?.Parent as PermissionCollection;
            if (permission != null)
            {
                NameBox.Text = permission.Name;
                DescriptionBox.Text = permission.Description;
            }
        }

        /// <summary>A name is needed, and no other permission may have it.</summary>
        public override bool CanAccept()
        {
            // The name is trimmed, so "  Read " counts as "Read" and a name of only spaces is
            // rejected.
            string name = NameBox.Text.Trim();
            if (string.IsNullOrEmpty(name))
                return false;
            // The permission being edited is left out of the check, so keeping its own name
            // passes. The match is case-sensitive, so "Read" and "read" can both exist.
            return _permissions == null || !_permissions.ToArray().Any(p => p != _permission && p.Name == name);
        }

        public override void EndEdit()
        {
            if (_permission != null)
            {
                // The name is trimmed as in CanAccept, so the stored name is the one that was
                // checked. The description is kept as typed.
                _permission.Name = NameBox.Text.Trim();
                _permission.Description = DescriptionBox.Text;
            }
            else
            {
                // The constructor attaches it to the permissions.
                new Permission(NameBox.Text.Trim(), DescriptionBox.Text, _permissions);
            }
            // The configuration is saved for both adding and editing.
            ProjectManagerHelper.SaveConfiguration();
        }

        public static bool? ShowAddDialog(PermissionCollection permissions)
        {
            return Show(new PermissionsDialog(null, permissions), LocalizeDictionary.GetString("AddPermission"));
        }

        public static bool? ShowEditDialog(Permission permission)
        {
            // The window title is the edited permission's display name.
            return Show(new PermissionsDialog(permission, null), permission.DisplayName);
        }

        private static bool? Show(PermissionsDialog content, string title)
        {
            return new ContentDialog(content, title)
            {
                Owner = Application.Current.MainWindow,
                SizeToContent = SizeToContent.WidthAndHeight,
                ResizeMode = ResizeMode.NoResize
            }.ShowDialog();
        }
    }
}
