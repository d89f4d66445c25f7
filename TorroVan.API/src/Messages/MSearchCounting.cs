using TorroVan.LowLevel;
using TorroVan.Types;
using Newtonsoft.Json;

namespace TorroVan.Messages
{
    /// <summary>
    /// Whether and how far a search counts its results.
    /// </summary>
    [System.Serializable]
    public class MSearchCounting : IMessage
    {
        public static readonly string COUNTMODE_NONE = "NONE";
        public static readonly string COUNTMODE_LIMITED = "LIMITED";
        public static readonly string COUNTMODE_EXACT = "EXACT";

        [JsonProperty(PropertyName = "countMode")]
        public string CountMode;

        /// <summary>
        /// With COUNTMODE_LIMITED, counting stops at this number.
        /// </summary>
        [JsonProperty(PropertyName = "countLimit")]
        public int CountLimit;

        #region Constructor
        public MSearchCounting()
        {
            // Do not modify - Start
            // Do not modify - End
            InitializeSpecificFields();
        }

        /// <summary>
        /// Copy constructor will perform a deep copy of the toCopy object.
        /// </summary>
        ///<param name="toCopy">The source object to copy from</param> 
        public MSearchCounting(MSearchCounting toCopy)
        {
            CountMode = toCopy.CountMode;
            CountLimit = toCopy.CountLimit;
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
