using TorroVan.Messages;
using System.Collections.Generic;


namespace TorroVan.Services.Cache
{
    /// <summary>
    /// Retention definition proxy implementation with cache service.
    /// </summary>
    public class PresentationRetentionDefinitionService : IRetentionDefinitionService
    {
        /// <summary>
        /// The retention definition service.
        /// </summary>
        private IRetentionDefinitionService retentionDefinitionService;
        
        /// <summary>
        /// The cache.
        /// </summary>
        private DataCache.Cache<MCode, MRetentionDefinitionInfo> cache;
        
        
        /// <summary>
        /// The full cache.
        /// </summary>
        private DataCache.Cache<string, IList<MRetentionDefinitionInfo>> cacheFull;
        
        /// <summary>
        /// Constructs a new <see cref="PresentationRetentionDefinitionService"/> being the actual proxy implementation with the cache service.
        /// </summary>
        public PresentationRetentionDefinitionService(IRetentionDefinitionService retentionDefinitionService)
        {
            // Every call is forwarded to this back-end service. There are two caches: one per
            // code, and one holding the full unfiltered list.
            this.retentionDefinitionService = retentionDefinitionService;
            this.cache = new DataCache.Cache<MCode, MRetentionDefinitionInfo>();
            // The full list is stored under the single key string.Empty, so this cache holds at
            // most one entry.
            this.cacheFull = new DataCache.Cache<string, IList<MRetentionDefinitionInfo>>();
        }
        
        /// <summary>
        /// Tests if cache is populated otherwise fills full cache with data.
        /// </summary>
        private IList<MRetentionDefinitionInfo> FillCacheIfRequired()
        {
            // The full list is fetched from the back end only on the first unfiltered search, or
            // whenever no full list is held.
            IList<MRetentionDefinitionInfo> result = this.cacheFull.Get(string.Empty);
            if (result == null)
            {
                // An empty criteria object fetches every definition, which makes this list the
                // unfiltered result.
                result = this.retentionDefinitionService.Search(new MRetentionDefinitionSearchCriteria());
                this.cacheFull.Put(string.Empty, result);
                foreach (MRetentionDefinitionInfo item in result)
                {
                    // Each listed definition is also put in the per-code cache, so Loads after a
                    // full search skip the back end.
                    this.cache.Put(item.Code, item);
                }
            }
            return result;
        }
        
        /// <remarks>
        /// Creates a retention definition.
        /// </remarks>
        public MCode Create(MRetentionDefinitionCreateData tmpparamdefinition)
        {
            MCode result = this.retentionDefinitionService.Create(tmpparamdefinition);
            this.cacheFull.Remove(string.Empty);
            return result;
        }
        

        /// <remarks>
        /// Get a range of retention definitions.
        /// </remarks>
        public IList<MRetentionDefinitionInfo> Search(MRetentionDefinitionSearchCriteria criteria)
        {
            // A null criteria is treated as an unfiltered search and served from the full-list
            // cache.
            if (criteria == null)
            {
                return FillCacheIfRequired();
            }
            // Only when every filter is unset is the search treated as unfiltered. A new filter on
            // the criteria type must be added to this test, or searches using it would wrongly get
            // the full list.
            if (criteria.Action == null && criteria.CodeContaining == null && criteria.LabelContaining == null && criteria.DescriptionContaining == null && criteria.Id == null && criteria.Ids.Count == 0 && criteria.State == null && criteria.States.Count == 0 && criteria.RetMinMinDuration.HasValue == false && criteria.RetMinMaxDuration.HasValue == false && criteria.RetVerMinDuration.HasValue == false && criteria.RetVerMaxDuration.HasValue == false)
            {
                return FillCacheIfRequired();
            }
            // Any filtered search always goes to the back end and is never cached.
            return this.retentionDefinitionService.Search(criteria);
        }
        
        /// <remarks>
        /// Count the number of retention definitions that matches the search criteria.
        /// </remarks>
        public MInteger Count(MRetentionDefinitionSearchCriteria tmpparamsearchCriteria)
        {
            return this.retentionDefinitionService.Count(tmpparamsearchCriteria);
        }
        
        /// <remarks>
        /// Gets the properties of an existing retention definition.
        /// </remarks>
        public MRetentionDefinitionInfo Load(MCode tmpparaminstance)
        {
            MRetentionDefinitionInfo result_;
            // A null from the cache counts as a miss, and the definition is then fetched from the
            // back end.
            result_ = this.cache.Get(tmpparaminstance);
            if (result_ != null)
            {
                return result_;
            }
            // On a miss, the back-end result is stored under the requested code, so later Loads of
            // that code skip the back end.
            result_ = this.retentionDefinitionService.Load(tmpparaminstance);
            this.cache.Put(tmpparaminstance, result_);
            return result_;
        }
        
        /// <remarks>
        /// Updates an existing retention definition.
        /// </remarks>
        public void Update(MCode tmpthisinstance, MRetentionDefinitionUpdateData tmpparamdefinition)
        {
            this.retentionDefinitionService.Update(tmpthisinstance, tmpparamdefinition);
            // The per-code entry and the full-list cache are both dropped here.
            this.cache.Remove(tmpthisinstance);
            this.cacheFull.Remove(string.Empty);
        }
        
        /// <remarks>
        /// Disables an existing retention definition.
        /// </remarks>
        public void Desactivate(MCode tmpthisinstance)
        {
            this.retentionDefinitionService.Desactivate(tmpthisinstance);
            // Disabling, re-enabling and deleting each drop the per-code entry and the full list
            // after the back-end call returns.
            this.cache.Remove(tmpthisinstance);
            this.cacheFull.Remove(string.Empty);
        }
        
        /// <remarks>
        /// Re-enables an existing retention definition.
        /// </remarks>
        public void Reactivate(MCode tmpthisinstance)
        {
            this.retentionDefinitionService.Reactivate(tmpthisinstance);
            this.cache.Remove(tmpthisinstance);
            this.cacheFull.Remove(string.Empty);
        }
        
        /// <remarks>
        /// Deletes an retention definition.
        /// </remarks>
        public void Delete(MCode tmpthisinstance)
        {
            this.retentionDefinitionService.Delete(tmpthisinstance);
            this.cache.Remove(tmpthisinstance);
            this.cacheFull.Remove(string.Empty);
        }
    }
}
