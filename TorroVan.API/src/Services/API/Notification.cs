/*
 * Static wrappers over the notification REST endpoints under
 * /database/code({database})/notification, each one request through the supplied Connection.
 * Create returns the MCode that Load, Update and Delete use to fill {notification}. Count and
 * Search share a URL told apart by the format query value. The database-wide configuration is an
 * MDatabaseMarkUnreadOptions, read by GET and written by PUT on its own paths. It is separate from
 * the per-notification MNotificationOptions sent by Update.
 */
using System;
using System.Collections.Generic;

using TorroVan.LowLevel;
using TorroVan.Messages;
using TorroVan.Types;

namespace TorroVan.Services.API
{
    /// <summary>
    /// REST calls of the Notification service; only static members.
    /// </summary>
    public class Notification
    {
        /// <summary>
        /// Private so no instance can be created.
        /// </summary>
        private Notification()
        {
        }

        public static MCode Create(MNotificationCreateData definition_, Connection connection_)
        {
            return connection_.SendPost<MCode>("/database/code({database})/notification", new string[0], new IMessage[0], definition_);
        }

        public static MInteger Count(MNotificationSearchCriteria criteria_, Connection connection_)
        {
            // format=count makes the shared URL return an MInteger; Search passes format=info for
            // the info list.
            return connection_.SendGet<MInteger>("/database/code({database})/notification", new string[0], new IMessage[0], new string[] { "format", "criteria" }, new IMessage[] { new MCode("count"), criteria_ });
        }

        public static IList<MNotificationInfo> Search(MNotificationSearchCriteria criteria_, Connection connection_)
        {
            return connection_.SendGet<IList<MNotificationInfo>>("/database/code({database})/notification", new string[0], new IMessage[0], new string[] { "format", "criteria" }, new IMessage[] { new MCode("info"), criteria_ });
        }

        public static MNotificationInfo Load(MCode notification_, Connection connection_)
        {
            return connection_.SendGet<MNotificationInfo>("/database/code({database})/notification/code({notification})", new string[] { "notification" }, new IMessage[] { notification_ }, new string[0], new IMessage[0]);
        }

        public static MDatabaseMarkUnreadOptions LoadConfiguration(Connection connection_)
        {
            // No per-notification code is sent; the configuration is addressed only by the
            // database in the path.
            return connection_.SendGet<MDatabaseMarkUnreadOptions>("/database/code({database})/notification/loadconfiguration", new string[0], new IMessage[0], new string[0], new IMessage[0]);
        }

        public static void SaveConfiguration(MDatabaseMarkUnreadOptions markUnreadConfiguration_, Connection connection_)
        {
            connection_.SendPut<Object>("/database/code({database})/notification/saveconfiguration", new string[0], new IMessage[0], markUnreadConfiguration_);
        }

        public static void Update(MCode tmpthisinstance, MNotificationOptions data_, Connection connection_)
        {
            // tmpthisinstance fills {notification}; data_ is the PUT body.
            connection_.SendPut<Object>("/database/code({database})/notification/code({notification})", new string[] { "notification" }, new IMessage[] { tmpthisinstance }, data_);
        }

        public static void Delete(MCode tmpthisinstance, Connection connection_)
        {
            // DELETE on the notification path; the Object result is discarded.
            connection_.SendDelete<Object>("/database/code({database})/notification/code({notification})", new string[] { "notification" }, new IMessage[] { tmpthisinstance });
        }
    }
}
