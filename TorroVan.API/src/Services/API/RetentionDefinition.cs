/*
 * Wraps each retention-definition operation as one HTTP call on a Connection, under the path
 * /database/code({database})/retentiondefinition. Each method builds a path template, an array of
 * placeholder names with a matching array of values, optional query names and values, and an
 * optional body, then hands them to the connection's SendGet, SendPost, SendPut or SendDelete.
 * Create returns the new code, and a caller passes that code as the first argument of Load,
 * Update, Desactivate, Reactivate or Delete to fill {retentiondefinition}. The {database}
 * placeholder is never named in these arrays, so these methods leave its value to the connection.
 */
using System;
using System.Collections.Generic;

using TorroVan.LowLevel;
using TorroVan.Messages;
using TorroVan.Types;

namespace TorroVan.Services.API
{
    /// <summary>
    /// REST calls of the RetentionDefinition service; only static members.
    /// </summary>
    public class RetentionDefinition
    {
        private RetentionDefinition()
        {
        }

        public static MCode Create(MRetentionDefinitionCreateData definition_, Connection connection_)
        {
            return connection_.SendPost<MCode>("/database/code({database})/retentiondefinition", new string[0], new IMessage[0], definition_);
        }

        public static IList<MRetentionDefinitionInfo> Search(MRetentionDefinitionSearchCriteria searchCriteria_, Connection connection_)
        {
            // Search and Count hit the same path with the same criteria. Only the "format" query
            // value differs, "info" here and "count" in Count, and this call reads the response as
            // a list of info records instead of an integer.
            return connection_.SendGet<IList<MRetentionDefinitionInfo>>("/database/code({database})/retentiondefinition", new string[0], new IMessage[0], new string[] { "format", "searchcriteria" }, new IMessage[] { new MCode("info"), searchCriteria_ });
        }

        public static MInteger Count(MRetentionDefinitionSearchCriteria searchCriteria_, Connection connection_)
        {
            return connection_.SendGet<MInteger>("/database/code({database})/retentiondefinition", new string[0], new IMessage[0], new string[] { "format", "searchcriteria" }, new IMessage[] { new MCode("count"), searchCriteria_ });
        }

        public static MRetentionDefinitionInfo Load(MCode retentiondefinition_, Connection connection_)
        {
            return connection_.SendGet<MRetentionDefinitionInfo>("/database/code({database})/retentiondefinition/code({retentiondefinition})", new string[] { "retentiondefinition" }, new IMessage[] { retentiondefinition_ }, new string[0], new IMessage[0]);
        }

        /// <summary>
        /// The first argument is the code of the definition to change and fills
        /// {retentiondefinition}. The update data goes in the request body.
        /// </summary>
        public static void Update(MCode tmpthisinstance, MRetentionDefinitionUpdateData definition_, Connection connection_)
        {
            connection_.SendPut<Object>("/database/code({database})/retentiondefinition/code({retentiondefinition})", new string[] { "retentiondefinition" }, new IMessage[] { tmpthisinstance }, definition_);
        }

        public static void Desactivate(MCode tmpthisinstance, Connection connection_)
        {
            // Sends a POST with a null body, so the code in the path is the only input the request
            // carries.
            connection_.SendPost<Object>("/database/code({database})/retentiondefinition/code({retentiondefinition})/desactivate", new string[] { "retentiondefinition" }, new IMessage[] { tmpthisinstance }, null);
        }

        public static void Reactivate(MCode tmpthisinstance, Connection connection_)
        {
            connection_.SendPost<Object>("/database/code({database})/retentiondefinition/code({retentiondefinition})/reactivate", new string[] { "retentiondefinition" }, new IMessage[] { tmpthisinstance }, null);
        }

        public static void Delete(MCode tmpthisinstance, Connection connection_)
        {
            connection_.SendDelete<Object>("/database/code({database})/retentiondefinition/code({retentiondefinition})", new string[] { "retentiondefinition" }, new IMessage[] { tmpthisinstance });
        }
    }
}
