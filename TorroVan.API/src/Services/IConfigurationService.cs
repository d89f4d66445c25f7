/*
 * Declares load and save calls for separate parts of the database configuration, each part with
 * its own options type. Most parts come as a Load and Save pair on the same type. Extension
 * settings are keyed by an MCode, and the mail-out settings can also be cleared.
 */
using System.Collections.Generic;
using TorroVan.LowLevel;
using TorroVan.Messages;
using TorroVan.Types;

namespace TorroVan.Services
{
	/// <summary>
	/// Database configuration: each part of it is loaded and saved on its own.
	/// </summary>
	public interface IConfigurationService : IService
	{
		MDatabaseTasksOptions LoadTasksConfiguration();
		void SaveTasksConfiguration(MDatabaseTasksOptions taskConfiguration_);
		MDatabaseScanAppletOptions LoadScanAppletConfiguration();
		void SaveScanAppletConfiguration(MDatabaseScanAppletOptions scanAppletConfiguration_);
		MDatabaseMailOutOptions LoadMailOutConfiguration();
		void SaveMailOutConfiguration(MDatabaseMailOutOptions mailOutConfiguration_);
		/// <summary>
		/// Takes no argument, unlike the Save calls, and it is the only clear call in this
		/// contract.
		/// </summary>
		void ClearMailOutConfiguration();
		MDatabaseOfficeIntegrationOptions LoadOfficeIntegrationConfiguration();
		void SaveOfficeIntegrationConfiguration(MDatabaseOfficeIntegrationOptions officeIntegrationConfiguration_);
		MDatabaseQuickSearchOptions LoadQuickSearchConfiguration();
		void SaveQuickSearchConfiguration(MDatabaseQuickSearchOptions quickSearchConfiguration_);
		MDatabaseLabelSearchOptions LoadLabelSearchConfiguration();
		void SaveLabelSearchConfiguration(MDatabaseLabelSearchOptions labelSearchConfiguration_);
		MDatabaseViewerOptions LoadViewerConfiguration();
		void SaveViewerConfiguration(MDatabaseViewerOptions viewerConfiguration_);
		MDatabaseWelcomePageConfiguration LoadWelcomePageConfiguration();
		void SaveWelcomePageConfiguration(MDatabaseWelcomePageConfiguration welcomePageConfiguration_);
		/// <summary>
		/// The load is named LoadDashboardPageConfiguration while its save counterpart is
		/// SaveDashboardConfiguration; both use MDatabaseDashboardConfiguration.
		/// </summary>
		MDatabaseDashboardConfiguration LoadDashboardPageConfiguration();
		void SaveDashboardConfiguration(MDatabaseDashboardConfiguration dashbaordPageConfiguration_);
		MDatabaseStartupPageOptions LoadStartupPageConfiguration();
		void SaveStartupPageConfiguration(MDatabaseStartupPageOptions startupPageConfiguration_);
		/// <summary>
		/// The remote scan applet settings have four calls that carry raw BinaryData rather than an
		/// options type: two move the content in memory, and the other two name a file by an
		/// MString path instead.
		/// </summary>
		BinaryData LoadRemoteScanAppletConfiguration();
		void LoadRemoteScanAppletConfigurationToFile(MString destinationFile_);
		void SaveRemoteScanAppletConfiguration(BinaryData uploadedFile_);
		void SaveRemoteScanAppletConfigurationFromFile(MString fileToUpload_);
		MDatabaseSignatureOptions LoadSignatureConfiguration();
		void SaveSignatureConfiguration(MDatabaseSignatureOptions signatureConfiguration_);
		MDatabaseScanOptions LoadScanConfiguration();
		void SaveScanConfiguration(MDatabaseScanOptions scanConfiguration_);
		MLDAPUserLicenseTypeConfiguration LoadLDAPUserLicenseConfiguration();
		void SaveLDAPUserLicenseConfiguration(MLDAPUserLicenseTypeConfiguration ldapUserConfiguration_);
		/// <summary>
		/// Extension settings are the only part that takes an MCode, and SaveExtensionConfiguration
		/// takes the same code before the configuration it writes.
		/// </summary>
		MExtensionConfiguration LoadExtensionConfiguration(MCode extensioncode_);
		void SaveExtensionConfiguration(MCode extensioncode_, MExtensionConfiguration extensionConfiguration_);
	}
}
