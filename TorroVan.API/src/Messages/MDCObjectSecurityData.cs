using TorroVan.LowLevel;
using TorroVan.Types;
using Newtonsoft.Json;

namespace TorroVan.Messages
{
    /// <summary>
    /// Security of a DC object: a predefined ACL instance or one of its own.
    /// </summary>
    [System.Serializable]
    public class MDCObjectSecurityData : IMessage
    {
        /// <summary>
        /// A predefined access control list instance.
        /// </summary>
        [JsonProperty(PropertyName = "aclInstance")]
        public MCode AclInstance;

        /// <summary>
        /// An instance defined for this object only.
        /// </summary>
        [JsonProperty(PropertyName = "aclInstanceData")]
        public MAccessControlListInstanceData AclInstanceData;

        #region Constructor
        public MDCObjectSecurityData()
        {
            // Do not modify - Start
            // Do not modify - End
            InitializeSpecificFields();
        }

        /// <summary>
        /// Copy constructor will perform a deep copy of the toCopy object.
        /// </summary>
        ///<param name="toCopy">The source object to copy from</param> 
        public MDCObjectSecurityData(MDCObjectSecurityData toCopy)
        {
            AclInstance = toCopy.AclInstance != null ? (MCode)System.Activator.CreateInstance(toCopy.AclInstance.GetType(), new object[] { toCopy.AclInstance }) : null;
            AclInstanceData = toCopy.AclInstanceData != null ? (MAccessControlListInstanceData)System.Activator.CreateInstance(toCopy.AclInstanceData.GetType(), new object[] { toCopy.AclInstanceData }) : null;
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
