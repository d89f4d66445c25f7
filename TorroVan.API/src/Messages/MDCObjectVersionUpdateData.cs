using TorroVan.LowLevel;
using TorroVan.Types;
using Newtonsoft.Json;

namespace TorroVan.Messages
{
    /// <summary>
    /// New content and flags for an existing version.
    /// </summary>
    [System.Serializable]
    public class MDCObjectVersionUpdateData : IMessage
    {
        [JsonProperty(PropertyName = "generateBarcode")]
        public bool GenerateBarcode;

        [JsonProperty(PropertyName = "workInProgress")]
        public bool WorkInProgress;

        [JsonProperty(PropertyName = "data")]
        public MBinaryContentCreateData Data;

        #region Constructor
        public MDCObjectVersionUpdateData()
        {
            // Do not modify - Start
            // Do not modify - End
            InitializeSpecificFields();
        }

        /// <summary>
        /// Copy constructor will perform a deep copy of the toCopy object.
        /// </summary>
        ///<param name="toCopy">The source object to copy from</param> 
        public MDCObjectVersionUpdateData(MDCObjectVersionUpdateData toCopy)
        {
            GenerateBarcode = toCopy.GenerateBarcode;
            WorkInProgress = toCopy.WorkInProgress;
            Data = toCopy.Data != null ? (MBinaryContentCreateData)System.Activator.CreateInstance(toCopy.Data.GetType(), new object[] { toCopy.Data }) : null;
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
