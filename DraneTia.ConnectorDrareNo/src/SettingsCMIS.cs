namespace DraneTia
{
    /// <summary>
    /// Settings for CMIS.
    /// </summary>
    public partial class SettingsCMIS
    {
        /// <summary>
        /// Gets or sets the Settings.
        /// </summary>
        /// <value>The Settings.</value>
        public ConnectorDrareNoSettings Settings { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="SettingsCMIS"/> class.
        /// </summary>
        public SettingsCMIS(ConnectorDrareNoSettings settings)
        {
            Settings = settings;
            DataContext = settings;
            // Binds the shared save-as and settings commands to this page's handlers.
            InitializeComponent();
            CommandBindings.Add(new System.Windows.Input.CommandBinding(RenvaVel.Commands.LocationSaveAs.Command
                , SaveAs_Click
                ));
            CommandBindings.Add(new System.Windows.Input.CommandBinding(RenvaVel.Commands.LocationSettings.Command
                , Modify_Click
                ));
            if (Settings != null)
            {
                // Target and Name share one module name; unlike the cloud pages no object type is
                // preset here.
                Settings.Target = Settings.Name = "drareno.CMIS.dll";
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
