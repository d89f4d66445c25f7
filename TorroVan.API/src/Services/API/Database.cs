/*
 * Static wrappers for server-level database operations, each sending one request through the
 * Connection and returning the decoded reply. Unlike the other classes here, the collection routes
 * sit directly under /database, and the per-database routes bind {database} explicitly from the
 * MCode argument. Register returns the MCode that Load and every instance method take to fill that
 * placeholder.
 */
using System;
using System.Collections.Generic;

using TorroVan.LowLevel;
using TorroVan.Messages;
using TorroVan.Types;

namespace TorroVan.Services.API
{
    /// <summary>
    /// Databases of the server: registration, loading and configuration.
    /// </summary>
    public class Database
    {
        /// <summary>
        /// Private so the type is never instantiated; all members are static.
        /// </summary>
        private Database()
        {
        }

        /// <summary>
        /// Count and Search send the same /database route and criteria query; only the result type
        /// asked of SendGet differs.
        /// </summary>
        public static MInteger Count(MDatabaseSearchCriteria criteria_, Connection connection_)
        {
            return connection_.SendGet<MInteger>("/database", new string[0], new IMessage[0], new string[] { "criteria" }, new IMessage[] { criteria_ });
        }

        public static IList<MDatabaseInfo> Search(MDatabaseSearchCriteria criteria_, Connection connection_)
        {
            return connection_.SendGet<IList<MDatabaseInfo>>("/database", new string[0], new IMessage[0], new string[] { "criteria" }, new IMessage[] { criteria_ });
        }

        /// <summary>
        /// A separate searchfullinfo route returns MDatabaseFullInfo entries instead of
        /// MDatabaseInfo.
        /// </summary>
        public static IList<MDatabaseFullInfo> SearchFullInfo(MDatabaseSearchCriteria criteria_, Connection connection_)
        {
            return connection_.SendGet<IList<MDatabaseFullInfo>>("/database/searchfullinfo", new string[0], new IMessage[0], new string[] { "criteria" }, new IMessage[] { criteria_ });
        }

        /// <summary>
        /// Here the caller's code fills {database}, so any database can be loaded by its code.
        /// </summary>
        public static MDatabaseInfo Load(MCode database_, Connection connection_)
        {
            return connection_.SendGet<MDatabaseInfo>("/database/code({database})", new string[] { "database" }, new IMessage[] { database_ }, new string[0], new IMessage[0]);
        }

        /// <summary>
        /// POSTs the creation data to /database/register and returns the MCode from the reply.
        /// </summary>
        public static MCode Register(MDatabaseCreateData data_, Connection connection_)
        {
            return connection_.SendPost<MCode>("/database/register", new string[0], new IMessage[0], data_);
        }

        /// <summary>
        /// No path or query values at all: four empty arrays, and the reply is a list of MString,
        /// as with GetTemplates below.
        /// </summary>
        public static IList<MString> GetScripts(Connection connection_)
        {
            return connection_.SendGet<IList<MString>>("/database/getscripts", new string[0], new IMessage[0], new string[0], new IMessage[0]);
        }

        public static IList<MString> GetTemplates(Connection connection_)
        {
            return connection_.SendGet<IList<MString>>("/database/gettemplates", new string[0], new IMessage[0], new string[0], new IMessage[0]);
        }

        /// <summary>
        /// Both license calls bind tmpthisinstance to {database} and differ only in route segment
        /// and result type.
        /// </summary>
        public static MLicenseInformation GetLicenseInformation(MCode tmpthisinstance, Connection connection_)
        {
            return connection_.SendGet<MLicenseInformation>("/database/code({database})/getlicenseinformation", new string[] { "database" }, new IMessage[] { tmpthisinstance }, new string[0], new IMessage[0]);
        }

        public static MLicenseRuntimeInformation GetLicenseRuntimeInformation(MCode tmpthisinstance, Connection connection_)
        {
            return connection_.SendGet<MLicenseRuntimeInformation>("/database/code({database})/getlicenseruntimeinformation", new string[] { "database" }, new IMessage[] { tmpthisinstance }, new string[0], new IMessage[0]);
        }

        /// <summary>
        /// PUTs the data to the same route Load reads; the reply is discarded.
        /// </summary>
        public static void Update(MCode tmpthisinstance, MDatabaseData data_, Connection connection_)
        {
            connection_.SendPut<Object>("/database/code({database})", new string[] { "database" }, new IMessage[] { tmpthisinstance }, data_);
        }

        /// <summary>
        /// Reactivate and Desactivate POST a null body, so the route segment alone names the
        /// action.
        /// </summary>
        public static void Reactivate(MCode tmpthisinstance, Connection connection_)
        {
            connection_.SendPost<Object>("/database/code({database})/reactivate", new string[] { "database" }, new IMessage[] { tmpthisinstance }, null);
        }

        public static void Desactivate(MCode tmpthisinstance, Connection connection_)
        {
            connection_.SendPost<Object>("/database/code({database})/desactivate", new string[] { "database" }, new IMessage[] { tmpthisinstance }, null);
        }

        /// <summary>
        /// Uses SendDelete on an unregister sub-route, not on the database route itself.
        /// </summary>
        public static void Unregister(MCode tmpthisinstance, Connection connection_)
        {
            connection_.SendDelete<Object>("/database/code({database})/unregister", new string[] { "database" }, new IMessage[] { tmpthisinstance });
        }

        /// <summary>
        /// Language changes use POST to add, PUT to update and POST again to delete, because
        /// SendDelete takes no body to carry the language.
        /// </summary>
        public static void AddLanguage(MCode tmpthisinstance, MDatabaseLanguageToAdd languageToAdd_, Connection connection_)
        {
            connection_.SendPost<Object>("/database/code({database})/addlanguage", new string[] { "database" }, new IMessage[] { tmpthisinstance }, languageToAdd_);
        }

        public static void UpdateLanguage(MCode tmpthisinstance, MDatabaseLanguageToUpdate languageToUpdate_, Connection connection_)
        {
            connection_.SendPut<Object>("/database/code({database})/updatelanguage", new string[] { "database" }, new IMessage[] { tmpthisinstance }, languageToUpdate_);
        }

        /// <summary>
        /// The language to remove travels as the POST body.
        /// </summary>
        public static void DeleteLanguage(MCode tmpthisinstance, MDatabaseLanguage languageToDelete_, Connection connection_)
        {
            connection_.SendPost<Object>("/database/code({database})/deletelanguage", new string[] { "database" }, new IMessage[] { tmpthisinstance }, languageToDelete_);
        }

        /// <summary>
        /// Install sends the options as the body; Upgrade below sends a null body.
        /// </summary>
        public static void Install(MCode tmpthisinstance, MDatabaseConfigurationInstallOptions installOptions_, Connection connection_)
        {
            connection_.SendPost<Object>("/database/code({database})/install", new string[] { "database" }, new IMessage[] { tmpthisinstance }, installOptions_);
        }

        public static void Upgrade(MCode tmpthisinstance, Connection connection_)
        {
            connection_.SendPost<Object>("/database/code({database})/upgrade", new string[] { "database" }, new IMessage[] { tmpthisinstance }, null);
        }
    }
}
