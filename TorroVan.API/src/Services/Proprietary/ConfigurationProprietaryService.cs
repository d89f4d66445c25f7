/*
 * Implements IConfigurationService by passing each load, save and clear request to the matching
 * static method on Configuration, with the Connection given at construction added as the final
 * argument. The class keeps no state besides that connection and adds no checks, caching or error
 * handling, so return values and exceptions from Configuration reach the caller unchanged. Each
 * settings area has its own option type with a Load and Save pair. The remote scan applet settings
 * instead travel as raw BinaryData or through a file path, and extension settings are addressed by
 * an MCode.
 */
using TorroVan.LowLevel;
using TorroVan.Messages;
using TorroVan.Services;
using TorroVan.Services.API;
using TorroVan.Types;

namespace TorroVan.Services.Proprietary
{
    /// <summary>
    /// Internal, so code outside this assembly reaches it only through IConfigurationService; an
    /// instance stays bound to one connection for its whole life.
    /// </summary>
    internal class ConfigurationProprietaryService : IConfigurationService
    {
		/// <summary>
		/// Assigned only in the constructor and passed to every call below; nothing in this class
		/// opens, closes or replaces it.
		/// </summary>
		private Connection dcc;
		
		/// <summary>
		/// Stores the connection as given, with no null check, so a null value is only noticed when
		/// a forwarded call uses it.
		/// </summary>
		public ConfigurationProprietaryService(Connection dcc)
        {
			this.dcc = dcc;
        }

		public MDatabaseTasksOptions LoadTasksConfiguration()
		{
			return Configuration.LoadTasksConfiguration(dcc);
		}

		/// <summary>
		/// Hands the whole options object on; nothing here merges it with stored values, so how
		/// Configuration treats unset fields decides what is kept.
		/// </summary>
		public void SaveTasksConfiguration(MDatabaseTasksOptions taskConfiguration_)
		{
			Configuration.SaveTasksConfiguration(taskConfiguration_, dcc);
		}

		public MDatabaseScanAppletOptions LoadScanAppletConfiguration()
		{
			return Configuration.LoadScanAppletConfiguration(dcc);
		}

		public void SaveScanAppletConfiguration(MDatabaseScanAppletOptions scanAppletConfiguration_)
		{
			Configuration.SaveScanAppletConfiguration(scanAppletConfiguration_, dcc);
		}

		public MDatabaseMailOutOptions LoadMailOutConfiguration()
		{
			return Configuration.LoadMailOutConfiguration(dcc);
		}

		public void SaveMailOutConfiguration(MDatabaseMailOutOptions mailOutConfiguration_)
		{
			Configuration.SaveMailOutConfiguration(mailOutConfiguration_, dcc);
		}

		/// <summary>
		/// Unlike the load and save pairs, this takes no options and returns nothing, leaving what
		/// is cleared entirely to Configuration.
		/// </summary>
		public void ClearMailOutConfiguration()
		{
			Configuration.ClearMailOutConfiguration(dcc);
		}

		public MDatabaseOfficeIntegrationOptions LoadOfficeIntegrationConfiguration()
		{
			return Configuration.LoadOfficeIntegrationConfiguration(dcc);
		}

		public void SaveOfficeIntegrationConfiguration(MDatabaseOfficeIntegrationOptions officeIntegrationConfiguration_)
		{
			Configuration.SaveOfficeIntegrationConfiguration(officeIntegrationConfiguration_, dcc);
		}

		public MDatabaseQuickSearchOptions LoadQuickSearchConfiguration()
		{
			return Configuration.LoadQuickSearchConfiguration(dcc);
		}

		public void SaveQuickSearchConfiguration(MDatabaseQuickSearchOptions quickSearchConfiguration_)
		{
			Configuration.SaveQuickSearchConfiguration(quickSearchConfiguration_, dcc);
		}
		
		public MDatabaseLabelSearchOptions LoadLabelSearchConfiguration()
		{
			return Configuration.LoadLabelSearchConfiguration(dcc);
		}

		public void SaveLabelSearchConfiguration(MDatabaseLabelSearchOptions labelSearchConfiguration_)
		{
			Configuration.SaveLabelSearchConfiguration(labelSearchConfiguration_, dcc);
		}

		public MDatabaseViewerOptions LoadViewerConfiguration()
		{
			return Configuration.LoadViewerConfiguration(dcc);
		}

		public void SaveViewerConfiguration(MDatabaseViewerOptions viewerConfiguration_)
		{
			Configuration.SaveViewerConfiguration(viewerConfiguration_, dcc);
		}

		public MDatabaseWelcomePageConfiguration LoadWelcomePageConfiguration()
		{
			return Configuration.LoadWelcomePageConfiguration(dcc);
		}

		public void SaveWelcomePageConfiguration(MDatabaseWelcomePageConfiguration welcomePageConfiguration_)
		{
			Configuration.SaveWelcomePageConfiguration(welcomePageConfiguration_, dcc);
		}

		public MDatabaseDashboardConfiguration LoadDashboardPageConfiguration()
		{
			return Configuration.LoadDashboardPageConfiguration(dcc);
		}
		
		public void SaveDashboardConfiguration(MDatabaseDashboardConfiguration dashbaordPageConfiguration_)
        {
			Configuration.SaveDashboardConfiguration(dashbaordPageConfiguration_, dcc);
        }

		public MDatabaseStartupPageOptions LoadStartupPageConfiguration()
		{
			return Configuration.LoadStartupPageConfiguration(dcc);
		}

		public void SaveStartupPageConfiguration(MDatabaseStartupPageOptions startupPageConfiguration_)
		{
			Configuration.SaveStartupPageConfiguration(startupPageConfiguration_, dcc);
		}

		/// <summary>
		/// Returns the remote scan applet configuration in memory, whereas the next method passes
		/// Configuration a destination path and returns nothing.
		/// </summary>
		public BinaryData LoadRemoteScanAppletConfiguration()
		{
			return Configuration.LoadRemoteScanAppletConfiguration(dcc);
		}

		public void LoadRemoteScanAppletConfigurationToFile(MString destinationFile_)
		{
			Configuration.LoadRemoteScanAppletConfigurationToFile(destinationFile_, dcc);
		}

		/// <summary>
		/// Upload counterparts of the two loaders above: this one takes the content as BinaryData,
		/// the next a file path whose reading is left to Configuration.
		/// </summary>
		public void SaveRemoteScanAppletConfiguration(BinaryData uploadedFile_)
		{
			Configuration.SaveRemoteScanAppletConfiguration(uploadedFile_, dcc);
		}

		public void SaveRemoteScanAppletConfigurationFromFile(MString fileToUpload_)
		{
			Configuration.SaveRemoteScanAppletConfigurationFromFile(fileToUpload_, dcc);
		}

		public MDatabaseSignatureOptions LoadSignatureConfiguration()
		{
			return Configuration.LoadSignatureConfiguration(dcc);
		}

		public void SaveSignatureConfiguration(MDatabaseSignatureOptions signatureConfiguration_)
		{
			Configuration.SaveSignatureConfiguration(signatureConfiguration_, dcc);
		}

		public MDatabaseScanOptions LoadScanConfiguration()
		{
			return Configuration.LoadScanConfiguration(dcc);
		}

		public void SaveScanConfiguration(MDatabaseScanOptions scanConfiguration_)
		{
			Configuration.SaveScanConfiguration(scanConfiguration_, dcc);
		}

		public MLDAPUserLicenseTypeConfiguration LoadLDAPUserLicenseConfiguration()
		{
			return Configuration.LoadLDAPUserLicenseConfiguration(dcc);
		}

		public void SaveLDAPUserLicenseConfiguration(MLDAPUserLicenseTypeConfiguration ldapUserConfiguration_)
		{
			Configuration.SaveLDAPUserLicenseConfiguration(ldapUserConfiguration_, dcc);
		}
	    
		/// <summary>
		/// The MCode selects which extension's settings are read; SaveExtensionConfiguration takes
		/// the same kind of code first, followed by the settings to store.
		/// </summary>
		public MExtensionConfiguration LoadExtensionConfiguration(MCode extensioncode_)
		{
			return Configuration.LoadExtensionConfiguration(extensioncode_, dcc);
		}

		public void SaveExtensionConfiguration(MCode extensioncode_, MExtensionConfiguration extensionConfiguration_)
		{
			Configuration.SaveExtensionConfiguration(extensioncode_, extensionConfiguration_, dcc);
		}
    }
}
