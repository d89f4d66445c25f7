using TorroVan.LowLevel;
using TorroVan.Types;
using Newtonsoft.Json;

namespace TorroVan.Messages
{
    /// <summary>
    /// A description in one language.
    /// </summary>
    [System.Serializable]
    public class MLocalizedDescription : MLocalizedString
    {
        #region Constructor
        public MLocalizedDescription()
            : base()
        {
            // Do not modify - Start
            // Do not modify - End
            InitializeSpecificFields();
        }

        public MLocalizedDescription(string language, string value)
            : base()
        {
            InitializeSpecificFields();
            Language = language;
            Value = value;
        }

        /// <summary>
        /// Copy constructor will perform a deep copy of the toCopy object.
        /// </summary>
        ///<param name="toCopy">The source object to copy from</param> 
        public MLocalizedDescription(MLocalizedDescription toCopy)
            : base(toCopy)
        {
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
