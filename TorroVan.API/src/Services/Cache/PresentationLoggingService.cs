using TorroVan.Messages;
using System.Collections.Generic;


namespace TorroVan.Services.Cache
{
    /// <summary>
    /// Logging proxy implementation with cache service.
    /// </summary>
    public class PresentationLoggingService : ILoggingService
    {
        /// <summary>
        /// The logging service.
        /// </summary>
        private ILoggingService loggingService;
        
        /// <summary>
        /// Constructs a new <see cref="PresentationLoggingService"/> being the actual proxy implementation with the cache service.
        /// </summary>
        public PresentationLoggingService(ILoggingService loggingService)
        {
            // There is no cache here. Every method passes straight through to the back-end logging
            // service.
            this.loggingService = loggingService;
        }
        
        /// <remarks>
        /// Returns the number of loggings corresponding to the criteria.
        /// </remarks>
        public MInteger Count(MLoggingSearchCriteria tmpparamcriteria)
        {
            // Count and Search take the same criteria type, so a count matches the results a
            // search with those criteria would return.
            return this.loggingService.Count(tmpparamcriteria);
        }
        
        /// <remarks>
        /// Gets a range of loggings.
        /// </remarks>
        public IList<MLoggingShortData> Search(MLoggingSearchCriteria tmpparamcriteria)
        {
            return this.loggingService.Search(tmpparamcriteria);
        }
        
        /// <remarks>
        /// Loads the metadata of a logging entry.
        /// </remarks>
        public MLoggingData Load(MCode tmpparamid)
        {
            return this.loggingService.Load(tmpparamid);
        }
        
        /// <remarks>
        /// Updates the active logger configuration.
        /// </remarks>
        public void SaveConfiguration(MLoggingConfiguration tmpparamconfiguration)
        {
            this.loggingService.SaveConfiguration(tmpparamconfiguration);
        }
        
        /// <remarks>
        /// Loads the active logger configuration.
        /// </remarks>
        public MLoggingConfiguration LoadConfiguration()
        {
            return this.loggingService.LoadConfiguration();
        }
    }
}
