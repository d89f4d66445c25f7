/*
 * Gives read-only access to workflow event log entries through GET calls on a Connection under
 * /database/code({database})/workfloweventlog. Count and Search share one path and one criteria
 * object, and pick their result with a "format" query value of "count" or "info". Load fetches one
 * entry by its code.
 */
using System;
using System.Collections.Generic;

using TorroVan.LowLevel;
using TorroVan.Messages;
using TorroVan.Types;

namespace TorroVan.Services.API
{
    /// <summary>
    /// REST calls of the WorkflowEventLog service; only static members.
    /// </summary>
    public class WorkflowEventLog
    {
        private WorkflowEventLog()
        {
        }

        public static MInteger Count(MWFEventLogSearchCriteria criteria_, Connection connection_)
        {
            // "count" pairs with MInteger here, and "info" in Search pairs with a list of
            // MWFEventLogInfo; keep each format value in step with its response type.
            return connection_.SendGet<MInteger>("/database/code({database})/workfloweventlog", new string[0], new IMessage[0], new string[] { "format", "criteria" }, new IMessage[] { new MCode("count"), criteria_ });
        }

        public static IList<MWFEventLogInfo> Search(MWFEventLogSearchCriteria criteria_, Connection connection_)
        {
            return connection_.SendGet<IList<MWFEventLogInfo>>("/database/code({database})/workfloweventlog", new string[0], new IMessage[0], new string[] { "format", "criteria" }, new IMessage[] { new MCode("info"), criteria_ });
        }

        public static MWFEventLogInfo Load(MCode wfEventLog_, Connection connection_)
        {
            return connection_.SendGet<MWFEventLogInfo>("/database/code({database})/workfloweventlog/code({workfloweventlog})", new string[] { "workfloweventlog" }, new IMessage[] { wfEventLog_ }, new string[0], new IMessage[0]);
        }
    }
}
