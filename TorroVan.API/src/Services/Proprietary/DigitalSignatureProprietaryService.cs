/*
 * Implements IDigitalSignatureService as a thin pass-through: each method calls the matching
 * API.DigitalSignature member with its own arguments followed by the stored connection, and
 * returns that result. The single and batch signing paths each pair a Prepare call, which takes
 * and returns the same data type, with a signing call that takes a separate create-data type.
 * Nothing here links the two calls, so any value passed from one to the other goes through the
 * caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using TorroVan.LowLevel;
using TorroVan.Messages;
using TorroVan.Types;

namespace TorroVan.Services.Proprietary
{
	/// <summary>
	/// [12.26] Digital signature
	/// </summary>
	internal class DigitalSignatureProprietaryService : IDigitalSignatureService
	{
		/// <summary>
		/// Connection appended to every forwarded call and fixed at construction.
		/// </summary>
		private Connection dcc;




		public DigitalSignatureProprietaryService(Connection dcc) {
			this.dcc = dcc;
		}




		#region Interface implementation

		public MSignatureData PrepareSign(MSignatureData definition_) {
			return API.DigitalSignature.PrepareSign(definition_,dcc);
		}

		public MCode Sign(MSignatureCreateData signData_) {
			return API.DigitalSignature.Sign(signData_,dcc);
		}

		public MSignatureBatchData PrepareSignBatch(MSignatureBatchData batchData_) {
			return API.DigitalSignature.PrepareSignBatch(batchData_,dcc);
		}

		public IList<MCode> SignBatch(MSignatureBatchCreateData signBatchData_) {
			return API.DigitalSignature.SignBatch(signBatchData_,dcc);
		}

		public MCode AddSignature(MSignatureAddData signData_) {
			return API.DigitalSignature.AddSignature(signData_,dcc);
		}

		public MInteger Count(MSignatureSearchCriteria criteria_) {
			return API.DigitalSignature.Count(criteria_,dcc);
		}

		public IList<MCode> SearchIds(MSignatureSearchCriteria criteria_) {
			return API.DigitalSignature.SearchIds(criteria_,dcc);
		}

		public IList<MSignatureInfo> Search(MSignatureSearchCriteria criteria_) {
			return API.DigitalSignature.Search(criteria_,dcc);
		}

		public MSignatureInfo Load(MCode digitalsignature_) {
			return API.DigitalSignature.Load(digitalsignature_,dcc);
		}

		public MDocumentSignatureValidationInfo ValidateDocument(MDocumentSignatureValidationRequest validationRequest_) {
			return API.DigitalSignature.ValidateDocument(validationRequest_,dcc);
		}

		public void SynchronizeSignatures(MDocumentSignatureSynchronizationRequest synchronizationRequest_) {
			API.DigitalSignature.SynchronizeSignatures(synchronizationRequest_,dcc);
		}

		/// <summary>
		/// Visible signatures are addressed by an MString, while Validate, Download and
		/// DownloadToFile below take an MCode in tmpthisinstance.
		/// </summary>
		public BinaryData DownloadVisibleSignature(MString visiblesignature_) {
			return API.DigitalSignature.DownloadVisibleSignature(visiblesignature_,dcc);
		}

		/// <summary>
		/// The ToFile variants return nothing and hand the destination path to the API call instead
		/// of returning BinaryData.
		/// </summary>
		public void DownloadVisibleSignatureToFile(MString visiblesignature_,MString destinationFile_) {
			API.DigitalSignature.DownloadVisibleSignatureToFile(visiblesignature_,destinationFile_,dcc);
		}

		public MSignatureValidationInfo Validate(MCode tmpthisinstance) {
			return API.DigitalSignature.Validate(tmpthisinstance,dcc);
		}

		public BinaryData Download(MCode tmpthisinstance) {
			return API.DigitalSignature.Download(tmpthisinstance,dcc);
		}

		public void DownloadToFile(MCode tmpthisinstance,MString destinationFile_) {
			API.DigitalSignature.DownloadToFile(tmpthisinstance,destinationFile_,dcc);
		}

		#endregion
	}
}
