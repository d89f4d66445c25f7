using TorroVan.JsonAttributes;
using TorroVan.LowLevel;
using TorroVan.Types;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace TorroVan.Messages
{
    /// <summary>
    /// An extension configuration.
    /// </summary>
    [System.Serializable]
    [JsonConverter(typeof(JsonSubtypes), "sdstype")]
    public abstract class MExtensionConfiguration : IMessage
    {
        // The extension code.
        [JsonProperty(PropertyName = "code")]
        public MCode Code;

        /// <summary>
        /// The JsonSubtypes discriminator. It is derived from the concrete class name, so a renamed
        /// subclass no longer matches existing JSON.
        /// </summary>
        [JsonProperty(PropertyName = "sdstype")]
        public string SdsType { get { return GetType().Name; } }


        #region Constructor
        /// <summary>
        /// Abstract; the sdstype value determines which subclass is instantiated.
        /// </summary>
        public MExtensionConfiguration()
        {
            // Do not modify - Start
            // Do not modify - End
            InitializeSpecificFields();
        }

        /// <summary>
        /// Copy constructor will perform a deep copy of the toCopy object.
        /// </summary>
        ///<param name="toCopy">The source object to copy from</param> 
        public MExtensionConfiguration(MExtensionConfiguration toCopy)
        {
            // The Code is cloned through its runtime type when present; a null value stays null.
            Code = toCopy.Code != null ? (MCode)System.Activator.CreateInstance(toCopy.Code.GetType(), new object[] { toCopy.Code }) : null;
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
