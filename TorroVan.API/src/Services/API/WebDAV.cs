using TorroVan.Types;
using TorroVan.Messages;

namespace TorroVan.Services.API
{
    /// <summary>
    /// Operations for WebDAV configuration parameters
    /// </summary>
    public class WebDAV
    {
        /// <summary>
        /// Private constructor: only static members are exposed.
        /// </summary>
        private WebDAV() { }

        
        /// <summary>
        /// Load the WebDAV configuration (global parameter)
        /// </summary>
        /// <param name="connection_">Connection (see Connection.Connect)</param>
        /// <returns>WebDAV configuration information</returns>
        public static MDatabaseWebDAVOptions LoadConfiguration(LowLevel.Connection connection_)
        {
            // Reads the same resource that SaveConfiguration writes.
            return connection_.SendGet<MDatabaseWebDAVOptions>("/database/code({database})/webdav/configuration", new string[] { }, new LowLevel.IMessage[] { }, new string[] {  }, new LowLevel.IMessage[] {  });
        }
        
        /// <summary>
        /// Save WebDAV configuration (global parameter). Please notice that this requires to stop/start the database API before changes take effect.
        /// </summary>
        /// <param name="webdavConfiguration_">Mutable message: WebDAV configuration to save</param>
        /// <param name="connection_">Connection (see Connection.Connect)</param>
        public static void SaveConfiguration(MDatabaseWebDAVOptions webdavConfiguration_, LowLevel.Connection connection_)
        {
            // A PUT replaces the stored configuration. Per the summary, the change only takes
            // effect after the database API restarts.
            connection_.SendPut<object>("/database/code({database})/webdav/configuration", new string[] { }, new LowLevel.IMessage[] { }, webdavConfiguration_);
        }
        
        /// <summary>
        /// Validate current database configuration for WebDAV usage (metadata fields)
        /// </summary>
        /// <param name="connection_">Connection (see Connection.Connect)</param>
        /// <returns>Immutable message : Status</returns>
        public static MBool ValidateWebDAVCompatibility(TorroVan.LowLevel.Connection connection_)
        {
            // A POST with no body. The boolean reply reports compatibility and changes no setting.
            return connection_.SendPost<MBool>("/database/code({database})/webdav/compatibility", new string[] { }, new LowLevel.IMessage[] { }, null);
        }
    }
}
