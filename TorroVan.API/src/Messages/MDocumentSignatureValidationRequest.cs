using TorroVan.LowLevel;
using TorroVan.Types;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace TorroVan.Messages
{
    /// <summary>
    /// Arguments for signature validation.
    /// </summary>
    [System.Serializable]
    public class MDocumentSignatureValidationRequest : IMessage
    {
        // The document or object uid
        [JsonProperty(PropertyName = "object")]
        public MCode Object;

        // The optional document version uid
        [JsonProperty(PropertyName = "version")]
        public MCode Version;


        #region Constructor
        /// <summary>
        /// Uses the same object and version shape as the synchronization request, but it is a
        /// separate type for its own endpoint.
        /// </summary>
        public MDocumentSignatureValidationRequest()
        {
            // Do not modify - Start
            // Do not modify - End
            InitializeSpecificFields();
        }

        /// <summary>
        /// Copy constructor will perform a deep copy of the toCopy object.
        /// </summary>
        ///<param name="toCopy">The source object to copy from</param> 
        public MDocumentSignatureValidationRequest(MDocumentSignatureValidationRequest toCopy)
        {
            // The reflection-based clone relies on the MCode subtype having a constructor that
            // takes one argument of its own type.
            Object = toCopy.Object != null ? (MCode)System.Activator.CreateInstance(toCopy.Object.GetType(), new object[] { toCopy.Object }) : null;
            // A null Version is preserved as null in the copy.
            Version = toCopy.Version != null ? (MCode)System.Activator.CreateInstance(toCopy.Version.GetType(), new object[] { toCopy.Version }) : null;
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
