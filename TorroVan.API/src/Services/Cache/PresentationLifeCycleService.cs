using TorroVan.Messages;
using System.Collections.Generic;


namespace TorroVan.Services.Cache
{
    /// <summary>
    /// Life cycle proxy implementation with cache service.
    /// </summary>
    public class PresentationLifeCycleService : ILifeCycleService
    {
        /// <summary>
        /// The life cycle service.
        /// </summary>
        private ILifeCycleService lifeCycleService;
        
        /// <summary>
        /// The cache.
        /// </summary>
        private DataCache.Cache<MCode, MLifeCycleInfo> cache;
        
        /// <summary>
        /// Constructs a new <see cref="PresentationLifeCycleService"/> being the actual proxy implementation with the cache service.
        /// </summary>
        public PresentationLifeCycleService(ILifeCycleService lifeCycleService)
        {
            // Every call is forwarded to this back-end service. This wrapper only adds the
            // per-code cache of loaded life cycles.
            this.lifeCycleService = lifeCycleService;
            // The cache is per instance, so each wrapper keeps its own copy of loaded records.
            this.cache = new DataCache.Cache<MCode, MLifeCycleInfo>();
        }
        
        /// <remarks>
        /// Creates a new life cycle.
        /// </remarks>
        public void Create(MFSM tmpparamlifeCycle)
        {
            // A new life cycle is not added to the cache. The first Load of its code fetches it
            // from the back end.
            this.lifeCycleService.Create(tmpparamlifeCycle);
        }
        
        /// <remarks>
        /// Returns the number of life cycles corresponding to a Search with the same criteria.
        /// </remarks>
        public MInteger Count(MLifeCycleSearchCriteria tmpparamcriteria)
        {
            return this.lifeCycleService.Count(tmpparamcriteria);
        }
        
        /// <remarks>
        /// Returns a list of enabled LifeCycles.
        /// </remarks>
        public IList<MLifeCycleInfo> Search(MLifeCycleSearchCriteria tmpparamcriteria)
        {
            return this.lifeCycleService.Search(tmpparamcriteria);
        }
        
        /// <remarks>
        /// Loads the data of the life cycle
        /// </remarks>
        public MLifeCycleInfo Load(MCode tmpparamcode)
        {
            MLifeCycleInfo result_;
            // A null from the cache counts as a miss. A code is therefore fetched again whenever
            // no entry is held for it.
            result_ = this.cache.Get(tmpparamcode);
            if (result_ != null)
            {
                return result_;
            }
            // On a miss, the back-end result is stored under the requested code, so later Loads of
            // that code skip the back end.
            result_ = this.lifeCycleService.Load(tmpparamcode);
            this.cache.Put(tmpparamcode, result_);
            return result_;
        }
        
        /// <remarks>
        /// Updates a life cycle
        /// </remarks>
        public void Update(MCode tmpthisinstance, MFSM tmpparamdata)
        {
            // The back end is updated first. If the update throws, the cached entry is left as it
            // was.
            this.lifeCycleService.Update(tmpthisinstance, tmpparamdata);
            // The entry is dropped so the next Load reads the changed record instead of the stale
            // copy.
            this.cache.Remove(tmpthisinstance);
        }
        
        /// <remarks>
        /// Desactivates the lifecycle.
        /// </remarks>
        public void Desactivate(MCode tmpthisinstance)
        {
            // The entry is dropped only after the back-end call returns. This applies to
            // Desactivate, Reactivate and Delete alike.
            this.lifeCycleService.Desactivate(tmpthisinstance);
            this.cache.Remove(tmpthisinstance);
        }
        
        /// <remarks>
        /// Reactivates the lifecycle.
        /// </remarks>
        public void Reactivate(MCode tmpthisinstance)
        {
            this.lifeCycleService.Reactivate(tmpthisinstance);
            this.cache.Remove(tmpthisinstance);
        }
        
        /// <remarks>
        /// Deletes the life cycle.
        /// </remarks>
        public void Delete(MCode tmpthisinstance)
        {
            this.lifeCycleService.Delete(tmpthisinstance);
            // After a delete, the entry is dropped so Load no longer returns the removed life
            // cycle from the cache.
            this.cache.Remove(tmpthisinstance);
        }
    }
}
