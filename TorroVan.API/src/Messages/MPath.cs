using TorroVan.LowLevel;
using TorroVan.Types;
using Newtonsoft.Json;

namespace TorroVan.Messages
{
    /// <summary>
    /// A path (server-side folder or file path).
    /// </summary>
    [System.Serializable]
    public class MPath : MAtomicValue
    {
        [JsonProperty(PropertyName = "value")]
        public string Value;

        #region Constructor
        public MPath()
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
        public MPath(MPath toCopy)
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
