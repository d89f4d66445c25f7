using System.Collections.Generic;
using TorroVan.Messages;
using TorroVan.Metadata;
using TorroVan.Services;
using TorroVan.Tools;
using System;
using TorroVan.SDK.Extensions;
using System.Linq;

namespace TorroVan.SDK.SearchEngine
{
    /// <summary>
    /// Runs full-text and custom searches through the document object service.
    /// </summary>
    public class QueryableSource
    {
        private IServiceFactory _ServiceFactory = null;

        public QueryableSource(IServiceFactory ThisServiceFactory)
        {
            this._ServiceFactory = ThisServiceFactory;
        }

        /// <summary>
        /// Gets the size of the full text search.
        /// </summary>
        /// <param name="searchCriteria">The search criteria.</param>
        /// <param name="languageResult">The language result.</param>
        /// <param name="maxAmount">The maximum amount.</param>
        /// <returns></returns>
        public int GetFullTextSearchSize(string searchCriteria, string languageResult, int maxAmount)
        {
            // An empty or null query skips the service and returns 0.
            int size = 0;

            if (!string.IsNullOrEmpty(searchCriteria))
            {
                MDCObjectSearchFilterOnTextContent MyFilterByText = new MDCObjectSearchFilterOnTextContent();
                MyFilterByText.RawQueryString = searchCriteria;
                MyFilterByText.QueryLanguage = languageResult;

                DCObjectQueryBuilder MyQueryBuilder = new DCObjectQueryBuilder();
                MyQueryBuilder.PushGroup(MDCObjectSearchFilterGroup.OPERATOR_AND);
                MyQueryBuilder.AddFilter(MyFilterByText);
                MyQueryBuilder.Pop();
                MDCObjectUnifiedSearchCriteria SearchCriteria = MyQueryBuilder.SearchCriteria;
                SearchCriteria.Counting = new MSearchCounting();
                SearchCriteria.Counting.CountMode = MSearchCounting.COUNTMODE_LIMITED;
                // Counting is capped one above maxAmount, so a result of maxAmount + 1 means "more
                // than maxAmount"; for example, maxAmount 50 gives a limit of 51.
                SearchCriteria.Counting.CountLimit = maxAmount + 1;
                SearchCriteria.FilterVersionsAndRenditions = true;


                // This uses the ambient Context service factory, not the one passed to the
                // constructor; only GetCustomSearch uses _ServiceFactory.
                IDCObjectService ThisSearcher = Context.Current.ServiceFactory.GetCacheService<IDCObjectService>();

                try
                {
                    // The size is the number of results returned, not a total count the server
                    // reports, so it depends on the count limit set above.
                    size = ThisSearcher.SearchFullInfo(SearchCriteria).Results.Count;
                }
                catch (Exception ex)
                {
                    // Rethrowing with throw ex resets the exception's stack trace to this frame.
                    throw ex;
                }
            }
            return size;
        }

        /// <summary>
        /// Fulls the text search.
        /// </summary>
        /// <param name="searchCriteria">The search criteria.</param>
        /// <returns></returns>
        public IList<MDCObjectFullInfo> FullTextSearch(string searchCriteria)
        {
            int total = 0;
            // Defaults: first page of 5 English results, no counting.
            return FullTextSearch(searchCriteria, new FullTextSearchOptions() { UsePagination = true, PageSize = 5, LanguageResult = "EN", OffsetElement = 0, GetSize = false }, out total);
        }

        /// <summary>
        /// Fulls the text search.
        /// </summary>
        /// <param name="searchCriteria">The search criteria.</param>
        /// <param name="totalResults">The total results.</param>
        /// <returns></returns>
        public IList<MDCObjectFullInfo> FullTextSearch(string searchCriteria, out int totalResults)
        {
            return FullTextSearch(searchCriteria, new FullTextSearchOptions() { UsePagination = true, PageSize = 5, LanguageResult = "EN", OffsetElement = 0, GetSize = true }, out totalResults);
        }
        
        /// <summary>
        /// Fulls the text search.
        /// </summary>
        /// <param name="searchCriteria">The search criteria.</param>
        /// <param name="SearchOptions">The search options.</param>
        /// <returns></returns>
        public IList<MDCObjectFullInfo> FullTextSearch(string searchCriteria, FullTextSearchOptions SearchOptions)
        {
            int total = 0;
            return FullTextSearch(searchCriteria, SearchOptions, out total);
        }

        /// <summary>
        /// Fulls the text search.
        /// </summary>
        /// <param name="searchCriteria">The search criteria.</param>
        /// <param name="SearchOptions">The search options.</param>
        /// <param name="totalResults">The total results.</param>
        /// <returns></returns>
        /// <exception cref="System.ArgumentNullException">searchCriteria - null</exception>
        public IList<MDCObjectFullInfo> FullTextSearch(string searchCriteria, FullTextSearchOptions SearchOptions, out int totalResults)
        {
            if(string.IsNullOrEmpty(searchCriteria))
            {
                // An empty string is rejected as well as null, so the IsNullOrEmpty check below is
                // always true.
                throw new ArgumentNullException("searchCriteria");
            }

            totalResults = 0;
            IList<MDCObjectFullInfo> searchResults = null;

            if (!string.IsNullOrEmpty(searchCriteria))
            {
                if (SearchOptions.GetSize == true)
                {
                    // This passes the largest maxAmount that keeps the count limit within int, so
                    // totalResults is not capped by a small limit.
                    totalResults = GetFullTextSearchSize(searchCriteria, SearchOptions.LanguageResult, int.MaxValue - 1);
                }


                // Define the filter
                MDCObjectSearchFilterOnTextContent filterByText = new MDCObjectSearchFilterOnTextContent();
                filterByText.RawQueryString = searchCriteria;
                filterByText.QueryLanguage = SearchOptions.LanguageResult;

                // Create an instance of SearchCriteria and define some filter criteria
                DCObjectQueryBuilder searchCriteriaBuilder = new DCObjectQueryBuilder();
                searchCriteriaBuilder.PushGroup(MDCObjectSearchFilterGroup.OPERATOR_AND);
                searchCriteriaBuilder.AddFilter(filterByText);
                searchCriteriaBuilder.Pop();
                MDCObjectUnifiedSearchCriteria SearchCriteria = searchCriteriaBuilder.SearchCriteria;
                // order by full text ranking
                MDCObjectSortOption MySortOptions = new MDCObjectSortOption();
                MySortOptions.Field = ReservedObjects.RESERVED_OBJECT_FIELD_FULLTEXT_RANKING;
                MySortOptions.Mode = MDCObjectSortOption.MODE_DESCENDING;
                MySortOptions.GroupBy = false;
                SearchCriteria.SortOptions.Add(MySortOptions);




                if (SearchOptions.UsePagination == true)
                {
                    // Pagination is optional
                    SearchCriteria.Paging = new MSearchPaging();
                    // OffsetElement is a page index, not an item offset; for example, page 2 with
                    // PageSize 5 starts at item 10.
                    SearchCriteria.Paging.Offset = SearchOptions.OffsetElement * SearchOptions.PageSize;
                    SearchCriteria.Paging.Size = SearchOptions.PageSize;
                }
                // counting is optional
                SearchCriteria.Counting = new MSearchCounting();
                // No count is asked for here, because totalResults comes only from the separate
                // size query.
                SearchCriteria.Counting.CountMode = MSearchCounting.COUNTMODE_NONE;
                // Snippets plus full text ranking
                SearchCriteria.FieldsToDisplay.Add(ReservedObjects.RESERVED_OBJECT_FIELD_FULLTEXT_HTML_SNIPPET);
                SearchCriteria.FieldsToDisplay.Add(ReservedObjects.RESERVED_OBJECT_FIELD_FULLTEXT_RANKING);


                SearchCriteria.FilterVersionsAndRenditions = true;

                IDCObjectService ThisSearcher = Context.Current.ServiceFactory.GetCacheService<IDCObjectService>();

                try
                {
                    searchResults = ThisSearcher.SearchFullInfo(SearchCriteria).Results;
                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }
            // ToList copies the service's result list; a null Results would throw here.
            return searchResults.ToList();
        }


        /// <summary>
        /// Gets the custom search.
        /// </summary>
        /// <param name="Criterias">The criterias.</param>
        /// <param name="Options">The options.</param>
        /// <param name="total">The total.</param>
        /// <returns></returns>
        public IList<MDCObjectInfo> GetCustomSearch(List<CustomSearchCriteriaCollection> Criterias, CustomSearchOptions Options, out int total)
        {
            // Paging comes from Options.PageSize and Options.OffsetElement; UsePagination is not
            // consulted here.
            MDCObjectUnifiedSearchCriteria objSearch = Criterias.ToUnifiedSearchCriteria(Options.PageSize, Options.OffsetElement);
            MDCObjectSearchResultsInfo response = this._ServiceFactory.GetCacheService<IDCObjectService>().Search(objSearch);
            // total takes the response's Size, not the number of items on this page.
            total = response.Size;
            return response.Results;
        }
    }
}
