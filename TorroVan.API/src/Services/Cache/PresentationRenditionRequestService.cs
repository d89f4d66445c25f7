using TorroVan.Messages;
using System.Collections.Generic;


namespace TorroVan.Services.Cache
{
    /// <summary>
    /// Rendition request proxy implementation with cache service.
    /// </summary>
    public class PresentationRenditionRequestService : IRenditionRequestService
    {
        
        /// <summary>
        /// The Rendition request service.
        /// </summary>
        private IRenditionRequestService renditionRequestService;
        
        /// <summary>
        /// Constructs a new <see cref="PresentationRenditionRequestService"/> being the actual proxy implementation with the cache service.
        /// </summary>
        public PresentationRenditionRequestService(IRenditionRequestService renditionRequestService)
        {
            // There is no cache here. Every method passes straight through to the back-end
            // rendition request service.
            this.renditionRequestService = renditionRequestService;
        }
        
        /// <remarks>
        /// Returns the number of renditionRequest corresponding to a Search with the same criteria.
        /// </remarks>
        public MInteger Count(MRenditionRequestSearchCriteria tmpparamcriteria)
        {
            return this.renditionRequestService.Count(tmpparamcriteria);
        }

        /// <remarks>
        /// Returns a range of renditionRequest.
        /// </remarks>
        public IList<MRenditionRequestInfo> Search(MRenditionRequestSearchCriteria tmpparamcriteria)
        {
            return this.renditionRequestService.Search(tmpparamcriteria);
        }
        
        /// <remarks>
        /// Loads a renditionRequest.
        /// </remarks>
        public MRenditionRequestInfo Load(MCode tmpparamcriteria)
        {
            // Each Load reads from the back end, so it reflects the latest state of a request.
            return this.renditionRequestService.Load(tmpparamcriteria);
        }
        
        /// <remarks>
        /// Retry all failed and aborted rendition requests.
        /// </remarks>
        public void RetryAll()
        {
            // RetryAll and CancelAll take no argument. They act on every failed or aborted request
            // on the back end, not on one code.
            this.renditionRequestService.RetryAll();
        }
        
        /// <remarks>
        /// Cancels all failed and aborted rendition requests.
        /// </remarks>
        public void CancelAll()
        {
            this.renditionRequestService.CancelAll();
        }                
        
        /// <remarks>
        /// Retries one rendition request.
        /// </remarks>
        public void Retry(MCode tmpthisinstance)
        {
            // Retry and Cancel act on the single request identified by the code.
            this.renditionRequestService.Retry(tmpthisinstance);
        }
        
        /// <remarks>
        /// Cancels one rendition request.
        /// </remarks>
        public void Cancel(MCode tmpthisinstance)
        {
            this.renditionRequestService.Cancel(tmpthisinstance);
        }
        
        /// <remarks>
        /// Loads the configuration.
        /// </remarks>
        public MRenditionRequestConfiguration LoadConfiguration()
        {
            // The configuration is not held here. LoadConfiguration always reads it from the back
            // end.
            return this.renditionRequestService.LoadConfiguration();
        }
        
        /// <remarks>
        /// Updates the configuration
        /// </remarks>
        public void SaveConfiguration(MRenditionRequestConfiguration tmpparamconfig)
        {
            this.renditionRequestService.SaveConfiguration(tmpparamconfig);
        }
    }
}
