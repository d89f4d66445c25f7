using TorroVan.LowLevel;
using TorroVan.Types;
using Newtonsoft.Json;

namespace TorroVan.Messages
{
    /// <summary>
    /// Retention of a DC object.
    /// </summary>
    [System.Serializable]
    public class MDCObjectRetentionData : IMessage
    {
        [JsonProperty(PropertyName = "retentionDefinition")]
        public MCode RetentionDefinition;

        /// <summary>
        /// True while the retention is held.
        /// </summary>
        [JsonProperty(PropertyName = "held")]
        public bool Held;

        #region Constructor
        public MDCObjectRetentionData()
        {
            // Do not modify - Start
            // Do not modify - End
            InitializeSpecificFields();
        }

        /// <summary>
        /// Copy constructor will perform a deep copy of the toCopy object.
        /// </summary>
        ///<param name="toCopy">The source object to copy from</param> 
        public MDCObjectRetentionData(MDCObjectRetentionData toCopy)
        {
            RetentionDefinition = toCopy.RetentionDefinition != null ? (MCode)System.Activator.CreateInstance(toCopy.RetentionDefinition.GetType(), new object[] { toCopy.RetentionDefinition }) : null;
            Held = toCopy.Held;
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
