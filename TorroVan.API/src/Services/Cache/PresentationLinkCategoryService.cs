using TorroVan.Messages;
using System.Collections.Generic;


namespace TorroVan.Services.Cache
{
    /// <summary>
    /// Link category proxy implementation with cache service.
    /// </summary>
    public class PresentationLinkCategoryService : ILinkCategoryService
    {
        /// <summary>
        /// The link category service.
        /// </summary>
        private ILinkCategoryService linkCategoryService;
        
        /// <summary>
        /// The cache.
        /// </summary>
        private DataCache.Cache<MCode, MLinkCategoryInfo> cache;
        
        /// <summary>
        /// Constructs a new <see cref="PresentationLinkCategoryService"/> being the actual proxy implementation with the cache service.
        /// </summary>
        public PresentationLinkCategoryService(ILinkCategoryService linkCategoryService)
        {
            // Every call is forwarded to this back-end service. This wrapper only adds the
            // per-code cache of loaded link categories.
            this.linkCategoryService = linkCategoryService;
            this.cache = new DataCache.Cache<MCode, MLinkCategoryInfo>();
        }
        
        /// <remarks>
        /// Creates a link category.
        /// </remarks>
        public MCode Create(MLinkCategoryCreateData tmpparamcategory)
        {
            // The created category is not cached here. The first Load of the returned code goes to
            // the back end.
            return this.linkCategoryService.Create(tmpparamcategory);
        }
        
        /// <remarks>
        /// Returns the number of link categories corresponding to a Search with the same criteria.
        /// </remarks>
        public MInteger Count(MLinkCategorySearchCriteria tmpparamcriteria)
        {
            return this.linkCategoryService.Count(tmpparamcriteria);
        }
        
        /// <remarks>
        /// Returns a list of enabled link categories.
        /// </remarks>
        public IList<MLinkCategoryInfo> Search(MLinkCategorySearchCriteria tmpparamcriteria)
        {
            return this.linkCategoryService.Search(tmpparamcriteria);
        }
        
        /// <remarks>
        /// Loads the informations of the link category.
        /// </remarks>
        public MLinkCategoryInfo Load(MCode tmpparamid)
        {
            MLinkCategoryInfo result_;
            // A null from the cache counts as a miss, and the category is then fetched from the
            // back end.
            result_ = this.cache.Get(tmpparamid);
            if (result_ != null)
            {
                return result_;
            }
            // On a miss, the back-end result is stored under the requested code, so later Loads of
            // that code skip the back end.
            result_ = this.linkCategoryService.Load(tmpparamid);
            this.cache.Put(tmpparamid, result_);
            return result_;
        }
        
        /// <remarks>
        /// Updates the link category.
        /// </remarks>
        public void Update(MCode tmpthisinstance, MLinkCategoryData tmpparamcategory)
        {
            // The back end is updated first. If it throws, the cached entry stays.
            this.linkCategoryService.Update(tmpthisinstance, tmpparamcategory);
            this.cache.Remove(tmpthisinstance);
        }
        
        /// <remarks>
        /// Updates the rules link category.
        /// </remarks>
        public void UpdateRules(MCode tmpthisinstance, MLinkCategoryRules tmpparamrules)
        {
            // The rules belong to the cached record, so changing them also drops the entry.
            this.linkCategoryService.UpdateRules(tmpthisinstance, tmpparamrules);
            this.cache.Remove(tmpthisinstance);
        }
        
        /// <remarks>
        /// Desactivates the link category.
        /// </remarks>
        public void Desactivate(MCode tmpthisinstance)
        {
            // Disabling, re-enabling and deleting each drop the entry after the back-end call
            // returns, so Load rereads the record.
            this.linkCategoryService.Desactivate(tmpthisinstance);
            this.cache.Remove(tmpthisinstance);
        }
        
        /// <remarks>
        /// Reactivates the link category.
        /// </remarks>
        public void Reactivate(MCode tmpthisinstance)
        {
            this.linkCategoryService.Reactivate(tmpthisinstance);
            this.cache.Remove(tmpthisinstance);
        }
        
        /// <remarks>
        /// Deletes the link category.
        /// </remarks>
        public void Delete(MCode tmpthisinstance)
        {
            this.linkCategoryService.Delete(tmpthisinstance);
            this.cache.Remove(tmpthisinstance);
        }
    }
}
