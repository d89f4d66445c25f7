using TorroVan.JsonAttributes;
using TorroVan.LowLevel;
using Newtonsoft.Json;

namespace TorroVan.Messages
{
    /// <summary>
    /// Configuration of an extension engine.
    /// </summary>
    [System.Serializable]
    [JsonConverter(typeof(JsonSubtypes), "sdstype")]
    public abstract class MEngineConfiguration : IMessage
    {
        /// <summary>
        /// The value is computed from the runtime class name and is used as the JsonSubtypes
        /// discriminator. Renaming a subclass changes the wire value and breaks deserialization.
        /// </summary>
        [JsonProperty(PropertyName = "sdstype")]
        public string SdsType { get { return GetType().Name; } }


        #region Constructor
        /// <summary>
        /// The class is abstract; only a concrete subclass named by sdstype can be deserialized.
        /// </summary>
        public MEngineConfiguration()
        {
            // Do not modify - Start
            // Do not modify - End
            InitializeSpecificFields();
        }

        /// <summary>
        /// Copy constructor will perform a deep copy of the toCopy object.
        /// </summary>
        ///<param name="toCopy">The source object to copy from</param> 
        public MEngineConfiguration(MEngineConfiguration toCopy)
        {
        }

        /// <summary>
        /// Subclasses override this method to reset their own fields.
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
