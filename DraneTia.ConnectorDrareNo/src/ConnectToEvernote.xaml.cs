/*
 * Credential page that fills its password box from the shared settings, focuses the user name once
 * loaded, and on Validate copies the typed password back into those settings.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

using IPSxCore;
using RenvaVel;

namespace DraneTia
{
    /// <summary>
    /// Interaction logic for ConnectToEvernote.xaml
    /// </summary>
    public partial class ConnectToEvernote : WizardPageControl
    {
        public ConnectorDrareNoSettings Settings { get; set; }

        public string Password
        {
            get { return PasswordBox.Password; }
            set { PasswordBox.Password = value; }
        }

        public ConnectToEvernote(ConnectorDrareNoSettings settings)
        {
            Settings = settings;
            DataContext = this;
            InitializeComponent();
            if (Settings != null)
                Password = Settings.Password;
            Loaded += OnLoaded;
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            Username.Focus();
        }

        public override bool Validate()
        {
            // Validation never fails; it only stores the current entry so later steps read it from
            // the settings.
            Settings.Password = Password;
            return true;
        }
    }
}
