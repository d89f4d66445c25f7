namespace TorroVan.SDK.SearchEngine
{
    /// <summary>
    /// GetSize asks FullTextSearch to run an extra counting query before it fetches the page.
    /// </summary>
    public class FullTextSearchOptions: SearchOptions
    {
        /// <summary>
        /// Gets or sets a value indicating whether [get size].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [get size]; otherwise, <c>false</c>.
        /// </value>
        public bool GetSize { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="FullTextSearchOptions"/> class.
        /// </summary>
        public FullTextSearchOptions()
        {

        }
    }
}
