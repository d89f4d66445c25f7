/*
 * Implements IChartProfileService as a pass-through. Each of the six members forwards its
 * arguments to the service given to the constructor and returns its result. Nothing is cached, so
 * creates, updates and deletes are seen at once by later reads.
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
   
   public class PresentationChartProfileService : IChartProfileService
   {
      private IChartProfileService chartProfileService;

      public PresentationChartProfileService(IChartProfileService chartProfileService)
      {
         this.chartProfileService = chartProfileService;
      }
      
      public TorroVan.Messages.MInteger Count(TorroVan.Messages.MChartProfileSearchCriteria criteria_)
      {
         return this.chartProfileService.Count(criteria_);
      }
      
      public TorroVan.Messages.MCode Create(TorroVan.Messages.MChartProfileCreateData ChartProfile_)
      {
         return this.chartProfileService.Create(ChartProfile_);
      }
      
      public void Delete(TorroVan.Messages.MCode tmpthisinstance)
      {
         this.chartProfileService.Delete(tmpthisinstance);
      }
      
      public TorroVan.Messages.MChartProfileInfo Load(TorroVan.Messages.MCode chartprofile_)
      {
         return this.chartProfileService.Load(chartprofile_);
      }
      
      public IList<TorroVan.Messages.MChartProfileInfo> Search(TorroVan.Messages.MChartProfileSearchCriteria criteria_)
      {
         return this.chartProfileService.Search(criteria_);
      }
      
      /// <summary>
      /// Takes the instance code and the new data as separate arguments and forwards both in that
      /// order.
      /// </summary>
      public void Update(TorroVan.Messages.MCode tmpthisinstance, TorroVan.Messages.MChartProfileUpdateData ChartProfileData_)
      {
         this.chartProfileService.Update(tmpthisinstance, ChartProfileData_);
      }
   }
}
