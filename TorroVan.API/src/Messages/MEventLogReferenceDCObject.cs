using TorroVan.LowLevel;
using TorroVan.Types;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace TorroVan.Messages
{
    /// <summary>
    /// Event log reference whose sdstype is "MEventLogReferenceDCObject". It adds no fields beyond
    /// the base class.
    /// </summary>
    [System.Serializable]
    public class MEventLogReferenceDCObject : MEventLogReference
    {
        #region Constructor
        public MEventLogReferenceDCObject()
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
        public MEventLogReferenceDCObject(MEventLogReferenceDCObject toCopy)
            : base(toCopy)
        {
        }

        /// <summary>
        /// Only the base reset applies, since this class adds no fields.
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
