/*
 * Exposes storage-engine operations as single HTTP calls on a Connection under
 * /database/code({database})/storageengine. Count, SearchCode and SearchInfo send the same GET
 * with the same "criteria" query and no format parameter, so on the client side they differ only
 * in the type the response is read into. Instance operations take an engine code that fills
 * {storageengine}, while Load uses a longer path with a {storageengines} placeholder.
 * Configuration is read with GET, replaced with PUT and removed with DELETE, each through its own
 * sub-path.
 */
using System;
using System.Collections.Generic;

using TorroVan.LowLevel;
using TorroVan.Messages;
using TorroVan.Types;

namespace TorroVan.Services.API
{
    /// <summary>
    /// Storage engines.
    /// </summary>
    public class StorageEngines
    {
        /// <summary>
        /// Private, so no code outside the class can create an instance; all members are static.
        /// </summary>
        private StorageEngines()
        {
        }

        public static MInteger Count(MStorageEngineSearchCriteria criteria_, Connection connection_)
        {
            return connection_.SendGet<MInteger>("/database/code({database})/storageengine", new string[0], new IMessage[0], new string[] { "criteria" }, new IMessage[] { criteria_ });
        }

        public static IList<MCode> SearchCode(MStorageEngineSearchCriteria criteria_, Connection connection_)
        {
            return connection_.SendGet<IList<MCode>>("/database/code({database})/storageengine", new string[0], new IMessage[0], new string[] { "criteria" }, new IMessage[] { criteria_ });
        }

        public static IList<MStorageEngineInfo> SearchInfo(MStorageEngineSearchCriteria criteria_, Connection connection_)
        {
            return connection_.SendGet<IList<MStorageEngineInfo>>("/database/code({database})/storageengine", new string[0], new IMessage[0], new string[] { "criteria" }, new IMessage[] { criteria_ });
        }

        public static MStorageEngineInfo Load(MCode storageengines_, Connection connection_)
        {
            // This path has an extra storageengines segment and its own placeholder name, and the
            // entry in the names array must match that placeholder exactly.
            return connection_.SendGet<MStorageEngineInfo>("/database/code({database})/storageengine/storageengines/code({storageengines})", new string[] { "storageengines" }, new IMessage[] { storageengines_ }, new string[0], new IMessage[0]);
        }

        public static void ActivateReadOnly(MCode tmpthisinstance, Connection connection_)
        {
            // The POST carries no body; the engine is identified only by its code in the path.
            connection_.SendPost<Object>("/database/code({database})/storageengine/code({storageengine})/activatereadonly", new string[] { "storageengine" }, new IMessage[] { tmpthisinstance }, null);
        }

        public static void Desactivate(MCode tmpthisinstance, Connection connection_)
        {
            connection_.SendPost<Object>("/database/code({database})/storageengine/code({storageengine})/desactivate", new string[] { "storageengine" }, new IMessage[] { tmpthisinstance }, null);
        }

        public static void Reactivate(MCode tmpthisinstance, Connection connection_)
        {
            connection_.SendPost<Object>("/database/code({database})/storageengine/code({storageengine})/reactivate", new string[] { "storageengine" }, new IMessage[] { tmpthisinstance }, null);
        }

        public static MEngineConfiguration LoadConfiguration(MCode tmpthisinstance, Connection connection_)
        {
            return connection_.SendGet<MEngineConfiguration>("/database/code({database})/storageengine/code({storageengine})/loadconfiguration", new string[] { "storageengine" }, new IMessage[] { tmpthisinstance }, new string[0], new IMessage[0]);
        }

        public static void UpdateConfiguration(MCode tmpthisinstance, MEngineConfiguration configuration_, Connection connection_)
        {
            // The whole configuration object goes in the PUT body. LoadConfiguration returns the
            // same type, so a caller can load it, edit it and send it back.
            connection_.SendPut<Object>("/database/code({database})/storageengine/code({storageengine})/updateconfiguration", new string[] { "storageengine" }, new IMessage[] { tmpthisinstance }, configuration_);
        }

        public static void DeleteConfiguration(MCode tmpthisinstance, Connection connection_)
        {
            connection_.SendDelete<Object>("/database/code({database})/storageengine/code({storageengine})/deleteconfiguration", new string[] { "storageengine" }, new IMessage[] { tmpthisinstance });
        }
    }
}
