using TorroVan.LowLevel;
using TorroVan.Types;
using Newtonsoft.Json;

namespace TorroVan.Messages
{
    /// <summary>
    /// A single integer value, such as a count.
    /// </summary>
    [System.Serializable]
    public class MInteger : MAtomicValue
    {
        [JsonProperty(PropertyName = "value")]
        public int Value;

        #region Constructor
        public MInteger()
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
        public MInteger(MInteger toCopy)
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
