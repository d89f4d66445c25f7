using IPSxCore;

namespace DraneTia
{
    /// <summary>
    /// Factory for the StampBarcode plugin
    /// </summary>
    public class StampBarcodeFactory : PluginFactory
    {
        /// <summary>
        /// Creates a new StampBarcodeFactory instance
        /// </summary>
        public StampBarcodeFactory()
        {
            Instance = this;
            Description = new PluginDescription("ImageProcessing", "StampBarcode", WPFLocalizeExtension.Engine.LocalizeDictionary.GetString("StampBarcode"), "", 1, 0);
        }

        /// <summary>
        /// Refers to the singleton factory instance
        /// </summary>
        internal static PluginFactory Instance { get; private set; }

        /// <summary>
        /// Creates a new StampBarcode plugin instance.
        /// </summary>
        /// <param name="service">The current <see cref="IService"/></param>
        /// <returns>Always null.</returns>
        public override Plugin CreateInstance(IService service)
        {
            return null;
        }

        /// <summary>
        /// Creates a new settings object for the StampBarcode plugin.
        /// </summary>
        /// <returns>A new StampBarcodeSettings object</returns>
        public override Settings CreateSettings()
        {
            return new StampBarcodeSettings();
        }

        /// <summary>
        /// Creates a user interface for the StampBarcode plugin.
        /// </summary>
        /// <param name="settings">The settings of the plugin.</param>
        /// <param name="parameter">Additional parameters e.g. IPSxCore.GlobalContext</param>
        /// <returns>The new created StampBarcode user control.</returns>
        public override System.Windows.Controls.Control CreateUserInterface(Settings settings, object parameter = null)
        {
            return new StampBarcodeControl(settings as StampBarcodeSettings);
        }
    }
}
