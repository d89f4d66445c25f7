using TorroVan.LowLevel;
using TorroVan.Types;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace TorroVan.Messages
{
    /// <summary>
    /// Arguments for signature synchronization.
    /// </summary>
    [System.Serializable]
    public class MDocumentSignatureSynchronizationRequest : IMessage
    {
        // The document or object uid
        [JsonProperty(PropertyName = "object")]
        public MCode Object;

        // The optional document version
        [JsonProperty(PropertyName = "version")]
        public MCode Version;


        #region Constructor
        /// <summary>
        /// Object is required to identify the document; Version may stay null.
        /// </summary>
        public MDocumentSignatureSynchronizationRequest()
        {
            // Do not modify - Start
            // Do not modify - End
            InitializeSpecificFields();
        }

        /// <summary>
        /// Copy constructor will perform a deep copy of the toCopy object.
        /// </summary>
        ///<param name="toCopy">The source object to copy from</param> 
        public MDocumentSignatureSynchronizationRequest(MDocumentSignatureSynchronizationRequest toCopy)
        {
            // The runtime type's constructor is called with the source instance, so the MCode
            // subclass must provide a copy constructor.
            Object = toCopy.Object != null ? (MCode)System.Activator.CreateInstance(toCopy.Object.GetType(), new object[] { toCopy.Object }) : null;
            // A null Version stays null, so the copy remains a request for no specific version.
            Version = toCopy.Version != null ? (MCode)System.Activator.CreateInstance(toCopy.Version.GetType(), new object[] { toCopy.Version }) : null;
        }

        /// <summary>
        /// No fields are reset because there is nothing specific to this class to initialize.
        /// </summary>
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
