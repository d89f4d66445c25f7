using TorroVan.Messages;
using System.Collections.Generic;


namespace TorroVan.Services.Cache
{
    /// <summary>
    /// Chunk proxy implementation with cache service.
    /// </summary>
    public class PresentationSpaceService : ISpaceService
    {
        /// <summary>
        /// The space service.
        /// </summary>
        private ISpaceService spaceService;
        
        /// <summary>
        /// The cache.
        /// </summary>
        private DataCache.Cache<MCode, MChunkInfo> cache;
        
        
        /// <summary>
        /// Constructs a new <see cref="PresentationSpaceService"/> being the actual proxy implementation with the cache service.
        /// </summary>
        public PresentationSpaceService(ISpaceService spaceService)
        {
            // Every call is forwarded to this back-end service. This wrapper only adds the
            // per-code cache of loaded chunks.
            this.spaceService = spaceService;
            this.cache = new DataCache.Cache<MCode, MChunkInfo>();
        }
        
        /// <remarks>
        /// Get a range of chunks.
        /// </remarks>
        public IList<MChunkInfo> Search(MChunkSearchCriteria tmpparamcriteria)
        {
            // Search always goes to the back end and never fills the per-code cache.
            return this.spaceService.Search(tmpparamcriteria);
        }
        
        /// <remarks>
        /// Loads a chunk.
        /// </remarks>
        public MChunkInfo Load(MCode tmpparamid)
        {
            MChunkInfo result_;
            // A null from the cache counts as a miss, and the chunk is then fetched from the back
            // end.
            result_ = this.cache.Get(tmpparamid);
            if (result_ != null)
            {
                return result_;
            }
            // On a miss, the back-end result is stored under the requested code, so later Loads of
            // that code skip the back end.
            result_ = this.spaceService.Load(tmpparamid);
            this.cache.Put(tmpparamid, result_);
            return result_;
        }
        
        /// <remarks>
        /// Disables a chunk.
        /// </remarks>
        public void Desactivate(MCode tmpthisinstance)
        {
            // Disabling, re-enabling and deleting each drop the entry after the back-end call
            // returns, so the next Load rereads the chunk.
            this.spaceService.Desactivate(tmpthisinstance);
            this.cache.Remove(tmpthisinstance);
        }
        
        /// <remarks>
        /// Re-enables a chunk.
        /// </remarks>
        public void Reactivate(MCode tmpthisinstance)
        {
            this.spaceService.Reactivate(tmpthisinstance);
            this.cache.Remove(tmpthisinstance);
        }
        
        /// <remarks>
        /// Deletes a chunk.
        /// </remarks>
        public void Delete(MCode tmpthisinstance)
        {
            this.spaceService.Delete(tmpthisinstance);
            this.cache.Remove(tmpthisinstance);
        }
        
        /// <remarks>
        /// Creats a chunk from scratch.
        /// </remarks>
        public void Create(MChunkCreateData chunkData)
        {
            // The created chunk is not cached here.
            this.spaceService.Create(chunkData);
        }
        
        /// <remarks>
        /// Updates an existing chunk.
        /// </remarks>
        public void Update(MCode tmpthisinstance, MChunkData chunkData)
        {
            // Like the disable, re-enable and delete calls, Update drops the entry after the
            // back-end call returns.
            this.spaceService.Update(tmpthisinstance, chunkData);
            this.cache.Remove(tmpthisinstance);
        }
        
        
        /// <remarks>
        /// Returns the check report, if the task succeeds before timeout.
        /// </remarks>
        public Types.BinaryData GenerateCheckReportDirectly(MCode tmpthisinstance, MBool advanced_)
        {
            // The direct variant returns the report only if the task finishes before the timeout.
            // GenerateCheckReport instead returns a report code to fetch later.
            return this.spaceService.GenerateCheckReportDirectly(tmpthisinstance, advanced_);
        }
        
        /// <remarks>
        /// Generates the report and returns its id.
        /// </remarks>
        public MCode GenerateCheckReport(MCode tmpthisinstance, MBool advanced_)
        {
            return this.spaceService.GenerateCheckReport(tmpthisinstance, advanced_);
        }
        
        /// <remarks>
        /// Returns the check report directly in a file in stream mode.
        /// </remarks>
        public void GenerateCheckReportDirectlyToFile(MCode tmpthisinstance, MBool advanced_, MString destinationFile_)
        {
            // This variant writes the report to the given destination file instead of returning
            // it.
            this.spaceService.GenerateCheckReportDirectlyToFile(tmpthisinstance, advanced_, destinationFile_);
        }
    }
}
