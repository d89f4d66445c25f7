/*
 * Base for entries tied to one node, appending its path identifier and its path to the base
 * layout.
 */
namespace IPSxCore
{
    public abstract class NodeLogData : LogData
    {
        private readonly Node _node;

        /// <summary>
        /// A null node gives a null NodeId.
        /// </summary>
        public string NodeId => _node == null ? null : _node.ToPathId();

        protected NodeLogData(ActivityCategory activityCategory, ActivityId? activityId, Node node) : base(activityCategory, activityId, null) => _node = node;

        /// <summary>
        /// A null node leaves both fields empty.
        /// </summary>
        public override string Layout() { return base.Layout() + "|" + NodeId + "|" + _node?.Path; }
    }
}
