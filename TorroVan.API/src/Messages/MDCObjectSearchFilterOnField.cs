using TorroVan.LowLevel;
using TorroVan.Types;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace TorroVan.Messages
{
    /// <summary>
    /// Filter on the value of an index or reserved field.
    /// </summary>
    [System.Serializable]
    public class MDCObjectSearchFilterOnField : MDCObjectSearchFilterBase
    {
        public static readonly string OPERATOR_EQUALS = "EQUALS";
        public static readonly string OPERATOR_CONTAINS = "CONTAINS";
        public static readonly string OPERATOR_INSIDE_RANGE = "INSIDE_RANGE";
        public static readonly string OPERATOR_GREATER_OR_EQUALS = "GREATER_OR_EQUALS";
        public static readonly string OPERATOR_LOWER_OR_EQUALS = "LOWER_OR_EQUALS";
        public static readonly string OPERATOR_IN_LIST = "IN_LIST";
        public static readonly string OPERATOR_AT_LEAST_ONE_IN_LIST = "AT_LEAST_ONE_IN_LIST";

        [JsonProperty(PropertyName = "field")]
        public MCode Field;

        /// <summary>
        /// One of the OPERATOR_ values.
        /// </summary>
        [JsonProperty(PropertyName = "operator")]
        public string Operator;

        /// <summary>
        /// One value, two for a range, or the list of accepted values.
        /// </summary>
        [JsonProperty(PropertyName = "values")]
        public IList<string> Values = new List<string>();

        #region Constructor
        public MDCObjectSearchFilterOnField()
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
        public MDCObjectSearchFilterOnField(MDCObjectSearchFilterOnField toCopy)
            : base(toCopy)
        {
            Field = toCopy.Field != null ? (MCode)System.Activator.CreateInstance(toCopy.Field.GetType(), new object[] { toCopy.Field }) : null;
            Operator = toCopy.Operator;
            Values = toCopy.Values != null ? new List<string>(toCopy.Values) : null;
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
