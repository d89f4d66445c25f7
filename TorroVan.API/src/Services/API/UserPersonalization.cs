using System.Collections.Generic;

using TorroVan.Types;
using TorroVan.Messages;

namespace TorroVan.Services.API
{
    /// <summary>API dedicated to user personalization</summary>
    public class UserPersonalization {

        /// <summary>
        /// Private constructor: only static members are exposed.
        /// </summary>
        private UserPersonalization() {}


        /// <summary>
        /// Create a user personalization key
        /// </summary>
        /// <param name="personalizationKey_">MUserPersonalizationKeyCreateData of the key to create</param>
        /// <param name="connection_">Connection (see Connection.Connect)</param>
        /// <returns>Message containing the code of the created personalization key</returns>
        public static MCode Create(MUserPersonalizationKeyCreateData personalizationKey_, TorroVan.LowLevel.Connection connection_)
        {
            // Unlike the other services, creation posts to an explicit "/create" suffix, not to
            // the collection URL.
            return connection_.SendPost<MCode>("/database/code({database})/userpersonalization/create", new string[] {  }, new TorroVan.LowLevel.IMessage[] {  }, personalizationKey_);
        }

        /// <summary>
        /// Search the user personalization entries matching the provided search criteria (by key and system)
        /// </summary>
        /// <param name="criteria_">Search criteria</param>
        /// <param name="connection_">Connection (see Connection.Connect)</param>
        /// <returns>User personalization entries matching the criteria</returns>
        public static IList<MUserPersonalizationKeyInfo> Search(MUserPersonalizationKeySearchCriteria criteria_, TorroVan.LowLevel.Connection connection_)
        {
            // Search is a POST with the criteria in the body, not a GET with query parameters, so
            // no "format" value is involved.
            return connection_.SendPost<IList<MUserPersonalizationKeyInfo>>("/database/code({database})/userpersonalization/search", new string[] {  }, new TorroVan.LowLevel.IMessage[] {  }, criteria_);
        }
        /// <summary>
        /// Load a user personalization entry
        /// </summary>
        /// <param name="userpersonalization_">Code of the user personalization entry to load</param>
        /// <param name="connection_">Connection (see Connection.Connect)</param>
        /// <returns>Loaded personalization entry</returns>
        public static MUserPersonalizationKeyInfo Load(MCode userpersonalization_, TorroVan.LowLevel.Connection connection_)
        {
            // Loading is also a POST, on "/load", with no body.
            return connection_.SendPost<MUserPersonalizationKeyInfo>("/database/code({database})/userpersonalization/code({userpersonalization})/load", new string[] { "userpersonalization" }, new TorroVan.LowLevel.IMessage[] { userpersonalization_ }, null);
        }
        /// <summary>
        /// Update a user personalization entry
        /// </summary>
        /// <param name="userpersonalization_">Code of the user personalization entry to update</param>
        /// <param name="data_">Data used to update the personalization entry</param>
        /// <param name="connection_">Connection (see Connection.Connect)</param>
        public static void Update(MCode userpersonalization_, MUserPersonalizationKeyInfo data_, TorroVan.LowLevel.Connection connection_)
        {
            // A POST on the item URL. The body is a full info message, not a separate update type.
            connection_.SendPost<object>("/database/code({database})/userpersonalization/code({userpersonalization})", new string[] { "userpersonalization" }, new TorroVan.LowLevel.IMessage[] { userpersonalization_ }, data_);
        }

        /// <summary>
        /// Delete a user personalization entry
        /// </summary>
        /// <param name="userpersonalization_">Code of the user personalization entry to delete</param>
        /// <param name="connection_">Connection (see Connection.Connect)</param>
        public static void Delete(MCode userpersonalization_, TorroVan.LowLevel.Connection connection_)
        {
            // Deletion is a POST on "/delete", not an HTTP DELETE.
            connection_.SendPost<object>("/database/code({database})/userpersonalization/code({userpersonalization})/delete", new string[] { "userpersonalization" }, new TorroVan.LowLevel.IMessage[] { userpersonalization_ }, null);
        }
    }
}
