/*
 * Reads and writes the parts of the current database's configuration, one REST route per part.
 * Most parts come as a pair: a Load call that GETs the options message with no parameters and a
 * Save call that PUTs the whole message back, so a change is made by loading, editing and saving
 * the full object. The remote scan applet part travels as binary data instead, with a helper that
 * writes it to a local file, and extension settings are keyed by the extension's code in the URL.
 */
using System;
using System.Collections.Generic;

using TorroVan.LowLevel;
using TorroVan.Messages;
using TorroVan.Types;

namespace TorroVan.Services.API
{
    /// <summary>
    /// Configuration of the current database, one part per call.
    /// </summary>
    public class Configuration
    {
        /// <summary>
        /// Private constructor; every member is static and takes the Connection to use.
        /// </summary>
        private Configuration()
        {
        }

        /// <summary>
        /// A GET with empty path and query arrays, so only the {database} placeholder remains in
        /// the URL; the reply is read into MDatabaseTasksOptions.
        /// </summary>
        public static MDatabaseTasksOptions LoadTasksConfiguration(Connection connection_)
        {
            return connection_.SendGet<MDatabaseTasksOptions>("/database/code({database})/configuration/loadtasksconfiguration", new string[0], new IMessage[0], new string[0], new IMessage[0]);
        }

        /// <summary>
        /// PUTs the whole tasks options message, as every Save call here does; pair it with
        /// LoadTasksConfiguration to start from the current values.
        /// </summary>
        public static void SaveTasksConfiguration(MDatabaseTasksOptions taskConfiguration_, Connection connection_)
        {
            connection_.SendPut<Object>("/database/code({database})/configuration/savetasksconfiguration", new string[0], new IMessage[0], taskConfiguration_);
        }

        /// <summary>
        /// The scan applet options come as a message here, while LoadRemoteScanAppletConfiguration
        /// returns raw bytes from a different route.
        /// </summary>
        public static MDatabaseScanAppletOptions LoadScanAppletConfiguration(Connection connection_)
        {
            return connection_.SendGet<MDatabaseScanAppletOptions>("/database/code({database})/configuration/loadscanappletconfiguration", new string[0], new IMessage[0], new string[0], new IMessage[0]);
        }

        public static void SaveScanAppletConfiguration(MDatabaseScanAppletOptions scanAppletConfiguration_, Connection connection_)
        {
            connection_.SendPut<Object>("/database/code({database})/configuration/savescanappletconfiguration", new string[0], new IMessage[0], scanAppletConfiguration_);
        }

        /// <summary>
        /// Mail-out has three calls: this load, the save below and ClearMailOutConfiguration.
        /// </summary>
        public static MDatabaseMailOutOptions LoadMailOutConfiguration(Connection connection_)
        {
            return connection_.SendGet<MDatabaseMailOutOptions>("/database/code({database})/configuration/loadmailoutconfiguration", new string[0], new IMessage[0], new string[0], new IMessage[0]);
        }

        public static void SaveMailOutConfiguration(MDatabaseMailOutOptions mailOutConfiguration_, Connection connection_)
        {
            connection_.SendPut<Object>("/database/code({database})/configuration/savemailoutconfiguration", new string[0], new IMessage[0], mailOutConfiguration_);
        }

        /// <summary>
        /// Unlike the other parts, mail-out has a clear route: a POST with a null body and nothing
        /// returned.
        /// </summary>
        public static void ClearMailOutConfiguration(Connection connection_)
        {
            connection_.SendPost<Object>("/database/code({database})/configuration/clearmailoutconfiguration", new string[0], new IMessage[0], null);
        }

        public static MDatabaseOfficeIntegrationOptions LoadOfficeIntegrationConfiguration(Connection connection_)
        {
            return connection_.SendGet<MDatabaseOfficeIntegrationOptions>("/database/code({database})/configuration/loadofficeintegrationconfiguration", new string[0], new IMessage[0], new string[0], new IMessage[0]);
        }

        /// <summary>
        /// Office integration options are saved whole like the rest; the reply is read as Object
        /// and ignored.
        /// </summary>
        public static void SaveOfficeIntegrationConfiguration(MDatabaseOfficeIntegrationOptions officeIntegrationConfiguration_, Connection connection_)
        {
            connection_.SendPut<Object>("/database/code({database})/configuration/saveofficeintegrationconfiguration", new string[0], new IMessage[0], officeIntegrationConfiguration_);
        }

        public static MDatabaseQuickSearchOptions LoadQuickSearchConfiguration(Connection connection_)
        {
            return connection_.SendGet<MDatabaseQuickSearchOptions>("/database/code({database})/configuration/loadquicksearchconfiguration", new string[0], new IMessage[0], new string[0], new IMessage[0]);
        }

        public static void SaveQuickSearchConfiguration(MDatabaseQuickSearchOptions quickSearchConfiguration_, Connection connection_)
        {
            connection_.SendPut<Object>("/database/code({database})/configuration/savequicksearchconfiguration", new string[0], new IMessage[0], quickSearchConfiguration_);
        }

        public static MDatabaseLabelSearchOptions LoadLabelSearchConfiguration(Connection connection_)
        {
            return connection_.SendGet<MDatabaseLabelSearchOptions>("/database/code({database})/configuration/loadlabelsearchconfiguration", new string[0], new IMessage[0], new string[0], new IMessage[0]);
        }

        public static void SaveLabelSearchConfiguration(MDatabaseLabelSearchOptions labelSearchConfiguration_, Connection connection_)
        {
            connection_.SendPut<Object>("/database/code({database})/configuration/savelabelsearchconfiguration", new string[0], new IMessage[0], labelSearchConfiguration_);
        }

        public static MDatabaseViewerOptions LoadViewerConfiguration(Connection connection_)
        {
            return connection_.SendGet<MDatabaseViewerOptions>("/database/code({database})/configuration/loadviewerconfiguration", new string[0], new IMessage[0], new string[0], new IMessage[0]);
        }

        public static void SaveViewerConfiguration(MDatabaseViewerOptions viewerConfiguration_, Connection connection_)
        {
            connection_.SendPut<Object>("/database/code({database})/configuration/saveviewerconfiguration", new string[0], new IMessage[0], viewerConfiguration_);
        }

        /// <summary>
        /// Welcome page, dashboard and startup page settings are three separate parts, each with
        /// its own message type and routes.
        /// </summary>
        public static MDatabaseWelcomePageConfiguration LoadWelcomePageConfiguration(Connection connection_)
        {
            return connection_.SendGet<MDatabaseWelcomePageConfiguration>("/database/code({database})/configuration/loadwelcomepageconfiguration", new string[0], new IMessage[0], new string[0], new IMessage[0]);
        }

        public static void SaveWelcomePageConfiguration(MDatabaseWelcomePageConfiguration welcomePageConfiguration_, Connection connection_)
        {
            connection_.SendPut<Object>("/database/code({database})/configuration/savewelcomepageconfiguration", new string[0], new IMessage[0], welcomePageConfiguration_);
        }

        /// <summary>
        /// The load route ends in "loaddashboardpageconfiguration" while its save counterpart,
        /// SaveDashboardConfiguration, uses "savedashboardconfiguration"; both carry
        /// MDatabaseDashboardConfiguration.
        /// </summary>
        public static MDatabaseDashboardConfiguration LoadDashboardPageConfiguration(Connection connection_)
        {
            return connection_.SendGet<MDatabaseDashboardConfiguration>("/database/code({database})/configuration/loaddashboardpageconfiguration", new string[0], new IMessage[0], new string[0], new IMessage[0]);
        }

        public static void SaveDashboardConfiguration(MDatabaseDashboardConfiguration dashbaordPageConfiguration_, Connection connection_)
        {
            connection_.SendPut<Object>("/database/code({database})/configuration/savedashboardconfiguration", new string[0], new IMessage[0], dashbaordPageConfiguration_);
        }

        public static MDatabaseStartupPageOptions LoadStartupPageConfiguration(Connection connection_)
        {
            return connection_.SendGet<MDatabaseStartupPageOptions>("/database/code({database})/configuration/loadstartuppageconfiguration", new string[0], new IMessage[0], new string[0], new IMessage[0]);
        }

        public static void SaveStartupPageConfiguration(MDatabaseStartupPageOptions startupPageConfiguration_, Connection connection_)
        {
            connection_.SendPut<Object>("/database/code({database})/configuration/savestartuppageconfiguration", new string[0], new IMessage[0], startupPageConfiguration_);
        }

        /// <summary>
        /// Returns the configuration as BinaryData rather than a message; BinaryData is disposable,
        /// as the using block in the next method shows, so the caller owns it and should dispose
        /// it.
        /// </summary>
        public static BinaryData LoadRemoteScanAppletConfiguration(Connection connection_)
        {
            return connection_.SendGet<BinaryData>("/database/code({database})/configuration/loadremotescanappletconfiguration", new string[0], new IMessage[0], new string[0], new IMessage[0]);
        }

        /// <summary>
        /// Downloads with LoadRemoteScanAppletConfiguration and copies the bytes to the path in
        /// destinationFile_.Value; the using block disposes the data once the copy ends, also when
        /// the copy throws.
        /// </summary>
        public static void LoadRemoteScanAppletConfigurationToFile(MString destinationFile_, Connection connection_)
        {
            using (BinaryData data_ = LoadRemoteScanAppletConfiguration(connection_)) {
                data_.CopyToUnmanagedFile(destinationFile_.Value);
            }
        }

        /// <summary>
        /// Uploads the BinaryData as a file through SendPutFile, unlike the other Save calls, which
        /// send a message body.
        /// </summary>
        public static void SaveRemoteScanAppletConfiguration(BinaryData uploadedFile_, Connection connection_)
        {
            connection_.SendPutFile<Object>("/database/code({database})/configuration/saveremotescanappletconfiguration", new string[0], new IMessage[0], uploadedFile_);
        }

        /// <summary>
        /// Sends the MString itself as the PUT body to its own route, through SendPut rather than
        /// SendPutFile, so what travels is the string, not the bytes of a local file.
        /// </summary>
        public static void SaveRemoteScanAppletConfigurationFromFile(MString fileToUpload_, Connection connection_)
        {
            connection_.SendPut<Object>("/database/code({database})/configuration/saveremotescanappletconfigurationfromfile", new string[0], new IMessage[0], fileToUpload_);
        }

        /// <summary>
        /// Signature and scan settings keep the plain pattern: GET into a message, PUT of the whole
        /// message back.
        /// </summary>
        public static MDatabaseSignatureOptions LoadSignatureConfiguration(Connection connection_)
        {
            return connection_.SendGet<MDatabaseSignatureOptions>("/database/code({database})/configuration/loadsignatureconfiguration", new string[0], new IMessage[0], new string[0], new IMessage[0]);
        }

        public static void SaveSignatureConfiguration(MDatabaseSignatureOptions signatureConfiguration_, Connection connection_)
        {
            connection_.SendPut<Object>("/database/code({database})/configuration/savesignatureconfiguration", new string[0], new IMessage[0], signatureConfiguration_);
        }

        public static MDatabaseScanOptions LoadScanConfiguration(Connection connection_)
        {
            return connection_.SendGet<MDatabaseScanOptions>("/database/code({database})/configuration/loadscanconfiguration", new string[0], new IMessage[0], new string[0], new IMessage[0]);
        }

        public static void SaveScanConfiguration(MDatabaseScanOptions scanConfiguration_, Connection connection_)
        {
            connection_.SendPut<Object>("/database/code({database})/configuration/savescanconfiguration", new string[0], new IMessage[0], scanConfiguration_);
        }

        /// <summary>
        /// LDAP user license settings follow the same load and save pattern, with
        /// MLDAPUserLicenseTypeConfiguration as the message.
        /// </summary>
        public static MLDAPUserLicenseTypeConfiguration LoadLDAPUserLicenseConfiguration(Connection connection_)
        {
            return connection_.SendGet<MLDAPUserLicenseTypeConfiguration>("/database/code({database})/configuration/loadldapuserlicenseconfiguration", new string[0], new IMessage[0], new string[0], new IMessage[0]);
        }

        public static void SaveLDAPUserLicenseConfiguration(MLDAPUserLicenseTypeConfiguration ldapUserConfiguration_, Connection connection_)
        {
            connection_.SendPut<Object>("/database/code({database})/configuration/saveldapuserlicenseconfiguration", new string[0], new IMessage[0], ldapUserConfiguration_);
        }

        /// <summary>
        /// The extension's code fills the {extensioncode} placeholder, so each extension has its
        /// own configuration; SaveExtensionConfiguration uses the same code and route prefix.
        /// </summary>
        public static MExtensionConfiguration LoadExtensionConfiguration(MCode extensioncode_, Connection connection_)
        {
            return connection_.SendGet<MExtensionConfiguration>("/database/code({database})/configuration/extensioncode/code({extensioncode})/loadextensionconfiguration", new string[] { "extensioncode" }, new IMessage[] { extensioncode_ }, new string[0], new IMessage[0]);
        }

        /// <summary>
        /// Sends the whole extension configuration by PUT for the given extension code; nothing is
        /// returned.
        /// </summary>
        public static void SaveExtensionConfiguration(MCode extensioncode_, MExtensionConfiguration extensionConfiguration_, Connection connection_)
        {
            connection_.SendPut<Object>("/database/code({database})/configuration/extensioncode/code({extensioncode})/saveextensionconfiguration", new string[] { "extensioncode" }, new IMessage[] { extensioncode_ }, extensionConfiguration_);
        }
    }
}
