using TorroVan.LowLevel;
using TorroVan.Types;
using Newtonsoft.Json;

namespace TorroVan.Messages
{
    /// <summary>
    /// Base information on a DCObject type signing certificate.
    /// </summary>
    [System.Serializable]
    public class MDCObjectTypeSigningCertificateBaseInfo : IMessage
    {
        #region Constructor
        public MDCObjectTypeSigningCertificateBaseInfo()
        {
            // Do not modify - Start
            // Do not modify - End
            InitializeSpecificFields();
        }

        /// <summary>
        /// Copy constructor will perform a deep copy of the toCopy object.
        /// </summary>
        ///<param name="toCopy">The source object to copy from</param> 
        public MDCObjectTypeSigningCertificateBaseInfo(MDCObjectTypeSigningCertificateBaseInfo toCopy)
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
