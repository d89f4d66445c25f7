/*
 * Logs that a node's input file was cached, appending the source path and the cache path as two
 * extra fields.
 */
namespace IPSxCore
{
    public sealed class InputFileCachingData : NodeLogData
    {
        private readonly string _sourcePath;
        private readonly string _cachePath;

        public InputFileCachingData(Node node, string sourcePath, string cachePath) : base(ActivityCategory.Input, ActivityId.Cache, node)
        {
            _sourcePath = sourcePath;
            _cachePath = cachePath;
        }

        /// <summary>
        /// String concatenation treats a null path as empty, so a missing path leaves an empty
        /// field but keeps the separators.
        /// </summary>
        public override string Layout() { return base.Layout() + "|" + _sourcePath + "|" + _cachePath; }
    }
}
