using System.Collections.Generic;

using TorroVan.Types;
using TorroVan.Messages;

namespace TorroVan.Services.API
{
    /// <summary>
    /// <para>Management of the thumbnail definitions</para>
    /// <para>Types of a thumbnail definition: video / image</para>
    /// <para>It is possible to restrain the usage of a definition to a list of locations (configuration site codes)</para>
    /// <para>For each of the media types, the definition of the thumbnails can NOT be logically deleted, only activated or desactivated</para>
    /// </summary>
    public class ThumbnailSettings
    {
        /// <summary>
        /// Private constructor: the class is only a holder for static calls and is never
        /// instantiated.
        /// </summary>
        private ThumbnailSettings() { }



        /// <summary>
        /// Create thumbnail settings
        /// </summary>
        /// <param name="thumbnail_">Mutable message: settings to create (fields used for creation, see doc of the MThumbnailSettingsCreateData type)</param>
        /// <param name="connection_">Connection (see Connection.Connect)</param>
        /// <returns>Message (code): info on the newly created settings: LogicalId property = code of thumbnail settings</returns>
        public static MCode Create(MThumbnailSettingsCreateData thumbnail_, TorroVan.LowLevel.Connection connection_)
        {
            // The body carries the creation fields. The returned code is what Load, Update,
            // Desactivate, Reactivate and Delete take in the {thumbnailsettings} path segment.
            return connection_.SendPost<MCode>("/database/code({database})/thumbnailsettings", new string[] { }, new TorroVan.LowLevel.IMessage[] { }, thumbnail_);
        }

        /// <summary>
        /// Count thumbnail settings
        /// </summary>
        /// <param name="searchCriteria_">Mutable message: search criteria</param>
        /// <param name="connection_">Connection (see Connection.Connect)</param>
        /// <returns>Message (thumbnail settings count): count</returns>
        public static MInteger Count(MThumbnailSettingsSearchCriteria searchCriteria_, TorroVan.LowLevel.Connection connection_)
        {
            // Count and Search use the same URL. The "format" query value ("count" or "info") is
            // what selects the shape of the reply. The names in the query-name array pair by
            // position with the messages array, so both arrays must keep the same order and
            // length.
            return connection_.SendGet<MInteger>("/database/code({database})/thumbnailsettings", new string[] { }, new TorroVan.LowLevel.IMessage[] { }, new string[] { "format", "searchCriteria" }, new TorroVan.LowLevel.IMessage[] { new MCode("count"), searchCriteria_ });
        }

        /// <summary>
        /// Search thumbnail settings
        /// </summary>
        /// <param name="searchCriteria_">Message (thumbnail settings search criteria): search criteria</param>
        /// <param name="connection_">Connection (see Connection.Connect)</param>
        /// <returns>Message (collection of thumbnail settings of info): info</returns>
        public static IList<MThumbnailSettingsInfo> Search(MThumbnailSettingsSearchCriteria searchCriteria_, TorroVan.LowLevel.Connection connection_)
        {
            // Same URL and criteria as Count, but "format" is "info", so the reply is a list of
            // info messages instead of a single integer.
            return connection_.SendGet<IList<MThumbnailSettingsInfo>>("/database/code({database})/thumbnailsettings", new string[] { }, new TorroVan.LowLevel.IMessage[] { }, new string[] { "format", "searchCriteria" }, new TorroVan.LowLevel.IMessage[] { new MCode("info"), searchCriteria_ });
        }
        /// <summary>
        /// Load thumbnail settings
        /// </summary>
        /// <param name="thumbnailsettings_">Message (code): code of the settings to load</param>
        /// <param name="connection_">Connection (see Connection.Connect)</param>
        /// <returns>Message (thumbnail settings info): info</returns>
        public static MThumbnailSettingsInfo Load(MCode thumbnailsettings_, TorroVan.LowLevel.Connection connection_)
        {
            // Each name in the path-name array replaces the matching {placeholder} in the URL,
            // paired by position with the message array. {database} is never listed here, so the
            // connection fills it.
            return connection_.SendGet<MThumbnailSettingsInfo>("/database/code({database})/thumbnailsettings/code({thumbnailsettings})", new string[] { "thumbnailsettings" }, new TorroVan.LowLevel.IMessage[] { thumbnailsettings_ }, new string[] { }, new TorroVan.LowLevel.IMessage[] { });
        }

        /// <summary>
        /// Update thumbnail settings
        /// </summary>
        /// <param name="thumbnailsettings_">Message (code): code of the settings to update</param>
        /// <param name="thumbnail_">Mutable message: data to update (fields used for updating, see doc of the MThumbnailSettingsData type)</param>
        /// <param name="connection_">Connection (see Connection.Connect)</param>
        public static void Update(MCode thumbnailsettings_, MThumbnailSettingsData thumbnail_, TorroVan.LowLevel.Connection connection_)
        {
            // The update goes out as a POST on the item URL, not a PUT. Only the fields the data
            // message carries are sent.
            connection_.SendPost<object>("/database/code({database})/thumbnailsettings/code({thumbnailsettings})", new string[] { "thumbnailsettings" }, new TorroVan.LowLevel.IMessage[] { thumbnailsettings_ }, thumbnail_);
        }

        /// <summary>
        /// Deactivation is the way to withdraw a definition without removing it. The POST has no
        /// body, and the action comes from the path suffix.
        /// </summary>
        public static void Desactivate(MCode thumbnailsettings_, TorroVan.LowLevel.Connection connection_)
        {
            connection_.SendPost<object>("/database/code({database})/thumbnailsettings/code({thumbnailsettings})/desactivate", new string[] { "thumbnailsettings" }, new TorroVan.LowLevel.IMessage[] { thumbnailsettings_ }, null);
        }
        /// <summary>
        /// Reverses Desactivate on the same code. The POST has no body.
        /// </summary>
        public static void Reactivate(MCode thumbnailsettings_, TorroVan.LowLevel.Connection connection_)
        {
            connection_.SendPost<object>("/database/code({database})/thumbnailsettings/code({thumbnailsettings})/reactivate", new string[] { "thumbnailsettings" }, new TorroVan.LowLevel.IMessage[] { thumbnailsettings_ }, null);
        }
        /// <summary>
        /// Sends an HTTP DELETE on the item URL with no body, unlike the activation calls, which
        /// are POSTs.
        /// </summary>
        public static void Delete(MCode thumbnailsettings_, TorroVan.LowLevel.Connection connection_)
        {
            connection_.SendDelete<object>("/database/code({database})/thumbnailsettings/code({thumbnailsettings})", new string[] { "thumbnailsettings" }, new TorroVan.LowLevel.IMessage[] { thumbnailsettings_ });
        }
    }
}
