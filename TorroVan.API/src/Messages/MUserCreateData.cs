using TorroVan.LowLevel;
using TorroVan.Types;
using Newtonsoft.Json;

namespace TorroVan.Messages
{
    /// <summary>
    /// Definition of a new user.
    /// </summary>
    [System.Serializable]
    public class MUserCreateData : IMessage
    {
        public static readonly string LICENSETYPE_READONLY = "READONLY";

        /// <summary>
        /// One of the LICENSETYPE_ values.
        /// </summary>
        [JsonProperty(PropertyName = "licenseType")]
        public string LicenseType;

        #region Constructor
        public MUserCreateData()
        {
            // Do not modify - Start
            // Do not modify - End
            InitializeSpecificFields();
        }

        /// <summary>
        /// Copy constructor will perform a deep copy of the toCopy object.
        /// </summary>
        ///<param name="toCopy">The source object to copy from</param> 
        public MUserCreateData(MUserCreateData toCopy)
        {
            LicenseType = toCopy.LicenseType;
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
