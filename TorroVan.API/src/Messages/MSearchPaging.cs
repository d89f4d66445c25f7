using TorroVan.LowLevel;
using TorroVan.Types;
using Newtonsoft.Json;

namespace TorroVan.Messages
{
    /// <summary>
    /// Which page of the results a search returns.
    /// </summary>
    [System.Serializable]
    public class MSearchPaging : IMessage
    {
        /// <summary>
        /// Index of the first result returned.
        /// </summary>
        [JsonProperty(PropertyName = "offset")]
        public int Offset;

        /// <summary>
        /// Number of results returned at most.
        /// </summary>
        [JsonProperty(PropertyName = "size")]
        public int Size;

        #region Constructor
        public MSearchPaging()
        {
            // Do not modify - Start
            // Do not modify - End
            InitializeSpecificFields();
        }

        /// <summary>
        /// Copy constructor will perform a deep copy of the toCopy object.
        /// </summary>
        ///<param name="toCopy">The source object to copy from</param> 
        public MSearchPaging(MSearchPaging toCopy)
        {
            Offset = toCopy.Offset;
            Size = toCopy.Size;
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
