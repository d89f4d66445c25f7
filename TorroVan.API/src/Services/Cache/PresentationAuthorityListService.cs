/*
 * Wraps an authority-list service and forwards every call to it, adding an in-memory cache of list
 * info keyed by code that only Load fills. Each write, whether to the list itself or to one of its
 * entries, first removes the cached entry for the list's code and then delegates, so the next Load
 * fetches fresh info. The cache belongs to this wrapper instance alone and starts empty in the
 * constructor.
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
   
   /// <summary>
   /// Caches authority-list info per code for Load only. Search and Count always go to the wrapped
   /// service.
   /// </summary>
   public class PresentationAuthorityListService : IAuthorityListService
   {
      /// <summary>
      /// Every call ends up here; the wrapper adds no checks of its own on arguments or results.
      /// </summary>
      private IAuthorityListService authorityListService;
      /// <summary>
      /// Holds info only for codes read through Load, and loses a code's entry on any write to that
      /// code.
      /// </summary>
      private TorroVan.DataCache.Cache<TorroVan.Messages.MCode,TorroVan.Messages.MAuthorityListInfo> cache;
      
      public PresentationAuthorityListService(IAuthorityListService authorityListService)
      {
         this.authorityListService = authorityListService;
         this.cache = new TorroVan.DataCache.Cache<TorroVan.Messages.MCode,TorroVan.Messages.MAuthorityListInfo>();
      }
      
      /// <summary>
      /// Creating needs no cache change, because only codes already loaded are cached.
      /// </summary>
      public TorroVan.Messages.MCode Create(TorroVan.Messages.MAuthorityListCreateData tmpparamauthorityList)
      {
         return this.authorityListService.Create(tmpparamauthorityList);
      }
      
      public TorroVan.Messages.MInteger Count(TorroVan.Messages.MAuthorityListSearchCriteria tmpparamcriteria)
      {
         return this.authorityListService.Count(tmpparamcriteria);
      }
      
      public IList<TorroVan.Messages.MAuthorityListInfo> Search(TorroVan.Messages.MAuthorityListSearchCriteria tmpparamcriteria)
      {
         return this.authorityListService.Search(tmpparamcriteria);
      }
      
      public TorroVan.Messages.MAuthorityListInfo Load(TorroVan.Messages.MCode tmpparamcode)
      {
         // A code whose load returned null is looked up again on each call, since null also means
         // a miss.
         TorroVan.Messages.MAuthorityListInfo mitem = cache.Get(tmpparamcode);
         if (mitem != null)
         {
            return mitem;
         }
         else
         {
            mitem = this.authorityListService.Load(tmpparamcode);
            // Put runs only after the wrapped Load returns, so if that call throws, nothing is
            // stored for the code.
            this.cache.Put(tmpparamcode, mitem);
            return mitem;
         }
      }
      
      /// <summary>
      /// The cached entry is dropped before the state change so the next Load sees the new state.
      /// </summary>
      public void Desactivate(TorroVan.Messages.MCode tmpthisinstance)
      {
         this.cache.Remove(tmpthisinstance);
         this.authorityListService.Desactivate(tmpthisinstance);
      }
      
      public void Reactivate(TorroVan.Messages.MCode tmpthisinstance)
      {
         this.cache.Remove(tmpthisinstance);
         this.authorityListService.Reactivate(tmpthisinstance);
      }
      
      public void Delete(TorroVan.Messages.MCode tmpthisinstance)
      {
         this.cache.Remove(tmpthisinstance);
         this.authorityListService.Delete(tmpthisinstance);
      }
      
      public void Update(TorroVan.Messages.MCode tmpthisinstance, TorroVan.Messages.MAuthorityListData data)
      {
         // Removal comes before the delegated call, so even if the update fails, the next Load
         // refetches instead of serving possibly stale info.
         this.cache.Remove(tmpthisinstance);
         this.authorityListService.Update(tmpthisinstance, data);
      }
      
      public void PartialUpdate(TorroVan.Messages.MCode tmpthisinstance, TorroVan.Messages.MAuthorityListPartialUpdateData partialData)
      {
         // A partial update changes the stored info just as a full one does, so it clears the same
         // entry.
         this.cache.Remove(tmpthisinstance);
         this.authorityListService.PartialUpdate(tmpthisinstance, partialData);
      }
      
      public TorroVan.Messages.MCode AddEntry(TorroVan.Messages.MCode tmpthisinstance, TorroVan.Messages.MAuthorityListEntryData entry)
      {
         // The cache is keyed by list codes only, so the list's code is cleared rather than the
         // entry code that this call returns.
         this.cache.Remove(tmpthisinstance);
         return this.authorityListService.AddEntry(tmpthisinstance, entry);
      }
      
      public void UpdateEntry(TorroVan.Messages.MCode tmpthisinstance, TorroVan.Messages.MCode alentry, TorroVan.Messages.MAuthorityListEntryData entry)
      {
         // The entry code is not a cache key, so changing an entry clears the entry of the list
         // that owns it.
         this.cache.Remove(tmpthisinstance);
         this.authorityListService.UpdateEntry(tmpthisinstance, alentry, entry);
      }
      
      public void DeleteEntry(TorroVan.Messages.MCode tmpthisinstance, TorroVan.Messages.MCode entry)
      {
         // Deleting an entry likewise clears only the owning list's cached info.
         this.cache.Remove(tmpthisinstance);
         this.authorityListService.DeleteEntry(tmpthisinstance, entry);
      }
   }
}
