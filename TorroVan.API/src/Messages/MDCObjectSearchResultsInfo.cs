using TorroVan.LowLevel;
using TorroVan.Types;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace TorroVan.Messages
{
    /// <summary>
    /// Results of a DC object search.
    /// </summary>
    [System.Serializable]
    public class MDCObjectSearchResultsInfo : IMessage
    {
        /// <summary>
        /// Number of results the server counted (see MSearchCounting).
        /// </summary>
        [JsonProperty(PropertyName = "size")]
        public int Size;

        /// <summary>
        /// The results of the requested page.
        /// </summary>
        [JsonProperty(PropertyName = "results")]
        public IList<MDCObjectInfo> Results = new List<MDCObjectInfo>();

        #region Constructor
        public MDCObjectSearchResultsInfo()
        {
            // Do not modify - Start
            // Do not modify - End
            InitializeSpecificFields();
        }

        /// <summary>
        /// Copy constructor will perform a deep copy of the toCopy object.
        /// </summary>
        ///<param name="toCopy">The source object to copy from</param> 
        public MDCObjectSearchResultsInfo(MDCObjectSearchResultsInfo toCopy)
        {
            Size = toCopy.Size;
            Results = toCopy.Results != null ? new List<MDCObjectInfo>(toCopy.Results) : null;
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
