/*
 * Shows a modal dialog that edits one Config.Connection in place and saves it only after a
 * successful connection attempt. Init copies the record into the controls and clears the edit
 * flags. From then on, host, username and password edits only raise those flags, while the
 * protocol, authentication mode, key path, certificate, fingerprint and host-key checkbox handlers
 * write straight to _connection. After each edit UpdateControls works out which controls are
 * enabled from the protocol, the authentication mode, the flags and IsReady. Connect and OK both
 * push every field to the connection as string parameters and call Connect, and OK then copies the
 * fields back and closes.
 */
using System.Windows.Forms;
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using Protocol = DrareNo.FTP.ConnectionType;

namespace DrareNo.FTP
{
    /// <summary>
    /// Edits one Config.Connection in place. Save is allowed only after a successful test
    /// connection made with the current host, username and password.
    /// </summary>
    class DlgConnection : Form {
        /// <summary>
        /// Used only to show the log after a failed connect and to report certificate errors.
        /// </summary>
        private Config _config;
        /// <summary>
        /// Set by username and password edits and cleared by Init and btnConnect_Click. While it is
        /// set, OK stays disabled, and btnOk_Click reconnects before saving.
        /// </summary>
        private bool _modified;
        /// <summary>
        /// Set only by host edits. It keeps OK disabled and Connect enabled until a connect attempt
        /// clears it. The reconnect test in btnOk_Click does not read it.
        /// </summary>
        private bool _modifiedServer;
        /// <summary>
        /// The record being edited. Several handlers write to it as soon as a control changes, so
        /// those values are already on it whichever button closes the dialog.
        /// </summary>
        private Config.Connection _connection;
        /// <summary>
        /// Created once per Init and reused by btnKey_Click, so the picker keeps its settings
        /// between clicks.
        /// </summary>
        private OpenFileDialog _openFileDialog;
        /// <summary>
        /// Folder of the last key file picked. It is null until the first pick in this dialog.
        /// </summary>
        private string _currentDirectory;

        /// <summary>
        /// Owns imageList1 and is disposed in Dispose.
        /// </summary>
        private IContainer components;
        private TextBox ctlName;
        private Label label4;
        private Button btnCancel;
        private Button btnOk;
        private ImageList imageList1;
        private Label lblText;
        private Label lblIcon;
        private Label lblHost;
        private TextBox ctlHost;
        private Label lblUsername;
        private TextBox ctlUsername;
        private Button btnConnect;
        private GroupBox gbxDetails;
        private Label lblType;
        private ComboBox cbxType;
        private GroupBox gbxServer;
        private TextBox ctlPort;
        private Label lblPort;
        private GroupBox gbxSecurity;
        private Label lblAuthentication;
        private RadioButton rbtPassword;
        private RadioButton rbtKey;
        private TextBox ctlPassword;
        private RadioButton rbtCertificate;
        private Button btnKey;
        private TextBox ctlKey;
        private Button btnCertificate;
        private TextBox ctlCertificate;
        private CheckBox chkDisableStrictHostKeyVerification;
        private TextBox ctlFingerprint;
        private Label lblFingerprint;
        private Label lblPassword;

        /// <summary>
        /// Only builds the controls. Init must be called before the dialog is shown, because the
        /// handlers read _connection.
        /// </summary>
        public DlgConnection() {
            
            InitializeComponent();

            ActiveControl = ctlName;
        }

        /// <summary>
        /// Must run before the dialog is shown. The event handlers and UpdateControls all
        /// dereference _connection.
        /// </summary>
        public void Init(Config config, Config.Connection connection) {
            _config     = config;
            _connection = connection;

            ctlName.Text = connection.Name;
            // Setting the index fires cbxType_SelectedIndexChanged, which overwrites the port with
            // 21 or 22. So the saved port must be written after this line, and _connection must
            // already be assigned.
            cbxType.SelectedIndex = (int)connection.Protocol;
            ctlHost.Text = connection.Host;
            // A stored port of zero or less shows as an empty box, which OK saves back as 0.
            ctlPort.Text = (connection.Port > 0? connection.Port.ToString() : "");
            ctlFingerprint.Text = connection.HostKeyFingerprint;
            ctlUsername.Text = connection.Username;
            // Setting a radio button fires its CheckedChanged handler, which writes the same mode
            // back to _connection and calls UpdateControls. A mode outside the three cases leaves
            // the radio buttons as the designer set them.
            switch (connection.AuthenticationMode) {
            case AuthenticationMode.Password:
                rbtPassword.Checked = true;
                break;
            case AuthenticationMode.Key:
                rbtKey.Checked = true;
                break;
            case AuthenticationMode.Certificate:
                rbtCertificate.Checked = true;
                break;
            }
            // This assignment and the ones above fire the TextChanged handlers. The flags they set
            // are cleared further down.
            ctlPassword.Text = connection.Password;
            ctlKey.Text = connection.KeyPath;
            // Stored certificate keys have the form "serial:issuer@subject". The box shows the
            // part after the first "@CN=", or the whole key when there is none. For example,
            // "0A1B:CN=Ca@CN=Client" shows as "Client". Tag keeps the full key for saving.
            if(!string.IsNullOrEmpty(connection.CertificatePath)) {
                ctlCertificate.Tag = connection.CertificatePath;
                // The search runs on an upper-cased copy, so "@cn=" also matches, but the text is
                // cut from the original string, so "0A1B:CN=Ca@cn=Client" still shows "Client".
                int cnIndex = connection.CertificatePath.ToUpper().IndexOf("@CN=");
                // Adding 4 skips the four characters of "@CN=".
                ctlCertificate.Text = cnIndex >= 0 ? connection.CertificatePath.Substring(cnIndex + 4) : connection.CertificatePath;
            }            
            chkDisableStrictHostKeyVerification.Checked = connection.DisableStrictHostKeyVerification;

            // Filling the text boxes fires their TextChanged handlers, which set these flags. They
            // are cleared afterwards so a freshly loaded connection counts as unedited.
            _modifiedServer = _modified = false;
            _openFileDialog = new OpenFileDialog();
            // Applies the enabled states for the loaded protocol. For FTP and FTPS this also
            // forces password mode onto _connection.
            UpdateControls();
        }

        /// <summary>
        /// Connect is disabled for any protocol value outside the three handled cases.
        /// </summary>
        private bool CanEnableBtnConnect() {
            switch(_connection.Protocol) {
            case Protocol.Ftp:
            case Protocol.Ftps:
            case Protocol.Sftp:
                // Connect needs a host and is offered only when something was edited or the last
                // attempt did not succeed. Only host, username and password edits set these flags;
                // the other fields write straight to _connection.
                return ctlHost.Text.Length > 0 && (_modifiedServer || _modified || !_connection.IsReady());
            default:
                return false;
            }
        }

        /// <summary>
        /// For example, a name of "Home", a ready connection and no flags give true. Typing one
        /// character in the host box sets _modifiedServer and returns false until Connect is
        /// pressed again.
        /// </summary>
        private bool CanEnableBtnOk() {
            // OK requires a name and a successful connection with no host, username or password
            // edits since that connection.
            return ctlName.Text.Length > 0 && !_modifiedServer && !_modified && _connection.IsReady();
        }

        /// <summary>
        /// Runs after nearly every edit, so it must stay free of side effects beyond control state
        /// and the FTP/FTPS password switch. A protocol outside the three cases leaves the previous
        /// enabled states in place.
        /// </summary>
        public void UpdateControls() {
            btnConnect.Enabled = CanEnableBtnConnect();
            // Username and password apply to every protocol, so they are enabled before the
            // switch. The cases repeat this.
            ctlUsername.Enabled = true;
            ctlPassword.Enabled = true;
            switch(_connection.Protocol) {
            case Protocol.Ftp:
                ctlHost.Enabled = true;
                ctlPort.Enabled = true;
                gbxSecurity.Enabled = true;
                ctlUsername.Enabled = true;
                ctlPassword.Enabled = true;
                rbtPassword.Enabled = true;
                // FTP and FTPS support only password login. Checking the box fires
                // rbtPassword_CheckedChanged, which sets the mode and re-enters this method. It
                // stops there because the event fires only when the state changes.
                rbtPassword.Checked = true;
                ctlKey.Enabled = false;
                rbtKey.Enabled = false;
                ctlCertificate.Enabled = false;
                rbtCertificate.Enabled = false;
                btnKey.Enabled = false;
                btnCertificate.Enabled = false;                
                ctlFingerprint.Enabled = false;
                chkDisableStrictHostKeyVerification.Enabled = false;
                break;
            case Protocol.Ftps:
                ctlHost.Enabled = true;
                ctlPort.Enabled = true;
                gbxSecurity.Enabled = true;
                ctlUsername.Enabled = true;
                ctlPassword.Enabled = true;
                rbtPassword.Enabled = true;
                rbtPassword.Checked = true;
                ctlKey.Enabled = false;
                rbtKey.Enabled = false;
                ctlCertificate.Enabled = false;
                rbtCertificate.Enabled = false;
                btnKey.Enabled = false;
                btnCertificate.Enabled = false;                
                ctlFingerprint.Enabled = false;
                chkDisableStrictHostKeyVerification.Enabled = false;
                break;
            case Protocol.Sftp:
                ctlHost.Enabled = true;
                ctlPort.Enabled = true;
                gbxSecurity.Enabled = true;
                ctlUsername.Enabled = true;
                ctlPassword.Enabled = true;
                rbtPassword.Enabled = true;
                // The key and certificate inputs follow the mode stored on _connection, which the
                // radio handlers update before they call this method.
                ctlKey.Enabled = (_connection.AuthenticationMode == AuthenticationMode.Key);
                rbtKey.Enabled = true;
                ctlCertificate.Enabled = (_connection.AuthenticationMode == AuthenticationMode.Certificate);
                rbtCertificate.Enabled = true;
                btnKey.Enabled = (_connection.AuthenticationMode == AuthenticationMode.Key);
                btnCertificate.Enabled = (_connection.AuthenticationMode == AuthenticationMode.Certificate);                
                chkDisableStrictHostKeyVerification.Enabled = true;
                // The fingerprint is only editable while strict host key checking is on.
                ctlFingerprint.Enabled = !chkDisableStrictHostKeyVerification.Checked;
                break;
            }
            // The "not connected" text and its warning icon show whenever the connection is not
            // ready.
            lblText.Visible = !_connection.IsReady();
            lblIcon.Visible = !_connection.IsReady();

            // Worked out last so it sees the flags and readiness as they stand after the switch.
            btnOk.Enabled = CanEnableBtnOk();
        }

        /// <summary>
        /// Sends the current control values as string parameters, then tries to connect. The dialog
        /// stays open either way.
        /// </summary>
        private void btnConnect_Click(object sender, EventArgs e) {
            // The protocol is sent as the combo index. The combo items (FTP, FTPs, sFTP) must stay
            // in the same order as the Protocol values, which are also cast from the index here
            // and in the save step.
            _connection.SetParameter("protocol",                       cbxType.SelectedIndex.ToString());
            _connection.SetParameter("server",                         ctlHost.Text);
            // The port is sent as raw text here. It is checked for being a number only in
            // btnOk_Click.
            _connection.SetParameter("port",                           ctlPort.Text);
            _connection.SetParameter("hostkeyfingerprint",             ctlFingerprint.Text);
            _connection.SetParameter("username",                       ctlUsername.Text);
            if (rbtPassword.Checked)
                _connection.SetParameter("authmode", ((int)AuthenticationMode.Password).ToString());
            else if (rbtKey.Checked)
                _connection.SetParameter("authmode", ((int)AuthenticationMode.Key).ToString());
            else if (rbtCertificate.Checked)
                _connection.SetParameter("authmode", ((int)AuthenticationMode.Certificate).ToString());
            _connection.SetParameter("password",                       ctlPassword.Text);
            _connection.SetParameter("keypath",                        ctlKey.Text);
            // Sends the full key kept in Tag, or an empty string when no certificate was loaded or
            // picked.
            _connection.SetParameter("certpath",                       ctlCertificate.Tag?.ToString() ?? "");
            // Sends "True" when checked and null otherwise.
            _connection.SetParameter("disablestricthostkeyverification", chkDisableStrictHostKeyVerification.Checked ? true.ToString() : null);

            if (!_connection.Connect())
                _config.DisplayLog();

            // Flags are cleared even when the connect fails. Connect then stays enabled only
            // because the connection is not ready, and OK stays disabled.
            _modified = _modifiedServer = false;
            UpdateControls();
        }

        /// <summary>
        /// Host edits use their own flag. CanEnableBtnOk refuses OK while it is set, which forces a
        /// new connect to the changed host.
        /// </summary>
        private void ctlHost_TextChanged(object sender, EventArgs e) {
            _modifiedServer = true;
            UpdateControls();
        }

        private void ctlUsername_TextChanged(object sender, EventArgs e) {
            _modified = true;
            UpdateControls();
        }

        private void ctlPassword_TextChanged(object sender, EventArgs e) {
            _modified = true;
            UpdateControls();
        }

        /// <summary>
        /// Saves the dialog. It connects first if needed and copies fields back only once the
        /// connection is ready.
        /// </summary>
        private void btnOk_Click(object sender, EventArgs e) {
            // Reconnects on OK if there is no working connection yet or the username or password
            // changed since the last one.
            if(!_connection.IsReady() || (_modified== true)) {
                _connection.SetParameter("protocol", cbxType.SelectedIndex.ToString());
                _connection.SetParameter("server", ctlHost.Text);
                _connection.SetParameter("port", ctlPort.Text);
                _connection.SetParameter("hostkeyfingerprint", ctlFingerprint.Text);
                _connection.SetParameter("username", ctlUsername.Text);
                if (rbtPassword.Checked)
                    _connection.SetParameter("authmode", ((int)AuthenticationMode.Password).ToString());
                else if (rbtKey.Checked)
                    _connection.SetParameter("authmode", ((int)AuthenticationMode.Key).ToString());
                else if (rbtCertificate.Checked)
                    _connection.SetParameter("authmode", ((int)AuthenticationMode.Certificate).ToString());
                _connection.SetParameter("password", ctlPassword.Text);
                _connection.SetParameter("keypath", ctlKey.Text);
                // The certificate is kept only if the box still shows a name and a key chosen
                // earlier is in Tag. Clearing the box drops the certificate.
                if (!string.IsNullOrEmpty(ctlCertificate.Text) && ctlCertificate.Tag != null)
                    _connection.SetParameter("certpath", ctlCertificate.Tag.ToString() );
                else
                    _connection.SetParameter("certpath", "");
                _connection.SetParameter("disablestricthostkeyverification", chkDisableStrictHostKeyVerification.Checked ? true.ToString() : null);

                if(!_connection.Connect())
                    _config.DisplayLog();
            }

            // Fields are copied back only after a successful connection. Otherwise the dialog
            // stays open with the log shown.
            if(_connection.IsReady()) {
                // An empty box leaves port at 0. Otherwise TryParse must succeed, so "2222" gives
                // 2222 and "abc" shows the warning and keeps the dialog open.
                int port = 0;
                if(!string.IsNullOrEmpty(ctlPort.Text) && !int.TryParse(ctlPort.Text, out port)) {
                    MessageBox.Show(this, "The port must be a number.", Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }
                _connection.Name        = ctlName.Text;
                // The protocol is cast straight from the combo index, the same mapping used in
                // cbxType_SelectedIndexChanged.
                _connection.Protocol    = (Protocol)cbxType.SelectedIndex;
                _connection.Host        = ctlHost.Text;
                // An empty port is saved as 0, which Init shows as an empty box. Non-numeric text
                // was rejected above before anything was copied.
                _connection.Port        = port;
                _connection.HostKeyFingerprint = ctlFingerprint.Text;
                _connection.Username    = ctlUsername.Text;
                if (rbtPassword.Checked)
                    _connection.AuthenticationMode = AuthenticationMode.Password;
                else if (rbtKey.Checked)
                    _connection.AuthenticationMode = AuthenticationMode.Key;
                else if (rbtCertificate.Checked)
                    _connection.AuthenticationMode = AuthenticationMode.Certificate;
                _connection.Password    = ctlPassword.Text;
                _connection.KeyPath     = ctlKey.Text;
                if (!string.IsNullOrEmpty(ctlCertificate.Text) && ctlCertificate.Tag != null)
                    _connection.CertificatePath = ctlCertificate.Tag.ToString();
                else
                    _connection.CertificatePath = "";
                _connection.DisableStrictHostKeyVerification = chkDisableStrictHostKeyVerification.Checked;

                // The flags are not cleared here because the form is closed right after.
                DialogResult = DialogResult.OK;
                // Disposing the form after setting DialogResult closes it and returns OK to the
                // caller.
                Dispose();
            }
        }

        /// <summary>
        /// Renaming sets no flag and calls only CanEnableBtnOk, so a new name can be saved without
        /// reconnecting.
        /// </summary>
        private void ctlName_TextChanged(object sender, EventArgs e) {
            btnOk.Enabled = CanEnableBtnOk();
        }

        private void cbxType_SelectedIndexChanged(object sender, EventArgs e) {
            // The protocol is stored before UpdateControls runs so it sees the new choice.
            // Changing the type always replaces the port with the protocol's default, losing any
            // custom value.
            _connection.Protocol = (Protocol)cbxType.SelectedIndex;

            // A protocol value outside the three cases leaves the port text unchanged.
            switch(_connection.Protocol) {
            case Protocol.Sftp:
                ctlPort.Text = "22";
                break;
            case Protocol.Ftp:
            case Protocol.Ftps:
                ctlPort.Text = "21";
                break;
            }

            UpdateControls();
        }

        /// <summary>
        /// When the selection moves between radio buttons, the handler of the button being cleared
        /// also runs. It changes nothing on _connection but still calls UpdateControls.
        /// </summary>
        private void rbtPassword_CheckedChanged(object sender, EventArgs e) {
            if(rbtPassword.Checked)
                _connection.AuthenticationMode = AuthenticationMode.Password;
            UpdateControls();
        }

        private void rbtKey_CheckedChanged(object sender, EventArgs e) {
            if(rbtKey.Checked)
                _connection.AuthenticationMode = AuthenticationMode.Key;
            UpdateControls();
        }

        private void rbtCertificate_CheckedChanged(object sender, EventArgs e) {
            if(rbtCertificate.Checked)
                _connection.AuthenticationMode = AuthenticationMode.Certificate;
            UpdateControls();
        }

        /// <summary>
        /// Key path edits write straight to _connection and set no flag, so choosing a key does not
        /// by itself re-enable Connect.
        /// </summary>
        private void ctlKey_TextChanged(object sender, EventArgs e) {
            _connection.KeyPath = ctlKey.Text;
            UpdateControls();
        }

        private void ctlCertificate_TextChanged(object sender, EventArgs e) {
            // Text typed by hand leaves Tag null, so only a picked certificate changes the stored
            // path.
            if (ctlCertificate.Tag != null)
                _connection.CertificatePath = ctlCertificate.Tag.ToString();
            UpdateControls();
        }

        /// <summary>
        /// Calling UpdateControls here enables or disables the fingerprint box to match the
        /// checkbox.
        /// </summary>
        private void chkDisableStrictHostKeyVerification_CheckedChanged(object sender, EventArgs e) {
            _connection.DisableStrictHostKeyVerification = chkDisableStrictHostKeyVerification.Checked;
            UpdateControls();
        }

        /// <summary>
        /// Fingerprint edits go straight to _connection and set no flag. Connect and OK send this
        /// text again anyway.
        /// </summary>
        private void ctlFingerprint_TextChanged(object sender, EventArgs e) {
            _connection.HostKeyFingerprint = ctlFingerprint.Text;
            UpdateControls();
        }

        /// <summary>
        /// Lets the user pick a key file and puts its full path in ctlKey.
        /// </summary>
        private void btnKey_Click(object sender, EventArgs e) {

            // Reopens in the last folder a key was taken from, or the Desktop if that folder no
            // longer exists. RestoreDirectory is off so the chosen folder is not reset.
            _openFileDialog.InitialDirectory = _currentDirectory != null && Directory.Exists(_currentDirectory) ? _currentDirectory : Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
            _openFileDialog.RestoreDirectory = false;

            if (_openFileDialog.ShowDialog() == DialogResult.OK) {
                // Remembers the folder so the next Browse opens there.
                _currentDirectory = Path.GetDirectoryName(_openFileDialog.FileName);

                // Setting Text fires ctlKey_TextChanged, which stores the path on _connection.
                ctlKey.Text = _openFileDialog.FileName;
                Invalidate();
            }
        }

        /// <summary>
        /// Lets the user pick a client certificate from the current user's personal store. It keeps
        /// the full key in ctlCertificate.Tag and shows a short name in the box.
        /// </summary>
        private void btnCertificate_Click(object sender, EventArgs e) {

            System.Security.Cryptography.X509Certificates.X509Store store = new System.Security.Cryptography.X509Certificates.X509Store("MY", System.Security.Cryptography.X509Certificates.StoreLocation.CurrentUser);

            // OpenExistingOnly opens the store without creating it if it is missing.
            store.Open(System.Security.Cryptography.X509Certificates.OpenFlags.OpenExistingOnly);
            System.Security.Cryptography.X509Certificates.X509Certificate2Collection storeCertificates = store.Certificates;
            // Keeps only certificates valid at the current time. The false argument skips chain
            // validation.
            System.Security.Cryptography.X509Certificates.X509Certificate2Collection validCertificates = storeCertificates.Find(System.Security.Cryptography.X509Certificates.X509FindType.FindByTimeValid, DateTime.Now, false);
            // Narrows the list to certificates whose extended key usage includes client
            // authentication, as needed for logging in with a certificate.
            System.Security.Cryptography.X509Certificates.X509Certificate2Collection clientCertificates = validCertificates.Find(System.Security.Cryptography.X509Certificates.X509FindType.FindByApplicationPolicy, "1.3.6.1.5.5.7.3.2", false);

            // Shows the system certificate picker. Cancelling returns an empty collection, so the
            // loop below does not run and the certificate fields stay unchanged.
            System.Security.Cryptography.X509Certificates.X509Certificate2Collection selectedCertificates = System.Security.Cryptography.X509Certificates.X509Certificate2UI.SelectFromCollection(
                                                                                                        clientCertificates,
                                                                                                        "Certificate Select",
                                                                                                        "Select a certificate from the following list",
                                                                                                 System.Security.Cryptography.X509Certificates.X509SelectionFlag.SingleSelection);
            foreach (System.Security.Cryptography.X509Certificates.X509Certificate2 x509 in selectedCertificates) {
                try {
                    // This key format is what Init parses back by splitting on '@'. The subject,
                    // minus its first three characters (for example "CN="), becomes the displayed
                    // name.
                    string keyName = string.Format("{0}:{1}@{2}", x509.SerialNumber, x509.Issuer, x509.Subject);
                    string shortName = x509.Subject;
                    // Releases the certificate's resources once the needed strings have been read.
                    x509.Reset();

                    if (!string.IsNullOrEmpty(keyName)) {
                        // Tag is set before Text because setting Text fires
                        // ctlCertificate_TextChanged, which copies Tag to
                        // _connection.CertificatePath.
                        ctlCertificate.Tag = keyName;
                        // Drops the first three characters of the subject. For example,
                        // "CN=Client" shows as "Client".
                        ctlCertificate.Text = shortName.Substring(3);
                    }
                }
                catch (System.Security.Cryptography.CryptographicException ex) {
                    // Reports the failure through the configuration's error handler with the
                    // crypto error code. The certificate fields stay unchanged.
                    _config.Err(ErrorCode.CryptoError, "Exception occurs while getting certificate details.", ex);
                }

                // Only the first selected certificate is used; the picker allows a single
                // selection anyway.
                break;
            }

            // Closes the store after the first selected certificate has been handled.
            store.Close();
        }

        /// <summary>
        /// Releases the designer components, which here hold only imageList1, then lets the base
        /// class dispose the form and its controls.
        /// </summary>
        protected override void Dispose(bool disposing) {
            if (disposing && (components != null))
                components.Dispose();
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds and lays out the controls and wires their events. The order of the cbxType items
        /// defines the protocol indexes used elsewhere. ctlPort gets no TextChanged handler, so
        /// port edits set no flag and do not enable Connect.
        /// </summary>
        private void InitializeComponent() {
            this.components = new Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(DlgConnection));
            this.ctlName = new TextBox();
            this.label4 = new Label();
            this.btnCancel = new Button();
            this.btnOk = new Button();
            this.lblText = new Label();
            this.lblIcon = new Label();
            this.imageList1 = new ImageList(this.components);
            this.lblHost = new Label();
            this.ctlHost = new TextBox();
            this.lblUsername = new Label();
            this.ctlUsername = new TextBox();
            this.btnConnect = new Button();
            this.gbxDetails = new GroupBox();
            this.lblType = new Label();
            this.cbxType = new ComboBox();
            this.gbxServer = new GroupBox();
            this.ctlFingerprint = new TextBox();
            this.lblFingerprint = new Label();
            this.chkDisableStrictHostKeyVerification = new CheckBox();
            this.ctlPort = new TextBox();
            this.lblPort = new Label();
            this.gbxSecurity = new GroupBox();
            this.lblPassword = new Label();
            this.btnCertificate = new Button();
            this.ctlCertificate = new TextBox();
            this.rbtCertificate = new RadioButton();
            this.btnKey = new Button();
            this.ctlKey = new TextBox();
            this.lblAuthentication = new Label();
            this.rbtPassword = new RadioButton();
            this.rbtKey = new RadioButton();
            this.ctlPassword = new TextBox();
            this.gbxDetails.SuspendLayout();
            this.gbxServer.SuspendLayout();
            this.gbxSecurity.SuspendLayout();
            this.SuspendLayout();
            // 
            // ctlName
            // 
            this.ctlName.Location = new Point(68, 19);
            this.ctlName.Name = "ctlName";
            this.ctlName.Size = new Size(376, 20);
            this.ctlName.TabIndex = 0;
            this.ctlName.TextChanged += new EventHandler(this.ctlName_TextChanged);
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new Point(6, 22);
            this.label4.Name = "label4";
            this.label4.Size = new Size(35, 13);
            this.label4.TabIndex = 35;
            this.label4.Text = "Name";
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.btnCancel.AutoSize = true;
            this.btnCancel.DialogResult = DialogResult.Cancel;
            this.btnCancel.Location = new Point(390, 474);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new Size(75, 23);
            this.btnCancel.TabIndex = 2;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            // 
            // btnOk
            // 
            this.btnOk.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.btnOk.AutoSize = true;
            this.btnOk.Location = new Point(309, 474);
            this.btnOk.Name = "btnOk";
            this.btnOk.Size = new Size(75, 23);
            this.btnOk.TabIndex = 1;
            this.btnOk.Text = "OK";
            this.btnOk.UseVisualStyleBackColor = true;
            this.btnOk.Click += new EventHandler(this.btnOk_Click);
            // 
            // lblText
            // 
            this.lblText.Location = new Point(33, 448);
            this.lblText.Name = "lblText";
            this.lblText.Size = new Size(265, 23);
            this.lblText.TabIndex = 41;
            this.lblText.Text = "not connected";
            // 
            // lblIcon
            // 
            this.lblIcon.ImageAlign = ContentAlignment.MiddleLeft;
            this.lblIcon.ImageIndex = 0;
            this.lblIcon.ImageList = this.imageList1;
            this.lblIcon.Location = new Point(12, 448);
            this.lblIcon.Name = "lblIcon";
            this.lblIcon.Size = new Size(18, 16);
            this.lblIcon.TabIndex = 40;
            // 
            // imageList1
            // 
            this.imageList1.ImageStream = (ImageListStreamer)resources.GetObject("imageList1.ImageStream");
            this.imageList1.TransparentColor = Color.Lime;
            this.imageList1.Images.SetKeyName(0, "warning_16x16.bmp");
            // 
            // lblHost
            // 
            this.lblHost.AutoSize = true;
            this.lblHost.Location = new Point(6, 22);
            this.lblHost.Name = "lblHost";
            this.lblHost.Size = new Size(29, 13);
            this.lblHost.TabIndex = 9;
            this.lblHost.Text = "Host";
            // 
            // ctlHost
            // 
            this.ctlHost.Location = new Point(68, 19);
            this.ctlHost.Name = "ctlHost";
            this.ctlHost.Size = new Size(376, 20);
            this.ctlHost.TabIndex = 2;
            this.ctlHost.TextChanged += new EventHandler(this.ctlHost_TextChanged);
            // 
            // lblUsername
            // 
            this.lblUsername.AutoSize = true;
            this.lblUsername.Location = new Point(6, 22);
            this.lblUsername.Name = "lblUsername";
            this.lblUsername.Size = new Size(55, 13);
            this.lblUsername.TabIndex = 20;
            this.lblUsername.Text = "Username";
            // 
            // ctlUsername
            // 
            this.ctlUsername.Location = new Point(68, 19);
            this.ctlUsername.Name = "ctlUsername";
            this.ctlUsername.Size = new Size(376, 20);
            this.ctlUsername.TabIndex = 3;
            this.ctlUsername.TextChanged += new EventHandler(this.ctlUsername_TextChanged);
            // 
            // btnConnect
            // 
            this.btnConnect.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            this.btnConnect.AutoSize = true;
            this.btnConnect.Location = new Point(12, 474);
            this.btnConnect.Name = "btnConnect";
            this.btnConnect.Size = new Size(108, 23);
            this.btnConnect.TabIndex = 3;
            this.btnConnect.Text = "Connect";
            this.btnConnect.UseVisualStyleBackColor = true;
            this.btnConnect.Click += new EventHandler(this.btnConnect_Click);
            // 
            // gbxDetails
            // 
            this.gbxDetails.Controls.Add(this.lblType);
            this.gbxDetails.Controls.Add(this.cbxType);
            this.gbxDetails.Controls.Add(this.label4);
            this.gbxDetails.Controls.Add(this.ctlName);
            this.gbxDetails.Location = new Point(12, 12);
            this.gbxDetails.Name = "gbxDetails";
            this.gbxDetails.Size = new Size(450, 79);
            this.gbxDetails.TabIndex = 42;
            this.gbxDetails.TabStop = false;
            this.gbxDetails.Text = "Connection details";
            // 
            // lblType
            // 
            this.lblType.AutoSize = true;
            this.lblType.Location = new Point(6, 48);
            this.lblType.Name = "lblType";
            this.lblType.Size = new Size(31, 13);
            this.lblType.TabIndex = 37;
            this.lblType.Text = "Type";
            // 
            // cbxType
            // 
            this.cbxType.DisplayMember = "Local path";
            this.cbxType.FormattingEnabled = true;
            this.cbxType.Items.AddRange(new object[] {
                "FTP",
                "FTPs (FTP over SSL)",
                "sFTP (SSH FTP)"});
            this.cbxType.Location = new Point(68, 45);
            this.cbxType.Name = "cbxType";
            this.cbxType.Size = new Size(376, 21);
            this.cbxType.TabIndex = 36;
            this.cbxType.SelectedIndexChanged += new EventHandler(this.cbxType_SelectedIndexChanged);
            // 
            // gbxServer
            // 
            this.gbxServer.Controls.Add(this.ctlFingerprint);
            this.gbxServer.Controls.Add(this.lblFingerprint);
            this.gbxServer.Controls.Add(this.chkDisableStrictHostKeyVerification);
            this.gbxServer.Controls.Add(this.ctlPort);
            this.gbxServer.Controls.Add(this.lblPort);
            this.gbxServer.Controls.Add(this.lblHost);
            this.gbxServer.Controls.Add(this.ctlHost);
            this.gbxServer.Location = new Point(12, 97);
            this.gbxServer.Name = "gbxServer";
            this.gbxServer.Size = new Size(450, 123);
            this.gbxServer.TabIndex = 43;
            this.gbxServer.TabStop = false;
            this.gbxServer.Text = "Server";
            // 
            // ctlFingerprint
            // 
            this.ctlFingerprint.Location = new Point(68, 71);
            this.ctlFingerprint.Name = "ctlFingerprint";
            this.ctlFingerprint.Size = new Size(376, 20);
            this.ctlFingerprint.TabIndex = 37;
            this.ctlFingerprint.TextChanged += new EventHandler(this.ctlFingerprint_TextChanged);
            // 
            // lblFingerprint
            // 
            this.lblFingerprint.AutoSize = true;
            this.lblFingerprint.Location = new Point(6, 74);
            this.lblFingerprint.Name = "lblFingerprint";
            this.lblFingerprint.Size = new Size(56, 13);
            this.lblFingerprint.TabIndex = 36;
            this.lblFingerprint.Text = "Fingerprint";
            // 
            // chkDisableStrictHostKeyVerification
            // 
            this.chkDisableStrictHostKeyVerification.AutoSize = true;
            this.chkDisableStrictHostKeyVerification.Location = new Point(68, 97);
            this.chkDisableStrictHostKeyVerification.Name = "chkDisableStrictHostKeyVerification";
            this.chkDisableStrictHostKeyVerification.Size = new Size(183, 17);
            this.chkDisableStrictHostKeyVerification.TabIndex = 35;
            this.chkDisableStrictHostKeyVerification.Text = "Disable strict host key verification";
            this.chkDisableStrictHostKeyVerification.UseVisualStyleBackColor = true;
            this.chkDisableStrictHostKeyVerification.CheckedChanged += new EventHandler(this.chkDisableStrictHostKeyVerification_CheckedChanged);
            // 
            // ctlPort
            // 
            this.ctlPort.Location = new Point(68, 45);
            this.ctlPort.Name = "ctlPort";
            this.ctlPort.Size = new Size(45, 20);
            this.ctlPort.TabIndex = 11;
            // 
            // lblPort
            // 
            this.lblPort.AutoSize = true;
            this.lblPort.Location = new Point(6, 48);
            this.lblPort.Name = "lblPort";
            this.lblPort.Size = new Size(26, 13);
            this.lblPort.TabIndex = 10;
            this.lblPort.Text = "Port";
            // 
            // gbxSecurity
            // 
            this.gbxSecurity.Controls.Add(this.lblPassword);
            this.gbxSecurity.Controls.Add(this.btnCertificate);
            this.gbxSecurity.Controls.Add(this.ctlCertificate);
            this.gbxSecurity.Controls.Add(this.rbtCertificate);
            this.gbxSecurity.Controls.Add(this.btnKey);
            this.gbxSecurity.Controls.Add(this.ctlKey);
            this.gbxSecurity.Controls.Add(this.lblAuthentication);
            this.gbxSecurity.Controls.Add(this.rbtPassword);
            this.gbxSecurity.Controls.Add(this.rbtKey);
            this.gbxSecurity.Controls.Add(this.ctlPassword);
            this.gbxSecurity.Controls.Add(this.lblUsername);
            this.gbxSecurity.Controls.Add(this.ctlUsername);
            this.gbxSecurity.Location = new Point(12, 226);
            this.gbxSecurity.Name = "gbxSecurity";
            this.gbxSecurity.Size = new Size(450, 190);
            this.gbxSecurity.TabIndex = 44;
            this.gbxSecurity.TabStop = false;
            this.gbxSecurity.Text = "Security";
            // 
            // lblPassword
            // 
            this.lblPassword.AutoSize = true;
            this.lblPassword.Location = new Point(6, 48);
            this.lblPassword.Name = "lblPassword";
            this.lblPassword.Size = new Size(53, 13);
            this.lblPassword.TabIndex = 35;
            this.lblPassword.Text = "Password";
            // 
            // btnCertificate
            // 
            this.btnCertificate.Location = new Point(377, 147);
            this.btnCertificate.Name = "btnCertificate";
            this.btnCertificate.Size = new Size(66, 23);
            this.btnCertificate.TabIndex = 34;
            this.btnCertificate.Text = "Select";
            this.btnCertificate.UseVisualStyleBackColor = true;
            this.btnCertificate.Click += new EventHandler(this.btnCertificate_Click);
            // 
            // ctlCertificate
            // 
            this.ctlCertificate.Location = new Point(100, 149);
            this.ctlCertificate.Name = "ctlCertificate";
            this.ctlCertificate.Size = new Size(271, 20);
            this.ctlCertificate.TabIndex = 33;
            this.ctlCertificate.TextChanged += new EventHandler(this.ctlCertificate_TextChanged);
            // 
            // rbtCertificate
            // 
            this.rbtCertificate.AutoSize = true;
            this.rbtCertificate.Location = new Point(23, 150);
            this.rbtCertificate.Name = "rbtCertificate";
            this.rbtCertificate.Size = new Size(72, 17);
            this.rbtCertificate.TabIndex = 32;
            this.rbtCertificate.TabStop = true;
            this.rbtCertificate.Text = "Certificate";
            this.rbtCertificate.UseVisualStyleBackColor = true;
            this.rbtCertificate.CheckedChanged += new EventHandler(this.rbtCertificate_CheckedChanged);
            // 
            // btnKey
            // 
            this.btnKey.Location = new Point(377, 122);
            this.btnKey.Name = "btnKey";
            this.btnKey.Size = new Size(66, 23);
            this.btnKey.TabIndex = 31;
            this.btnKey.Text = "Browse";
            this.btnKey.UseVisualStyleBackColor = true;
            this.btnKey.Click += new EventHandler(this.btnKey_Click);
            // 
            // ctlKey
            // 
            this.ctlKey.Location = new Point(100, 124);
            this.ctlKey.Name = "ctlKey";
            this.ctlKey.Size = new Size(271, 20);
            this.ctlKey.TabIndex = 30;
            this.ctlKey.TextChanged += new EventHandler(this.ctlKey_TextChanged);
            // 
            // lblAuthentication
            // 
            this.lblAuthentication.AutoSize = true;
            this.lblAuthentication.Location = new Point(6, 77);
            this.lblAuthentication.Name = "lblAuthentication";
            this.lblAuthentication.Size = new Size(75, 13);
            this.lblAuthentication.TabIndex = 29;
            this.lblAuthentication.Text = "Authentication";
            // 
            // rbtPassword
            // 
            this.rbtPassword.AutoSize = true;
            this.rbtPassword.Location = new Point(23, 99);
            this.rbtPassword.Name = "rbtPassword";
            this.rbtPassword.Size = new Size(71, 17);
            this.rbtPassword.TabIndex = 27;
            this.rbtPassword.TabStop = true;
            this.rbtPassword.Text = "Password";
            this.rbtPassword.UseVisualStyleBackColor = true;
            this.rbtPassword.CheckedChanged += new EventHandler(this.rbtPassword_CheckedChanged);
            // 
            // rbtKey
            // 
            this.rbtKey.AutoSize = true;
            this.rbtKey.Location = new Point(23, 125);
            this.rbtKey.Name = "rbtKey";
            this.rbtKey.Size = new Size(43, 17);
            this.rbtKey.TabIndex = 28;
            this.rbtKey.TabStop = true;
            this.rbtKey.Text = "Key";
            this.rbtKey.UseVisualStyleBackColor = true;
            this.rbtKey.CheckedChanged += new EventHandler(this.rbtKey_CheckedChanged);
            // 
            // ctlPassword
            // 
            this.ctlPassword.Location = new Point(68, 45);
            this.ctlPassword.Name = "ctlPassword";
            this.ctlPassword.PasswordChar = '*';
            this.ctlPassword.Size = new Size(376, 20);
            this.ctlPassword.TabIndex = 26;
            this.ctlPassword.TextChanged += new EventHandler(this.ctlPassword_TextChanged);
            // 
            // DlgConnection
            // 
            this.AcceptButton = this.btnOk;
            this.AutoSize = true;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new Size(474, 509);
            this.ControlBox = false;
            this.Controls.Add(this.gbxSecurity);
            this.Controls.Add(this.gbxServer);
            this.Controls.Add(this.gbxDetails);
            this.Controls.Add(this.lblText);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.lblIcon);
            this.Controls.Add(this.btnOk);
            this.Controls.Add(this.btnConnect);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.MinimumSize = new Size(100, 100);
            this.Name = "DlgConnection";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.SizeGripStyle = SizeGripStyle.Hide;
            this.Text = "Connect to ...";
            this.gbxDetails.ResumeLayout(false);
            this.gbxDetails.PerformLayout();
            this.gbxServer.ResumeLayout(false);
            this.gbxServer.PerformLayout();
            this.gbxSecurity.ResumeLayout(false);
            this.gbxSecurity.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
