using TorroVan.LowLevel;
using TorroVan.Types;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace TorroVan.Messages
{
    /// <summary>
    /// Results of a DC object search returning codes only.
    /// </summary>
    [System.Serializable]
    public class MDCObjectSearchResultsId : IMessage
    {
        /// <summary>
        /// The codes of the results of the requested page.
        /// </summary>
        [JsonProperty(PropertyName = "results")]
        public IList<MCode> Results = new List<MCode>();

        #region Constructor
        public MDCObjectSearchResultsId()
        {
            // Do not modify - Start
            // Do not modify - End
            InitializeSpecificFields();
        }

        /// <summary>
        /// Copy constructor will perform a deep copy of the toCopy object.
        /// </summary>
        ///<param name="toCopy">The source object to copy from</param> 
        public MDCObjectSearchResultsId(MDCObjectSearchResultsId toCopy)
        {
            Results = toCopy.Results != null ? new List<MCode>(toCopy.Results) : null;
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
