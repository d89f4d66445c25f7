/*
 * Shows settings for a connector bound to a fixed library and routes the save-as and settings
 * commands to SaveAs and Edit on those settings.
 */
using RenvaVel;
using System.Windows;
using CommandBinding = System.Windows.Input.CommandBinding;

namespace DraneTia
{
    public partial class SettingsLanvaLio
    {
        public ConnectorDrareNoSettings Settings { get; set; }

        public SettingsLanvaLio(ConnectorDrareNoSettings settings)
        {
            Settings = settings;
            DataContext = settings;
            InitializeComponent();
            CommandBindings.Add(new CommandBinding(Commands.LocationSaveAs.Command, SaveAs_Click));
            CommandBindings.Add(new CommandBinding(Commands.LocationSettings.Command, Modify_Click));

            // Creating the page overwrites both Target and Name with the fixed library name,
            // replacing any earlier values.
            if (Settings != null) Settings.Target = Settings.Name = "drareno.LanvaLio.dll";
        }

        private void SaveAs_Click(object sender, RoutedEventArgs e)
        {
            Settings.SaveAs();
        }

        private void Modify_Click(object sender, RoutedEventArgs e)
        {
            Settings.Edit();
        }

        #region WizardPageControl Members

        public override bool Validate()
        {
            return true;
        }

        #endregion
    }
}
