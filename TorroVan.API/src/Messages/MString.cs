using TorroVan.LowLevel;
using TorroVan.Types;
using Newtonsoft.Json;

namespace TorroVan.Messages
{
    /// <summary>
    /// A single string value.
    /// </summary>
    [System.Serializable]
    public class MString : MAtomicValue
    {
        [JsonProperty(PropertyName = "value")]
        public string Value;

        #region Constructor
        public MString()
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
        public MString(MString toCopy)
            : base(toCopy)
        {
            Value = toCopy.Value;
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
