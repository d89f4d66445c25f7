/*
 * Logs a composition activity against the parent node, then appends the affected node's item GUID
 * as one more pipe-separated field.
 */
namespace IPSxCore
{
    public sealed class CompositionData : NodeLogData
    {
        private readonly Node _node;

        public CompositionData(ActivityId activityId, Node parent, Node node) : base(ActivityCategory.Composition, activityId, parent) => _node = node;

        /// <summary>
        /// _node is dereferenced without a null check, so a node must always be supplied.
        /// </summary>
        public override string Layout() => $"{base.Layout()}|{_node.Item.Guid}";
    }
}
