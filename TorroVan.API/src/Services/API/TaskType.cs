/*
 * Maps task-type operations to HTTP calls on a Connection under
 * /database/code({database})/tasktype. Count, SearchCode and SearchInfo share one path and one
 * "criteria" query. Each picks its result through a "format" query value of "count", "code" or
 * "info", which must agree with the type the response is read into. The code returned by Create
 * fills {tasktype} in Load, Update, Desactivate, Reactivate and Delete.
 */
using System;
using System.Collections.Generic;

using TorroVan.LowLevel;
using TorroVan.Messages;
using TorroVan.Types;

namespace TorroVan.Services.API
{
    /// <summary>
    /// REST calls of the TaskType service; only static members.
    /// </summary>
    public class TaskType
    {
        private TaskType()
        {
        }

        public static MCode Create(MTaskTypeCreateData definition_, Connection connection_)
        {
            return connection_.SendPost<MCode>("/database/code({database})/tasktype", new string[0], new IMessage[0], definition_);
        }

        public static MInteger Count(MTaskTypeSearchCriteria criteria_, Connection connection_)
        {
            // The format value and the generic type go together: "count" with MInteger here,
            // "code" with a list of MCode and "info" with a list of MTaskTypeInfo below. Keep both
            // in step when changing either.
            return connection_.SendGet<MInteger>("/database/code({database})/tasktype", new string[0], new IMessage[0], new string[] { "format", "criteria" }, new IMessage[] { new MCode("count"), criteria_ });
        }

        public static IList<MCode> SearchCode(MTaskTypeSearchCriteria criteria_, Connection connection_)
        {
            return connection_.SendGet<IList<MCode>>("/database/code({database})/tasktype", new string[0], new IMessage[0], new string[] { "format", "criteria" }, new IMessage[] { new MCode("code"), criteria_ });
        }

        public static IList<MTaskTypeInfo> SearchInfo(MTaskTypeSearchCriteria criteria_, Connection connection_)
        {
            return connection_.SendGet<IList<MTaskTypeInfo>>("/database/code({database})/tasktype", new string[0], new IMessage[0], new string[] { "format", "criteria" }, new IMessage[] { new MCode("info"), criteria_ });
        }

        public static MTaskTypeInfo Load(MCode tasktype_, Connection connection_)
        {
            return connection_.SendGet<MTaskTypeInfo>("/database/code({database})/tasktype/code({tasktype})", new string[] { "tasktype" }, new IMessage[] { tasktype_ }, new string[0], new IMessage[0]);
        }

        public static void Update(MCode tmpthisinstance, MTaskTypeData data_, Connection connection_)
        {
            connection_.SendPut<Object>("/database/code({database})/tasktype/code({tasktype})", new string[] { "tasktype" }, new IMessage[] { tmpthisinstance }, data_);
        }

        public static void Desactivate(MCode tmpthisinstance, Connection connection_)
        {
            // Desactivate and Reactivate POST a null body; the path alone says which task type is
            // meant and which action to take.
            connection_.SendPost<Object>("/database/code({database})/tasktype/code({tasktype})/desactivate", new string[] { "tasktype" }, new IMessage[] { tmpthisinstance }, null);
        }

        public static void Reactivate(MCode tmpthisinstance, Connection connection_)
        {
            connection_.SendPost<Object>("/database/code({database})/tasktype/code({tasktype})/reactivate", new string[] { "tasktype" }, new IMessage[] { tmpthisinstance }, null);
        }

        public static void Delete(MCode tmpthisinstance, Connection connection_)
        {
            connection_.SendDelete<Object>("/database/code({database})/tasktype/code({tasktype})", new string[] { "tasktype" }, new IMessage[] { tmpthisinstance });
        }
    }
}
