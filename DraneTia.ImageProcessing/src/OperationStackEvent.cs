namespace DraneTia
{
    /// <summary>
    /// Events of an operation stack.
    /// </summary>
    public enum OperationStackEvent
    {
        /// <summary>
        /// deletes the stack
        /// </summary>
        Delete,

        /// <summary>
        /// selects stack
        /// </summary>
        Select,

        /// <summary>
        /// expands stack
        /// </summary>
        Expand,

        /// <summary>
        /// collapses stack
        /// </summary>
        Collapse
    }
}
