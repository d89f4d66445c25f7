/*
 * Static wrappers over the recent-documents REST endpoints under
 * /database/code({database})/recentdocuments. One call records a document by its code, and two
 * read the list: Search and Count use the same URL with format=code and format=count.
 */
using System;
using System.Collections.Generic;

using TorroVan.LowLevel;
using TorroVan.Messages;
using TorroVan.Types;

namespace TorroVan.Services.API
{
    /// <summary>
    /// REST calls of the RecentDocuments service; only static members.
    /// </summary>
    public class RecentDocuments
    {
        private RecentDocuments()
        {
        }

        public static void Create(MCode recentDocument_, Connection connection_)
        {
            // recentDocument_ fills {recentdocument} in the path; the body is null.
            connection_.SendPost<Object>("/database/code({database})/recentdocuments/recentdocument/code({recentdocument})", new string[] { "recentdocument" }, new IMessage[] { recentDocument_ }, null);
        }

        public static IList<MCode> Search(Connection connection_)
        {
            // format=code asks this URL for codes only; there is no criteria parameter.
            return connection_.SendGet<IList<MCode>>("/database/code({database})/recentdocuments", new string[0], new IMessage[0], new string[] { "format" }, new IMessage[] { new MCode("code") });
        }

        public static MInteger Count(Connection connection_)
        {
            return connection_.SendGet<MInteger>("/database/code({database})/recentdocuments", new string[0], new IMessage[0], new string[] { "format" }, new IMessage[] { new MCode("count") });
        }
    }
}
