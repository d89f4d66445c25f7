using TorroVan.LowLevel;
using TorroVan.Types;
using Newtonsoft.Json;

namespace TorroVan.Messages
{
    /// <summary>
    /// Where a stored binary content is kept.
    /// </summary>
    [System.Serializable]
    public class MBinaryContentStorageInfo : IMessage
    {
        public static readonly string STORAGE_HYPERLINK = "HYPERLINK";

        /// <summary>
        /// One of the STORAGE_ values.
        /// </summary>
        [JsonProperty(PropertyName = "storage")]
        public string Storage;

        #region Constructor
        public MBinaryContentStorageInfo()
        {
            // Do not modify - Start
            // Do not modify - End
            InitializeSpecificFields();
        }

        /// <summary>
        /// Copy constructor will perform a deep copy of the toCopy object.
        /// </summary>
        ///<param name="toCopy">The source object to copy from</param> 
        public MBinaryContentStorageInfo(MBinaryContentStorageInfo toCopy)
        {
            Storage = toCopy.Storage;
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
