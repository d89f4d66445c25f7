/*
 * Creates the plugin, its settings object and the editing page for a given page name. Constructing
 * the factory also publishes it through a static Instance property, which the settings constructor
 * reads.
 */
using System.Windows.Controls;
using IPSxCore;

namespace DraneTia
{
	public class DataSourceDrareNoFactory : PluginFactory
	{
		internal static PluginFactory Instance { get; private set; }

		public DataSourceDrareNoFactory()
		{
			// Each construction overwrites the static, so the factory built last is the one every
			// settings object later binds to. Settings created before any factory exists receive
			// null.
			Instance = this;
			// Registers the plugin under the "DataSource" category with the name
			// "DataSourceDrareNo".
			Description = new PluginDescription("DataSource", "DataSourceDrareNo", "", 1);
		}

		public override Plugin CreateInstance(IService service)
		{
			return new DataSourceDrareNo();
		}

		public override Settings CreateSettings()
		{
			return new DataSourceDrareNoSettings();
		}

        public override Control CreateUserInterface(Settings settings, object parameter = null)
        {
            var dataSourceSettings = settings as DataSourceDrareNoSettings;
            // A null or non-string parameter becomes empty and so selects the general settings
            // page.
            var name = parameter as string ?? string.Empty;
            // If settings is not a DataSourceDrareNoSettings, the cast yields null and every page
            // here is built with null settings.
            if (string.IsNullOrEmpty(name)) return new SettingsMFilesDataSource(settings as DataSourceDrareNoSettings);
			// Page names are matched without regard to case, so "datasourceselection" also selects
			// this page.
			if (string.Equals(name, "DataSourceSelection", System.StringComparison.InvariantCultureIgnoreCase))
				return new DataSourceSelection(dataSourceSettings);
			if (string.Equals(name, "ConnectToMFiles", System.StringComparison.InvariantCultureIgnoreCase))
				return new ConnectToMFiles(dataSourceSettings);
			if (string.Equals(name, "DatabaseSelection", System.StringComparison.InvariantCultureIgnoreCase))
				return new DatabaseSelection(dataSourceSettings);
			if (string.Equals(name, "FolderSelection", System.StringComparison.InvariantCultureIgnoreCase))
				return new FolderSelection(dataSourceSettings);
			if (string.Equals(name, "ObjectTypeSelection", System.StringComparison.InvariantCultureIgnoreCase))
				return new ObjectTypeSelection(dataSourceSettings, true);
			if (string.Equals(name, "ObjectClassSelection", System.StringComparison.InvariantCultureIgnoreCase))
				return new ObjectClassSelection(dataSourceSettings);
			// Any name that matches none of the above falls back to the generic connector control.
			return new ConnectorDrareNoControl(dataSourceSettings);
		}
	}
}
