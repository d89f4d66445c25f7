using TorroVan.LowLevel;
using TorroVan.Types;
using Newtonsoft.Json;

namespace TorroVan.Messages
{
    /// <summary>
    /// Definition of a new delegation definition.
    /// </summary>
    [System.Serializable]
    public class MDelegationDefinitionCreateData : MDelegationDefinitionData
    {
        #region Constructor
        public MDelegationDefinitionCreateData()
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
        public MDelegationDefinitionCreateData(MDelegationDefinitionCreateData toCopy)
            : base(toCopy)
        {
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
