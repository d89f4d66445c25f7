/*
 * Logs an undo or redo step with no node, appending the change's runtime type name.
 */
namespace IPSxCore
{
    public sealed class UndoRedoData : LogData
    {
        private readonly Change _change;

        public UndoRedoData(Change change, ActivityId activityId) : base(ActivityCategory.UndoRedo, activityId, null) => _change = change;

        /// <summary>
        /// A null change gives an empty last field.
        /// </summary>
        public override string Layout() { return base.Layout() + "|" + _change?.GetType().Name; }
    }
}
