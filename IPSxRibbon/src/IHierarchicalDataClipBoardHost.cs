using System.Windows.Input;

namespace IPSxRibbon
{
    /// <summary>
    /// The window that hosts the clipboard commands of the hierarchical data (cut, copy, paste):
    /// its command and input bindings are where those commands are bound.
    /// </summary>
    public interface IHierarchicalDataClipBoardHost
    {
        CommandBindingCollection CommandBindings { get; }
        InputBindingCollection InputBindings { get; }
    }
}
