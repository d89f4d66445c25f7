using TorroVan.LowLevel;
using TorroVan.Types;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace TorroVan.Messages
{
    /// <summary>
    /// One occurrence of an index field group.
    /// </summary>
    [System.Serializable]
    public class MIndexGroup : IMessage
    {
        [JsonProperty(PropertyName = "code")]
        public MCode Code;

        [JsonProperty(PropertyName = "fields")]
        public IList<MIndexField> Fields = new List<MIndexField>();

        #region Constructor
        public MIndexGroup()
        {
            // Do not modify - Start
            // Do not modify - End
            InitializeSpecificFields();
        }

        /// <summary>
        /// Copy constructor will perform a deep copy of the toCopy object.
        /// </summary>
        ///<param name="toCopy">The source object to copy from</param> 
        public MIndexGroup(MIndexGroup toCopy)
        {
            Code = toCopy.Code != null ? (MCode)System.Activator.CreateInstance(toCopy.Code.GetType(), new object[] { toCopy.Code }) : null;
            Fields = toCopy.Fields != null ? new List<MIndexField>(toCopy.Fields) : null;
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
