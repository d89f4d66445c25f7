/*
 * Declares workflow task operations on top of IService. They cover counting and searching tasks,
 * finding workflows or nodes with tasks for a user, and loading or changing one task identified by
 * an MCode.
 */
using System.Collections;
using System.Collections.Generic;

using TorroVan.Messages;
using TorroVan.Types;
using TorroVan.LowLevel;

namespace TorroVan.Services
{
    public interface IWorkflowTaskService : IService
    {
        /// <summary>
        /// Shares its criteria type with SearchTasks but returns only a total.
        /// </summary>
        MInteger CountTasks(MWFTaskSearchCriteria criteria_);

        IList<MWFTask> SearchTasks(MWFTaskSearchCriteria criteria_);

        IList<MCode> SearchWorkflowsHavingTasksForUser(MWFTaskSearchBaseData data_);

        MInteger CountWorkflowsHavingTasksForUser(MWFTaskSearchBaseData data_);

        IList<MCode> SearchNodesHavingTasksForUser(MWFTaskSearchData data_);

        MWFTask LoadTask(MCode workflowtask_);

        void UpdateTaskData(MCode tmpthisinstance, MWFTask data_);

        MWFFormDefinition AdaptWorkflowFormDefinition(MCode tmpthisinstance, MWFForm currentForm_);
    }
}
