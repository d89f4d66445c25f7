using System;
using System.IO;

using TorroVan.LowLevel;
using TorroVan.Messages;
using TorroVan.Types;

namespace TorroVan.Services.API
{
    /// <summary>
    /// Class representing an application
    /// </summary>
    public class Application
    {
        /// <summary>
        /// The private constructor blocks instances. All calls are static.
        /// </summary>
        private Application()
        {
        }

        /// <summary>
        /// Import using a zip file
        /// </summary>
        /// <param name="options_">application import options with the zip file</param>
        /// <param name="connection_">IRIS API connection</param>
        public static void ImportFromZip(MApplicationImport options_, Connection connection_)
        {
            // Sent as multipart, unlike the other POST calls, because the import options carry the
            // zip file.
            connection_.SendPostMultipart<Object>("/database/code({database})/application/import", new string[0], new IMessage[0], options_);
        }

        /// <summary>
        /// Export application to a zip file
        /// </summary>
        /// <param name="options_">application export options</param>
        /// <param name="connection_">IRIS API connection</param>
        /// <returns>zip file</returns>
        public static BinaryData ExportToZip(MApplicationExportOptions options_, Connection connection_)
        {
            // The zip comes back as BinaryData. The caller owns it and should dispose it, as
            // ExportToZipToFile does.
            return connection_.SendPost<BinaryData>("/database/code({database})/application/export", new string[0], new IMessage[0], options_);
        }

        /// <summary>
        /// Export application to a zip file and save it to a file
        /// </summary>
        /// <param name="options_">application export options</param>
        /// <param name="destinationFile_">destination file</param>
        /// <param name="connection_">IRIS API connection</param>
        public static void ExportToZipToFile(MApplicationExportOptions options_, MString destinationFile_, Connection connection_)
        {
            // validate parameters
            if (destinationFile_ == null || string.IsNullOrWhiteSpace(destinationFile_.Value))
            {
                // Null, empty or whitespace-only names are rejected before any request is made.
                throw new ArgumentException("Destination file name is null or empty", "destinationFile_");
            }

            // extract the message content and save it to a file
            using (BinaryData zipFile = ExportToZip(options_, connection_))
            {
                // ensure that the directory of the destination file exists
                string directoryName = Path.GetDirectoryName(destinationFile_.Value);
                // GetDirectoryName gives null or empty for a bare file name. The file then lands
                // in the current directory and no folder is created.
                if (!string.IsNullOrEmpty(directoryName) && !Directory.Exists(directoryName))
                {
                    // CreateDirectory also creates any missing parent folders.
                    Directory.CreateDirectory(directoryName);
                }

                // save the content to the destination file
                zipFile.CopyToUnmanagedFile(destinationFile_.Value);
            }
        }

        /// <summary>
        /// Get the application startup page
        /// </summary>
        /// <param name="connection_">IRIS API connection</param>
        /// <returns>application startup page</returns>
        public static MString GetStartupPage(Connection connection_)
        {
            // Takes no parameters apart from the database filled in by the connection.
            return connection_.SendGet<MString>("/database/code({database})/application/startuppage", new string[0], new IMessage[0], new string[0], new IMessage[0]);
        }

        /// <summary>
        /// Import license
        /// </summary>
        /// <param name="inputFile_">license file</param>
        /// <param name="connection_">IRIS API connection</param>
        public static void ImportLicense(BinaryData inputFile_, Connection connection_)
        {
            // The licence goes out as a PUT file upload, unlike the POST used for import.
            connection_.SendPutFile<Object>("/database/code({database})/application/license", new string[0], new IMessage[0], inputFile_);
        }

        /// <summary>
        /// Import license from a file
        /// </summary>
        /// <param name="fileToUpload_">File name to upload</param>
        /// <param name="connection_">IRIS API connection</param>
        public static void ImportLicenseFromFile(MString fileToUpload_, Connection connection_)
        {
            // validate parameters
            if (fileToUpload_ == null || string.IsNullOrWhiteSpace(fileToUpload_.Value))
            {
                // The name is validated first so that an empty name fails with ArgumentException
                // rather than a file error.
                throw new ArgumentException("File name to upload is null or empty", "fileToUpload_");
            }
            // Existence is checked before the buffer is created, so a missing file is reported as
            // FileNotFoundException.
            if (!File.Exists(fileToUpload_.Value))
            {
                throw new FileNotFoundException("File to upload not found", fileToUpload_.Value);
            }

            // set the file content to a file stream and upload it
            using (BinaryData uploadedFile = new BinaryData())
            {
                // The buffer is filled from the file and uploaded inside the using block, so it is
                // disposed even if the upload throws.
                uploadedFile.SetFromFile(fileToUpload_.Value, false);
                ImportLicense(uploadedFile, connection_);
            }
        }

        /// <summary>
        /// Get the license request
        /// </summary>
        /// <param name="connection_">IRIS API connection</param>
        /// <returns>license request file</returns>
        public static BinaryData GetLicenseRequest(Connection connection_)
        {
            // The request file comes back as BinaryData, which the caller owns.
            return connection_.SendGet<BinaryData>("/database/code({database})/application/licenserequest", new string[0], new IMessage[0], new string[0], new IMessage[0]);
        }

        /// <summary>
        /// Export the license request to a file
        /// </summary>
        /// <param name="destinationFile_">destination file</param>
        /// <param name="connection_">IRIS API connection</param>
        public static void GetLicenseRequestToFile(MString destinationFile_, Connection connection_)
        {
            // validate parameters
            if (destinationFile_ == null || string.IsNullOrWhiteSpace(destinationFile_.Value))
            {
                // The destination is checked before the server is called, so an invalid name never
                // costs a request.
                throw new ArgumentException("Destination file name is null or empty", "destinationFile_");
            }

            // extract the message content and save it to a file
            using (BinaryData licenseRequest = GetLicenseRequest(connection_))
            {
                // ensure that the directory of the destination file exists
                string directoryName = Path.GetDirectoryName(destinationFile_.Value);
                // A bare file name has no directory part, so nothing is created and the current
                // directory is used.
                if (!string.IsNullOrEmpty(directoryName) && !Directory.Exists(directoryName))
                {
                    Directory.CreateDirectory(directoryName);
                }

                // save the content to the destination file
                licenseRequest.CopyToUnmanagedFile(destinationFile_.Value);
            }
        }

        /// <summary>
        /// Get the license
        /// </summary>
        /// <param name="connection_">IRIS API connection</param>
        /// <returns>license file</returns>
        public static BinaryData GetLicense(Connection connection_)
        {
            // This uses the same URL as ImportLicense, but a GET reads the licence instead of
            // replacing it.
            return connection_.SendGet<BinaryData>("/database/code({database})/application/license", new string[0], new IMessage[0], new string[0], new IMessage[0]);
        }

        /// <summary>
        /// Export the license to a file
        /// </summary>
        /// <param name="destinationFile_">destination file</param>
        /// <param name="connection_">IRIS API connection</param>
        public static void GetLicenseToFile(MString destinationFile_, Connection connection_)
        {
            // validate parameters
            if (destinationFile_ == null || string.IsNullOrWhiteSpace(destinationFile_.Value))
            {
                // Whitespace-only names count as empty and are rejected.
                throw new ArgumentException("Destination file name is null or empty", "destinationFile_");
            }

            // extract the message content and save it to a file
            using (BinaryData license = GetLicense(connection_))
            {
                // ensure that the directory of the destination file exists
                string directoryName = Path.GetDirectoryName(destinationFile_.Value);
                // Missing folders are created just before writing, after the download has
                // succeeded.
                if (!string.IsNullOrEmpty(directoryName) && !Directory.Exists(directoryName))
                {
                    Directory.CreateDirectory(directoryName);
                }

                // save the content to the destination file
                license.CopyToUnmanagedFile(destinationFile_.Value);
            }
        }
    }
}
