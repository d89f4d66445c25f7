using TorroVan.LowLevel;
using TorroVan.Types;
using Newtonsoft.Json;

namespace TorroVan.Messages
{
    /// <summary>
    /// Where a new DC object is placed in the hierarchy.
    /// </summary>
    [System.Serializable]
    public class MDCObjectPosition : IMessage
    {
        public static readonly string POSITION_LAST_CHILD_OF = "LAST_CHILD_OF";

        /// <summary>
        /// The object the new one is placed against.
        /// </summary>
        [JsonProperty(PropertyName = "reference")]
        public MCode Reference;

        /// <summary>
        /// One of the POSITION_ values.
        /// </summary>
        [JsonProperty(PropertyName = "position")]
        public string Position;

        #region Constructor
        public MDCObjectPosition()
        {
            // Do not modify - Start
            // Do not modify - End
            InitializeSpecificFields();
        }

        /// <summary>
        /// Copy constructor will perform a deep copy of the toCopy object.
        /// </summary>
        ///<param name="toCopy">The source object to copy from</param> 
        public MDCObjectPosition(MDCObjectPosition toCopy)
        {
            Reference = toCopy.Reference != null ? (MCode)System.Activator.CreateInstance(toCopy.Reference.GetType(), new object[] { toCopy.Reference }) : null;
            Position = toCopy.Position;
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
