/*
 * Maps task-comment operations to HTTP calls on a Connection under
 * /database/code({database})/taskcomment. Create and Update both send an MTaskCommentData body:
 * Create POSTs it to the collection and Update PUTs it to the comment's own path. Count and Search
 * send the same GET with the same "criteria" query and differ only in the response type. The
 * comment code returned by Create fills {taskcomment} in Load, Update and Delete.
 */
using System;
using System.Collections.Generic;

using TorroVan.LowLevel;
using TorroVan.Messages;
using TorroVan.Types;

namespace TorroVan.Services.API
{
    /// <summary>
    /// Comments of tasks.
    /// </summary>
    public class TaskComment
    {
        /// <summary>
        /// Private, so the class cannot be instantiated; all members are static.
        /// </summary>
        private TaskComment()
        {
        }

        public static MCode Create(MTaskCommentData comment_, Connection connection_)
        {
            return connection_.SendPost<MCode>("/database/code({database})/taskcomment", new string[0], new IMessage[0], comment_);
        }

        public static MInteger Count(MTaskCommentSearchCriteria criteria_, Connection connection_)
        {
            return connection_.SendGet<MInteger>("/database/code({database})/taskcomment", new string[0], new IMessage[0], new string[] { "criteria" }, new IMessage[] { criteria_ });
        }

        public static IList<MTaskCommentInfo> Search(MTaskCommentSearchCriteria criteria_, Connection connection_)
        {
            return connection_.SendGet<IList<MTaskCommentInfo>>("/database/code({database})/taskcomment", new string[0], new IMessage[0], new string[] { "criteria" }, new IMessage[] { criteria_ });
        }

        public static MTaskCommentInfo Load(MCode taskcomment_, Connection connection_)
        {
            return connection_.SendGet<MTaskCommentInfo>("/database/code({database})/taskcomment/code({taskcomment})", new string[] { "taskcomment" }, new IMessage[] { taskcomment_ }, new string[0], new IMessage[0]);
        }

        public static void Update(MCode tmpthisinstance, MTaskCommentData data_, Connection connection_)
        {
            // The first argument names the comment and goes in the path, and the PUT body carries
            // the new data.
            connection_.SendPut<Object>("/database/code({database})/taskcomment/code({taskcomment})", new string[] { "taskcomment" }, new IMessage[] { tmpthisinstance }, data_);
        }

        public static void Delete(MCode tmpthisinstance, Connection connection_)
        {
            connection_.SendDelete<Object>("/database/code({database})/taskcomment/code({taskcomment})", new string[] { "taskcomment" }, new IMessage[] { tmpthisinstance });
        }
    }
}
