using TorroVan.LowLevel;
using TorroVan.Types;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;

namespace TorroVan.Messages
{
    /// <summary>
    /// List entry short description of a job.
    /// </summary>
    [System.Serializable]
    public class MDocumentProcessingShortInfo : IMessage
    {
        // The internal job ID
        [JsonProperty(PropertyName = "id")]
        public MCode Id;

        // The job state
        [JsonProperty(PropertyName = "state")]
        public MState State;

        // The job creation user
        [JsonProperty(PropertyName = "createUser")]
        public MCode CreateUser;

        // The job creation date
        [JsonProperty(PropertyName = "createDate")]
        public DateTime CreateDate;


        #region Constructor
        /// <summary>
        /// InitializeSpecificFields is empty here, so a new instance leaves every field at its
        /// language default; CreateDate is DateTime.MinValue until it is set or deserialized.
        /// </summary>
        public MDocumentProcessingShortInfo()
        {
            // Do not modify - Start
            // Do not modify - End
            InitializeSpecificFields();
        }

        /// <summary>
        /// Copy constructor will perform a deep copy of the toCopy object.
        /// </summary>
        ///<param name="toCopy">The source object to copy from</param> 
        public MDocumentProcessingShortInfo(MDocumentProcessingShortInfo toCopy)
        {
            // Each reference field is cloned only when it is not null, through its runtime type's
            // copy constructor; a null value stays null.
            Id = toCopy.Id != null ? (MCode)System.Activator.CreateInstance(toCopy.Id.GetType(), new object[] { toCopy.Id }) : null;
            State = toCopy.State != null ? (MState)System.Activator.CreateInstance(toCopy.State.GetType(), new object[] { toCopy.State }) : null;
            CreateUser = toCopy.CreateUser != null ? (MCode)System.Activator.CreateInstance(toCopy.CreateUser.GetType(), new object[] { toCopy.CreateUser }) : null;
            // DateTime is a value type, so assigning it copies it.
            CreateDate = toCopy.CreateDate;
        }

        /// <summary>
        /// Virtual, so that MDocumentProcessingInfo can chain its own reset after this one.
        /// </summary>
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
