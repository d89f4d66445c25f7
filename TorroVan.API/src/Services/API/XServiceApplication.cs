using System;
using System.Collections.Generic;
using System.IO;
using TorroVan.LowLevel;
using TorroVan.Messages;
using TorroVan.Types;

namespace TorroVan.Services.API
{
    public class XServiceApplication
    {
        /**
         * Constructor
         * 
         */
        private XServiceApplication() { }

        /**
		 * Search Service Applications matching the specified criteria.
		 * Only Service Application(s) visible to the current user will be searched.
		 * 
		 * @param criteria_ search criteria, in xsearch language format (see {@link MXServiceApplicationSearchCriteria})
		 * @param connection_ the connection to call
         * @throws IOException if any I/O-level problems appear
         * @throws LowLevelException if any serverside problems appear
         * @throws NoConnectionException if method wasn't called on successfully created connection
		 * @return matching Service Application(s) infos, paginated (see {@link MXServiceApplicationInfo})
		 * 
		 */
        public static IList<MXServiceApplicationInfo> Search(MXServiceApplicationSearchCriteria criteria_, Connection connection_)
        {
            // Search and count share this route and differ only in the format parameter, "info"
            // here and "count" below.
            return connection_.SendGet<IList<MXServiceApplicationInfo>>(
                "/database/code({database})/xserviceapplication", new string[] { }, new IMessage[] { },
                new string[] { "format", "criteria" }, new IMessage[] { new MCode("info"), criteria_ });
        }

        /**
		 * Count Service Applications matching the specified criteria.
		 * Only Service Application(s) visible to the current user will be counted.
		 * 
		 * @param criteria_ search criteria, in xsearch language format (see {@link MXServiceApplicationSearchCriteria})
		 * @param connection_ the connection to call
         * @throws IOException if any I/O-level problems appear
         * @throws LowLevelException if any serverside problems appear
         * @throws NoConnectionException if method wasn't called on successfully created connection
		 * @return matching Service Application(s) count
		 * 
		 */
        public static MInteger Count(MXServiceApplicationSearchCriteria criteria_, Connection connection_)
        {
            // Same route and criteria as Search; the "count" format makes the server return a
            // single number instead of a list.
            return connection_.SendGet<MInteger>(
                "/database/code({database})/xserviceapplication", new string[] { }, new IMessage[] { },
                new string[] { "format", "criteria" }, new IMessage[] { new MCode("count"), criteria_ });
        }

        /**
         * Create a new Service Application.
         * The Service Applications is created from the provided create data.
         * 
         * @param data_ service Application creation data (see {@link MXServiceApplicationCreateData})
		 * @param connection_ the connection to call
         * @throws IOException if any I/O-level problems appear
         * @throws LowLevelException if any serverside problems appear
         * @throws NoConnectionException if method wasn't called on successfully created connection
         * @return generated Service Application code if successful (see {@link MCode})
         */
        public static MCode Create(MXServiceApplicationCreateData data_, Connection connection_)
        {
            return connection_.SendPost<MCode>(
                "/database/code({database})/xserviceapplication", new string[] { }, new IMessage[] { },
                data_);
        }

        /**
         * Load a Service Application.
         * Only Service Application(s) visible to the current user will be loaded.
         * 
         * @param xserviceapplication_ Service Application identifier (see {@link MCode})
         * @param connection_ the connection to call
         * @throws IOException if any I/O-level problems appear
         * @throws LowLevelException if any serverside problems appear
         * @throws NoConnectionException if method wasn't called on successfully created connection
         * @throws LowLevelException if Service Application doesn't exists
         * @return Service Application info (see {@link MXServiceApplicationInfo})
         */
        public static MXServiceApplicationInfo Load(MCode xserviceapplication_, Connection connection_)
        {
            // The placeholder name in the route must match the name in the parameter array, or the
            // identifier is not substituted.
            return connection_.SendGet<MXServiceApplicationInfo>(
                "/database/code({database})/xserviceapplication/code({xserviceapplication})", new string[] { "xserviceapplication" }, new IMessage[] { xserviceapplication_ },
                new string[] { }, new IMessage[] { });
        }

        /**
         * Update a Service Application.
         * Only Service Application(s) visible to the current user will be updated.
         * 
         * @param xserviceapplication_ Service Application identifier (see {@link MCode})
         * @param data_ Service Application update data (see {@link MXServiceApplicationUpdateData})
         * @param connection_ the connection to call
         * @throws IOException if any I/O-level problems appear
         * @throws LowLevelException if any serverside problems appear
         * @throws NoConnectionException if method wasn't called on successfully created connection
         * @throws LowLevelException if Service Application doesn't exists
         */
        public static void Update(MCode xserviceapplication_, MXServiceApplicationUpdateData data_, Connection connection_)
        {
            connection_.SendPost<object>(
                "/database/code({database})/xserviceapplication/code({xserviceapplication})/update", new string[] { "xserviceapplication" }, new IMessage[] { xserviceapplication_ },
                data_);
        }

        /**
         * Desactivate a Service Application.
         * Only Service Application(s) visible to the current user will be desactivated.
         * 
         * @param xserviceapplication_ Service Application identifier (see {@link MCode})
         * @param connection_ the connection to call
         * @throws IOException if any I/O-level problems appear
         * @throws LowLevelException if any serverside problems appear
         * @throws NoConnectionException if method wasn't called on successfully created connection
         * @throws LowLevelException if Service Application doesn't exists
         */
        public static void Desactivate(MCode xserviceapplication_, Connection connection_)
        {
            // No request body is sent; the action is carried entirely by the route suffix.
            connection_.SendPost<object>(
                "/database/code({database})/xserviceapplication/code({xserviceapplication})/desactivate", new string[] { "xserviceapplication" }, new IMessage[] { xserviceapplication_ },
                null);
        }

        /**
         * Reactivate a Service Application.
         * Only Service Application(s) visible to the current user will be reactivated.
         * 
         * @param xserviceapplication_ Service Application identifier (see {@link MCode})
         * @param connection_ the connection to call
         * @throws IOException if any I/O-level problems appear
         * @throws LowLevelException if any serverside problems appear
         * @throws NoConnectionException if method wasn't called on successfully created connection
         * @throws LowLevelException if Service Application doesn't exists
         */
        public static void Reactivate(MCode xserviceapplication_, Connection connection_)
        {
            connection_.SendPost<object>(
                "/database/code({database})/xserviceapplication/code({xserviceapplication})/reactivate", new string[] { "xserviceapplication" }, new IMessage[] { xserviceapplication_ },
                null);
        }

        /**
         * Delete a Service Application.
         * Only Service Application(s) visible to the current user will be deleted.
         * 
         * @param xserviceapplication_ Service Application identifier (see {@link MCode})
         * @param connection_ the connection to call
         * @throws IOException if any I/O-level problems appear
         * @throws LowLevelException if any serverside problems appear
         * @throws NoConnectionException if method wasn't called on successfully created connection
         * @throws LowLevelException if Service Application doesn't exists
         */
        public static void Delete(MCode xserviceapplication_, Connection connection_)
        {
            connection_.SendDelete<object>(
                "/database/code({database})/xserviceapplication/code({xserviceapplication})", new string[] { "xserviceapplication" }, new IMessage[] { xserviceapplication_ });
        }

        /**
		 * Search Service Application's Version(s) matching the specified criteria.
		 * Only Service Application Version(s) visible to the current user will be searched.
		 * 
		 * @param xserviceapplication_ Service Application identifier (see {@link MCode})
		 * @param criteria_ search criteria, in xsearch language format (see {@link MXSAVersionSearchCriteria})
		 * @param connection_ the connection to call
         * @throws IOException if any I/O-level problems appear
         * @throws LowLevelException if any serverside problems appear
         * @throws NoConnectionException if method wasn't called on successfully created connection
         * @throws LowLevelException if Service Application doesn't exists
		 * @return matching Service Application Version(s) infos, paginated (see {@link MXSAVersionInfo})
		 * 
		 */
        public static IList<MXSAVersionInfo> SearchVersions(MCode xserviceapplication_, MXSAVersionSearchCriteria criteria_, Connection connection_)
        {
            return connection_.SendGet<IList<MXSAVersionInfo>>(
                "/database/code({database})/xserviceapplication/code({xserviceapplication})/version", new string[] { "xserviceapplication" }, new IMessage[] { xserviceapplication_ },
                new string[] { "format", "criteria" }, new IMessage[] { new MCode("info"), criteria_ });
        }

        /**
		 * Count Service Application's Version(s) matching the specified criteria.
		 * Only Service Application Version(s) visible to the current user will be counted.
		 * 
		 * @param xserviceapplication_ Service Application identifier (see {@link MCode})
		 * @param criteria_ search criteria, in xsearch language format (see {@link MXSAVersionSearchCriteria})
		 * @param connection_ the connection to call
         * @throws IOException if any I/O-level problems appear
         * @throws LowLevelException if any serverside problems appear
         * @throws NoConnectionException if method wasn't called on successfully created connection
         * @throws LowLevelException if Service Application doesn't exists
		 * @return matching Service Application Version(s) count
		 * 
		 */
        public static MInteger CountVersions(MCode xserviceapplication_, MXSAVersionSearchCriteria criteria_, Connection connection_)
        {
            return connection_.SendGet<MInteger>(
                "/database/code({database})/xserviceapplication/code({xserviceapplication})/version", new string[] { "xserviceapplication" }, new IMessage[] { xserviceapplication_ },
                new string[] { "format", "criteria" }, new IMessage[] { new MCode("count"), criteria_ });
        }

        /**
         * Create a new Service Application Version.
         * The Version is created, associated with its linked Service Application and its mandatory attached file from the provided create data.
         * 
         * @param xserviceapplication_ Service Application identifier to link the Version with (see {@link MCode})
         * @param data_ Service Application Version creation data (see {@link MXSAVersionCreateData})
		 * @param connection_ the connection to call
         * @throws IOException if any I/O-level problems appear
         * @throws LowLevelException if any serverside problems appear
         * @throws NoConnectionException if method wasn't called on successfully created connection
         * @throws LowLevelException if Service Application doesn't exists
         * @return generated Service Application Version code if successful (see {@link MCode})
         */
        public static MCode CreateVersion(MCode xserviceapplication_, MXSAVersionCreateData data_, Connection connection_)
        {
            // Versions are sent as multipart because their creation data carries a mandatory file
            // alongside the fields.
            return connection_.SendPostMultipart<MCode>(
                "/database/code({database})/xserviceapplication/code({xserviceapplication})/version", new string[] { "xserviceapplication" }, new IMessage[] { xserviceapplication_ },
                data_);
        }

        /**
         * Load a Service Application Version.
         * Only Service Application Version(s) visible to the current user will be loaded.
         * 
         * @param xserviceapplication_ Service Application identifier (see {@link MCode})
         * @param xsaversion_ Service Application Version identifier (see {@link MCode})
         * @param connection_ the connection to call
         * @throws IOException if any I/O-level problems appear
         * @throws LowLevelException if any serverside problems appear
         * @throws NoConnectionException if method wasn't called on successfully created connection
         * @throws LowLevelException if Service Application Version doesn't exists
         * @return Service Application Version info (see {@link MXSAVersionInfo})
         */
        public static MXSAVersionInfo LoadVersion(MCode xserviceapplication_, MCode xsaversion_, Connection connection_)
        {
            return connection_.SendGet<MXSAVersionInfo>(
                "/database/code({database})/xserviceapplication/code({xserviceapplication})/version/code({xsaversion})", new string[] { "xserviceapplication", "xsaversion" }, new IMessage[] { xserviceapplication_, xsaversion_ },
                new string[] { }, new IMessage[] { });
        }

        /**
         * Download the binary file for a given Service Application Version.
         * Only Service Application Version(s) visible to the current user will be downloaded.
         * 
         * @param xserviceapplication_ Service Application identifier (see {@link MCode})
         * @param xsaversion_ Service Application Version identifier (see {@link MCode})
         * @param connection_ the connection to call
         * @throws IOException if any I/O-level problems appear
         * @throws LowLevelException if any serverside problems appear
         * @throws NoConnectionException if method wasn't called on successfully created connection
         * @throws LowLevelException if Service Application Version doesn't exists
         * @return binary file as a stream
         */
        public static BinaryData DownloadVersion(MCode xserviceapplication_, MCode xsaversion_, Connection connection_)
        {
            return connection_.SendGet<BinaryData>(
                "/database/code({database})/xserviceapplication/code({xserviceapplication})/version/code({xsaversion})/file", new string[] { "xserviceapplication", "xsaversion" }, new IMessage[] { xserviceapplication_, xsaversion_ },
                new string[] { }, new IMessage[] { });
        }

        /**
		 * Download the binary file for a given Service Application Version, directly to a destination file.
		 * Only Service Application Version(s) visible to the current user will be downloaded.
		 * 
		 * @param xserviceapplication_ Service Application identifier (see {@link MCode})
		 * @param xsaversion_ Service Application Version identifier (see {@link MCode})
		 * @param destinationFile_ the path of the destination file (see {@link MString})
		 * @param connection_ the connection to call
         * @throws IOException if any I/O-level problems appear
         * @throws LowLevelException if any serverside problems appear
         * @throws NoConnectionException if method wasn't called on successfully created connection
         * @throws LowLevelException if Service Application Version doesn't exists
		 */
        public static void DownloadVersionToFile(MCode xserviceapplication_, MCode xsaversion_, MString destinationFile_, Connection connection_)
        {
            // The path is checked before the download starts, so a null, empty or blank name fails
            // without any server call or open stream.
            if (destinationFile_ == null || string.IsNullOrWhiteSpace(destinationFile_.Value))
                throw new System.ArgumentException("Destination file name is null or empty", "destinationFile_");
            // The using block disposes the downloaded stream even when creating the folder or
            // writing the file throws.
            using (BinaryData file = DownloadVersion(xserviceapplication_, xsaversion_, connection_))
            {
                // GetDirectoryName returns an empty string for a bare file name such as "out.zip",
                // which means the current directory and needs no folder to be made; it returns
                // null for a root path.
                string path = Path.GetDirectoryName(destinationFile_.Value);
                // The destination folder is created when missing, including any missing parent
                // folders, so a deep path works without preparing it first.
                if (!string.IsNullOrEmpty(path) && !Directory.Exists(path))
                    Directory.CreateDirectory(path);
                // This write happens only after the whole response has been requested, so a server
                // error for an unknown or hidden version leaves no partial file behind.
                file.CopyToUnmanagedFile(destinationFile_.Value);
            }
        }

        /**
         * Delete a Service Application Version.
         * Only Service Application Version(s) visible to the current user will be deleted.
         * 
         * @param xserviceapplication_ Service Application identifier (see {@link MCode})
         * @param xsaversion_ Service Application Version identifier (see {@link MCode})
         * @param connection_ the connection to call
         * @throws IOException if any I/O-level problems appear
         * @throws LowLevelException if any serverside problems appear
         * @throws NoConnectionException if method wasn't called on successfully created connection
         * @throws LowLevelException if Service Application Version doesn't exists
         */
        public static void DeleteVersion(MCode xserviceapplication_, MCode xsaversion_, Connection connection_)
        {
            connection_.SendDelete<object>(
                "/database/code({database})/xserviceapplication/code({xserviceapplication})/version/code({xsaversion})", new string[] { "xserviceapplication", "xsaversion" },
                new IMessage[] { xserviceapplication_, xsaversion_ });
        }

        /**
		 * Search Service Application's Master Data Table(s) matching the specified criteria.
		 * Only Service Application Master Data Table(s) visible to the current user will be searched.
		 * 
		 * @param xserviceapplication_ Service Application identifier (see {@link MCode})
		 * @param criteria_ search criteria, in xsearch language format (see {@link MXSAMasterDataTableSearchCriteria})
		 * @param connection_ the connection to call
         * @throws IOException if any I/O-level problems appear
         * @throws LowLevelException if any serverside problems appear
         * @throws NoConnectionException if method wasn't called on successfully created connection
         * @throws LowLevelException if Service Application doesn't exists
		 * @return matching Service Application Master Data Table(s) infos, paginated (see {@link MXSAMasterDataTableInfo})
		 * 
		 */
        public static IList<MXSAMasterDataTableInfo> SearchMasterDataTables(MCode xserviceapplication_, MXSAMasterDataTableSearchCriteria criteria_, Connection connection_)
        {
            return connection_.SendGet<IList<MXSAMasterDataTableInfo>>(
                "/database/code({database})/xserviceapplication/code({xserviceapplication})/mdt", new string[] { "xserviceapplication" }, new IMessage[] { xserviceapplication_ },
                new string[] { "format", "criteria" }, new IMessage[] { new MCode("info"), criteria_ });
        }

        /**
		 * Count Service Application's Master Data Table(s) matching the specified criteria.
		 * Only Service Application Master Data Table(s) visible to the current user will be counted.
		 * 
		 * @param xserviceapplication_ Service Application identifier (see {@link MCode})
		 * @param criteria_ search criteria, in xsearch language format (see {@link MXSAMasterDataTableSearchCriteria})
		 * @param connection_ the connection to call
         * @throws IOException if any I/O-level problems appear
         * @throws LowLevelException if any serverside problems appear
         * @throws NoConnectionException if method wasn't called on successfully created connection
         * @throws LowLevelException if Service Application doesn't exists
		 * @return matching Service Application Master Data Table(s) count
		 * 
		 */
        public static MInteger CountMasterDataTables(MCode xserviceapplication_, MXSAMasterDataTableSearchCriteria criteria_, Connection connection_)
        {
            return connection_.SendGet<MInteger>(
                "/database/code({database})/xserviceapplication/code({xserviceapplication})/mdt", new string[] { "xserviceapplication" }, new IMessage[] { xserviceapplication_ },
                new string[] { "format", "criteria" }, new IMessage[] { new MCode("count"), criteria_ });
        }

        /**
         * Create a new Service Application Master Data Table.
         * The Master Data Table is created, associated with its linked Service Application and its mandatory attached file from the provided create data.
         * 
         * @param xserviceapplication_ Service Application identifier to link the Master Data Table with (see {@link MCode})
         * @param data_ Service Application Master Data Table creation data (see {@link MXSAMasterDataTableCreateData})
		 * @param connection_ the connection to call
         * @throws IOException if any I/O-level problems appear
         * @throws LowLevelException if any serverside problems appear
         * @throws NoConnectionException if method wasn't called on successfully created connection
         * @throws LowLevelException if Service Application doesn't exists
         * @return generated Service Application Master Data Table code if successful (see {@link MCode})
         */
        public static MCode CreateMasterDataTable(MCode xserviceapplication_, MXSAMasterDataTableCreateData data_, Connection connection_)
        {
            // Multipart for the same reason as versions: a master data table is created together
            // with its attached file.
            return connection_.SendPostMultipart<MCode>(
                "/database/code({database})/xserviceapplication/code({xserviceapplication})/mdt", new string[] { "xserviceapplication" }, new IMessage[] { xserviceapplication_ },
                data_);
        }

        /**
         * Load a Service Application Master Data Table.
         * Only Service Application Master Data Table(s) visible to the current user will be loaded.
         * 
         * @param xserviceapplication_ Service Application identifier (see {@link MCode})
         * @param xsamasterdatatable_ Service Application Master Data Table identifier (see {@link MCode})
         * @param connection_ the connection to call
         * @throws IOException if any I/O-level problems appear
         * @throws LowLevelException if any serverside problems appear
         * @throws NoConnectionException if method wasn't called on successfully created connection
         * @throws LowLevelException if Service Application Master Data Table doesn't exists
         * @return Service Application Master Data Table info (see {@link MXSAMasterDataTableInfo})
         */
        public static MXSAMasterDataTableInfo LoadMasterDataTable(MCode xserviceapplication_, MCode xsamasterdatatable_, Connection connection_)
        {
            return connection_.SendGet<MXSAMasterDataTableInfo>(
                "/database/code({database})/xserviceapplication/code({xserviceapplication})/mdt/code({xsamasterdatatable})", new string[] { "xserviceapplication", "xsamasterdatatable" }, new IMessage[] { xserviceapplication_, xsamasterdatatable_ },
                new string[] { }, new IMessage[] { });
        }

        /**
         * Update a Service Application Master Data Table.
         * Only Service Application Master Data Table(s) visible to the current user will be updated.
         * 
         * @param xserviceapplication_ Service Application identifier (see {@link MCode})
         * @param xsamasterdatatable_ Service Application Master Data Table identifier (see {@link MCode})
         * @param data_ Service Application Master Data Table update data (see {@link MXSAMasterDataTableUpdateData})
         * @param connection_ the connection to call
         * @throws IOException if any I/O-level problems appear
         * @throws LowLevelException if any serverside problems appear
         * @throws NoConnectionException if method wasn't called on successfully created connection
         * @throws LowLevelException if Service Application Master Data Table doesn't exists
         */
        public static void UpdateMasterDataTable(MCode xserviceapplication_, MCode xsamasterdatatable_, MXSAMasterDataTableUpdateData data_, Connection connection_)
        {
            connection_.SendPost<object>(
                "/database/code({database})/xserviceapplication/code({xserviceapplication})/mdt/code({xsamasterdatatable})", new string[] { "xserviceapplication", "xsamasterdatatable" }, new IMessage[] { xserviceapplication_, xsamasterdatatable_ },
                data_);
        }

        /**
         * Upload CSV data file for a given Service Application Master Data Table.
         * Only Service Application Master Data Table(s) visible to the current user will be uploaded.
         * 
         * @param xserviceapplication_ Service Application identifier (see {@link MCode})
         * @param xsamasterdatatable_ Service Application Master Data Table identifier (see {@link MCode})
		 * @param inputFile_ input CSV file as a stream
         * @param connection_ the connection to call
         * @throws IOException if any I/O-level problems appear
         * @throws LowLevelException if any serverside problems appear
         * @throws NoConnectionException if method wasn't called on successfully created connection
         * @throws LowLevelException if Service Application Master Data Table doesn't exists
         */
        public static void UploadMasterDataTable(MCode xserviceapplication_, MCode xsamasterdatatable_, BinaryData inputFile_, Connection connection_)
        {
            // The CSV content is sent with PUT to the csv route, the same route the download reads
            // from.
            connection_.SendPutFile<object>(
                "/database/code({database})/xserviceapplication/code({xserviceapplication})/mdt/code({xsamasterdatatable})/csv", new string[] { "xserviceapplication", "xsamasterdatatable" },
                new IMessage[] { xserviceapplication_, xsamasterdatatable_ }, inputFile_);
        }

        /**
		 * Upload CSV data file for a given Service Application Master Data Table, directly from a file.
		 * Only Service Application Master Data Table(s) visible to the current user will be uploaded.
		 * 
		 * @param xserviceapplication_ Service Application identifier (see {@link MCode})
		 * @param xsamasterdatatable_ Service Application Master Data Table identifier (see {@link MCode})
		 * @param fileToUpload_ input CSV file as a stream
		 * @param connection_ the connection to call
         * @throws IOException if any I/O-level problems appear
         * @throws LowLevelException if any serverside problems appear
         * @throws NoConnectionException if method wasn't called on successfully created connection
         * @throws LowLevelException if Service Application Master Data Table doesn't exists
		 */
        public static void UploadMasterDataTableFromFile(MCode xserviceapplication_, MCode xsamasterdatatable_, MString fileToUpload_, Connection connection_)
        {
            // The name and existence checks run before the request, so a bad path surfaces as an
            // ArgumentException or FileNotFoundException rather than as a server error.
            if (fileToUpload_ == null || string.IsNullOrWhiteSpace(fileToUpload_.Value))
                throw new System.ArgumentException("File name to upload is null or empty", "fileToUpload_");
            if (!File.Exists(fileToUpload_.Value))
                throw new System.IO.FileNotFoundException("File to upload not found", fileToUpload_.Value);
            // The wrapper built here is owned by this method and disposed after the upload, so
            // callers pass only a path.
            using (BinaryData file = new BinaryData())
            {
                // The file is bound to the stream before upload; the second argument is passed as
                // false here and in the compiled file upload alike.
                file.SetFromFile(fileToUpload_.Value, false);
                UploadMasterDataTable(xserviceapplication_, xsamasterdatatable_, file, connection_);
            }
        }

        /**
         * Download Service Application Master Data Table data file in CSV format.
         * Only Service Application Master Data Table(s) visible to the current user will be downloaded.
         * 
         * @param xserviceapplication_ Service Application identifier (see {@link MCode})
         * @param xsamasterdatatable_ Service Application Master Data Table identifier (see {@link MCode})
         * @param connection_ the connection to call
         * @throws IOException if any I/O-level problems appear
         * @throws LowLevelException if any serverside problems appear
         * @throws NoConnectionException if method wasn't called on successfully created connection
         * @throws LowLevelException if Service Application Master Data Table doesn't exists
         * @return CSV binary file as a stream
         */
        public static BinaryData DownloadMasterDataTable(MCode xserviceapplication_, MCode xsamasterdatatable_, Connection connection_)
        {
            return connection_.SendGet<BinaryData>(
                "/database/code({database})/xserviceapplication/code({xserviceapplication})/mdt/code({xsamasterdatatable})/csv", new string[] { "xserviceapplication", "xsamasterdatatable" }, new IMessage[] { xserviceapplication_, xsamasterdatatable_ },
                new string[] { }, new IMessage[] { });
        }

        /**
		 * Download Service Application Master Data Table data file in CSV format, directly to a destination file.
		 * Only Service Application Master Data Table(s) visible to the current user will be downloaded.
		 * 
		 * @param xserviceapplication_ Service Application identifier (see {@link MCode})
		 * @param xsamasterdatatable_ Service Application Master Data Table identifier (see {@link MCode})
		 * @param destinationFile_ the path of the destination file (see {@link MString})
		 * @param connection_ the connection to call
         * @throws IOException if any I/O-level problems appear
         * @throws LowLevelException if any serverside problems appear
         * @throws NoConnectionException if method wasn't called on successfully created connection
         * @throws LowLevelException if Service Application Master Data Table doesn't exists
		 */
        public static void DownloadMasterDataTableToFile(MCode xserviceapplication_, MCode xsamasterdatatable_, MString destinationFile_, Connection connection_)
        {
            // Same rule as for version downloads: the destination name is checked before the
            // request is made.
            if (destinationFile_ == null || string.IsNullOrWhiteSpace(destinationFile_.Value))
                throw new System.ArgumentException("Destination file name is null or empty", "destinationFile_");
            using (BinaryData file = DownloadMasterDataTable(xserviceapplication_, xsamasterdatatable_, connection_))
            {
                // An empty result means the file goes into the current directory, so no folder is
                // created for it.
                string path = Path.GetDirectoryName(destinationFile_.Value);
                if (!string.IsNullOrEmpty(path) && !Directory.Exists(path))
                    Directory.CreateDirectory(path);
                // The stream is copied to disk inside the using block; it is released whether or
                // not the copy succeeds.
                file.CopyToUnmanagedFile(destinationFile_.Value);
            }
        }

        /**
         * Delete a Service Application Master Data Table.
         * Only Service Application Master Data Table(s) visible to the current user will be deleted.
         * 
         * @param xserviceapplication_ Service Application identifier (see {@link MCode})
         * @param xsamasterdatatable_ Service Application Master Data Table identifier (see {@link MCode})
         * @param connection_ the connection to call
         * @throws IOException if any I/O-level problems appear
         * @throws LowLevelException if any serverside problems appear
         * @throws NoConnectionException if method wasn't called on successfully created connection
         * @throws LowLevelException if Service Application Master Data Table doesn't exists
         */
        public static void DeleteMasterDataTable(MCode xserviceapplication_, MCode xsamasterdatatable_, Connection connection_)
        {
            connection_.SendDelete<object>(
                "/database/code({database})/xserviceapplication/code({xserviceapplication})/mdt/code({xsamasterdatatable})", new string[] { "xserviceapplication", "xsamasterdatatable" },
                new IMessage[] { xserviceapplication_, xsamasterdatatable_ });
        }

        /**
         * Compile all the Service Application Master Data Tables of a given Service Application.
         * Only for synchronous Service Application(s).
         * Only Service Application(s) visible to the current user will me processed.
         * 
         * @param xserviceapplication_ Service Application identifier (see {@link MCode})
         * @param connection_ the connection to call
         * @throws IOException if any I/O-level problems appear
         * @throws LowLevelException if any serverside problems appear
         * @throws NoConnectionException if method wasn't called on successfully created connection
         * @throws LowLevelException if Service Application doesn't exists
         * @throws LowLevelException if Service Application is not synchronous
         * @return true if the Service Application was automatically (re)activated (deactivated Service Applications cannot compiled their Master Data tables).
         */
        public static MBool TriggerMasterDataCompilation(MCode xserviceapplication_, Connection connection_)
        {
            // The result is true when the server had to reactivate the application to compile its
            // tables, so a caller can tell that its active state changed.
            return connection_.SendPost<MBool>(
                "/database/code({database})/xserviceapplication/code({xserviceapplication})/mdt/compile", new string[] { "xserviceapplication" }, new IMessage[] { xserviceapplication_ },
                null);
        }

        /**
         * List compiled files hierarchy in a given path, in the Repository of a dynamic Service Application.
         * Only dynamic Service Application(s) visible to the current user will be listed.
         * 
         * @param xserviceapplication_ Service Application identifier (see {@link MCode})
         * @param path_ path of the file or directory (see {@link MString})
         * @param connection_ the connection to call
         * @throws IOException if any I/O-level problems appear
         * @throws LowLevelException if any serverside problems appear
         * @throws NoConnectionException if method wasn't called on successfully created connection
         * @throws LowLevelException if Service Application doesn't exists
         * @throws LowLevelException if Service Application is not dynamic
         * @return list of infos of compiled files for the given path (see {@link MXSACompiledFileInfo})
         */
        public static IList<MXSACompiledFileInfo> ListCompiledFiles(MCode xserviceapplication_, MString path_, Connection connection_)
        {
            // The path fills a catch-all segment, so a value containing slashes stays one nested
            // repository path instead of being split into route parts.
            return connection_.SendGet<IList<MXSACompiledFileInfo>>(
                "/database/code({database})/xserviceapplication/code({xserviceapplication})/compiled/list/{*path}", new string[] { "xserviceapplication", "path" }, new IMessage[] { xserviceapplication_, path_ },
                new string[] { }, new IMessage[] { });
        }

        /**
         * Load compiled file informations from a given path, in the Repository of a dynamic Service Application.
         * Only dynamic Service Application(s) visible to the current user will me loaded.
         * 
         * @param xserviceapplication_ Service Application identifier (see {@link MCode})
         * @param path_ path of the file or directory (see {@link MString})
         * @param connection_ the connection to call
         * @throws IOException if any I/O-level problems appear
         * @throws LowLevelException if any serverside problems appear
         * @throws NoConnectionException if method wasn't called on successfully created connection
         * @throws LowLevelException if Service Application doesn't exists
         * @throws LowLevelException if Service Application is not dynamic
         * @throws LowLevelException if compiled file doesn't exists
         * @return infos of compiled file related to the given path
         */
        public static MXSACompiledFileInfo LoadCompiledFile(MCode xserviceapplication_, MString path_, Connection connection_)
        {
            // Uses the same catch-all path segment as the list call but asks the info route, which
            // returns metadata rather than file content.
            return connection_.SendGet<MXSACompiledFileInfo>(
                "/database/code({database})/xserviceapplication/code({xserviceapplication})/compiled/info/{*path}", new string[] { "xserviceapplication", "path" }, new IMessage[] { xserviceapplication_, path_ },
                new string[] { }, new IMessage[] { });
        }

        /**
         * Upload a compiled file in a given path, in the Repository of a dynamic Service Application.
         * Only dynamic Service Application(s) visible to the current user will be uploaded.
         * 
         * @param xserviceapplication_ Service Application identifier (see {@link MCode})
         * @param path_ path of the file or directory (see {@link MString})
		 * @param inputFile_ input compiled file as a stream
         * @param connection_ the connection to call
         * @throws IOException if any I/O-level problems appear
         * @throws LowLevelException if any serverside problems appear
         * @throws NoConnectionException if method wasn't called on successfully created connection
         * @throws LowLevelException if Service Application doesn't exist
         * @throws LowLevelException if Service Application is not dynamic
         * @throws LowLevelException if compiled file already exists
         */
        public static void UploadCompiledFile(MCode xserviceapplication_, MString path_, BinaryData inputFile_, Connection connection_)
        {
            // Upload, download and delete of compiled files share one route and differ only by
            // HTTP verb; per the contract above, uploading to a path that already holds a file
            // fails.
            connection_.SendPutFile<object>(
                "/database/code({database})/xserviceapplication/code({xserviceapplication})/compiled/file/{*path}", new string[] { "xserviceapplication", "path" },
                new IMessage[] { xserviceapplication_, path_ }, inputFile_);
        }

        /**
		 * Upload a compiled file in a given path, in the Repository of a dynamic Service Application, directly from a file.
		 * Only dynamic Service Application(s) visible to the current user will be uploaded.
		 * 
		 * @param xserviceapplication_ Service Application identifier (see {@link MCode})
		 * @param path_ path of the file or directory (see {@link MString})
		 * @param fileToUpload_ input compiled file as a stream
		 * @param connection_ the connection to call
         * @throws IOException if any I/O-level problems appear
         * @throws LowLevelException if any serverside problems appear
         * @throws NoConnectionException if method wasn't called on successfully created connection
         * @throws LowLevelException if Service Application doesn't exist
         * @throws LowLevelException if Service Application is not dynamic
         * @throws LowLevelException if compiled file already exists
		 */
        public static void UploadCompiledFileFromFile(MCode xserviceapplication_, MString path_, MString fileToUpload_, Connection connection_)
        {
            // Same local checks as for the CSV upload: a blank name or a missing file fails before
            // anything is sent.
            if (fileToUpload_ == null || string.IsNullOrWhiteSpace(fileToUpload_.Value))
                throw new System.ArgumentException("File name to upload is null or empty", "fileToUpload_");
            if (!File.Exists(fileToUpload_.Value))
                throw new System.IO.FileNotFoundException("File to upload not found", fileToUpload_.Value);
            // The temporary wrapper is disposed after the upload call returns or throws.
            using (BinaryData file = new BinaryData())
            {
                file.SetFromFile(fileToUpload_.Value, false);
                UploadCompiledFile(xserviceapplication_, path_, file, connection_);
            }
        }

        /**
         * Download a compiled file in a given path, in the Repository of a dynamic Service Application.
         * Only dynamic Service Application(s) visible to the current user will be downloaded.
         * 
         * @param xserviceapplication_ Service Application identifier (see {@link MCode})
         * @param path_ path of the file or directory (see {@link MString})
         * @param connection_ the connection to call
         * @throws IOException if any I/O-level problems appear
         * @throws LowLevelException if any serverside problems appear
         * @throws NoConnectionException if method wasn't called on successfully created connection
         * @throws LowLevelException if Service Application doesn't exists
         * @throws LowLevelException if Service Application is not dynamic
         * @throws LowLevelException if compiled file doesn't exists
         * @return compiled binary file as a stream
         */
        public static BinaryData DownloadCompiledFile(MCode xserviceapplication_, MString path_, Connection connection_)
        {
            return connection_.SendGet<BinaryData>(
                "/database/code({database})/xserviceapplication/code({xserviceapplication})/compiled/file/{*path}", new string[] { "xserviceapplication", "path" }, new IMessage[] { xserviceapplication_, path_ },
                new string[] { }, new IMessage[] { });
        }

        /**
		 * Download a compiled file in a given path, in the Repository of a dynamic Service Application, directly to a destination file.
		 * Only dynamic Service Application(s) visible to the current user will be downloaded.
		 * 
		 * @param xserviceapplication_ Service Application identifier (see {@link MCode})
		 * @param path_ path of the file or directory (see {@link MString})
		 * @param destinationFile_ the path of the destination file (see {@link MString})
		 * @param connection_ the connection to call
         * @throws IOException if any I/O-level problems appear
         * @throws LowLevelException if any serverside problems appear
         * @throws NoConnectionException if method wasn't called on successfully created connection
         * @throws LowLevelException if Service Application doesn't exists
         * @throws LowLevelException if Service Application is not dynamic
         * @throws LowLevelException if compiled file doesn't exists
		 */
        public static void DownloadCompiledFileToFile(MCode xserviceapplication_, MString path_, MString destinationFile_, Connection connection_)
        {
            // Validated first so that no download is started for an unusable destination.
            if (destinationFile_ == null || string.IsNullOrWhiteSpace(destinationFile_.Value))
                throw new System.ArgumentException("Destination file name is null or empty", "destinationFile_");
            using (BinaryData file = DownloadCompiledFile(xserviceapplication_, path_, connection_))
            {
                // A destination with no folder part writes to the current directory; otherwise the
                // folder chain is created when missing.
                string dir = Path.GetDirectoryName(destinationFile_.Value);
                if (!string.IsNullOrEmpty(dir) && !Directory.Exists(dir))
                    Directory.CreateDirectory(dir);
                file.CopyToUnmanagedFile(destinationFile_.Value);
            }
        }

        /**
         * Delete a compiled file in a given path, in the Repository of a dynamic Service Application.
         * Only dynamic Service Application(s) visible to the current user will be deleted.
         * 
         * @param xserviceapplication_ Service Application identifier (see {@link MCode})
         * @param path_ path of the file or directory (see {@link MString})
         * @param connection_ the connection to call
         * @throws IOException if any I/O-level problems appear
         * @throws LowLevelException if any serverside problems appear
         * @throws NoConnectionException if method wasn't called on successfully created connection
         * @throws LowLevelException if Service Application doesn't exists
         * @throws LowLevelException if Service Application is not dynamic
         * @throws LowLevelException if compiled file doesn't exists
         */
        public static void DeleteCompiledFile(MCode xserviceapplication_, MString path_, Connection connection_)
        {
            connection_.SendDelete<object>(
                "/database/code({database})/xserviceapplication/code({xserviceapplication})/compiled/file/{*path}", new string[] { "xserviceapplication", "path" },
                new IMessage[] { xserviceapplication_, path_ });
        }
    }
}
