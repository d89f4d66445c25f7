/*
 * Implements IWorkflowTaskService over a Connection supplied at construction. Every member calls
 * the matching static method on WorkflowTask with the same arguments and appends that connection
 * as the last one. The class holds no other state, so all calls made through one instance share
 * the same connection.
 */
namespace TorroVan.Services.Proprietary
{
   using System.Collections.Generic;
   using TorroVan.Messages;
   using TorroVan.Services.API;
   using TorroVan.LowLevel;
   using TorroVan.Types;
   using System.Xml.Serialization;
   
   internal class WorkflowTaskProprietaryService : IWorkflowTaskService
   {
      /// <summary>
      /// Connection shared by every call; this class neither opens nor closes it.
      /// </summary>
      private Connection dcc;
      
      public WorkflowTaskProprietaryService(Connection dcc)
      {
         this.dcc = dcc;
      }
      
      public MInteger CountTasks(MWFTaskSearchCriteria criteria_)
      {
         return WorkflowTask.CountTasks(criteria_, dcc);
      }

      public IList<MWFTask> SearchTasks(MWFTaskSearchCriteria criteria_)
      {
         return WorkflowTask.SearchTasks(criteria_, dcc);
      }
      public IList<MCode> SearchWorkflowsHavingTasksForUser(MWFTaskSearchBaseData data_)
      {
         return WorkflowTask.SearchWorkflowsHavingTasksForUser(data_, dcc);
      }
      public MInteger CountWorkflowsHavingTasksForUser(MWFTaskSearchBaseData data_)
      {
         return WorkflowTask.CountWorkflowsHavingTasksForUser(data_, dcc);
      }
      public IList<MCode> SearchNodesHavingTasksForUser(MWFTaskSearchData data_)
      {
         return WorkflowTask.SearchNodesHavingTasksForUser(data_, dcc);
      }
      public MWFTask LoadTask(MCode workflowtask_)
      {
         return WorkflowTask.LoadTask(workflowtask_, dcc);
      }
      public void UpdateTaskData(MCode tmpthisinstance, MWFTask data_)
      {
         WorkflowTask.UpdateTaskData(tmpthisinstance, data_, dcc);
      }
      /// <summary>
      /// Takes the task code and the current form, and returns the form definition computed by
      /// WorkflowTask.
      /// </summary>
      public MWFFormDefinition AdaptWorkflowFormDefinition(MCode tmpthisinstance, MWFForm currentForm_)
      {
         return WorkflowTask.AdaptWorkflowFormDefinition(tmpthisinstance, currentForm_, dcc);
      }
   }
}
