/*
 * Contract for the application of a database: zip import and export, the startup page, and the
 * licence with its request. Each member that takes or returns BinaryData has a twin ending in
 * ToFile or FromFile that works on a file path given as MString.
 */
using System.Collections.Generic;
using TorroVan.LowLevel;
using TorroVan.Messages;
using TorroVan.Types;

namespace TorroVan.Services
{
	/// <summary>
	/// The application of a database: zip import and export, start page and licence.
	/// </summary>
	public interface IApplicationService : IService
	{
		/// <summary>
		/// ImportFromZip takes MApplicationImport options rather than BinaryData, so it has no file
		/// twin.
		/// </summary>
		void ImportFromZip(TorroVan.Messages.MApplicationImport options);
		TorroVan.Types.BinaryData ExportToZip(TorroVan.Messages.MApplicationExportOptions tmpparamoptions);
		TorroVan.Messages.MString GetStartupPage();
		void ImportLicense(TorroVan.Types.BinaryData bd);
		TorroVan.Types.BinaryData GetLicenseRequest();
		TorroVan.Types.BinaryData GetLicense();
		void ExportToZipToFile(TorroVan.Messages.MApplicationExportOptions options_, TorroVan.Messages.MString destinationFile_);
		void ImportLicenseFromFile(TorroVan.Messages.MString fileToUpload_);
		void GetLicenseRequestToFile(TorroVan.Messages.MString destinationFile_);
		void GetLicenseToFile(TorroVan.Messages.MString destinationFile_);
	}
}
