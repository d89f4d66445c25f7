/*
 * Static calls for object classes of the current database: create, search, count, load, update,
 * Desactivate, Reactivate and delete, each one request through the given Connection.
 */
using System;
using System.Collections.Generic;

using TorroVan.LowLevel;
using TorroVan.Messages;
using TorroVan.Types;

namespace TorroVan.Services.API
{
    /// <summary>
    /// Object classes of the current database.
    /// </summary>
    public class DCObjectClass
    {
        /// <summary>
        /// Private; no instances are made.
        /// </summary>
        private DCObjectClass()
        {
        }

        /// <summary>
        /// Returns the new class's code, which Load, Update, Desactivate, Reactivate and Delete
        /// then take.
        /// </summary>
        public static MCode Create(MDCObjectClassCreateData data_, Connection connection_)
        {
            return connection_.SendPost<MCode>("/database/code({database})/dcobjectclass", new string[0], new IMessage[0], data_);
        }

        /// <summary>
        /// Search and Count send the same GET with the criteria as the single "criteria" query
        /// parameter; the two differ only in the type the reply is read into.
        /// </summary>
        public static IList<MDCObjectClassInfo> Search(MDCObjectClassSearchCriteria criteria_, Connection connection_)
        {
            return connection_.SendGet<IList<MDCObjectClassInfo>>("/database/code({database})/dcobjectclass", new string[0], new IMessage[0], new string[] { "criteria" }, new IMessage[] { criteria_ });
        }

        public static MInteger Count(MDCObjectClassSearchCriteria criteria_, Connection connection_)
        {
            return connection_.SendGet<MInteger>("/database/code({database})/dcobjectclass", new string[0], new IMessage[0], new string[] { "criteria" }, new IMessage[] { criteria_ });
        }

        public static MDCObjectClassInfo Load(MCode dcobjectclass_, Connection connection_)
        {
            return connection_.SendGet<MDCObjectClassInfo>("/database/code({database})/dcobjectclass/code({dcobjectclass})", new string[] { "dcobjectclass" }, new IMessage[] { dcobjectclass_ }, new string[0], new IMessage[0]);
        }

        /// <summary>
        /// The class code fills {dcobjectclass}; the update data goes as the PUT body.
        /// </summary>
        public static void Update(MCode tmpthisinstance, MDCObjectClassUpdateData data_, Connection connection_)
        {
            connection_.SendPut<Object>("/database/code({database})/dcobjectclass/code({dcobjectclass})", new string[] { "dcobjectclass" }, new IMessage[] { tmpthisinstance }, data_);
        }

        /// <summary>
        /// Desactivate and Reactivate post with a null body to sub-routes of the class; the class's
        /// code is all they send.
        /// </summary>
        public static void Desactivate(MCode tmpthisinstance, Connection connection_)
        {
            connection_.SendPost<Object>("/database/code({database})/dcobjectclass/code({dcobjectclass})/desactivate", new string[] { "dcobjectclass" }, new IMessage[] { tmpthisinstance }, null);
        }

        public static void Reactivate(MCode tmpthisinstance, Connection connection_)
        {
            connection_.SendPost<Object>("/database/code({database})/dcobjectclass/code({dcobjectclass})/reactivate", new string[] { "dcobjectclass" }, new IMessage[] { tmpthisinstance }, null);
        }

        /// <summary>
        /// Delete uses the same URL as Load and Update, with the DELETE verb.
        /// </summary>
        public static void Delete(MCode tmpthisinstance, Connection connection_)
        {
            connection_.SendDelete<Object>("/database/code({database})/dcobjectclass/code({dcobjectclass})", new string[] { "dcobjectclass" }, new IMessage[] { tmpthisinstance });
        }
    }
}
