using System.Collections.Generic;
using TorroVan.Messages;

namespace TorroVan.Tools
{
    /// <summary>
    /// Builds the criteria of an object search: groups of filters are opened with PushGroup and
    /// closed with Pop; filters go into the group open last (an AND group is opened at the root
    /// when none is).
    /// </summary>
    public class DCObjectQueryBuilder
    {
        private readonly Stack<MDCObjectSearchFilterGroup> groups = new Stack<MDCObjectSearchFilterGroup>();

        public DCObjectQueryBuilder()
        {
            this.SearchCriteria = new MDCObjectUnifiedSearchCriteria();
        }

        /// <summary>
        /// The criteria built so far.
        /// </summary>
        public MDCObjectUnifiedSearchCriteria SearchCriteria { get; private set; }

        /// <summary>
        /// Opens a group whose filters are combined with the operator.
        /// </summary>
        public void PushGroup(string groupOperator)
        {
            var group = new MDCObjectSearchFilterGroup();
            group.Operator = groupOperator;
            if (groups.Count > 0) {
                groups.Peek().Filters.Add(group);
            } else if (this.SearchCriteria.Filter == null) {
                this.SearchCriteria.Filter = group;
            } else {
                // A second root group is combined with the first one by AND.
                var root = new MDCObjectSearchFilterGroup();
                root.Operator = MDCObjectSearchFilterGroup.OPERATOR_AND;
                root.Filters.Add(this.SearchCriteria.Filter);
                root.Filters.Add(group);
                this.SearchCriteria.Filter = root;
            }
            groups.Push(group);
        }

        /// <summary>
        /// Closes the group opened last.
        /// </summary>
        public void Pop()
        {
            groups.Pop();
        }

        public void AddFilter(MDCObjectSearchFilterBase filter)
        {
            if (groups.Count == 0) {
                PushGroup(MDCObjectSearchFilterGroup.OPERATOR_AND);
            }
            groups.Peek().Filters.Add(filter);
        }

        private void AddFieldFilter(MCode field, string fieldOperator, string value)
        {
            var filter = new MDCObjectSearchFilterOnField();
            filter.Field = field;
            filter.Operator = fieldOperator;
            filter.Values.Add(value);
            AddFilter(filter);
        }

        /// <summary>
        /// The object with this code.
        /// </summary>
        public void AddIdCriteria(MCode objectCode)
        {
            AddFieldFilter(ReservedObjects.RESERVED_OBJECT_FIELD_ID, MDCObjectSearchFilterOnField.OPERATOR_EQUALS, objectCode.Code);
        }

        /// <summary>
        /// Objects whose description is the text.
        /// </summary>
        public void AddDescriptionCriteria(string description)
        {
            AddFieldFilter(ReservedObjects.RESERVED_OBJECT_FIELD_DESCRIPTION, MDCObjectSearchFilterOnField.OPERATOR_EQUALS, description);
        }

        /// <summary>
        /// Objects whose description contains the text.
        /// </summary>
        public void AddDescriptionContainingCriteria(string text)
        {
            AddFieldFilter(ReservedObjects.RESERVED_OBJECT_FIELD_DESCRIPTION, MDCObjectSearchFilterOnField.OPERATOR_CONTAINS, text);
        }

        /// <summary>
        /// The parent of the object: the object with a hierarchical link to it.
        /// </summary>
        public void AddParentOfCriteria(MCode childCode)
        {
            var child = new MDCObjectSearchFilterOnField();
            child.Field = ReservedObjects.RESERVED_OBJECT_FIELD_ID;
            child.Operator = MDCObjectSearchFilterOnField.OPERATOR_EQUALS;
            child.Values.Add(childCode.Code);
            var link = new MDCObjectSearchFilterOnLinkedObject();
            link.LinkCategory = ReservedObjects.RESERVED_LINK_CATEGORY_HIERACHICAL;
            link.Direction = MDCObjectSearchFilterOnLinkedObject.DIRECTION_OUTGOING;
            link.Operator = MDCObjectSearchFilterGroup.OPERATOR_AND;
            link.Filters.Add(child);
            AddFilter(link);
        }
    }
}
