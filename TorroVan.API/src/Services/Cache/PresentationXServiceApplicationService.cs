/*
 * Wraps an IXServiceApplicationService and puts a cache in front of its three single-item loads
 * (application, master data table and version), passing every other call straight through to the
 * wrapped service. Each call that creates, updates, deletes, deactivates, reactivates, uploads or
 * triggers compilation first empties all three caches and then forwards, so the next load goes
 * back to the wrapped service. Counts, searches, listings and downloads are never cached and leave
 * the caches untouched.
 */
using System.Collections.Generic;
using TorroVan.DataCache;
using TorroVan.LowLevel;
using TorroVan.Messages;
using TorroVan.Types;


namespace TorroVan.Services.Cache
{
    /// <summary>
    /// Implements the same interface it wraps, so callers can use it wherever the wrapped service
    /// is expected.
    /// </summary>
    public class PresentationXServiceApplicationService : IXServiceApplicationService
    {
        /// <summary>
        /// The wrapped service does all the real work; every public method ends in a call to it.
        /// </summary>
        private IXServiceApplicationService xServiceApplicationService;

        /// <summary>
        /// Each cache is keyed by MCode. The application cache uses the application code as is; the
        /// master data table and version caches use a key built from two codes.
        /// </summary>
        private Cache<MCode, MXSAMasterDataTableInfo> masterDataTableCache;
        private Cache<MCode, MXSAVersionInfo> versionCache;
        private Cache<MCode, MXServiceApplicationInfo> applicationCache;

        /// <summary>
        /// All three caches start empty and belong to this instance alone.
        /// </summary>
        public PresentationXServiceApplicationService(IXServiceApplicationService xServiceApplicationService)
        {
            this.xServiceApplicationService = xServiceApplicationService;
            this.masterDataTableCache = new Cache<MCode, MXSAMasterDataTableInfo>();
            this.versionCache = new Cache<MCode, MXSAVersionInfo>();
            this.applicationCache = new Cache<MCode, MXServiceApplicationInfo>();
        }

        /// <summary>
        /// Counts pass through uncached and do not clear the caches.
        /// </summary>
        public MInteger Count(MXServiceApplicationSearchCriteria criteria_)
        {
            return this.xServiceApplicationService.Count(criteria_);
        }

        public MInteger CountMasterDataTables(MCode tmpthisinstance, MXSAMasterDataTableSearchCriteria criteria_)
        {
            return this.xServiceApplicationService.CountMasterDataTables(tmpthisinstance, criteria_);
        }

        public MInteger CountVersions(MCode tmpthisinstance, MXSAVersionSearchCriteria criteria_)
        {
            return this.xServiceApplicationService.CountVersions(tmpthisinstance, criteria_);
        }

        public MCode Create(MXServiceApplicationCreateData data_)
        {
            // Clearing happens before the forward call, so the caches are already empty even if
            // the wrapped Create throws.
            this.ClearCaches();
            return this.xServiceApplicationService.Create(data_);
        }

        public MCode CreateMasterDataTable(MCode tmpthisinstance, MXSAMasterDataTableCreateData data_)
        {
            this.ClearCaches();
            return this.xServiceApplicationService.CreateMasterDataTable(tmpthisinstance, data_);
        }

        public MCode CreateVersion(MCode tmpthisinstance, MXSAVersionCreateData data_)
        {
            this.ClearCaches();
            return this.xServiceApplicationService.CreateVersion(tmpthisinstance, data_);
        }

        public void Delete(MCode tmpthisinstance)
        {
            this.ClearCaches();
            this.xServiceApplicationService.Delete(tmpthisinstance);
        }

        public void DeleteMasterDataTable(MCode tmpthisinstance, MCode xsamasterdatatable_)
        {
            this.ClearCaches();
            this.xServiceApplicationService.DeleteMasterDataTable(tmpthisinstance, xsamasterdatatable_);
        }

        public void DeleteVersion(MCode tmpthisinstance, MCode xsaversion_)
        {
            this.ClearCaches();
            this.xServiceApplicationService.DeleteVersion(tmpthisinstance, xsaversion_);
        }

        public void Desactivate(MCode tmpthisinstance)
        {
            this.ClearCaches();
            this.xServiceApplicationService.Desactivate(tmpthisinstance);
        }

        /// <summary>
        /// Downloads return the wrapped result directly and neither read nor clear the caches.
        /// </summary>
        public BinaryData DownloadMasterDataTable(MCode tmpthisinstance, MCode xsamasterdatatable_)
        {
            return this.xServiceApplicationService.DownloadMasterDataTable(tmpthisinstance, xsamasterdatatable_);
        }

        public void DownloadMasterDataTableToFile(MCode tmpthisinstance, MCode xsamasterdatatable_, MString destinationFile_)
        {
            this.xServiceApplicationService.DownloadMasterDataTableToFile(tmpthisinstance, xsamasterdatatable_, destinationFile_);
        }

        public BinaryData DownloadVersion(MCode tmpthisinstance, MCode xsaversion_)
        {
            return this.xServiceApplicationService.DownloadVersion(tmpthisinstance, xsaversion_);
        }

        public void DownloadVersionToFile(MCode tmpthisinstance, MCode xsaversion_, MString destinationFile_)
        {
            this.xServiceApplicationService.DownloadVersionToFile(tmpthisinstance, xsaversion_, destinationFile_);
        }

        /// <summary>
        /// Compiled file lookups go straight to the wrapped service; LoadCompiledFile results are
        /// not stored in any cache.
        /// </summary>
        public IList<MXSACompiledFileInfo> ListCompiledFiles(MCode xserviceapplication_, MString path_)
        {
            return this.xServiceApplicationService.ListCompiledFiles(xserviceapplication_, path_);
        }

        public MXSACompiledFileInfo LoadCompiledFile(MCode xserviceapplication_, MString path_)
        {
            return this.xServiceApplicationService.LoadCompiledFile(xserviceapplication_, path_);
        }

        /// <summary>
        /// Uploading or deleting a compiled file clears all caches even though no compiled file
        /// data is cached here.
        /// </summary>
        public void UploadCompiledFile(MCode xserviceapplication_, MString path_, BinaryData uploadedFile_)
        {
            this.ClearCaches();
            this.xServiceApplicationService.UploadCompiledFile(xserviceapplication_, path_, uploadedFile_);
        }

        public void UploadCompiledFileFromFile(MCode tmpthisinstance, MString path_, MString fileToUpload_)
        {
            this.ClearCaches();
            this.xServiceApplicationService.UploadCompiledFileFromFile(tmpthisinstance, path_, fileToUpload_);
        }

        public BinaryData DownloadCompiledFile(MCode xserviceapplication_, MString path_)
        {
            return this.xServiceApplicationService.DownloadCompiledFile(xserviceapplication_, path_);
        }

        public void DownloadCompiledFileToFile(MCode tmpthisinstance, MString path_, MString destinationFile_)
        {
            this.xServiceApplicationService.DownloadCompiledFileToFile(tmpthisinstance, path_, destinationFile_);
        }

        public void DeleteCompiledFile(MCode xserviceapplication_, MString path_)
        {
            this.ClearCaches();
            this.xServiceApplicationService.DeleteCompiledFile(xserviceapplication_, path_);
        }

        public MXServiceApplicationInfo Load(MCode xserviceapplication_)
        {
            // A null from Get counts as a miss. On a miss the wrapped result is stored and
            // returned, so a null result is fetched again on every call.
            MXServiceApplicationInfo infos = this.applicationCache.Get(xserviceapplication_);
            if (infos != null) return infos;
            infos = this.xServiceApplicationService.Load(xserviceapplication_);
            this.applicationCache.Put(xserviceapplication_, infos);
            return infos;
        }

        public MXSAMasterDataTableInfo LoadMasterDataTable(MCode tmpthisinstance, MCode xsamasterdatatable_)
        {
            // The key joins the two codes as strings, for example instance "APP1" and table "T7"
            // give "APP1T7". A null tmpthisinstance or xsamasterdatatable_ throws
            // NullReferenceException here, before the wrapped service is called.
            MCode cacheKey = new MCode(tmpthisinstance.Code + xsamasterdatatable_.Code);
            MXSAMasterDataTableInfo infos = this.masterDataTableCache.Get(cacheKey);
            if (infos != null) return infos;
            infos = this.xServiceApplicationService.LoadMasterDataTable(tmpthisinstance, xsamasterdatatable_);
            this.masterDataTableCache.Put(cacheKey, infos);
            return infos;
        }

        public MXSAVersionInfo LoadVersion(MCode tmpthisinstance, MCode xsaversion_)
        {
            // Built the same way as the master data table key. Versions have their own cache, so
            // the same joined string in both caches refers to different entries.
            MCode cacheKey = new MCode(tmpthisinstance.Code + xsaversion_.Code);
            MXSAVersionInfo infos = this.versionCache.Get(cacheKey);
            if (infos != null) return infos;
            infos = this.xServiceApplicationService.LoadVersion(tmpthisinstance, xsaversion_);
            this.versionCache.Put(cacheKey, infos);
            return infos;
        }

        public void Reactivate(MCode tmpthisinstance)
        {
            this.ClearCaches();
            this.xServiceApplicationService.Reactivate(tmpthisinstance);
        }

        /// <summary>
        /// Search results are not cached, and Load does not use them to fill its cache.
        /// </summary>
        public IList<MXServiceApplicationInfo> Search(MXServiceApplicationSearchCriteria criteria_)
        {
            return this.xServiceApplicationService.Search(criteria_);
        }

        public IList<MXSAMasterDataTableInfo> SearchMasterDataTables(MCode tmpthisinstance, MXSAMasterDataTableSearchCriteria criteria_)
        {
            return this.xServiceApplicationService.SearchMasterDataTables(tmpthisinstance, criteria_);
        }

        public IList<MXSAVersionInfo> SearchVersions(MCode tmpthisinstance, MXSAVersionSearchCriteria criteria_)
        {
            return this.xServiceApplicationService.SearchVersions(tmpthisinstance, criteria_);
        }

        public void Update(MCode tmpthisinstance, MXServiceApplicationUpdateData data_)
        {
            this.ClearCaches();
            this.xServiceApplicationService.Update(tmpthisinstance, data_);
        }

        public void UpdateMasterDataTable(MCode tmpthisinstance, MCode xsamasterdatatable_, MXSAMasterDataTableUpdateData data_)
        {
            this.ClearCaches();
            this.xServiceApplicationService.UpdateMasterDataTable(tmpthisinstance, xsamasterdatatable_, data_);
        }

        public void UploadMasterDataTable(MCode tmpthisinstance, MCode xsamasterdatatable_, BinaryData uploadedFile_)
        {
            this.ClearCaches();
            this.xServiceApplicationService.UploadMasterDataTable(tmpthisinstance, xsamasterdatatable_, uploadedFile_);
        }

        public void UploadMasterDataTableFromFile(MCode tmpthisinstance, MCode xsamasterdatatable_, MString fileToUpload_)
        {
            this.ClearCaches();
            this.xServiceApplicationService.UploadMasterDataTableFromFile(tmpthisinstance, xsamasterdatatable_, fileToUpload_);
        }

        /// <summary>
        /// Follows the same pattern as the other write calls: clear all caches, then return the
        /// wrapped result unchanged.
        /// </summary>
        public MBool TriggerMasterDataCompilation(MCode tmpthisinstance)
        {
            this.ClearCaches();
            return this.xServiceApplicationService.TriggerMasterDataCompilation(tmpthisinstance);
        }

        /// <summary>
        /// Drops every entry in all three caches, whatever item changed. For example, updating one
        /// version also discards cached application and master data table info.
        /// </summary>
        private void ClearCaches()
        {
            this.masterDataTableCache.Clear();
            this.versionCache.Clear();
            this.applicationCache.Clear();
        }
    }
}
