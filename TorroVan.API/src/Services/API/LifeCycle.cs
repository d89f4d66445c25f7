/*
 * Static wrappers over the life-cycle REST endpoints under /database/code({database})/lifecycle,
 * one request per call through the supplied Connection. Create and Update both send an MFSM as the
 * body, and Create returns nothing, so the caller gets no code back from it. Count and Search
 * share one URL and are told apart by the format query value. The per-item calls fill {lifecycle}
 * with the MCode they are given.
 */
using System;
using System.Collections.Generic;

using TorroVan.LowLevel;
using TorroVan.Messages;
using TorroVan.Types;

namespace TorroVan.Services.API
{
    /// <summary>
    /// REST calls of the LifeCycle service; only static members.
    /// </summary>
    public class LifeCycle
    {
        /// <summary>
        /// Private so the class cannot be instantiated.
        /// </summary>
        private LifeCycle()
        {
        }

        public static void Create(MFSM lifeCycle_, Connection connection_)
        {
            // The result is typed Object and discarded; unlike the Create calls of other services,
            // no MCode is returned.
            connection_.SendPost<Object>("/database/code({database})/lifecycle", new string[0], new IMessage[0], lifeCycle_);
        }

        public static MInteger Count(MLifeCycleSearchCriteria criteria_, Connection connection_)
        {
            // format=count makes this URL answer with an MInteger; Search sends format=info to the
            // same URL for the info list.
            return connection_.SendGet<MInteger>("/database/code({database})/lifecycle", new string[0], new IMessage[0], new string[] { "format", "criteria" }, new IMessage[] { new MCode("count"), criteria_ });
        }

        public static IList<MLifeCycleInfo> Search(MLifeCycleSearchCriteria criteria_, Connection connection_)
        {
            return connection_.SendGet<IList<MLifeCycleInfo>>("/database/code({database})/lifecycle", new string[0], new IMessage[0], new string[] { "format", "criteria" }, new IMessage[] { new MCode("info"), criteria_ });
        }

        public static MLifeCycleInfo Load(MCode lifecycle_, Connection connection_)
        {
            return connection_.SendGet<MLifeCycleInfo>("/database/code({database})/lifecycle/code({lifecycle})", new string[] { "lifecycle" }, new IMessage[] { lifecycle_ }, new string[0], new IMessage[0]);
        }

        public static void Update(MCode tmpthisinstance, MFSM data_, Connection connection_)
        {
            // tmpthisinstance fills {lifecycle}; data_ is the PUT body, the same MFSM type that
            // Create posts.
            connection_.SendPut<Object>("/database/code({database})/lifecycle/code({lifecycle})", new string[] { "lifecycle" }, new IMessage[] { tmpthisinstance }, data_);
        }

        public static void Desactivate(MCode tmpthisinstance, Connection connection_)
        {
            connection_.SendPost<Object>("/database/code({database})/lifecycle/code({lifecycle})/desactivate", new string[] { "lifecycle" }, new IMessage[] { tmpthisinstance }, null);
        }

        public static void Reactivate(MCode tmpthisinstance, Connection connection_)
        {
            connection_.SendPost<Object>("/database/code({database})/lifecycle/code({lifecycle})/reactivate", new string[] { "lifecycle" }, new IMessage[] { tmpthisinstance }, null);
        }

        public static void Delete(MCode tmpthisinstance, Connection connection_)
        {
            connection_.SendDelete<Object>("/database/code({database})/lifecycle/code({lifecycle})", new string[] { "lifecycle" }, new IMessage[] { tmpthisinstance });
        }
    }
}
