using TorroVan.LowLevel;
using TorroVan.Types;
using Newtonsoft.Json;
using System;

namespace TorroVan.Messages
{
    /// <summary>
    /// A single date.
    /// </summary>
    [System.Serializable]
    public class MDate : MAtomicValue
    {
        [JsonProperty(PropertyName = "value")]
        public DateTime Value;

        #region Constructor
        public MDate()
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
        public MDate(MDate toCopy)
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
