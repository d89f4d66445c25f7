using System.Collections.Generic;

namespace TorroVan.SDK.SearchEngine
{
    /// <summary>
    /// One field criterion of a custom search: the field, how its values compare, and the values.
    /// </summary>
    public class CustomSearchCriteria
    {
        public CustomSearchCriteria(string name, string controlType, List<object> value)
            : this(name, controlType, value, OperatorType.EqualTo)
        {
        }

        public CustomSearchCriteria(string name, string controlType, List<object> value, OperatorType compare)
        {
            this.FieldName = name;
            this.ControlType = controlType;
            this.Values = value;
            this.Operator = compare;
        }

        public string FieldName { get; set; }

        /// <summary>
        /// Kind of input the value came from.
        /// </summary>
        public string ControlType { get; set; }

        public List<object> Values { get; set; }

        public OperatorType Operator { get; set; }
    }
}
