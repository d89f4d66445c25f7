/*
 * Implements IActiveTaskService by forwarding each call unchanged to the service given to the
 * constructor and returning its result. Unlike the access-control wrapper beside it, it keeps no
 * cache and no other state. Every read, including Load, Search and Count, therefore reaches the
 * wrapped service and sees its current data.
 */
namespace TorroVan.Services.Cache
{
   using System;
   using System.Collections.Generic;
   using TorroVan.Services;
   using TorroVan.Messages;
   using TorroVan.LowLevel;
   using TorroVan.Services.API;
   using TorroVan.Services.Proprietary;
   using TorroVan.Types;
   using System.Xml.Serialization;
   
   public class PresentationActiveTaskService : IActiveTaskService
   {
      /// <summary>
      /// Wrapped service receiving every call; set once in the constructor and never replaced.
      /// </summary>
      private IActiveTaskService taskService;

      public PresentationActiveTaskService(IActiveTaskService taskService)
      {
         this.taskService = taskService;
      }
      
      public void AcceptTask(TorroVan.Messages.MCode tmpthisinstance)
      {
         this.taskService.AcceptTask(tmpthisinstance);
      }
      
      public void CompleteTask(TorroVan.Messages.MCode tmpthisinstance)
      {
         this.taskService.CompleteTask(tmpthisinstance);
      }
      
      public void CompleteTaskWithData(TorroVan.Messages.MCode tmpthisinstance, TorroVan.Messages.MWFTask data_)
      {
         this.taskService.CompleteTaskWithData(tmpthisinstance, data_);
      }
      
      /// <summary>
      /// The summary is computed by the wrapped service from the same criteria type that Search and
      /// Count take.
      /// </summary>
      public IList<TorroVan.Messages.MActiveTaskSummaryInfo> ComputeActiveTasksSummary(TorroVan.Messages.MActiveTaskSearchCriteria criteria_)
      {
         return this.taskService.ComputeActiveTasksSummary(criteria_);
      }
      
      public TorroVan.Messages.MInteger Count(TorroVan.Messages.MActiveTaskSearchCriteria criteria_)
      {
         return this.taskService.Count(criteria_);
      }
      
      public TorroVan.Messages.MActiveTaskInfo Load(TorroVan.Messages.MCode activeTask_)
      {
         return this.taskService.Load(activeTask_);
      }
      
      /// <summary>
      /// Both the task code and the new user code are passed through as given; no check is made
      /// here.
      /// </summary>
      public void ReassignTask(TorroVan.Messages.MCode tmpthisinstance, TorroVan.Messages.MCode newUser_)
      {
         this.taskService.ReassignTask(tmpthisinstance, newUser_);
      }
      
      public IList<TorroVan.Messages.MActiveTaskInfo> Search(TorroVan.Messages.MActiveTaskSearchCriteria criteria_)
      {
         return this.taskService.Search(criteria_);
      }
      
      public IList<TorroVan.Messages.MCode> SearchDistinctGraphNames(TorroVan.Messages.MActiveTaskSearchCriteria data_)
      {
         return this.taskService.SearchDistinctGraphNames(data_);
      }
      
      public IList<TorroVan.Messages.MWFGraphNodePair> SearchDistinctNodeNames(TorroVan.Messages.MActiveTaskSearchCriteria data_)
      {
         return this.taskService.SearchDistinctNodeNames(data_);
      }
      
      public void UnassignTask(TorroVan.Messages.MCode tmpthisinstance)
      {
         this.taskService.UnassignTask(tmpthisinstance);
      }

      /// <summary>
      /// The MBool flag is passed along untouched; this wrapper gives it no meaning of its own.
      /// </summary>
      public void CreateSubtask(MCode instance, MTaskCreateData data, MBool state)
      {
         this.taskService.CreateSubtask(instance, data, state);
      }

      public void UpdateSubtaskLockState(MCode instance, MCode data, MBool state)
      {
         this.taskService.UpdateSubtaskLockState(instance, data, state);
      }
   }
}
