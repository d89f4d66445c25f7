using System;
using System.Collections;
using System.Collections.Generic;
using IManage;

namespace DrareNo.WorkSite
{
  /// <summary>
  /// Orders search results of folders and workspaces by name, ignoring case.
  /// </summary>
  internal class FolderSorter : IComparer
  {
    public int Compare(object x, object y)
    {
      return string.Compare((x as IManFolder)?.Name, (y as IManFolder)?.Name, StringComparison.OrdinalIgnoreCase);
    }
  }

  /// <summary>
  /// Orders document search results by description (what the nodes show), then by number.
  /// </summary>
  internal class DocumentSorter : IComparer
  {
    public int Compare(object x, object y)
    {
      var a = x as IManDocument;
      var b = y as IManDocument;
      var result = string.Compare(a?.Description, b?.Description, StringComparison.OrdinalIgnoreCase);
      return result != 0 ? result : (a?.Number ?? 0).CompareTo(b?.Number ?? 0);
    }
  }

  /// <summary>
  /// Orders nodes by Name, Id or Type (SortBy, any case), ordinally; anything else sorts by name.
  /// </summary>
  internal class NodeComparer : IComparer<Node>
  {
    public string SortBy = "name";

    public int Compare(Node x, Node y)
    {
      switch (SortBy.ToLower())
      {
        case "id": return string.Compare(x.Id, y.Id, StringComparison.Ordinal);
        case "type": return string.Compare(x.Type, y.Type, StringComparison.Ordinal);
        default: return string.Compare(x.Name, y.Name, StringComparison.Ordinal);
      }
    }
  }
}
