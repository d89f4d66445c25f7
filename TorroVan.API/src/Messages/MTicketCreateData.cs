using TorroVan.LowLevel;
using TorroVan.Types;
using Newtonsoft.Json;
using System;

namespace TorroVan.Messages
{
    /// <summary>
    /// Request for a security ticket for a user (one-time or valid until a date).
    /// </summary>
    [System.Serializable]
    public class MTicketCreateData : IMessage
    {
        [JsonProperty(PropertyName = "user")]
        public MCode User;

        [JsonProperty(PropertyName = "oneTime")]
        public bool OneTime;

        [JsonProperty(PropertyName = "validityDate")]
        public DateTime? ValidityDate;

        #region Constructor
        public MTicketCreateData()
        {
            // Do not modify - Start
            // Do not modify - End
            InitializeSpecificFields();
        }

        /// <summary>
        /// Copy constructor will perform a deep copy of the toCopy object.
        /// </summary>
        ///<param name="toCopy">The source object to copy from</param> 
        public MTicketCreateData(MTicketCreateData toCopy)
        {
            User = toCopy.User != null ? (MCode)System.Activator.CreateInstance(toCopy.User.GetType(), new object[] { toCopy.User }) : null;
            OneTime = toCopy.OneTime;
            ValidityDate = toCopy.ValidityDate;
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
