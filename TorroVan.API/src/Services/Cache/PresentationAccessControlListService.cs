/*
 * Puts caching in front of an IAccessControlListService. Reads are answered from three in-memory
 * caches where possible, and everything else is forwarded to the wrapped service given to the
 * constructor. An unfiltered Search loads the whole list once through FillCacheIfRequired, which
 * also seeds the per-code cache, so a later Load of any listed code needs no backend call.
 * LoadInstance keeps its own separate cache. Every write first drops the full list, and writes on
 * an existing code also drop that code's entries in both per-code caches, before forwarding, so
 * the next read reloads from the wrapped service.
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
   
   public class PresentationAccessControlListService : IAccessControlListService
   {
      /// <summary>
      /// Wrapped service that does the real work; every cache miss and every write ends up here.
      /// </summary>
      private IAccessControlListService accessControlListService;
      /// <summary>
      /// Per-code info entries, filled both by FillCacheIfRequired and by Load on a miss.
      /// </summary>
      private TorroVan.DataCache.Cache<TorroVan.Messages.MCode,TorroVan.Messages.MAccessControlListInfo> cache;
      /// <summary>
      /// Per-code instance entries, filled only by LoadInstance; the full-list load never touches
      /// this cache.
      /// </summary>
      private TorroVan.DataCache.Cache<TorroVan.Messages.MCode,TorroVan.Messages.MAccessControlListInstanceInfo> cacheInstance;
      /// <summary>
      /// Holds at most one list, the result of an unfiltered search, under a single fixed key.
      /// </summary>
      private TorroVan.DataCache.Cache<String, IList<TorroVan.Messages.MAccessControlListInfo>> cacheFull;

      public PresentationAccessControlListService(IAccessControlListService accessControlListService)
      {
         this.accessControlListService = accessControlListService;
         this.cache = new TorroVan.DataCache.Cache<TorroVan.Messages.MCode,TorroVan.Messages.MAccessControlListInfo>();
         this.cacheInstance = new TorroVan.DataCache.Cache<TorroVan.Messages.MCode,TorroVan.Messages.MAccessControlListInstanceInfo>();
         this.cacheFull = new TorroVan.DataCache.Cache<String, IList<TorroVan.Messages.MAccessControlListInfo>>();
      }
      
      /// <summary>
      /// Returns the cached full list when present. Otherwise it runs an unfiltered search on the
      /// wrapped service with a default criteria object, stores every returned item under its Code
      /// in the per-code cache, and then caches the list itself.
      /// </summary>
      private IList<TorroVan.Messages.MAccessControlListInfo> FillCacheIfRequired() 
      {
         if (this.cacheFull.Contains(String.Empty))
         {
            return this.cacheFull.Get(String.Empty);
         }
         else
         {
            TorroVan.Messages.MAccessControlListSearchCriteria criteria = new TorroVan.Messages.MAccessControlListSearchCriteria();
            IList<TorroVan.Messages.MAccessControlListInfo> items = this.accessControlListService.Search(criteria);
            foreach (TorroVan.Messages.MAccessControlListInfo item in items) 
            {
               this.cache.Put(item.Code, item);
            }
            this.cacheFull.Put(String.Empty, items);
            return items;
         }
      }
      
      public TorroVan.Messages.MCode Create(TorroVan.Messages.MAccessControlListCreateData tmpparamaccesControlList)
      {
         // Only the full list is dropped, because the new item has no per-code entry yet; it shows
         // up once the next unfiltered search reloads the list.
         this.cacheFull.Remove(String.Empty);
         return this.accessControlListService.Create(tmpparamaccesControlList);
      }
      
      public TorroVan.Messages.MInteger Count(TorroVan.Messages.MAccessControlListSearchCriteria tmpparamcriteria)
      {
         // Counts are never cached, so this always reflects the wrapped service.
         return this.accessControlListService.Count(tmpparamcriteria);
      }
      
      public IList<TorroVan.Messages.MAccessControlListInfo> Search(TorroVan.Messages.MAccessControlListSearchCriteria criteria)
      {
         // Only a criteria object with every filter unset (null text and id fields, empty Ids and
         // States) is served from the cache. For example, setting LabelContaining sends the call
         // straight to the wrapped service, and that result is not cached. Ids and States must not
         // be null, since Count is read on them.
         if ((criteria.CodeContaining == null) && (criteria.LabelContaining == null) && (criteria.DescriptionContaining == null) && (criteria.Id == null) && (criteria.Ids.Count == 0) && (criteria.State == null) && (criteria.States.Count == 0))
         {
            return this.FillCacheIfRequired();
         }
         else
         {
            return this.accessControlListService.Search(criteria);
         }
      }
      
      public TorroVan.Messages.MAccessControlListInfo Load(TorroVan.Messages.MCode tmpparamcode)
      {
         // Called for its side effect: it makes sure the per-code cache is seeded from the full
         // list before the lookup, so its return value is ignored.
         this.FillCacheIfRequired();
         // A null result is treated as a miss, which covers codes absent from the full list; the
         // fetched value is then stored under the same code.
         TorroVan.Messages.MAccessControlListInfo mitem = cache.Get(tmpparamcode);
         if (mitem != null)
         {
            return mitem;
         }
         else
         {
            mitem = this.accessControlListService.Load(tmpparamcode);
            this.cache.Put(tmpparamcode, mitem);
            return mitem;
         }
      }
      
      public TorroVan.Messages.MAccessControlListInstanceInfo LoadInstance(TorroVan.Messages.MCode tmpparamcode)
      {
         TorroVan.Messages.MAccessControlListInstanceInfo mitem = this.cacheInstance.Get(tmpparamcode);
         if (mitem != null)
         {
            // The caller gets a new object built from the cached entry, not the cached reference.
            return new TorroVan.Messages.MAccessControlListInstanceInfo(mitem);
         }
         else
         {
            mitem = this.accessControlListService.LoadInstance(tmpparamcode);
            this.cacheInstance.Put(tmpparamcode, mitem);
            return new TorroVan.Messages.MAccessControlListInstanceInfo(mitem);
         }
      }
      
      /// <summary>
      /// Both the per-code entry and the full list are cleared before the change, so the next read
      /// fetches fresh data. The per-code instance entry is cleared as well.
      /// </summary>
      public void Update(TorroVan.Messages.MCode tmpthisinstance, TorroVan.Messages.MAccessControlListData tmpparamdata)
      {
         this.cache.Remove(tmpthisinstance);
         this.cacheFull.Remove(String.Empty);
         this.cacheInstance.Remove(tmpthisinstance);
         this.accessControlListService.Update(tmpthisinstance, tmpparamdata);
      }
      
      public void Desactivate(TorroVan.Messages.MCode tmpthisinstance)
      {
         // Same invalidation as Update. Because the caches are cleared before the forwarded call,
         // a failing call still leaves this code uncached, and the next read reloads it.
         this.cache.Remove(tmpthisinstance);
         this.cacheFull.Remove(String.Empty);
         this.cacheInstance.Remove(tmpthisinstance);
         this.accessControlListService.Desactivate(tmpthisinstance);
      }
      
      public void Reactivate(TorroVan.Messages.MCode tmpthisinstance)
      {
         this.cache.Remove(tmpthisinstance);
         this.cacheFull.Remove(String.Empty);
         this.cacheInstance.Remove(tmpthisinstance);
         this.accessControlListService.Reactivate(tmpthisinstance);
      }
      
      public void Delete(TorroVan.Messages.MCode tmpthisinstance)
      {
         this.cache.Remove(tmpthisinstance);
         this.cacheFull.Remove(String.Empty);
         this.cacheInstance.Remove(tmpthisinstance);
         this.accessControlListService.Delete(tmpthisinstance);
      }
   }
}
