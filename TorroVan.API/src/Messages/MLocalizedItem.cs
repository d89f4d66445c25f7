using TorroVan.LowLevel;
using TorroVan.Types;
using Newtonsoft.Json;

namespace TorroVan.Messages
{
    /// <summary>
    /// Base of the entries given per language; Language is a language code such as "en".
    /// </summary>
    [System.Serializable]
    public class MLocalizedItem : IMessage
    {
        public static readonly string LANGUAGE_ENGLISH = "en";

        [JsonProperty(PropertyName = "language")]
        public string Language;

        #region Constructor
        public MLocalizedItem()
        {
            // Do not modify - Start
            // Do not modify - End
            InitializeSpecificFields();
        }

        /// <summary>
        /// Copy constructor will perform a deep copy of the toCopy object.
        /// </summary>
        ///<param name="toCopy">The source object to copy from</param> 
        public MLocalizedItem(MLocalizedItem toCopy)
        {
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
