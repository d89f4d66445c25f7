/*
 * Logs the restoring of one deleted node under the Composition category.
 */
namespace IPSxCore
{
    public sealed class NodeUndeleteData : NodeLogData
    {
        public NodeUndeleteData(Node node) : base(ActivityCategory.Composition, ActivityId.Undelete, node) { }
    }
}
