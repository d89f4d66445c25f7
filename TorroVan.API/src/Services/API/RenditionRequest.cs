/*
 * Static wrappers over the rendition-request REST endpoints under
 * /database/code({database})/renditionrequest, each one request through the given Connection.
 * Count and Search share a URL and are told apart by the format query value. Retry and cancel
 * exist both for one request, whose code fills {renditionrequest}, and in bulk with no code. The
 * configuration is read and written as the same MRenditionRequestConfiguration type.
 */
using System;
using System.Collections.Generic;

using TorroVan.LowLevel;
using TorroVan.Messages;
using TorroVan.Types;

namespace TorroVan.Services.API
{
    /// <summary>
    /// REST calls of the RenditionRequest service; only static members.
    /// </summary>
    public class RenditionRequest
    {
        /// <summary>
        /// Private so the class cannot be instantiated.
        /// </summary>
        private RenditionRequest()
        {
        }

        public static MInteger Count(MRenditionRequestSearchCriteria criteria_, Connection connection_)
        {
            // format=count returns an MInteger from the URL that Search queries with format=info.
            return connection_.SendGet<MInteger>("/database/code({database})/renditionrequest", new string[0], new IMessage[0], new string[] { "format", "criteria" }, new IMessage[] { new MCode("count"), criteria_ });
        }

        public static MRenditionRequestInfo Load(MCode renditionrequest_, Connection connection_)
        {
            return connection_.SendGet<MRenditionRequestInfo>("/database/code({database})/renditionrequest/code({renditionrequest})", new string[] { "renditionrequest" }, new IMessage[] { renditionrequest_ }, new string[0], new IMessage[0]);
        }

        public static IList<MRenditionRequestInfo> Search(MRenditionRequestSearchCriteria criteria_, Connection connection_)
        {
            return connection_.SendGet<IList<MRenditionRequestInfo>>("/database/code({database})/renditionrequest", new string[0], new IMessage[0], new string[] { "format", "criteria" }, new IMessage[] { new MCode("info"), criteria_ });
        }

        public static void RetryAll(Connection connection_)
        {
            // No code is sent, so only the database in the path scopes the request; the body is
            // null.
            connection_.SendPost<Object>("/database/code({database})/renditionrequest/retryall", new string[0], new IMessage[0], null);
        }

        public static void CancelAll(Connection connection_)
        {
            connection_.SendPost<Object>("/database/code({database})/renditionrequest/cancelall", new string[0], new IMessage[0], null);
        }

        public static MRenditionRequestConfiguration LoadConfiguration(Connection connection_)
        {
            return connection_.SendGet<MRenditionRequestConfiguration>("/database/code({database})/renditionrequest/loadconfiguration", new string[0], new IMessage[0], new string[0], new IMessage[0]);
        }

        public static void SaveConfiguration(MRenditionRequestConfiguration configuration_, Connection connection_)
        {
            // Takes the same type LoadConfiguration returns, so a loaded value can be edited and
            // sent back as the PUT body.
            connection_.SendPut<Object>("/database/code({database})/renditionrequest/saveconfiguration", new string[0], new IMessage[0], configuration_);
        }

        public static void Retry(MCode tmpthisinstance, Connection connection_)
        {
            // tmpthisinstance fills {renditionrequest}; the body is null and nothing is returned.
            connection_.SendPost<Object>("/database/code({database})/renditionrequest/code({renditionrequest})/retry", new string[] { "renditionrequest" }, new IMessage[] { tmpthisinstance }, null);
        }

        public static void Cancel(MCode tmpthisinstance, Connection connection_)
        {
            // Same path shape as Retry, ending in cancel.
            connection_.SendPost<Object>("/database/code({database})/renditionrequest/code({renditionrequest})/cancel", new string[] { "renditionrequest" }, new IMessage[] { tmpthisinstance }, null);
        }
    }
}
