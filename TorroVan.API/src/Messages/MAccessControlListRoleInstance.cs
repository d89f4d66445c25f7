using TorroVan.LowLevel;
using TorroVan.Types;
using Newtonsoft.Json;

namespace TorroVan.Messages
{
    /// <summary>
    /// One role of an access control list given to a group or to a user.
    /// </summary>
    [System.Serializable]
    public class MAccessControlListRoleInstance : IMessage
    {
        [JsonProperty(PropertyName = "role")]
        public MCode Role;

        /// <summary>
        /// Set for a role given to a group, null otherwise.
        /// </summary>
        [JsonProperty(PropertyName = "group")]
        public MCode Group;

        /// <summary>
        /// Set for a role given to a user, null otherwise.
        /// </summary>
        [JsonProperty(PropertyName = "user")]
        public MCode User;

        #region Constructor
        public MAccessControlListRoleInstance()
        {
            // Do not modify - Start
            // Do not modify - End
            InitializeSpecificFields();
        }

        /// <summary>
        /// Copy constructor will perform a deep copy of the toCopy object.
        /// </summary>
        ///<param name="toCopy">The source object to copy from</param> 
        public MAccessControlListRoleInstance(MAccessControlListRoleInstance toCopy)
        {
            Role = toCopy.Role != null ? (MCode)System.Activator.CreateInstance(toCopy.Role.GetType(), new object[] { toCopy.Role }) : null;
            Group = toCopy.Group != null ? (MCode)System.Activator.CreateInstance(toCopy.Group.GetType(), new object[] { toCopy.Group }) : null;
            User = toCopy.User != null ? (MCode)System.Activator.CreateInstance(toCopy.User.GetType(), new object[] { toCopy.User }) : null;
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
