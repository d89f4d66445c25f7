using IPSxCore;

namespace DraneTia
{
    public class ConnectorCopyFileFactory : PluginFactory
    {
        public ConnectorCopyFileFactory()
        {
            Instance = this;
            Description = new PluginDescription("Connector", "ConnectorCopyFile", "Copy file", "Copy the documents to a folder", 1, 0);
        }

        internal static PluginFactory Instance { get; private set; }

        public override Plugin CreateInstance(IService service)
        {
            return new ConnectorCopyFile();
        }

        public override Settings CreateSettings()
        {
            return new ConnectorCopyFileSettings();
        }
    }

    public class AdvancedOutputImageFileFactory : PluginFactory
    {
        public AdvancedOutputImageFileFactory()
        {
            Instance = this;
            Description = new PluginDescription("Output", "AdvancedOutputImageFile", "Output image document", "Output each document in one multi-page image file", 1, 0);
        }

        internal static PluginFactory Instance { get; private set; }

        public override Plugin CreateInstance(IService service)
        {
            return new AdvancedOutputImageFile();
        }

        public override Settings CreateSettings()
        {
            return new AdvancedOutputImageFileSettings();
        }

        public override System.Windows.Controls.Control CreateUserInterface(Settings settings, object parameter = null)
        {
            return new AdvancedOutputImageFileControl(settings as AdvancedOutputImageFileSettings);
        }
    }
}
