using TorroVan.LowLevel;
using TorroVan.Types;
using Newtonsoft.Json;

namespace TorroVan.Messages
{
    /// <summary>
    /// An authentication method configuration main message.
    /// </summary>
    [System.Serializable]
    public class MAuthenticationMethodConfigurationMain : IMessage
    {
        #region Constructor
        public MAuthenticationMethodConfigurationMain()
        {
            // Do not modify - Start
            // Do not modify - End
            InitializeSpecificFields();
        }

        /// <summary>
        /// Copy constructor will perform a deep copy of the toCopy object.
        /// </summary>
        ///<param name="toCopy">The source object to copy from</param> 
        public MAuthenticationMethodConfigurationMain(MAuthenticationMethodConfigurationMain toCopy)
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
