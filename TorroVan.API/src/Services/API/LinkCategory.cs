/*
 * Static wrappers over the link-category REST endpoints under
 * /database/code({database})/linkcategory, each a single request through the given Connection.
 * Create returns the MCode that Load and the per-category calls use to fill {linkcategory}. Count
 * and Search share a URL distinguished by the format query value. A category's data and its rules
 * are changed by two separate PUT calls with different body types, so changing one does not
 * require sending the other.
 */
using System;
using System.Collections.Generic;

using TorroVan.LowLevel;
using TorroVan.Messages;
using TorroVan.Types;

namespace TorroVan.Services.API
{
    /// <summary>
    /// REST calls of the LinkCategory service; only static members.
    /// </summary>
    public class LinkCategory
    {
        /// <summary>
        /// Private so no instance can be created.
        /// </summary>
        private LinkCategory()
        {
        }

        public static MCode Create(MLinkCategoryCreateData category_, Connection connection_)
        {
            return connection_.SendPost<MCode>("/database/code({database})/linkcategory", new string[0], new IMessage[0], category_);
        }

        public static MInteger Count(MLinkCategorySearchCriteria criteria_, Connection connection_)
        {
            // format=count returns an MInteger from the same URL that Search queries with
            // format=info.
            return connection_.SendGet<MInteger>("/database/code({database})/linkcategory", new string[0], new IMessage[0], new string[] { "format", "criteria" }, new IMessage[] { new MCode("count"), criteria_ });
        }

        public static IList<MLinkCategoryInfo> Search(MLinkCategorySearchCriteria criteria_, Connection connection_)
        {
            return connection_.SendGet<IList<MLinkCategoryInfo>>("/database/code({database})/linkcategory", new string[0], new IMessage[0], new string[] { "format", "criteria" }, new IMessage[] { new MCode("info"), criteria_ });
        }

        public static MLinkCategoryInfo Load(MCode linkcategory_, Connection connection_)
        {
            return connection_.SendGet<MLinkCategoryInfo>("/database/code({database})/linkcategory/code({linkcategory})", new string[] { "linkcategory" }, new IMessage[] { linkcategory_ }, new string[0], new IMessage[0]);
        }

        public static void Update(MCode tmpthisinstance, MLinkCategoryData category_, Connection connection_)
        {
            // PUT to the category path itself with an MLinkCategoryData body; rules go through
            // UpdateRules instead.
            connection_.SendPut<Object>("/database/code({database})/linkcategory/code({linkcategory})", new string[] { "linkcategory" }, new IMessage[] { tmpthisinstance }, category_);
        }

        public static void UpdateRules(MCode tmpthisinstance, MLinkCategoryRules rules_, Connection connection_)
        {
            // Uses a separate action path, updaterules, with an MLinkCategoryRules body and the
            // same {linkcategory} code.
            connection_.SendPut<Object>("/database/code({database})/linkcategory/code({linkcategory})/updaterules", new string[] { "linkcategory" }, new IMessage[] { tmpthisinstance }, rules_);
        }

        public static void Desactivate(MCode tmpthisinstance, Connection connection_)
        {
            // The body is null, so the code in the path alone selects the category to act on.
            connection_.SendPost<Object>("/database/code({database})/linkcategory/code({linkcategory})/desactivate", new string[] { "linkcategory" }, new IMessage[] { tmpthisinstance }, null);
        }

        public static void Reactivate(MCode tmpthisinstance, Connection connection_)
        {
            connection_.SendPost<Object>("/database/code({database})/linkcategory/code({linkcategory})/reactivate", new string[] { "linkcategory" }, new IMessage[] { tmpthisinstance }, null);
        }

        public static void Delete(MCode tmpthisinstance, Connection connection_)
        {
            // DELETE on the category path; the result is typed Object and ignored.
            connection_.SendDelete<Object>("/database/code({database})/linkcategory/code({linkcategory})", new string[] { "linkcategory" }, new IMessage[] { tmpthisinstance });
        }
    }
}
