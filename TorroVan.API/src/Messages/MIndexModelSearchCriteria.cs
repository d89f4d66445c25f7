using TorroVan.LowLevel;
using TorroVan.Types;
using Newtonsoft.Json;

namespace TorroVan.Messages
{
    /// <summary>
    /// Search criteria for index models.
    /// </summary>
    [System.Serializable]
    public class MIndexModelSearchCriteria : MSearchCriteria
    {
        /// <summary>
        /// Models whose defining field is this one.
        /// </summary>
        [JsonProperty(PropertyName = "definingField")]
        public MCode DefiningField;

        #region Constructor
        public MIndexModelSearchCriteria()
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
        public MIndexModelSearchCriteria(MIndexModelSearchCriteria toCopy)
            : base(toCopy)
        {
            DefiningField = toCopy.DefiningField != null ? (MCode)System.Activator.CreateInstance(toCopy.DefiningField.GetType(), new object[] { toCopy.DefiningField }) : null;
        }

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
