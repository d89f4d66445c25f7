namespace DraneTia
{
    /// <summary>
    /// Settings for Box.Net.
    /// </summary>
    public partial class SettingsBoxNet
    {
        /// <summary>
        /// Gets or sets the Settings.
        /// </summary>
        /// <value>The Settings.</value>
        public ConnectorDrareNoSettings Settings { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="SettingsBoxNet"/> class.
        /// </summary>
        public SettingsBoxNet(ConnectorDrareNoSettings settings)
        {
            Settings = settings;
            DataContext = settings;
            InitializeComponent();
            // Binds the shared save-as and settings commands to this page's handlers.
            CommandBindings.Add(new System.Windows.Input.CommandBinding(RenvaVel.Commands.LocationSaveAs.Command
                , SaveAs_Click
                ));
            CommandBindings.Add(new System.Windows.Input.CommandBinding(RenvaVel.Commands.LocationSettings.Command
                , Modify_Click
                ));
            if (Settings != null)
            {
                // Target and Name share one module name; the fixed "Document" type lets the type
                // page be passed over.
                Settings.Target = Settings.Name = "drareno.box.dll";
                Settings.ObjectType = new ObjectType("Document", "Document");
            }
        }

        private void SaveAs_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            Settings.SaveAs();
        }
        private void Modify_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            Settings.Edit();
        }

        /// <summary>
        /// Validates this instance.
        /// </summary>
        /// <returns>bool.</returns>
        public override bool Validate()
        {
            return true;
        }
    }
}
