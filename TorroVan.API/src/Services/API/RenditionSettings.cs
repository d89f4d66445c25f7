/*
 * Static wrappers over the rendition-settings REST endpoints under
 * /database/code({database})/renditionsettings, one request per call through the given Connection.
 * Create returns the MCode that Load and the per-item calls use to fill {renditionsettings}.
 * Search and Count share a URL told apart by the format query value. The item calls split into a
 * PUT for data, null-body POSTs for Desactivate and Reactivate, and a DELETE.
 */
using System;
using System.Collections.Generic;

using TorroVan.LowLevel;
using TorroVan.Messages;
using TorroVan.Types;

namespace TorroVan.Services.API
{
    /// <summary>
    /// REST calls of the RenditionSettings service; only static members.
    /// </summary>
    public class RenditionSettings
    {
        /// <summary>
        /// Private so no instance can be created.
        /// </summary>
        private RenditionSettings()
        {
        }

        public static MCode Create(MRenditionSettingsCreateData renditionSettings_, Connection connection_)
        {
            // renditionSettings_ is the POST body; the returned MCode identifies the created
            // settings.
            return connection_.SendPost<MCode>("/database/code({database})/renditionsettings", new string[0], new IMessage[0], renditionSettings_);
        }

        public static IList<MRenditionSettingsInfo> Search(MRenditionSettingsSearchCriteria criteria_, Connection connection_)
        {
            // format=info returns the info list; Count uses format=count on the same URL for an
            // MInteger.
            return connection_.SendGet<IList<MRenditionSettingsInfo>>("/database/code({database})/renditionsettings", new string[0], new IMessage[0], new string[] { "format", "criteria" }, new IMessage[] { new MCode("info"), criteria_ });
        }

        public static MInteger Count(MRenditionSettingsSearchCriteria criteria_, Connection connection_)
        {
            return connection_.SendGet<MInteger>("/database/code({database})/renditionsettings", new string[0], new IMessage[0], new string[] { "format", "criteria" }, new IMessage[] { new MCode("count"), criteria_ });
        }

        public static MRenditionSettingsInfo Load(MCode renditionsettings_, Connection connection_)
        {
            return connection_.SendGet<MRenditionSettingsInfo>("/database/code({database})/renditionsettings/code({renditionsettings})", new string[] { "renditionsettings" }, new IMessage[] { renditionsettings_ }, new string[0], new IMessage[0]);
        }

        public static void Update(MCode tmpthisinstance, MRenditionSettingsData renditionSettingsData_, Connection connection_)
        {
            // tmpthisinstance fills {renditionsettings}; renditionSettingsData_ is the PUT body.
            connection_.SendPut<Object>("/database/code({database})/renditionsettings/code({renditionsettings})", new string[] { "renditionsettings" }, new IMessage[] { tmpthisinstance }, renditionSettingsData_);
        }

        public static void Desactivate(MCode tmpthisinstance, Connection connection_)
        {
            // POST with a null body to an action path, so the code in the path is the only input.
            connection_.SendPost<Object>("/database/code({database})/renditionsettings/code({renditionsettings})/desactivate", new string[] { "renditionsettings" }, new IMessage[] { tmpthisinstance }, null);
        }

        public static void Reactivate(MCode tmpthisinstance, Connection connection_)
        {
            connection_.SendPost<Object>("/database/code({database})/renditionsettings/code({renditionsettings})/reactivate", new string[] { "renditionsettings" }, new IMessage[] { tmpthisinstance }, null);
        }

        public static void Delete(MCode tmpthisinstance, Connection connection_)
        {
            // DELETE on the item path; the Object result is discarded.
            connection_.SendDelete<Object>("/database/code({database})/renditionsettings/code({renditionsettings})", new string[] { "renditionsettings" }, new IMessage[] { tmpthisinstance });
        }
    }
}
