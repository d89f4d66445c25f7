using System;
using System.Collections.Generic;
using System.Linq;

using TorroVan.API;
using TorroVan.Messages;
using TorroVan.SDK.ExceptionHandling;
using TorroVan.SDK.Messages;
using TorroVan.SDK.Tools;
using TorroVan.Services;
using TorroVan.Types;

namespace TorroVan.SDK.Collections
{
    /// <summary>
    /// This class represents a collection of DCObjects from the cache
    /// It implements the dictionary interface as to behave 
    /// exactly as a dictionary
    /// </summary>
    public class ObjectsInfoCollection : IContextCollection<ObjectInfo, MDCObjectCreateData>
    {
        /// <summary>
        /// Context that supplies the services for every lookup and download; the constructor never
        /// leaves it null.
        /// </summary>
        private Context _MyContext;
        /// <summary>
        /// No shown member reads or writes this list.
        /// </summary>
        private IList<ObjectInfo> _Values;

        /// <summary>
        /// Chooses the subfolder a downloaded version is saved under inside the target path.
        /// </summary>
        public enum VersionDirectory
        {
            /// <summary>
            /// Use the version code for download
            /// </summary>
            VersionCode,
            /// <summary>
            /// Use the version number for download
            /// </summary>
            VersionNumber,
            /// <summary>
            /// Do not create any directory
            /// </summary>
            None
        }
        /// <summary>
        /// Returns the object with the key only.
        /// It will not load the child objects of the object types in cache.
        /// A new instance of the object is always returned:
        /// this means that changes to the object, when updated, may 
        /// not be detected by the service as these objects are stateless. 
        /// </summary>
        /// <param name="key">key (case insensitive)</param>
        public new ObjectInfo this[string key]
        {
            get
            {
                // The MCode indexer does the null check, the lookup, and throws
                // ObjectNotFoundException.
                return this[new MCode(key)];
            }
        }


        /// <summary>
        /// Returns the object with the key only.
        /// It will not load the child objects of the object types in cache.
        /// A new instance of the object is always returned:
        /// this means that changes to the object, when updated, may 
        /// not be detected by the service as these objects are stateless. 
        /// </summary>
        /// <param name="Key">key (exact value)</param>
        public new ObjectInfo this[MCode Key]
        {
            get
            {
                // A null key and a key with an empty code are both rejected.
                if (Key == null || string.IsNullOrEmpty(Key.Code))
                    throw new ArgumentNullException("Key");
                ObjectInfo value;
                // A failed lookup becomes ObjectNotFoundException instead of a null result.
                if (TryGetValue(Key, out value))
                    return value;
                else
                    throw new ObjectNotFoundException();
            }
        }


        /// <summary>
        /// Get the actual list of values contained in this collection.
        /// </summary>
        public IList<ObjectInfo> Values { get { throw new NotImplementedException(); } }

        /// <summary>
        /// Gets the number of elements actually contained in the List.
        /// </summary>
        public new int Count { get { throw new NotImplementedException(); } }

        /// <summary>
        /// Constructor of the class, gets the reference to the parent context
        /// in order to retrieve the correct services when needed
        /// </summary> 
        /// <param name="ParentContext">ParentContext</param> 
        public ObjectsInfoCollection(Context ParentContext)
        {
            // A null context is reported as NullReferenceException, not ArgumentNullException.
            if (ParentContext == null)
                throw new NullReferenceException("ParentContext");
            _MyContext = ParentContext;
        }

        /// <summary>
        /// Gets the object by Key.
        /// </summary>
        /// <param name="Key">key (case insensitive)</param>
        /// <param name="Value">Object</param>
        public bool TryGetValue(string key, out ObjectInfo Value)
        {
            // A null or empty string reaches the MCode overload, which rejects it there.
            return TryGetValue(new MCode(key), out Value);
        }

        /// <summary>
        /// Gets the object by Key.
        /// This is a stateless pattern: always returns a new instance of the object
        /// </summary> 
        /// <param name="Key">key (case insensitive)</param>
        /// <param name="Value">Object</param>
        public new bool TryGetValue(MCode Key, out ObjectInfo Value)
        {
            if (Key == null || string.IsNullOrEmpty(Key.Code))
                throw new ArgumentNullException("Key");

            Value = null;
            try
            {
                //Retrieves from the services the object
                var oService = _MyContext.ServiceFactory.GetCacheService<IDCObjectService>();
                // Only the short info is loaded, and it is wrapped in a new ObjectInfo on every
                // call.
                var Row = oService.LoadShortInfo(Key);
                Value = new ObjectInfo(_MyContext, Row);
                return true;
            }
            catch (Exception)
            {
                //Object does not exists
                Value = null;
                // Any service exception counts as "not found"; the real cause is discarded.
                return false;
            }
        }

        /// <summary>
        /// Verifies if the object exists in cache.
        /// </summary>
        /// <param name="key">key (case insensitive)</param>
        public bool ContainsKey(string key)
        {
            throw new NotImplementedException(); 
        }

        /// <summary>
        /// Adds an object to the back-end database
        /// </summary>
        /// <param name="Value">New object to add</param>
        public new bool Add(MDCObjectCreateData Value)
        {
            // Stays false when the service throws; the exception is swallowed and only the flag is
            // returned.
            bool Success = false;
            if (Value == null)
            {
                throw new ArgumentNullException("Value");
            }
            try
            {
                var oService = _MyContext.ServiceFactory.GetCacheService<IDCObjectService>();
                // Creates the object through the object service.
                oService.Create(Value);
                Success = true;
            }
            catch (Exception)
            {
            }
            return Success;
        }

        /// <summary>
        /// Updates an object into cache.
        /// To update an item into cache, it needs to exist already in the cache dictionary.
        /// </summary>
        /// <param name="Value">The object to update.</param> 
        public new bool Update(ObjectInfo value)
        {
            throw new NotImplementedException(); 
        }


        /// <summary>
        /// Removes an object from cache.
        /// This will not remove the item from back-end  database.
        /// </summary>
        /// <param name="Key"></param>
        public bool Remove(string key)
        {
            throw new NotImplementedException(); 
        }

        /// <summary>
        /// Clears the cache
        /// </summary>
        public void Flush()
        {
            throw new NotImplementedException(); 
         }

        /// <summary>
        /// Based on a lable string, this method executes a DCObject search
        /// against the database and retrieve a collection of DCObject instances.
        /// </summary>
        /// <param name="labelString">string to seach</param>
        /// <returns>Collection of DCObject object pointers</returns>
        public List<MDCObjectInfo> GetByLabel(string labelString)
        {
            // Defaults to a "contains" search instead of an exact match.
            return GetByLabel(labelString, false);
        }

        /// <summary>
        /// Based on a label string, this method executes a DCObject search
        /// against the database and retrieve a collection of DCObject instances.
        /// </summary>
        /// <param name="labelString">string to search</param>
        /// <param name="exactCode">bit to indicate if the seach must be exact or similiar</param>
        /// <returns>Collection of DCObject pointers</returns>
        public List<MDCObjectInfo> GetByLabel(string labelString, bool exactCode)
        {
            // A null or empty label would match too broadly, so it is rejected before the query is
            // built.
            if (string.IsNullOrEmpty(labelString))
                throw new ArgumentNullException("labelString");

            //Build the query
            var service = _MyContext.ServiceFactory.GetCacheService<IDCObjectService>();
            var queryBuilder = new DCObjectQueryBuilder();
            // An exact search matches the whole description; otherwise any description containing
            // the text matches.
            if (exactCode)
                queryBuilder.AddDescriptionCriteria(labelString);
            else
                queryBuilder.AddDescriptionContainingCriteria(labelString);

            //Execute and returns the search
            return service.Search(queryBuilder.SearchCriteria).Results.ToList();
        }


        /// <summary>
        /// Based on a lable string, this method executes a DCObject search
        /// against the database and takes first DCObject returned by the
        /// service in order to download the last version for the given object type
        /// linked to the DCObject.
        /// All files are saved to the given path.
        /// </summary>
        /// <param name="objInfoCode">Object Info Code</param>
        /// <param name="path">Path to save to</param> 
        public string DownloadLastFileVersion(string objInfoCode, string path)
        {
            if (string.IsNullOrEmpty(objInfoCode))
                throw new System.ArgumentNullException("objInfoCode");

            // Defaults to a subfolder named after the version code.
            return DownloadLastFileVersion(objInfoCode, path, VersionDirectory.VersionCode);
        }

        /// <summary>
        /// Based on a lable string, this method executes a DCObject search
        /// against the database and takes first DCObject returned by the
        /// service in order to download the last version for the given object type
        /// linked to the DCObject.
        /// All files are saved to the given path.
        /// </summary>
        /// <param name="objInfoCode">Object Info Code</param>
        /// <param name="path">Path to save to</param> 
        /// <param name="versionDirectory">Version directory name</param>
        public string DownloadLastFileVersion(string objInfoCode, string path, VersionDirectory versionDirectory)
        {
            if (string.IsNullOrEmpty(objInfoCode))
                throw new System.ArgumentNullException("objInfoCode");

            // The string code is wrapped in an MCode before the search.
            return DownloadLastFileVersion(new MCode(objInfoCode), path, versionDirectory);
        }

        /// <summary>
        /// Based on a lable string, this method executes a DCObject search
        /// against the database and takes first DCObject returned by the
        /// service in order to download the last version for the given object type
        /// linked to the DCObject.
        /// All files are saved to the given path.
        /// </summary>
        /// <param name="ObjectInfoCode">Object Info Code</param>
        /// <param name="path">Path to save to</param> 
        public string DownloadLastFileVersion(MCode ObjectInfoCode, string path)
        {
            if (ObjectInfoCode == null || string.IsNullOrEmpty(ObjectInfoCode.Code))
                throw new System.ArgumentNullException("ObjectInfoCode");

            // Defaults to a subfolder named after the version code.
            return DownloadLastFileVersion(ObjectInfoCode, path, VersionDirectory.VersionCode);

        }

        /// <summary>
        /// Based on a lable string, this method executes a DCObject search
        /// against the database and takes first DCObject returned by the
        /// service in order to download the last version for the given object type
        /// linked to the DCObject.
        /// All files are saved to the given path.
        /// </summary>
        /// <param name="ObjectInfoCode">Object Info Code</param>
        /// <param name="path">Path to save to</param> 
        /// <param name="versionDirectory">Version directory name</param>
        public string DownloadLastFileVersion(MCode ObjectInfoCode, string path, VersionDirectory versionDirectory)
        {
            if (ObjectInfoCode == null || string.IsNullOrEmpty(ObjectInfoCode.Code))
                throw new System.ArgumentNullException("ObjectInfoCode");

            string fileName;

            //Build the query
            var service = _MyContext.ServiceFactory.GetCacheService<IDCObjectService>();
            var queryBuilder = new DCObjectQueryBuilder();
            // The search is by object id, so at most the first hit is used.
            queryBuilder.AddIdCriteria(ObjectInfoCode);
            var query = queryBuilder.SearchCriteria;

            //Executes the search
            var oResults = service.Search(query);
            if (oResults.Results.Count > 0)
            {
                //get the first object and perform the BIG version download
                MDCObjectInfo retrievedDCObjectInfo = oResults.Results[0];
                // An object with no last version counts as not found, the same as an object the
                // search did not return.
                MDCObjectVersionInfo objectLastVersionInfo = retrievedDCObjectInfo.GetLastVersionInfo();
                if (objectLastVersionInfo == null)
                    throw new ObjectNotFoundException();
                // The search service is reused for the download, which avoids a second service
                // lookup.
                fileName = DownloadByVersion(retrievedDCObjectInfo, objectLastVersionInfo, service, path, versionDirectory);
            }
            else
            {
                // No search result raises ObjectNotFoundException rather than returning null.
                throw new ObjectNotFoundException();
            }

            return fileName;
        }

        /// <summary>
        /// Based on a DCObjectInfo linkage and a specific version info contained
        /// in the DCObjectInfo, this method will download the file version and save
        /// it to the target path.
        /// </summary>
        /// <param name="ObjInfo">Object Info</param>
        /// <param name="VersionInfo">Versin Info</param>
        /// <param name="path">Path to save to</param> 
        public string DownloadByVersion(MDCObjectInfo ObjInfo, MDCObjectVersionInfo VersionInfo, string path)
        {
            if (ObjInfo == null)
                throw new ArgumentNullException("ObjInfo");

            if (VersionInfo == null)
                throw new ArgumentNullException("VersionInfo");

            // The service returned here is thrown away; the overload called next fetches its own.
            _MyContext.ServiceFactory.GetCacheService<IDCObjectService>();
            return DownloadByVersion(ObjInfo, VersionInfo, path, VersionDirectory.VersionCode);
        }

        /// <summary>
        /// Based on a DCObjectInfo linkage and a specific version info contained
        /// in the DCObjectInfo, this method will download the file version and save
        /// it to the target path.
        /// </summary>
        /// <param name="ObjInfo">Object Info</param>
        /// <param name="VersionInfo">Versin Info</param>
        /// <param name="path">Path to save to</param> 
        /// <param name="versionDirectory">Version directory name</param>
        public string DownloadByVersion(MDCObjectInfo ObjInfo, MDCObjectVersionInfo VersionInfo, string path, VersionDirectory versionDirectory)
        {
            if (ObjInfo == null)
                throw new ArgumentNullException("ObjInfo");

            if (VersionInfo == null)
                throw new ArgumentNullException("VersionInfo");

            var oService = _MyContext.ServiceFactory.GetCacheService<IDCObjectService>();
            return DownloadByVersion(ObjInfo, VersionInfo, oService, path, versionDirectory);
        }

        /// <summary>
        /// Based on a DCObjectInfo linkage and a specific version info contained
        /// in the DCObjectInfo, this method will download the file version and save
        /// it to the target path.
        /// </summary>
        /// <param name="ObjInfo">Object Info</param>
        /// <param name="VersionInfo">Versin Info</param>
        /// <param name="ObjectService">Pre-instantiated Service</param>
        /// <param name="path">Path to save to</param> 
        /// <returns>Name of the file saved</returns> 
        public string DownloadByVersion(MDCObjectInfo ObjInfo, MDCObjectVersionInfo VersionInfo, IDCObjectService ObjectService, string path)
        {
            if (ObjInfo == null)
                throw new ArgumentNullException("ObjInfo");

            if (VersionInfo == null)
                throw new ArgumentNullException("VersionInfo");

            if (ObjectService == null)
                throw new ArgumentNullException("ObjectService");

            return DownloadByVersion(ObjInfo, VersionInfo, ObjectService, path, VersionDirectory.VersionCode);
        }

        /// <summary>
        /// Based on a DCObjectInfo linkage and a specific version info contained
        /// in the DCObjectInfo, this method will download the file version and save
        /// it to the target path.
        /// </summary>
        /// <param name="ObjInfo">Object Info</param>
        /// <param name="VersionInfo">Versin Info</param>
        /// <param name="ObjectService">Pre-instantiated Service</param>
        /// <param name="path">Path to save to</param> 
        /// <param name="versionDirectory">Version directory name</param> 
        /// <returns>Name of the file saved</returns> 
        public string DownloadByVersion(MDCObjectInfo ObjInfo, MDCObjectVersionInfo VersionInfo, IDCObjectService ObjectService, string path, VersionDirectory versionDirectory)
        {
            if (ObjInfo == null)
                throw new ArgumentNullException("ObjInfo");

            if (VersionInfo == null)
                throw new ArgumentNullException("VersionInfo");

            if (ObjectService == null)
                throw new ArgumentNullException("ObjectService");

            // The whole version is downloaded into memory before any path checks, so a bad path
            // fails only after the download.
            BinaryData data = ObjectService.DownloadVersion(ObjInfo.Code, VersionInfo.Code);
            string originalFileName = data.OriginalFileName;
            string sInvalidChars = new string(System.IO.Path.GetInvalidFileNameChars());
            // Every character that is invalid in a file name is stripped from the server-supplied
            // name, so it cannot add folders or break the path.
            System.Text.RegularExpressions.Regex regEx = new System.Text.RegularExpressions.Regex(string.Format("[{0}]", System.Text.RegularExpressions.Regex.Escape(sInvalidChars)));
            originalFileName = regEx.Replace(originalFileName, "");

            //Remove the last slash if not needed
            if (path.EndsWith("\\"))
            {
                // Only one trailing backslash is removed; forward slashes and doubled backslashes
                // stay.
                path = path.Remove(path.Length - 1, 1);
            }

            string strPath;

            // Example: path "C:\out\" with version code V12 gives the folder "C:\out\V12".
            switch (versionDirectory)
            {
                case VersionDirectory.VersionCode:
                    strPath = path + "\\" + VersionInfo.Code.Code;
                    break;
                case VersionDirectory.VersionNumber:
                    strPath = path + "\\" + VersionInfo.VersionNumber;
                    break;
                case VersionDirectory.None:
                    // With no version folder the path keeps a trailing backslash, which
                    // Path.Combine accepts.
                    strPath = path + "\\";
                    break;
                default:
                    // An undefined enum value falls back to the version code folder.
                    strPath = path + "\\" + VersionInfo.Code.Code;
                    break;
            }

            // The combined path goes through IOHelper.GetLegalFilePath before use, and the
            // returned path is that adjusted one.
            string strFilePath = IOHelper.GetLegalFilePath(System.IO.Path.Combine(strPath, originalFileName));

            // The version folder is created on demand, including any missing parent folders.
            if (!System.IO.Directory.Exists(strPath))
                System.IO.Directory.CreateDirectory(strPath);
            // An existing file is never overwritten: the path of the file already there is
            // returned without writing the download.
            if (!System.IO.File.Exists(strFilePath))
                data.CopyToUnmanagedFile(strFilePath);
            return strFilePath;
        }

        /// <summary>
        /// Based on a DCObjectInfo linkage and a specific version code,
        /// this method will download the file version and save
        /// it to the target path.
        /// </summary>
        /// <param name="ObjInfo">Object Info</param>
        /// <param name="VersionID">Versin Code</param>
        /// <param name="path">Path to save to</param> 
        public string DownloadByVersion(MDCObjectInfo ObjInfo, MCode VersionID, string path)
        {
            if (ObjInfo == null)
                throw new ArgumentNullException("ObjInfo");

            if (VersionID == null)
                throw new ArgumentNullException("VersionID");

            return DownloadByVersion(ObjInfo, VersionID, path, VersionDirectory.VersionCode);
        }

        /// <summary>
        /// Based on a DCObjectInfo linkage and a specific version code,
        /// this method will download the file version and save
        /// it to the target path.
        /// </summary>
        /// <param name="ObjInfo">Object Info</param>
        /// <param name="VersionID">Versin Code</param>
        /// <param name="path">Path to save to</param> 
        /// <param name="versionDirectory">Version directory name</param> 
        public string DownloadByVersion(MDCObjectInfo ObjInfo, MCode VersionID, string path, VersionDirectory versionDirectory)
        {
            if (ObjInfo == null)
                throw new ArgumentNullException("ObjInfo");

            if (VersionID == null)
                throw new ArgumentNullException("VersionID");

            // The version info is loaded by code first, so a bad version code fails in the service
            // before any download.
            var versionInfo = _MyContext.ServiceFactory.GetCacheService<IDCObjectService>().LoadVersionInfo(ObjInfo.Code, VersionID);

            return DownloadByVersion(ObjInfo, versionInfo, path, versionDirectory);
        }

        /// <summary>
        /// Saves a rendition straight into the target folder with no version subfolder.
        /// </summary>
        public string DownloadByRendition(MDCObjectInfo ObjInfo, MCode RenditionID, IDCObjectService ObjectService, string path)
        {
            if (ObjInfo == null)
                throw new ArgumentNullException("ObjInfo");

            // A null rendition code is reported under the parameter name VersionID.
            if (RenditionID == null)
                throw new ArgumentNullException("VersionID");

            if (ObjectService == null)
                throw new ArgumentNullException("ObjectService");

            // As with versions, invalid file name characters are removed from the server-supplied
            // name.
            BinaryData data = ObjectService.DownloadRendition(ObjInfo.Code, RenditionID);
            string originalFileName = data.OriginalFileName;
            string sInvalidChars = new string(System.IO.Path.GetInvalidFileNameChars());
            System.Text.RegularExpressions.Regex regEx = new System.Text.RegularExpressions.Regex(string.Format("[{0}]", System.Text.RegularExpressions.Regex.Escape(sInvalidChars)));
            originalFileName = regEx.Replace(originalFileName, "");

            //Remove the last slash if not needed
            if (path.EndsWith("\\"))
            {
                path = path.Remove(path.Length - 1, 1);
            }

            string strPath;

            strPath = path + "\\";

            // Unlike version downloads, this path is not passed through IOHelper.GetLegalFilePath.
            string strFilePath = System.IO.Path.Combine(strPath, originalFileName);

            if (!System.IO.Directory.Exists(strPath))
                System.IO.Directory.CreateDirectory(strPath);
            // An existing file with the same name is kept and its path returned without writing
            // the rendition.
            if (!System.IO.File.Exists(strFilePath))
                data.CopyToUnmanagedFile(strFilePath);
            return strFilePath;
        }
    }
}
