using TorroVan.LowLevel;
using TorroVan.Types;
using Newtonsoft.Json;

namespace TorroVan.Messages
{
    /// <summary>
    /// Sort order of search results on one field.
    /// </summary>
    [System.Serializable]
    public class MDCObjectSortOption : IMessage
    {
        public static readonly string MODE_DESCENDING = "DESC";

        [JsonProperty(PropertyName = "field")]
        public MCode Field;

        /// <summary>
        /// One of the MODE_ values.
        /// </summary>
        [JsonProperty(PropertyName = "mode")]
        public string Mode;

        [JsonProperty(PropertyName = "groupBy")]
        public bool GroupBy;

        #region Constructor
        public MDCObjectSortOption()
        {
            // Do not modify - Start
            // Do not modify - End
            InitializeSpecificFields();
        }

        /// <summary>
        /// Copy constructor will perform a deep copy of the toCopy object.
        /// </summary>
        ///<param name="toCopy">The source object to copy from</param> 
        public MDCObjectSortOption(MDCObjectSortOption toCopy)
        {
            Field = toCopy.Field != null ? (MCode)System.Activator.CreateInstance(toCopy.Field.GetType(), new object[] { toCopy.Field }) : null;
            Mode = toCopy.Mode;
            GroupBy = toCopy.GroupBy;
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
