using System.Xml;
using IPSxCore;

namespace DraneTia
{
    public class ConnectorDeleteFileFactory : PluginFactory
    {
        public ConnectorDeleteFileFactory()
        {
            Instance = this;
            Description = new PluginDescription("Connector", "ConnectorDeleteFile", "Delete file", "Delete a file or a folder once the outputs are done", 1, 0);
        }

        internal static PluginFactory Instance { get; private set; }

        public override Plugin CreateInstance(IService service)
        {
            return new ConnectorDeleteFile();
        }

        public override Settings CreateSettings()
        {
            return new ConnectorDeleteFileSettings();
        }
    }

    /// <summary>
    /// The file to delete, or with FolderMode the folder (the capture and export flows give the
    /// temporary folder their format wrote and their destinations copied from).
    /// </summary>
    public class ConnectorDeleteFileSettings : Settings
    {
        internal ConnectorDeleteFileSettings() : base(ConnectorDeleteFileFactory.Instance)
        {
        }

        public string Path { get; set; }

        public bool FolderMode { get; set; }

        public override bool SetOption(string name, string value)
        {
            switch (name.ToLower())
            {
                case "path":
                    Path = value;
                    return true;
                case "foldermode":
                    FolderMode = bool.TryParse(value, out var parsed) && parsed;
                    return true;
            }
            return base.SetOption(name, value);
        }

        public override void Write(XmlWriter xml)
        {
            xml.WriteAttributeString("path", Path ?? string.Empty);
            xml.WriteAttributeString("folderMode", FolderMode.ToString());
            base.Write(xml);
        }
    }

    /// <summary>
    /// Deletes the file, or the folder with its files and subfolders, at the end of the run: after
    /// the steps before it in the flow (the format and its destinations) have ended.
    /// </summary>
    internal class ConnectorDeleteFile : Plugin
    {
        public override PluginFactory Factory => ConnectorDeleteFileFactory.Instance;

        public override IPluginContext Begin(Settings settings)
        {
            return new IPluginContext(settings);
        }

        public override void End(IPluginContext context)
        {
            var settings = (ConnectorDeleteFileSettings)context.Settings;
            if (settings.FolderMode)
                FileIO.TryDeleteDirectory(settings.Path);
            else
                FileIO.TryDelete(settings.Path);
        }
    }
}
