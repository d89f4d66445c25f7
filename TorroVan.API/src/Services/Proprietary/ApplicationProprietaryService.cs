/*
 * Implements IApplicationService over the static API.Application calls, appending the connection
 * given at construction to each forwarded call. The export call and the three license calls come
 * in pairs: one moves content as BinaryData in memory, and the other names a file by an MString
 * path.
 */
using System.Collections.Generic;
using TorroVan.LowLevel;
using TorroVan.Messages;
using TorroVan.Types;

namespace TorroVan.Services.Proprietary
{
	/// <summary>
	/// Adapter over the static Application calls: each method passes its arguments on with the stored
	/// connection.
	/// </summary>
	internal class ApplicationProprietaryService : IApplicationService
	{
		/// <summary>
		/// Held for the instance's lifetime and read by every method. GetStartupPage,
		/// GetLicenseRequest and GetLicense pass nothing but this connection.
		/// </summary>
		private Connection dcc;

		public ApplicationProprietaryService(Connection dcc)
		{
			this.dcc = dcc;
		}

		/// <summary>
		/// Takes an MApplicationImport object rather than BinaryData, and it has no file-path
		/// counterpart in this class.
		/// </summary>
		public void ImportFromZip(TorroVan.Messages.MApplicationImport options)
		{
			API.Application.ImportFromZip(options, dcc);
		}

		public TorroVan.Types.BinaryData ExportToZip(TorroVan.Messages.MApplicationExportOptions tmpparamoptions)
		{
			return API.Application.ExportToZip(tmpparamoptions, dcc);
		}

		public TorroVan.Messages.MString GetStartupPage()
		{
			return API.Application.GetStartupPage(dcc);
		}

		public void ImportLicense(TorroVan.Types.BinaryData bd)
		{
			API.Application.ImportLicense(bd, dcc);
		}

		public TorroVan.Types.BinaryData GetLicenseRequest()
		{
			return API.Application.GetLicenseRequest(dcc);
		}

		public TorroVan.Types.BinaryData GetLicense()
		{
			return API.Application.GetLicense(dcc);
		}

		public void ExportToZipToFile(TorroVan.Messages.MApplicationExportOptions options_, TorroVan.Messages.MString destinationFile_)
		{
			API.Application.ExportToZipToFile(options_, destinationFile_, dcc);
		}

		public void ImportLicenseFromFile(TorroVan.Messages.MString fileToUpload_)
		{
			API.Application.ImportLicenseFromFile(fileToUpload_, dcc);
		}

		public void GetLicenseRequestToFile(TorroVan.Messages.MString destinationFile_)
		{
			API.Application.GetLicenseRequestToFile(destinationFile_, dcc);
		}

		public void GetLicenseToFile(TorroVan.Messages.MString destinationFile_)
		{
			API.Application.GetLicenseToFile(destinationFile_, dcc);
		}
	}
}
