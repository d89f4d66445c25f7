using TorroVan.LowLevel;
using TorroVan.Types;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace TorroVan.Messages
{
    /// <summary>
    /// Create definition of a list of values based on the data from external source or relational database of instance.
    /// </summary>
    [System.Serializable]
    public class MExternalTableListCreateData : MExternalTableListData
    {
        // Unique identifier of a list. It is recommended to start with the character 'x' for extended lists and the character '_' for library lists. The identifier must match the regular expression '[a-zA-Z_][a-zA-Z0-9_]*'.
        [JsonProperty(PropertyName = "code")]
        public MCode Code;


        #region Constructor
        /// <summary>
        /// Adds the list code to the shared definition; on the wire, code appears alongside the
        /// base fields.
        /// </summary>
        public MExternalTableListCreateData()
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
        public MExternalTableListCreateData(MExternalTableListCreateData toCopy)
            : base(toCopy)
        {
            // The Code is cloned through its runtime type when present.
            Code = toCopy.Code != null ? (MCode)System.Activator.CreateInstance(toCopy.Code.GetType(), new object[] { toCopy.Code }) : null;
        }

        /// <summary>
        /// Base defaults are applied first, which sets UseCurrentDatabase and UseAscendingOrder to
        /// true.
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
