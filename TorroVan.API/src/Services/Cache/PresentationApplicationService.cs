/*
 * Implements IApplicationService as a plain pass-through to the service given to the constructor,
 * with no caching or state of its own. Most operations come in pairs. One variant exchanges
 * BinaryData with the caller, while its companion takes an MString naming a file instead; both are
 * forwarded as they are.
 */
namespace TorroVan.Services.Cache
{
   using TorroVan.Services;
   using TorroVan.Messages;
   using TorroVan.LowLevel;
   using TorroVan.Services.API;
   using TorroVan.Services.Proprietary;
   using TorroVan.Types;
   using System.Xml.Serialization;
   
   public class PresentationApplicationService : IApplicationService
   {
      /// <summary>
      /// Wrapped service receiving every call unchanged.
      /// </summary>
      private IApplicationService applicationService;

      public PresentationApplicationService(IApplicationService applicationService)
      {
         this.applicationService = applicationService;
      }
      
      public void ImportFromZip(TorroVan.Messages.MApplicationImport options)
      {
         this.applicationService.ImportFromZip(options);
      }
      
      /// <summary>
      /// The returned BinaryData comes straight from the wrapped service; ExportToZipToFile takes
      /// the same options plus a destination instead of returning data.
      /// </summary>
      public TorroVan.Types.BinaryData ExportToZip(TorroVan.Messages.MApplicationExportOptions tmpparamoptions)
      {
         return this.applicationService.ExportToZip(tmpparamoptions);
      }
      
      public TorroVan.Messages.MString GetStartupPage()
      {
         return this.applicationService.GetStartupPage();
      }
      
      public void ImportLicense(TorroVan.Types.BinaryData bd)
      {
         this.applicationService.ImportLicense(bd);
      }
      
      public TorroVan.Types.BinaryData GetLicenseRequest()
      {
         return this.applicationService.GetLicenseRequest();
      }
      
      public TorroVan.Types.BinaryData GetLicense()
      {
         return this.applicationService.GetLicense();
      }
      
      public void ExportToZipToFile(TorroVan.Messages.MApplicationExportOptions options_, TorroVan.Messages.MString destinationFile_)
      {
         this.applicationService.ExportToZipToFile(options_, destinationFile_);
      }
      
      /// <summary>
      /// File-path counterpart of ImportLicense; the string is handed on without being read here.
      /// </summary>
      public void ImportLicenseFromFile(TorroVan.Messages.MString fileToUpload_)
      {
         this.applicationService.ImportLicenseFromFile(fileToUpload_);
      }
      
      public void GetLicenseRequestToFile(TorroVan.Messages.MString destinationFile_)
      {
         this.applicationService.GetLicenseRequestToFile(destinationFile_);
      }
      
      public void GetLicenseToFile(TorroVan.Messages.MString destinationFile_)
      {
         this.applicationService.GetLicenseToFile(destinationFile_);
      }
   }
}
