/*
 * Wraps another IUserService and serves Load from a cache keyed by user code, held by each
 * instance. All other reads go straight to the inner service, including LoadCurrentUser, Test, the
 * configuration, photos and certificate downloads. Every call that changes one user runs on the
 * inner service first and then evicts that user's code. These cover data, index card, licence
 * type, photo, password, licence invalidation, activation state, deletion, unlock, and adding or
 * removing a signing certificate. PrepareCreate, Create and SaveConfiguration touch no cache
 * entry.
 */
using System;
using System.Collections.Generic;
using TorroVan.DataCache;
using TorroVan.Messages;
using TorroVan.Types;

namespace TorroVan.Services.Cache {
	/// <summary>
	/// Users are cached by code for Load; every change evicts the changed user.
	/// </summary>
	public class PresentationUserService : IUserService {
		private IUserService userService;
		/// <summary>
		/// Holds Load results only; the change methods below remove from it.
		/// </summary>
		private Cache<MCode, MUserInfo> cache;

		public PresentationUserService(IUserService userService) {
			this.userService = userService;
			this.cache = new Cache<MCode, MUserInfo>();
		}

		public MUserCreateData PrepareCreate(MUserCreateData definition_) {
			return userService.PrepareCreate(definition_);
		}

		public MCode Create(MUserCreateData user_) {
			return userService.Create(user_);
		}

		public MInteger Count(MUserSearchCriteria criteria_) {
			return userService.Count(criteria_);
		}

		public IList<MCode> SearchCode(MUserSearchCriteria criteria_) {
			return userService.SearchCode(criteria_);
		}

		public IList<MUserShortInfo> SearchShortInfo(MUserSearchCriteria criteria_) {
			return userService.SearchShortInfo(criteria_);
		}

		public IList<MUserInfo> SearchInfo(MUserSearchCriteria criteria_) {
			return userService.SearchInfo(criteria_);
		}

		public MBool Test(MCode user_) {
			return userService.Test(user_);
		}

		/// <summary>
		/// A hit returns the cached user without a call. On a miss the inner result is stored, so a
		/// second Load of the same code costs no call until a change evicts it.
		/// </summary>
		public MUserInfo Load(MCode user_) {
			MUserInfo result = cache.Get(user_);
			if (result != null) {
				return result;
			}
			result = userService.Load(user_);
			cache.Put(user_, result);
			return result;
		}

		/// <summary>
		/// The current user is not looked up by code here, so this call never reads or fills the
		/// per-code cache.
		/// </summary>
		public MUserInfo LoadCurrentUser() {
			return userService.LoadCurrentUser();
		}

		public MUsersConfiguration LoadConfiguration() {
			return userService.LoadConfiguration();
		}

		/// <summary>
		/// Saving the configuration evicts nothing, since the cache holds single users keyed by
		/// code.
		/// </summary>
		public void SaveConfiguration(MUsersConfiguration usersConfiguration_) {
			userService.SaveConfiguration(usersConfiguration_);
		}

		public MIndexModelInfo UpdateIndexModelBasedOnContext(MUserContextUpdateIndexModelData data_) {
			return userService.UpdateIndexModelBasedOnContext(data_);
		}

		public MCode CallSearchOnlabelScript() {
			return userService.CallSearchOnlabelScript();
		}

		/// <summary>
		/// Remove runs only after the inner call returns, so a change that throws keeps the
		/// previous entry.
		/// </summary>
		public void Update(MCode tmpthisinstance, MUserUpdateData data_) {
			userService.Update(tmpthisinstance, data_);
			cache.Remove(tmpthisinstance);
		}

		public void UpdateIndexCard(MCode tmpthisinstance, MIndexCard card_) {
			userService.UpdateIndexCard(tmpthisinstance, card_);
			cache.Remove(tmpthisinstance);
		}

		public void UpdateLicenseType(MCode tmpthisinstance, MString licenseType_) {
			userService.UpdateLicenseType(tmpthisinstance, licenseType_);
			cache.Remove(tmpthisinstance);
		}

		public void UpdatePhoto(MCode tmpthisinstance, MUserPhotoInfo photo_) {
			userService.UpdatePhoto(tmpthisinstance, photo_);
			cache.Remove(tmpthisinstance);
		}

		/// <summary>
		/// A password change evicts the user like any other change to that user.
		/// </summary>
		public void ChangePassword(MCode tmpthisinstance, MPasswordChange passwordChange_) {
			userService.ChangePassword(tmpthisinstance, passwordChange_);
			cache.Remove(tmpthisinstance);
		}

		public void InvalidLicense(MCode tmpthisinstance) {
			userService.InvalidLicense(tmpthisinstance);
			cache.Remove(tmpthisinstance);
		}

		public void Desactivate(MCode tmpthisinstance) {
			userService.Desactivate(tmpthisinstance);
			cache.Remove(tmpthisinstance);
		}

		public void Reactivate(MCode tmpthisinstance) {
			userService.Reactivate(tmpthisinstance);
			cache.Remove(tmpthisinstance);
		}

		public void Delete(MCode tmpthisinstance) {
			userService.Delete(tmpthisinstance);
			cache.Remove(tmpthisinstance);
		}

		public void Unlock(MCode tmpthisinstance) {
			userService.Unlock(tmpthisinstance);
			cache.Remove(tmpthisinstance);
		}

		/// <summary>
		/// The result is captured before eviction and returned unchanged.
		/// </summary>
		public MUserSigningCertificateBaseInfo AddSigningCertificate(MCode tmpthisinstance, MUserSigningCertificateCreateData certificate_) {
			MUserSigningCertificateBaseInfo result = userService.AddSigningCertificate(tmpthisinstance, certificate_);
			cache.Remove(tmpthisinstance);
			return result;
		}

		public BinaryData DownloadSigningCertificate(MCode tmpthisinstance, MCode certificateCode_) {
			return userService.DownloadSigningCertificate(tmpthisinstance, certificateCode_);
		}

		public void DownloadSigningCertificateToFile(MCode tmpthisinstance, MCode certificateCode_, MString destinationFile_) {
			userService.DownloadSigningCertificateToFile(tmpthisinstance, certificateCode_, destinationFile_);
		}

		public void RemoveSigningCertificate(MCode tmpthisinstance, MCode certificateCode_) {
			userService.RemoveSigningCertificate(tmpthisinstance, certificateCode_);
			cache.Remove(tmpthisinstance);
		}

		/// <summary>
		/// Photo loads bypass the cache, even though UpdatePhoto evicts the user.
		/// </summary>
		public BinaryData LoadPhoto(MCode tmpthisinstance) {
			return userService.LoadPhoto(tmpthisinstance);
		}

		public void LoadPhotoToFile(MCode tmpthisinstance, MString destinationFile_) {
			userService.LoadPhotoToFile(tmpthisinstance, destinationFile_);
		}
	}
}
