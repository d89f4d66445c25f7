/*
 * Creates the BOF connector's plugin, its settings object and its settings editor, and describes
 * the plugin. The constructor stores itself in Instance, which ConnectorBOFSettings passes to its
 * base constructor, so a factory must be built before any settings object.
 */
using IPSxCore;
using System.Windows;
using System.Windows.Controls;

namespace DraneTia
{
    /// <summary>
    /// Factory for BOF connector plugin creation.
    /// </summary>
    public class ConnectorBOFFactory : PluginFactory
    {
        internal static PluginFactory Instance { get; private set; }

        public ConnectorBOFFactory()
        {
            Instance = this;
            Description = new PluginDescription("Connector", "ConnectorBOF", "IPS9 BOF API", "", 1, 0);
        }

        public override Plugin CreateInstance(IService service)
        {
            return new ConnectorBOF();
        }

        public override Settings CreateSettings()
        {
            return new ConnectorBOFSettings();
        }

        public override Control CreateUserInterface(Settings settings, object parameter = null)
        {
            return new ConnectorBOFControl(settings as ConnectorBOFSettings);
        }
    }
}
