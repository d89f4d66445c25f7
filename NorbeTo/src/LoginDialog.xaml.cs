/*
 * Provides the login dialog and the static flows that sign in to a local or remote service.
 * ShowDialog and ChangeUser host a LoginDialog in a ContentDialog kept in the static _dialog,
 * which the Loaded handler and IsValid also use. IsValid makes the actual login attempt with the
 * typed credentials and records whether it succeeded. ServerLogin loops on a remote service,
 * trying the stored credentials, then "guest", then the Windows account, and after each failed
 * pass shows the dialog and retries with what was entered. Login handles the local service with
 * optional auto-logon, and the static Username and Password keep the last accepted credentials.
 */
using System;
using System.Linq;
using System.Security.Permissions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using RenvaVel;
using IPSxCore;
using SydaDor;
using WPFLocalizeExtension.Engine;
using System.Security.Principal;

namespace NorbeTo
{
    /// <summary>
    /// Logique d'interaction pour LoginDialog.xaml
    /// </summary>
    public partial class LoginDialog
    {
        public LoginDialog()
        {
            DataContext = this;
            InitializeComponent();
        }

        public IManagedProjectService CurrentService { get; set; }
        /// <summary>
        /// Set only by IsValid after SecurityManager.Login succeeds; when it is false, ShowDialog
        /// returns null whatever the dialog result.
        /// </summary>
        private bool isUserConnected = false;

        /// <summary>
        /// A single static dialog is shared by ShowDialog, ChangeUser, the Loaded handler and
        /// IsValid, so only one login dialog is tracked at a time.
        /// </summary>
        private static ContentDialog _dialog;
        private static bool startLogin = true;

        public static string Username { get; private set; }
        public static string Password { get; private set; }

        /// <summary>
        /// Returns null if no login succeeded in IsValid, false if the dialog was not accepted, and
        /// otherwise true after storing the entered credentials in Username and Password.
        /// </summary>
        private static bool? ShowDialog(IManagedProjectService service, string username, string description = null)
        {
            Theme.Apply ("RibbonLightStyle", -0.3f);
            var control = new LoginDialog();
            if (!string.IsNullOrEmpty(username))
            {
                control.UsernameBox.Text = username;
                // Places the caret after the prefilled name.
                control.UsernameBox.Select(control.UsernameBox.Text.Length,0);
            }
            control.CurrentService = service;
            _dialog = new ContentDialog(control, LocalizeDictionary.GetString("Login2"), ScrollBarVisibility.Auto, ScrollBarVisibility.Auto, true, true, true)
            {
                Width = 400,
                SizeToContent = SizeToContent.Height,
                ResizeMode = ResizeMode.NoResize,
                Description = description,
				WindowStartupLocation = WindowStartupLocation.CenterScreen,
            };

            var result = _dialog.ShowDialog();
            if (false == control.isUserConnected)
                return null;
            if (!result.HasValue || false == result.Value) return false;
            Username = control.UsernameBox.Text;
            Password = control.PasswordBox.Password;

            return result.Value;
        }

        private void LoginDialog_Loaded(object sender, RoutedEventArgs e)
        {
            // Deferred at Input priority, so activation, keyboard focus on the username and
            // Topmost are applied after loading finishes.
            _dialog.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Input,
                                           new Action(() => { 
                                           _dialog.Activate();
                                           Keyboard.Focus(UsernameBox);
                                           _dialog.Focus();				
					       _dialog.Topmost = true;
                                           }));
        }

        private static bool Login(ILoginService service, string username = null, string password = null)
        {
            var settings = ManagedProjectServiceSettings.Settings;

            // Missing values default to the Windows account name and an empty password, and they
            // are written to settings before the call, so settings hold the last credentials
            // tried.
            settings.CurrentServerUsername = username ?? WindowsIdentity.GetCurrent().Name;
            settings.CurrentServerPassword = password ?? "";
            return SecurityManager.Login(service, settings.CurrentServerUsername , settings.CurrentServerPassword );
        }

        /// <summary>
        /// Returns false for a null or local service, true when security is disabled or a login
        /// succeeds, and null when the service cannot be opened or the dialog is dismissed.
        /// </summary>
        public static bool? ServerLogin(IManagedProjectService service)
        {
            if (service == null)
                return false;

            if (service is ManagedProjectLocalService)
                return false;

            // pas de login s'il n'est pas necessaire
            if (!SecurityManager.SecurityEnabled)
            {
                SecurityManager.Login(null, null, null);
                return true;
            }

            var settings = ManagedProjectServiceSettings.Settings;

            bool result = false;
            var error = string.Empty;

            // The original username is kept because the guest and Windows attempts overwrite
            // settings; it is restored before each dialog so the user sees the stored name.
            var login = settings.CurrentServerUsername;

            while (true)
            {
                error = string.Empty;

                var remoteService = (ManagedProjectRemoteService)service;

                if (false == remoteService.Open())
                {
                    CMessageBox.Show(remoteService.ConnectionError, LocalizeDictionary.GetString("ConnectionError"), eMessageBoxButton.OK, eMessageBoxImage.Error);
                    return null;
                }

                try
                {
                    // Attempts run in order: stored credentials if a username exists, then "guest"
                    // with an empty password, then the Windows account with an empty password.
                    if (!string.IsNullOrEmpty(settings.CurrentServerUsername))
                        result = SecurityManager.Login(service, settings.CurrentServerUsername, settings.CurrentServerPassword);

                    // connexion via Guest
                    if (!result)
                        result = Login(service, "guest");

                    // connexion avec Null
                    if (!result)
                        result = Login(service);
                }
                catch (Exception exc)
                {
                    // An exception ends that pass's attempts; its message is shown in a box and
                    // then passed to the dialog as its description.
                    error = exc.Message;
                    result = false;
                }

                // login successful
                if (result)
                    break;

                if (!string.IsNullOrEmpty(error))
                    CMessageBox.Show(error, LocalizeDictionary.GetString("ConnectionError"), eMessageBoxButton.OK, eMessageBoxImage.Error);

                settings.CurrentServerUsername = login;

                var dialogResult = ShowDialog(service, settings.CurrentServerUsername , error);

                if (dialogResult != true)
                    return null;

                // The entered credentials become the stored ones for the next pass of the loop.
                settings.CurrentServerUsername = Username;
                settings.CurrentServerPassword = Password;
            }

            // error is cleared at the start of each pass and the loop breaks only when result is
            // true, which the catch never leaves set, so this logout runs on every successful exit
            // from the loop.
            if (string.IsNullOrEmpty(error))
                SecurityManager.Logout(service);

            return true;
        }

        public static bool? Login()
        {
            // With security enabled, tries auto-logon as AutoLoggedUser with an empty password,
            // then falls back to the dialog; any non-null dialog result means a login already
            // succeeded in IsValid, so true is returned.
            if (SecurityManager.SecurityEnabled)
            {
                var service = ManagedProjectServiceFacade.LocalService;
                if (service == null) return null;

                var result = false;

                try
                {
                    if (ManagedProjectServiceFacade.AllowAutoLogon)
                    {
                        result = SecurityManager.Login(service, UserSettings.Current.AutoLoggedUser, "");
                    }
                }
                catch (Exception exc)
                {
                    // Only this exact message clears the remembered auto-logon user; any other
                    // exception just falls through to the dialog.
                    if (exc.Message == "Error: unknown user.")
                    {
                        UserSettings.Current.AutoLoggedUser = null;
                    }
                }

                if (result)
                    return true;

                var dialogResult = ShowDialog(service, UserSettings.Current.AutoLoggedUser);
                if (!dialogResult.HasValue) return null;
                return true;
            }
            // pas de login s'il n'est pas necessaire
            SecurityManager.Login(null, null, null);
            return true;
        }

        /// <summary>
        /// Returns whether the dialog was accepted and, if it was, logs in again on the local
        /// service with the entered credentials.
        /// </summary>
        public static bool ChangeUser()
        {
            LoginDialog control = new LoginDialog();

            _dialog = new ContentDialog(control, LocalizeDictionary.GetString("Login2"), ScrollBarVisibility.Auto, ScrollBarVisibility.Auto, true, true, true)
            {
                Width = 400,
                SizeToContent = SizeToContent.Height,
                ResizeMode = ResizeMode.NoResize,
				WindowStartupLocation = WindowStartupLocation.CenterScreen
			};

            var result = _dialog.ShowDialog() == true;
            if (result)
            {
                Username = control.UsernameBox.Text;
                Password = control.PasswordBox.Password;

                SecurityManager.Login(ManagedProjectServiceFacade.LocalService , Username , Password );
            }

            return result;
        }
		
        public override bool IsValid()
        {
            // Returns false while the dialog is not the active window.
            if (!_dialog.IsActive) return false;

            // The password box is disabled while the username contains a backslash.
            PasswordBox.IsEnabled = !UsernameBox.Text.Contains(@"\");

            var result = false;

            try
            {
                // The login attempt happens here on the local service; a thrown message is shown
                // as the dialog description and the result stays false.
                result = SecurityManager.Login(ManagedProjectServiceFacade.LocalService , UsernameBox.Text , PasswordBox.Password );
                isUserConnected = result;
            }
            catch (Exception exc)
            {
                _dialog.Description = exc.Message;
            }

            return result;
        }

        public override bool CanCancel()
        {
            return true;
        }
    }
}
