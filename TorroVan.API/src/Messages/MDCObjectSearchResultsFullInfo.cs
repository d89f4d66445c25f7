using TorroVan.LowLevel;
using TorroVan.Types;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace TorroVan.Messages
{
    /// <summary>
    /// Results of a DC object search returning full infos.
    /// </summary>
    [System.Serializable]
    public class MDCObjectSearchResultsFullInfo : IMessage
    {
        /// <summary>
        /// The results of the requested page.
        /// </summary>
        [JsonProperty(PropertyName = "results")]
        public IList<MDCObjectFullInfo> Results = new List<MDCObjectFullInfo>();

        #region Constructor
        public MDCObjectSearchResultsFullInfo()
        {
            // Do not modify - Start
            // Do not modify - End
            InitializeSpecificFields();
        }

        /// <summary>
        /// Copy constructor will perform a deep copy of the toCopy object.
        /// </summary>
        ///<param name="toCopy">The source object to copy from</param> 
        public MDCObjectSearchResultsFullInfo(MDCObjectSearchResultsFullInfo toCopy)
        {
            Results = toCopy.Results != null ? new List<MDCObjectFullInfo>(toCopy.Results) : null;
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
