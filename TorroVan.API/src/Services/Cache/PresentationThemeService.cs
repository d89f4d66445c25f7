/*
 * Passes theme configuration, logo and listing requests to the IThemeService given at construction
 * and returns its results unchanged. Logos are returned either as BinaryData or written to a
 * destination path given as an MString, and both forms are produced by the wrapped service.
 */
using TorroVan.DataCache;
using TorroVan.Messages;
using TorroVan.Types;

namespace TorroVan.Services.Cache {
	public class PresentationThemeService : IThemeService, IService {
		private IThemeService themeService;
		private Cache<MCode, MTaskInfo> cache;

		public PresentationThemeService(IThemeService themeService) {
			this.themeService = themeService;
			this.cache = new Cache<MCode, MTaskInfo>();
		}

		public MDatabaseThemeConfiguration LoadThemeConfiguration() {
			return themeService.LoadThemeConfiguration();
		}

		public void SaveThemeConfiguration(MDatabaseThemeConfiguration themeConfiguration) {
			themeService.SaveThemeConfiguration(themeConfiguration);
		}

		/// <summary>
		/// No logo data is kept here, so every request, whether for the default logo or for a
		/// database's logo, reaches the wrapped service.
		/// </summary>
		public BinaryData GetDatabaseLogo(MCode databaseCode) {
			return themeService.GetDatabaseLogo(databaseCode);
		}

		public BinaryData GetDefaultLogo() {
			return themeService.GetDefaultLogo();
		}

		public System.Collections.Generic.IList<MString> ListAvailableThemes() {
			return themeService.ListAvailableThemes();
		}

		public System.Collections.Generic.IList<MString> ListAvailableIconSets() {
			return themeService.ListAvailableIconSets();
		}

		public void GetDefaultLogoToFile(MString destinationFile_) {
			themeService.GetDefaultLogoToFile(destinationFile_);
		}

		public void GetDatabaseLogoToFile(MCode database_, MString destinationFile_) {
			themeService.GetDatabaseLogoToFile(database_, destinationFile_);
		}
	}
}
