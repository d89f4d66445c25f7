/*
 * Static wrappers that map workflow-task operations onto single REST calls through a Connection
 * supplied by the caller, with no state kept between calls. Searches and counts pass their filter
 * as one named GET parameter, either "criteria" or "data". Calls on one task put its code in the
 * {workflowtask} placeholder. {database} is never among the names given here.
 */
using System;
using System.Collections.Generic;

using TorroVan.LowLevel;
using TorroVan.Messages;
using TorroVan.Types;

namespace TorroVan.Services.API
{
    /// <summary>
    /// Workflow tasks.
    /// </summary>
    public class WorkflowTask
    {
        /// <summary>
        /// The private constructor keeps the class from being instantiated, since it is only used
        /// through its static methods.
        /// </summary>
        private WorkflowTask()
        {
        }

        /// <summary>
        /// CountTasks and SearchTasks take the same MWFTaskSearchCriteria type and send it under
        /// the same "criteria" name.
        /// </summary>
        public static MInteger CountTasks(MWFTaskSearchCriteria criteria_, Connection connection_)
        {
            return connection_.SendGet<MInteger>("/database/code({database})/workflowtask/counttasks", new string[0], new IMessage[0], new string[] { "criteria" }, new IMessage[] { criteria_ });
        }

        public static IList<MWFTask> SearchTasks(MWFTaskSearchCriteria criteria_, Connection connection_)
        {
            return connection_.SendGet<IList<MWFTask>>("/database/code({database})/workflowtask/searchtasks", new string[0], new IMessage[0], new string[] { "criteria" }, new IMessage[] { criteria_ });
        }

        /// <summary>
        /// The search and count of workflows per user share MWFTaskSearchBaseData, while the node
        /// search takes MWFTaskSearchData.
        /// </summary>
        public static IList<MCode> SearchWorkflowsHavingTasksForUser(MWFTaskSearchBaseData data_, Connection connection_)
        {
            return connection_.SendGet<IList<MCode>>("/database/code({database})/workflowtask/searchworkflowshavingtasksforuser", new string[0], new IMessage[0], new string[] { "data" }, new IMessage[] { data_ });
        }

        public static MInteger CountWorkflowsHavingTasksForUser(MWFTaskSearchBaseData data_, Connection connection_)
        {
            return connection_.SendGet<MInteger>("/database/code({database})/workflowtask/countworkflowshavingtasksforuser", new string[0], new IMessage[0], new string[] { "data" }, new IMessage[] { data_ });
        }

        public static IList<MCode> SearchNodesHavingTasksForUser(MWFTaskSearchData data_, Connection connection_)
        {
            return connection_.SendGet<IList<MCode>>("/database/code({database})/workflowtask/searchnodeshavingtasksforuser", new string[0], new IMessage[0], new string[] { "data" }, new IMessage[] { data_ });
        }

        public static MWFTask LoadTask(MCode workflowtask_, Connection connection_)
        {
            return connection_.SendGet<MWFTask>("/database/code({database})/workflowtask/code({workflowtask})/loadtask", new string[] { "workflowtask" }, new IMessage[] { workflowtask_ }, new string[0], new IMessage[0]);
        }

        /// <summary>
        /// The task named by tmpthisinstance fills {workflowtask}, data_ is sent as the PUT body,
        /// and nothing is returned.
        /// </summary>
        public static void UpdateTaskData(MCode tmpthisinstance, MWFTask data_, Connection connection_)
        {
            connection_.SendPut<Object>("/database/code({database})/workflowtask/code({workflowtask})/updatetaskdata", new string[] { "workflowtask" }, new IMessage[] { tmpthisinstance }, data_);
        }

        /// <summary>
        /// The current form is posted as the body, and a form definition is read back for the task
        /// in tmpthisinstance.
        /// </summary>
        public static MWFFormDefinition AdaptWorkflowFormDefinition(MCode tmpthisinstance, MWFForm currentForm_, Connection connection_)
        {
            return connection_.SendPost<MWFFormDefinition>("/database/code({database})/workflowtask/code({workflowtask})/adaptworkflowformdefinition", new string[] { "workflowtask" }, new IMessage[] { tmpthisinstance }, currentForm_);
        }
    }
}
