/*
 * Wizard pages that collect a target's connection data and connect with it. The constructor fills
 * the fields from the settings. Apply copies the target file name, the protocol code and the field
 * values back into the settings. Validate and Save both go through Apply, so the settings hold the
 * page's values whichever of them runs. Save then connects and turns an error-level failure into
 * the page's error text. Each subclass only fixes the connector file name and, for the FTP pages,
 * a protocol code.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using RenvaVel;
using WPFLocalizeExtension.Engine;

namespace DraneTia
{
    /// <summary>
    /// Base of the "connect to" wizard pages: server, user name and password of the target;
    /// Save copies them into the settings and connects, an error-level failure becomes the
    /// page's error text.
    /// </summary>
    public class ConnectToPage : WizardPageControl
    {
        private readonly TextBox _server = new TextBox();
        private readonly TextBox _username = new TextBox();
        private readonly PasswordBox _password = new PasswordBox();
        private readonly string _target;
        /// <summary>
        /// When non-null, Apply overwrites the target on every call instead of only filling an
        /// empty one.
        /// </summary>
        private readonly string _protocol;

        public ConnectorDrareNoSettings Settings { get; set; }

        /// <summary>target: the connector's file name; protocol: its protocol code, or null.</summary>
        public ConnectToPage(ConnectorDrareNoSettings settings, string target, string protocol = null, bool credentials = true)
        {
            Settings = settings;
            _target = target;
            _protocol = protocol;
            var panel = new StackPanel { Margin = new Thickness(4) };
            // Without credentials the panel stays empty, which Apply checks so that it leaves
            // Server, Username and Password in the settings untouched.
            if (credentials)
            {
                Add(panel, "Server", _server);
                Add(panel, "Username", _username);
                Add(panel, "Password", _password);
            }
            Content = panel;
            // With no settings the fields simply stay empty.
            if (Settings == null) return;
            _server.Text = Settings.Server;
            _username.Text = Settings.Username;
            _password.Password = Settings.Password;
        }

        /// <summary>
        /// textKey is a resource key: the label shown above the control is its localized text.
        /// </summary>
        private static void Add(Panel panel, string textKey, Control control)
        {
            panel.Children.Add(new TextBlock { Text = LocalizeDictionary.GetString(textKey), Margin = new Thickness(0, 4, 0, 2) });
            panel.Children.Add(control);
        }

        public override string GetDescription() => LocalizeDictionary.GetString("EnterValidCredentials");

        public override void SetFocus() => _server.Focus();

        public override bool Validate()
        {
            // Copies the entered values into the settings before the wizard moves on; the page
            // never refuses.
            Apply();
            return true;
        }

        public override bool Save(Dispatcher dispatcher, out string error)
        {
            error = null;
            // Apply reads WPF controls, which may only be touched on the thread that owns them, so
            // it runs through the dispatcher when Save is called from another thread.
            dispatcher.Invoke(Apply);
            Settings.Connect(false);
            // Only an error-level failure with a real code becomes the message; a warning or
            // ErrorCode.None leaves error null, and so does a missing Config, which gives a null
            // lastError.
            DrareNo.ErrorMessage lastError = Settings.Config?.GetLastError();
            if (lastError != null && lastError.Code != DrareNo.ErrorCode.None && lastError.Level == DrareNo.ErrorLevel.Error)
                error = Settings.GetErrorMessage(lastError);
            // The result is the connection state, so a failed connect without an error-level
            // message returns false with error still null.
            return Settings.Connected;
        }

        private void Apply()
        {
            // Example: on the SFTP page Target and Name become "drareno.FTP.dll" and Protocol
            // becomes "2" on every Apply; a page without a protocol writes its file only while
            // Target is null or empty, keeping a target chosen earlier.
            if (string.IsNullOrEmpty(Settings.Target) || _protocol != null)
                Settings.Target = Settings.Name = _target;
            if (_protocol != null)
                Settings.Protocol = _protocol;
            // The cloud page has no fields, so its empty boxes must not overwrite stored
            // credentials.
            if (Content is StackPanel panel && panel.Children.Count == 0)
                return;
            Settings.Server = _server.Text;
            Settings.Username = _username.Text;
            Settings.Password = _password.Password;
        }
    }

    public class ConnectToCMIS : ConnectToPage { public ConnectToCMIS(ConnectorDrareNoSettings settings) : base(settings, "DrareNo.CMIS.dll") { } }
    public class ConnectToFileNet : ConnectToPage { public ConnectToFileNet(ConnectorDrareNoSettings settings) : base(settings, "DrareNo.FileNet.dll") { } }
    public class ConnectToMFiles : ConnectToPage { public ConnectToMFiles(ConnectorDrareNoSettings settings) : base(settings, "DrareNo.MFiles.dll") { } }
    public class ConnectToTorroVan : ConnectToPage { public ConnectToTorroVan(ConnectorDrareNoSettings settings) : base(settings, "DrareNo.TorroVan.dll") { } }
    public class ConnectToLanvaLio : ConnectToPage { public ConnectToLanvaLio(ConnectorDrareNoSettings settings) : base(settings, "DrareNo.LanvaLio.dll") { } }
    public class ConnectToEvvaTro : ConnectToPage { public ConnectToEvvaTro(ConnectorDrareNoSettings settings) : base(settings, "DrareNo.EvvaTro.dll") { } }
    public class ConnectToIRISDocumentServer : ConnectToPage { public ConnectToIRISDocumentServer(ConnectorDrareNoSettings settings) : base(settings, "DrareNo.IRISDocumentServer.dll") { } }
    public class ConnectToSharePoint : ConnectToPage { public ConnectToSharePoint(ConnectorDrareNoSettings settings) : base(settings, "DrareNo.SharePoint.dll") { } }
    public class ConnectToTherefore : ConnectToPage { public ConnectToTherefore(ConnectorDrareNoSettings settings) : base(settings, "DrareNo.Therefore.dll") { } }
    /// <summary>
    /// The three FTP pages share one connector file and differ only by the protocol code "0", "1"
    /// or "2".
    /// </summary>
    public class ConnectToFTP : ConnectToPage { public ConnectToFTP(ConnectorDrareNoSettings settings) : base(settings, "drareno.FTP.dll", "0") { } }
    public class ConnectToFTPS : ConnectToPage { public ConnectToFTPS(ConnectorDrareNoSettings settings) : base(settings, "drareno.FTP.dll", "1") { } }
    public class ConnectToSFTP : ConnectToPage { public ConnectToSFTP(ConnectorDrareNoSettings settings) : base(settings, "drareno.FTP.dll", "2") { } }

    /// <summary>Cloud targets sign in through their own (OAuth) page when connecting: no fields here.</summary>
    public class ConnectToCloud : ConnectToPage { public ConnectToCloud(ConnectorDrareNoSettings settings) : base(settings, settings?.Target, null, false) { } }
}
