using TorroVan.LowLevel;
using TorroVan.Types;
using Newtonsoft.Json;

namespace TorroVan.Messages
{
    /// <summary>
    /// File name and MIME type of a binary content.
    /// </summary>
    [System.Serializable]
    public class MBinaryContentBaseInfo : IMessage
    {
        [JsonProperty(PropertyName = "originalFileName")]
        public string OriginalFileName;

        [JsonProperty(PropertyName = "mimeType")]
        public string MimeType;

        #region Constructor
        public MBinaryContentBaseInfo()
        {
            // Do not modify - Start
            // Do not modify - End
            InitializeSpecificFields();
        }

        /// <summary>
        /// Copy constructor will perform a deep copy of the toCopy object.
        /// </summary>
        ///<param name="toCopy">The source object to copy from</param> 
        public MBinaryContentBaseInfo(MBinaryContentBaseInfo toCopy)
        {
            OriginalFileName = toCopy.OriginalFileName;
            MimeType = toCopy.MimeType;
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
