namespace TorroVan.SDK.SearchEngine
{
    /// <summary>
    /// Adds nothing to SearchOptions; it only keeps custom-search options a distinct type.
    /// </summary>
    public class CustomSearchOptions:SearchOptions
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CustomSearchOptions"/> class.
        /// </summary>
        public CustomSearchOptions()
        {

        }
    }
}
