using System;
using System.Collections.Generic;

using TorroVan.LowLevel;
using TorroVan.Messages;

namespace TorroVan.Services.API
{
    /// <summary>
    /// Class representing an authentication method
    /// </summary>
    public class AuthenticationMethod
    {
        /// <summary>
        /// The private constructor blocks instances. All calls are static.
        /// </summary>
        private AuthenticationMethod()
        {
        }

        /// <summary>
        /// Load authentication configuration main data
        /// </summary>
        /// <param name="connection_">IRIS API connection</param>
        /// <returns>authentication configuration main data</returns>
        public static MAuthenticationMethodConfigurationMain LoadMainConfiguration(Connection connection_)
        {
            // The main configuration has its own "configuration" segment, which is separate from
            // per-method codes.
            return connection_.SendGet<MAuthenticationMethodConfigurationMain>("/database/code({database})/authenticationmethod/configuration", new string[0], new IMessage[0], new string[0], new IMessage[0]);
        }

        /// <summary>
        /// Save authentication configuration main data
        /// </summary>
        /// <param name="configuration_">new authentication configuration main data</param>
        /// <param name="connection_">IRIS API connection</param>
        public static void SaveMainConfiguration(MAuthenticationMethodConfigurationMain configuration_, Connection connection_)
        {
            // Saving uses PUT, so the sent object replaces the stored main configuration.
            connection_.SendPut<Object>("/database/code({database})/authenticationmethod/configuration", new string[0], new IMessage[0], configuration_);
        }

        /// <summary>
        /// Search authentication methods
        /// </summary>
        /// <param name="connection_">IRIS API connection</param>
        /// <returns>list of authentication methods found</returns>
        public static IList<MCode> Search(Connection connection_)
        {
            // Only method codes are returned. Load gives the details of each one.
            return connection_.SendGet<IList<MCode>>("/database/code({database})/authenticationmethod", new string[0], new IMessage[0], new string[0], new IMessage[0]);
        }

        /// <summary>
        /// Load information about an authentication method
        /// </summary>
        /// <param name="authenticationmethod_">authentication method Id</param>
        /// <param name="connection_">IRIS API connection</param>
        /// <returns>authentication method information</returns>
        public static IList<MAuthenticationMethodConfigurationBase> Load(MCode authenticationmethod_, Connection connection_)
        {
            // One method id can return several configuration entries, hence the list.
            return connection_.SendGet<IList<MAuthenticationMethodConfigurationBase>>("/database/code({database})/authenticationmethod/code({authenticationmethod})", new string[] { "authenticationmethod" }, new IMessage[] { authenticationmethod_ }, new string[0], new IMessage[0]);
        }

        /// <summary>
        /// Update an authentication method
        /// </summary>
        /// <param name="authenticationmethod_">Id of the authentication method to update</param>
        /// <param name="authenticationMethod_">New authentication method</param>
        /// <param name="connection_">IRIS API connection</param>
        public static void Update(MCode authenticationmethod_, MAuthenticationMethodConfigurationBase authenticationMethod_, Connection connection_)
        {
            // The body is a single configuration object, although Load returns a list for the same
            // path.
            connection_.SendPut<Object>("/database/code({database})/authenticationmethod/code({authenticationmethod})", new string[] { "authenticationmethod" }, new IMessage[] { authenticationmethod_ }, authenticationMethod_);
        }

        /// <summary>
        /// Delete an authentication method
        /// </summary>
        /// <param name="authenticationmethod_">Id of the authentication method to delete</param>
        /// <param name="connection_">IRIS API connection</param>
        public static void Delete(MCode authenticationmethod_, Connection connection_)
        {
            // Deletion is addressed by the same path as Load and Update.
            connection_.SendDelete<Object>("/database/code({database})/authenticationmethod/code({authenticationmethod})", new string[] { "authenticationmethod" }, new IMessage[] { authenticationmethod_ });
        }
    }
}
