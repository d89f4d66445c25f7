/*
 * Logs the deletion of one node under the Composition category.
 */
namespace IPSxCore
{
    public sealed class NodeDeleteData : NodeLogData
    {
        public NodeDeleteData(Node node) : base(ActivityCategory.Composition, ActivityId.Delete, node) { }
    }
}
