namespace IPSxRibbon
{
    /// <summary>What the main window shows: the navigation (batches and pages) or the designer.</summary>
    public enum MainWindowState
    {
        Navigator,
        Designer
    }
}
