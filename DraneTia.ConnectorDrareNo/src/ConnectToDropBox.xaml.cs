/*
 * Credential page that fills its password box from the shared settings and focuses the user name
 * once loaded. On Save it copies the typed password back, calls Connect, and returns the Connected
 * flag, with a message only when the last error is at error level.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

using IPSxCore;
using RenvaVel;

using WPFLocalizeExtension.Engine;

namespace DraneTia
{
    /// <summary>
    /// Interaction logic for ConnectToDropBox.xaml
    /// </summary>
    public partial class ConnectToDropBox : WizardPageControl
    {
        public ConnectorDrareNoSettings Settings { get; set; }

        public string Password
        {
            get { return PasswordBox.Password; }
            set { PasswordBox.Password = value; }
        }

        public ConnectToDropBox(ConnectorDrareNoSettings settings)
        {
            Settings = settings;
            DataContext = this;
            // Named controls exist only after InitializeComponent, so the password can be filled
            // only from here on, and only when settings were given.
            InitializeComponent();
            if (Settings != null)
                Password = Settings.Password;
            Loaded += OnLoaded;
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            Username.Focus();
        }


        public override bool Save(Dispatcher dispatcher, out string error)
        {
            error = null;
            // The password must be stored before Connect, which works from the settings object.
            Settings.Password = Password;

            Settings.Connect(false);

            DrareNo.ErrorMessage lastError = Settings.config.GetLastError();
            if (lastError.Code != DrareNo.ErrorCode.NO_ERROR && lastError.Level == DrareNo.ErrorLevel.ERROR_LEVEL_ERROR)
                error = Settings.GetErrorMessage(lastError);

            return Settings.Connected;
        }

        public override bool Validate()
        {
            Settings.Password = Password;
            return true;
        }
    }
}
