using TorroVan.LowLevel;
using TorroVan.Types;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace TorroVan.Messages
{
    /// <summary>
    /// A DC object search: filter, sort, page and counting.
    /// </summary>
    [System.Serializable]
    public class MDCObjectUnifiedSearchCriteria : MSearchCriteria
    {
        [JsonProperty(PropertyName = "filter")]
        public MDCObjectSearchFilterBase Filter;

        [JsonProperty(PropertyName = "paging")]
        public MSearchPaging Paging;

        [JsonProperty(PropertyName = "counting")]
        public MSearchCounting Counting;

        [JsonProperty(PropertyName = "sortOptions")]
        public IList<MDCObjectSortOption> SortOptions = new List<MDCObjectSortOption>();

        /// <summary>
        /// Extra fields returned with each result (full infos).
        /// </summary>
        [JsonProperty(PropertyName = "fieldsToDisplay")]
        public IList<MCode> FieldsToDisplay = new List<MCode>();

        [JsonProperty(PropertyName = "filterVersionsAndRenditions")]
        public bool FilterVersionsAndRenditions;

        #region Constructor
        public MDCObjectUnifiedSearchCriteria()
            : base()
        {
            // Do not modify - Start
            // Do not modify - End
            InitializeSpecificFields();
        }

        /// <summary>
        /// Copy constructor will perform a deep copy of the toCopy object.
        /// </summary>
        ///<param name="toCopy">The source object to copy from</param> 
        public MDCObjectUnifiedSearchCriteria(MDCObjectUnifiedSearchCriteria toCopy)
            : base(toCopy)
        {
            Filter = toCopy.Filter != null ? (MDCObjectSearchFilterBase)System.Activator.CreateInstance(toCopy.Filter.GetType(), new object[] { toCopy.Filter }) : null;
            Paging = toCopy.Paging != null ? (MSearchPaging)System.Activator.CreateInstance(toCopy.Paging.GetType(), new object[] { toCopy.Paging }) : null;
            Counting = toCopy.Counting != null ? (MSearchCounting)System.Activator.CreateInstance(toCopy.Counting.GetType(), new object[] { toCopy.Counting }) : null;
            SortOptions = toCopy.SortOptions != null ? new List<MDCObjectSortOption>(toCopy.SortOptions) : null;
            FieldsToDisplay = toCopy.FieldsToDisplay != null ? new List<MCode>(toCopy.FieldsToDisplay) : null;
            FilterVersionsAndRenditions = toCopy.FilterVersionsAndRenditions;
        }

        public override void Initialize()
        {
            base.Initialize();
            InitializeSpecificFields();
        }

        private void InitializeSpecificFields()
        {
        }
        #endregion
    }
}
