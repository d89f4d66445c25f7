using TorroVan.LowLevel;
using TorroVan.Types;
using Newtonsoft.Json;

namespace TorroVan.Messages
{
    /// <summary>
    /// A DC object (document, folder...) to create.
    /// </summary>
    [System.Serializable]
    public class MDCObjectCreateData : IMessage
    {
        [JsonProperty(PropertyName = "properties")]
        public MDCObjectBaseProperties Properties;

        [JsonProperty(PropertyName = "indexCard")]
        public MIndexCard IndexCard;

        [JsonProperty(PropertyName = "securityData")]
        public MDCObjectSecurityData SecurityData;

        [JsonProperty(PropertyName = "retentionData")]
        public MDCObjectRetentionData RetentionData;

        /// <summary>
        /// For a shortcut, the object it points to.
        /// </summary>
        [JsonProperty(PropertyName = "shortcutData")]
        public MCode ShortcutData;

        [JsonProperty(PropertyName = "position")]
        public MDCObjectPosition Position;

        /// <summary>
        /// The first version, when the object has content.
        /// </summary>
        [JsonProperty(PropertyName = "binaryContent")]
        public MDCObjectVersionCreateData BinaryContent;

        #region Constructor
        public MDCObjectCreateData()
        {
            // Do not modify - Start
            // Do not modify - End
            InitializeSpecificFields();
        }

        /// <summary>
        /// Copy constructor will perform a deep copy of the toCopy object.
        /// </summary>
        ///<param name="toCopy">The source object to copy from</param> 
        public MDCObjectCreateData(MDCObjectCreateData toCopy)
        {
            Properties = toCopy.Properties != null ? (MDCObjectBaseProperties)System.Activator.CreateInstance(toCopy.Properties.GetType(), new object[] { toCopy.Properties }) : null;
            IndexCard = toCopy.IndexCard != null ? (MIndexCard)System.Activator.CreateInstance(toCopy.IndexCard.GetType(), new object[] { toCopy.IndexCard }) : null;
            SecurityData = toCopy.SecurityData != null ? (MDCObjectSecurityData)System.Activator.CreateInstance(toCopy.SecurityData.GetType(), new object[] { toCopy.SecurityData }) : null;
            RetentionData = toCopy.RetentionData != null ? (MDCObjectRetentionData)System.Activator.CreateInstance(toCopy.RetentionData.GetType(), new object[] { toCopy.RetentionData }) : null;
            ShortcutData = toCopy.ShortcutData != null ? (MCode)System.Activator.CreateInstance(toCopy.ShortcutData.GetType(), new object[] { toCopy.ShortcutData }) : null;
            Position = toCopy.Position != null ? (MDCObjectPosition)System.Activator.CreateInstance(toCopy.Position.GetType(), new object[] { toCopy.Position }) : null;
            BinaryContent = toCopy.BinaryContent != null ? (MDCObjectVersionCreateData)System.Activator.CreateInstance(toCopy.BinaryContent.GetType(), new object[] { toCopy.BinaryContent }) : null;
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
