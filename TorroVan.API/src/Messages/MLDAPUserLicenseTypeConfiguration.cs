using TorroVan.LowLevel;
using TorroVan.Types;
using Newtonsoft.Json;

namespace TorroVan.Messages
{
    /// <summary>
    /// Configuration of the LDAP user license type.
    /// </summary>
    [System.Serializable]
    public class MLDAPUserLicenseTypeConfiguration : IMessage
    {
        #region Constructor
        public MLDAPUserLicenseTypeConfiguration()
        {
            // Do not modify - Start
            // Do not modify - End
            InitializeSpecificFields();
        }

        /// <summary>
        /// Copy constructor will perform a deep copy of the toCopy object.
        /// </summary>
        ///<param name="toCopy">The source object to copy from</param> 
        public MLDAPUserLicenseTypeConfiguration(MLDAPUserLicenseTypeConfiguration toCopy)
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
