using TorroVan.LowLevel;
using TorroVan.Types;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace TorroVan.Messages
{
    /// <summary>
    /// Filter on the objects linked to the searched one.
    /// </summary>
    [System.Serializable]
    public class MDCObjectSearchFilterOnLinkedObject : MDCObjectSearchFilterBase
    {
        public static readonly string DIRECTION_INCOMING = "INCOMING";
        public static readonly string DIRECTION_OUTGOING = "OUTGOING";

        [JsonProperty(PropertyName = "linkCategory")]
        public MCode LinkCategory;

        /// <summary>
        /// One of the DIRECTION_ values, seen from the searched object.
        /// </summary>
        [JsonProperty(PropertyName = "direction")]
        public string Direction;

        /// <summary>
        /// How the filters combine (see MDCObjectSearchFilterGroup).
        /// </summary>
        [JsonProperty(PropertyName = "operator")]
        public string Operator;

        /// <summary>
        /// Filters the linked object must match.
        /// </summary>
        [JsonProperty(PropertyName = "filters")]
        public IList<MDCObjectSearchFilterBase> Filters = new List<MDCObjectSearchFilterBase>();

        #region Constructor
        public MDCObjectSearchFilterOnLinkedObject()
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
        public MDCObjectSearchFilterOnLinkedObject(MDCObjectSearchFilterOnLinkedObject toCopy)
            : base(toCopy)
        {
            LinkCategory = toCopy.LinkCategory != null ? (MCode)System.Activator.CreateInstance(toCopy.LinkCategory.GetType(), new object[] { toCopy.LinkCategory }) : null;
            Direction = toCopy.Direction;
            Operator = toCopy.Operator;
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
