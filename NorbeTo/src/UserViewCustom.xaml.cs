/*
 * Edits one User in a dialog. The constructor snapshots the user's editable fields, binds the user
 * as DataContext, and sets up the colour picker, language list, ruler unit buttons and group
 * controls. Event handlers then write changes straight onto the User. CancelEdit restores the
 * snapshot, while EndEdit saves and may restart the process when the current user's language,
 * theme colour or group changed. UserNameValidator2 checks names for uniqueness using the static
 * Guid that the constructor sets.
 */
using IPSxCore;
using SydaDor;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.ServiceProcess;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Xml.Serialization;
using WPFLocalizeExtension.Engine;
using RenvaVel;

namespace NorbeTo
{
    /// <summary>
    /// Logique d'interaction pour UserViewCustom.xaml
    /// </summary>
    public partial class UserViewCustom : EditableControl
    {
        #region members
        /// <summary>
        /// Called by both CancelEdit and EndEdit; ShowDialog passes
        /// ProjectManagerHelper.SaveConfiguration.
        /// </summary>
        private Action saveConfig;
        /// <summary>
        /// Values captured at construction: CancelEdit writes them back, and EndEdit compares
        /// language, theme colour and group against them.
        /// </summary>
        private string oldName;
        private string oldPassword;
        private string oldIconPath;
        private string oldDomain;
        private UserStatus oldStatut;
        private Color oldThemeColor;
        private Color oldCustomColor;
        private string oldLanguage;
        private Unit oldUnit;
        private Guid oldGroup;
        /// <summary>
        /// When true, CancelEdit detaches the user from its parent, and the constructor may assign
        /// a default group.
        /// </summary>
        private bool isNew;
        /// <summary>
        /// Id of the user being edited, read by UserNameValidator2 to skip that user in the
        /// duplicate check; being static, it holds the most recently constructed view's user.
        /// </summary>
        public static Guid Guid;
        #endregion

        #region props
        /// <summary>
        /// Same object as DataContext; handlers change it immediately, so CancelEdit has to undo
        /// edits rather than discard a copy.
        /// </summary>
        User User
        {
            get;
            set;
        }
        #endregion

        #region private functions
        private void SetUnit(Unit unit)
        {
            if (User == null) return;
            User.RulerUnit = unit;
        }
        #endregion

        #region ctor
        public UserViewCustom(User user, Action saveConfig, bool isNew)
        {
            InitializeComponent();

            User = user;

            UserViewCustom.Guid = user.Id;
            this.oldName = user.Name;
            this.oldPassword = user.Password;
            this.oldIconPath = user.IconPath;
            this.oldDomain = user.Domain;
            this.oldStatut = user.Status;
            this.isNew = isNew;

            this.oldStatut = user.Status;
            this.oldThemeColor = user.ThemeColor;
            this.oldCustomColor = user.CustomColor;
            this.oldLanguage = user.Language;
            this.oldUnit = user.RulerUnit;
            this.oldGroup = user.Membership;


            // Subscribed before DataContext is assigned, so the assignment below fires it and
            // selects the user's icon.
            DataContextChanged += DataContextChanged_;

            DataContext = user;

            this.saveConfig = saveConfig;

            // color
            colorPicker.Color = user.ThemeColor;
            // The handler is attached after GetSelected, so that initial selection is not written
            // back to the user.
            colorPicker.CustomColor = user.CustomColor;
            colorPicker.GetSelected();
            colorPicker.SelectedColorChanged += OnThemeColorChanged;
            colorPicker.SetCustomColor();

            // language
            cbLanguages.ItemsSource = IPSxCore.Languages.Singleton;
            // A negative index means the user's culture is not in the list; the first language is
            // selected instead.
            var langIndex = IPSxCore.Languages.Find(user.GetCulture());
            if (langIndex < 0)
                langIndex = 0;
            cbLanguages.SelectedIndex = langIndex;

            // Auto means defer: the user's own unit wins, then the current user's, then the saved
            // settings. For example, edited user Auto and current user Inch gives Inch.
            Unit unit;
            if (user.RulerUnit != Unit.Auto)
            {
                unit = user.RulerUnit;
            }
            else if (ProjectManager.CurrentUser.RulerUnit != Unit.Auto)
            {
                unit = ProjectManager.CurrentUser.RulerUnit;
            }
            else
            {
                unit = UserSettings.Current.RulerUnit;
            }

            // Matched by enum name, so every other value, Pixel included, checks the pixel button.
            switch (unit.ToString())
            {
                case "Centimeter": rbUnitsCm.IsChecked = true; break;
                case "Inch": rbUnitsInch.IsChecked = true; break;
                default: rbUnitsPx.IsChecked = true; break;
            }

            // Attached after the preselection, so the resolved fallback unit is only displayed and
            // User.RulerUnit changes only when a button is clicked.
            rbUnitsCm.Checked += rbUnitsCm_Checked;
            rbUnitsPx.Checked += rbUnitsPx_Checked;
            rbUnitsInch.Checked += rbUnitsInch_Checked;

            if (user.IsAdmin)
            {
                cmbGroup.Visibility = System.Windows.Visibility.Collapsed;
                GroupList.Visibility = System.Windows.Visibility.Visible;
                DomainBox.IsReadOnly = true;
                NameBox.IsReadOnly = true;
            }

            //Adding default group id to user if the user is new and a config exist
            if (isNew && user.Memberships.Count < 1 && ProjectManagerHelper.Configuration != null && ProjectManagerHelper.Configuration.Groups != null && ProjectManagerHelper.Configuration.Groups.Count > 0)
            {
                user.Membership = ProjectManagerHelper.Configuration.Groups[0].Id;
            }

            CommandBindings.Add(new CommandBinding(Commands.ChangePassword.Command, OnChangePassword, CanChangePassword));
        }
        #endregion

        #region events
        private void DataContextChanged_(object sender, DependencyPropertyChangedEventArgs e)
        {
            // When no icon matches the user, the first icon is selected.
            var icon = ProjectManagerHelper.GetUserIcon(cbIcons.ItemsSource, DataContext as User);

            if (icon != null)
                cbIcons.SelectedItem = icon;
            else
                cbIcons.SelectedIndex = 0;
        }

        private void CanChangePassword(object sender, CanExecuteRoutedEventArgs e)
        {
            // Enabled only while the domain box is empty; typing any domain disables the command.
            e.CanExecute = String.IsNullOrEmpty(DomainBox.Text);
        }

        private void OnChangePassword(object sender, ExecutedRoutedEventArgs e)
        {
            ProjectManagerHelper.ChangePassword(DataContext as User);
        }

        private void cbIcons_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ProjectManagerHelper.SetUserIcon(cbIcons.SelectedItem as BitmapImage, DataContext as User);
        }

        private void PermissionList_PreviewMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            ProjectManagerHelper.EditPermission(PermissionList.SelectedItem as Permission);
            // Refreshes the current data after the permission editor returns.
            ProjectManagerHelper.SelectCurrentData();
        }

        private void PermissionList_LostFocus(object sender, RoutedEventArgs e)
        {
            PermissionList.UnselectAll();
        }

        private void cbLanguages_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Ignores events that only deselect, and items that are not a Language.
            if (e.AddedItems.Count <= 0) return;

            Language language = e.AddedItems[0] as Language;

            if (language == null) return;

            CultureInfo culture = language.Culture;

            // Only the two-letter code is kept, so a French culture with any region becomes "fr".
            User.Language = culture.TwoLetterISOLanguageName;
        }

        private void OnThemeColorChanged(object sender, SelectedColorEventArgs e)
        {
            if (User == null) return;
            User.ThemeColor = e.SelectedColor;
            // The custom colour is copied together with the theme colour, matching the pair
            // restored by CancelEdit.
            User.CustomColor = colorPicker.CustomColor;
        }

        private void rbUnitsCm_Checked(object sender, RoutedEventArgs e)
        {
            SetUnit(Unit.Centimeter);
        }

        private void rbUnitsPx_Checked(object sender, RoutedEventArgs e)
        {
            SetUnit(Unit.Pixel);
        }

        private void rbUnitsInch_Checked(object sender, RoutedEventArgs e)
        {
            SetUnit(Unit.Inch);
        }
        #endregion
        /// <summary>
        /// True only if obj and every logical descendant report no validation error, checked
        /// recursively.
        /// </summary>
        private static bool IsValid(DependencyObject obj)
        {
            return !Validation.GetHasError(obj) &&
               LogicalTreeHelper.GetChildren(obj).OfType<DependencyObject>().All(IsValid);
        }

        #region override functions
        /// <summary>
        /// Without a user, nothing is restored and nothing is saved.
        /// </summary>
        public override void CancelEdit()
        {
            if (User == null) return;

            this.User.Name = this.oldName;
            this.User.Password = this.oldPassword;
            this.User.IconPath = this.oldIconPath;
            this.User.Domain = this.oldDomain;
            this.User.Status = this.oldStatut;
            this.User.ThemeColor = this.oldThemeColor;
            this.User.CustomColor = this.oldCustomColor;
            this.User.Language = this.oldLanguage;
            this.User.RulerUnit = this.oldUnit;
            this.User.Membership = this.oldGroup;

            // Removes a cancelled new user from its parent's children before saving.
            if (isNew && User.Parent != null)
                User.Parent.Children.Remove(User);

            // Persists the restored state.
            saveConfig();
        }

        public override void EndEdit()
        {
            // Saves before any check, so edits are stored even when no restart follows.
            saveConfig();
            if (User == null) return;

            // The restart offer applies only when the edited user is the signed-in user.
            if (User.Id != ProjectManager.CurrentUser.Id) return;

            // Only these three fields lead to a restart; changes to name, icon or ruler unit do
            // not.
            bool delta = User.Language != oldLanguage || User.ThemeColor != oldThemeColor || User.Membership != oldGroup;

            if (!delta) return;

            // Anything other than Ok ends here, and the saved changes apply from the next start.
            if (CMessageBox.Show(Application.Current.MainWindow, LocalizeDictionary.GetString("UserLanguageColorChange"), LocalizeDictionary.GetString("Info"), eMessageBoxButton.OkCancel, eMessageBoxImage.Information, eMessageBoxResult.None) != eMessageBoxResult.Ok) return;

            // The first module's file name is the path of the running executable.
            var sProcessName = Process.GetCurrentProcess().Modules[0].FileName;

            // When the last ten characters match the hosting suffix, a message is shown and no
            // restart is attempted.
            if (sProcessName.Substring(sProcessName.Length - 10).CompareTo("vshost.exe") == 0)
            {
                CMessageBox.Show(Application.Current.MainWindow, $"Restart doesn't work if the application is launched from Visual Studio", LocalizeDictionary.GetString("Info"), eMessageBoxButton.Ok, eMessageBoxImage.Error, eMessageBoxResult.None);
                return;
            }

            // Configuration and settings are saved before a new instance starts with "/restart"
            // and this one shuts down.
            ProjectManagerHelper.SaveConfiguration();
            UserSettings.Save();
            Process.Start(sProcessName, "/restart");
            Application.Current.Shutdown();
        }

        public override bool CanAccept()
        {
            // Requires the name box subtree to be valid, a non-null user and at least one
            // membership; the null check on User comes before Memberships is read.
            return IsValid(NameBox) && User != null && User.Memberships !=null && User.Memberships.Count > 0 ? true : false;
        }
        #endregion

        private void cmbGroup_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Refreshes the members of every group so member lists reflect the changed membership.
            foreach (SydaDor.Group g in ManagedProjectServiceFacade.ProjectManagerService.CurrentConfiguration.Groups)
                g.RefreshMembers();
        }

        public static bool ShowDialog(User user, bool isNew)
        {
            // Returns true only when the dialog result is true; false and null both give false.
            return (new ContentDialog(new UserViewCustom(user, new System.Action(ProjectManagerHelper.SaveConfiguration), isNew), LocalizeDictionary.GetString("User"), ScrollBarVisibility.Disabled, ScrollBarVisibility.Disabled, true, true, true, false, null, true)
            {
                Owner = Application.Current.MainWindow,
                Width = 700,
                Height = 310,
                MinHeight = 310,
                MinWidth = 700,
                ResizeMode = ResizeMode.NoResize,
            }.ShowDialog()) == true;
        }
    }

    /// <summary>
    /// Validates user names for format and uniqueness.
    /// </summary>
    public class UserNameValidator2 : ValidationRule
    {
        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            // Allows digits, ASCII letters, space, period, parentheses, underscore and hyphen,
            // with at least one character.
            string Reg = "^[0-9A-Za-z .()_-]+$";
            string ValueString = (string)value;

            if (String.IsNullOrEmpty(ValueString))
            {
                return new ValidationResult(false, "User name cannot be empty");
            }

            // Rejects a leading or trailing space or any other character; for example "Bob Smith"
            // passes, while " Bob" and "Bob!" fail.
            if (Convert.ToChar(ValueString.Substring(0, 1)) == ' ' || Convert.ToChar(ValueString.Substring(ValueString.Length - 1, 1)) == ' ' || !Regex.IsMatch(ValueString, Reg))
            {
                return new ValidationResult(false, "First caracter must be a letter");
            }

            // Compares against DisplayName and excludes the user with UserViewCustom.Guid, so
            // keeping one's own current name passes.
            var count = ManagedProjectServiceFacade.ProjectManagerService.CurrentConfiguration.Users.Count(x => x.DisplayName == value as string && x.Id != UserViewCustom.Guid);
            if (count > 0)
            {
                return new ValidationResult(false, "User must be unique");
            }

            return new ValidationResult(true, null);
        }
    }
}
