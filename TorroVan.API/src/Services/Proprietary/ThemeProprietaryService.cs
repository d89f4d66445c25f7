/*
 * Forwards theme configuration, logo and listing calls to static API.Theme methods, adding the
 * Connection stored at construction as the last argument. Only the database logo calls take an
 * item MCode. Each logo can be returned as BinaryData or written to a destination given as an
 * MString. Results and exceptions pass through unchanged.
 */
using System.Collections.Generic;
using TorroVan.LowLevel;
using TorroVan.Messages;
using TorroVan.Types;

namespace TorroVan.Services.Proprietary
{
	/// <summary>
	/// Adapter over the static Theme calls: each method passes its arguments on with the stored
	/// connection.
	/// </summary>
	internal class ThemeProprietaryService : IThemeService
	{
		private Connection dcc;

		public ThemeProprietaryService(Connection dcc)
		{
			this.dcc = dcc;
		}

		public MDatabaseThemeConfiguration LoadThemeConfiguration()
		{
			return API.Theme.LoadThemeConfiguration(dcc);
		}

		public void SaveThemeConfiguration(MDatabaseThemeConfiguration themeConfiguration_)
		{
			API.Theme.SaveThemeConfiguration(themeConfiguration_, dcc);
		}

		/// <summary>
		/// Each logo call has two forms. This form returns BinaryData; the ToFile form forwards a
		/// destination MString and returns nothing.
		/// </summary>
		public BinaryData GetDefaultLogo()
		{
			return API.Theme.GetDefaultLogo(dcc);
		}

		public void GetDefaultLogoToFile(MString destinationFile_)
		{
			API.Theme.GetDefaultLogoToFile(destinationFile_, dcc);
		}

		public BinaryData GetDatabaseLogo(MCode database_)
		{
			return API.Theme.GetDatabaseLogo(database_, dcc);
		}

		/// <summary>
		/// The database MCode goes before the destination file, matching the order of the static
		/// call.
		/// </summary>
		public void GetDatabaseLogoToFile(MCode database_, MString destinationFile_)
		{
			API.Theme.GetDatabaseLogoToFile(database_, destinationFile_, dcc);
		}

		public System.Collections.Generic.IList<MString> ListAvailableThemes()
		{
			return API.Theme.ListAvailableThemes(dcc);
		}

		public System.Collections.Generic.IList<MString> ListAvailableIconSets()
		{
			return API.Theme.ListAvailableIconSets(dcc);
		}
	}
}
