using TorroVan.LowLevel;
using TorroVan.Types;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace TorroVan.Messages
{
    /// <summary>
    /// Definition of a thesaurus.
    /// </summary>
    [System.Serializable]
    public class MThesaurusData : IMessage
    {
        [JsonProperty(PropertyName = "concepts")]
        public IList<MThesaurusConcept> Concepts = new List<MThesaurusConcept>();

        #region Constructor
        public MThesaurusData()
        {
            // Do not modify - Start
            // Do not modify - End
            InitializeSpecificFields();
        }

        /// <summary>
        /// Copy constructor will perform a deep copy of the toCopy object.
        /// </summary>
        ///<param name="toCopy">The source object to copy from</param> 
        public MThesaurusData(MThesaurusData toCopy)
        {
            Concepts = toCopy.Concepts != null ? new List<MThesaurusConcept>(toCopy.Concepts) : null;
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
