using TorroVan.LowLevel;
using TorroVan.Types;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace TorroVan.Messages
{
    /// <summary>
    /// Type and labels of a DC object.
    /// </summary>
    [System.Serializable]
    public class MDCObjectBaseProperties : IMessage
    {
        [JsonProperty(PropertyName = "objectType")]
        public MCode ObjectType;

        [JsonProperty(PropertyName = "labels")]
        public IList<MLocalizedDescription> Labels = new List<MLocalizedDescription>();

        #region Constructor
        public MDCObjectBaseProperties()
        {
            // Do not modify - Start
            // Do not modify - End
            InitializeSpecificFields();
        }

        /// <summary>
        /// Copy constructor will perform a deep copy of the toCopy object.
        /// </summary>
        ///<param name="toCopy">The source object to copy from</param> 
        public MDCObjectBaseProperties(MDCObjectBaseProperties toCopy)
        {
            ObjectType = toCopy.ObjectType != null ? (MCode)System.Activator.CreateInstance(toCopy.ObjectType.GetType(), new object[] { toCopy.ObjectType }) : null;
            Labels = toCopy.Labels != null ? new List<MLocalizedDescription>(toCopy.Labels) : null;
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
