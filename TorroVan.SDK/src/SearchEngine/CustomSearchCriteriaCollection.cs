using TorroVan.Messages;
using TorroVan.Tools;
using System.Collections.Generic;

namespace TorroVan.SDK.SearchEngine
{
    /// <summary>
    /// A list of field criteria for one index model; IndexModelName becomes the object-type filter
    /// that both conversions put first, ahead of the per-field filters.
    /// </summary>
    public class CustomSearchCriteriaCollection: List<CustomSearchCriteria>
    {
        /// <summary>
        /// Gets or sets the name of the index model.
        /// </summary>
        /// <value>
        /// The name of the index model.
        /// </value>
        public string IndexModelName { get; set; }

        /// <summary>
        /// Gets or sets the parent of.
        /// </summary>
        /// <value>
        /// The parent of.
        /// </value>
        public string ParentOf { get; set; }

        /// <summary>
        /// Gets a value indicating whether this instance is parent.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is parent; otherwise, <c>false</c>.
        /// </value>
        public bool IsParent
        {
            get
            {
                // True for any non-empty ParentOf; null and the empty string both count as not a
                // parent.
                if (string.IsNullOrEmpty(ParentOf)) { return false; }
                else
                {
                    return true;
                }
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CustomSearchCriteriaCollection"/> class.
        /// </summary>
        public CustomSearchCriteriaCollection()
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="CustomSearchCriteriaCollection"/> class.
        /// </summary>
        /// <param name="groupName">Name of the group.</param>
        public CustomSearchCriteriaCollection(string groupName)
        {
            IndexModelName = groupName;
        }

        /// <summary>
        /// Adds criteria
        /// </summary>
        /// <param name="name">Name of the index</param>
        /// <param name="controlType">Control type: gallatia_SIMPLETEXT_INPUT, gallatia_SIMPLENUMERIC_INPUT, gallatia_DATETIME_INPUT, gallatia_DAY_RANGE, gallatia_MONTH_RANGE, gallatia_YEAR_RANGE, gallatia_DOUBLE_RANGE, gallatia_LIST, gallatia_CHECKBOX, gallatia_PASSWORD, gallatia_SIMPLECOORDINATES_INPUT</param>
        /// <param name="value">Values to search for</param>
        public void Add(string name, string controlType, List<object> value)
        {
            base.Add(new CustomSearchCriteria(name, controlType, value));
        }

        /// <summary>
        /// Adds criteria
        /// </summary>
        /// <param name="name">Name of the index</param>
        /// <param name="controlType">Control type: gallatia_SIMPLETEXT_INPUT, gallatia_SIMPLENUMERIC_INPUT, gallatia_DATETIME_INPUT, gallatia_DAY_RANGE, gallatia_MONTH_RANGE, gallatia_YEAR_RANGE, gallatia_DOUBLE_RANGE, gallatia_LIST, gallatia_CHECKBOX, gallatia_PASSWORD, gallatia_SIMPLECOORDINATES_INPUT</param>
        /// <param name="value">Values to search for</param>
        /// <param name="Compare"><see cref="OperatorType"/> to be used to compare values</param>
        public void Add(string name, string controlType, List<object> value, OperatorType Compare)
        {
            base.Add(new CustomSearchCriteria(name, controlType, value, Compare));
        }

        /// <summary>
        /// Converts this instance into a list of <see cref="MDCObjectSearchFilterBase"/>.
        /// </summary>
        /// <returns></returns>
        public List<MDCObjectSearchFilterBase> ToFilterList()
        {
            // The result is a flat list, so whatever reads it decides how the object-type filter
            // and the field filters combine.
            List<MDCObjectSearchFilterBase> result = new List<MDCObjectSearchFilterBase>();
            MDCObjectSearchFilterOnField typeCodeFilter = new MDCObjectSearchFilterOnField();
            // typeCodeFilter gets no Operator of its own here, unlike the matching filter in
            // ToSearchFilterGroup, which sets OPERATOR_EQUALS.
            typeCodeFilter.Field = ReservedObjects.RESERVED_OBJECTTYPE_FIELD_CODE;
            // Values is used here before any null check, while the loop below guards it; a null
            // IndexModelName is added as is.
            typeCodeFilter.Values.Add(this.IndexModelName);

            MDCObjectSearchFilterOnObjectType filterOuter = new MDCObjectSearchFilterOnObjectType();

            filterOuter.Filters.Add(typeCodeFilter);
            result.Add(filterOuter);

            foreach (CustomSearchCriteria sc in this)
            {
                MDCObjectSearchFilterOnField filter = new MDCObjectSearchFilterOnField();

                filter.Field = new MCode(sc.FieldName);
                // This mapping sends GreaterOrEqualTo and SmallerOrEqualTo as one-sided ranges,
                // and EqualToOneOfValues maps to AT_LEAST_ONE_IN_LIST rather
                // than IN_LIST as in ToSearchFilterGroup.
                switch (sc.Operator)
                {
                    case OperatorType.EqualTo:
                        filter.Operator = MDCObjectSearchFilterOnField.OPERATOR_EQUALS;
                        break;
                    case OperatorType.Contains:
                        filter.Operator = MDCObjectSearchFilterOnField.OPERATOR_CONTAINS;
                        break;
                    case OperatorType.IncludedBetweenTwoValues:
                        filter.Operator = MDCObjectSearchFilterOnField.OPERATOR_INSIDE_RANGE;
                        break;
                    case OperatorType.GreaterOrEqualTo:
                        filter.Operator = MDCObjectSearchFilterOnField.OPERATOR_GREATER_OR_EQUALS;
                        break;
                    case OperatorType.SmallerOrEqualTo:
                        filter.Operator = MDCObjectSearchFilterOnField.OPERATOR_LOWER_OR_EQUALS;
                        break;
                    case OperatorType.EqualToOneOfValues:
                        filter.Operator = MDCObjectSearchFilterOnField.OPERATOR_AT_LEAST_ONE_IN_LIST;
                        break;
                    default: filter.Operator = MDCObjectSearchFilterOnField.OPERATOR_EQUALS;
                        break;
                }
                if (filter.Values == null)
                {
                    filter.Values = new List<string>();
                }
                // Values go out as strings through ToString(), so numbers and dates use the
                // current culture's format; a null element throws, and an empty list leaves a
                // filter with no values.
                foreach (object val in sc.Values)
                {
                    filter.Values.Add(val.ToString());
                }
                result.Add(filter);
            }


            return result;
        }

        /// <summary>
        /// Converts this instance into a <see cref="MDCObjectSearchFilterGroup"/>.
        /// </summary>
        /// <returns></returns>
        public MDCObjectSearchFilterGroup ToSearchFilterGroup()
        {
            // Every filter in the group is combined with AND: one criterion per field, plus the
            // object-type filter that restricts results to IndexModelName.
            MDCObjectSearchFilterGroup result = new MDCObjectSearchFilterGroup();
            result.Operator = MDCObjectSearchFilterGroup.OPERATOR_AND;

            MDCObjectSearchFilterOnField filter = new MDCObjectSearchFilterOnField();
            filter.Field = ReservedObjects.RESERVED_OBJECTTYPE_FIELD_CODE;
            filter.Values.Add(this.IndexModelName);
            filter.Operator = MDCObjectSearchFilterOnField.OPERATOR_EQUALS;

            MDCObjectSearchFilterOnObjectType filterOuter = new MDCObjectSearchFilterOnObjectType();
            filterOuter.Filters.Add(filter);
            result.Filters.Add(filterOuter);

            foreach (CustomSearchCriteria sc in this)
            {
                MDCObjectSearchFilterOnField filterC = new MDCObjectSearchFilterOnField();

                filterC.Field = new MCode(sc.FieldName);
                // Like ToFilterList, this mapping supports the two one-sided range operators; unlike it,
                // it sends EqualToOneOfValues as IN_LIST; any other operator becomes equality.
                switch (sc.Operator)
                {
                    case OperatorType.EqualTo:
                        filterC.Operator = MDCObjectSearchFilterOnField.OPERATOR_EQUALS;
                        break;
                    case OperatorType.Contains:
                        filterC.Operator = MDCObjectSearchFilterOnField.OPERATOR_CONTAINS;
                        break;
                    case OperatorType.IncludedBetweenTwoValues:
                        filterC.Operator = MDCObjectSearchFilterOnField.OPERATOR_INSIDE_RANGE;
                        break;
                    case OperatorType.GreaterOrEqualTo:
                        filterC.Operator = MDCObjectSearchFilterOnField.OPERATOR_GREATER_OR_EQUALS;
                        break;
                    case OperatorType.SmallerOrEqualTo:
                        filterC.Operator = MDCObjectSearchFilterOnField.OPERATOR_LOWER_OR_EQUALS;
                        break;
                    case OperatorType.EqualToOneOfValues:
                        filterC.Operator = MDCObjectSearchFilterOnField.OPERATOR_IN_LIST;
                        break;
                    default:
                        filterC.Operator = MDCObjectSearchFilterOnField.OPERATOR_EQUALS;
                        break;
                }
                if (filterC.Values == null)
                {
                    filterC.Values = new List<string>();
                }
                foreach (object val in sc.Values)
                {
                    filterC.Values.Add(val.ToString());
                }
                result.Filters.Add(filterC);
            }

            return result;
        }
    }
}
