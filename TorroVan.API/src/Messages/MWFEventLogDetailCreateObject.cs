using TorroVan.LowLevel;
using TorroVan.Types;
using Newtonsoft.Json;

namespace TorroVan.Messages
{
    /// <summary>
    /// A WF event log detail create object message.
    /// </summary>
    [System.Serializable]
    public class MWFEventLogDetailCreateObject : IMessage
    {
        #region Constructor
        public MWFEventLogDetailCreateObject()
        {
            // Do not modify - Start
            // Do not modify - End
            InitializeSpecificFields();
        }

        /// <summary>
        /// Copy constructor will perform a deep copy of the toCopy object.
        /// </summary>
        ///<param name="toCopy">The source object to copy from</param> 
        public MWFEventLogDetailCreateObject(MWFEventLogDetailCreateObject toCopy)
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
