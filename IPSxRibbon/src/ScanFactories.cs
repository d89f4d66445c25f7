using IPSxCore;

namespace IPSxRibbon
{
    /// <summary>
    /// The TWAIN scanner plug-in (DraneTia.Input.Scan), a native plug-in library reached through
    /// the C bridge; its settings are scanner settings. The window passes it its window messages.
    /// </summary>
    public class InputScanFactory : BridgeCFactory
    {
        public InputScanFactory(string dllName) : base(dllName)
        {
        }

        public override Settings CreateSettings() => new InputScanSettings(this);

        // The wizard's scanner page (ScannerOptionsMiniControl) takes the panel as a wizard page.
        public override System.Windows.Controls.Control CreateUserInterface(Settings settings, object parameter = null) => "ScannerOptionsMiniControl".Equals(parameter)
            ? new RenvaVel.WizardPageControl { Content = new ScannerSettingsControl((InputScanSettings)settings) }
            : new ScannerSettingsControl((InputScanSettings)settings);
    }

    /// <summary>The ISIS scanner plug-in (DraneTia.Input.ScanIsis), as the TWAIN one.</summary>
    public class InputScanIsisFactory : InputScanFactory
    {
        public InputScanIsisFactory(string dllName) : base(dllName)
        {
        }
    }
}
