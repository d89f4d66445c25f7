/*
 * Wraps the authority list REST routes of the current database as static calls, each sending one
 * request through the given Connection and returning its typed result. Every URL is a template:
 * the string array names placeholders in it, and the IMessage array at the same positions supplies
 * their values, so the first name pairs with the first value. No call names {database}, so those
 * arrays fill only the other placeholders. Entry calls take the list's code and, for updates and
 * deletes, the entry's code too.
 */
using System;
using System.Collections.Generic;

using TorroVan.LowLevel;
using TorroVan.Messages;
using TorroVan.Types;

namespace TorroVan.Services.API
{
    /// <summary>
    /// Authority lists and their entries.
    /// </summary>
    public class AuthorityList
    {
        /// <summary>
        /// Private so no instance can be made; every member is static.
        /// </summary>
        private AuthorityList()
        {
        }

        public static MCode Create(MAuthorityListCreateData tmpparamauthorityList, Connection connection_)
        {
            return connection_.SendPost<MCode>("/database/code({database})/authoritylist", new string[0], new IMessage[0], tmpparamauthorityList);
        }

        /// <summary>
        /// Count and Search send a GET to the same URL with the criteria as the single query
        /// parameter; only the type the reply is read into differs, MInteger here and a list of
        /// infos in Search.
        /// </summary>
        public static MInteger Count(MAuthorityListSearchCriteria tmpparamcriteria, Connection connection_)
        {
            return connection_.SendGet<MInteger>("/database/code({database})/authoritylist", new string[0], new IMessage[0], new string[] { "tmpparamcriteria" }, new IMessage[] { tmpparamcriteria });
        }

        public static IList<MAuthorityListInfo> Search(MAuthorityListSearchCriteria tmpparamcriteria, Connection connection_)
        {
            return connection_.SendGet<IList<MAuthorityListInfo>>("/database/code({database})/authoritylist", new string[0], new IMessage[0], new string[] { "tmpparamcriteria" }, new IMessage[] { tmpparamcriteria });
        }

        public static MAuthorityListInfo Load(MCode tmpparamcode, Connection connection_)
        {
            return connection_.SendGet<MAuthorityListInfo>("/database/code({database})/authoritylist/tmpparamcode/code({tmpparamcode})", new string[] { "tmpparamcode" }, new IMessage[] { tmpparamcode }, new string[0], new IMessage[0]);
        }

        /// <summary>
        /// Desactivate and Reactivate post with a null body; the list's code in the URL is all they
        /// send.
        /// </summary>
        public static void Desactivate(MCode tmpthisinstance, Connection connection_)
        {
            connection_.SendPost<Object>("/database/code({database})/authoritylist/code({authoritylist})/desactivate", new string[] { "authoritylist" }, new IMessage[] { tmpthisinstance }, null);
        }

        public static void Reactivate(MCode tmpthisinstance, Connection connection_)
        {
            connection_.SendPost<Object>("/database/code({database})/authoritylist/code({authoritylist})/reactivate", new string[] { "authoritylist" }, new IMessage[] { tmpthisinstance }, null);
        }

        public static void Delete(MCode tmpthisinstance, Connection connection_)
        {
            connection_.SendDelete<Object>("/database/code({database})/authoritylist/code({authoritylist})", new string[] { "authoritylist" }, new IMessage[] { tmpthisinstance });
        }

        /// <summary>
        /// Update sends the full data by PUT to the list's URL, while PartialUpdate posts a partial
        /// update message to its own sub-route.
        /// </summary>
        public static void Update(MCode tmpthisinstance, MAuthorityListData data, Connection connection_)
        {
            connection_.SendPut<Object>("/database/code({database})/authoritylist/code({authoritylist})", new string[] { "authoritylist" }, new IMessage[] { tmpthisinstance }, data);
        }

        public static void PartialUpdate(MCode tmpthisinstance, MAuthorityListPartialUpdateData partialData, Connection connection_)
        {
            connection_.SendPost<Object>("/database/code({database})/authoritylist/code({authoritylist})/partialupdate", new string[] { "authoritylist" }, new IMessage[] { tmpthisinstance }, partialData);
        }

        /// <summary>
        /// Returns the code of the new entry; UpdateEntry and DeleteEntry take such a code as their
        /// second argument, filling the {alentry} or {entry} placeholder beside the list's own
        /// code.
        /// </summary>
        public static MCode AddEntry(MCode tmpthisinstance, MAuthorityListEntryData entry, Connection connection_)
        {
            return connection_.SendPost<MCode>("/database/code({database})/authoritylist/code({authoritylist})/addentry", new string[] { "authoritylist" }, new IMessage[] { tmpthisinstance }, entry);
        }

        public static void UpdateEntry(MCode tmpthisinstance, MCode alentry, MAuthorityListEntryData entry, Connection connection_)
        {
            connection_.SendPut<Object>("/database/code({database})/authoritylist/code({authoritylist})/alentry/code({alentry})/updateentry", new string[] { "authoritylist", "alentry" }, new IMessage[] { tmpthisinstance, alentry }, entry);
        }

        public static void DeleteEntry(MCode tmpthisinstance, MCode entry, Connection connection_)
        {
            connection_.SendDelete<Object>("/database/code({database})/authoritylist/code({authoritylist})/entry/code({entry})/deleteentry", new string[] { "authoritylist", "entry" }, new IMessage[] { tmpthisinstance, entry });
        }
    }
}
