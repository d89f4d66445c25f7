using System;
using System.IO;
using System.Collections.Generic;

using TorroVan.Types;
using TorroVan.Messages;

namespace TorroVan.Services.API
{
    /// <summary>
	/// Administration of the users
	/// CAREFUL TO THE EMAILS GIVEN, THEY ARE STORED LÒWERCASE
    /// </summary>
    public class User {

        /// <summary>
        /// Private constructor: the class is only a set of static calls.
        /// </summary>
        private User() { }
        

        /// <summary>
        /// Preparation method for user creation: the return MUserCreateData contains a preset SigningCertificateResetCode
        /// used to create a signing certificate within the user creation scope
        /// (compatible with OS lacking the SHA256 signing algorithms for certificate generation).
        /// Using PrepareCreate and Create with a SigningCertificate in MUserCreateData allows creating a user with a
        /// work SigningCertificate that the user's OS can understand.
        /// </summary>
        /// <param name="definition_">Mutable message: definition of the user to prepare for creation (field used for creation, see doc of the MUserCreateData type)</param>
        /// <param name="connection_">Connection (see Connection.Connect)</param>
        /// <returns>MUserCreateData with the SigningCertificateResetCode set and the rest unchanged</returns>
        /// <remarks>Required collection: c.</remarks>
        public static MUserCreateData PrepareCreate(MUserCreateData definition_, LowLevel.Connection connection_)
        {
            // Sent as multipart, not JSON. The reply is the same create data with
            // SigningCertificateResetCode filled in, and it is meant to be passed on to Create.
            return connection_.SendPostMultipart<MUserCreateData>("/database/code({database})/user/prepareCreate", new string[] { }, new TorroVan.LowLevel.IMessage[] { }, definition_);
        }

        /// <summary>
        /// Create user
        /// </summary>
        /// <param name="user_">Mutable message: definition of the user to create (field used for creation, see doc of the MUserCreateData type)</param>
        /// <param name="connection_">Connection (see Connection.Connect)</param>
        /// <returns>Message (code): code of the newly created user</returns>
        /// <remarks>Required collection: c.</remarks>
        public static MCode Create(MUserCreateData user_, LowLevel.Connection connection_)
        {
            // The code returned here is the {user} path value used by every per-user call below.
            return connection_.SendPost<MCode>("/database/code({database})/user", new string[] { }, new TorroVan.LowLevel.IMessage[] { }, user_);
        }

        /// <summary>
        /// Count users
        /// </summary>
        /// <param name="criteria_">Mutable message: search criteria</param>
        /// <param name="connection_">Connection (see Connection.Connect)</param>
        /// <returns>Message (user count): count</returns>
        /// <remarks>Required collection: c.</remarks>
        public static MInteger Count(MUserSearchCriteria criteria_, LowLevel.Connection connection_)
        {
            // All four user searches share this URL, and the "format" value picks the reply:
            // "count", "code", "shortinfo" or "info". The query names and messages pair by
            // position.
            return connection_.SendGet<MInteger>("/database/code({database})/user", new string[] { }, new TorroVan.LowLevel.IMessage[] { }, new string[] { "format", "criteria" }, new TorroVan.LowLevel.IMessage[] { new MCode("count"), criteria_ });
        }
        /// <summary>
        /// Search users : code only
        /// </summary>
        /// <param name="criteria_">Mutable message: search criteria</param>
        /// <param name="connection_">Connection (see Connection.Connect)</param>
        /// <returns>Message (collection of user code): code</returns>
        /// <remarks>Required collection: c.</remarks>
        public static IList<MCode> SearchCode(MUserSearchCriteria criteria_, LowLevel.Connection connection_)
        {
            // "format"="code" returns a list of codes only, the lightest form of the search.
            return connection_.SendGet<IList<MCode>>("/database/code({database})/user", new string[] { }, new TorroVan.LowLevel.IMessage[] { }, new string[] { "format", "criteria" }, new TorroVan.LowLevel.IMessage[] { new MCode("code"), criteria_ });
        }
        /// <summary>
        /// Search users : basic info
        /// </summary>
        /// <param name="criteria_">Mutable message: search criteria</param>
        /// <param name="connection_">Connection (see Connection.Connect)</param>
        /// <returns>Message (user shortinfo): shortinfo</returns>
        /// <remarks>Required collection: c.</remarks>
        public static IList<MUserShortInfo> SearchShortInfo(MUserSearchCriteria criteria_, LowLevel.Connection connection_)
        {
            // "format"="shortinfo" returns the basic info per user.
            return connection_.SendGet<IList<MUserShortInfo>>("/database/code({database})/user", new string[] { }, new TorroVan.LowLevel.IMessage[] { }, new string[] { "format", "criteria" }, new TorroVan.LowLevel.IMessage[] { new MCode("shortinfo"), criteria_ });
        }

        /// <summary>
        /// Search users : detail info
        /// </summary>
        /// <param name="criteria_">Mutable message: search criteria</param>
        /// <param name="connection_">Connection (see Connection.Connect)</param>
        /// <returns>Message (collection of user detail info): info</returns>
        /// <remarks>Required collection: c.</remarks>
        public static IList<MUserInfo> SearchInfo(MUserSearchCriteria criteria_, LowLevel.Connection connection_)
        {
            // "format"="info" returns the full detail per user, the heaviest form of the search.
            return connection_.SendGet<IList<MUserInfo>>("/database/code({database})/user", new string[] { }, new TorroVan.LowLevel.IMessage[] { }, new string[] { "format", "criteria" }, new TorroVan.LowLevel.IMessage[] { new MCode("info"), criteria_ });
        }

        /// <summary>
        /// Test user
        /// </summary>
        /// <param name="user_">Message (code): code of the user to test</param>
        /// <param name="connection_">Connection (see Connection.Connect)</param>
        /// <returns>Message (bool): tells whethen the required functions can be selected (= the profile of the user doesn't contain any error)</returns>
        /// <remarks>Required collection: c.</remarks>
        public static MBool Test(MCode user_, LowLevel.Connection connection_)
        {
            // Sent as a POST with no body, even though it only returns a boolean.
            return connection_.SendPost<MBool>("/database/code({database})/user/code({user})/test", new string[] { "user" }, new TorroVan.LowLevel.IMessage[] { user_ }, null);
        }

        /// <summary>
        /// Load user
        /// </summary>
        /// <param name="user_">Message (code): code of the user to load</param>
        /// <param name="connection_">Connection (see Connection.Connect)</param>
        /// <returns>Message (user detail info): info</returns>
        /// <remarks>Required collection: c.</remarks>
        public static MUserInfo Load(MCode user_, LowLevel.Connection connection_)
        {
            // The user code fills the {user} placeholder, and no query parameters are sent.
            return connection_.SendGet<MUserInfo>("/database/code({database})/user/code({user})", new string[] { "user" }, new TorroVan.LowLevel.IMessage[] { user_ }, new string[] { }, new TorroVan.LowLevel.IMessage[] { });
        }

        /// <summary>
        /// Load the info of the current user
        /// </summary>
        /// <param name="connection_">Connection (see Connection.Connect)</param>
        /// <returns>Mutable message: info on the current user</returns>
        /// <remarks>Required collection: N/A.</remarks>
        public static MUserInfo LoadCurrentUser(TorroVan.LowLevel.Connection connection_)
        {
            // Needs no user code: the server resolves "current" from the connection's session.
            return connection_.SendGet<MUserInfo>("/database/code({database})/user/current", new string[] { }, new TorroVan.LowLevel.IMessage[] { }, new string[] { }, new TorroVan.LowLevel.IMessage[] { });
        }

        /// <summary>
        /// Load the configuration relative to the user environment
        /// </summary>
        /// <param name="connection_">Connection (see Connection.Connect)</param>
        /// <returns>Mutable message: user configuration</returns>
        /// <remarks>Required collection: N/A.</remarks>
        public static MUsersConfiguration LoadConfiguration(TorroVan.LowLevel.Connection connection_)
        {
            // Reads the same resource that SaveConfiguration writes.
            return connection_.SendGet<MUsersConfiguration>("/database/code({database})/user/configuration", new string[] { }, new TorroVan.LowLevel.IMessage[] { }, new string[] { }, new TorroVan.LowLevel.IMessage[] { });
        }

        /// <summary>
        /// Save the configuration relative to the user environment
        /// </summary>
        /// <param name="usersConfiguration_">Message: the new user configuration</param>
        /// <param name="connection_">Connection (see Connection.Connect)</param>
        /// <remarks>Required collection: N/A.</remarks>
        public static void SaveConfiguration(MUsersConfiguration usersConfiguration_, TorroVan.LowLevel.Connection connection_)
        {
            // A PUT, so the whole configuration message replaces what is stored. Load it first and
            // change it, rather than sending a partial message.
            connection_.SendPut<object>("/database/code({database})/user/configuration", new string[] { }, new TorroVan.LowLevel.IMessage[] { }, usersConfiguration_);
        }

        /// <summary>
        /// Update the index model of the current user based on the context within which the user performs is request.
        /// NOTE: This call is expensive and should be called only when the context changes or to initialize the context for the user.
        /// </summary>
        /// <param name="data_">Mutable message: data to update with the context and an optional target index model code</param>
        /// <param name="connection_">Connection (see Connection.Connect)</param>
        /// <returns>Mutable message: information about the user index model, as computed for the user based on the context</returns>
        /// <remarks>Required collection: N/A.</remarks>
        public static MIndexModelInfo UpdateIndexModelBasedOnContext(MUserContextUpdateIndexModelData data_, TorroVan.LowLevel.Connection connection_)
        {
            // Multipart POST. The header note says the call is expensive, so avoid calling it on
            // every request.
            return connection_.SendPostMultipart<MIndexModelInfo>("/database/code({database})/user/updateIndexModelBasedOnContext", new string[] { }, new TorroVan.LowLevel.IMessage[] { }, data_);
        }

        ///<summary>
        /// To get the code of the search on label script.
        /// This script is used to manage the generation of a basic search when "accessing" an object (keyboard search, favorite search).
        ///</summary>
        ///<param name="connection_">Connection (see Connection.Connect)</param>
        ///<returns>Message MCode containing the code of the search on label script</returns>
        /// <remarks>Required collection: N/A.</remarks>
        public static MCode CallSearchOnlabelScript(TorroVan.LowLevel.Connection connection_) {
            // A POST with no body. The reply holds a script code, not a search result.
            return connection_.SendPost<MCode>("/database/code({database})/user/callsearchonlabelscript", new string[] { }, new TorroVan.LowLevel.IMessage[] { }, null);
        }

        /// <summary>
        /// Update user
        /// CAREFUL TO THE EMAILS GIVEN, THEY ARE STORED LÒWERCASE
        /// </summary>
        /// <param name="user_">Message (code): code of the user to update</param>
        /// <param name="data_">Mutable message: data to update (fields used for updating, see doc of the MUserUpdateData type)</param>
        /// <param name="connection_">Connection (see Connection.Connect)</param>
        /// <remarks>Required collection: c.</remarks>
        public static void Update(MCode user_, MUserUpdateData data_, LowLevel.Connection connection_)
        {
            // Partial update via POST, where PUTs below replace a value. Emails in the data are
            // stored lowercase, so compare them that way afterwards.
            connection_.SendPost<object>("/database/code({database})/user/code({user})", new string[] { "user" }, new TorroVan.LowLevel.IMessage[] { user_ }, data_);
        }

        /// <summary>
        /// Update the index card of the user
        /// </summary>
        /// <param name="user_">Message (code): code of the user to update</param>
        /// <param name="card_">Mutable message card_: data to update (fields used for updating, see doc of the MIndexCard type)</param>
        /// <param name="connection_">Connection (see Connection.Connect)</param>
        /// <remarks>Required collection: c.</remarks>
        public static void UpdateIndexCard(MCode user_, MIndexCard card_, TorroVan.LowLevel.Connection connection_)
        {
            // The index card goes in the body, and the user code goes only in the path.
            connection_.SendPost<object>("/database/code({database})/user/code({user})/indexcard", new string[] { "user" }, new TorroVan.LowLevel.IMessage[] { user_ }, card_);
        }

        /// <summary>
        /// Update license kind of user
        /// The database server must support the universal feature
        /// </summary>
        /// <param name="user_">Message (code): code of the user to manage</param>
        /// <param name="licenseType_">Message (string): the new license type of the user</param>
        /// <param name="connection_">Connection (see Connection.Connect)</param>
        /// <remarks>Required collection: c.</remarks>
        public static void UpdateLicenseType(MCode user_, MString licenseType_, TorroVan.LowLevel.Connection connection_)
        {
            // Note the path spelling "licencetype", with a c, which differs from the method name.
            // It must match the server route as written.
            connection_.SendPut<object>("/database/code({database})/user/code({user})/licencetype", new string[] { "user" }, new TorroVan.LowLevel.IMessage[] { user_ }, licenseType_);
        }

        /// <summary>
        /// Update user photo
        /// </summary>
        /// <param name="user_">Message (code): code of the user to update</param>
        /// <param name="photo_">Mutable message: data to update (fields used for updating, see doc of the MUserPhotoInfo type)</param>
        /// <param name="connection_">Connection (see Connection.Connect)</param>
        /// <remarks>Required collection: c.</remarks>
        public static void UpdatePhoto(MCode user_, MUserPhotoInfo photo_, TorroVan.LowLevel.Connection connection_)
        {
            // Multipart, because the photo message carries binary content.
            connection_.SendPostMultipart<object>("/database/code({database})/user/code({user})/photo", new string[] { "user" }, new TorroVan.LowLevel.IMessage[] { user_ }, photo_);
        }

        /// <summary>
        /// Change current password
        /// </summary>
        /// <param name="user_">Message (code): code of the user to update</param>
        /// <param name="passwordChange_">Mutable message: data to update (informations needed for patching the password, username is the username of the user to update, passwordToPatch is the new password to update, currentPassword is the current password of the user)</param>
        /// <param name="connection_">Connection (see Connection.Connect)</param>
        /// <remarks>Required collection: c.</remarks>
        public static void ChangePassword(MCode user_, MPasswordChange passwordChange_, TorroVan.LowLevel.Connection connection_)
        {
            // The password body goes out as a POST on the user's password sub-resource.
            connection_.SendPost<object>("/database/code({database})/user/code({user})/password", new string[] { "user" }, new TorroVan.LowLevel.IMessage[] { user_ }, passwordChange_);
        }

        /// <summary>
        /// Set the has-invalid-licence flag on the user
        /// </summary>
        /// <param name="user_">Message (code): code of the user to manage</param>
        /// <param name="connection_">Connection (see Connection.Connect)</param>
        /// <remarks>Required collection: c.</remarks>
        public static void InvalidLicense(MCode user_, TorroVan.LowLevel.Connection connection_)
        {
            // A POST with no body: the flag is set by the path alone.
            connection_.SendPost<object>("/database/code({database})/user/code({user})/invalidlicense", new string[] { "user" }, new TorroVan.LowLevel.IMessage[] { user_ }, null);
        }

        /// <summary>
        ///Desactivate user
        /// Before desactivating, checks if the user doesn't own some records or some moves
        /// If some user's records remain: automatic gift depending on global parameter
        /// If some user's moves remain: automatic close of these moves
        /// If some buckets remain: operation is refused
        /// </summary>
        /// <param name="user_">Message (code): code of the user to manage</param>
        /// <param name="connection_">Connection (see Connection.Connect)</param>
        /// <remarks>Required collection: c.</remarks>
        public static void Desactivate(MCode user_, TorroVan.LowLevel.Connection connection_)
        {
            // The server may refuse the call, for example when buckets remain, and that failure
            // surfaces from SendPost.
            connection_.SendPost<object>("/database/code({database})/user/code({user})/desactivate", new string[] { "user" }, new TorroVan.LowLevel.IMessage[] { user_ }, null);
        }

        /// <summary>
        /// Reactivate user
        /// </summary>
        /// <param name="user_">Message (code): code of the user to manage</param>
        /// <param name="connection_">Connection (see Connection.Connect)</param>
        /// <remarks>Required collection: c.</remarks>
        public static void Reactivate(MCode user_, TorroVan.LowLevel.Connection connection_)
        {
            // A POST with no body, mirroring Desactivate.
            connection_.SendPost<object>("/database/code({database})/user/code({user})/reactivate", new string[] { "user" }, new TorroVan.LowLevel.IMessage[] { user_ }, null);
        }
        /// <summary>
        /// Delete user
        /// </summary>
        /// <param name="user_">Message (code): code of the user to delete</param>
        /// <param name="connection_">Connection (see Connection.Connect)</param>
        /// <remarks>Required collection: c.</remarks>
        public static void Delete(MCode user_, TorroVan.LowLevel.Connection connection_)
        {
            // An HTTP DELETE with no body.
            connection_.SendDelete<object>("/database/code({database})/user/code({user})", new string[] { "user" }, new TorroVan.LowLevel.IMessage[] { user_ });
        }

        /// <summary>
        ///Unlock user flat file
        /// </summary>
        /// <param name="user_">Message (code): code of the user to unlock</param>
        /// <param name="connection_">Connection (see Connection.Connect)</param>
        public static void Unlock(MCode user_, TorroVan.LowLevel.Connection connection_)
        {
            // A POST with no body on the unlock sub-resource.
            connection_.SendPost<object>("/database/code({database})/user/code({user})/unlock", new string[] { "user" }, new TorroVan.LowLevel.IMessage[] { user_ }, null);
        }

        /// <summary>
        /// Manages signing certificate:
        /// - Add signing certificate to user (returns information about the newly generated signing certificate)
        /// - Download signing certificate (content of the file)
        /// - Download signing certificate to file
        /// - Remove one signing certificate for current user</summary>
        /// <param name="user_">Message (code): code of the user to manage</param>
        /// <param name="certificate_">Message: message containing the signing certificate to add</param>
        /// <param name="connection_">Connection (see Connection.Connect)</param>
        /// <returns>Mutable message: information about the newly generated signing certificate</returns>
        /// <remarks>Required collection: c.</remarks>
        public static MUserSigningCertificateBaseInfo AddSigningCertificate(MCode user_, MUserSigningCertificateCreateData certificate_, TorroVan.LowLevel.Connection connection_)
        {
            // Multipart POST. The reply describes the generated certificate, and its code is what
            // the download and remove calls take as certificateCode.
            return connection_.SendPostMultipart<MUserSigningCertificateBaseInfo>("/database/code({database})/user/code({user})/certificate", new string[] { "user" }, new TorroVan.LowLevel.IMessage[] { user_ }, certificate_);
        }

        /// <remarks>Required collection: c.</remarks>
        public static BinaryData DownloadSigningCertificate(MCode user_, MCode certificateCode_, TorroVan.LowLevel.Connection connection_)
        {
            // Two placeholders, {user} and {certificateCode}, filled in that order. The returned
            // BinaryData must be disposed by the caller.
            return connection_.SendGet<BinaryData>("/database/code({database})/user/code({user})/certificate/code({certificateCode})/file", new string[] { "user", "certificateCode" }, new TorroVan.LowLevel.IMessage[] { user_, certificateCode_ }, new string[] { }, new TorroVan.LowLevel.IMessage[] { });
        }
        /// <remarks>Required collection: c.</remarks>
        public static void DownloadSigningCertificateToFile(MCode user_, MCode certificateCode_, MString destinationFile_, TorroVan.LowLevel.Connection connection_)
        {
            // Checked before any network call, so a blank path never costs a download.
            if (destinationFile_ == null || string.IsNullOrWhiteSpace(destinationFile_.Value))
                throw new ArgumentException("Destination file name is null or empty", "destinationFile_");

            // The using block disposes the downloaded data even if creating the directory or
            // writing the file throws.
            using (BinaryData data = DownloadSigningCertificate(user_, certificateCode_, connection_))
            {
                // For a bare file name, GetDirectoryName returns an empty string, so nothing is
                // created and the file lands relative to the working directory.
                string directory = System.IO.Path.GetDirectoryName(destinationFile_.Value);
                // Missing parent directories are created so the write below does not fail on a
                // fresh path.
                if (!string.IsNullOrEmpty(directory) && !System.IO.Directory.Exists(directory))
                    System.IO.Directory.CreateDirectory(directory);
                // Writes the content to the destination path.
                data.CopyToUnmanagedFile(destinationFile_.Value);
            }
        }
        /// <remarks>Required collection: c.</remarks>
        public static void RemoveSigningCertificate(MCode user_, MCode certificateCode_, TorroVan.LowLevel.Connection connection_)
        {
            // Removes one certificate, identified by both codes in the path.
            connection_.SendDelete<object>("/database/code({database})/user/code({user})/certificate/code({certificateCode})", new string[] { "user", "certificateCode" }, new TorroVan.LowLevel.IMessage[] { user_, certificateCode_ });
        }

        /// <summary>
        /// Load user photo
        /// </summary>
        /// <param name="user_">Message (code): code of the user for whom to load the photo</param>
        /// <param name="connection_">Connection (see Connection.Connect)</param>
        /// <returns>Immutable message: binary data containing the image</returns>
        /// <remarks>Required collection: c.</remarks>
        public static BinaryData LoadPhoto(MCode user_, TorroVan.LowLevel.Connection connection_)
        {
            // The caller owns the returned BinaryData and must dispose it.
            return connection_.SendGet<BinaryData>("/database/code({database})/user/code({user})/loadPhoto", new string[] { "user" }, new TorroVan.LowLevel.IMessage[] { user_ }, new string[] { }, new TorroVan.LowLevel.IMessage[] { });
        }
        /// <summary>
        /// Save user photo to File
        /// </summary>
        /// <param name="user_">Message (code): code of the user for whom to load the photo</param>
        /// <param name="destinationFile_">Message: destination file name</param>
        /// <param name="connection_">Connection (see Connection.Connect)</param>
        /// <remarks>Required collection: c.</remarks>
        public static void LoadPhotoToFile(MCode user_, MString destinationFile_, TorroVan.LowLevel.Connection connection_)
        {
            // Same guard as the certificate download: the name is rejected before the photo is
            // fetched.
            if (destinationFile_ == null || string.IsNullOrWhiteSpace(destinationFile_.Value))
                throw new ArgumentException("Destination file name is null or empty", "destinationFile_");

            // Disposal of the photo data is guaranteed by the using block.
            using (BinaryData data = LoadPhoto(user_, connection_))
            {
                // An empty directory part means the bare file name is written relative to the
                // working directory.
                string directory = System.IO.Path.GetDirectoryName(destinationFile_.Value);
                // Creates the parent folder only when one is named and missing.
                if (!string.IsNullOrEmpty(directory) && !System.IO.Directory.Exists(directory))
                    System.IO.Directory.CreateDirectory(directory);
                // Writes the image bytes to the destination.
                data.CopyToUnmanagedFile(destinationFile_.Value);
            }
        }
    }
}
