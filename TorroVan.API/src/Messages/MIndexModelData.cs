using TorroVan.LowLevel;
using TorroVan.Types;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace TorroVan.Messages
{
    /// <summary>
    /// Definition of an index model.
    /// </summary>
    [System.Serializable]
    public class MIndexModelData : IMessage
    {
        [JsonProperty(PropertyName = "groups")]
        public IList<MIndexModelFieldGroupInfo> Groups = new List<MIndexModelFieldGroupInfo>();

        #region Constructor
        public MIndexModelData()
        {
            // Do not modify - Start
            // Do not modify - End
            InitializeSpecificFields();
        }

        /// <summary>
        /// Copy constructor will perform a deep copy of the toCopy object.
        /// </summary>
        ///<param name="toCopy">The source object to copy from</param> 
        public MIndexModelData(MIndexModelData toCopy)
        {
            Groups = toCopy.Groups != null ? new List<MIndexModelFieldGroupInfo>(toCopy.Groups) : null;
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
