using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using RenvaVel;

namespace DraneTia
{
    /// <summary>
    /// Editor of the BOF connector: the output format (a folder of the plug-ins root holding
    /// &lt;name&gt;.dll), the credentials, the target path and the format's own setup dialog.
    /// </summary>
    public partial class ConnectorBOFControl : EditableControl
    {
        private readonly ConnectorBOFSettings _settings;

        public ConnectorBOFControl(ConnectorBOFSettings settings)
        {
            _settings = settings;
            InitializeComponent();
            ctlFilepath.Samples = null;
            ctlFilepath.Samples = ctlFilepath.Samples.AddExpressions(false, true, true, false, false);
        }

        public override void BeginEdit()
        {
            ctlTarget.ItemsSource = Directory.Exists(_settings.Root)
                ? Directory.GetDirectories(_settings.Root).Select(Path.GetFileName).Where(n => File.Exists(Path.Combine(_settings.Root, n, n + ".dll"))).ToList()
                : null;
            ctlTarget.SelectedItem = _settings.Target;
            ctlUsername.Text = _settings.Username;
            ctlPassword.Password = _settings.Password;
            ctlFilepath.Expression = _settings.Filepath;
        }

        public override void EndEdit()
        {
            _settings.Target = ctlTarget.SelectedItem as string;
            _settings.Username = ctlUsername.Text;
            _settings.Password = ctlPassword.Password;
            // The expression was edited in place; setting it again checks it.
            _settings.Filepath = _settings.Filepath;
        }

        private void Target_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var target = ctlTarget.SelectedItem as string;
            if (string.IsNullOrEmpty(target))
                return;
            _settings.Target = target;
            _settings.Reset();
            txtDescription.Text = _settings.Description;
        }

        private void Setup_OnClick(object sender, RoutedEventArgs e)
        {
            _settings.Target = ctlTarget.SelectedItem as string;
            if (string.IsNullOrEmpty(_settings.Target) || !_settings.Load())
                return;
            _settings.AppOpen();
            _settings.AppSetup();
            _settings.AppClose();
        }
    }
}
