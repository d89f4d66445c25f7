using TorroVan.LowLevel;
using TorroVan.Types;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace TorroVan.Messages
{
    /// <summary>
    /// Definition of a database.
    /// </summary>
    [System.Serializable]
    public class MDatabaseData : IMessage
    {
        /// <summary>
        /// The languages of the database; the first one is the default.
        /// </summary>
        [JsonProperty(PropertyName = "languages")]
        public IList<MDatabaseLanguage> Languages = new List<MDatabaseLanguage>();

        #region Constructor
        public MDatabaseData()
        {
            // Do not modify - Start
            // Do not modify - End
            InitializeSpecificFields();
        }

        /// <summary>
        /// Copy constructor will perform a deep copy of the toCopy object.
        /// </summary>
        ///<param name="toCopy">The source object to copy from</param> 
        public MDatabaseData(MDatabaseData toCopy)
        {
            Languages = toCopy.Languages != null ? new List<MDatabaseLanguage>(toCopy.Languages) : null;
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
