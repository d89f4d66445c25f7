using TorroVan.LowLevel;
using TorroVan.Types;
using Newtonsoft.Json;

namespace TorroVan.Messages
{
    /// <summary>
    /// Definition of a DCObject type context update index model.
    /// </summary>
    [System.Serializable]
    public class MDCObjectTypeContextUpdateIndexModelData : IMessage
    {
        #region Constructor
        public MDCObjectTypeContextUpdateIndexModelData()
        {
            // Do not modify - Start
            // Do not modify - End
            InitializeSpecificFields();
        }

        /// <summary>
        /// Copy constructor will perform a deep copy of the toCopy object.
        /// </summary>
        ///<param name="toCopy">The source object to copy from</param> 
        public MDCObjectTypeContextUpdateIndexModelData(MDCObjectTypeContextUpdateIndexModelData toCopy)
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
