/*
 * Shows settings for an M-Files data source, routes the settings command to the wizard in Edit,
 * and refreshes the core data context when editing ends.
 */
using RenvaVel;
using System.Windows;
using IPSxCore;
using CommandBinding = System.Windows.Input.CommandBinding;

namespace DraneTia
{
    public partial class SettingsMFilesDataSource
    {
        public DataSourceDrareNoSettings Settings { get; set; }

        public SettingsMFilesDataSource(DataSourceDrareNoSettings settings)
        {
            Settings = settings;
            DataContext = settings;
            InitializeComponent();
            CommandBindings.Add(new CommandBinding(Commands.LocationSettings.Command, Modify_Click));

            // Only Target is set to the fixed library; Name keeps its value.
            if (Settings != null) Settings.Target = "drareno.MFiles.dll";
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

        public override void EndEdit()
        {
            // The data context is refreshed only when a core context exists.
            if (Core.Context != null) Core.Context.UpdateDataContext();
        }

        #endregion WizardPageControl Members
    }
}
