using System;
using System.Collections.Generic;
using TorroVan.LowLevel;
using TorroVan.Messages;
using TorroVan.Types;

namespace TorroVan.Services.API {
    /// <summary>
    /// Static wrapper over the document processing endpoints: start a processing, load its state,
    /// download whole or per-page results, delete it.
    /// </summary>
    public class DocumentProcessing  {
        private DocumentProcessing() {
        }
        /// <summary>
        /// Processes a document file
        /// </summary>
        /// <param name="data">Data for processing a document file.</param>
        /// <returns>Code of the processing.</returns>
        public static MCode Process(MDocumentProcessingCreateData data_, Connection connection_) {
            // Multipart post, as the create data carries the document file itself.
            return connection_.SendPostMultipart<MCode>(@"/database/code({database})/documentprocessing", new string[]{}, new IMessage[]{}, data_);
        }
        /// <summary>
        /// Searches the list of document processings matching the search criteria.
        /// </summary>
        /// <param name="criteria">Criteria.</param>
        /// <returns>List of document processing (short) information.</returns>
        public static System.Collections.Generic.IList<MDocumentProcessingShortInfo> SearchShortInfo(MDocumentProcessingSearchCriteria criteria_, Connection connection_) {
            // The "shortinfo" format selects the reduced result shape; the criteria travel as a
            // query parameter.
            return connection_.SendGet<System.Collections.Generic.IList<MDocumentProcessingShortInfo>>(@"/database/code({database})/documentprocessing", new string[]{}, new IMessage[]{}, new string[]{"format", "criteria"}, new IMessage[]{new MCode("shortinfo"), criteria_});
        }
        /// <summary>
        /// Loads a document processing (short) information.
        /// </summary>
        /// <param name="documentProcessing">Database code of the document processing.</param>
        /// <returns>Document processing (short) information.</returns>
        public static MDocumentProcessingShortInfo LoadShortInfo(MCode documentProcessing_, Connection connection_) {
            // LoadShortInfo and LoadInfo hit the same item route; only the format query value
            // picks short or full information.
            return connection_.SendGet<MDocumentProcessingShortInfo>(@"/database/code({database})/documentprocessing/code({documentProcessing})", new string[]{"documentProcessing"}, new IMessage[]{documentProcessing_}, new string[]{"format"}, new IMessage[]{new MCode("shortinfo")});
        }
        /// <summary>
        /// Loads a document processing (full) information.
        /// </summary>
        /// <param name="documentProcessing">Database code of the document processing.</param>
        /// <returns>Document processing (full) information.</returns>
        public static MDocumentProcessingInfo LoadInfo(MCode documentProcessing_, Connection connection_) {
            return connection_.SendGet<MDocumentProcessingInfo>(@"/database/code({database})/documentprocessing/code({documentProcessing})", new string[]{"documentProcessing"}, new IMessage[]{documentProcessing_}, new string[]{"format"}, new IMessage[]{new MCode("info")});
        }
        /// <summary>
        /// Downloads the results of a document processing.
        /// </summary>
        /// <param name="documentprocessing">Database code of the document processing result to download.</param>
        /// <param name="name">Full name of the file to download.</param>
        /// <returns>Document processing result as raw file.</returns>
        public static BinaryData Download(MCode documentprocessing_, MString name_, Connection connection_) {
            // {*name} is a catch-all segment, so the name may contain slashes and address a file
            // in a subfolder of the results.
            return connection_.SendGet<BinaryData>(@"/database/code({database})/documentprocessing/code({documentprocessing})/file/{*name}", new string[]{"documentprocessing","name"}, new IMessage[]{documentprocessing_,name_}, new string[]{}, new IMessage[]{});
        }
        /// <summary>
        /// Downloads the results of a document processing to the given server file.
        /// This service is useful only when the server has access to the same file system than the client.
        /// </summary>
        /// <param name="documentprocessing">Database code of the document processing result to download.</param>
        /// <param name="name">Full name of the file to download.</param>
        /// <param name="destinationFile">Destination server file.</param>
        public static void DownloadToFile(MCode documentprocessing_, MString name_, MString destinationFile_, Connection connection_) {
  			// Validate the destination before downloading, so a bad argument costs no request.
  			if( destinationFile_ == null || string.IsNullOrWhiteSpace(destinationFile_.Value) ) {
				throw new ArgumentException( "Destination file name is null or empty", "destinationFile_" );
			}
			// Disposing the data after the copy releases it even if the write throws.
			using ( var _data_ = Download( documentprocessing_, name_, connection_) ) {
				var _path_ = System.IO.Path.GetDirectoryName( destinationFile_.Value );
				// Create missing folders only when the destination has a directory part.
				if( !string.IsNullOrEmpty( _path_ ) && !System.IO.Directory.Exists( _path_ ) ) {
					System.IO.Directory.CreateDirectory( _path_ );
				}
				_data_.CopyToUnmanagedFile( destinationFile_.Value );
			}        }
        /// <summary>
        /// Downloads the results of a page of a document processing.
        /// </summary>
        /// <param name="documentprocessing">Database code of the document processing result to download.</param>
        /// <param name="page">Database code of the page to download.</param>
        /// <param name="name">Full name of the file to download.</param>
        /// <returns>Document processing result as raw file.</returns>
        public static BinaryData DownloadPage(MCode documentprocessing_, MCode page_, MString name_, Connection connection_) {
            // Three placeholders: the names array order must match the values array, not the order
            // in the route.
            return connection_.SendGet<BinaryData>(@"/database/code({database})/documentprocessing/code({documentprocessing})/page/code({page})/file/{*name}", new string[]{"documentprocessing","page","name"}, new IMessage[]{documentprocessing_,page_,name_}, new string[]{}, new IMessage[]{});
        }
        /// <summary>
        /// Downloads the results of a page of a document processing to the given server file.
        /// This service is useful only when the server has access to the same file system than the client.
        /// </summary>
        /// <param name="documentprocessing">Database code of the document processing page to download.</param>
        /// <param name="page">Database code of the page to download.</param>
        /// <param name="name">Full name of the file to download.</param>
        /// <param name="destinationFile">Destination server file.</param>
        public static void DownloadPageToFile(MCode documentprocessing_, MCode page_, MString name_, MString destinationFile_, Connection connection_) {
  			// Same destination guard as DownloadToFile.
  			if( destinationFile_ == null || string.IsNullOrWhiteSpace(destinationFile_.Value) ) {
				throw new ArgumentException( "Destination file name is null or empty", "destinationFile_" );
			}
			// The using block frees the page data once written.
			using ( var _data_ = DownloadPage( documentprocessing_, page_, name_, connection_) ) {
				var _path_ = System.IO.Path.GetDirectoryName( destinationFile_.Value );
				// Missing folders along the destination path are created before the copy.
				if( !string.IsNullOrEmpty( _path_ ) && !System.IO.Directory.Exists( _path_ ) ) {
					System.IO.Directory.CreateDirectory( _path_ );
				}
				_data_.CopyToUnmanagedFile( destinationFile_.Value );
			}        }
        /// <summary>
        /// Deletes a document processing.
        /// </summary>
        /// <param name="documentprocessing">Database code of the document processing to delete.</param>
        public static void Delete(MCode documentprocessing_, Connection connection_) {
            connection_.SendDelete<object>(@"/database/code({database})/documentprocessing/code({documentprocessing})", new string[]{"documentprocessing"}, new IMessage[]{documentprocessing_});
        }
    }
}
