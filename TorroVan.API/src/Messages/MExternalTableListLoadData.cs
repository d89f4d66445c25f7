using TorroVan.LowLevel;
using TorroVan.Types;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace TorroVan.Messages
{
    /// <summary>
    /// Search by entry code and/or list filter.
    /// </summary>
    [System.Serializable]
    public class MExternalTableListLoadData : IMessage
    {
        // Code of the list instance.
        [JsonProperty(PropertyName = "instance")]
        public MCode Instance;

        // Code of the entry.
        [JsonProperty(PropertyName = "entry")]
        public MCode Entry;

        // Filter rule to filtered data from external table.
        [JsonProperty(PropertyName = "filters")]
        public MExternalTableListFilterList Filters;


        #region Constructor
        /// <summary>
        /// Entry and Filters are both optional, so a search can use an entry code, a filter, or
        /// both.
        /// </summary>
        public MExternalTableListLoadData()
        {
            // Do not modify - Start
            // Do not modify - End
            InitializeSpecificFields();
        }

        /// <summary>
        /// Copy constructor will perform a deep copy of the toCopy object.
        /// </summary>
        ///<param name="toCopy">The source object to copy from</param> 
        public MExternalTableListLoadData(MExternalTableListLoadData toCopy)
        {
            // Each reference is cloned only when it is not null.
            Instance = toCopy.Instance != null ? (MCode)System.Activator.CreateInstance(toCopy.Instance.GetType(), new object[] { toCopy.Instance }) : null;
            Entry = toCopy.Entry != null ? (MCode)System.Activator.CreateInstance(toCopy.Entry.GetType(), new object[] { toCopy.Entry }) : null;
            // Cloning Filters runs its copy constructor, which creates new lists that hold the
            // same filter objects.
            Filters = toCopy.Filters != null ? (MExternalTableListFilterList)System.Activator.CreateInstance(toCopy.Filters.GetType(), new object[] { toCopy.Filters }) : null;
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
