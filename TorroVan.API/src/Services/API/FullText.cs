/*
 * Static wrappers for full-text requests through the Connection, all under
 * /database/code({database})/fulltext with {database} left to the Connection. The calls fall into
 * three groups. Engine configuration and query helpers take no path values. Pending-indexing
 * requests are loaded by {fulltextrequest} or counted, searched and handled in bulk. Per-item
 * renditions and actions bind {fulltext}. The two ToFile helpers download a rendition, write it to
 * disk and dispose the data afterwards.
 */
using System;
using System.Collections.Generic;

using TorroVan.LowLevel;
using TorroVan.Messages;
using TorroVan.Types;

namespace TorroVan.Services.API
{
    /// <summary>
    /// Full-text engine: configuration, capabilities and pending indexing.
    /// </summary>
    public class FullText
    {
        private FullText()
        {
        }

        /// <summary>
        /// Binds {fulltextrequest}, a different placeholder from the {fulltext} used by Retry,
        /// Cancel and the Compute methods.
        /// </summary>
        public static MPendingIndexingInfo Load(MCode fulltextrequest_, Connection connection_)
        {
            return connection_.SendGet<MPendingIndexingInfo>("/database/code({database})/fulltext/fulltextrequest/code({fulltextrequest})", new string[] { "fulltextrequest" }, new IMessage[] { fulltextrequest_ }, new string[0], new IMessage[0]);
        }

        /// <summary>
        /// Returns a list of capabilities, whereas GetCapabilities below returns a single entry.
        /// </summary>
        public static IList<MFullTextCapabilities> GetAvailableEngines(Connection connection_)
        {
            return connection_.SendGet<IList<MFullTextCapabilities>>("/database/code({database})/fulltext/getavailableengines", new string[0], new IMessage[0], new string[0], new IMessage[0]);
        }

        /// <summary>
        /// POSTs the configuration and discards the reply; GetEngineConfiguration reads back the
        /// same MFullTextConfiguration type.
        /// </summary>
        public static void ConfigureEngine(MFullTextConfiguration configuration_, Connection connection_)
        {
            connection_.SendPost<Object>("/database/code({database})/fulltext/configureengine", new string[0], new IMessage[0], configuration_);
        }

        public static MFullTextConfiguration GetEngineConfiguration(Connection connection_)
        {
            return connection_.SendGet<MFullTextConfiguration>("/database/code({database})/fulltext/getengineconfiguration", new string[0], new IMessage[0], new string[0], new IMessage[0]);
        }

        public static MFullTextCapabilities GetCapabilities(Connection connection_)
        {
            return connection_.SendGet<MFullTextCapabilities>("/database/code({database})/fulltext/getcapabilities", new string[0], new IMessage[0], new string[0], new IMessage[0]);
        }

        /// <summary>
        /// The query elements go out as the elements query parameter of a GET, and the string from
        /// the reply is returned.
        /// </summary>
        public static MString ConstructQueryString(MFullTextQueryElements elements_, Connection connection_)
        {
            return connection_.SendGet<MString>("/database/code({database})/fulltext/constructquerystring", new string[0], new IMessage[0], new string[] { "elements" }, new IMessage[] { elements_ });
        }

        /// <summary>
        /// AnalyzeQuery and ExtractWordsFromQueryString both send the string as the querystring
        /// parameter; one returns a single MString, the other a list.
        /// </summary>
        public static MString AnalyzeQuery(MString queryString_, Connection connection_)
        {
            return connection_.SendGet<MString>("/database/code({database})/fulltext/analyzequery", new string[0], new IMessage[0], new string[] { "querystring" }, new IMessage[] { queryString_ });
        }

        public static IList<MString> ExtractWordsFromQueryString(MString queryString_, Connection connection_)
        {
            return connection_.SendGet<IList<MString>>("/database/code({database})/fulltext/extractwordsfromquerystring", new string[0], new IMessage[0], new string[] { "querystring" }, new IMessage[] { queryString_ });
        }

        /// <summary>
        /// Count and Search share the bare fulltext route with the criteria query and differ only
        /// in result type.
        /// </summary>
        public static MInteger Count(MPendingIndexingSearchCriteria criteria_, Connection connection_)
        {
            return connection_.SendGet<MInteger>("/database/code({database})/fulltext", new string[0], new IMessage[0], new string[] { "criteria" }, new IMessage[] { criteria_ });
        }

        public static IList<MPendingIndexingInfo> Search(MPendingIndexingSearchCriteria criteria_, Connection connection_)
        {
            return connection_.SendGet<IList<MPendingIndexingInfo>>("/database/code({database})/fulltext", new string[0], new IMessage[0], new string[] { "criteria" }, new IMessage[] { criteria_ });
        }

        /// <summary>
        /// RetryAll, ReindexAll and CancelAll POST a null body with no path values, so nothing in
        /// the request narrows them to one item.
        /// </summary>
        public static void RetryAll(Connection connection_)
        {
            connection_.SendPost<Object>("/database/code({database})/fulltext/retryall", new string[0], new IMessage[0], null);
        }

        public static void ReindexAll(Connection connection_)
        {
            connection_.SendPost<Object>("/database/code({database})/fulltext/reindexall", new string[0], new IMessage[0], null);
        }

        public static void CancelAll(Connection connection_)
        {
            connection_.SendPost<Object>("/database/code({database})/fulltext/cancelall", new string[0], new IMessage[0], null);
        }

        /// <summary>
        /// GET with the item bound to {fulltext} and the raw query in the rawquerystring parameter;
        /// the caller owns disposal of the returned BinaryData.
        /// </summary>
        public static BinaryData ComputeHtmlHighlightedRendition(MCode tmpthisinstance, MString rawQueryString_, Connection connection_)
        {
            return connection_.SendGet<BinaryData>("/database/code({database})/fulltext/code({fulltext})/computehtmlhighlightedrendition", new string[] { "fulltext" }, new IMessage[] { tmpthisinstance }, new string[] { "rawquerystring" }, new IMessage[] { rawQueryString_ });
        }

        public static void ComputeHtmlHighlightedRenditionToFile(MCode tmpthisinstance, MString rawQueryString_, MString destinationFile_, Connection connection_)
        {
            // Disposes the rendition when the copy ends, including when the copy throws.
            using (BinaryData data_ = ComputeHtmlHighlightedRendition(tmpthisinstance, rawQueryString_, connection_)) {
                data_.CopyToUnmanagedFile(destinationFile_.Value);
            }
        }

        /// <summary>
        /// Same shape as the highlighted rendition, with theme as the query parameter.
        /// </summary>
        public static BinaryData ComputeHtmlSummary(MCode tmpthisinstance, MString theme_, Connection connection_)
        {
            return connection_.SendGet<BinaryData>("/database/code({database})/fulltext/code({fulltext})/computehtmlsummary", new string[] { "fulltext" }, new IMessage[] { tmpthisinstance }, new string[] { "theme" }, new IMessage[] { theme_ });
        }

        public static void ComputeHtmlSummaryToFile(MCode tmpthisinstance, MString theme_, MString destinationFile_, Connection connection_)
        {
            // Same download, copy and dispose sequence as above.
            using (BinaryData data_ = ComputeHtmlSummary(tmpthisinstance, theme_, connection_)) {
                data_.CopyToUnmanagedFile(destinationFile_.Value);
            }
        }

        /// <summary>
        /// Returns a list of MWeightedTheme for the item bound to {fulltext}.
        /// </summary>
        public static IList<MWeightedTheme> ComputeThemes(MCode tmpthisinstance, Connection connection_)
        {
            return connection_.SendGet<IList<MWeightedTheme>>("/database/code({database})/fulltext/code({fulltext})/computethemes", new string[] { "fulltext" }, new IMessage[] { tmpthisinstance }, new string[0], new IMessage[0]);
        }

        /// <summary>
        /// Retry and Cancel act on one item and send a null body.
        /// </summary>
        public static void Retry(MCode tmpthisinstance, Connection connection_)
        {
            connection_.SendPost<Object>("/database/code({database})/fulltext/code({fulltext})/retry", new string[] { "fulltext" }, new IMessage[] { tmpthisinstance }, null);
        }

        public static void Cancel(MCode tmpthisinstance, Connection connection_)
        {
            connection_.SendPost<Object>("/database/code({database})/fulltext/code({fulltext})/cancel", new string[] { "fulltext" }, new IMessage[] { tmpthisinstance }, null);
        }
    }
}
