using TorroVan.LowLevel;
using TorroVan.Types;
using Newtonsoft.Json;

namespace TorroVan.Messages
{
    /// <summary>
    /// Properties of a DC object version.
    /// </summary>
    [System.Serializable]
    public class MDCObjectVersionData : IMessage
    {
        public static readonly string VERSIONTYPE_ROOT = "ROOT";

        [JsonProperty(PropertyName = "workInProgress")]
        public bool WorkInProgress;

        /// <summary>
        /// True for an original version.
        /// </summary>
        [JsonProperty(PropertyName = "vo")]
        public bool Vo;

        /// <summary>
        /// One of the VERSIONTYPE_ values.
        /// </summary>
        [JsonProperty(PropertyName = "versionType")]
        public string VersionType;

        [JsonProperty(PropertyName = "language")]
        public string Language;

        #region Constructor
        public MDCObjectVersionData()
        {
            // Do not modify - Start
            // Do not modify - End
            InitializeSpecificFields();
        }

        /// <summary>
        /// Copy constructor will perform a deep copy of the toCopy object.
        /// </summary>
        ///<param name="toCopy">The source object to copy from</param> 
        public MDCObjectVersionData(MDCObjectVersionData toCopy)
        {
            WorkInProgress = toCopy.WorkInProgress;
            Vo = toCopy.Vo;
            VersionType = toCopy.VersionType;
            Language = toCopy.Language;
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
