using TorroVan.LowLevel;
using TorroVan.Types;
using Newtonsoft.Json;

namespace TorroVan.Messages
{
    /// <summary>
    /// Error body the server sends with a failed call: {"nature", "message", "details"}.
    /// </summary>
    [System.Serializable]
    public class MServerError : IMessage
    {
        public static readonly string NATURE_USER = "USER";

        /// <summary>
        /// Kind of error, e.g. NATURE_USER for an error caused by the user's request.
        /// </summary>
        [JsonProperty(PropertyName = "nature")]
        public string Nature;

        [JsonProperty(PropertyName = "message")]
        public string Message;

        [JsonProperty(PropertyName = "details")]
        public string Details;

        #region Constructor
        public MServerError()
        {
            // Do not modify - Start
            // Do not modify - End
            InitializeSpecificFields();
        }

        /// <summary>
        /// Copy constructor will perform a deep copy of the toCopy object.
        /// </summary>
        ///<param name="toCopy">The source object to copy from</param> 
        public MServerError(MServerError toCopy)
        {
            Nature = toCopy.Nature;
            Message = toCopy.Message;
            Details = toCopy.Details;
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
