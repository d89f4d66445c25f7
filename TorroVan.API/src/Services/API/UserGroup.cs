using System.Collections.Generic;

using TorroVan.Types;
using TorroVan.Messages;

namespace TorroVan.Services.API
{
    /// <summary>
	/// Administration of the groups of users
    /// </summary>
    public class UserGroup {

        /// <summary>
        /// Private constructor: only static members are exposed.
        /// </summary>
        private UserGroup() { }


        /// <summary>
        /// Create user group
        /// </summary>
        /// <param name="definition_">Mutable message: definition of the group to create (field used for creation, see doc of the MUserGroupCreateData type)</param>
        /// <param name="connection_">Connection (see Connection.Connect)</param>
        /// <returns>Message (code): code of the newly created group</returns>
        public static MCode Create(MUserGroupCreateData definition_, TorroVan.LowLevel.Connection connection_)
        {
            // The returned code is the {usergroup} path value for all per-group calls.
            return connection_.SendPost<MCode>("/database/code({database})/usergroup", new string[] { }, new TorroVan.LowLevel.IMessage[] { }, definition_);
        }

        /// <summary>
        /// Count user groups
        /// </summary>
        /// <param name="criteria_">Mutable message: search criteria</param>
        /// <param name="connection_">Connection (see Connection.Connect)</param>
        /// <returns>Message (user group count): count</returns>
        public static MInteger Count(MUserGroupSearchCriteria criteria_, TorroVan.LowLevel.Connection connection_)
        {
            // Shares its URL with the three searches. "format"="count" selects an integer reply.
            // The query names and messages pair by position.
            return connection_.SendGet<MInteger>("/database/code({database})/usergroup", new string[] { }, new TorroVan.LowLevel.IMessage[] { }, new string[] { "format", "criteria" }, new TorroVan.LowLevel.IMessage[] { new MCode("count"), criteria_ });
        }
        /// <summary>
        /// Search user groups : code only
        /// </summary>
        /// <param name="criteria_">Mutable message: search criteria</param>
        /// <param name="connection_">Connection (see Connection.Connect)</param>
        /// <returns>Message (collection of user group code): code</returns>
        public static IList<MCode> SearchCode(MUserGroupSearchCriteria criteria_, TorroVan.LowLevel.Connection connection_)
        {
            // "format"="code" returns only group codes.
            return connection_.SendGet<IList<MCode>>("/database/code({database})/usergroup", new string[] { }, new TorroVan.LowLevel.IMessage[] { }, new string[] { "format", "criteria" }, new TorroVan.LowLevel.IMessage[] { new MCode("code"), criteria_ });
        }

        /// <summary>
        /// Search user groups : basic info
        /// </summary>
        /// <param name="criteria_">Mutable message: search criteria</param>
        /// <param name="connection_">Connection (see Connection.Connect)</param>
        /// <returns>Message (collection of user group shortinfo): shortinfo</returns>
        public static IList<MUserGroupShortInfo> SearchShortInfo(MUserGroupSearchCriteria criteria_, TorroVan.LowLevel.Connection connection_)
        {
            // "format"="shortinfo" returns basic info per group.
            return connection_.SendGet<IList<MUserGroupShortInfo>>("/database/code({database})/usergroup", new string[] { }, new TorroVan.LowLevel.IMessage[] { }, new string[] { "format", "criteria" }, new TorroVan.LowLevel.IMessage[] { new MCode("shortinfo"), criteria_ });
        }

        /// <summary>
        /// Search user groups : detail info
        /// </summary>
        /// <param name="criteria_">Mutable message: search criteria</param>
        /// <param name="connection_">Connection (see Connection.Connect)</param>
        /// <returns>Message (collection of user group info): info</returns>
        public static IList<MUserGroupInfo> SearchInfo(MUserGroupSearchCriteria criteria_, TorroVan.LowLevel.Connection connection_)
        {
            // "format"="info" returns the full detail per group.
            return connection_.SendGet<IList<MUserGroupInfo>>("/database/code({database})/usergroup", new string[] { }, new TorroVan.LowLevel.IMessage[] { }, new string[] { "format", "criteria" }, new TorroVan.LowLevel.IMessage[] { new MCode("info"), criteria_ });
        }


        /// <summary>
        /// Load user group
        /// </summary>
        /// <param name="usergroup_">Message (code): code of the group to load</param>
        /// <param name="connection_">Connection (see Connection.Connect)</param>
        /// <returns>Message (user group detail info): info</returns>
        public static MUserGroupInfo Load(MCode usergroup_, TorroVan.LowLevel.Connection connection_)
        {
            // A GET on the item URL with no query parameters.
            return connection_.SendGet<MUserGroupInfo>("/database/code({database})/usergroup/code({usergroup})", new string[] { "usergroup" }, new TorroVan.LowLevel.IMessage[] { usergroup_ }, new string[] { }, new TorroVan.LowLevel.IMessage[] { });
        }

        /// <summary>
        /// Update user group
        /// </summary>
        /// <param name="usergroup_">Message (code): code of the group to update</param>
        /// <param name="data_">Mutable message: data to update (fields used for updating,  see doc of the MUserGroupUpdateData type)</param>
        /// <param name="connection_">Connection (see Connection.Connect)</param>
        public static void Update(MCode usergroup_, MUserGroupUpdateData data_, TorroVan.LowLevel.Connection connection_)
        {
            // Partial update as a POST: only the fields carried by the data message are applied.
            connection_.SendPost<object>("/database/code({database})/usergroup/code({usergroup})", new string[] { "usergroup" }, new TorroVan.LowLevel.IMessage[] { usergroup_ }, data_);
        }

        /// <summary>
        ///Desactivate user group
        /// </summary>
        /// <param name="usergroup_">Message (code): code of the group to manage</param>
        /// <param name="connection_">Connection (see Connection.Connect)</param>
        public static void Desactivate(MCode usergroup_, TorroVan.LowLevel.Connection connection_)
        {
            // A POST with no body: the action comes from the path suffix.
            connection_.SendPost<object>("/database/code({database})/usergroup/code({usergroup})/desactivate", new string[] { "usergroup" }, new TorroVan.LowLevel.IMessage[] { usergroup_ }, null);
        }

        /// <summary>
        /// Reactivate user group
        /// </summary>
        ///<param name="usergroup_">Message (code): code of the group to manage</param>
        /// <param name="connection_">Connection (see Connection.Connect)</param>
        public static void Reactivate(MCode usergroup_, TorroVan.LowLevel.Connection connection_)
        {
            // A POST with no body, reversing Desactivate.
            connection_.SendPost<object>("/database/code({database})/usergroup/code({usergroup})/reactivate", new string[] { "usergroup" }, new TorroVan.LowLevel.IMessage[] { usergroup_ }, null);
        }

        /// <summary>
        /// Delete user group
        /// </summary>
        ///<param name="usergroup_">Message (code): code of the group to delete</param>
        /// <param name="connection_">Connection (see Connection.Connect)</param>
        public static void Delete(MCode usergroup_, TorroVan.LowLevel.Connection connection_)
        {
            // An HTTP DELETE with no body.
            connection_.SendDelete<object>("/database/code({database})/usergroup/code({usergroup})", new string[] { "usergroup" }, new TorroVan.LowLevel.IMessage[] { usergroup_ });
        }
    }
}
