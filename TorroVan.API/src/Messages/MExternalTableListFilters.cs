using TorroVan.LowLevel;
using TorroVan.Types;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;

namespace TorroVan.Messages
{
    /// <summary>
    /// Verbose filter.
    /// </summary>
    [System.Serializable]
    public class MExternalTableListFilters : IMessage
    {
        /// <summary>
        /// One group of verbose filters; MExternalTableListFilterList combines several such groups
        /// with OR.
        /// </summary>
        [JsonProperty(PropertyName = "filters")]
        public IList<MExternalTableListFilter> Filters = new List<MExternalTableListFilter>();


        #region Constructor
        /// <summary>
        /// Filters starts as an empty list.
        /// </summary>
        public MExternalTableListFilters()
        {
            // Do not modify - Start
            // Do not modify - End
            InitializeSpecificFields();
        }

        /// <summary>
        /// Copy constructor will perform a deep copy of the toCopy object.
        /// </summary>
        ///<param name="toCopy">The source object to copy from</param> 
        public MExternalTableListFilters(MExternalTableListFilters toCopy)
        {
            // The list is new, but the MExternalTableListFilter items in it are shared with the
            // source.
            Filters = new List<MExternalTableListFilter>(toCopy.Filters);
        }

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
