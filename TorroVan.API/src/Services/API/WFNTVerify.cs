using TorroVan.Types;
using TorroVan.Messages;

namespace TorroVan.Services.API
{
    /// <summary>
    /// Worfklow(task APIs)
    /// For the type VERIFY
    /// </summary>
    public class WFNTVerify {

        /// <summary>
        /// Private constructor: only static members are exposed.
        /// </summary>
        private WFNTVerify() { }


        /// <summary>
        /// Ask to complete a VERIFY task
        /// If there is not enough validators, the task(s) are not completed
        /// Else, the vote is computed and the task completed
        /// </summary>
        /// <param name="taskId_">Message code: the code of the task  to verify</param>
        /// <param name="connection_">Connection (see Connection.Connect)</param>
        /// <returns>whether the task has been completed or not</returns>
        public static MBool TryToCompleteTask(MCode taskId_, TorroVan.LowLevel.Connection connection_)
        {
            // Uses GET, and the task code sits inside "trycompletetask(...)" rather than a
            // code(...) segment. A false reply means the task stays open.
            return connection_.SendGet<MBool>("/database/code({database})/wfntverify/trycompletetask({taskId})", new string[] { "taskId" }, new TorroVan.LowLevel.IMessage[] { taskId_ }, new string[] { }, new TorroVan.LowLevel.IMessage[] { });
        }

        /// <summary>
        /// Create the corresponding task(s) for a verify
        /// </summary>
        /// <param name="task_">Mutable message: the task to create the verify tasks</param>
        /// <param name="connection_">Connection (see Connection.Connect)</param>
        /// <returns>whether the operation has been accomplished successfully</returns>
        public static MBool CreateVerifyTask(MCode task_, TorroVan.LowLevel.Connection connection_)
        {
            // The task code is sent as the body of a POST on the collection URL, not in the path.
            return connection_.SendPost<MBool>("/database/code({database})/wfntverify", new string[] { }, new TorroVan.LowLevel.IMessage[] { }, task_);
        }
    }
}
