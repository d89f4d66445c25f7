using TorroVan.LowLevel;
using TorroVan.Types;
using Newtonsoft.Json;

namespace TorroVan.Messages
{
    /// <summary>
    /// A barcode reconciliation data with recognition message.
    /// </summary>
    [System.Serializable]
    public class MBarcodeReconciliationDataWithRecognition : IMessage
    {
        #region Constructor
        public MBarcodeReconciliationDataWithRecognition()
        {
            // Do not modify - Start
            // Do not modify - End
            InitializeSpecificFields();
        }

        /// <summary>
        /// Copy constructor will perform a deep copy of the toCopy object.
        /// </summary>
        ///<param name="toCopy">The source object to copy from</param> 
        public MBarcodeReconciliationDataWithRecognition(MBarcodeReconciliationDataWithRecognition toCopy)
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
