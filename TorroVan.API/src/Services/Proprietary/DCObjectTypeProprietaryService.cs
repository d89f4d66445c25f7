/*
 * Exposes the static API.DCObjectType calls through IDCObjectTypeService, adding the stored
 * connection after the caller's arguments. Besides create, search, update and status calls, it
 * forwards index model calls. It also handles two kinds of attachment on a type, binary content
 * templates and signing certificates. Each has an add call, a download to memory, a download to a
 * file and a remove call.
 */
using System.Collections.Generic;
using TorroVan.LowLevel;
using TorroVan.Messages;
using TorroVan.Types;

namespace TorroVan.Services.Proprietary
{
	/// <summary>
	/// Adapter over the static DCObjectType calls: each method passes its arguments on with the stored
	/// connection.
	/// </summary>
	internal class DCObjectTypeProprietaryService : IDCObjectTypeService
	{
		/// <summary>
		/// Fixed at construction for this instance, and every method forwards it.
		/// </summary>
		private Connection dcc;

		public DCObjectTypeProprietaryService(Connection dcc)
		{
			this.dcc = dcc;
		}

		public MCode Create(MDCObjectTypeCreateData data_)
		{
			return API.DCObjectType.Create(data_, dcc);
		}

		public MInteger Count(MDCObjectTypeSearchCriteria criteria_)
		{
			return API.DCObjectType.Count(criteria_, dcc);
		}

		/// <summary>
		/// SearchCode, SearchInfo and SearchCommonIndexModel all take the same criteria type, and
		/// the last of them returns a single MCode rather than a list.
		/// </summary>
		public IList<MCode> SearchCode(MDCObjectTypeSearchCriteria criteria_)
		{
			return API.DCObjectType.SearchCode(criteria_, dcc);
		}

		public IList<MDCObjectTypeInfo> SearchInfo(MDCObjectTypeSearchCriteria criteria_)
		{
			return API.DCObjectType.SearchInfo(criteria_, dcc);
		}

		public MCode SearchCommonIndexModel(MDCObjectTypeSearchCriteria criteria_)
		{
			return API.DCObjectType.SearchCommonIndexModel(criteria_, dcc);
		}

		public MDCObjectTypeInfo Load(MCode dcobjecttype_)
		{
			return API.DCObjectType.Load(dcobjecttype_, dcc);
		}

		/// <summary>
		/// Takes no type code of its own: only the context data is passed on, and the result is
		/// index model info.
		/// </summary>
		public MIndexModelInfo UpdateIndexModelBasedOnContext(MDCObjectTypeContextUpdateIndexModelData updateData_)
		{
			return API.DCObjectType.UpdateIndexModelBasedOnContext(updateData_, dcc);
		}

		/// <summary>
		/// Returns a list of MCodeList values for one tmpthisinstance code, exactly as the static
		/// call builds it.
		/// </summary>
		public IList<MCodeList> ComputeTypePaths(MCode tmpthisinstance)
		{
			return API.DCObjectType.ComputeTypePaths(tmpthisinstance, dcc);
		}

		public void Update(MCode tmpthisinstance, MDCObjectTypeData data_)
		{
			API.DCObjectType.Update(tmpthisinstance, data_, dcc);
		}

		public void Desactivate(MCode tmpthisinstance)
		{
			API.DCObjectType.Desactivate(tmpthisinstance, dcc);
		}

		public void Reactivate(MCode tmpthisinstance)
		{
			API.DCObjectType.Reactivate(tmpthisinstance, dcc);
		}

		public void Delete(MCode tmpthisinstance)
		{
			API.DCObjectType.Delete(tmpthisinstance, dcc);
		}

		/// <summary>
		/// The template calls take tmpthisinstance first. Add returns base info for the template,
		/// while download and remove identify the template by templateCode_.
		/// </summary>
		public MDCObjectTypeBCTemplateBaseInfo AddBinaryContentTemplate(MCode tmpthisinstance, MDCObjectTypeBCTemplateCreateData template_)
		{
			return API.DCObjectType.AddBinaryContentTemplate(tmpthisinstance, template_, dcc);
		}

		public BinaryData DownloadBinaryContentTemplate(MCode tmpthisinstance, MCode templateCode_)
		{
			return API.DCObjectType.DownloadBinaryContentTemplate(tmpthisinstance, templateCode_, dcc);
		}

		/// <summary>
		/// Writes to the path in destinationFile_ instead of returning BinaryData; the certificate
		/// calls below follow the same four-call layout.
		/// </summary>
		public void DownloadBinaryContentTemplateToFile(MCode tmpthisinstance, MCode templateCode_, MString destinationFile_)
		{
			API.DCObjectType.DownloadBinaryContentTemplateToFile(tmpthisinstance, templateCode_, destinationFile_, dcc);
		}

		public void RemoveBinaryContentTemplate(MCode tmpthisinstance, MCode templateCode_)
		{
			API.DCObjectType.RemoveBinaryContentTemplate(tmpthisinstance, templateCode_, dcc);
		}

		public MDCObjectTypeSigningCertificateBaseInfo AddSigningCertificate(MCode tmpthisinstance, MDCObjectTypeSigningCertificateCreateData certificate_)
		{
			return API.DCObjectType.AddSigningCertificate(tmpthisinstance, certificate_, dcc);
		}

		public BinaryData DownloadSigningCertificate(MCode tmpthisinstance, MCode certificateCode_)
		{
			return API.DCObjectType.DownloadSigningCertificate(tmpthisinstance, certificateCode_, dcc);
		}

		public void DownloadSigningCertificateToFile(MCode tmpthisinstance, MCode certificateCode_, MString destinationFile_)
		{
			API.DCObjectType.DownloadSigningCertificateToFile(tmpthisinstance, certificateCode_, destinationFile_, dcc);
		}

		public void RemoveSigningCertificate(MCode tmpthisinstance, MCode certificateCode_)
		{
			API.DCObjectType.RemoveSigningCertificate(tmpthisinstance, certificateCode_, dcc);
		}
	}
}
