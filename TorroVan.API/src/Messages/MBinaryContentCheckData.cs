using TorroVan.LowLevel;
using TorroVan.Types;
using Newtonsoft.Json;

namespace TorroVan.Messages
{
    /// <summary>
    /// How the server checks a received binary content.
    /// </summary>
    [System.Serializable]
    public class MBinaryContentCheckData : IMessage
    {
        public static readonly string ALGORITHM_SHA256 = "SHA-256";

        /// <summary>
        /// Checksum algorithm the server checks the content with.
        /// </summary>
        [JsonProperty(PropertyName = "algorithm")]
        public string Algorithm;

        #region Constructor
        public MBinaryContentCheckData()
        {
            // Do not modify - Start
            // Do not modify - End
            InitializeSpecificFields();
        }

        /// <summary>
        /// Copy constructor will perform a deep copy of the toCopy object.
        /// </summary>
        ///<param name="toCopy">The source object to copy from</param> 
        public MBinaryContentCheckData(MBinaryContentCheckData toCopy)
        {
            Algorithm = toCopy.Algorithm;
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
