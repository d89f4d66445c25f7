using TorroVan.LowLevel;
using TorroVan.Types;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;

namespace TorroVan.Messages
{
    /// <summary>
    /// Comparison operator, comparison term and mode of comparison for the filter condition.
    /// </summary>
    [System.Serializable]
    public class MExternalTableListFilter : IMessage
    {
        /// <summary>
        /// VARCHAR is the only allowed type value.
        /// </summary>
        public static readonly string TYPE_VARCHAR = "VARCHAR";
        public static readonly string[] ALL_TYPE = new string[] {TYPE_VARCHAR};
        /// <summary>
        /// The operator values; per the field comment, CONTAINS is case-insensitive and STARTS_WITH
        /// is case-sensitive.
        /// </summary>
        public static readonly string OPERATOR_CONTAINS = "CONTAINS";
        public static readonly string OPERATOR_STARTS_WITH = "STARTS_WITH";
        public static readonly string[] ALL_OPERATOR = new string[] {OPERATOR_CONTAINS, OPERATOR_STARTS_WITH};
        /// <summary>
        /// The comparison modes: DB uses the database default, CI is case-insensitive, AI is
        /// accent-insensitive.
        /// </summary>
        public static readonly string COMPARISONMODE_DB_DEFAULT = "DB";
        public static readonly string COMPARISONMODE_CASE_INSENSITIVE = "CI";
        public static readonly string COMPARISONMODE_ACCENT_INSENSITIVE = "AI";
        public static readonly string[] ALL_COMPARISONMODE = new string[] {COMPARISONMODE_DB_DEFAULT, COMPARISONMODE_CASE_INSENSITIVE, COMPARISONMODE_ACCENT_INSENSITIVE};

        // Filter expression, must consider type and value of filter to create valid expression.
        [JsonProperty(PropertyName = "expression")]
        public string Expression;

        // Filter expression type, can be only VARCHAR.
        [JsonProperty(PropertyName = "type")]
        public string Type;

        // Filter values.
        [JsonProperty(PropertyName = "value")]
        public string Value;

        // Filter operator, contains operator will be always case insensitive, and the start with operator is case sensitive.
        [JsonProperty(PropertyName = "operator")]
        public string Operator;

        // Comparison to be applied for filtering.
        [JsonProperty(PropertyName = "comparisonMode")]
        public string ComparisonMode;


        #region Constructor
        /// <summary>
        /// The defaults give a case-insensitive "contains" match on a VARCHAR column using the
        /// database's own comparison.
        /// </summary>
        public MExternalTableListFilter()
        {
            // Do not modify - Start
            // Do not modify - End
            InitializeSpecificFields();
        }

        /// <summary>
        /// Copy constructor will perform a deep copy of the toCopy object.
        /// </summary>
        ///<param name="toCopy">The source object to copy from</param> 
        public MExternalTableListFilter(MExternalTableListFilter toCopy)
        {
            // All fields are strings, so copying the references gives a complete copy.
            Expression = toCopy.Expression;
            Type = toCopy.Type;
            Value = toCopy.Value;
            Operator = toCopy.Operator;
            ComparisonMode = toCopy.ComparisonMode;
        }

        /// <summary>
        /// Restores the defaults of VARCHAR, CONTAINS and DB.
        /// </summary>
        public virtual void Initialize()
        {
            InitializeSpecificFields();
        }

        private void InitializeSpecificFields()
        {
            // These literals must stay equal to TYPE_VARCHAR, OPERATOR_CONTAINS and
            // COMPARISONMODE_DB_DEFAULT.
            Type = "VARCHAR";
            Operator = "CONTAINS";
            ComparisonMode = "DB";
        }
        #endregion
    }
}
