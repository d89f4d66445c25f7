using TorroVan.LowLevel;
using TorroVan.Types;
using Newtonsoft.Json;

namespace TorroVan.Messages
{
    /// <summary>
    /// Base information on a DCObject type BC template.
    /// </summary>
    [System.Serializable]
    public class MDCObjectTypeBCTemplateBaseInfo : IMessage
    {
        #region Constructor
        public MDCObjectTypeBCTemplateBaseInfo()
        {
            // Do not modify - Start
            // Do not modify - End
            InitializeSpecificFields();
        }

        /// <summary>
        /// Copy constructor will perform a deep copy of the toCopy object.
        /// </summary>
        ///<param name="toCopy">The source object to copy from</param> 
        public MDCObjectTypeBCTemplateBaseInfo(MDCObjectTypeBCTemplateBaseInfo toCopy)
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
