/*
 * Implements IXServiceApplicationService over a Connection supplied at construction. Each member
 * calls the static method of the same name on XServiceApplication, with the connection appended as
 * the last argument. The members fall into four groups: the application records themselves, their
 * versions, their master data tables and their compiled files. Outside the first group, every call
 * is scoped by the application code in tmpthisinstance, followed where needed by a version or
 * table code, or by a path string for compiled files. No caching or other state is kept beyond the
 * connection.
 */
namespace TorroVan.Services.Proprietary
{
   using System;
   using System.Collections.Generic;
   using TorroVan.Messages;
   using TorroVan.Services.API;
   using TorroVan.LowLevel;
   using TorroVan.Types;
   using System.Xml.Serialization;
   
   internal class XServiceApplicationProprietaryService : IXServiceApplicationService
   {
      /// <summary>
      /// Connection passed to every XServiceApplication call; set once in the constructor and never
      /// replaced.
      /// </summary>
      private Connection dcc;
      
      public XServiceApplicationProprietaryService(Connection dcc)
      {
         this.dcc = dcc;
      }
      
      /// <summary>
      /// Search and Count take the same criteria type, so one criteria object can drive both.
      /// </summary>
      public IList<MXServiceApplicationInfo> Search(MXServiceApplicationSearchCriteria criteria_)
      {
         return XServiceApplication.Search(criteria_, dcc);
      }
      public MInteger Count(MXServiceApplicationSearchCriteria criteria_)
      {
         return XServiceApplication.Count(criteria_, dcc);
      }
      public MCode Create(MXServiceApplicationCreateData data_)
      {
         return XServiceApplication.Create(data_, dcc);
      }
      public MXServiceApplicationInfo Load(MCode xserviceapplication_)
      {
         return XServiceApplication.Load(xserviceapplication_, dcc);
      }
      /// <summary>
      /// Update, Desactivate, Reactivate and Delete identify the application by tmpthisinstance and
      /// return nothing.
      /// </summary>
      public void Update(MCode tmpthisinstance, MXServiceApplicationUpdateData data_)
      {
         XServiceApplication.Update(tmpthisinstance, data_, dcc);
      }
      public void Desactivate(MCode tmpthisinstance)
      {
         XServiceApplication.Desactivate(tmpthisinstance, dcc);
      }
      public void Reactivate(MCode tmpthisinstance)
      {
         XServiceApplication.Reactivate(tmpthisinstance, dcc);
      }
      public void Delete(MCode tmpthisinstance)
      {
         XServiceApplication.Delete(tmpthisinstance, dcc);
      }
      /// <summary>
      /// Versions are always addressed within one application: tmpthisinstance comes first and the
      /// version code, where needed, second.
      /// </summary>
      public IList<MXSAVersionInfo> SearchVersions(MCode tmpthisinstance, MXSAVersionSearchCriteria criteria_)
      {
         return XServiceApplication.SearchVersions(tmpthisinstance, criteria_, dcc);
      }
      public MInteger CountVersions(MCode tmpthisinstance, MXSAVersionSearchCriteria criteria_)
      {
         return XServiceApplication.CountVersions(tmpthisinstance, criteria_, dcc);
      }
      public MCode CreateVersion(MCode tmpthisinstance, MXSAVersionCreateData data_)
      {
         return XServiceApplication.CreateVersion(tmpthisinstance, data_, dcc);
      }
      public MXSAVersionInfo LoadVersion(MCode tmpthisinstance, MCode xsaversion_)
      {
         return XServiceApplication.LoadVersion(tmpthisinstance, xsaversion_, dcc);
      }
      /// <summary>
      /// Returns the version content as BinaryData; DownloadVersionToFile takes a destination
      /// string instead and returns nothing.
      /// </summary>
      public BinaryData DownloadVersion(MCode tmpthisinstance, MCode xsaversion_)
      {
         return XServiceApplication.DownloadVersion(tmpthisinstance, xsaversion_, dcc);
      }
      public void DownloadVersionToFile(MCode tmpthisinstance, MCode xsaversion_, MString destinationFile_)
      {
         XServiceApplication.DownloadVersionToFile(tmpthisinstance, xsaversion_, destinationFile_, dcc);
      }
      public void DeleteVersion(MCode tmpthisinstance, MCode xsaversion_)
      {
         XServiceApplication.DeleteVersion(tmpthisinstance, xsaversion_, dcc);
      }
      /// <summary>
      /// Master data tables follow the same search, count, create, load and delete shape as
      /// versions, plus update and upload.
      /// </summary>
      public IList<MXSAMasterDataTableInfo> SearchMasterDataTables(MCode tmpthisinstance, MXSAMasterDataTableSearchCriteria criteria_)
      {
         return XServiceApplication.SearchMasterDataTables(tmpthisinstance, criteria_, dcc);
      }
      public MInteger CountMasterDataTables(MCode tmpthisinstance, MXSAMasterDataTableSearchCriteria criteria_)
      {
         return XServiceApplication.CountMasterDataTables(tmpthisinstance, criteria_, dcc);
      }
      public MCode CreateMasterDataTable(MCode tmpthisinstance, MXSAMasterDataTableCreateData data_)
      {
         return XServiceApplication.CreateMasterDataTable(tmpthisinstance, data_, dcc);
      }
      public MXSAMasterDataTableInfo LoadMasterDataTable(MCode tmpthisinstance, MCode xsamasterdatatable_)
      {
         return XServiceApplication.LoadMasterDataTable(tmpthisinstance, xsamasterdatatable_, dcc);
      }
      public void UpdateMasterDataTable(MCode tmpthisinstance, MCode xsamasterdatatable_, MXSAMasterDataTableUpdateData data_)
      {
         XServiceApplication.UpdateMasterDataTable(tmpthisinstance, xsamasterdatatable_, data_, dcc);
      }
      /// <summary>
      /// Upload comes in two forms: BinaryData supplied by the caller, or a file named by
      /// fileToUpload_ that is handed on unread.
      /// </summary>
      public void UploadMasterDataTable(MCode tmpthisinstance, MCode xsamasterdatatable_, BinaryData uploadedFile_)
      {
         XServiceApplication.UploadMasterDataTable(tmpthisinstance, xsamasterdatatable_, uploadedFile_, dcc);
      }
      public void UploadMasterDataTableFromFile(MCode tmpthisinstance, MCode xsamasterdatatable_, MString fileToUpload_)
      {
         XServiceApplication.UploadMasterDataTableFromFile(tmpthisinstance, xsamasterdatatable_, fileToUpload_, dcc);
      }
      public BinaryData DownloadMasterDataTable(MCode tmpthisinstance, MCode xsamasterdatatable_)
      {
         return XServiceApplication.DownloadMasterDataTable(tmpthisinstance, xsamasterdatatable_, dcc);
      }
      public void DownloadMasterDataTableToFile(MCode tmpthisinstance, MCode xsamasterdatatable_, MString destinationFile_)
      {
         XServiceApplication.DownloadMasterDataTableToFile(tmpthisinstance, xsamasterdatatable_, destinationFile_, dcc);
      }
      public void DeleteMasterDataTable(MCode tmpthisinstance, MCode xsamasterdatatable_)
      {
         XServiceApplication.DeleteMasterDataTable(tmpthisinstance, xsamasterdatatable_, dcc);
      }
      /// <summary>
      /// Returns the MBool produced by XServiceApplication unchanged; this class attaches no
      /// meaning to it.
      /// </summary>
      public MBool TriggerMasterDataCompilation(MCode tmpthisinstance)
      {
         return XServiceApplication.TriggerMasterDataCompilation(tmpthisinstance, dcc);
      }
      /// <summary>
      /// Compiled files are addressed by a path string rather than a code, both for listing and for
      /// single-file operations.
      /// </summary>
      public IList<MXSACompiledFileInfo> ListCompiledFiles(MCode tmpthisinstance, MString path_)
      {
         return XServiceApplication.ListCompiledFiles(tmpthisinstance, path_, dcc);
      }
      public MXSACompiledFileInfo LoadCompiledFile(MCode tmpthisinstance, MString path_)
      {
         return XServiceApplication.LoadCompiledFile(tmpthisinstance, path_, dcc);
      }
      /// <summary>
      /// Same two-form upload as master data tables: caller-supplied BinaryData here, a named file
      /// in UploadCompiledFileFromFile.
      /// </summary>
      public void UploadCompiledFile(MCode tmpthisinstance, MString path_, BinaryData uploadedFile_)
      {
         XServiceApplication.UploadCompiledFile(tmpthisinstance, path_, uploadedFile_, dcc);
      }
      public void UploadCompiledFileFromFile(MCode tmpthisinstance, MString path_, MString fileToUpload_)
      {
         XServiceApplication.UploadCompiledFileFromFile(tmpthisinstance, path_, fileToUpload_, dcc);
      }
      /// <summary>
      /// Returns the file content as BinaryData; the ToFile variant below writes to a named
      /// destination instead.
      /// </summary>
      public BinaryData DownloadCompiledFile(MCode tmpthisinstance, MString path_)
      {
         return XServiceApplication.DownloadCompiledFile(tmpthisinstance, path_, dcc);
      }
      public void DownloadCompiledFileToFile(MCode tmpthisinstance, MString path_, MString destinationFile_)
      {
         XServiceApplication.DownloadCompiledFileToFile(tmpthisinstance, path_, destinationFile_, dcc);
      }
      /// <summary>
      /// Deletion by path, with no check here that the path exists.
      /// </summary>
      public void DeleteCompiledFile(MCode tmpthisinstance, MString path_)
      {
         XServiceApplication.DeleteCompiledFile(tmpthisinstance, path_, dcc);
      }
   }
}
