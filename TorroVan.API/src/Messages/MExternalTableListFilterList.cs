using TorroVan.LowLevel;
using TorroVan.Types;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;

namespace TorroVan.Messages
{
    /// <summary>
    /// Rule for filtering data from external table.
    /// </summary>
    [System.Serializable]
    public class MExternalTableListFilterList : IMessage
    {
        // Custom value filtering.
        [JsonProperty(PropertyName = "filters")]
        public IList<MExternalTableListFilterValue> Filters = new List<MExternalTableListFilterValue>();

        // Filtering according to a verbose filter.
        [JsonProperty(PropertyName = "extendedFilters")]
        public IList<MExternalTableListFilter> ExtendedFilters = new List<MExternalTableListFilter>();

        // Filtering according to different filters arranged in OR logic.
        [JsonProperty(PropertyName = "extensiveFilters")]
        public IList<MExternalTableListFilters> ExtensiveFilters = new List<MExternalTableListFilters>();


        #region Constructor
        /// <summary>
        /// Three independent filter collections; all of them start empty, not null.
        /// </summary>
        public MExternalTableListFilterList()
        {
            // Do not modify - Start
            // Do not modify - End
            InitializeSpecificFields();
        }

        /// <summary>
        /// Copy constructor will perform a deep copy of the toCopy object.
        /// </summary>
        ///<param name="toCopy">The source object to copy from</param> 
        public MExternalTableListFilterList(MExternalTableListFilterList toCopy)
        {
            // New lists are created, but the filter objects in them are shared with the source.
            Filters = new List<MExternalTableListFilterValue>(toCopy.Filters);
            ExtendedFilters = new List<MExternalTableListFilter>(toCopy.ExtendedFilters);
            ExtensiveFilters = new List<MExternalTableListFilters>(toCopy.ExtensiveFilters);
        }

        /// <summary>
        /// Resets this class's own fields, of which there are none.
        /// </summary>
        public virtual void Initialize()
        {
            InitializeSpecificFields();
        }

        private void InitializeSpecificFields()
        {
        }
        #endregion
    }
}
