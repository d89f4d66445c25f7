/*
 * Service contract for object types: creating them, counting and searching them by
 * MDCObjectTypeSearchCriteria, and loading one by its MCode. The per-instance calls below take
 * that type's MCode first, followed by any further data. Binary content templates and signing
 * certificates share one pattern: add, download, download to a file, and remove. In that pattern a
 * second MCode picks the template or certificate.
 */
#region Using directives
using System.Collections.Generic;
using TorroVan.Messages;
using TorroVan.Types;

#endregion

namespace TorroVan.Services
{
	public interface IDCObjectTypeService : IService
	{
		MCode Create(MDCObjectTypeCreateData data_);
		MInteger Count(MDCObjectTypeSearchCriteria criteria_);
		IList<MCode> SearchCode(MDCObjectTypeSearchCriteria criteria_);
		IList<MDCObjectTypeInfo> SearchInfo(MDCObjectTypeSearchCriteria criteria_);
		/// <summary>
		/// Returns a single MCode rather than a list, unlike SearchCode with the same criteria.
		/// </summary>
		MCode SearchCommonIndexModel(MDCObjectTypeSearchCriteria criteria_);
		MDCObjectTypeInfo Load(MCode dcobjecttype_);
		MIndexModelInfo UpdateIndexModelBasedOnContext(MDCObjectTypeContextUpdateIndexModelData updateData_);
		IList<MCodeList> ComputeTypePaths(MCode tmpthisinstance);
		void Update(MCode tmpthisinstance, MDCObjectTypeData data_);
		void Desactivate(MCode tmpthisinstance);
		void Reactivate(MCode tmpthisinstance);
		void Delete(MCode tmpthisinstance);

		MDCObjectTypeBCTemplateBaseInfo AddBinaryContentTemplate(MCode tmpthisinstance, MDCObjectTypeBCTemplateCreateData template_);
		BinaryData DownloadBinaryContentTemplate(MCode tmpthisinstance, MCode templateCode_);
		/// <summary>
		/// Takes the same arguments as DownloadBinaryContentTemplate plus a destination file name,
		/// and returns nothing instead of BinaryData.
		/// </summary>
		void DownloadBinaryContentTemplateToFile(MCode tmpthisinstance, MCode templateCode_, MString destinationFile_);
		void RemoveBinaryContentTemplate(MCode tmpthisinstance, MCode templateCode_);

		MDCObjectTypeSigningCertificateBaseInfo AddSigningCertificate(MCode tmpthisinstance, MDCObjectTypeSigningCertificateCreateData certificate_);
		BinaryData DownloadSigningCertificate(MCode tmpthisinstance, MCode certificateCode_);
		void DownloadSigningCertificateToFile(MCode tmpthisinstance, MCode certificateCode_, MString destinationFile_);
		void RemoveSigningCertificate(MCode tmpthisinstance, MCode certificateCode_);
	}
}
