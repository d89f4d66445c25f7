using TorroVan.LowLevel;
using TorroVan.Types;
using Newtonsoft.Json;

namespace TorroVan.Messages
{
    /// <summary>
    /// Full-text filter on the content of the objects.
    /// </summary>
    [System.Serializable]
    public class MDCObjectSearchFilterOnTextContent : MDCObjectSearchFilterBase
    {
        /// <summary>
        /// The full-text query as typed.
        /// </summary>
        [JsonProperty(PropertyName = "rawQueryString")]
        public string RawQueryString;

        [JsonProperty(PropertyName = "queryLanguage")]
        public string QueryLanguage;

        #region Constructor
        public MDCObjectSearchFilterOnTextContent()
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
        public MDCObjectSearchFilterOnTextContent(MDCObjectSearchFilterOnTextContent toCopy)
            : base(toCopy)
        {
            RawQueryString = toCopy.RawQueryString;
            QueryLanguage = toCopy.QueryLanguage;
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
