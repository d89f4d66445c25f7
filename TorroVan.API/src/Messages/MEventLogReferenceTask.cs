using TorroVan.LowLevel;
using TorroVan.Types;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace TorroVan.Messages
{
    /// <summary>
    /// Event log reference whose sdstype is "MEventLogReferenceTask". Renaming the class changes
    /// that value on the wire.
    /// </summary>
    [System.Serializable]
    public class MEventLogReferenceTask : MEventLogReference
    {
        #region Constructor
        public MEventLogReferenceTask()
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
        public MEventLogReferenceTask(MEventLogReferenceTask toCopy)
            : base(toCopy)
        {
        }

        /// <summary>
        /// Chains to the base reset; this class has no fields of its own.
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
