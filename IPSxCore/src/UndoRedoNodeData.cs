/*
 * Logs an undo or redo step for a node, appending the change's runtime type name.
 */
namespace IPSxCore
{
    public sealed class UndoRedoNodeData : NodeLogData
    {
        private readonly Change _change;

        public UndoRedoNodeData(Change change, ActivityId activityId, Node node) : base(ActivityCategory.UndoRedo, activityId, node) => _change = change;

        /// <summary>
        /// A null change gives an empty last field after the node fields.
        /// </summary>
        public override string Layout() { return base.Layout() + "|" + _change?.GetType().Name; }
    }
}
