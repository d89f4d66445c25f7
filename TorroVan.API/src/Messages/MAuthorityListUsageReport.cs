using TorroVan.LowLevel;
using TorroVan.Types;
using Newtonsoft.Json;

namespace TorroVan.Messages
{
    /// <summary>
    /// Where an authority list is used.
    /// </summary>
    [System.Serializable]
    public class MAuthorityListUsageReport : IMessage
    {
        #region Constructor
        public MAuthorityListUsageReport()
        {
            // Do not modify - Start
            // Do not modify - End
            InitializeSpecificFields();
        }

        /// <summary>
        /// Copy constructor will perform a deep copy of the toCopy object.
        /// </summary>
        ///<param name="toCopy">The source object to copy from</param> 
        public MAuthorityListUsageReport(MAuthorityListUsageReport toCopy)
        {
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
