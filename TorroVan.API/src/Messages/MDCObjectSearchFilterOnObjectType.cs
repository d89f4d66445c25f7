using TorroVan.LowLevel;
using TorroVan.Types;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace TorroVan.Messages
{
    /// <summary>
    /// Filter on the type of the objects.
    /// </summary>
    [System.Serializable]
    public class MDCObjectSearchFilterOnObjectType : MDCObjectSearchFilterBase
    {
        /// <summary>
        /// Filters on the object type itself.
        /// </summary>
        [JsonProperty(PropertyName = "filters")]
        public IList<MDCObjectSearchFilterBase> Filters = new List<MDCObjectSearchFilterBase>();

        #region Constructor
        public MDCObjectSearchFilterOnObjectType()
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
        public MDCObjectSearchFilterOnObjectType(MDCObjectSearchFilterOnObjectType toCopy)
            : base(toCopy)
        {
            Filters = toCopy.Filters != null ? new List<MDCObjectSearchFilterBase>(toCopy.Filters) : null;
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
