using TorroVan.LowLevel;
using TorroVan.Types;
using Newtonsoft.Json;

namespace TorroVan.Messages
{
    /// <summary>
    /// A DC object type definition with its code.
    /// </summary>
    [System.Serializable]
    public class MDCObjectTypeCreateData : MDCObjectTypeData
    {
        [JsonProperty(PropertyName = "code")]
        public MCode Code;

        #region Constructor
        public MDCObjectTypeCreateData()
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
        public MDCObjectTypeCreateData(MDCObjectTypeCreateData toCopy)
            : base(toCopy)
        {
            Code = toCopy.Code != null ? (MCode)System.Activator.CreateInstance(toCopy.Code.GetType(), new object[] { toCopy.Code }) : null;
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
