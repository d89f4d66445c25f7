using TorroVan.JsonAttributes;
using TorroVan.LowLevel;
using TorroVan.Types;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.Linq;

namespace TorroVan.Messages
{
    /// <summary>
    /// Reference to event log entry.
    /// </summary>
    [System.Serializable]
    [JsonConverter(typeof(JsonSubtypes), "sdstype")]
    public abstract class MEventLogReference : IMessage
    {
        // Unique identifier.
        [JsonProperty(PropertyName = "id")]
        public MCode Id;

        /// <summary>
        /// Starts empty; holds the localized labels of the referenced entry.
        /// </summary>
        [JsonProperty(PropertyName = "labels")]
        public IList<MLocalizedString> Labels = new List<MLocalizedString>();

        /// <summary>
        /// This discriminator is what lets JsonSubtypes choose between the DCObject and Task
        /// subclasses, so it always equals the concrete class name.
        /// </summary>
        [JsonProperty(PropertyName = "sdstype")]
        public string SdsType { get { return GetType().Name; } }


        #region Constructor
        /// <summary>
        /// Abstract; instances are created as one of the concrete reference subclasses.
        /// </summary>
        public MEventLogReference()
        {
            // Do not modify - Start
            // Do not modify - End
            InitializeSpecificFields();
        }

        /// <summary>
        /// Copy constructor will perform a deep copy of the toCopy object.
        /// </summary>
        ///<param name="toCopy">The source object to copy from</param> 
        public MEventLogReference(MEventLogReference toCopy)
        {
            // The Id is cloned through its runtime type when present.
            Id = toCopy.Id != null ? (MCode)System.Activator.CreateInstance(toCopy.Id.GetType(), new object[] { toCopy.Id }) : null;
            // A new list is created, holding copies of the MLocalizedString instances.
            Labels = toCopy.Labels != null ? toCopy.Labels.Select(l => l != null ? (MLocalizedString)System.Activator.CreateInstance(l.GetType(), new object[] { l }) : null).ToList() : null;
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
