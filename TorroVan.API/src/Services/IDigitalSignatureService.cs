/*
 * Digital signature calls cover single and batch signing, adding signatures, searching, validating
 * documents and signatures, and downloading signature content. PrepareSign and PrepareSignBatch
 * each return the same type they receive. Sign and SignBatch instead take separate create types
 * and return one MCode or a list of them.
 */
#region Using directives
using System.Collections.Generic;
using TorroVan.Messages;
using TorroVan.Types;

#endregion

namespace TorroVan.Services
{
	public interface IDigitalSignatureService : IService
	{
		MSignatureData PrepareSign(MSignatureData definition_);
		MCode Sign(MSignatureCreateData signData_);
		MSignatureBatchData PrepareSignBatch(MSignatureBatchData batchData_);
		IList<MCode> SignBatch(MSignatureBatchCreateData signBatchData_);
		MCode AddSignature(MSignatureAddData signData_);
		MInteger Count(MSignatureSearchCriteria criteria_);
		IList<MCode> SearchIds(MSignatureSearchCriteria criteria_);
		IList<MSignatureInfo> Search(MSignatureSearchCriteria criteria_);
		MSignatureInfo Load(MCode digitalsignature_);
		MDocumentSignatureValidationInfo ValidateDocument(MDocumentSignatureValidationRequest validationRequest_);
		void SynchronizeSignatures(MDocumentSignatureSynchronizationRequest synchronizationRequest_);
		/// <summary>
		/// Visible signatures are addressed by an MString rather than an MCode.
		/// </summary>
		BinaryData DownloadVisibleSignature(MString visiblesignature_);
		void DownloadVisibleSignatureToFile(MString visiblesignature_, MString destinationFile_);

		MSignatureValidationInfo Validate(MCode tmpthisinstance);
		BinaryData Download(MCode tmpthisinstance);
		void DownloadToFile(MCode tmpthisinstance, MString destinationFile_);
	}
}
