using System.Collections.Generic;
using IManage;

namespace DrareNo.WorkSite
{
  /// <summary>
  /// A WorkSite object as the rules walk it: a workspace, tab, folder or document, with its id,
  /// name, description, parent and the items directly beneath it.
  /// </summary>
  internal class WorkSiteItem
  {
    private readonly IManObject _object;
    private string _name;
    private string _description;

    public WorkSiteItem(IManObject o)
    {
      _object = o;
    }

    public string ObjectId => _object?.ObjectID;

    public string Name
    {
      get => _name ?? (_object as IManFolder)?.Name ?? (_object as IManDocument)?.Name ?? (_object as IManDatabase)?.Name ?? "";
      set => _name = value;
    }

    public string Description
    {
      get => _description ?? (_object as IManFolder)?.Description ?? (_object as IManDocument)?.Description ?? "";
      set => _description = value;
    }

    public IManObject Parent => (_object as IManFolder)?.Parent ?? (_object as IManDocument)?.Parent;

    public IManDocument IManDocument => _object as IManDocument;

    /// <summary>
    /// The folders, tabs and documents directly in a workspace, tab or folder; the workspaces of
    /// a workspace list; null for anything else.
    /// </summary>
    public IEnumerable<WorkSiteItem> SubItems()
    {
      if (_object is IManFolder folder)
      {
        var items = new List<WorkSiteItem>();
        foreach (IManObject sub in folder.SubFolders) items.Add(new WorkSiteItem(sub));
        foreach (IManObject content in folder.Contents) items.Add(new WorkSiteItem(content));
        return items;
      }
      if (_object is IManWorkspaces workspaces)
      {
        var items = new List<WorkSiteItem>();
        foreach (IManObject workspace in workspaces) items.Add(new WorkSiteItem(workspace));
        return items;
      }
      return null;
    }

    public override string ToString() => $"{Name} ({ObjectId})";
  }
}
