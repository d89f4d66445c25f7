using TorroVan.LowLevel;
using TorroVan.Types;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace TorroVan.Messages
{
    /// <summary>
    /// Filters combined by one operator.
    /// </summary>
    [System.Serializable]
    public class MDCObjectSearchFilterGroup : MDCObjectSearchFilterBase
    {
        public static readonly string OPERATOR_AND = "AND";

        /// <summary>
        /// How the filters combine: one of the OPERATOR_ values.
        /// </summary>
        [JsonProperty(PropertyName = "operator")]
        public string Operator;

        [JsonProperty(PropertyName = "filters")]
        public IList<MDCObjectSearchFilterBase> Filters = new List<MDCObjectSearchFilterBase>();

        /// <summary>
        /// A copy of the group in which nested plain groups are simplified too, a nested plain group
        /// with the same operator is merged into its parent, and a group holding a single filter is
        /// replaced by that filter. An empty group stays an empty group.
        /// </summary>
        public MDCObjectSearchFilterBase computeSimplifiedCopy()
        {
            MDCObjectSearchFilterGroup copy = new MDCObjectSearchFilterGroup();
            copy.Operator = Operator;
            foreach (MDCObjectSearchFilterBase filter in Filters)
            {
                MDCObjectSearchFilterGroup group = filter as MDCObjectSearchFilterGroup;
                MDCObjectSearchFilterBase simplified = group != null && group.GetType() == typeof(MDCObjectSearchFilterGroup) ? group.computeSimplifiedCopy() : filter;
                MDCObjectSearchFilterGroup simplifiedGroup = simplified as MDCObjectSearchFilterGroup;
                if (simplifiedGroup != null && simplifiedGroup.GetType() == typeof(MDCObjectSearchFilterGroup) && simplifiedGroup.Operator == Operator)
                {
                    foreach (MDCObjectSearchFilterBase inner in simplifiedGroup.Filters)
                    {
                        copy.Filters.Add(inner);
                    }
                }
                else
                {
                    copy.Filters.Add(simplified);
                }
            }
            if (copy.Filters.Count == 1)
            {
                return copy.Filters[0];
            }
            return copy;
        }

        #region Constructor
        public MDCObjectSearchFilterGroup()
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
        public MDCObjectSearchFilterGroup(MDCObjectSearchFilterGroup toCopy)
            : base(toCopy)
        {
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
