using TorroVan.LowLevel;
using TorroVan.Types;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;

namespace TorroVan.Messages
{
    /// <summary>
    /// A full job object (structured parameters plus rendition variables and rendition pages) to be run by the service.
    /// </summary>
    [System.Serializable]
    public class MDocumentProcessingInfo : MDocumentProcessingShortInfo
    {
        // JSON object with the variables used by the rendition script
        [JsonProperty(PropertyName = "variables")]
        public JRaw Variables;

        // The generated document rendition pages
        [JsonProperty(PropertyName = "pages")]
        public IList<MCode> Pages = new List<MCode>();


        #region Constructor
        /// <summary>
        /// The Initialize and InitializeSpecificFields pattern is repeated in every message so a
        /// derived class can reset its own fields after the base class resets its fields.
        /// </summary>
        public MDocumentProcessingInfo()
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
        public MDocumentProcessingInfo(MDocumentProcessingInfo toCopy)
            : base(toCopy)
        {
            // Variables is a shared JRaw reference.
            Variables = toCopy.Variables;
            // A new list is created, but it holds the same page objects, so changing a page is
            // visible through both copies.
            Pages = new List<MCode>(toCopy.Pages);
        }

        public override void Initialize()
        {
            // The base fields are reset first, then this class's own fields.
            base.Initialize();
            InitializeSpecificFields();
        }

        private void InitializeSpecificFields()
        {
        }
        #endregion
    }
}
