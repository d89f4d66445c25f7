/*
 * Forwards every configuration load, save and clear call unchanged to an inner
 * IConfigurationService handed in at construction, covering mail-out, tasks, office integration,
 * quick search, viewer, welcome page, startup page, label search, extension, scan applet,
 * signature, dashboard, LDAP user licence and scan settings. The class keeps no state besides that
 * inner reference, so nothing is cached or transformed here. Each load reaches the inner service
 * and returns its object as-is, and each save or clear takes effect only through it. Exceptions
 * thrown by the inner service pass straight through to the caller.
 */
namespace TorroVan
{
	using TorroVan.Messages;
	using TorroVan.Types;
	using TorroVan.PropertyLogic;
	
	namespace Services.Cache
	{
		internal class PresentationConfigurationService : IConfigurationService
		{
			/// <summary>
			/// The only state of the class: it is set once in the constructor, and every member
			/// below delegates to it.
			/// </summary>
			private IConfigurationService configurationService;

			/// <summary>
			/// The argument is not checked, so passing null fails only later, with a
			/// NullReferenceException on the first forwarded call.
			/// </summary>
			public PresentationConfigurationService (IConfigurationService configurationService)
			{
				this.configurationService = configurationService;
			}

			public MDatabaseMailOutOptions LoadMailOutConfiguration ()
			{
				// This layer returns the inner service's object reference itself and makes no copy
				// of it, and changes to it reach storage here only through
				// SaveMailOutConfiguration.
				return configurationService.LoadMailOutConfiguration ();
			}

			public void SaveMailOutConfiguration (MDatabaseMailOutOptions tmpparammailOutConfiguration)
			{
				configurationService.SaveMailOutConfiguration (tmpparammailOutConfiguration);
			}

			public MDatabaseTasksOptions LoadTasksConfiguration ()
			{
				return configurationService.LoadTasksConfiguration ();
			}

			public void SaveTasksConfiguration (MDatabaseTasksOptions tasksOptions)
			{
				configurationService.SaveTasksConfiguration (tasksOptions);
			}

			public MDatabaseOfficeIntegrationOptions LoadOfficeIntegrationConfiguration ()
			{
				return configurationService.LoadOfficeIntegrationConfiguration ();
			}

			public void SaveOfficeIntegrationConfiguration (MDatabaseOfficeIntegrationOptions tmpparamofficeIntegrationConfiguration)
			{
				configurationService.SaveOfficeIntegrationConfiguration (tmpparamofficeIntegrationConfiguration);
			}

			public MDatabaseQuickSearchOptions LoadQuickSearchConfiguration ()
			{
				return configurationService.LoadQuickSearchConfiguration ();
			}

			public void SaveQuickSearchConfiguration (MDatabaseQuickSearchOptions tmpparamquickSearchConfiguration)
			{
				configurationService.SaveQuickSearchConfiguration (tmpparamquickSearchConfiguration);
			}

			public MDatabaseViewerOptions LoadViewerConfiguration ()
			{
				return configurationService.LoadViewerConfiguration ();
			}

			public void SaveViewerConfiguration (MDatabaseViewerOptions tmpparamviewerConfiguration)
			{
				configurationService.SaveViewerConfiguration (tmpparamviewerConfiguration);
			}

			public MDatabaseWelcomePageConfiguration LoadWelcomePageConfiguration ()
			{
				return configurationService.LoadWelcomePageConfiguration ();
			}

			public void SaveWelcomePageConfiguration (MDatabaseWelcomePageConfiguration tmpparamwelcomePageConfiguration)
			{
				configurationService.SaveWelcomePageConfiguration (tmpparamwelcomePageConfiguration);
			}

			public void ClearMailOutConfiguration ()
			{
				// Nothing is held locally for mail-out settings, so clearing needs no local reset,
				// and the inner service alone decides what clearing means.
				configurationService.ClearMailOutConfiguration ();
			}

			public MDatabaseStartupPageOptions LoadStartupPageConfiguration ()
			{
				return configurationService.LoadStartupPageConfiguration ();
			}

			public void SaveStartupPageConfiguration (MDatabaseStartupPageOptions startupPageConfiguration)
			{
				configurationService.SaveStartupPageConfiguration (startupPageConfiguration);
			}

			public MDatabaseLabelSearchOptions LoadLabelSearchConfiguration ()
			{
				return configurationService.LoadLabelSearchConfiguration ();
			}

			public void SaveLabelSearchConfiguration (MDatabaseLabelSearchOptions labelSearchConfiguration)
			{
				configurationService.SaveLabelSearchConfiguration (labelSearchConfiguration);
			}

			/// <summary>
			/// Extension settings are the only ones here addressed by a code, which is passed
			/// through unchanged together with the configuration.
			/// </summary>
			public void SaveExtensionConfiguration (MCode extensionCode, MExtensionConfiguration extensionConfiguration)
			{
				configurationService.SaveExtensionConfiguration (extensionCode, extensionConfiguration);
			}

			public MExtensionConfiguration LoadExtensionConfiguration (MCode extensionCode)
			{
				return configurationService.LoadExtensionConfiguration (extensionCode);
			}

			public void SaveScanAppletConfiguration (MDatabaseScanAppletOptions scanAppletConfiguration)
			{
				configurationService.SaveScanAppletConfiguration (scanAppletConfiguration);
			}

			public MDatabaseScanAppletOptions LoadScanAppletConfiguration ()
			{
				return configurationService.LoadScanAppletConfiguration ();
			}

			/// <summary>
			/// The remote scan applet configuration has two routes: these BinaryData methods and
			/// the MString-based ToFile/FromFile pair further down. Each route forwards to its own
			/// inner method, and this layer does not tie them together.
			/// </summary>
			public void SaveRemoteScanAppletConfiguration (BinaryData uploadedFile)
			{
				configurationService.SaveRemoteScanAppletConfiguration (uploadedFile);
			}

			public BinaryData LoadRemoteScanAppletConfiguration ()
			{
				return configurationService.LoadRemoteScanAppletConfiguration ();
			}

			public void SaveSignatureConfiguration (MDatabaseSignatureOptions options)
			{
				configurationService.SaveSignatureConfiguration (options);
			}

			public MDatabaseSignatureOptions LoadSignatureConfiguration ()
			{
				return configurationService.LoadSignatureConfiguration ();
			}

			/// <summary>
			/// Loading uses the name LoadDashboardPageConfiguration while saving uses
			/// SaveDashboardConfiguration, and each forwards to the inner method of the same name.
			/// </summary>
			public MDatabaseDashboardConfiguration LoadDashboardPageConfiguration ()
			{
				return configurationService.LoadDashboardPageConfiguration ();
			}

			public void SaveDashboardConfiguration (MDatabaseDashboardConfiguration dashbaordPageConfiguration)
			{
				configurationService.SaveDashboardConfiguration (dashbaordPageConfiguration);
			}

			public void SaveLDAPUserLicenseConfiguration (MLDAPUserLicenseTypeConfiguration ldapUserConfiguration)
			{
				configurationService.SaveLDAPUserLicenseConfiguration (ldapUserConfiguration);
			}

			public MLDAPUserLicenseTypeConfiguration LoadLDAPUserLicenseConfiguration ()
			{
				return configurationService.LoadLDAPUserLicenseConfiguration ();
			}

			/// <summary>
			/// This method takes a destination given as an MString rather than returning content,
			/// and passes that value to the inner service unchanged.
			/// </summary>
			public void LoadRemoteScanAppletConfigurationToFile (MString destinationFile_)
			{
				configurationService.LoadRemoteScanAppletConfigurationToFile (destinationFile_);
			}

			public void SaveRemoteScanAppletConfigurationFromFile (MString fileToUpload_)
			{
				configurationService.SaveRemoteScanAppletConfigurationFromFile (fileToUpload_);
			}

			public MDatabaseScanOptions LoadScanConfiguration ()
			{
				return configurationService.LoadScanConfiguration ();
			}

			public void SaveScanConfiguration (MDatabaseScanOptions scanConfiguration_)
			{
				configurationService.SaveScanConfiguration (scanConfiguration_);
			}
		}
	}
}
