/*
 * Wraps an IBarcodeService and caches only single-item Load results, keyed by code. Searches,
 * counts, reconciliation and configuration calls always go to the wrapped service. Delete drops
 * the cached entry before forwarding, so a later Load does not return the removed item from the
 * cache.
 */
namespace TorroVan.Services.Cache
{
   using System;
   using System.Collections.Generic;
   using TorroVan.Services;
   using TorroVan.Messages;
   using TorroVan.DataCache;
   using System.Xml.Serialization;
   using TorroVan.Types;   
   
   public class PresentationBarcodeService : IBarcodeService
   {
      private IBarcodeService barcodeService;
      /// <summary>
      /// Per-code cache, filled only by Load.
      /// </summary>
      private TorroVan.DataCache.Cache<TorroVan.Messages.MCode,TorroVan.Messages.MBarcodeInfo> cache;
      
      public PresentationBarcodeService(IBarcodeService barcodeService)
      {
         this.barcodeService = barcodeService;
         this.cache = new TorroVan.DataCache.Cache<TorroVan.Messages.MCode,TorroVan.Messages.MBarcodeInfo>();
      }
      
      public IList<TorroVan.Messages.MBarcodeInfo> Search(TorroVan.Messages.MBarcodeSearchCriteria tmpparamcriteria)
      {
         return this.barcodeService.Search(tmpparamcriteria);
      }
      
      public TorroVan.Messages.MInteger Count(TorroVan.Messages.MBarcodeSearchCriteria tmpparamcriteria)
      {
         return this.barcodeService.Count(tmpparamcriteria);
      }
      
      public TorroVan.Messages.MBarcodeInfo Load(TorroVan.Messages.MCode tmpparamid)
      {
         // A null result counts as a miss. The value fetched from the wrapped service is then
         // stored under the same code, so the next Load for it makes no backend call.
         TorroVan.Messages.MBarcodeInfo mitem = cache.Get(tmpparamid);
         if (mitem != null)
         {
            return mitem;
         }
         else
         {
            mitem = this.barcodeService.Load(tmpparamid);
            this.cache.Put(tmpparamid, mitem);
            return mitem;
         }
      }

      /// <summary>
      /// Reconciliation returns a code from the wrapped service and leaves the cache as it is.
      /// </summary>
      public TorroVan.Messages.MCode Reconciliate(TorroVan.Messages.MBarcodeReconciliationData tmpparamdata)
      {
         return this.barcodeService.Reconciliate(tmpparamdata);
      }

      public TorroVan.Messages.MCode ReconciliateFromImage(TorroVan.Messages.MBarcodeReconciliationDataWithRecognition tmpparamdata)
      {
         return this.barcodeService.ReconciliateFromImage(tmpparamdata);
      }

      public void Delete(TorroVan.Messages.MCode tmpthisinstance)
      {
         // Removed before forwarding, so even if the wrapped Delete fails, the next Load
         // refetches.
         this.cache.Remove(tmpthisinstance);
         this.barcodeService.Delete(tmpthisinstance);
      }
      
      public TorroVan.Messages.MDatabaseBarcodeOptions LoadConfiguration()
      {
         return this.barcodeService.LoadConfiguration();
      }
      
      public void SaveConfiguration(TorroVan.Messages.MDatabaseBarcodeOptions tmpparambarcodeConfiguration)
      {
         this.barcodeService.SaveConfiguration(tmpparambarcodeConfiguration);
      }
   }
}
