using TorroVan.LowLevel;
using TorroVan.Types;
using Newtonsoft.Json;

namespace TorroVan.Messages
{
    /// <summary>
    /// A binary content to store: its bytes (internal storage) or a path (external storage or hyperlink).
    /// </summary>
    [System.Serializable]
    public class MBinaryContentCreateData : IMessage
    {
        public static readonly string STORAGE_INTERNAL = "INTERNAL";
        public static readonly string STORAGE_EXTERNAL = "EXTERNAL";
        public static readonly string STORAGE_HYPERLINK = "HYPERLINK";

        [JsonProperty(PropertyName = "baseInfo")]
        public MBinaryContentBaseInfo BaseInfo;

        [JsonProperty(PropertyName = "checkData")]
        public MBinaryContentCheckData CheckData;

        /// <summary>
        /// One of the STORAGE_ values.
        /// </summary>
        [JsonProperty(PropertyName = "storage")]
        public string Storage;

        /// <summary>
        /// The bytes, for internal storage; sent as a file part.
        /// </summary>
        [JsonProperty(PropertyName = "dataAsRawBinary")]
        public BinaryData DataAsRawBinary;

        /// <summary>
        /// The file path, for external or hyperlink storage.
        /// </summary>
        [JsonProperty(PropertyName = "dataAsPath")]
        public string DataAsPath;

        #region Constructor
        public MBinaryContentCreateData()
        {
            // Do not modify - Start
            // Do not modify - End
            InitializeSpecificFields();
        }

        /// <summary>
        /// Copy constructor will perform a deep copy of the toCopy object.
        /// </summary>
        ///<param name="toCopy">The source object to copy from</param> 
        public MBinaryContentCreateData(MBinaryContentCreateData toCopy)
        {
            BaseInfo = toCopy.BaseInfo != null ? (MBinaryContentBaseInfo)System.Activator.CreateInstance(toCopy.BaseInfo.GetType(), new object[] { toCopy.BaseInfo }) : null;
            CheckData = toCopy.CheckData != null ? (MBinaryContentCheckData)System.Activator.CreateInstance(toCopy.CheckData.GetType(), new object[] { toCopy.CheckData }) : null;
            Storage = toCopy.Storage;
            DataAsRawBinary = toCopy.DataAsRawBinary;
            DataAsPath = toCopy.DataAsPath;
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
