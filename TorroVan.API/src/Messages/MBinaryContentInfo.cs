using TorroVan.LowLevel;
using TorroVan.Types;
using Newtonsoft.Json;

namespace TorroVan.Messages
{
    /// <summary>
    /// A stored binary content.
    /// </summary>
    [System.Serializable]
    public class MBinaryContentInfo : IMessage
    {
        [JsonProperty(PropertyName = "storageInfo")]
        public MBinaryContentStorageInfo StorageInfo;

        #region Constructor
        public MBinaryContentInfo()
        {
            // Do not modify - Start
            // Do not modify - End
            InitializeSpecificFields();
        }

        /// <summary>
        /// Copy constructor will perform a deep copy of the toCopy object.
        /// </summary>
        ///<param name="toCopy">The source object to copy from</param> 
        public MBinaryContentInfo(MBinaryContentInfo toCopy)
        {
            StorageInfo = toCopy.StorageInfo != null ? (MBinaryContentStorageInfo)System.Activator.CreateInstance(toCopy.StorageInfo.GetType(), new object[] { toCopy.StorageInfo }) : null;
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
