using TorroVan.LowLevel;
using TorroVan.Types;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace TorroVan.Messages
{
    /// <summary>
    /// Definition of a field of an index model.
    /// </summary>
    [System.Serializable]
    public class MIndexModelFieldInfo : IMessage
    {
        [JsonProperty(PropertyName = "code")]
        public MCode Code;

        [JsonProperty(PropertyName = "labels")]
        public IList<MLocalizedLabel> Labels = new List<MLocalizedLabel>();

        /// <summary>
        /// The field type (text, date, authority list...).
        /// </summary>
        [JsonProperty(PropertyName = "type")]
        public string Type;

        /// <summary>
        /// For an authority list field.
        /// </summary>
        [JsonProperty(PropertyName = "authorityList")]
        public MCode AuthorityList;

        /// <summary>
        /// For a thesaurus field.
        /// </summary>
        [JsonProperty(PropertyName = "thesaurus")]
        public MCode Thesaurus;

        /// <summary>
        /// For an external table list field.
        /// </summary>
        [JsonProperty(PropertyName = "externalTableList")]
        public MCode ExternalTableList;

        [JsonProperty(PropertyName = "triggerUpdateFormDefinition")]
        public bool TriggerUpdateFormDefinition;

        #region Constructor
        public MIndexModelFieldInfo()
        {
            // Do not modify - Start
            // Do not modify - End
            InitializeSpecificFields();
        }

        /// <summary>
        /// Copy constructor will perform a deep copy of the toCopy object.
        /// </summary>
        ///<param name="toCopy">The source object to copy from</param> 
        public MIndexModelFieldInfo(MIndexModelFieldInfo toCopy)
        {
            Code = toCopy.Code != null ? (MCode)System.Activator.CreateInstance(toCopy.Code.GetType(), new object[] { toCopy.Code }) : null;
            Labels = toCopy.Labels != null ? new List<MLocalizedLabel>(toCopy.Labels) : null;
            Type = toCopy.Type;
            AuthorityList = toCopy.AuthorityList != null ? (MCode)System.Activator.CreateInstance(toCopy.AuthorityList.GetType(), new object[] { toCopy.AuthorityList }) : null;
            Thesaurus = toCopy.Thesaurus != null ? (MCode)System.Activator.CreateInstance(toCopy.Thesaurus.GetType(), new object[] { toCopy.Thesaurus }) : null;
            ExternalTableList = toCopy.ExternalTableList != null ? (MCode)System.Activator.CreateInstance(toCopy.ExternalTableList.GetType(), new object[] { toCopy.ExternalTableList }) : null;
            TriggerUpdateFormDefinition = toCopy.TriggerUpdateFormDefinition;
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
