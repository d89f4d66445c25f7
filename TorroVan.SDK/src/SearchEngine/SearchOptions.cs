namespace TorroVan.SDK.SearchEngine
{
    /// <summary>
    /// Shared paging and language settings for both search kinds; OffsetElement is a zero-based
    /// page number that is multiplied by PageSize.
    /// </summary>
    public class SearchOptions
    {
        /// <summary>
        /// Gets or sets a value indicating whether [use pagination].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [use pagination]; otherwise, <c>false</c>.
        /// </value>
        public bool UsePagination { get; set; }

        /// <summary>
        /// Gets or sets the size of the page.
        /// </summary>
        /// <value>
        /// The size of the page.
        /// </value>
        public int PageSize { get; set; }

        /// <summary>
        /// Gets or sets the offset element.
        /// </summary>
        /// <value>
        /// The offset element.
        /// </value>
        public int OffsetElement { get; set; }

        /// <summary>
        /// Gets or sets the language result.
        /// </summary>
        /// <value>
        /// The language result.
        /// </value>
        public string LanguageResult { get; set; }
    }
}
