/*
 * Wraps delegation operations as single requests through the Connection, with routes under
 * /database/code({database})/delegation where {database} is left to the Connection. Create returns
 * an MCode that Load, Update and Delete bind to {delegation}, and two lookups query operators and
 * substitutes from either side.
 */
using System;
using System.Collections.Generic;

using TorroVan.LowLevel;
using TorroVan.Messages;
using TorroVan.Types;

namespace TorroVan.Services.API
{
    /// <summary>
    /// Delegations between users.
    /// </summary>
    public class Delegation
    {
        /// <summary>
        /// Private so the type is never instantiated.
        /// </summary>
        private Delegation()
        {
        }

        public static MCode Create(MDelegationData data_, Connection connection_)
        {
            return connection_.SendPost<MCode>("/database/code({database})/delegation", new string[0], new IMessage[0], data_);
        }

        /// <summary>
        /// Search and Count send the same route and criteria query; the generic result type is the
        /// only difference.
        /// </summary>
        public static IList<MDelegationInfo> Search(MDelegationSearchCriteria criteria_, Connection connection_)
        {
            return connection_.SendGet<IList<MDelegationInfo>>("/database/code({database})/delegation", new string[0], new IMessage[0], new string[] { "criteria" }, new IMessage[] { criteria_ });
        }

        public static MInteger Count(MDelegationSearchCriteria criteria_, Connection connection_)
        {
            return connection_.SendGet<MInteger>("/database/code({database})/delegation", new string[0], new IMessage[0], new string[] { "criteria" }, new IMessage[] { criteria_ });
        }

        public static MDelegationInfo Load(MCode delegation_, Connection connection_)
        {
            return connection_.SendGet<MDelegationInfo>("/database/code({database})/delegation/code({delegation})", new string[] { "delegation" }, new IMessage[] { delegation_ }, new string[0], new IMessage[0]);
        }

        /// <summary>
        /// Binds the substitute code to {substitute} and returns a list of MCode;
        /// GetAvailableSubsitutesForUser below mirrors it by binding {operator} instead.
        /// </summary>
        public static IList<MCode> GetAvailableOperatorsForUser(MCode substitute_, Connection connection_)
        {
            return connection_.SendGet<IList<MCode>>("/database/code({database})/delegation/substitute/code({substitute})/getavailableoperatorsforuser", new string[] { "substitute" }, new IMessage[] { substitute_ }, new string[0], new IMessage[0]);
        }

        public static IList<MCode> GetAvailableSubsitutesForUser(MCode operator_, Connection connection_)
        {
            return connection_.SendGet<IList<MCode>>("/database/code({database})/delegation/operator/code({operator})/getavailablesubsitutesforuser", new string[] { "operator" }, new IMessage[] { operator_ }, new string[0], new IMessage[0]);
        }

        /// <summary>
        /// Update and Delete address the same route; Update PUTs an MDelegationData, the same type
        /// Create sends.
        /// </summary>
        public static void Update(MCode tmpthisinstance, MDelegationData data_, Connection connection_)
        {
            connection_.SendPut<Object>("/database/code({database})/delegation/code({delegation})", new string[] { "delegation" }, new IMessage[] { tmpthisinstance }, data_);
        }

        public static void Delete(MCode tmpthisinstance, Connection connection_)
        {
            connection_.SendDelete<Object>("/database/code({database})/delegation/code({delegation})", new string[] { "delegation" }, new IMessage[] { tmpthisinstance });
        }
    }
}
