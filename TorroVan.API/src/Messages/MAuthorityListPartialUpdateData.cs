using TorroVan.LowLevel;
using TorroVan.Types;
using Newtonsoft.Json;

namespace TorroVan.Messages
{
    /// <summary>
    /// Changes to an authority list partial.
    /// </summary>
    [System.Serializable]
    public class MAuthorityListPartialUpdateData : IMessage
    {
        #region Constructor
        public MAuthorityListPartialUpdateData()
        {
            // Do not modify - Start
            // Do not modify - End
            InitializeSpecificFields();
        }

        /// <summary>
        /// Copy constructor will perform a deep copy of the toCopy object.
        /// </summary>
        ///<param name="toCopy">The source object to copy from</param> 
        public MAuthorityListPartialUpdateData(MAuthorityListPartialUpdateData toCopy)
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
