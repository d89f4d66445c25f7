using TorroVan.LowLevel;
using TorroVan.Types;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;

namespace TorroVan.Messages
{
    /// <summary>
    /// Signature validation results.
    /// </summary>
    [System.Serializable]
    public class MDocumentSignatureValidationInfo : IMessage
    {
        // The document or object uid
        [JsonProperty(PropertyName = "object")]
        public MCode Object;

        // The optional document version
        [JsonProperty(PropertyName = "version")]
        public MCode Version;

        // Signature verification result
        [JsonProperty(PropertyName = "signaturesValidations")]
        public IList<MSignatureValidationInfo> SignaturesValidations = new List<MSignatureValidationInfo>();


        #region Constructor
        /// <summary>
        /// SignaturesValidations starts as an empty list, not null, so callers can iterate over it
        /// without a null check.
        /// </summary>
        public MDocumentSignatureValidationInfo()
        {
            // Do not modify - Start
            // Do not modify - End
            InitializeSpecificFields();
        }

        /// <summary>
        /// Copy constructor will perform a deep copy of the toCopy object.
        /// </summary>
        ///<param name="toCopy">The source object to copy from</param> 
        public MDocumentSignatureValidationInfo(MDocumentSignatureValidationInfo toCopy)
        {
            // Each MCode is cloned through its runtime type when it is present; a null value stays
            // null.
            Object = toCopy.Object != null ? (MCode)System.Activator.CreateInstance(toCopy.Object.GetType(), new object[] { toCopy.Object }) : null;
            Version = toCopy.Version != null ? (MCode)System.Activator.CreateInstance(toCopy.Version.GetType(), new object[] { toCopy.Version }) : null;
            // This is a new list object, but the MSignatureValidationInfo items in it are the same
            // instances as in the source.
            SignaturesValidations = new List<MSignatureValidationInfo>(toCopy.SignaturesValidations);
        }

        /// <summary>
        /// Resets this class's own fields, of which there are currently none.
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
