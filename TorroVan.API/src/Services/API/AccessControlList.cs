using System;
using System.Collections.Generic;

using TorroVan.LowLevel;
using TorroVan.Messages;
using TorroVan.Types;

namespace TorroVan.Services.API
{
    /// <summary>
    /// Class representing an access control list
    /// </summary>
    public class AccessControlList
    {
        /// <summary>
        /// The private constructor blocks instances. All calls are static and take the connection
        /// explicitly.
        /// </summary>
        private AccessControlList()
        {
        }

        /// <summary>
        /// Creates a new access control list
        /// </summary>
        /// <param name="accesControlList_">access control list to create</param>
        /// <param name="connection_">IRIS API connection</param>
        /// <returns>Id of the created access control list</returns>
        public static MCode Create(MAccessControlListCreateData accesControlList_, Connection connection_)
        {
            // The {database} placeholder has no matching name in the lists, so the connection
            // fills it in. The empty arrays mean there are no other path parameters.
            return connection_.SendPost<MCode>("/database/code({database})/accesscontrollist", new string[0], new IMessage[0], accesControlList_);
        }

        /// <summary>
        /// Search the number of access control lists with a certain criteria
        /// </summary>
        /// <param name="criteria_">access control list search criteria</param>
        /// <param name="connection_">IRIS API connection</param>
        /// <returns>Number of found access control lists</returns>
        public static MInteger Count(MAccessControlListSearchCriteria criteria_, Connection connection_)
        {
            // This shares its URL with Search. The format value "count" makes the server return a
            // number instead of a list.
            return connection_.SendGet<MInteger>("/database/code({database})/accesscontrollist", new string[0], new IMessage[0], new string[] { "format", "criteria" }, new IMessage[] { new MCode("count"), criteria_ });
        }

        /// <summary>
        /// Search the access control lists with a certain criteria
        /// </summary>
        /// <param name="criteria_">access control list search criteria</param>
        /// <param name="connection_">IRIS API connection</param>
        /// <returns>access control lists found</returns>
        public static IList<MAccessControlListInfo> Search(MAccessControlListSearchCriteria criteria_, Connection connection_)
        {
            // Same URL as Count. The format value "info" selects the list of info objects.
            return connection_.SendGet<IList<MAccessControlListInfo>>("/database/code({database})/accesscontrollist", new string[0], new IMessage[0], new string[] { "format", "criteria" }, new IMessage[] { new MCode("info"), criteria_ });
        }

        /// <summary>
        /// Load information about an access control list
        /// </summary>
        /// <param name="accesscontrollist_">Id of the access control list to load</param>
        /// <param name="connection_">IRIS API connection</param>
        /// <returns>Access control list information</returns>
        public static MAccessControlListInfo Load(MCode accesscontrollist_, Connection connection_)
        {
            // The name "accesscontrollist" in the first array must match the {accesscontrollist}
            // placeholder in the path, and the values array must be in the same order.
            return connection_.SendGet<MAccessControlListInfo>("/database/code({database})/accesscontrollist/code({accesscontrollist})", new string[] { "accesscontrollist" }, new IMessage[] { accesscontrollist_ }, new string[0], new IMessage[0]);
        }

        /// <summary>
        /// Load default role and user list instances for a certain access control list instance
        /// </summary>
        /// <param name="instance_">access control list instance Id</param>
        /// <param name="connection_">IRIS API connection</param>
        /// <returns>access control list instance information</returns>
        public static MAccessControlListInstanceInfo LoadInstance(MCode instance_, Connection connection_)
        {
            // Instance ids go under the "instance" segment, which is separate from access control
            // list ids.
            return connection_.SendGet<MAccessControlListInstanceInfo>("/database/code({database})/accesscontrollist/instance/code({instance})", new string[] { "instance" }, new IMessage[] { instance_ }, new string[0], new IMessage[0]);
        }

        /// <summary>
        /// Update an access control list
        /// </summary>
        /// <param name="accesscontrollist_">Id of the access control list to update</param>
        /// <param name="data_">New information about the access control list</param>
        /// <param name="connection_">IRIS API connection</param>
        public static void Update(MCode accesscontrollist_, MAccessControlListData data_, Connection connection_)
        {
            // Update is sent as a POST. The result is typed as Object because nothing is read from
            // the reply.
            connection_.SendPost<Object>("/database/code({database})/accesscontrollist/code({accesscontrollist})", new string[] { "accesscontrollist" }, new IMessage[] { accesscontrollist_ }, data_);
        }

        /// <summary>
        /// Desactivate an access control list
        /// </summary>
        /// <param name="accesscontrollist_">Id of the access control list to desactivate</param>
        /// <param name="connection_">IRIS API connection</param>
        public static void Desactivate(MCode accesscontrollist_, Connection connection_)
        {
            // The body is null because the action is fully named by the path.
            connection_.SendPost<Object>("/database/code({database})/accesscontrollist/code({accesscontrollist})/desactivate", new string[] { "accesscontrollist" }, new IMessage[] { accesscontrollist_ }, null);
        }

        /// <summary>
        /// Reactivate an access control list
        /// </summary>
        /// <param name="accesscontrollist_">Id of the access control list to reactivate</param>
        /// <param name="connection_">IRIS API connection</param>
        public static void Reactivate(MCode accesscontrollist_, Connection connection_)
        {
            // Reactivate mirrors Desactivate, with only the last path segment differing.
            connection_.SendPost<Object>("/database/code({database})/accesscontrollist/code({accesscontrollist})/reactivate", new string[] { "accesscontrollist" }, new IMessage[] { accesscontrollist_ }, null);
        }

        /// <summary>
        /// Delete an access control list
        /// </summary>
        /// <param name="accesscontrollist_">Id of the access control list to delete</param>
        /// <param name="connection_">IRIS API connection</param>
        public static void Delete(MCode accesscontrollist_, Connection connection_)
        {
            // A delete carries no body, so only path names and values are passed.
            connection_.SendDelete<Object>("/database/code({database})/accesscontrollist/code({accesscontrollist})", new string[] { "accesscontrollist" }, new IMessage[] { accesscontrollist_ });
        }
    }
}
