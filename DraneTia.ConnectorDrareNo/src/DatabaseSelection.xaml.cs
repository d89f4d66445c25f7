/*
 * Acts as a wizard page that loads databases, libraries or vaults through the settings and
 * requires one of them to be selected. Its title and its save step depend on whether Target names
 * SharePoint, M-Files or neither.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Threading;
using RenvaVel;
using WPFLocalizeExtension.Engine;

namespace DraneTia
{
    /// <summary>
    /// Interaction logic for DatabaseSelection.xaml
    /// </summary>
    public partial class DatabaseSelection
    {
        public ConnectorDrareNoSettings Settings { get; set; }

        public override string GetDescription()
        {
            // Target is matched as a lowercase substring, and "sharepoint" is checked before
            // "mfiles".
            var target = Settings.Target.ToLower();
            if (target.Contains("sharepoint")) return LocalizeDictionary.GetString("SelectLibrary");
            if (target.Contains("mfiles")) return LocalizeDictionary.GetString("SelectVault");
            return LocalizeDictionary.GetString("SelectDatabase");
        }

        #region UserControl members

        public DatabaseSelection(ConnectorDrareNoSettings settings)
        {
            Settings = settings;
            DataContext = this;
            InitializeComponent();
        }

        #endregion

        #region WizardPageControl members

        public override bool Load(Dispatcher dispatcher, out string error)
        {
            error = null;
            var ret = Settings.GetDatabasesFromAsync(dispatcher);
            // When no database is selected, the first one becomes the default, even if loading
            // reported failure.
            if (Settings.Database == null && Settings.Databases.Count > 0) Settings.Database = Settings.Databases[0];
            return ret;
        }

        public override bool Save(Dispatcher dispatcher, out string error)
        {
            error = null;
            // Index fields are requested with an empty argument only for targets that contain
            // neither "mfiles" nor "sharepoint".
            if (!(Settings.Target.ToLower().Contains("mfiles") || Settings.Target.ToLower().Contains("sharepoint"))) Settings.GetIndexFields("");
            return true;
        }

        public override bool IsValid()
        {
            return Settings?.Database != null;
        }

        public override bool Validate()
        {
            return Settings?.Database != null;
        }

        #endregion
    }
}
