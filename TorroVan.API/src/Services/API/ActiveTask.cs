using System;
using System.Collections.Generic;

using TorroVan.LowLevel;
using TorroVan.Messages;
using TorroVan.Types;

namespace TorroVan.Services.API
{
    /// <summary>
    /// Class representing an active task
    /// </summary>
    public class ActiveTask
    {
        /// <summary>
        /// The private constructor blocks instances. This is a holder of static calls.
        /// </summary>
        private ActiveTask()
        {
        }

        /// <summary>
        /// Search the number of active tasks with a certain criteria
        /// </summary>
        /// <param name="criteria_">active task search criteria</param>
        /// <param name="connection_">IRIS API connection</param>
        /// <returns>Number of found active tasks</returns>
        public static MInteger Count(MActiveTaskSearchCriteria criteria_, Connection connection_)
        {
            // The format value "count" returns a number for the same criteria that Search accepts.
            return connection_.SendGet<MInteger>("/database/code({database})/activetask", new string[0], new IMessage[0], new string[] { "format", "criteria" }, new IMessage[] { new MCode("count"), criteria_ });
        }

        /// <summary>
        /// Search all active tasks with certain criteria
        /// </summary>
        /// <param name="criteria_">active task search criteria</param>
        /// <param name="connection_">IRIS API connection</param>
        /// <returns>active tasks found</returns>
        public static IList<MActiveTaskInfo> Search(MActiveTaskSearchCriteria criteria_, Connection connection_)
        {
            // The format value "info" returns the matching task infos from the same URL as Count.
            return connection_.SendGet<IList<MActiveTaskInfo>>("/database/code({database})/activetask", new string[0], new IMessage[0], new string[] { "format", "criteria" }, new IMessage[] { new MCode("info"), criteria_ });
        }

        /// <summary>
        /// Load active task information
        /// </summary>
        /// <param name="activeTask_">active task Id</param>
        /// <param name="connection_">IRIS API connection</param>
        /// <returns>active task information</returns>
        public static MActiveTaskInfo Load(MCode activeTask_, Connection connection_)
        {
            // The placeholder is spelled {activeTask} with a capital T here. The name in the array
            // must match that spelling exactly.
            return connection_.SendGet<MActiveTaskInfo>("/database/code({database})/activetask/code({activeTask})", new string[] { "activeTask" }, new IMessage[] { activeTask_ }, new string[0], new IMessage[0]);
        }

        /// <summary>
        /// Search all distinct workflow names
        /// </summary>
        /// <param name="data_">active task search criteria</param>
        /// <param name="connection_">IRIS API connection</param>
        /// <returns>graph names</returns>
        public static IList<MCode> SearchDistinctGraphNames(MActiveTaskSearchCriteria data_, Connection connection_)
        {
            // The criteria are sent under the query name "data", not "criteria", together with
            // format "code".
            return connection_.SendGet<IList<MCode>>("/database/code({database})/activetask/graph", new string[0], new IMessage[0], new string[] { "format", "data" }, new IMessage[] { new MCode("code"), data_ });
        }

        /// <summary>
        /// Search all distinct active node name
        /// </summary>
        /// <param name="data_">active task search criteria</param>
        /// <param name="connection_">IRIS API connection</param>
        /// <returns>graph/node name pairs</returns>
        public static IList<MWFGraphNodePair> SearchDistinctNodeNames(MActiveTaskSearchCriteria data_, Connection connection_)
        {
            // This sends no format value, only the criteria under "data".
            return connection_.SendGet<IList<MWFGraphNodePair>>("/database/code({database})/activetask/node", new string[0], new IMessage[0], new string[] { "data" }, new IMessage[] { data_ });
        }

        /// <summary>
        /// Compute a summary of the active tasks matched by the search criteria
        /// </summary>
        /// <param name="criteria_">active task search criteria</param>
        /// <param name="connection_">IRIS API connection</param>
        /// <returns>summary of the active tasks</returns>
        public static IList<MActiveTaskSummaryInfo> ComputeActiveTasksSummary(MActiveTaskSearchCriteria criteria_, Connection connection_)
        {
            // The criteria go under "criteria" with no format value.
            return connection_.SendGet<IList<MActiveTaskSummaryInfo>>("/database/code({database})/activetask/activetaskssummary", new string[0], new IMessage[0], new string[] { "criteria" }, new IMessage[] { criteria_ });
        }

        /// <summary>
        /// Accept an active task
        /// </summary>
        /// <param name="activetask_">active task Id</param>
        /// <param name="connection_">IRIS API connection</param>
        public static void AcceptTask(MCode activetask_, Connection connection_)
        {
            // The body is null because the action is named by the path segment "accept".
            connection_.SendPost<Object>("/database/code({database})/activetask/code({activetask})/accept", new string[] { "activetask" }, new IMessage[] { activetask_ }, null);
        }

        /// <summary>
        /// Complete an active task without assigning new data
        /// </summary>
        /// <param name="activetask_">active task Id</param>
        /// <param name="connection_">IRIS API connection</param>
        public static void CompleteTask(MCode activetask_, Connection connection_)
        {
            // Completes the task with a null body. Use CompleteTaskWithData when task data must be
            // sent.
            connection_.SendPost<Object>("/database/code({database})/activetask/code({activetask})/complete", new string[] { "activetask" }, new IMessage[] { activetask_ }, null);
        }

        /// <summary>
        /// Complete an active task assigning new data
        /// </summary>
        /// <param name="activetask_">active task Id</param>
        /// <param name="data_">new task data</param>
        /// <param name="connection_">IRIS API connection</param>
        public static void CompleteTaskWithData(MCode activetask_, MWFTask data_, Connection connection_)
        {
            // The MWFTask is sent as the POST body to the "completeWithData" segment.
            connection_.SendPost<Object>("/database/code({database})/activetask/code({activetask})/completeWithData", new string[] { "activetask" }, new IMessage[] { activetask_ }, data_);
        }

        /// <summary>
        /// Reassign an active task to other user
        /// </summary>
        /// <param name="activetask_">active task Id</param>
        /// <param name="newUser_">new user Id</param>
        /// <param name="connection_">IRIS API connection</param>
        public static void ReassignTask(MCode activetask_, MCode newUser_, Connection connection_)
        {
            // The new user id itself is sent as the request body.
            connection_.SendPost<Object>("/database/code({database})/activetask/code({activetask})/reassign", new string[] { "activetask" }, new IMessage[] { activetask_ }, newUser_);
        }

        /// <summary>
        /// Set an active task as unassigned
        /// </summary>
        /// <param name="activetask_">active task Id</param>
        /// <param name="connection_">IRIS API connection</param>
        public static void UnassignTask(MCode activetask_, Connection connection_)
        {
            // The body is null because unassigning needs only the task id in the path.
            connection_.SendPost<Object>("/database/code({database})/activetask/code({activetask})/unassign", new string[] { "activetask" }, new IMessage[] { activetask_ }, null);
        }

        /// <summary>
        /// Create a new subtask
        /// </summary>
        /// <param name="activetask_">active task Id</param>
        /// <param name="subtaskData_">subtask creation data</param>
        /// <param name="lockParent_">whether the parent task must be locked</param>
        /// <param name="connection_">IRIS API connection</param>
        public static void CreateSubtask(MCode activetask_, MTaskCreateData subtaskData_, MBool lockParent_, Connection connection_)
        {
            // The subtask data is sent as the body and the lock-parent flag as a query value.
            connection_.SendPost<Object>("/database/code({database})/activetask/code({activetask})/createsubtask?lockParent={lockParent}", new string[] { "activetask", "lockParent" }, new IMessage[] { activetask_, lockParent_ }, subtaskData_);
        }

        /// <summary>
        /// Update the lock state of a subtask
        /// </summary>
        /// <param name="activetask_">active task Id</param>
        /// <param name="subtaskId_">active subtask Id</param>
        /// <param name="lockState_">new subtask lock state</param>
        /// <param name="connection_">IRIS API connection</param>
        public static void UpdateSubtaskLockState(MCode activetask_, MCode subtaskId_, MBool lockState_, Connection connection_)
        {
            // The subtask id is sent as the body and the lock state as a query value. The path
            // segment is spelled "updatesubstasklockstate" and has to stay as the server expects it.
            connection_.SendPost<Object>("/database/code({database})/activetask/code({activetask})/updatesubstasklockstate?lockState={lockState}", new string[] { "activetask", "lockState" }, new IMessage[] { activetask_, lockState_ }, subtaskId_);
        }
    }
}
