/*
 * Static wrappers over the index-model REST endpoints under /database/code({database})/indexmodel,
 * each a single request through the supplied Connection. Create returns the MCode that Load and
 * the per-model calls take to fill {indexmodel}. Unlike the other services in this set, Count
 * sends only a criteria query with no format value. Searching has three separate entry points: by
 * criteria for codes, by criteria for info, and with no criteria.
 */
using System;
using System.Collections.Generic;

using TorroVan.LowLevel;
using TorroVan.Messages;
using TorroVan.Types;

namespace TorroVan.Services.API
{
    /// <summary>
    /// Index models (the fields of the object types).
    /// </summary>
    public class IndexModel
    {
        /// <summary>
        /// Private so no instance can be made.
        /// </summary>
        private IndexModel()
        {
        }

        public static MCode Create(MIndexModelCreateData definition_, Connection connection_)
        {
            return connection_.SendPost<MCode>("/database/code({database})/indexmodel", new string[0], new IMessage[0], definition_);
        }

        public static MIndexModelInfo Load(MCode indexmodel_, Connection connection_)
        {
            return connection_.SendGet<MIndexModelInfo>("/database/code({database})/indexmodel/code({indexmodel})", new string[] { "indexmodel" }, new IMessage[] { indexmodel_ }, new string[0], new IMessage[0]);
        }

        public static MInteger Count(MIndexModelSearchCriteria criteria_, Connection connection_)
        {
            // Same URL as the parameterless Search. Only the criteria query tells them apart here,
            // as no format parameter is sent.
            return connection_.SendGet<MInteger>("/database/code({database})/indexmodel", new string[0], new IMessage[0], new string[] { "criteria" }, new IMessage[] { criteria_ });
        }

        public static IList<MCode> SearchId(MIndexModelSearchCriteria criteria_, Connection connection_)
        {
            // Returns just the codes of matching models, each usable later with Load.
            return connection_.SendGet<IList<MCode>>("/database/code({database})/indexmodel/searchid", new string[0], new IMessage[0], new string[] { "criteria" }, new IMessage[] { criteria_ });
        }

        public static IList<MIndexModelInfo> SearchWithCriteria(MIndexModelSearchCriteria criteria_, Connection connection_)
        {
            return connection_.SendGet<IList<MIndexModelInfo>>("/database/code({database})/indexmodel/searchwithcriteria", new string[0], new IMessage[0], new string[] { "criteria" }, new IMessage[] { criteria_ });
        }

        public static IList<MIndexModelInfo> Search(Connection connection_)
        {
            // No criteria or other query is sent, so the request carries no filter.
            return connection_.SendGet<IList<MIndexModelInfo>>("/database/code({database})/indexmodel", new string[0], new IMessage[0], new string[0], new IMessage[0]);
        }

        public static void Update(MCode tmpthisinstance, MIndexModelData model_, Connection connection_)
        {
            // model_ is the PUT body; tmpthisinstance fills {indexmodel}.
            connection_.SendPut<Object>("/database/code({database})/indexmodel/code({indexmodel})", new string[] { "indexmodel" }, new IMessage[] { tmpthisinstance }, model_);
        }

        public static void Desactivate(MCode tmpthisinstance, Connection connection_)
        {
            // Desactivate and Reactivate post a null body to sibling action paths on the same
            // model. Delete instead issues DELETE on the model path itself.
            connection_.SendPost<Object>("/database/code({database})/indexmodel/code({indexmodel})/desactivate", new string[] { "indexmodel" }, new IMessage[] { tmpthisinstance }, null);
        }

        public static void Reactivate(MCode tmpthisinstance, Connection connection_)
        {
            connection_.SendPost<Object>("/database/code({database})/indexmodel/code({indexmodel})/reactivate", new string[] { "indexmodel" }, new IMessage[] { tmpthisinstance }, null);
        }

        public static void Delete(MCode tmpthisinstance, Connection connection_)
        {
            connection_.SendDelete<Object>("/database/code({database})/indexmodel/code({indexmodel})", new string[] { "indexmodel" }, new IMessage[] { tmpthisinstance });
        }
    }
}
