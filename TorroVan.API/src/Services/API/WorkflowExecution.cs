/*
 * Static wrappers that turn each workflow-execution operation into one REST call on a Connection
 * supplied by the caller; the class keeps no state between calls. Every path starts with a
 * {database} placeholder that none of the name arrays supplies. Other placeholders, such as
 * {workflow}, are listed by name, with the message at the same index in the next array. Reads use
 * SendGet with a second name/value pair for criteria or data, starts and actions use SendPost,
 * form updates use SendPut and removals use SendDelete.
 */
using System;
using System.Collections.Generic;

using TorroVan.LowLevel;
using TorroVan.Messages;
using TorroVan.Types;

namespace TorroVan.Services.API
{
    /// <summary>
    /// REST calls of the WorkflowExecution service; only static members.
    /// </summary>
    public class WorkflowExecution
    {
        /// <summary>
        /// The private constructor keeps the class from being instantiated, since all of its
        /// members are static.
        /// </summary>
        private WorkflowExecution()
        {
        }

        /// <summary>
        /// The workflow code fills {workflow} in the path, no body is sent (null), and the reply is
        /// read as an MCode.
        /// </summary>
        public static MCode StartExecution(MCode workflow_, Connection connection_)
        {
            return connection_.SendPost<MCode>("/database/code({database})/workflowexecution/workflow/code({workflow})/startexecution", new string[] { "workflow" }, new IMessage[] { workflow_ }, null);
        }

        /// <summary>
        /// The path has no placeholder of its own, so both path arrays are empty and the criteria
        /// travel as the "criteria" parameter.
        /// </summary>
        public static MInteger CountExecutions(MWFExecutionSearchCriteria criteria_, Connection connection_)
        {
            return connection_.SendGet<MInteger>("/database/code({database})/workflowexecution/countexecutions", new string[0], new IMessage[0], new string[] { "criteria" }, new IMessage[] { criteria_ });
        }

        /// <summary>
        /// SearchExecutionId, SearchExecutionShortInfo and SearchExecutionInfo send the same
        /// criteria to different paths. They differ only in what comes back for each execution:
        /// codes, short info or a full MWFExecution.
        /// </summary>
        public static IList<MCode> SearchExecutionId(MWFExecutionSearchCriteria criteria_, Connection connection_)
        {
            return connection_.SendGet<IList<MCode>>("/database/code({database})/workflowexecution/searchexecutionid", new string[0], new IMessage[0], new string[] { "criteria" }, new IMessage[] { criteria_ });
        }

        public static IList<MWFExecutionShortInfo> SearchExecutionShortInfo(MWFExecutionSearchCriteria criteria_, Connection connection_)
        {
            return connection_.SendGet<IList<MWFExecutionShortInfo>>("/database/code({database})/workflowexecution/searchexecutionshortinfo", new string[0], new IMessage[0], new string[] { "criteria" }, new IMessage[] { criteria_ });
        }

        public static IList<MWFExecution> SearchExecutionInfo(MWFExecutionSearchCriteria criteria_, Connection connection_)
        {
            return connection_.SendGet<IList<MWFExecution>>("/database/code({database})/workflowexecution/searchexecutioninfo", new string[0], new IMessage[0], new string[] { "criteria" }, new IMessage[] { criteria_ });
        }

        /// <summary>
        /// Unlike StartExecution, nothing goes in the path here: data_ is sent as the POST body.
        /// </summary>
        public static MCode StartExecutionForObject(MWFStartExecutionData data_, Connection connection_)
        {
            return connection_.SendPost<MCode>("/database/code({database})/workflowexecution/startexecutionforobject", new string[0], new IMessage[0], data_);
        }

        /// <summary>
        /// The GET parameter is named "data" here, not "criteria".
        /// </summary>
        public static IList<MCode> SearchWorkflowStartedByCurrentUser(MWFSearchBaseData data_, Connection connection_)
        {
            return connection_.SendGet<IList<MCode>>("/database/code({database})/workflowexecution/searchworkflowstartedbycurrentuser", new string[0], new IMessage[0], new string[] { "data" }, new IMessage[] { data_ });
        }

        /// <summary>
        /// LoadExecutionShortInfo and LoadExecution put the execution code in the path and send no
        /// further parameters, hence the two empty trailing arrays.
        /// </summary>
        public static MWFExecutionShortInfo LoadExecutionShortInfo(MCode workflowexecution_, Connection connection_)
        {
            return connection_.SendGet<MWFExecutionShortInfo>("/database/code({database})/workflowexecution/code({workflowexecution})/loadexecutionshortinfo", new string[] { "workflowexecution" }, new IMessage[] { workflowexecution_ }, new string[0], new IMessage[0]);
        }

        public static MWFExecution LoadExecution(MCode workflowexecution_, Connection connection_)
        {
            return connection_.SendGet<MWFExecution>("/database/code({database})/workflowexecution/code({workflowexecution})/loadexecution", new string[] { "workflowexecution" }, new IMessage[] { workflowexecution_ }, new string[0], new IMessage[0]);
        }

        /// <summary>
        /// The code fills {activetaskid} under an "activetaskid" segment rather than under an
        /// execution code, and the reply is read as an MBool.
        /// </summary>
        public static MBool RetryNode(MCode activeTaskId_, Connection connection_)
        {
            return connection_.SendPost<MBool>("/database/code({database})/workflowexecution/activetaskid/code({activetaskid})/retrynode", new string[] { "activetaskid" }, new IMessage[] { activeTaskId_ }, null);
        }

        /// <summary>
        /// tmpthisinstance fills {workflowexecution} and data_ is the PUT body; the Object reply is
        /// discarded.
        /// </summary>
        public static void UpdateForm(MCode tmpthisinstance, MWFForm data_, Connection connection_)
        {
            connection_.SendPut<Object>("/database/code({database})/workflowexecution/code({workflowexecution})/updateform", new string[] { "workflowexecution" }, new IMessage[] { tmpthisinstance }, data_);
        }

        /// <summary>
        /// CancelExecution and DetachObjectFromExecution post with a null body and discard any
        /// reply.
        /// </summary>
        public static void CancelExecution(MCode tmpthisinstance, Connection connection_)
        {
            connection_.SendPost<Object>("/database/code({database})/workflowexecution/code({workflowexecution})/cancelexecution", new string[] { "workflowexecution" }, new IMessage[] { tmpthisinstance }, null);
        }

        public static void DetachObjectFromExecution(MCode tmpthisinstance, Connection connection_)
        {
            connection_.SendPost<Object>("/database/code({database})/workflowexecution/code({workflowexecution})/detachobjectfromexecution", new string[] { "workflowexecution" }, new IMessage[] { tmpthisinstance }, null);
        }

        /// <summary>
        /// DeleteExecution and ForceDeleteExecution both send DELETE without a body for the same
        /// execution code and differ only in the last path segment.
        /// </summary>
        public static void DeleteExecution(MCode tmpthisinstance, Connection connection_)
        {
            connection_.SendDelete<Object>("/database/code({database})/workflowexecution/code({workflowexecution})/deleteexecution", new string[] { "workflowexecution" }, new IMessage[] { tmpthisinstance });
        }

        public static void ForceDeleteExecution(MCode tmpthisinstance, Connection connection_)
        {
            connection_.SendDelete<Object>("/database/code({database})/workflowexecution/code({workflowexecution})/forcedeleteexecution", new string[] { "workflowexecution" }, new IMessage[] { tmpthisinstance });
        }
    }
}
