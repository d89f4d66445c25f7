using TorroVan.LowLevel;
using TorroVan.Types;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace TorroVan.Messages
{
    /// <summary>
    /// Definition of a DC object type.
    /// </summary>
    [System.Serializable]
    public class MDCObjectTypeData : IMessage
    {
        [JsonProperty(PropertyName = "labels")]
        public IList<MLocalizedLabel> Labels = new List<MLocalizedLabel>();

        [JsonProperty(PropertyName = "indexModel")]
        public MCode IndexModel;

        /// <summary>
        /// True for the types of the top of the hierarchy.
        /// </summary>
        [JsonProperty(PropertyName = "isRoot")]
        public bool IsRoot;

        [JsonProperty(PropertyName = "childObjectTypes")]
        public IList<MCode> ChildObjectTypes = new List<MCode>();

        /// <summary>
        /// Null for a type without content.
        /// </summary>
        [JsonProperty(PropertyName = "versionOptions")]
        public MDCObjectTypeVersionOptions VersionOptions;

        [JsonProperty(PropertyName = "simulateDocumentWithSinglePageFiles")]
        public bool SimulateDocumentWithSinglePageFiles;

        #region Constructor
        public MDCObjectTypeData()
        {
            // Do not modify - Start
            // Do not modify - End
            InitializeSpecificFields();
        }

        /// <summary>
        /// Copy constructor will perform a deep copy of the toCopy object.
        /// </summary>
        ///<param name="toCopy">The source object to copy from</param> 
        public MDCObjectTypeData(MDCObjectTypeData toCopy)
        {
            Labels = toCopy.Labels != null ? new List<MLocalizedLabel>(toCopy.Labels) : null;
            IndexModel = toCopy.IndexModel != null ? (MCode)System.Activator.CreateInstance(toCopy.IndexModel.GetType(), new object[] { toCopy.IndexModel }) : null;
            IsRoot = toCopy.IsRoot;
            ChildObjectTypes = toCopy.ChildObjectTypes != null ? new List<MCode>(toCopy.ChildObjectTypes) : null;
            VersionOptions = toCopy.VersionOptions != null ? (MDCObjectTypeVersionOptions)System.Activator.CreateInstance(toCopy.VersionOptions.GetType(), new object[] { toCopy.VersionOptions }) : null;
            SimulateDocumentWithSinglePageFiles = toCopy.SimulateDocumentWithSinglePageFiles;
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
