using TorroVan.LowLevel;
using TorroVan.Types;
using Newtonsoft.Json;

namespace TorroVan.Messages
{
    /// <summary>
    /// A new version of a DC object, with its content.
    /// </summary>
    [System.Serializable]
    public class MDCObjectVersionCreateData : MDCObjectVersionData
    {
        [JsonProperty(PropertyName = "generateBarcode")]
        public bool GenerateBarcode;

        [JsonProperty(PropertyName = "data")]
        public MBinaryContentCreateData Data;

        [JsonProperty(PropertyName = "parentVersion")]
        public MCode ParentVersion;

        #region Constructor
        public MDCObjectVersionCreateData()
            : base()
        {
            // Do not modify - Start
            // Do not modify - End
            InitializeSpecificFields();
        }

        /// <summary>
        /// Copy constructor will perform a deep copy of the toCopy object.
        /// </summary>
        ///<param name="toCopy">The source object to copy from</param> 
        public MDCObjectVersionCreateData(MDCObjectVersionCreateData toCopy)
            : base(toCopy)
        {
            GenerateBarcode = toCopy.GenerateBarcode;
            Data = toCopy.Data != null ? (MBinaryContentCreateData)System.Activator.CreateInstance(toCopy.Data.GetType(), new object[] { toCopy.Data }) : null;
            ParentVersion = toCopy.ParentVersion != null ? (MCode)System.Activator.CreateInstance(toCopy.ParentVersion.GetType(), new object[] { toCopy.ParentVersion }) : null;
        }

        public override void Initialize()
        {
            base.Initialize();
            InitializeSpecificFields();
        }

        private void InitializeSpecificFields()
        {
        }
        #endregion
    }
}
