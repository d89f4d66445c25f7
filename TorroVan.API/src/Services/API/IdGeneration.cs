/*
 * Wraps an identifier generator in three requests through the Connection; the generator is
 * addressed by an MString bound to {idgeneration} rather than by an MCode.
 */
using System;
using System.Collections.Generic;

using TorroVan.LowLevel;
using TorroVan.Messages;
using TorroVan.Types;

namespace TorroVan.Services.API
{
    /// <summary>
    /// Generation of identifiers.
    /// </summary>
    public class IdGeneration
    {
        private IdGeneration()
        {
        }

        /// <summary>
        /// The increment goes as a query parameter, and the MLong comes from the reply.
        /// </summary>
        public static MLong GetNextId(MString tmpthisinstance, MLong increment_, Connection connection_)
        {
            return connection_.SendGet<MLong>("/database/code({database})/idgeneration/code({idgeneration})/getnextid", new string[] { "idgeneration" }, new IMessage[] { tmpthisinstance }, new string[] { "increment" }, new IMessage[] { increment_ });
        }

        /// <summary>
        /// The initial value is the POST body itself, not a query parameter.
        /// </summary>
        public static void Reset(MString tmpthisinstance, MLong initialValue_, Connection connection_)
        {
            connection_.SendPost<Object>("/database/code({database})/idgeneration/code({idgeneration})/reset", new string[] { "idgeneration" }, new IMessage[] { tmpthisinstance }, initialValue_);
        }

        public static void Delete(MString tmpthisinstance, Connection connection_)
        {
            connection_.SendDelete<Object>("/database/code({database})/idgeneration/code({idgeneration})", new string[] { "idgeneration" }, new IMessage[] { tmpthisinstance });
        }
    }
}
