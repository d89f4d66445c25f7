using System.Collections.Generic;
using TorroVan.LowLevel;
using TorroVan.Messages;
using TorroVan.Types;

namespace TorroVan.Services.API {
    /// <summary>
    /// Static wrapper over the external table list endpoints: create, search, test, read entries
    /// and values, and manage activation.
    /// </summary>
    public class ExternalTableList  {
        private ExternalTableList() {
        }
        /// <summary>
        /// Creates an external table list
        /// </summary>
        /// <param name="ExternalTableList">External table list data to create.</param>
        /// <returns>Code of created external table list.</returns>
        public static MCode Create(MExternalTableListCreateData ExternalTableList_, Connection connection_) {
            // Creation posts the data to the collection route; the server returns the new code.
            return connection_.SendPost<MCode>(@"/database/code({database})/externaltablelist", new string[]{}, new IMessage[]{}, ExternalTableList_);
        }
        /// <summary>
        /// Counts the list of External table list matching the search criteria.
        /// </summary>
        /// <param name="criteria">Criteria.</param>
        /// <returns>Number of external table lists.</returns>
        public static MInteger Count(MExternalTableListSearchCriteria criteria_, Connection connection_) {
            // Count and Search differ only by the "count" or "info" format on the same route.
            return connection_.SendGet<MInteger>(@"/database/code({database})/externaltablelist", new string[]{}, new IMessage[]{}, new string[]{"format", "criteria"}, new IMessage[]{new MCode("count"), criteria_});
        }
        /// <summary>
        /// Searches the list of external table lists matching the search criteria.
        /// </summary>
        /// <param name="criteria">Criteria.</param>
        /// <returns>List of external table list searcg info.</returns>
        public static System.Collections.Generic.IList<MExternalTableListInfo> Search(MExternalTableListSearchCriteria criteria_, Connection connection_) {
            return connection_.SendGet<System.Collections.Generic.IList<MExternalTableListInfo>>(@"/database/code({database})/externaltablelist", new string[]{}, new IMessage[]{}, new string[]{"format", "criteria"}, new IMessage[]{new MCode("info"), criteria_});
        }
        /// <summary>
        /// Loads an external table list.
        /// </summary>
        /// <param name="externaltablelist">Code of the external table list.</param>
        /// <returns>Info of the loaded external table list.</returns>
        public static MExternalTableListInfo Load(MCode externaltablelist_, Connection connection_) {
            // Load passes an explicit "info" format even for a single item, so the server returns
            // the info shape.
            return connection_.SendGet<MExternalTableListInfo>(@"/database/code({database})/externaltablelist/code({externaltablelist})", new string[]{"externaltablelist"}, new IMessage[]{externaltablelist_}, new string[]{"format"}, new IMessage[]{new MCode("info")});
        }
        /// <summary>
        /// Tests an external table list info.
        /// </summary>
        /// <param name="info">Info of an external table list.</param>
        /// <returns>Test info ({label}, {value} and {sample}).</returns>
        public static MExternalTableListFullInfo Test(MExternalTableListFullInfo info_, Connection connection_) {
            // The test posts a full info object, which need not be saved yet, and gets it back
            // with the test results filled in.
            return connection_.SendPost<MExternalTableListFullInfo>(@"/database/code({database})/externaltablelist/test", new string[]{}, new IMessage[]{}, info_);
        }
        /// <summary>
        /// Searches the list of External table list matching the search criteria.
        /// </summary>
        /// <param name="criteria">Criteria.</param>
        /// <returns>List of external table list searcg info.</returns>
        public static System.Collections.Generic.IList<MExternalTableListEntryData> SearchEntries(MExternalTableListLoadData criteria_, Connection connection_) {
            // Entries come from the "content" sub-route with format "entry"; the load data travels
            // as the criteria query parameter.
            return connection_.SendGet<System.Collections.Generic.IList<MExternalTableListEntryData>>(@"/database/code({database})/externaltablelist/content", new string[]{}, new IMessage[]{}, new string[]{"format", "criteria"}, new IMessage[]{new MCode("entry"), criteria_});
        }
        /// <summary>
        /// Searches the list of entries values.
        /// </summary>
        /// <param name="data">Data with list of entries to search.</param>
        /// <returns>External table list searcg result.</returns>
        public static MExternalTableListValuesEntriesData SearchValues(MExternalTableListLoadData data_, Connection connection_) {
            // The same load data type as SearchEntries, but sent as a POST body to "values",
            // returning one result object instead of a list.
            return connection_.SendPost<MExternalTableListValuesEntriesData>(@"/database/code({database})/externaltablelist/values", new string[]{}, new IMessage[]{}, data_);
        }
        /// <summary>
        /// Updates the definition identified by the given key from specified definition.
        /// </summary>
        /// <param name="externaltablelist">Code of the external table list part to update.</param>
        /// <param name="data">Data to use to update the external table list.</param>
        public static void Update(MCode externaltablelist_, MExternalTableListData data_, Connection connection_) {
            // Update is a POST on the item route and ignores the response.
            connection_.SendPost<object>(@"/database/code({database})/externaltablelist/code({externaltablelist})", new string[]{"externaltablelist"}, new IMessage[]{externaltablelist_}, data_);
        }
        /// <summary>
        /// Desactivates the external table list identified by the given code.
        /// </summary>
        /// <param name="externaltablelist">Code of the external table list to desactivate.</param>
        public static void Desactivate(MCode externaltablelist_, Connection connection_) {
            // Deactivation and reactivation post a null body; the code in the route is the only
            // input.
            connection_.SendPost<object>(@"/database/code({database})/externaltablelist/code({externaltablelist})/desactivate", new string[]{"externaltablelist"}, new IMessage[]{externaltablelist_}, null);
        }
        /// <summary>
        /// Reactivates the external table list identified by the given code.
        /// </summary>
        /// <param name="externaltablelist">Code of the external table list to reactivate.</param>
        public static void Reactivate(MCode externaltablelist_, Connection connection_) {
            connection_.SendPost<object>(@"/database/code({database})/externaltablelist/code({externaltablelist})/reactivate", new string[]{"externaltablelist"}, new IMessage[]{externaltablelist_}, null);
        }
        /// <summary>
        /// Deletes the external table list identified by the given code.
        /// </summary>
        /// <param name="externaltablelist">Code of the external table list to delete.</param>
        public static void Delete(MCode externaltablelist_, Connection connection_) {
            connection_.SendDelete<object>(@"/database/code({database})/externaltablelist/code({externaltablelist})", new string[]{"externaltablelist"}, new IMessage[]{externaltablelist_});
        }
    }
}
