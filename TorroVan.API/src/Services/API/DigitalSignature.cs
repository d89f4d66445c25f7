using System;
using System.Collections.Generic;
using TorroVan.LowLevel;
using TorroVan.Messages;
using TorroVan.Types;

namespace TorroVan.Services.API {
    /// <summary>
    /// Static wrapper over the digital signature endpoints; each signing step is a separate server
    /// call taking the connection explicitly.
    /// </summary>
    public class DigitalSignature  {
        private DigitalSignature() {
        }
        /// <summary>
        /// Prepares the given digital signature.
        /// </summary>
        /// <param name="definition">Signature data.</param>
        /// <returns>Provided signature data with prepared subject to sign.</returns>
        public static MSignatureData PrepareSign(MSignatureData definition_, Connection connection_) {
            // Plain JSON post; the returned data is the given definition with the subject to sign
            // filled in by the server.
            return connection_.SendPost<MSignatureData>(@"/database/code({database})/digitalsignature/preparesign", new string[]{}, new IMessage[]{}, definition_);
        }
        /// <summary>
        /// Sign a file.
        /// </summary>
        /// <param name="signData">File to sign and signature data.</param>
        /// <returns>Signature Code</returns>
        public static MCode Sign(MSignatureCreateData signData_, Connection connection_) {
            // Multipart post, because the create data carries the file to sign along with the
            // signature data.
            return connection_.SendPostMultipart<MCode>(@"/database/code({database})/digitalsignature", new string[]{}, new IMessage[]{}, signData_);
        }
        /// <summary>
        /// Prepares a batch to be digitally signed.
        /// </summary>
        /// <param name="batchData">Signature batch data.</param>
        /// <returns>Signature batch data with prepared subject (hash) to sign.</returns>
        public static MSignatureBatchData PrepareSignBatch(MSignatureBatchData batchData_, Connection connection_) {
            // Batch preparation is multipart as well, unlike single PrepareSign, and returns the
            // batch with its prepared hash.
            return connection_.SendPostMultipart<MSignatureBatchData>(@"/database/code({database})/digitalsignature/preparesignbatch", new string[]{}, new IMessage[]{}, batchData_);
        }
        /// <summary>
        /// Sign files.
        /// </summary>
        /// <param name="signBatchData">Files to sign and Signature batch data.</param>
        /// <returns>Signatures codes</returns>
        public static System.Collections.Generic.IList<MCode> SignBatch(MSignatureBatchCreateData signBatchData_, Connection connection_) {
            // Returns one code per signature created by the batch.
            return connection_.SendPostMultipart<System.Collections.Generic.IList<MCode>>(@"/database/code({database})/digitalsignature/signbatch", new string[]{}, new IMessage[]{}, signBatchData_);
        }
        /// <summary>
        /// Add resign a file.
        /// </summary>
        /// <param name="signData">File to sign and signature data.</param>
        /// <returns>Signature new Code</returns>
        public static MCode AddSignature(MSignatureAddData signData_, Connection connection_) {
            // Posted to the "add" sub-route, so a further signature is added to a file rather than
            // making a first one.
            return connection_.SendPostMultipart<MCode>(@"/database/code({database})/digitalsignature/add", new string[]{}, new IMessage[]{}, signData_);
        }
        /// <summary>
        /// Counts signatures matching the search criteria.
        /// </summary>
        /// <param name="criteria">Criteria.</param>
        /// <returns>Number of signatures.</returns>
        public static MInteger Count(MSignatureSearchCriteria criteria_, Connection connection_) {
            // Count, SearchIds and Search share route and criteria; the format value "count",
            // "code" or "info" selects the shape of the response.
            return connection_.SendGet<MInteger>(@"/database/code({database})/digitalsignature", new string[]{}, new IMessage[]{}, new string[]{"format", "criteria"}, new IMessage[]{new MCode("count"), criteria_});
        }
        /// <summary>
        /// Search List of the business keys of the signatures, which matching the search criteria.
        /// </summary>
        /// <param name="criteria">Criteria.</param>
        /// <returns>List of the business keys of the signatures.</returns>
        public static System.Collections.Generic.IList<MCode> SearchIds(MSignatureSearchCriteria criteria_, Connection connection_) {
            return connection_.SendGet<System.Collections.Generic.IList<MCode>>(@"/database/code({database})/digitalsignature", new string[]{}, new IMessage[]{}, new string[]{"format", "criteria"}, new IMessage[]{new MCode("code"), criteria_});
        }
        /// <summary>
        /// Searches the list of signatures matching the search criteria.
        /// </summary>
        /// <param name="criteria">Criteria.</param>
        /// <returns>List of signature information.</returns>
        public static System.Collections.Generic.IList<MSignatureInfo> Search(MSignatureSearchCriteria criteria_, Connection connection_) {
            return connection_.SendGet<System.Collections.Generic.IList<MSignatureInfo>>(@"/database/code({database})/digitalsignature", new string[]{}, new IMessage[]{}, new string[]{"format", "criteria"}, new IMessage[]{new MCode("info"), criteria_});
        }
        /// <summary>
        /// Loads a signature information.
        /// </summary>
        /// <param name="digitalsignature">Business key of the signature.</param>
        /// <returns>Signature information.</returns>
        public static MSignatureInfo Load(MCode digitalsignature_, Connection connection_) {
            return connection_.SendGet<MSignatureInfo>(@"/database/code({database})/digitalsignature/code({digitalsignature})", new string[]{"digitalsignature"}, new IMessage[]{digitalsignature_}, new string[]{}, new IMessage[]{});
        }
        /// <summary>
        /// Validates all the available signatures of the given document, and returns the
        /// validation status.
        /// </summary>
        /// <param name="validationRequest">Document validation request.</param>
        /// <returns>Document validation information</returns>
        public static MDocumentSignatureValidationInfo ValidateDocument(MDocumentSignatureValidationRequest validationRequest_, Connection connection_) {
            // Validates every signature of the given document in one call, unlike Validate, which
            // checks a single signature by code.
            return connection_.SendPost<MDocumentSignatureValidationInfo>(@"/database/code({database})/digitalsignature/validatedocument", new string[]{}, new IMessage[]{}, validationRequest_);
        }
        /// <summary>
        /// Synchronizes the signatures of the given document subject with its signatures
        /// located on DMS
        /// </summary>
        /// <param name="synchronizationRequest">Document signature synchronization request.</param>
        public static void SynchronizeSignatures(MDocumentSignatureSynchronizationRequest synchronizationRequest_, Connection connection_) {
            // The response is ignored; only success or an exception from the connection tells the
            // result.
            connection_.SendPost<object>(@"/database/code({database})/digitalsignature/synchronize", new string[]{}, new IMessage[]{}, synchronizationRequest_);
        }
        /// <summary>
        /// Downloads the visible signature identified by the given database code.
        /// </summary>
        /// <param name="visiblesignature">Visible Database code.</param>
        /// <returns>Visible signature.</returns>
        public static BinaryData DownloadVisibleSignature(MString visiblesignature_, Connection connection_) {
            // The route placeholder is filled from an MString here, not an MCode as elsewhere.
            return connection_.SendGet<BinaryData>(@"/database/code({database})/digitalsignature/visiblesignature/code({visiblesignature})", new string[]{"visiblesignature"}, new IMessage[]{visiblesignature_}, new string[]{}, new IMessage[]{});
        }
        /// <summary>
        /// Downloads the visible signature identified by the given database code to the given server file.
        /// This service is useful only when the server has access to the same file system than the client.
        /// </summary>
        /// <param name="visiblesignature">Visible signature's database code.</param>
        /// <param name="destinationFile">Destination server file.</param>
        public static void DownloadVisibleSignatureToFile(MString visiblesignature_, MString destinationFile_, Connection connection_) {
  			// Reject a null or blank destination before any request, so no download is made for a
  			// call that cannot be saved.
  			if( destinationFile_ == null || string.IsNullOrWhiteSpace(destinationFile_.Value) ) {
				throw new ArgumentException( "Destination file name is null or empty", "destinationFile_" );
			}
			// The using block disposes the downloaded data after the copy, even if directory
			// creation or the copy throws.
			using ( var _data_ = DownloadVisibleSignature( visiblesignature_, connection_) ) {
				// For a bare file name GetDirectoryName yields an empty string, so nothing is
				// created and the file lands in the current directory.
				var _path_ = System.IO.Path.GetDirectoryName( destinationFile_.Value );
				// Create missing folders first so the copy does not fail on a nonexistent
				// directory. CreateDirectory also makes any missing parent folders.
				if( !string.IsNullOrEmpty( _path_ ) && !System.IO.Directory.Exists( _path_ ) ) {
					System.IO.Directory.CreateDirectory( _path_ );
				}
				_data_.CopyToUnmanagedFile( destinationFile_.Value );
			}        }
        /// <summary>
        /// Validates the signature identified by the given business key.
        /// </summary>
        /// <param name="digitalsignature">Signature's business key.</param>
        /// <returns>Signature validation information.</returns>
        public static MSignatureValidationInfo Validate(MCode digitalsignature_, Connection connection_) {
            // Validation is a GET on the item's "validate" sub-route, so it sends no body.
            return connection_.SendGet<MSignatureValidationInfo>(@"/database/code({database})/digitalsignature/code({digitalsignature})/validate", new string[]{"digitalsignature"}, new IMessage[]{digitalsignature_}, new string[]{}, new IMessage[]{});
        }
        /// <summary>
        /// Downloads the file of the signature identified by the given business key.
        /// </summary>
        /// <param name="digitalsignature">Signature's business key.</param>
        /// <returns>Content of the file (encoded in base64).</returns>
        public static BinaryData Download(MCode digitalsignature_, Connection connection_) {
            // Same download route shape as the visible signature, but keyed by the signature's
            // code and ending in "file".
            return connection_.SendGet<BinaryData>(@"/database/code({database})/digitalsignature/code({digitalsignature})/file", new string[]{"digitalsignature"}, new IMessage[]{digitalsignature_}, new string[]{}, new IMessage[]{});
        }
        /// <summary>
        /// Downloads the file of the signature identified by the given business key to the given server file.
        /// This service is useful only when the server has access to the same file system than the client.
        /// </summary>
        /// <param name="digitalsignature">Signature's business key.</param>
        /// <param name="destinationFile">Destination server file.</param>
        public static void DownloadToFile(MCode digitalsignature_, MString destinationFile_, Connection connection_) {
  			// Same guard as the visible-signature copy: a blank or null destination throws
  			// ArgumentException before any download.
  			if( destinationFile_ == null || string.IsNullOrWhiteSpace(destinationFile_.Value) ) {
				throw new ArgumentException( "Destination file name is null or empty", "destinationFile_" );
			}
			// The data is disposed when the block ends, whether the file write succeeds or not.
			using ( var _data_ = Download( digitalsignature_, connection_) ) {
				var _path_ = System.IO.Path.GetDirectoryName( destinationFile_.Value );
				// Missing parent folders are created first; an empty directory part means a file
				// name relative to the current directory.
				if( !string.IsNullOrEmpty( _path_ ) && !System.IO.Directory.Exists( _path_ ) ) {
					System.IO.Directory.CreateDirectory( _path_ );
				}
				_data_.CopyToUnmanagedFile( destinationFile_.Value );
			}        }
    }
}
