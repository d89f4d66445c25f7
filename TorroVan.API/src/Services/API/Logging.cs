/*
 * Static wrappers over the logging REST endpoints under /database/code({database})/logging, one
 * request per call through the given Connection. Search lists entries as short data, while Load
 * fetches the full data of one entry by the code that fills {logging}. The logging configuration
 * is read by a GET and written by a PUT of the same type.
 */
using System;
using System.Collections.Generic;

using TorroVan.LowLevel;
using TorroVan.Messages;
using TorroVan.Types;

namespace TorroVan.Services.API
{
    /// <summary>
    /// REST calls of the Logging service; only static members.
    /// </summary>
    public class Logging
    {
        /// <summary>
        /// Private so the class cannot be instantiated.
        /// </summary>
        private Logging()
        {
        }

        public static MInteger Count(MLoggingSearchCriteria criteria_, Connection connection_)
        {
            // Same URL as Search: format=count yields an MInteger, and format=info yields the
            // short-data list.
            return connection_.SendGet<MInteger>("/database/code({database})/logging", new string[0], new IMessage[0], new string[] { "format", "criteria" }, new IMessage[] { new MCode("count"), criteria_ });
        }

        public static IList<MLoggingShortData> Search(MLoggingSearchCriteria criteria_, Connection connection_)
        {
            return connection_.SendGet<IList<MLoggingShortData>>("/database/code({database})/logging", new string[0], new IMessage[0], new string[] { "format", "criteria" }, new IMessage[] { new MCode("info"), criteria_ });
        }

        public static MLoggingData Load(MCode logging_, Connection connection_)
        {
            return connection_.SendGet<MLoggingData>("/database/code({database})/logging/code({logging})", new string[] { "logging" }, new IMessage[] { logging_ }, new string[0], new IMessage[0]);
        }

        public static void SaveConfiguration(MLoggingConfiguration configuration_, Connection connection_)
        {
            // No placeholder other than {database} is used; configuration_ is the whole PUT body.
            connection_.SendPut<Object>("/database/code({database})/logging/saveconfiguration", new string[0], new IMessage[0], configuration_);
        }

        public static MLoggingConfiguration LoadConfiguration(Connection connection_)
        {
            return connection_.SendGet<MLoggingConfiguration>("/database/code({database})/logging/loadconfiguration", new string[0], new IMessage[0], new string[0], new IMessage[0]);
        }
    }
}
