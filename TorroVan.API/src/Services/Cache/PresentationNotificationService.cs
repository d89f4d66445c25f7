using TorroVan.Messages;
using System.Collections.Generic;


namespace TorroVan.Services.Cache
{
    /// <summary>
    /// Notification proxy implementation with cache service.
    /// </summary>
    public class PresentationNotificationService : INotificationService
    {
        /// <summary>
        /// The notification service.
        /// </summary>
        private INotificationService notificationService;
        
        /// <summary>
        /// The cache.
        /// </summary>
        private DataCache.Cache<MCode, MNotificationInfo> cache;
        
        /// <summary>
        /// Constructs a new <see cref="PresentationNotificationService"/> being the actual proxy implementation with the cache service.
        /// </summary>
        public PresentationNotificationService(INotificationService notificationService)
        {
            // Every call is forwarded to this back-end service. This wrapper only adds the
            // per-code cache of loaded notifications.
            this.notificationService = notificationService;
            this.cache = new DataCache.Cache<MCode, MNotificationInfo>();
        }
        
        /// <remarks>
        /// Create a notification.
        /// </remarks>
        public MCode Create(MNotificationCreateData tmpparamdefinition)
        {
            // The created notification is not cached. The first Load of the returned code fetches
            // it.
            return this.notificationService.Create(tmpparamdefinition);
        }
        
        /// <remarks>
        /// Returns the number of notifications corresponding to a Search with the same criteria.
        /// </remarks>
        public MInteger Count(MNotificationSearchCriteria tmpparamcriteria)
        {
            return this.notificationService.Count(tmpparamcriteria);
        }
        
        /// <remarks>
        /// Search for a notification with search criteria
        /// </remarks>
        public IList<MNotificationInfo> Search(MNotificationSearchCriteria tmpparamcriteria)
        {
            return this.notificationService.Search(tmpparamcriteria);
        }
        
        /// <remarks>
        /// Loads a notification.
        /// </remarks>
        public MNotificationInfo Load(MCode tmpparaminstance)
        {
            MNotificationInfo result_;
            // A null from the cache counts as a miss, and the notification is then fetched from
            // the back end.
            result_ = this.cache.Get(tmpparaminstance);
            if (result_ != null)
            {
                return result_;
            }
            // On a miss, the back-end result is stored under the requested code, so later Loads of
            // that code skip the back end.
            result_ = this.notificationService.Load(tmpparaminstance);
            this.cache.Put(tmpparaminstance, result_);
            return result_;
        }
        
        /// <remarks>
        /// Updates a notification.
        /// </remarks>
        public void Update(MCode tmpthisinstance, MNotificationOptions tmpparamdata)
        {
            // The back end is updated first. If it throws, the cached entry stays.
            this.notificationService.Update(tmpthisinstance, tmpparamdata);
            // The entry is dropped so the next Load reads the updated options.
            this.cache.Remove(tmpthisinstance);
        }
        
        /// <remarks>
        /// Deletes a notification.
        /// </remarks>
        public void Delete(MCode tmpthisinstance)
        {
            // After a delete, the entry is dropped so Load no longer returns the removed
            // notification from the cache.
            this.notificationService.Delete(tmpthisinstance);
            this.cache.Remove(tmpthisinstance);
        }
        
        /// <remarks>
        /// Loads the markUnread database configuration.
        /// </remarks>
        public MDatabaseMarkUnreadOptions LoadConfiguration()
        {
            // The mark-unread configuration is outside the cache. It is always read from and saved
            // to the back end.
            return this.notificationService.LoadConfiguration();
        }
        
        /// <remarks>
        /// Save the markUnread database configuration.
        /// </remarks>
        public void SaveConfiguration(MDatabaseMarkUnreadOptions tmpparammarkUnreadConfiguration)
        {
            this.notificationService.SaveConfiguration(tmpparammarkUnreadConfiguration);
        }
    }
}
