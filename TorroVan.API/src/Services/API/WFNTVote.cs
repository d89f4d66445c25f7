using TorroVan.Types;
using TorroVan.Messages;

namespace TorroVan.Services.API
{
    /// <summary>
    /// Worfklow(task APIs)
    /// For the type VOTE
    /// </summary>
    public class WFNTVote {

        /// <summary>
        /// Private constructor: only static members are exposed.
        /// </summary>
        private WFNTVote() { }


        /// <summary>
        /// A user has vote for a rule, the vote has the outcome -ref/-ok
        /// If there is more than one vote required, the task is not completed
        /// Else, id the vote is accepted or not
        /// If there is no rule to satisfy, the task is completed
        /// </summary>
        /// <param name="taskId_">Message (code): the code of the task to vote</param>
        /// <param name="data_">Mutable message: the message containing the vote</param>
        /// <param name="answer_">Message (bool): Whether the user vote for Option A (true) or Option B (false)</param>
        /// <param name="isanonymous_">Message (bool): the vote is anonoymous (does not document the user in the script) or not</param>
        /// <param name="connection_">Connection (see Connection.Connect)</param>
        /// <returns>whether the task has been completed or not</returns>
        public static MBool Vote(MCode taskId_, MWFTaskVote data_, MBool answer_, MBool isanonymous_, TorroVan.LowLevel.Connection connection_)
        {
            // Sends a GET that carries the task code in the path and the vote, answer and anonymity
            // flag as parameters. The reply tells whether the task was completed.
            return connection_.SendGet<MBool>("/database/code({database})/wfntvote/code({taskId})/vote", new string[] { "taskId" }, new TorroVan.LowLevel.IMessage[] { taskId_ }, new string[] { "data", "answer", "isanonymous" }, new TorroVan.LowLevel.IMessage[] { data_, answer_, isanonymous_ });
        }
    }
}
