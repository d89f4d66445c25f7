/*
 * Static wrappers for the LTA transfer and request endpoints under /database/code({database})/lta,
 * each sending one request through the given Connection. Transfers and requests each have a count
 * call and a search call that take the same criteria type, sent as the "criteria" query parameter.
 * Retry and cancel come in two scopes: the whole set with no parameters, or one request whose code
 * fills {request}.
 */
using System;
using System.Collections.Generic;

using TorroVan.LowLevel;
using TorroVan.Messages;
using TorroVan.Types;

namespace TorroVan.Services.API
{
    /// <summary>
    /// REST calls of the LTA service; only static members.
    /// </summary>
    public class LTA
    {
        /// <summary>
        /// Private so the class is never instantiated.
        /// </summary>
        private LTA()
        {
        }

        public static MInteger CountTransfers(MLTATransferSearchCriteria criteria_, Connection connection_)
        {
            // Unlike services that share one URL and switch on format, counting and searching use
            // distinct paths here.
            return connection_.SendGet<MInteger>("/database/code({database})/lta/counttransfers", new string[0], new IMessage[0], new string[] { "criteria" }, new IMessage[] { criteria_ });
        }

        public static IList<MLTATransferInfo> SearchTransfers(MLTATransferSearchCriteria criteria_, Connection connection_)
        {
            return connection_.SendGet<IList<MLTATransferInfo>>("/database/code({database})/lta/searchtransfers", new string[0], new IMessage[0], new string[] { "criteria" }, new IMessage[] { criteria_ });
        }

        public static MInteger CountRequests(MLTARequestSearchCriteria criteria_, Connection connection_)
        {
            return connection_.SendGet<MInteger>("/database/code({database})/lta/countrequests", new string[0], new IMessage[0], new string[] { "criteria" }, new IMessage[] { criteria_ });
        }

        public static IList<MLTARequestInfo> SearchRequests(MLTARequestSearchCriteria criteria_, Connection connection_)
        {
            return connection_.SendGet<IList<MLTARequestInfo>>("/database/code({database})/lta/searchrequests", new string[0], new IMessage[0], new string[] { "criteria" }, new IMessage[] { criteria_ });
        }

        public static void RetryAllRequests(Connection connection_)
        {
            // No request code is sent, only the database path, so nothing selects an individual
            // request.
            connection_.SendPost<Object>("/database/code({database})/lta/retryallrequests", new string[0], new IMessage[0], null);
        }

        public static void CancelAllRequests(Connection connection_)
        {
            connection_.SendPost<Object>("/database/code({database})/lta/cancelallrequests", new string[0], new IMessage[0], null);
        }

        public static void RetryRequest(MCode request_, Connection connection_)
        {
            // request_ fills {request}; the body is null and the result is ignored.
            connection_.SendPost<Object>("/database/code({database})/lta/request/code({request})/retryrequest", new string[] { "request" }, new IMessage[] { request_ }, null);
        }

        public static void CancelRequest(MCode request_, Connection connection_)
        {
            connection_.SendPost<Object>("/database/code({database})/lta/request/code({request})/cancelrequest", new string[] { "request" }, new IMessage[] { request_ }, null);
        }
    }
}
