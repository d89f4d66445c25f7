/*
 * Credential page of a connection wizard that fills its password box from the shared settings
 * object and shows a caps-lock warning that follows the keyboard. On Save it writes the password
 * back into that object, asks it to connect, and turns the configuration's last error into the
 * message the wizard shows. Validate only copies the password and sets the document object type,
 * so it never holds the page back.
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
    /// Interaction logic for ConnectToBoxNet.xaml
    /// </summary>
    public partial class ConnectToBoxNet : WizardPageControl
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

        public ConnectToBoxNet(ConnectorDrareNoSettings settings)
        {
            Settings = settings;
            DataContext = this;
            InitializeComponent();
            // Passing true runs the handler even for key-ups that a child control, such as the
            // password box, already marked handled, so the warning refreshes while typing.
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
            // The short result is widened to int and masked to its 16 bits, so a toggled reading
            // of 1 or a held-down reading such as -128 (0xFF80 after masking) shows the warning,
            // and only 0 hides it.
            bool keyStatus = ((GetKeyState(0x14) & 0xffff) != 0);
            CapsLock.Visibility = keyStatus ? Visibility.Visible : Visibility.Collapsed;
        }

        public override bool Save(Dispatcher dispatcher, out string error)
        {
            error = null;
            Settings.Password = Password;

            Settings.Connect(false);

            DrareNo.ErrorMessage lastError = Settings.config.GetLastError();
            // Only a real error sets the message; a warning leaves error null, and the result
            // still comes from Connected.
            if (lastError.Code != DrareNo.ErrorCode.NO_ERROR && lastError.Level == DrareNo.ErrorLevel.ERROR_LEVEL_ERROR)
                error = Settings.GetErrorMessage(lastError);

            return Settings.Connected;
        }

        public override bool IsValid()
        {
            return true;
        }

        public override bool Validate()
        {
            Settings.Password = Password;
            Settings.ObjectType = new ObjectType("Document", "Document");
            return true;
        }
    }
}
