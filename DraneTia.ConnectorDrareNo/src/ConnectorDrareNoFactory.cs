/*
 * Builds the plugin, its settings and the WPF control for a requested view. CreateUserInterface
 * checks the view name in a fixed order. The browse view comes first. Next is a group of
 * settings-style names that route by icon and then by target file name. After that comes a list of
 * named connection and selection dialogs, and last a default control. Constructing the factory
 * also records it in the static Instance property and sets its description, and each Create method
 * builds a new object on every call.
 */
using IPSxCore;
using System;
using System.Windows.Controls;

namespace DraneTia
{
    /// <summary>
    /// A concrete PluginFactory whose three overrides supply the plugin, its settings type and its
    /// user interface, with no state kept between calls.
    /// </summary>
    public class ConnectorDrareNoFactory : PluginFactory
    {
        /// <summary>
        /// Holds the most recently constructed factory, since the constructor overwrites it. If
        /// several instances are built, the last one wins, and the private setter means only this
        /// class can assign it.
        /// </summary>
        internal static PluginFactory Instance { get; private set; }

        public ConnectorDrareNoFactory()
            : base()
        {
            ConnectorDrareNoFactory.Instance = this;
            // The description values are literals, so every instance reports the same description
            // to the base class.
            base.Description = new PluginDescription("Connector", "ConnectorDrareNo", "", 1, 0);
        }

        /// <summary>
        /// The service argument is not used, and every call yields a fresh ConnectorDrareNo.
        /// </summary>
        public override Plugin CreateInstance(IService service)
        {
            return new ConnectorDrareNo();
        }

        /// <summary>
        /// Returns a new ConnectorDrareNoSettings, the type that CreateUserInterface casts its
        /// settings argument to.
        /// </summary>
        public override Settings CreateSettings()
        {
            return new ConnectorDrareNoSettings();
        }

        public override Control CreateUserInterface(Settings settings, object parameter = null)
        {
            // The as cast yields null instead of throwing when settings is some other type, and
            // that null is what each control below then receives.
            ConnectorDrareNoSettings connectorDrareNoSettings = settings as ConnectorDrareNoSettings;
            // A null or non-string parameter becomes the empty string, so omitting the parameter
            // behaves like naming a settings view and enters the branch below.
            string viewName = ((parameter as string) ?? string.Empty);
            // This comparison and the ones below ignore case under the invariant culture, so
            // "browsecontrol" also returns the browse control.
            if (string.Equals(viewName, "BrowseControl", StringComparison.InvariantCultureIgnoreCase))
            {
                return new BrowseControl(connectorDrareNoSettings);
            }
            // Eight values share this path: the empty string and seven view names. Any of them
            // that leave this block without returning fall through the dialog checks below. None
            // of those checks can match these names, so they end at the default control.
            if (string.IsNullOrEmpty(viewName) || string.Equals(viewName, "IPSx", StringComparison.InvariantCultureIgnoreCase) || string.Equals(viewName, "IPSxInput", StringComparison.InvariantCultureIgnoreCase) || string.Equals(viewName, "IPSxOutput", StringComparison.InvariantCultureIgnoreCase) || string.Equals(viewName, "SSEditor", StringComparison.InvariantCultureIgnoreCase) || string.Equals(viewName, "Settings", StringComparison.InvariantCultureIgnoreCase) || string.Equals(viewName, "SSEditorControl", StringComparison.InvariantCultureIgnoreCase) || string.Equals(viewName, "SettingsControl", StringComparison.InvariantCultureIgnoreCase))
            {
                // The icon check runs before Target is read, so a Cloud icon always yields the
                // default control, even when Target names a known service file.
                if (settings.IconString.Equals("Cloud", StringComparison.InvariantCultureIgnoreCase))
                {
                    return new ConnectorDrareNoControl(connectorDrareNoSettings);
                }
                // A null or empty Target, or a settings object that is not
                // ConnectorDrareNoSettings, skips the per-service screens and ends at the default
                // ConnectorDrareNoControl.
                if (!string.IsNullOrEmpty(connectorDrareNoSettings?.Target))
                {
                    // ToLower is redundant with the case-insensitive comparisons below but
                    // harmless. For example, "DrareNo.Box.dll" becomes "drareno.box.dll" and
                    // still matches.
                    string target = connectorDrareNoSettings.Target.ToLower();
                    // Target must equal the file name exactly, with no path prefix. A value such
                    // as "plugins\drareno.ftp.dll" matches none of these and falls back to the
                    // default control.
                    if (string.Compare(target, "drareno.dropbox.dll", StringComparison.InvariantCultureIgnoreCase) == 0)
                    {
                        // Fifteen file names are tested in turn, each leading to its own settings
                        // screen. Because all the names are distinct, the order of the tests does
                        // not change which screen is returned.
                        return new SettingsDropBox(connectorDrareNoSettings);
                    }
                    if (string.Compare(target, "drareno.skydrive.dll", StringComparison.InvariantCultureIgnoreCase) == 0)
                    {
                        return new SettingsSkyDrive(connectorDrareNoSettings);
                    }
                    if (string.Compare(target, "drareno.therefore.dll", StringComparison.InvariantCultureIgnoreCase) == 0)
                    {
                        return new SettingsTherefore(connectorDrareNoSettings);
                    }
                    if (string.Compare(target, "drareno.googledocs.dll", StringComparison.InvariantCultureIgnoreCase) == 0)
                    {
                        return new SettingsGoogleDocs(connectorDrareNoSettings);
                    }
                    if (string.Compare(target, "drareno.sharepoint.dll", StringComparison.InvariantCultureIgnoreCase) == 0)
                    {
                        return new SettingsSharePoint(connectorDrareNoSettings);
                    }
                    if (string.Compare(target, "drareno.box.dll", StringComparison.InvariantCultureIgnoreCase) == 0)
                    {
                        // The box file name maps to SettingsBoxNet, so the control name here does
                        // not mirror the file name as the others do.
                        return new SettingsBoxNet(connectorDrareNoSettings);
                    }
                    if (string.Compare(target, "drareno.cmis.dll", StringComparison.InvariantCultureIgnoreCase) == 0)
                    {
                        return new SettingsCMIS(connectorDrareNoSettings);
                    }
                    if (string.Compare(target, "drareno.evernote.dll", StringComparison.InvariantCultureIgnoreCase) == 0)
                    {
                        return new SettingsEvernote(connectorDrareNoSettings);
                    }
                    if (string.Compare(target, "drareno.filenet.dll", StringComparison.InvariantCultureIgnoreCase) == 0)
                    {
                        return new SettingsFileNet(connectorDrareNoSettings);
                    }
                    if (string.Compare(target, "drareno.torrovan.dll", StringComparison.InvariantCultureIgnoreCase) == 0)
                    {
                        return new SettingsTorroVan(connectorDrareNoSettings);
                    }
                    if (string.Compare(target, "drareno.lanvalio.dll", StringComparison.InvariantCultureIgnoreCase) == 0)
                    {
                        return new SettingsLanvaLio(connectorDrareNoSettings);
                    }
                    if (string.Compare(target, "drareno.evvatro.dll", StringComparison.InvariantCultureIgnoreCase) == 0)
                    {
                        return new SettingsEvvaTro(connectorDrareNoSettings);
                    }
                    if (string.Compare(target, "drareno.irisdocumentserver.dll", StringComparison.InvariantCultureIgnoreCase) == 0)
                    {
                        return new SettingsIRISDocumentServer(connectorDrareNoSettings);
                    }
                    if (string.Compare(target, "drareno.mfiles.dll", StringComparison.InvariantCultureIgnoreCase) == 0)
                    {
                        return new SettingsMFiles(connectorDrareNoSettings);
                    }
                    if (string.Compare(target, "drareno.ftp.dll", StringComparison.InvariantCultureIgnoreCase) == 0)
                    {
                        // A target such as "drareno.sftp.dll" is not in this list, so it leaves
                        // the block unmatched and ends at the default control.
                        return new SettingsFTP(connectorDrareNoSettings);
                    }
                }
            }
            // From here on, each dialog is reached only by its own exact view name, case aside.
            // The settings-group names checked above never match any of them.
            if (string.Equals(viewName, "ConnectToCMIS", StringComparison.InvariantCultureIgnoreCase))
            {
                return new ConnectToCMIS(connectorDrareNoSettings);
            }
            if (string.Equals(viewName, "ConnectToFileNet", StringComparison.InvariantCultureIgnoreCase))
            {
                return new ConnectToFileNet(connectorDrareNoSettings);
            }
            if (string.Equals(viewName, "ConnectToMFiles", StringComparison.InvariantCultureIgnoreCase))
            {
                return new ConnectToMFiles(connectorDrareNoSettings);
            }
            if (string.Equals(viewName, "ConnectToTorroVan", StringComparison.InvariantCultureIgnoreCase))
            {
                return new ConnectToTorroVan(connectorDrareNoSettings);
            }
            if (string.Equals(viewName, "ConnectToLanvaLio", StringComparison.InvariantCultureIgnoreCase))
            {
                return new ConnectToLanvaLio(connectorDrareNoSettings);
            }
            if (string.Equals(viewName, "ConnectToEvvaTro", StringComparison.InvariantCultureIgnoreCase))
            {
                return new ConnectToEvvaTro(connectorDrareNoSettings);
            }
            if (string.Equals(viewName, "ConnectToIRISDocumentServer", StringComparison.InvariantCultureIgnoreCase))
            {
                return new ConnectToIRISDocumentServer(connectorDrareNoSettings);
            }
            if (string.Equals(viewName, "ConnectToSharePoint", StringComparison.InvariantCultureIgnoreCase))
            {
                return new ConnectToSharePoint(connectorDrareNoSettings);
            }
            if (string.Equals(viewName, "ConnectToTherefore", StringComparison.InvariantCultureIgnoreCase))
            {
                return new ConnectToTherefore(connectorDrareNoSettings);
            }
            if (string.Equals(viewName, "ConnectToFTP", StringComparison.InvariantCultureIgnoreCase))
            {
                // FTP, FTPS and SFTP each have a separate connection dialog keyed by its own view
                // name, while the settings screen above covers only "drareno.ftp.dll".
                return new ConnectToFTP(connectorDrareNoSettings);
            }
            if (string.Equals(viewName, "ConnectToFTPS", StringComparison.InvariantCultureIgnoreCase))
            {
                return new ConnectToFTPS(connectorDrareNoSettings);
            }
            if (string.Equals(viewName, "ConnectToSFTP", StringComparison.InvariantCultureIgnoreCase))
            {
                return new ConnectToSFTP(connectorDrareNoSettings);
            }
            if (string.Equals(viewName, "DatabaseSelection", StringComparison.InvariantCultureIgnoreCase))
            {
                // Like the other selection views below, this one receives the same cast settings
                // object as the connection dialogs, which is null when the cast failed.
                return new DatabaseSelection(connectorDrareNoSettings);
            }
            if (string.Equals(viewName, "FolderSelection", StringComparison.InvariantCultureIgnoreCase))
            {
                return new FolderSelection(connectorDrareNoSettings);
            }
            if (string.Equals(viewName, "ObjectTypeSelection", StringComparison.InvariantCultureIgnoreCase))
            {
                // The same ObjectTypeSelection control serves two view names.
                // "ObjectTypeSelection" passes true as the second argument, and
                // "InputObjectTypeSelection" below passes false.
                return new ObjectTypeSelection(connectorDrareNoSettings, true);
            }
            if (string.Equals(viewName, "InputObjectTypeSelection", StringComparison.InvariantCultureIgnoreCase))
            {
                return new ObjectTypeSelection(connectorDrareNoSettings, false);
            }
            if (string.Equals(viewName, "ObjectClassSelection", StringComparison.InvariantCultureIgnoreCase))
            {
                return new ObjectClassSelection(connectorDrareNoSettings);
            }
            if (string.Equals(viewName, "FieldsSelection", StringComparison.InvariantCultureIgnoreCase))
            {
                return new FieldsSelection(connectorDrareNoSettings);
            }
            if (string.Equals(viewName, "ConnectToCloud", StringComparison.InvariantCultureIgnoreCase))
            {
                // This dialog is reachable only by its view name. A Cloud icon on a settings view
                // leads to the default control instead.
                return new ConnectToCloud(connectorDrareNoSettings);
            }
            // This default is returned for an unrecognised view name, for a settings view with a
            // Cloud icon, and for a settings view whose Target is empty or unknown. For example, a
            // parameter of "Preview" lands here.
            return new ConnectorDrareNoControl(connectorDrareNoSettings);
        }
    }
}
