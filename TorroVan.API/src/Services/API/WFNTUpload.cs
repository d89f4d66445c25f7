using TorroVan.Types;
using TorroVan.Messages;

namespace TorroVan.Services.API
{
    /// <summary>
    /// Worfklow(task APIs)
    /// For the upload of a document or a list of documents
    /// </summary>
    public class WFNTUpload {

        /// <summary>
        /// Private constructor: only static members are exposed.
        /// </summary>
        private WFNTUpload() { }


        /// <summary>
        /// Upload one or several resources processed by the workflow
        /// </summary>
        /// <param name="taskId_">Message (code): the code of the task</param>
        /// <param name="data_">Mutable message: the mutable data describing with the resources to upload</param>
        /// <param name="connection_">Connection (see Connection.Connect)</param>
        /// <returns>the particular event log detail containing the result of the operation</returns>
        public static MWFEventLogDetailUpload Upload(MCode taskId_, MWFTaskUploadData data_, TorroVan.LowLevel.Connection connection_)
        {
            // Multipart, because the upload data carries the resources.
            return connection_.SendPostMultipart<MWFEventLogDetailUpload>("/database/code({database})/wfntupload/code({taskId})/upload", new string[] { "taskId" }, new TorroVan.LowLevel.IMessage[] { taskId_ }, data_);
        }
    }
}
