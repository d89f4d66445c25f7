using TorroVan.LowLevel;
using TorroVan.Types;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace TorroVan.Messages
{
    /// <summary>
    /// Definition of a field group of an index model.
    /// </summary>
    [System.Serializable]
    public class MIndexModelFieldGroupInfo : IMessage
    {
        [JsonProperty(PropertyName = "fields")]
        public IList<MIndexModelFieldInfo> Fields = new List<MIndexModelFieldInfo>();

        #region Constructor
        public MIndexModelFieldGroupInfo()
        {
            // Do not modify - Start
            // Do not modify - End
            InitializeSpecificFields();
        }

        /// <summary>
        /// Copy constructor will perform a deep copy of the toCopy object.
        /// </summary>
        ///<param name="toCopy">The source object to copy from</param> 
        public MIndexModelFieldGroupInfo(MIndexModelFieldGroupInfo toCopy)
        {
            Fields = toCopy.Fields != null ? new List<MIndexModelFieldInfo>(toCopy.Fields) : null;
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
