using TorroVan.LowLevel;
using TorroVan.Types;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace TorroVan.Messages
{
    /// <summary>
    /// Request body for creating a document processing job: the job code, the script variables as
    /// raw JSON, and binary content.
    /// </summary>
    [System.Serializable]
    public class MDocumentProcessingCreateData : IMessage
    {
        [JsonProperty(PropertyName = "job")]
        public MCode Job;

        /// <summary>
        /// JRaw keeps the variables as unparsed JSON text, so they are written to the request
        /// exactly as supplied.
        /// </summary>
        [JsonProperty(PropertyName = "variables")]
        public JRaw Variables;

        [JsonProperty(PropertyName = "binary")]
        public BinaryData Binary = new BinaryData();


        #region Constructor
        public MDocumentProcessingCreateData()
        {
            // Do not modify - Start
            // Do not modify - End
            InitializeSpecificFields();
        }

        /// <summary>
        /// Copy constructor will perform a deep copy of the toCopy object.
        /// </summary>
        ///<param name="toCopy">The source object to copy from</param> 
        public MDocumentProcessingCreateData(MDocumentProcessingCreateData toCopy)
        {
            // Cloning through the runtime type keeps any MCode subclass; it relies on that type
            // having a constructor that takes an instance of itself.
            Job = toCopy.Job != null ? (MCode)System.Activator.CreateInstance(toCopy.Job.GetType(), new object[] { toCopy.Job }) : null;
            // The JRaw reference is shared with the source, not re-parsed.
            Variables = toCopy.Variables;
            // The BinaryData reference is shared with the source.
            Binary = toCopy.Binary;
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
