/*
 * Maps thesaurus operations to HTTP calls on a Connection under
 * /database/code({database})/thesaurus. Count and Search send the same GET with the same
 * "criteria" query and differ only in the response type. SearchShortInfo uses its own
 * searchshortinfo path and reads MThesaurusShortInfo records. The code returned by Create fills
 * {thesaurus} in Load, Update, Desactivate, Reactivate and Delete, and Update sends the new data
 * as a PUT body.
 */
using System;
using System.Collections.Generic;

using TorroVan.LowLevel;
using TorroVan.Messages;
using TorroVan.Types;

namespace TorroVan.Services.API
{
    /// <summary>
    /// Thesauri.
    /// </summary>
    public class Thesaurus
    {
        /// <summary>
        /// Private, so the class cannot be instantiated; all members are static.
        /// </summary>
        private Thesaurus()
        {
        }

        public static MCode Create(MThesaurusCreateData thesaurus_, Connection connection_)
        {
            return connection_.SendPost<MCode>("/database/code({database})/thesaurus", new string[0], new IMessage[0], thesaurus_);
        }

        public static MInteger Count(MThesaurusSearchCriteria criteria_, Connection connection_)
        {
            return connection_.SendGet<MInteger>("/database/code({database})/thesaurus", new string[0], new IMessage[0], new string[] { "criteria" }, new IMessage[] { criteria_ });
        }

        public static IList<MThesaurusShortInfo> SearchShortInfo(MThesaurusSearchCriteria criteria_, Connection connection_)
        {
            // The path suffix, not a query parameter, sets this request apart from Search, which
            // uses the bare collection path with the same criteria.
            return connection_.SendGet<IList<MThesaurusShortInfo>>("/database/code({database})/thesaurus/searchshortinfo", new string[0], new IMessage[0], new string[] { "criteria" }, new IMessage[] { criteria_ });
        }

        public static IList<MThesaurusInfo> Search(MThesaurusSearchCriteria criteria_, Connection connection_)
        {
            return connection_.SendGet<IList<MThesaurusInfo>>("/database/code({database})/thesaurus", new string[0], new IMessage[0], new string[] { "criteria" }, new IMessage[] { criteria_ });
        }

        public static MThesaurusInfo Load(MCode thesaurus_, Connection connection_)
        {
            return connection_.SendGet<MThesaurusInfo>("/database/code({database})/thesaurus/code({thesaurus})", new string[] { "thesaurus" }, new IMessage[] { thesaurus_ }, new string[0], new IMessage[0]);
        }

        public static void Update(MCode tmpthisinstance, MThesaurusData data_, Connection connection_)
        {
            connection_.SendPut<Object>("/database/code({database})/thesaurus/code({thesaurus})", new string[] { "thesaurus" }, new IMessage[] { tmpthisinstance }, data_);
        }

        public static void Desactivate(MCode tmpthisinstance, Connection connection_)
        {
            // A POST with a null body; the thesaurus is identified only by its code in the path.
            connection_.SendPost<Object>("/database/code({database})/thesaurus/code({thesaurus})/desactivate", new string[] { "thesaurus" }, new IMessage[] { tmpthisinstance }, null);
        }

        public static void Reactivate(MCode tmpthisinstance, Connection connection_)
        {
            connection_.SendPost<Object>("/database/code({database})/thesaurus/code({thesaurus})/reactivate", new string[] { "thesaurus" }, new IMessage[] { tmpthisinstance }, null);
        }

        public static void Delete(MCode tmpthisinstance, Connection connection_)
        {
            connection_.SendDelete<Object>("/database/code({database})/thesaurus/code({thesaurus})", new string[] { "thesaurus" }, new IMessage[] { tmpthisinstance });
        }
    }
}
