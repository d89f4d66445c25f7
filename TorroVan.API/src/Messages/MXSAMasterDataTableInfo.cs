using TorroVan.LowLevel;
using TorroVan.Types;
using Newtonsoft.Json;

namespace TorroVan.Messages
{
    /// <summary>
    /// An XSA master data table as the server describes it.
    /// </summary>
    [System.Serializable]
    public class MXSAMasterDataTableInfo : MXSAMasterDataTableCreateData
    {
        #region Constructor
        public MXSAMasterDataTableInfo()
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
        public MXSAMasterDataTableInfo(MXSAMasterDataTableInfo toCopy)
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
