using TorroVan.LowLevel;
using TorroVan.Types;
using Newtonsoft.Json;

namespace TorroVan.Messages
{
    /// <summary>
    /// A version of a DC object as the server describes it.
    /// </summary>
    [System.Serializable]
    public class MDCObjectVersionInfo : MDCObjectVersionData
    {
        [JsonProperty(PropertyName = "code")]
        public MCode Code;

        [JsonProperty(PropertyName = "versionNumber")]
        public string VersionNumber;

        [JsonProperty(PropertyName = "binaryInfo")]
        public MBinaryContentInfo BinaryInfo;

        #region Constructor
        public MDCObjectVersionInfo()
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
        public MDCObjectVersionInfo(MDCObjectVersionInfo toCopy)
            : base(toCopy)
        {
            Code = toCopy.Code != null ? (MCode)System.Activator.CreateInstance(toCopy.Code.GetType(), new object[] { toCopy.Code }) : null;
            VersionNumber = toCopy.VersionNumber;
            BinaryInfo = toCopy.BinaryInfo != null ? (MBinaryContentInfo)System.Activator.CreateInstance(toCopy.BinaryInfo.GetType(), new object[] { toCopy.BinaryInfo }) : null;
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
