/*
 * Maps task operations to HTTP calls on a Connection under /database/code({database})/task. Create
 * returns the new task's code, and that code is the first argument of every per-task method, where
 * it fills {task} in the path. The per-task actions are each a POST whose body is a data object of
 * the matching type; Split and Diffuse also return a list of codes. Read calls use GET with their
 * input in query parameters, and Delete is a DELETE with no body. No state is kept between calls;
 * each method makes exactly one request.
 */
using System;
using System.Collections.Generic;

using TorroVan.LowLevel;
using TorroVan.Messages;
using TorroVan.Types;

namespace TorroVan.Services.API
{
    /// <summary>
    /// Tasks.
    /// </summary>
    public class Task
    {
        /// <summary>
        /// Private, so the class cannot be instantiated; all members are static.
        /// </summary>
        private Task()
        {
        }

        public static MCode Create(MTaskCreateData definition_, Connection connection_)
        {
            return connection_.SendPost<MCode>("/database/code({database})/task", new string[0], new IMessage[0], definition_);
        }

        public static MLong CountTasksOfTypeWithOpportunityDate(MCode tasktype_, Connection connection_)
        {
            // The code in this path is a task type, not a task, and it fills {tasktype}. The count
            // comes back as a long, whereas Count returns an integer.
            return connection_.SendGet<MLong>("/database/code({database})/task/tasktype/code({tasktype})/counttasksoftypewithopportunitydate", new string[] { "tasktype" }, new IMessage[] { tasktype_ }, new string[0], new IMessage[0]);
        }

        public static MInteger Count(MTaskSearchCriteria criteria_, Connection connection_)
        {
            // Count and Search send the same GET with the same "criteria" query and differ only in
            // the response type they ask the connection to produce.
            return connection_.SendGet<MInteger>("/database/code({database})/task", new string[0], new IMessage[0], new string[] { "criteria" }, new IMessage[] { criteria_ });
        }

        public static IList<MTaskInfo> Search(MTaskSearchCriteria criteria_, Connection connection_)
        {
            return connection_.SendGet<IList<MTaskInfo>>("/database/code({database})/task", new string[0], new IMessage[0], new string[] { "criteria" }, new IMessage[] { criteria_ });
        }

        public static IList<MTaskFullInfo> SearchFullInfo(MTaskSearchCriteria criteria_, Connection connection_)
        {
            // Uses its own searchfullinfo path instead of a format parameter, and that path is
            // what sets it apart from Search, which sends the same criteria.
            return connection_.SendGet<IList<MTaskFullInfo>>("/database/code({database})/task/searchfullinfo", new string[0], new IMessage[0], new string[] { "criteria" }, new IMessage[] { criteria_ });
        }

        public static MTaskInfo Load(MCode task_, Connection connection_)
        {
            return connection_.SendGet<MTaskInfo>("/database/code({database})/task/code({task})", new string[] { "task" }, new IMessage[] { task_ }, new string[0], new IMessage[0]);
        }

        public static void ActivateInopportuneTasks(Connection connection_)
        {
            // The POST names no task and carries no body; only the database placeholder appears in
            // the path.
            connection_.SendPost<Object>("/database/code({database})/task/activateinopportunetasks", new string[0], new IMessage[0], null);
        }

        public static IList<MCode> SearchTypesOfTaskToDoForCurrentUser(MSearchPaging paging_, Connection connection_)
        {
            // The paging object goes in the "paging" query parameter, and the result is a list of
            // task-type codes, not tasks. The monitor variant below has the same shape with a
            // different path.
            return connection_.SendGet<IList<MCode>>("/database/code({database})/task/searchtypesoftasktodoforcurrentuser", new string[0], new IMessage[0], new string[] { "paging" }, new IMessage[] { paging_ });
        }

        public static IList<MCode> SearchTypesOfTaskToMonitorForCurrentUser(MSearchPaging paging_, Connection connection_)
        {
            return connection_.SendGet<IList<MCode>>("/database/code({database})/task/searchtypesoftasktomonitorforcurrentuser", new string[0], new IMessage[0], new string[] { "paging" }, new IMessage[] { paging_ });
        }

        public static IList<MTaskSummaryInfo> ComputeTasksSummary(MTaskSummaryCriteria criteria_, Connection connection_)
        {
            return connection_.SendGet<IList<MTaskSummaryInfo>>("/database/code({database})/task/computetaskssummary", new string[0], new IMessage[0], new string[] { "criteria" }, new IMessage[] { criteria_ });
        }

        public static MCode GetTransferBasketForReject(MCode tmpthisinstance, Connection connection_)
        {
            // A GET, not a POST: it reads the basket code for this task without sending any data.
            // GetTransferBasketForFinish has the same shape for the finish action.
            return connection_.SendGet<MCode>("/database/code({database})/task/code({task})/gettransferbasketforreject", new string[] { "task" }, new IMessage[] { tmpthisinstance }, new string[0], new IMessage[0]);
        }

        public static MCode GetTransferBasketForFinish(MCode tmpthisinstance, Connection connection_)
        {
            return connection_.SendGet<MCode>("/database/code({database})/task/code({task})/gettransferbasketforfinish", new string[] { "task" }, new IMessage[] { tmpthisinstance }, new string[0], new IMessage[0]);
        }

        public static void MarkNotify(MCode tmpthisinstance, MTaskNotificationData notificationData_, Connection connection_)
        {
            connection_.SendPost<Object>("/database/code({database})/task/code({task})/marknotify", new string[] { "task" }, new IMessage[] { tmpthisinstance }, notificationData_);
        }

        public static void Accept(MCode tmpthisinstance, MTaskData data_, Connection connection_)
        {
            connection_.SendPost<Object>("/database/code({database})/task/code({task})/accept", new string[] { "task" }, new IMessage[] { tmpthisinstance }, data_);
        }

        public static void Progress(MCode tmpthisinstance, MTaskData data_, Connection connection_)
        {
            connection_.SendPost<Object>("/database/code({database})/task/code({task})/progress", new string[] { "task" }, new IMessage[] { tmpthisinstance }, data_);
        }

        public static void Reassign(MCode tmpthisinstance, MTaskReassignData reassignData_, Connection connection_)
        {
            connection_.SendPost<Object>("/database/code({database})/task/code({task})/reassign", new string[] { "task" }, new IMessage[] { tmpthisinstance }, reassignData_);
        }

        public static void Unassign(MCode tmpthisinstance, MTaskData data_, Connection connection_)
        {
            connection_.SendPost<Object>("/database/code({database})/task/code({task})/unassign", new string[] { "task" }, new IMessage[] { tmpthisinstance }, data_);
        }

        public static void Reject(MCode tmpthisinstance, MTaskMoveData data_, Connection connection_)
        {
            // Reject, Finish and Transfer take MTaskMoveData, while Accept, Progress, Unassign,
            // Archive and Cancel take MTaskData. Apart from the body type, these calls differ only
            // in their last path segment.
            connection_.SendPost<Object>("/database/code({database})/task/code({task})/reject", new string[] { "task" }, new IMessage[] { tmpthisinstance }, data_);
        }

        public static IList<MCode> Split(MCode tmpthisinstance, MTaskSplitData splitData_, Connection connection_)
        {
            // Split and Diffuse are the only actions here that read a response, a list of codes.
            // The other actions are sent with Object as the response type and return nothing to
            // the caller.
            return connection_.SendPost<IList<MCode>>("/database/code({database})/task/code({task})/split", new string[] { "task" }, new IMessage[] { tmpthisinstance }, splitData_);
        }

        public static IList<MCode> Diffuse(MCode tmpthisinstance, MTaskDiffusionData diffusionData_, Connection connection_)
        {
            return connection_.SendPost<IList<MCode>>("/database/code({database})/task/code({task})/diffuse", new string[] { "task" }, new IMessage[] { tmpthisinstance }, diffusionData_);
        }

        public static void Finish(MCode tmpthisinstance, MTaskMoveData data_, Connection connection_)
        {
            connection_.SendPost<Object>("/database/code({database})/task/code({task})/finish", new string[] { "task" }, new IMessage[] { tmpthisinstance }, data_);
        }

        public static void Archive(MCode tmpthisinstance, MTaskData data_, Connection connection_)
        {
            connection_.SendPost<Object>("/database/code({database})/task/code({task})/archive", new string[] { "task" }, new IMessage[] { tmpthisinstance }, data_);
        }

        public static void Cancel(MCode tmpthisinstance, MTaskData data_, Connection connection_)
        {
            connection_.SendPost<Object>("/database/code({database})/task/code({task})/cancel", new string[] { "task" }, new IMessage[] { tmpthisinstance }, data_);
        }

        public static void Transfer(MCode tmpthisinstance, MTaskMoveData data_, Connection connection_)
        {
            connection_.SendPost<Object>("/database/code({database})/task/code({task})/transfer", new string[] { "task" }, new IMessage[] { tmpthisinstance }, data_);
        }

        public static void Delete(MCode tmpthisinstance, Connection connection_)
        {
            // Removes the task itself with a DELETE on the task's path; no body is sent.
            connection_.SendDelete<Object>("/database/code({database})/task/code({task})", new string[] { "task" }, new IMessage[] { tmpthisinstance });
        }
    }
}
