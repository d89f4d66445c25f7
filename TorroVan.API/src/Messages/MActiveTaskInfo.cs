using TorroVan.LowLevel;
using TorroVan.Types;
using Newtonsoft.Json;

namespace TorroVan.Messages
{
    /// <summary>
    /// An active task as the server describes it.
    /// </summary>
    [System.Serializable]
    public class MActiveTaskInfo : IMessage
    {
        #region Constructor
        public MActiveTaskInfo()
        {
            // Do not modify - Start
            // Do not modify - End
            InitializeSpecificFields();
        }

        /// <summary>
        /// Copy constructor will perform a deep copy of the toCopy object.
        /// </summary>
        ///<param name="toCopy">The source object to copy from</param> 
        public MActiveTaskInfo(MActiveTaskInfo toCopy)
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
