/*
 * Credential page that fills its password from the shared settings and keeps a caps-lock warning
 * current on load and on every key release. Save stores the password, calls Connect on the
 * settings, and returns their Connected flag, with the message taken from the configuration's last
 * error. Validate stores the password and the document object type and always passes.
 */
using System.Data;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;

using IPSxCore;
using RenvaVel;

using WPFLocalizeExtension.Engine;

namespace DraneTia
{
    /// <summary>
    /// Interaction logic for ConnectToGoogleDocs.xaml
    /// </summary>
    public partial class ConnectToGoogleDocs : WizardPageControl
    {
        [DllImport("User32.dll", CharSet = CharSet.Auto, ExactSpelling = true)]
        public static extern short GetKeyState(int keyCode);

        public ConnectorDrareNoSettings Settings { get; set; }

        public override string GetDescription()
        {
            return LocalizeDictionary.GetString("EnterValidCredentials");
        }

        public override void SetFocus()
        {
            Username.Focus();
        }

        public string Password
        {
            get { return PasswordBox.Password; }
            set { PasswordBox.Password = value; }
        }

        public ConnectToGoogleDocs(ConnectorDrareNoSettings settings)
        {
            Settings = settings;
            DataContext = this;
            InitializeComponent();
            // The true argument lets the handler see key-ups already handled by inner controls, so
            // typing in the password box still refreshes the warning.
            AddHandler(PreviewKeyUpEvent, new KeyEventHandler(OnKeyPressed), true);
            if (Settings != null)
                Password = Settings.Password;

            Loaded += OnLoaded;
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            Username.Focus();
            Refresh();
        }

        private void OnKeyPressed(object sender, KeyEventArgs e)
        {
            Refresh();
        }
        private void Refresh()
        {
            // Masking the widened result keeps both the toggled bit and the pressed bit: 1 gives
            // visible, -128 becomes 0xFF80 and gives visible, 0 gives collapsed.
            bool keyStatus = ((GetKeyState(0x14) & 0xffff) != 0);
            CapsLock.Visibility = keyStatus ? Visibility.Visible : Visibility.Collapsed;
        }

        public override bool Save(Dispatcher dispatcher, out string error)
        {
            error = null;
            Settings.Password = Password;

            Settings.Connect(false);

            DrareNo.ErrorMessage lastError = Settings.config.GetLastError();
            // Both checks must hold, so a lower-level notice leaves error null even when Connected
            // is false.
            if (lastError.Code != DrareNo.ErrorCode.NO_ERROR && lastError.Level == DrareNo.ErrorLevel.ERROR_LEVEL_ERROR)
                error = Settings.GetErrorMessage(lastError);

            return Settings.Connected;
        }

        public override bool Validate()
        {
            Settings.Password = Password;
            Settings.ObjectType = new ObjectType("Document", "Document");
            return true;
        }
    }
}
