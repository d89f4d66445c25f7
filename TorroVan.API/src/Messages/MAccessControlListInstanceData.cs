using TorroVan.LowLevel;
using TorroVan.Types;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace TorroVan.Messages
{
    /// <summary>
    /// An access control list instance: a list and who holds each of its roles.
    /// </summary>
    [System.Serializable]
    public class MAccessControlListInstanceData : IMessage
    {
        /// <summary>
        /// The access control list the instance is made from.
        /// </summary>
        [JsonProperty(PropertyName = "acl")]
        public MCode Acl;

        [JsonProperty(PropertyName = "roles")]
        public IList<MAccessControlListRoleInstance> Roles = new List<MAccessControlListRoleInstance>();

        #region Constructor
        public MAccessControlListInstanceData()
        {
            // Do not modify - Start
            // Do not modify - End
            InitializeSpecificFields();
        }

        /// <summary>
        /// Copy constructor will perform a deep copy of the toCopy object.
        /// </summary>
        ///<param name="toCopy">The source object to copy from</param> 
        public MAccessControlListInstanceData(MAccessControlListInstanceData toCopy)
        {
            Acl = toCopy.Acl != null ? (MCode)System.Activator.CreateInstance(toCopy.Acl.GetType(), new object[] { toCopy.Acl }) : null;
            Roles = toCopy.Roles != null ? new List<MAccessControlListRoleInstance>(toCopy.Roles) : null;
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
