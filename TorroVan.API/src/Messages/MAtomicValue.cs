using TorroVan.LowLevel;
using TorroVan.Types;
using Newtonsoft.Json;

namespace TorroVan.Messages
{
    /// <summary>
    /// Base of the messages that carry one plain value (code, string, number, flag, date, path).
    /// As a path or query argument such a message stands for that single value.
    /// </summary>
    [System.Serializable]
    public abstract class MAtomicValue : IMessage
    {
        #region Constructor
        public MAtomicValue()
        {
            // Do not modify - Start
            // Do not modify - End
            InitializeSpecificFields();
        }

        /// <summary>
        /// Copy constructor will perform a deep copy of the toCopy object.
        /// </summary>
        ///<param name="toCopy">The source object to copy from</param> 
        public MAtomicValue(MAtomicValue toCopy)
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
