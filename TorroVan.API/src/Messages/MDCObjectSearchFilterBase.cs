using TorroVan.JsonAttributes;
using TorroVan.LowLevel;
using TorroVan.Types;
using Newtonsoft.Json;

namespace TorroVan.Messages
{
    /// <summary>
    /// Base of the filters of a DC object search; "sdstype" names the concrete filter class.
    /// </summary>
    [System.Serializable]
    [JsonConverter(typeof(JsonSubtypes), "sdstype")]
    public abstract class MDCObjectSearchFilterBase : IMessage
    {
        [JsonProperty(PropertyName = "sdstype")]
        public string SdsType { get { return GetType().Name; } }

        #region Constructor
        public MDCObjectSearchFilterBase()
        {
            // Do not modify - Start
            // Do not modify - End
            InitializeSpecificFields();
        }

        /// <summary>
        /// Copy constructor will perform a deep copy of the toCopy object.
        /// </summary>
        ///<param name="toCopy">The source object to copy from</param> 
        public MDCObjectSearchFilterBase(MDCObjectSearchFilterBase toCopy)
        {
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
