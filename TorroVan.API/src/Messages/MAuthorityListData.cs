using TorroVan.LowLevel;
using TorroVan.Types;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace TorroVan.Messages
{
    /// <summary>
    /// Definition of an authority list.
    /// </summary>
    [System.Serializable]
    public class MAuthorityListData : IMessage
    {
        [JsonProperty(PropertyName = "entries")]
        public IList<MAuthorityListEntryData> Entries = new List<MAuthorityListEntryData>();

        #region Constructor
        public MAuthorityListData()
        {
            // Do not modify - Start
            // Do not modify - End
            InitializeSpecificFields();
        }

        /// <summary>
        /// Copy constructor will perform a deep copy of the toCopy object.
        /// </summary>
        ///<param name="toCopy">The source object to copy from</param> 
        public MAuthorityListData(MAuthorityListData toCopy)
        {
            Entries = toCopy.Entries != null ? new List<MAuthorityListEntryData>(toCopy.Entries) : null;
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
