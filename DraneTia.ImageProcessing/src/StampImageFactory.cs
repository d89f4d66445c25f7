using IPSxCore;

namespace DraneTia
{
    /// <summary>
    /// Factory for the StampImage plugin
    /// </summary>
    public class StampImageFactory : PluginFactory
    {
        /// <summary>
        /// Creates a new StampImageFactory instance
        /// </summary>
        public StampImageFactory()
        {
            Instance = this;
            Description = new PluginDescription("ImageProcessing", "StampImage", WPFLocalizeExtension.Engine.LocalizeDictionary.GetString("StampImage"), "", 1, 0);
        }

        /// <summary>
        /// Refers to the singleton factory instance
        /// </summary>
        internal static PluginFactory Instance { get; private set; }

        /// <summary>
        /// Creates a new StampImage plugin instance.
        /// </summary>
        /// <param name="service">The current <see cref="IService"/></param>
        /// <returns>Always null.</returns>
        public override Plugin CreateInstance( IService service )
        {
            return( null );
        }

        /// <summary>
        /// Creates a new settings object for the StampImage plugin.
        /// </summary>
        /// <returns>A new StampImageSettings object</returns>
        public override Settings CreateSettings()
        {
            return (new StampImageSettings());
        }

        /// <summary>
        /// Creates a user interface for the StampImage plugin.
        /// </summary>
        /// <param name="settings">The settings of the plugin.</param>
        /// <param name="parameter">Additional parameters e.g. IPSxCore.GlobalContext</param>
        /// <returns>The new created StampImage user control.</returns>
        public override System.Windows.Controls.Control CreateUserInterface(Settings settings, object parameter = null)
        {
            return( new StampImageControl( settings as StampImageSettings ) );
        }
    }
}
