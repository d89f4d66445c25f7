/*
 * Declares operations on XService applications on top of IService. Applications are searched,
 * counted, created and loaded by MCode. Most other methods take that MCode as tmpthisinstance and
 * act within that one application. Inside it, versions and master data tables are addressed by
 * their own MCode, while compiled files are addressed by an MString path.
 */
using System.Collections;
using System.Collections.Generic;

using TorroVan.Messages;
using TorroVan.Types;
using TorroVan.LowLevel;

namespace TorroVan.Services
{
    public interface IXServiceApplicationService : IService
    {
        IList<MXServiceApplicationInfo> Search(MXServiceApplicationSearchCriteria criteria_);

        /// <summary>
        /// Takes the same criteria type as Search and returns a total instead of the list.
        /// </summary>
        MInteger Count(MXServiceApplicationSearchCriteria criteria_);

        MCode Create(MXServiceApplicationCreateData data_);
        
        MXServiceApplicationInfo Load(MCode xserviceapplication_);

        void Update(MCode tmpthisinstance, MXServiceApplicationUpdateData data_);

        void Desactivate(MCode tmpthisinstance);

        void Reactivate(MCode tmpthisinstance);

        void Delete(MCode tmpthisinstance);

        IList<MXSAVersionInfo> SearchVersions(MCode tmpthisinstance, MXSAVersionSearchCriteria criteria_);

        MInteger CountVersions(MCode tmpthisinstance, MXSAVersionSearchCriteria criteria_);

        MCode CreateVersion(MCode tmpthisinstance, MXSAVersionCreateData data_);
        
        MXSAVersionInfo LoadVersion(MCode tmpthisinstance, MCode xsaversion_);

        /// <summary>
        /// Each transfer comes in two forms: one passes the content in memory as BinaryData, and
        /// the matching ToFile or FromFile variant names a local file by MString path instead.
        /// </summary>
        BinaryData DownloadVersion(MCode tmpthisinstance, MCode xsaversion_);

        void DownloadVersionToFile(MCode tmpthisinstance, MCode xsaversion_, MString destinationFile_);

        void DeleteVersion(MCode tmpthisinstance, MCode xsaversion_);

        IList<MXSAMasterDataTableInfo> SearchMasterDataTables(MCode tmpthisinstance, MXSAMasterDataTableSearchCriteria criteria_);

        MInteger CountMasterDataTables(MCode tmpthisinstance, MXSAMasterDataTableSearchCriteria criteria_);

        MCode CreateMasterDataTable(MCode tmpthisinstance, MXSAMasterDataTableCreateData data_);
        
        MXSAMasterDataTableInfo LoadMasterDataTable(MCode tmpthisinstance, MCode xsamasterdatatable_);

        void UpdateMasterDataTable(MCode tmpthisinstance, MCode xsamasterdatatable_, MXSAMasterDataTableUpdateData data_);

        /// <summary>
        /// The two upload forms differ only in where the content comes from: a BinaryData value or
        /// a file path.
        /// </summary>
        void UploadMasterDataTable(MCode tmpthisinstance, MCode xsamasterdatatable_, BinaryData uploadedFile_);

        void UploadMasterDataTableFromFile(MCode tmpthisinstance, MCode xsamasterdatatable_, MString fileToUpload_);

        BinaryData DownloadMasterDataTable(MCode tmpthisinstance, MCode xsamasterdatatable_);

        void DownloadMasterDataTableToFile(MCode tmpthisinstance, MCode xsamasterdatatable_, MString destinationFile_);

        void DeleteMasterDataTable(MCode tmpthisinstance, MCode xsamasterdatatable_);

        /// <summary>
        /// Takes only the application code and reports its outcome as an MBool.
        /// </summary>
        MBool TriggerMasterDataCompilation(MCode tmpthisinstance);

        /// <summary>
        /// path_ selects a location among compiled files; ListCompiledFiles returns info for
        /// several entries, while LoadCompiledFile returns one for that path.
        /// </summary>
        IList<MXSACompiledFileInfo> ListCompiledFiles(MCode tmpthisinstance, MString path_);

        MXSACompiledFileInfo LoadCompiledFile(MCode tmpthisinstance, MString path_);

        void UploadCompiledFile(MCode tmpthisinstance, MString path_, BinaryData uploadedFile_);

        void UploadCompiledFileFromFile(MCode tmpthisinstance, MString path_, MString fileToUpload_);

        BinaryData DownloadCompiledFile(MCode tmpthisinstance, MString path_);

        void DownloadCompiledFileToFile(MCode tmpthisinstance, MString path_, MString destinationFile_);

        void DeleteCompiledFile(MCode tmpthisinstance, MString path_);
    }
}
