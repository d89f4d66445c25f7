/*
 * Wraps another IDCObjectTypeService and answers Load from a cache keyed by code, held by each
 * instance; every other call passes straight through. Each change to a type first runs on the
 * inner service and then evicts that code, so the next Load fetches the type again. Such changes
 * are update, deactivation, reactivation and deletion, and adding or removing a template or
 * certificate. Create, counts, searches, ComputeTypePaths and downloads never read or write the
 * cache.
 */
using System;
using System.Collections.Generic;
using TorroVan.DataCache;
using TorroVan.Messages;
using TorroVan.Types;

namespace TorroVan.Services.Cache {
	/// <summary>
	/// Object types are cached by code for Load; every change evicts the changed type.
	/// </summary>
	public class PresentationDCObjectTypeService : IDCObjectTypeService {
		/// <summary>
		/// The inner service that does the real work; every call ends up here.
		/// </summary>
		private IDCObjectTypeService dCObjectTypeService;
		/// <summary>
		/// Holds Load results: only Load fills it, and only the change methods remove from it.
		/// </summary>
		private Cache<MCode, MDCObjectTypeInfo> cache;

		public PresentationDCObjectTypeService(IDCObjectTypeService dCObjectTypeService) {
			this.dCObjectTypeService = dCObjectTypeService;
			this.cache = new Cache<MCode, MDCObjectTypeInfo>();
		}

		/// <summary>
		/// A new type has no cache entry yet, so Create needs no eviction.
		/// </summary>
		public MCode Create(MDCObjectTypeCreateData data_) {
			return dCObjectTypeService.Create(data_);
		}

		public MInteger Count(MDCObjectTypeSearchCriteria criteria_) {
			return dCObjectTypeService.Count(criteria_);
		}

		public IList<MCode> SearchCode(MDCObjectTypeSearchCriteria criteria_) {
			return dCObjectTypeService.SearchCode(criteria_);
		}

		public IList<MDCObjectTypeInfo> SearchInfo(MDCObjectTypeSearchCriteria criteria_) {
			return dCObjectTypeService.SearchInfo(criteria_);
		}

		public MCode SearchCommonIndexModel(MDCObjectTypeSearchCriteria criteria_) {
			return dCObjectTypeService.SearchCommonIndexModel(criteria_);
		}

		/// <summary>
		/// A null from the cache counts as a miss, so if the inner service returns null for a code,
		/// every later Load of that code asks it again.
		/// </summary>
		public MDCObjectTypeInfo Load(MCode dcobjecttype_) {
			MDCObjectTypeInfo result = cache.Get(dcobjecttype_);
			if (result != null) {
				return result;
			}
			// This line is reached only on a miss. For example, Load(A) called twice with no
			// change in between calls the inner service once.
			result = dCObjectTypeService.Load(dcobjecttype_);
			cache.Put(dcobjecttype_, result);
			return result;
		}

		public MIndexModelInfo UpdateIndexModelBasedOnContext(MDCObjectTypeContextUpdateIndexModelData updateData_) {
			return dCObjectTypeService.UpdateIndexModelBasedOnContext(updateData_);
		}

		/// <summary>
		/// Not cached, even though the call concerns a single type.
		/// </summary>
		public IList<MCodeList> ComputeTypePaths(MCode tmpthisinstance) {
			return dCObjectTypeService.ComputeTypePaths(tmpthisinstance);
		}

		/// <summary>
		/// Eviction comes after the inner call, so if that call throws, the cached entry stays as
		/// it was.
		/// </summary>
		public void Update(MCode tmpthisinstance, MDCObjectTypeData data_) {
			dCObjectTypeService.Update(tmpthisinstance, data_);
			cache.Remove(tmpthisinstance);
		}

		public void Desactivate(MCode tmpthisinstance) {
			dCObjectTypeService.Desactivate(tmpthisinstance);
			cache.Remove(tmpthisinstance);
		}

		public void Reactivate(MCode tmpthisinstance) {
			dCObjectTypeService.Reactivate(tmpthisinstance);
			cache.Remove(tmpthisinstance);
		}

		public void Delete(MCode tmpthisinstance) {
			dCObjectTypeService.Delete(tmpthisinstance);
			cache.Remove(tmpthisinstance);
		}

		/// <summary>
		/// The result is kept before eviction and returned after it, so the caller gets the inner
		/// service's answer unchanged.
		/// </summary>
		public MDCObjectTypeBCTemplateBaseInfo AddBinaryContentTemplate(MCode tmpthisinstance, MDCObjectTypeBCTemplateCreateData template_) {
			MDCObjectTypeBCTemplateBaseInfo result = dCObjectTypeService.AddBinaryContentTemplate(tmpthisinstance, template_);
			cache.Remove(tmpthisinstance);
			return result;
		}

		/// <summary>
		/// Downloads only read, so they leave the cache alone.
		/// </summary>
		public BinaryData DownloadBinaryContentTemplate(MCode tmpthisinstance, MCode templateCode_) {
			return dCObjectTypeService.DownloadBinaryContentTemplate(tmpthisinstance, templateCode_);
		}

		public void DownloadBinaryContentTemplateToFile(MCode tmpthisinstance, MCode templateCode_, MString destinationFile_) {
			dCObjectTypeService.DownloadBinaryContentTemplateToFile(tmpthisinstance, templateCode_, destinationFile_);
		}

		public void RemoveBinaryContentTemplate(MCode tmpthisinstance, MCode templateCode_) {
			dCObjectTypeService.RemoveBinaryContentTemplate(tmpthisinstance, templateCode_);
			cache.Remove(tmpthisinstance);
		}

		public MDCObjectTypeSigningCertificateBaseInfo AddSigningCertificate(MCode tmpthisinstance, MDCObjectTypeSigningCertificateCreateData certificate_) {
			MDCObjectTypeSigningCertificateBaseInfo result = dCObjectTypeService.AddSigningCertificate(tmpthisinstance, certificate_);
			cache.Remove(tmpthisinstance);
			return result;
		}

		public BinaryData DownloadSigningCertificate(MCode tmpthisinstance, MCode certificateCode_) {
			return dCObjectTypeService.DownloadSigningCertificate(tmpthisinstance, certificateCode_);
		}

		public void DownloadSigningCertificateToFile(MCode tmpthisinstance, MCode certificateCode_, MString destinationFile_) {
			dCObjectTypeService.DownloadSigningCertificateToFile(tmpthisinstance, certificateCode_, destinationFile_);
		}

		public void RemoveSigningCertificate(MCode tmpthisinstance, MCode certificateCode_) {
			dCObjectTypeService.RemoveSigningCertificate(tmpthisinstance, certificateCode_);
			cache.Remove(tmpthisinstance);
		}
	}
}
