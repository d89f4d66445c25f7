/*
 * Forwards user account operations to static API.User calls, adding the Connection fixed at
 * construction as the last argument. Some calls need only that connection, some take criteria or
 * data, and the rest take a user MCode first followed by any extra arguments. Binary results come
 * either as BinaryData or written to a destination MString. Results and exceptions pass through
 * unchanged, and nothing is cached between calls.
 */
using System.Collections.Generic;
using TorroVan.LowLevel;
using TorroVan.Messages;
using TorroVan.Types;

namespace TorroVan.Services.Proprietary
{
	/// <summary>
	/// Adapter over the static User calls: each method passes its arguments on with the stored
	/// connection.
	/// </summary>
	internal class UserProprietaryService : IUserService
	{
		private Connection dcc;

		public UserProprietaryService(Connection dcc)
		{
			this.dcc = dcc;
		}

		/// <summary>
		/// Takes and returns MUserCreateData, the same type Create accepts, so its result can be
		/// passed straight to Create. Nothing here requires calling it first.
		/// </summary>
		public MUserCreateData PrepareCreate(MUserCreateData definition_)
		{
			return API.User.PrepareCreate(definition_, dcc);
		}

		public MCode Create(MUserCreateData user_)
		{
			return API.User.Create(user_, dcc);
		}

		public MInteger Count(MUserSearchCriteria criteria_)
		{
			return API.User.Count(criteria_, dcc);
		}

		public IList<MCode> SearchCode(MUserSearchCriteria criteria_)
		{
			return API.User.SearchCode(criteria_, dcc);
		}

		public IList<MUserShortInfo> SearchShortInfo(MUserSearchCriteria criteria_)
		{
			return API.User.SearchShortInfo(criteria_, dcc);
		}

		public IList<MUserInfo> SearchInfo(MUserSearchCriteria criteria_)
		{
			return API.User.SearchInfo(criteria_, dcc);
		}

		/// <summary>
		/// Returns the MBool from the static Test call as it is.
		/// </summary>
		public MBool Test(MCode user_)
		{
			return API.User.Test(user_, dcc);
		}

		public MUserInfo Load(MCode user_)
		{
			return API.User.Load(user_, dcc);
		}

		/// <summary>
		/// Takes no user code; only the connection is forwarded.
		/// </summary>
		public MUserInfo LoadCurrentUser()
		{
			return API.User.LoadCurrentUser(dcc);
		}

		public MUsersConfiguration LoadConfiguration()
		{
			return API.User.LoadConfiguration(dcc);
		}

		public void SaveConfiguration(MUsersConfiguration usersConfiguration_)
		{
			API.User.SaveConfiguration(usersConfiguration_, dcc);
		}

		public MIndexModelInfo UpdateIndexModelBasedOnContext(MUserContextUpdateIndexModelData data_)
		{
			return API.User.UpdateIndexModelBasedOnContext(data_, dcc);
		}

		/// <summary>
		/// Forwards only the connection and returns the resulting MCode unchanged.
		/// </summary>
		public MCode CallSearchOnlabelScript()
		{
			return API.User.CallSearchOnlabelScript(dcc);
		}

		public void Update(MCode tmpthisinstance, MUserUpdateData data_)
		{
			API.User.Update(tmpthisinstance, data_, dcc);
		}

		public void UpdateIndexCard(MCode tmpthisinstance, MIndexCard card_)
		{
			API.User.UpdateIndexCard(tmpthisinstance, card_, dcc);
		}

		public void UpdateLicenseType(MCode tmpthisinstance, MString licenseType_)
		{
			API.User.UpdateLicenseType(tmpthisinstance, licenseType_, dcc);
		}

		public void UpdatePhoto(MCode tmpthisinstance, MUserPhotoInfo photo_)
		{
			API.User.UpdatePhoto(tmpthisinstance, photo_, dcc);
		}

		/// <summary>
		/// The MPasswordChange object is forwarded as it is; this wrapper neither reads nor alters
		/// it.
		/// </summary>
		public void ChangePassword(MCode tmpthisinstance, MPasswordChange passwordChange_)
		{
			API.User.ChangePassword(tmpthisinstance, passwordChange_, dcc);
		}

		public void InvalidLicense(MCode tmpthisinstance)
		{
			API.User.InvalidLicense(tmpthisinstance, dcc);
		}

		public void Desactivate(MCode tmpthisinstance)
		{
			API.User.Desactivate(tmpthisinstance, dcc);
		}

		public void Reactivate(MCode tmpthisinstance)
		{
			API.User.Reactivate(tmpthisinstance, dcc);
		}

		public void Delete(MCode tmpthisinstance)
		{
			API.User.Delete(tmpthisinstance, dcc);
		}

		public void Unlock(MCode tmpthisinstance)
		{
			API.User.Unlock(tmpthisinstance, dcc);
		}

		/// <summary>
		/// Certificate calls take the user MCode first, then the certificate data or a certificate
		/// MCode. Both codes share the MCode type, so argument order matters and a swap would still
		/// compile.
		/// </summary>
		public MUserSigningCertificateBaseInfo AddSigningCertificate(MCode tmpthisinstance, MUserSigningCertificateCreateData certificate_)
		{
			return API.User.AddSigningCertificate(tmpthisinstance, certificate_, dcc);
		}

		public BinaryData DownloadSigningCertificate(MCode tmpthisinstance, MCode certificateCode_)
		{
			return API.User.DownloadSigningCertificate(tmpthisinstance, certificateCode_, dcc);
		}

		public void DownloadSigningCertificateToFile(MCode tmpthisinstance, MCode certificateCode_, MString destinationFile_)
		{
			API.User.DownloadSigningCertificateToFile(tmpthisinstance, certificateCode_, destinationFile_, dcc);
		}

		public void RemoveSigningCertificate(MCode tmpthisinstance, MCode certificateCode_)
		{
			API.User.RemoveSigningCertificate(tmpthisinstance, certificateCode_, dcc);
		}

		/// <summary>
		/// Returns BinaryData, while UpdatePhoto takes MUserPhotoInfo, so a loaded photo is not
		/// directly the input type for an update.
		/// </summary>
		public BinaryData LoadPhoto(MCode tmpthisinstance)
		{
			return API.User.LoadPhoto(tmpthisinstance, dcc);
		}

		/// <summary>
		/// The ToFile form forwards the destination MString after the user MCode and returns
		/// nothing.
		/// </summary>
		public void LoadPhotoToFile(MCode tmpthisinstance, MString destinationFile_)
		{
			API.User.LoadPhotoToFile(tmpthisinstance, destinationFile_, dcc);
		}
	}
}
