/*
 * Implements the window's cut, copy and paste commands, plus image rotation, undelete and making a
 * temporary zone permanent. In design mode the clipboard commands pick a list view from the type
 * of the first selected project-tree item and feed its selected rows, one at a time, to
 * SydaDor.SimpleClipBoard. Otherwise they work on the node selection and keep nodes in the shared
 * _clipboard array. The isCopy flag, set by OnCut or OnCopy, tells OnPaste whether to move those
 * nodes or clone them, and a cut leaves each node flagged IsMoving until ClearClipboard resets it.
 * OnPaste reads _clipboard[0] directly and relies on CanPaste having required a non-empty array.
 */
using System.Linq;

namespace IPSxRibbon {
  public partial class MainWindow : Microsoft.Windows.Controls.Ribbon.RibbonWindow, RenvaVel.IProgressListener, IPSxCore.IApplication, IPSx.Api.IEventListener, System.ComponentModel.INotifyPropertyChanged, SydaDor.IHierarchicalDataClipBoardHost, IPSxCore.IException {
    /// <summary>
    /// Resets IsMoving on every non-null node held in _clipboard and then drops the array; a null
    /// clipboard is a no-op. It runs before each new cut or copy, so marks from an earlier cut do
    /// not linger.
    /// </summary>
    private void ClearClipboard() {
      if (this._clipboard == null)
        return;
      foreach (IPSxCore.Node node in this._clipboard) {
        if (node != null)
          node.IsMoving = false;
      }
      this._clipboard = (IPSxCore.Node[])null;
    }
    private void OnCancelCut(object sender, System.Windows.Input.ExecutedRoutedEventArgs e) {
      this.ClearClipboard();
    }
    /// <summary>
    /// Design-mode cut of every selected row of list onto SimpleClipBoard; returns at once on a
    /// null list or an empty selection.
    /// </summary>
    private void Cut(object sender, System.Windows.Controls.ListView list) {
      System.Collections.Generic.List<IPSxCore.IHierarchicalData> items;
      if (list == null || list.SelectedItems.Count < 1)
        return;
      // OfType drops selected entries that are not IHierarchicalData instead of failing on them.
      items = System.Linq.Enumerable.ToList<IPSxCore.IHierarchicalData>(System.Linq.Enumerable.OfType<IPSxCore.IHierarchicalData>((System.Collections.IEnumerable)list.SelectedItems));
      // disableUsingTree stays true only while ClippedItem is pointed at list rows rather than at
      // the tree selection.
      this.disableUsingTree = true;
      this.ClearClipboard();
      // Both clipboards are cleared once, here, so the loop below gathers every row through one
      // CutWithoutClear call per row.
      SydaDor.SimpleClipBoard.Instance.ClearClippedList();
      foreach (IPSxCore.IHierarchicalData hierarchicalData in items) {
        SydaDor.SimpleClipBoard.Instance.ClippedItem = hierarchicalData;
        SydaDor.SimpleClipBoard.Instance.CutWithoutClear(sender, (System.Windows.Input.ExecutedRoutedEventArgs)null);
      }
      this.disableUsingTree = false;
      // Puts ClippedItem back on the first project-tree selection after the loop left it on the
      // last row; First throws on an empty sequence, so a tree selection must exist.
      SydaDor.SimpleClipBoard.Instance.ClippedItem = System.Linq.Enumerable.First<IPSxCore.IHierarchicalData>(IPSxDesigner.DesignerHelper.ProjectTree.SelectedItems);
    }
    /// <summary>
    /// Any early return leaves CanExecute at its WPF default of false, so Cut needs IsReady() and
    /// CutPermission. The checks run in a fixed order: the image viewer as source, then navigation
    /// mode (which reuses CanCopy), then the type of the first selected tree item, and finally
    /// SimpleClipBoard.
    /// </summary>
    private void CanCut(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e) {
      IPSxCore.IHierarchicalData hierarchicalData;
      if (!this.IsReady() || !this.CutPermission)
        return;
      if (IPSxCore.SystemVariables.VelvaNia() && ((System.Windows.UIElement)this.mnAppInfo).IsVisible)
        return;
      if (object.Equals(e.Source, this.ImageViewer)) {
        e.CanExecute = this.ImageViewer.HasImage;
        return;
      }
      if (this.IsInNavigationMode) {
        this.CanCopy(sender, e);
        return;
      }
      // Tests the same eight tree-item types that OnCut dispatches, each against the list view
      // OnCut would cut from.
      if (IPSxDesigner.DesignerHelper.ProjectTree.SelectedItems.Any<IPSxCore.IHierarchicalData>()) {
        hierarchicalData = System.Linq.Enumerable.First<IPSxCore.IHierarchicalData>(IPSxDesigner.DesignerHelper.ProjectTree.SelectedItems);
        if (hierarchicalData is IPSxCore.ImageDefinitionCollection && IPSxDesigner.SampleListControl.CurrentListView != null) {
          e.CanExecute = IPSxDesigner.SampleListControl.CurrentListView.SelectedItems.Count > 0;
          return;
        }
        if (hierarchicalData is SydaDor.BatchFieldsDefinition) {
          e.CanExecute = IPSxDesigner.FieldDescriptorCollectionControl.CurrentListView != null && IPSxDesigner.FieldDescriptorCollectionControl.CurrentListView.SelectedItems.Count > 0;
          return;
        }
        // One default definition among the selected rows keeps Cut disabled, because the loop
        // returns before CanExecute is set. Example: three rows selected, one with IsDefault,
        // leaves the command off. Each row is cast to BatchDefinition.
        if (hierarchicalData is SydaDor.BatchDefinitionCollection && IPSxDesigner.BatchDefinitionsProperties.CurrentListView != null && IPSxDesigner.BatchDefinitionsProperties.CurrentListView.SelectedItems.Count > 0) {
          foreach (object selectedItem in (System.Collections.IEnumerable)IPSxDesigner.BatchDefinitionsProperties.CurrentListView.SelectedItems) {
            if (((SydaDor.BatchDefinition)selectedItem).IsDefault)
            return;
          }
          e.CanExecute = IPSxDesigner.BatchDefinitionsProperties.CurrentListView.SelectedItems.Count > 0;
          return;
        }
        if (hierarchicalData is SydaDor.DocumentFieldsDefinition) {
          e.CanExecute = IPSxDesigner.FieldDescriptorCollectionControl.CurrentListView != null && IPSxDesigner.FieldDescriptorCollectionControl.CurrentListView.SelectedItems.Count > 0;
          return;
        }
        // Same rule as for batch definitions: a selected DocumentDefinition with IsDefault blocks
        // the cut.
        if (hierarchicalData is SydaDor.DocumentDefinitionCollection && IPSxDesigner.DocumentDefinitionsProperties.CurrentListView != null && IPSxDesigner.DocumentDefinitionsProperties.CurrentListView.SelectedItems.Count > 0) {
          foreach (object selectedItem in (System.Collections.IEnumerable)IPSxDesigner.DocumentDefinitionsProperties.CurrentListView.SelectedItems) {
            if (((SydaDor.DocumentDefinition)selectedItem).IsDefault)
            return;
          }
          e.CanExecute = IPSxDesigner.DocumentDefinitionsProperties.CurrentListView.SelectedItems.Count > 0;
          return;
        }
        if (hierarchicalData is SydaDor.PageDefinitionCollection && IPSxDesigner.PagesProperties.CurrentListView != null && IPSxDesigner.PagesProperties.CurrentListView.SelectedItems.Count > 0) {
          e.CanExecute = IPSxDesigner.PagesProperties.CurrentListView.SelectedItems.Count > 0;
          return;
        }
        if (hierarchicalData is SydaDor.OutputTypeCollection && IPSxDesigner.OutputTypesControl.CurrentListView != null) {
          e.CanExecute = IPSxDesigner.OutputTypesControl.CurrentListView.SelectedItems.Count > 0;
          return;
        }
        if (hierarchicalData is IPSxCore.FieldDescriptorCollection && IPSxDesigner.FieldDescriptorCollectionControl.CurrentListView != null) {
          e.CanExecute = IPSxDesigner.FieldDescriptorCollectionControl.CurrentListView.SelectedItems.Count > 0;
          return;
        }
        // Also reached when a listed collection type has a null list view or, for the batch,
        // document and page collections, no selected row; these cases use CanCopy, not CanCut.
        SydaDor.SimpleClipBoard.Instance.CanCopy(sender, e);
        return;
      }
      SydaDor.SimpleClipBoard.Instance.CanCut(sender, e);
    }
    /// <summary>
    /// In design mode, hands the cut to Cut with the list view tied to the first tree item's type,
    /// or to SimpleClipBoard.Cut when there is no selection or the type is not listed. Otherwise
    /// the sorted node selection goes into _clipboard with isCopy false, and each node stays
    /// IsMoving until a paste or ClearClipboard.
    /// </summary>
    private void OnCut(object sender, System.Windows.Input.ExecutedRoutedEventArgs e) {
      if (this.IsInDesignMode) {
        if (IPSxDesigner.DesignerHelper.ProjectTree.SelectedItems.Any<IPSxCore.IHierarchicalData>()) {
          IPSxCore.IHierarchicalData hierarchicalData = System.Linq.Enumerable.First<IPSxCore.IHierarchicalData>(IPSxDesigner.DesignerHelper.ProjectTree.SelectedItems);
          if (hierarchicalData is IPSxCore.ImageDefinitionCollection) {
            this.Cut(sender, IPSxDesigner.SampleListControl.CurrentListView);
            return;
          }
          if (hierarchicalData is SydaDor.PageDefinitionCollection) {
            this.Cut(sender, IPSxDesigner.PagesProperties.CurrentListView);
            return;
          }
          if (hierarchicalData is SydaDor.BatchFieldsDefinition) {
            this.Cut(sender, IPSxDesigner.FieldDescriptorCollectionControl.CurrentListView);
            return;
          }
          if (hierarchicalData is SydaDor.BatchDefinitionCollection) {
            this.Cut(sender, IPSxDesigner.BatchDefinitionsProperties.CurrentListView);
            return;
          }
          if (hierarchicalData is SydaDor.DocumentFieldsDefinition) {
            this.Cut(sender, IPSxDesigner.FieldDescriptorCollectionControl.CurrentListView);
            return;
          }
          if (hierarchicalData is SydaDor.DocumentDefinitionCollection) {
            this.Cut(sender, IPSxDesigner.DocumentDefinitionsProperties.CurrentListView);
            return;
          }
          if (hierarchicalData is IPSxCore.FieldDescriptorCollection) {
            this.Cut(sender, IPSxDesigner.FieldDescriptorCollectionControl.CurrentListView);
            return;
          }
          if (hierarchicalData is SydaDor.OutputTypeCollection) {
            this.Cut(sender, IPSxDesigner.OutputTypesControl.CurrentListView);
            return;
          }
          SydaDor.SimpleClipBoard.Instance.Cut(sender, e);
          return;
        }
        SydaDor.SimpleClipBoard.Instance.Cut(sender, e);
      }
      else {
        this.ClearClipboard();
        this.isCopy = false;
        System.Collections.Generic.List<IPSxCore.Node> sortedNodes = IPSxCore.NodeSelection.GetSortedNodes();
        if (sortedNodes == null || !sortedNodes.Any<IPSxCore.Node>())
          return;
        System.Collections.Generic.List<IPSxCore.Node> nodeList = new System.Collections.Generic.List<IPSxCore.Node>();
        // An image node is replaced by its RealParent, so the clipboard holds that node, not the
        // image itself.
        foreach (IPSxCore.Node node in sortedNodes)
          nodeList.Add(node.Type == IPSxCore.ItemType.Image ? node.RealParent : node);
        this._clipboard = nodeList.ToArray();
        // Each node's IsMoving is registered with UndoManager before it is set, so the flag change
        // can be undone.
        foreach (IPSxCore.Node node in this._clipboard) {
          IPSxCore.UndoManager.AddProperty(node, "IsMoving", (string)null);
          node.IsMoving = true;
        }
      }
    }
    /// <summary>
    /// Design-mode copy of every selected row of list. False as the third argument makes each row
    /// join SimpleClipBoard's list rather than replace it, after one clearing beforehand. Unlike
    /// Cut, the foreach casts each row, so every selected entry must be an IHierarchicalData.
    /// </summary>
    private void Copy(object sender, System.Windows.Controls.ListView list) {
      if (list == null || list.SelectedItems.Count < 1)
        return;
      this.disableUsingTree = true;
      this.ClearClipboard();
      SydaDor.SimpleClipBoard.Instance.ClearClippedList();
      foreach (IPSxCore.IHierarchicalData selectedItem in (System.Collections.IEnumerable)list.SelectedItems) {
        SydaDor.SimpleClipBoard.Instance.ClippedItem = selectedItem;
        SydaDor.SimpleClipBoard.Instance.Copy(sender, (System.Windows.Input.ExecutedRoutedEventArgs)null, false);
      }
      this.disableUsingTree = false;
      // As in Cut, ClippedItem goes back to the first tree selection, which must exist.
      SydaDor.SimpleClipBoard.Instance.ClippedItem = System.Linq.Enumerable.First<IPSxCore.IHierarchicalData>(IPSxDesigner.DesignerHelper.ProjectTree.SelectedItems);
    }
    private void OnCopy(object sender, System.Windows.Input.ExecutedRoutedEventArgs e) {
      // The system clipboard is emptied first in every mode, even when the handler later returns
      // without copying anything.
      System.Windows.Clipboard.Clear();
      // In navigation mode a current zone in the viewer takes priority and goes to the system
      // clipboard alone. Otherwise each usable selected node is cloned into _clipboard and its
      // image file is copied through CopyImage.
      if (this.IsInNavigationMode) {
        if (this.ImageViewer.CurrentZone != null) {
          this.ImageViewer.CurrentZone.CopyToClipBoard();
          return;
        }
        System.Collections.Generic.List<IPSxCore.Node> sortedNodes = IPSxCore.NodeSelection.GetSortedNodes();
        if (sortedNodes == null)
          return;
        this.ClearClipboard();
        SydaDor.SimpleClipBoard.Instance.ClearClippedList();
        // The array starts sized to the selection and full of nulls, and is replaced only if at
        // least one node is copied. Example: two selected nodes whose items both have errors leave
        // _clipboard as two nulls, and CanPaste then finds a null first node and keeps Paste
        // disabled.
        this._clipboard = new IPSxCore.Node[((System.Collections.Generic.IEnumerable<IPSxCore.Node>)sortedNodes).Count<IPSxCore.Node>()];
        // The progress window's cancel callback is OnCancelCopy, which discards _clipboard and
        // resets isCopy.
        RenvaVel.IdrsProgressWindow.Show(WPFLocalizeExtension.Engine.LocalizeDictionary.GetString("Copy"), WPFLocalizeExtension.Engine.LocalizeDictionary.GetString("Copying"), new System.Action(this.OnCancelCopy), (System.Windows.Window)this, 100, true, false);
        System.Collections.Generic.List<IPSxCore.Node> nodeList = new System.Collections.Generic.List<IPSxCore.Node>();
        foreach (IPSxCore.Node node in sortedNodes) {
          // Null nodes and nodes whose Item has an error are skipped. isCopy becomes true only
          // once a usable node is met, so a fully skipped selection keeps whatever value isCopy
          // had.
          if (node != null && !node.Item.HasError) {
            node.IsMoving = false;
            this.isCopy = true;
            IPSxCore.ItemType type = node.Type;
            if (type == IPSxCore.ItemType.Image) {
              // For an image, the stored clone is of its RealParent, and only when the image file
              // existed and was copied. False adds to SimpleClipBoard's list instead of clearing
              // it.
              if (this.CopyImage(sender, e, node.Item as IPSxCore.Image, false)) {
                IPSxCore.Node parentNode = node.RealParent;
                nodeList.Add(parentNode.Clone() as IPSxCore.Node);
              }
            }
            else {
              bool copied = true;
              // A page copies the image shown in ImageView when that view is visible, or else
              // page.GetBestImage(). A visible view with no image leaves copied true, so the page
              // is cloned without a file copy. Other node types are cloned without any file copy.
              if (type == IPSxCore.ItemType.Page) {
                IPSxCore.Page page = node.Item as IPSxCore.Page;
                if (page != null) {
                  if (((System.Windows.UIElement)this.ImageView).IsVisible) {
                    if (this.ImageView.Image != null)
                    copied = this.CopyImage(sender, e, this.ImageView.Image, false);
                  }
                  else
                  copied = this.CopyImage(sender, e, page.GetBestImage(), false);
                }
              }
              if (copied)
                nodeList.Add(node.Clone() as IPSxCore.Node);
            }
          }
        }
        if (nodeList.Any<IPSxCore.Node>())
        this._clipboard = nodeList.ToArray();
        RenvaVel.IdrsProgressWindow.Close();
      }
      else {
        // In design mode with the image viewer as source, a current zone is copied to both the
        // system clipboard and SimpleClipBoard. Without a zone, the current image of the first
        // tree item is copied as a file with clear set to true.
        if (e.Source == this.ImageViewer) {
          if (!IPSxDesigner.DesignerHelper.ProjectTree.SelectedItems.Any<IPSxCore.IHierarchicalData>())
            return;
          if (this.ImageViewer.CurrentZone != null) {
            this.ImageViewer.CurrentZone.CopyToClipBoard();
            SydaDor.SimpleClipBoard.Instance.Copy(sender, e, true);
            return;
          }
          this.disableUsingTree = true;
          IPSxCore.ImageDefinition currentImage = SydaDor.IHierarchicalDataExtensions.GetCurrentImage(System.Linq.Enumerable.First<IPSxCore.IHierarchicalData>(IPSxDesigner.DesignerHelper.ProjectTree.SelectedItems));
          if (currentImage != null)
            this.CopyImage(sender, e, currentImage.Image, true);
          this.disableUsingTree = false;
        }
        else if (IPSxDesigner.DesignerHelper.ProjectTree.SelectedItems.Count<IPSxCore.IHierarchicalData>() > 0) {
          // Uses the same type-to-list-view dispatch as OnCut, plus DataSourceTypeCollection and
          // ProjectParametersCollection, which only copy handles; unmatched types go to
          // SimpleClipBoard.
          IPSxCore.IHierarchicalData hierarchicalData = System.Linq.Enumerable.First<IPSxCore.IHierarchicalData>(IPSxDesigner.DesignerHelper.ProjectTree.SelectedItems);
          // Every selected sample image is copied with clear set to false after a single clearing,
          // so all of them stay on SimpleClipBoard. ClippedItem then returns to the tree
          // selection.
          if (hierarchicalData is IPSxCore.ImageDefinitionCollection && IPSxDesigner.SampleListControl.CurrentListView != null && IPSxDesigner.SampleListControl.CurrentListView.SelectedItems.Count > 0) {
            this.disableUsingTree = true;
            this.ClearClipboard();
            SydaDor.SimpleClipBoard.Instance.ClearClippedList();
            foreach (IPSxCore.ImageDefinition selectedItem in (System.Collections.IEnumerable)IPSxDesigner.SampleListControl.CurrentListView.SelectedItems) {
              if (selectedItem != null)
              this.CopyImage(sender, e, selectedItem.Image, false);
            }
            this.disableUsingTree = false;
            SydaDor.SimpleClipBoard.Instance.ClippedItem = System.Linq.Enumerable.First<IPSxCore.IHierarchicalData>(IPSxDesigner.DesignerHelper.ProjectTree.SelectedItems);
          }
          else if (hierarchicalData is SydaDor.PageDefinitionCollection)
          this.Copy(sender, IPSxDesigner.PagesProperties.CurrentListView);
          else if (hierarchicalData is SydaDor.BatchFieldsDefinition)
          this.Copy(sender, IPSxDesigner.FieldDescriptorCollectionControl.CurrentListView);
          else if (hierarchicalData is SydaDor.BatchDefinitionCollection)
          this.Copy(sender, IPSxDesigner.BatchDefinitionsProperties.CurrentListView);
          else if (hierarchicalData is SydaDor.DocumentFieldsDefinition)
          this.Copy(sender, IPSxDesigner.FieldDescriptorCollectionControl.CurrentListView);
          else if (hierarchicalData is SydaDor.DocumentDefinitionCollection)
          this.Copy(sender, IPSxDesigner.DocumentDefinitionsProperties.CurrentListView);
          else if (hierarchicalData is IPSxCore.FieldDescriptorCollection)
          this.Copy(sender, IPSxDesigner.FieldDescriptorCollectionControl.CurrentListView);
          else if (hierarchicalData is SydaDor.OutputTypeCollection)
          this.Copy(sender, IPSxDesigner.OutputTypesControl.CurrentListView);
          else if (hierarchicalData is SydaDor.DataSourceTypeCollection)
          this.Copy(sender, IPSxDesigner.DataSourceTypesProperties.CurrentListView);
          else if (hierarchicalData is SydaDor.ProjectParametersCollection)
          this.Copy(sender, IPSxDesigner.ProjectParametersControl.CurrentListView);
          else
          SydaDor.SimpleClipBoard.Instance.Copy(sender, e, true);
        }
        else
        SydaDor.SimpleClipBoard.Instance.Copy(sender, e, true);
      }
    }
    /// <summary>
    /// Cancel callback for the copy progress window: drops _clipboard, whatever it holds at that
    /// point, and leaves copy mode.
    /// </summary>
    private void OnCancelCopy() {
      this._clipboard = (IPSxCore.Node[])null;
      this.isCopy = false;
      RenvaVel.IdrsProgressWindow.Close();
    }
    /// <summary>
    /// Cancel callback for the paste progress window; it only closes the window.
    /// </summary>
    private void OnCancelPaste() {
      RenvaVel.IdrsProgressWindow.Close();
    }
    /// <summary>
    /// Copies image's file into a fresh folder under FileIO.GetTempPath() and puts an
    /// ImageDefinition pointing at that copy, not at the original, on SimpleClipBoard. Returns
    /// false without touching the clipboard when the file is missing, and image must not be null.
    /// clear is passed on to SimpleClipBoard.Copy; callers copying several images pass false after
    /// clearing once.
    /// </summary>
    private bool CopyImage(object sender, System.Windows.Input.ExecutedRoutedEventArgs e, IPSxCore.Image image, bool clear = true) {
      string pathOnDisk = image.PathOnDisk;
      if (!System.IO.File.Exists(pathOnDisk))
        return false;
      string fileName = System.IO.Path.GetFileName(pathOnDisk);
      // The temp copy keeps the file name inside a folder of its own, so images with the same name
      // stay apart there.
      string tempFolder = System.IO.Path.Combine(IPSxCore.FileIO.GetTempPath(), System.Guid.NewGuid().ToString("N"));
      System.IO.Directory.CreateDirectory(tempFolder);
      IPSxCore.FileIO.CopyFile(pathOnDisk, System.IO.Path.Combine(tempFolder, fileName), IPSxCore.CopyFlags.Overwrite, (System.Collections.Generic.IEnumerable<string>)null, 5);
      // The definition is built detached, with a null collection argument.
      IPSxCore.ImageDefinition imageDefinition = new IPSxCore.ImageDefinition(System.IO.Path.Combine(tempFolder, fileName), (IPSxCore.ImageDefinitionCollection)null);
      SydaDor.SimpleClipBoard.Instance.ClippedItem = (IPSxCore.IHierarchicalData)imageDefinition;
      SydaDor.SimpleClipBoard.Instance.Copy(sender, e, clear);
      return true;
    }
    /// <summary>
    /// Needs IsReady(), PastePermission and, when VelvaNia() holds, a hidden mnAppInfo; design mode
    /// defers to SimpleClipBoard. Otherwise _clipboard must be non-empty with a non-null first
    /// node, and ItemPath.Node must be non-null.
    /// </summary>
    private void CanPaste(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e) {
      if (!this.IsReady() || !this.PastePermission)
        return;
      if (IPSxCore.SystemVariables.VelvaNia() && ((System.Windows.UIElement)this.mnAppInfo).IsVisible)
        return;
      if (this.IsInDesignMode) {
        SydaDor.SimpleClipBoard.Instance.CanPaste(sender, e);
        return;
      }
      if (this._clipboard == null || !((System.Collections.Generic.IEnumerable<IPSxCore.Node>)this._clipboard).Any<IPSxCore.Node>() || !this.IsReady()) {
        e.CanExecute = false;
        return;
      }
      IPSxCore.Node node1 = this.ItemPath.Node;
      IPSxCore.Node node2 = System.Linq.Enumerable.First<IPSxCore.Node>((System.Collections.Generic.IEnumerable<IPSxCore.Node>)this._clipboard);
      if (node1 == null || node2 == null) {
        e.CanExecute = false;
      }
      else {
        // Only the first clipboard node is checked. A node of the same type as the target is
        // allowed, and so are these clipboard/target pairs: Batch on Root, Document on Batch, Page
        // on Document, Image on Page and Image on Document. Example: pages onto a document pass,
        // while pages onto a batch fail.
        if (node2.Type == node1.Type) {
          e.CanExecute = true;
        }
        else {
          if (node2.Type == IPSxCore.ItemType.Batch && node1.Type == IPSxCore.ItemType.Root) {
            e.CanExecute = true;
            return;
          }
          if (node2.Type == IPSxCore.ItemType.Document && node1.Type == IPSxCore.ItemType.Batch) {
            e.CanExecute = true;
            return;
          }
          if (node2.Type == IPSxCore.ItemType.Page && node1.Type == IPSxCore.ItemType.Document) {
            e.CanExecute = true;
            return;
          }
          if (node2.Type == IPSxCore.ItemType.Image && node1.Type == IPSxCore.ItemType.Page) {
            e.CanExecute = true;
            return;
          }
          if (node2.Type == IPSxCore.ItemType.Image && node1.Type == IPSxCore.ItemType.Document) {
            e.CanExecute = true;
            return;
          }
          e.CanExecute = false;
        }
      }
    }
    /// <summary>
    /// Design mode hands off to SimpleClipBoard. Otherwise the _clipboard nodes are moved (after a
    /// cut) or cloned (after a copy) into a container chosen from the selection, under one undo
    /// change. Each node is then finalized, managed batch status is updated, and the view goes to
    /// the first pasted node.
    /// </summary>
    private void OnPaste(object sender, System.Windows.Input.ExecutedRoutedEventArgs e) {
      if (this.IsInDesignMode) {
        SydaDor.SimpleClipBoard.Instance.Paste(sender, e);
      }
      else {
        RenvaVel.IdrsProgressWindow.Show(WPFLocalizeExtension.Engine.LocalizeDictionary.GetString("Paste"), WPFLocalizeExtension.Engine.LocalizeDictionary.GetString("Pasting"), new System.Action(this.OnCancelPaste), (System.Windows.Window)this, 100, true, false);
        IPSxCore.Node node1 = this.SelectedItem;
        IPSxCore.Node node2 = this._clipboard[0];
        // Pasting a cut onto the node that was cut only clears the IsMoving flags; _clipboard is
        // kept, so the cut can still be pasted elsewhere.
        if (!this.isCopy && node2 == node1) {
          foreach (IPSxCore.Node node3 in this._clipboard)
            node3.IsMoving = false;
          RenvaVel.IdrsProgressWindow.Close();
        }
        else {
          // For a move, image nodes on both sides are normalized to their RealParent, matching
          // what OnCut stored.
          if (!this.isCopy) {
            if (node2.Type == IPSxCore.ItemType.Image)
            node2 = node2.RealParent;
            if (node1 != null && node1.Type == IPSxCore.ItemType.Image)
            node1 = node1.RealParent;
          }
          // node4 is the container and node1 the sibling to insert after. The selection is used
          // when it can contain the first clipboard node, otherwise its RealParent, and root when
          // neither exists.
          IPSxCore.Node node4;
          if (node1 == null) {
            node4 = this.SelectedItem;
          }
          else {
            node4 = node1.CanContains(node2, (IPSxCore.Node)null) ? node1 : node1.RealParent;
          }
          if (node4 == null)
            node4 = this.root;
          // When that container cannot hold the node, a container of the same type becomes the
          // sibling and its Parent the container. Otherwise the selection is tried against the
          // un-normalized _clipboard[0]. If that fails as well, an error is shown and nothing is
          // pasted.
          if (!node4.CanContains(node2, (IPSxCore.Node)null)) {
            if (node2.Type == node4.Type) {
              node1 = node4;
              node4 = node4.Parent;
            }
            else {
              if (node1 == null || !node1.CanContains(this._clipboard[0], (IPSxCore.Node)null)) {
                RenvaVel.IdrsProgressWindow.Close();
                // ErrPaste receives the node's type name and name, a line break, then the
                // container's type name and name. The progress window is closed before the message
                // box opens.
                RenvaVel.CMessageBox.Show(string.Format(WPFLocalizeExtension.Engine.LocalizeDictionary.GetString("ErrPaste"), (object)node2.TypeName, (object)node2.Name, (object)System.Environment.NewLine, (object)node4.TypeName, (object)node4.Name), "", RenvaVel.eMessageBoxButton.OK, RenvaVel.eMessageBoxImage.Error, RenvaVel.eMessageBoxResult.None);
                return;
              }
              node4 = node1;
              node1 = (IPSxCore.Node)null;
            }
          }
          IPSxCore.Node[] nodeArray;
          // A copy inserts fresh clones, so the _clipboard nodes themselves are never inserted and
          // the same copy can be pasted again. node2 follows the first clone, so Goto lands on the
          // pasted item.
          if (this.isCopy) {
            nodeArray = IPSxCore.Node.Clone((System.Collections.Generic.IEnumerable<IPSxCore.Node>)this._clipboard);
            node2 = nodeArray[0];
          }
          else
          nodeArray = this._clipboard;
          // The undo change is recorded before any node is added; progress counts one step per
          // node.
          IPSxCore.UndoManager.AddChange((System.Collections.Generic.IEnumerable<IPSxCore.Node>)nodeArray, (string)null);
          RenvaVel.IdrsProgressWindow.Instance.Start(WPFLocalizeExtension.Engine.LocalizeDictionary.GetString("Pasting"), (double)nodeArray.Length);
          int index1 = 0;
          foreach (IPSxCore.Node node3 in nodeArray) {
            RenvaVel.IdrsProgressWindow.Instance.Set((double)index1++);
            RenvaVel.IdrsProgressWindow.Instance.SetMessage(node3.Name);
            IPSxCore.Node node5 = node3;
            // A moved node is added after node1 in node4. For a copy, a clone that is node4 itself
            // is inserted at node1's index when node1 matches node2's type; otherwise the whole
            // array is added.
            if (!this.isCopy) {
              if (node5.Type == IPSxCore.ItemType.Image)
              node5 = node5.RealParent;
              node4.AddAfter(node5, node1, this.isCopy);
            }
            else if (node5 != node4)
            node4.AddAfter(node5, node1, this.isCopy);
            else if (node1.Type == node2.Type)
            node4.Insert(node1.Index, node5, this.isCopy);
            else
            node4.Add((System.Collections.Generic.IEnumerable<IPSxCore.Node>)nodeArray, (IPSxCore.Node)null, this.isCopy);
            // Every pasted node goes through FinalizeCreation, whichever branch added it.
            SydaDor.Project.Current.FinalizeCreation((object)node5, (IPSxCore.SetIsCreatingFct)null);
            SydaDor.IManagedProjectService localService = SydaDor.ManagedProjectServiceFacade.LocalService;
            // With a local managed service, each pasted batch must have a managed batch record, or
            // an exception is thrown in the middle of the paste. Its status becomes Finished with
            // the entry closed, except that a Failed batch is restarted as Started, with the entry
            // left open and an "ActivityRestarted" comment. The current user's Id is recorded.
            if (localService != null && node5.Type == IPSxCore.ItemType.Batch) {
              SydaDor.ManagedBatch managedBatch = SydaDor.ManagedProjectServiceFacade.GetManagedBatch(node5.Item.Guid, false);
              if (managedBatch == null)
              throw new System.Exception(WPFLocalizeExtension.Engine.LocalizeDictionary.GetString("ManagedBatchNodeError"));
              IPSxCore.ActivityStatus status = IPSxCore.ActivityStatus.Finished;
              string comment = WPFLocalizeExtension.Engine.LocalizeDictionary.GetString("Finish");
              bool closeEntry = true;
              if (managedBatch.CurrentActivityStatus == IPSxCore.ActivityStatus.Failed) {
                status = IPSxCore.ActivityStatus.Started;
                closeEntry = false;
                comment = WPFLocalizeExtension.Engine.LocalizeDictionary.GetString("ActivityRestarted");
              }
              localService.UpdateManagedBatch(managedBatch, status, ((IPSxCore.HierarchicalData)SydaDor.ProjectManager.CurrentUser).Id, comment, closeEntry);
            }
          }
          // With tree focus, the original clipboard nodes are deselected; after a copy these are
          // the originals, not the pasted clones. Otherwise the list is updated, takes focus and
          // clears its selection.
          if (this._treeHasFocus) {
            foreach (IPSxCore.Node node3 in this._clipboard)
              node3.IsSelected = false;
          }
          else {
            this.List.Update();
            ((System.Windows.UIElement)this.List).Focus();
            this.List.ClearSelection();
          }
          this.Goto(node2, true);
          // A cut clipboard is used up by one paste: ClearClipboard resets IsMoving and drops the
          // nodes. A copy clipboard is kept.
          if (!this.isCopy)
            this.ClearClipboard();
          RenvaVel.IdrsProgressWindow.Close();
        }
      }
    }
    /// <summary>
    /// When ImageView is visible, only the shown image rotates by angle degrees, and then the
    /// window is invalidated. Otherwise each selected node gets a RotateChange, all grouped into
    /// one ChangeCollection added to UndoManager as a single entry, and that branch returns without
    /// InvalidateVisual. With neither, only invalidation happens.
    /// </summary>
    private void Rotate(int angle) {
      if (((System.Windows.UIElement)this.ImageView).IsVisible) {
        this.ImageView.Rotate(angle);
      }
      else if (this.SelectedItems != null) {
        IPSxCore.ChangeCollection changeCollection = new IPSxCore.ChangeCollection(0);
        foreach (IPSxCore.Node node in this.SelectedItems)
          changeCollection.Add((IPSxCore.Change)new IPSxCore.RotateChange(node, angle));
        IPSxCore.UndoManager.Add((IPSxCore.Change)changeCollection);
        return;
      }
      this.InvalidateVisual();
    }
    private void OnRotateLeft(object sender, System.Windows.Input.ExecutedRoutedEventArgs e) {
      // 270 is the quarter turn opposite to OnRotateRight's 90, since 270 equals -90 modulo 360.
      this.Rotate(270);
    }
    private void OnRotateRight(object sender, System.Windows.Input.ExecutedRoutedEventArgs e) {
      this.Rotate(90);
    }
    private void OnRotate180(object sender, System.Windows.Input.ExecutedRoutedEventArgs e) {
      this.Rotate(180);
    }
    private void OnRotateAuto(object sender, System.Windows.Input.ExecutedRoutedEventArgs e) {
      // Automatic rotation works only on the image view; with the view hidden the command does
      // nothing.
      if (!((System.Windows.UIElement)this.ImageView).IsVisible)
        return;
      this.ImageView.OnRotateAuto(sender, e);
    }
    /// <summary>
    /// Ignored in design mode. The selection is copied with ToArray before it goes to UndoManager,
    /// so later selection changes do not alter the undelete list.
    /// </summary>
    private void OnUndelete(object sender, System.Windows.Input.ExecutedRoutedEventArgs e) {
      if (this.IsInDesignMode)
        return;
      IPSxCore.UndoManager.AddUndelete((System.Collections.Generic.IEnumerable<IPSxCore.Node>)this.SelectedItems.ToArray<IPSxCore.Node>(), (string)null);
    }
    private void CanAddZoneToCurrent(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e) {
      IPSxCore.Node selectedItem = this.SelectedItem;
      // Enabled only with a pending temporary zone, DesignPermission, and a selected page or image
      // node.
      e.CanExecute = this.IsReady() && IPSxCore.Selection.Instance.CurrentTemporaryZone != null && (this.DesignPermission && selectedItem != null) && (selectedItem.Type == IPSxCore.ItemType.Page || selectedItem.Type == IPSxCore.ItemType.Image);
    }
    /// <summary>
    /// Returns, in AllOperations order, each operation whose Zones is non-null and whose Guid
    /// appears in image.Operations; the list is empty when none match.
    /// </summary>
    private static System.Collections.Generic.List<IPSxCore.Settings> GetExtractSettings(IPSxCore.Image image) {
      System.Collections.Generic.List<IPSxCore.Settings> list = new System.Collections.Generic.List<IPSxCore.Settings>();
      foreach (IPSxCore.Settings settings in SydaDor.Project.Current.AllOperations) {
        if (settings.Zones != null && ((System.Collections.Generic.IEnumerable<System.Guid>)image.Operations).Contains<System.Guid>(settings.Guid))
          list.Add(settings);
      }
      return list;
    }
    /// <summary>
    /// Makes the viewer's current temporary zone permanent inside the Zones of an extract-settings
    /// operation. If the image has no linked operation, a new one is created and linked; otherwise
    /// the one selected in operationsTree is used, or else the first linked one. A first entry that
    /// is not ExtractSettings ends the handler.
    /// </summary>
    private void OnAddZoneToCurrent(object sender, System.Windows.Input.ExecutedRoutedEventArgs e) {
      IPSxCore.Image image = RenvaVel.ImageViewer.Instance.Image;
      if (image == null || !((System.Windows.UIElement)RenvaVel.ImageViewer.Instance).IsVisible)
        return;
      IPSxCore.Zone currentZone = this.ImageView.CurrentZone;
      if (currentZone == null || !currentZone.IsTemporary)
        return;
      DraneTia.ExtractSettings settings;
      System.Collections.Generic.List<IPSxCore.Settings> extractSettings = MainWindow.GetExtractSettings(image);
      if (extractSettings.Count == 0) {
        DraneTia.ExtractSettings newSettings = DraneTia.ExtractDataFactory.MyCreateSettings();
        ((IPSxCore.HierarchicalData)newSettings).Parent = (IPSxCore.IHierarchicalData)SydaDor.Project.Current.Operations;
        extractSettings.Add((IPSxCore.Settings)newSettings);
        image.AddOperation(((IPSxCore.Settings)newSettings).Guid);
        settings = newSettings;
      }
      else if (this.operationsTree.SelectedItem is DraneTia.ExtractSettings)
      settings = this.operationsTree.SelectedItem as DraneTia.ExtractSettings;
      else
      settings = System.Linq.Enumerable.First<IPSxCore.Settings>((System.Collections.Generic.IEnumerable<IPSxCore.Settings>)extractSettings) as DraneTia.ExtractSettings;
      if (settings == null)
        return;
      IPSxCore.ZoneCollection parent = ((IPSxCore.HierarchicalData)currentZone).Parent as IPSxCore.ZoneCollection;
      if (parent != null) {
        int index = 0;
        // Every temporary zone in the same collection is moved to settings.Zones. The index is not
        // advanced after a move: if the move takes the zone out of parent, the next zone has slid
        // into that slot; if it does not, the zone's Parent now equals settings.Zones, so the next
        // pass steps past it.
        while (index < parent.Count) {
          if (parent[index].IsTemporary && (!object.ReferenceEquals((object)((IPSxCore.HierarchicalData)parent[index]).Parent, (object)settings.Zones)))
          ((IPSxCore.HierarchicalData)parent[index]).Parent = (IPSxCore.IHierarchicalData)settings.Zones;
          else
          ++index;
        }
      }
      // A zone with no parent is attached to settings.Zones directly.
      if (((IPSxCore.HierarchicalData)currentZone).Parent == null)
        ((IPSxCore.HierarchicalData)currentZone).Parent = (IPSxCore.IHierarchicalData)settings.Zones;
      // The zone is named with the "Zone" prefix within its parent and marked permanent. Then the
      // tree, the viewer's zones and the selection are refreshed, the project is refactored, and
      // CurrentTemporaryZone is cleared, which disables CanAddZoneToCurrent.
      IPSxCore.IHierarchicalDataExtensions.GenerateName((IPSxCore.IHierarchicalData)currentZone, "Zone", ((IPSxCore.HierarchicalData)currentZone).Parent);
      currentZone.IsTemporary = false;
      this.operationsTree.SetImage(image, true);
      this.operationsTree.ForceUpdate();
      this.ImageView.Zones = settings.Zones;
      this.operationsTree.SelectItem((IPSxCore.IHierarchicalData)currentZone, false);
      SydaDor.Project.Current.Refactor();
      IPSxCore.Selection.Instance.CurrentTemporaryZone = (IPSxCore.Zone)null;
    }
    /// <summary>
    /// Opens WizardControl as a 640 by 540 dialog for the current zone, temporary or not. settings
    /// is chosen as in OnAddZoneToCurrent but never created: with no linked operation, or a first
    /// one that is not ExtractSettings, the wizard receives null.
    /// </summary>
    private void zoneWizard_Executed(object sender, System.Windows.Input.ExecutedRoutedEventArgs e) {
      IPSxCore.Image image = RenvaVel.ImageViewer.Instance.Image;
      if (image == null || !((System.Windows.UIElement)RenvaVel.ImageViewer.Instance).IsVisible)
        return;
      IPSxCore.Zone currentZone = this.ImageView.CurrentZone;
      if (currentZone == null)
        return;
      DraneTia.ExtractSettings settings = (DraneTia.ExtractSettings)null;
      System.Collections.Generic.List<IPSxCore.Settings> extractSettings = MainWindow.GetExtractSettings(image);
      if (extractSettings.Count != 0) {
        if (this.operationsTree.SelectedItem is DraneTia.ExtractSettings)
        settings = this.operationsTree.SelectedItem as DraneTia.ExtractSettings;
        else
        settings = System.Linq.Enumerable.First<IPSxCore.Settings>((System.Collections.Generic.IEnumerable<IPSxCore.Settings>)extractSettings) as DraneTia.ExtractSettings;
      }
      new IPSxDesigner.WizardControl(currentZone, settings).ShowDialog(640, 540, (System.Windows.Window)null);
    }
    /// <summary>
    /// Enabled by the "Design" permission alone, whatever the image or zone state.
    /// </summary>
    private void zoneWizard_CanExecute(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e) {
      e.CanExecute = SydaDor.SecurityManager.HasPermissions(new string[1]{"Design"});
    }
  }
}
