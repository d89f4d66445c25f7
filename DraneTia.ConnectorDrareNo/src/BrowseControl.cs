namespace DraneTia
{
    /// <summary>The browse view of the target (its folder tree), as the folder selection page shows it.</summary>
    public class BrowseControl : FolderSelection
    {
        public BrowseControl(ConnectorDrareNoSettings settings) : base(settings) { }
    }
}
