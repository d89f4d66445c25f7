using TorroVan.LowLevel;
using TorroVan.Types;
using Newtonsoft.Json;

namespace TorroVan.Messages
{
    /// <summary>
    /// An authentication method configuration base message.
    /// </summary>
    [System.Serializable]
    public class MAuthenticationMethodConfigurationBase : IMessage
    {
        #region Constructor
        public MAuthenticationMethodConfigurationBase()
        {
            // Do not modify - Start
            // Do not modify - End
            InitializeSpecificFields();
        }

        /// <summary>
        /// Copy constructor will perform a deep copy of the toCopy object.
        /// </summary>
        ///<param name="toCopy">The source object to copy from</param> 
        public MAuthenticationMethodConfigurationBase(MAuthenticationMethodConfigurationBase toCopy)
        {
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
