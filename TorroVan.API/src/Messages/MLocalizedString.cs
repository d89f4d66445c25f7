using TorroVan.LowLevel;
using TorroVan.Types;
using Newtonsoft.Json;

namespace TorroVan.Messages
{
    /// <summary>
    /// A text in one language.
    /// </summary>
    [System.Serializable]
    public class MLocalizedString : MLocalizedItem
    {
        [JsonProperty(PropertyName = "value")]
        public string Value;

        #region Constructor
        public MLocalizedString()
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
        public MLocalizedString(MLocalizedString toCopy)
            : base(toCopy)
        {
            Value = toCopy.Value;
        }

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
