/*
 * A dialog checks a typed password change, then stores the new password's hash in the user and
 * saves the configuration. ShowDialog wraps the content in a ContentDialog whose description is
 * the user's display name; CanAccept validates the boxes and EndEdit writes the result.
 */
using System.Windows;
using IPSxCore;
using RenvaVel;
using SydaDor;
using WPFLocalizeExtension.Engine;

namespace NorbeTo
{
    /// <summary>
    /// Sets a user's password. For one's own account (toCurrent false) the old password must be
    /// given and match; another user's password (toCurrent true) is set without it. The new one
    /// must be typed twice and is stored hashed.
    /// </summary>
    public partial class ChangePasswordDialog : EditableControl
    {
        private readonly User _user;
        private readonly bool _toCurrent;

        private ChangePasswordDialog(User user, string oldPassword, string newPassword, bool toCurrent)
        {
            InitializeComponent();
            _user = user;
            _toCurrent = toCurrent;
            // A null argument becomes an empty box, and the confirm box gets the same new
            // password, so prefilled values pass the match check: newPassword "abc" fills both
            // boxes with "abc".
            OldPasswordBox.Password = oldPassword ?? "";
            NewPasswordBox.Password = newPassword ?? "";
            ConfirmPasswordBox.Password = newPassword ?? "";
            // The old password is never checked in this mode, so its label and box are hidden.
            if (toCurrent)
                OldPasswordLabel.Visibility = OldPasswordBox.Visibility = Visibility.Collapsed;
        }

        public override bool CanAccept()
        {
            // When the stored password is null or empty, no old password is asked for, whatever
            // was typed.
            if (!_toCurrent && !string.IsNullOrEmpty(_user.Password) && !Crypto.CheckUserPwd(OldPasswordBox.Password, _user.Password))
            {
                ErrorText.Text = LocalizeDictionary.GetString("WrongPassword");
                return false;
            }
            // The comparison is exact, so "abc" and "Abc" do not match.
            if (NewPasswordBox.Password != ConfirmPasswordBox.Password)
            {
                ErrorText.Text = LocalizeDictionary.GetString("PasswordsDoNotMatch");
                return false;
            }
            return true;
        }

        public override void EndEdit()
        {
            // Only the new box is read here; the confirm box is compared with it in CanAccept.
            _user.Password = Crypto.HashPwd(NewPasswordBox.Password);
            ProjectManagerHelper.SaveConfiguration();
        }

        public static bool? ShowDialog(User user, Window owner, string oldPassword, string newPassword, bool toCurrent)
        {
            return new ContentDialog(new ChangePasswordDialog(user, oldPassword, newPassword, toCurrent), LocalizeDictionary.GetString("ChangePassword"))
            {
                Owner = owner,
                SizeToContent = SizeToContent.WidthAndHeight,
                ResizeMode = ResizeMode.NoResize,
                Description = user.DisplayName
            }.ShowDialog();
        }
    }
}
