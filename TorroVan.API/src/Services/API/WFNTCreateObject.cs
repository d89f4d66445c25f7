using TorroVan.Types;
using TorroVan.Messages;

namespace TorroVan.Services.API
{
    /// <summary>
    /// Worfklow(task APIs)
    /// For the creation of an object
    /// </summary>
    public class WFNTCreateObject {

        /// <summary>
        /// Private constructor: only static members are exposed.
        /// </summary>
        private WFNTCreateObject() { }


        /// <summary>
        /// Report the object to be created identifier
        /// Updates the source of the event associated to the task
        /// This call is used to report ressource id to the event log detail
        /// </summary>
        /// <param name="taskId_">Message (code): the code of the task that point to a object to create</param>
        /// <param name="objectId_">Message (code): the identifier to be reported</param>
        /// <param name="connection_">Connection (see Connection.Connect)</param>
        /// <returns>the particular event log detail</returns>
        public static MWFEventLogDetailCreateObject Report(MCode taskId_, MCode objectId_, TorroVan.LowLevel.Connection connection_)
        {
            // The task code goes in the path, and the object identifier is sent as the body.
            return connection_.SendPost<MWFEventLogDetailCreateObject>("/database/code({database})/wfntcreateobject/code({taskId})/report", new string[] {"taskId"}, new TorroVan.LowLevel.IMessage[] {taskId_}, objectId_);
        }
    }
}
