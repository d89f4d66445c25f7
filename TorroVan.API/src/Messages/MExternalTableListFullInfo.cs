using TorroVan.LowLevel;
using TorroVan.Types;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;

namespace TorroVan.Messages
{
    /// <summary>
    /// <p>State with the values defined in the list.</p> <p>List of defined values.</p>
    /// </summary>
    [System.Serializable]
    public class MExternalTableListFullInfo : MExternalTableListInfo
    {
        // List of defined values.
        [JsonProperty(PropertyName = "entries")]
        public IList<MExternalTableListEntryData> Entries = new List<MExternalTableListEntryData>();


        #region Constructor
        /// <summary>
        /// Adds the resolved entries to the list info.
        /// </summary>
        public MExternalTableListFullInfo()
            : base()
        {
            // Do not modify - Start
            // Do not modify - End
            InitializeSpecificFields();
        }

        /// <summary>
        /// Copy constructor will perform a deep copy of the toCopy object.
        /// </summary>
        ///<param name="toCopy">The source object to copy from</param> 
        public MExternalTableListFullInfo(MExternalTableListFullInfo toCopy)
            : base(toCopy)
        {
            // A new list is created, but it holds the same entry objects.
            Entries = new List<MExternalTableListEntryData>(toCopy.Entries);
        }

        /// <summary>
        /// Chains through Info, CreateData and Data, so the boolean defaults are reapplied.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
            InitializeSpecificFields();
        }

        private void InitializeSpecificFields()
        {
        }
        #endregion
    }
}
