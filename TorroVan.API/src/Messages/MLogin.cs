using TorroVan.LowLevel;
using TorroVan.Types;
using Newtonsoft.Json;

namespace TorroVan.Messages
{
    /// <summary>
    /// Log-in request body.
    /// </summary>
    [System.Serializable]
    public class MLogin : IMessage
    {
        [JsonProperty(PropertyName = "database")]
        public MCode Database;

        [JsonProperty(PropertyName = "user")]
        public MCode User;

        /// <summary>
        /// Password, shared password, token or ticket, depending on the login route.
        /// </summary>
        [JsonProperty(PropertyName = "password")]
        public string Password;

        [JsonProperty(PropertyName = "onBehalfOf")]
        public MCode OnBehalfOf;

        [JsonProperty(PropertyName = "language")]
        public string Language;

        #region Constructor
        public MLogin()
        {
            // Do not modify - Start
            // Do not modify - End
            InitializeSpecificFields();
        }

        /// <summary>
        /// Copy constructor will perform a deep copy of the toCopy object.
        /// </summary>
        ///<param name="toCopy">The source object to copy from</param> 
        public MLogin(MLogin toCopy)
        {
            Database = toCopy.Database != null ? (MCode)System.Activator.CreateInstance(toCopy.Database.GetType(), new object[] { toCopy.Database }) : null;
            User = toCopy.User != null ? (MCode)System.Activator.CreateInstance(toCopy.User.GetType(), new object[] { toCopy.User }) : null;
            Password = toCopy.Password;
            OnBehalfOf = toCopy.OnBehalfOf != null ? (MCode)System.Activator.CreateInstance(toCopy.OnBehalfOf.GetType(), new object[] { toCopy.OnBehalfOf }) : null;
            Language = toCopy.Language;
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
