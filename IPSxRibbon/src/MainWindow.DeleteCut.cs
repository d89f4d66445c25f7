/*
 * Implements delete and cut for the main window in two modes: designer mode, where project
 * definitions are removed from the project tree or from the list view that shows a collection's
 * rows, and the node view, where nodes are deleted on a worker thread with a progress window. In
 * designer mode, DesignerDelete routes each collection node to its list view, confirms with the
 * user, records a RemoveHierarchicalChange per item, and calls Remove to pick the next tree
 * selection. The node path filters the selection, keeps any pending cut in _clipboard consistent,
 * and either hands not-yet-deleted items to UndoManager.AddDelete or starts a Delete thread.
 * FinalizeDelete restores the UI after that thread's work. The isDeleting flag is shared by both
 * paths, and Delete() checks it to ignore re-entrant calls.
 */
using Microsoft.Win32;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Messaging;
using System.Security.Principal;
using System.ServiceProcess;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;
using System.Xaml;
using System.Xml.Schema;
using System.Xml.Serialization;
using IPSx.Api;
using RenvaVel;
using IPSxCore;
using IPSxDesigner;
using NorbeTo;
using DraneTia;
using SydaDor;
using WPFLocalizeExtension.Engine;
using System.Reflection;

namespace IPSxRibbon
{
  partial class MainWindow
  {
    #region Delete

    /// <summary>
    /// Routed handler for the designer delete command; key presses are ignored unless the project
    /// tree holds keyboard focus, so a Delete key typed into another control does not remove tree
    /// items.
    /// </summary>
    private void DesignerDelete(object sender, RoutedEventArgs e)
    {
      if (!IsInDesignMode)
      {
        return;
      }

      	if (e is KeyboardEventArgs && !DesignerHelper.ProjectTree.IsKeyboardFocusWithin)
      	{
        	return;
      	}

      DesignerDelete();
    }

    /// <summary>
    /// Asks for confirmation of a multi-item delete by formatting count into the "MultipleDelete"
    /// text (for example 3 gives that text with 3 in it); returns true only when the user answers
    /// Yes.
    /// </summary>
    private bool MessageDelete(int count)
    {
      var message = String.Format(LocalizeDictionary.GetString("MultipleDelete"), count);

      var ret = CMessageBox.Show(this, message, 
        LocalizeDictionary.GetString("ConfirmDeleteTitle"), 
        eMessageBoxButton.YesNo, eMessageBoxImage.Question);

      return ret == eMessageBoxResult.Yes;
    }

    /// <summary>
    /// Deletes the selected rows of a collection's list view: nothing happens for a null list or an
    /// empty selection, several rows need one shared confirmation, and a single row goes through
    /// the normal confirming path.
    /// </summary>
    private void DesignerDelete(System.Windows.Controls.ListView list)
    {
      if (list == null)
      {
        return;
      }

      if (list.SelectedItems.Count < 1)
      {
        return;
      }

      int nbSelectedItems = list.SelectedItems.Count;
      if (nbSelectedItems > 1)
      {
        if (!MessageDelete(nbSelectedItems))
        {
          return;
        }
        // The selection is copied first because each deletion can change list.SelectedItems, and
        // changing a collection while foreach walks it throws.
        List<IHierarchicalData> lstToDel = new List<IHierarchicalData>();
        foreach (IHierarchicalData item in list.SelectedItems)
        {
          lstToDel.Add(item);
        }

        foreach (IHierarchicalData item in lstToDel)
        {
          // silent is true because the user already confirmed all rows at once above.
          DesignerDelete(item, true);
        }

        return;
      }

      DesignerDelete(list.SelectedItems[0] as IHierarchicalData);
    }

    /// <summary>
    /// Deletes itemToDelete, or the first tree selection when none is given; silent skips the
    /// confirmation. A collection node is never deleted itself; its type decides which list view's
    /// selected rows are deleted instead. FieldDescriptorCollectionControl serves three of these
    /// types.
    /// </summary>
    private void DesignerDelete(IHierarchicalData itemToDelete = null, bool silent = false)
    {
      var data = itemToDelete ?? DesignerHelper.ProjectTree.SelectedItems.FirstOrDefault();
      if (data == null)
      {
        return;
      }

      // Backward compatibility with standard menu command
      // ImageDefinition within ImageDefinitionCollection
      if (data is ImageDefinitionCollection)
      {
        DesignerDelete(SampleListControl.CurrentListView);
        return;
      }

      // PageDefinition within PageDefinitionCollection
      if (data is PageDefinitionCollection)
      {
        DesignerDelete(PagesProperties.CurrentListView);
        return;
      }

      // BatchField within BatchFields
      if (data is BatchFieldsDefinition)
      {
        DesignerDelete(FieldDescriptorCollectionControl.CurrentListView);
        return;
      }

      // BatchDefinition within BatchDefinitionCollection
      if (data is BatchDefinitionCollection)
      {
        DesignerDelete(BatchDefinitionsProperties.CurrentListView);
        return;
      }

      // DocumentField within DocumentFields
      if (data is DocumentFieldsDefinition)
      {
        DesignerDelete(FieldDescriptorCollectionControl.CurrentListView);
        return;
      }

      // DocumentDefinition within DocumentDefinitionCollection
      if (data is DocumentDefinitionCollection)
      {
        DesignerDelete(DocumentDefinitionsProperties.CurrentListView);
        return;
      }

      // FieldDescriptor within FieldDescriptorCollection (free field names)
      if (data is FieldDescriptorCollection)
      {
        DesignerDelete(FieldDescriptorCollectionControl.CurrentListView);
        return;
      }

      // ProjectParameter within ProjectParametersCollection
      if (data is ProjectParametersCollection)
      {
        DesignerDelete(ProjectParametersControl.CurrentListView);
        return;
      }

      // DataSourceType within DataSourceTypeCollection
      if (data is DataSourceTypeCollection)
      {
        DesignerDelete(DataSourceTypesProperties.CurrentListView);
        return;
      }

      // OutputType within OutputTypeCollection
      if (data is OutputTypeCollection)
      {
        // Each selected output is deleted through the generic branch, since an OutputType is not
        // an OutputTypeCollection.
        bool useConnect = false;
        // Checked before deletion, stopping at the first output that has the
        // "ConnectorDrareNo" destination. Only then are the project's data sources refreshed
        // afterwards.
        var outputsToDelete = OutputTypesControl.CurrentListView.SelectedItems.Cast<OutputType>().ToArray();
        foreach (var outputType in outputsToDelete)
        {
          useConnect = outputType.Destinations.Any(d => d.Name == "ConnectorDrareNo");
          if (useConnect)
            break;
        }
        var multiple = outputsToDelete.Length;
        if (multiple > 1)
        {
          if (MessageDelete(multiple))
          {
            foreach (var outputType in outputsToDelete)
            {
              DesignerDelete(outputType, true);
            }
          }
        }
        else if (multiple == 1)
        {
          DesignerDelete(outputsToDelete[0]);
        }

        // Data sources are refreshed only when a deleted output had the connector destination;
        // even when the user cancels the multi-delete prompt, this check still runs.
        if (!useConnect)
          return;

        if (Project.Current != null)
          Project.Current.UpdateDataSources(true);
        return;
      }
      {
        // Generic branch; Settings nodes show their LocalizedName in the prompt, other nodes their
        // DisplayName.
        var settings = data as Settings;
        var name = settings != null ? settings.LocalizedName : data.DisplayName;
        var usesFingerPrint = false;
        // image is only non-null when an item was passed in, so the fingerprint check and the
        // current-image unload below do not apply to tree selections; for those, fingerprint use
        // is gathered per selected PageDefinition in the loop further down.
        var image = itemToDelete as ImageDefinition;
        if (image != null && (itemToDelete.Parent != null && itemToDelete.Parent.Parent != null))
        {
          var page = itemToDelete.Parent.Parent as PageDefinition;
          usesFingerPrint = page != null && page.EnableFingerPrint;
        }

        // Set before the prompt so Delete() ignores calls while this runs; every exit below,
        // including a cancelled prompt, clears it again.
        isDeleting = true;
        if (!silent)
        {
          string strTitle;
          // The multi-delete wording is used only when deleting from the tree with more than one
          // node selected; a passed-in item always gets "Delete <name>?".
          if (itemToDelete == null && DesignerHelper.ProjectTree.SelectedItems.Count() > 1)
          {
            strTitle = String.Format(LocalizeDictionary.GetString("MultipleDelete"), DesignerHelper.ProjectTree.SelectedItems.Count());
          }
          else
          {
            strTitle = LocalizeDictionary.GetString("Delete") + " " + name + "?";
          }

          if (CMessageBox.Show(this, strTitle, LocalizeDictionary.GetString("ConfirmDeleteTitle"), eMessageBoxButton.YesNo, eMessageBoxImage.Question) != eMessageBoxResult.Yes)
          {
            isDeleting = false;
            return;
          }
        }

        // Unload the image if deleted.
        if (image != null && image.PathOnDisk != null && Project.Current.CurrentImage?.PathOnDisk != null
            && Project.Current.CurrentImage.PathOnDisk.Equals(image.PathOnDisk))
        {
          Project.Current.CurrentImage = null;
        }

        if (itemToDelete == null)
        {
          // Multiple items through tree.
          foreach (var selection in DesignerHelper.ProjectTree.Tree.SelectedItems.ToArray())
          {
            var page = selection as PageDefinition;
            usesFingerPrint |= page != null && page.EnableFingerPrint;
            // The index is read before removal and kept in the change, so Remove and a later redo
            // can find the sibling that followed the item.
            var index = selection.Parent.Children.IndexOf(selection);
            
            // Undo/Redo Support
            var change = new RemoveHierarchicalChange(selection);
            // Each item gets its own undo entry, so undoing a multi-delete restores one item per
            // step.
            change.RedoEvent += RedoRemoveHierarchical;
            change.UndoEvent += UndoRemoveHierarchical;
            UndoManager.Add(change);

            Remove(selection, index);

          }
        }
        else
        {
          // A passed-in item is expected to have a parent here, since its index among the parent's
          // children is read directly.
          var index = itemToDelete.Parent.Children.IndexOf(itemToDelete);
          
          // Undo/Redo Support
          var change = new RemoveHierarchicalChange(itemToDelete);
          change.RedoEvent += RedoRemoveHierarchical;
          change.UndoEvent += UndoRemoveHierarchical;
          UndoManager.Add(change);
          
          Remove(itemToDelete, index);

        }

        isDeleting = false;
        // Fingerprints are reset only when a deleted image sat under a fingerprinted page or a
        // deleted page had fingerprinting on; Refactor runs after every deletion that reached this
        // point.
        if (Project.Current != null & usesFingerPrint)
        {
          Project.Current.ResetFingerPrint();
        }

        if (Project.Current != null)
        {
          Project.Current.Refactor();
        } 
      }
    }

    /// <summary>
    /// Undo handler: switches the tree to single selection and reselects the restored item, except
    /// ProjectParameter items, which are left unselected.
    /// </summary>
    private static void UndoRemoveHierarchical(object sender, ContainerEventArgs e)
    {
      DesignerHelper.ProjectTree.Tree.SelectionMode = SelectionModalities.Single;

      if (e.Item is ProjectParameter)
        return;

      DesignerHelper.SelectItem(e.Item as IHierarchicalData);
    }

    /// <summary>
    /// Redo handler: repeats the removal bookkeeping with the index stored in the change; it does
    /// nothing unless the sender is a RemoveHierarchicalChange and the item is IHierarchicalData.
    /// </summary>
    private void RedoRemoveHierarchical(object sender, ContainerEventArgs e)
    {
      RemoveHierarchicalChange change = sender as RemoveHierarchicalChange;
      if (change == null)
      {
        return;
      }

      IHierarchicalData item = e.Item as IHierarchicalData;
      if (item == null)
      {
        return;
      }
      Remove(item, change.Index);
    }

    /// <summary>
    /// Remove an item from the tree(removing may trigger deleting).
    /// </summary>
    /// <param name="data"></param>
    /// <param name="index"></param>
    /// <remarks>Added for Undo/Redo management. Eventual processing should be optimized.</remarks>
    private void Remove(IHierarchicalData data, int index)
    {
      // The choice below relies on data no longer being in Parent.Children, so the entry at its
      // former index is the sibling that followed it.
      IHierarchicalData newSelection = null;

      // Parent deletion may trigger further deletion
      if (data.Parent != null && data.Parent.Children.Count == 0)
      {
        newSelection = data.Parent;
        // Preventive measure
        newSelection.Update();
      }

      // Zone special case because index =/= from IndexOf.
      if (data is Zone)
      {
        // Zones: with none left, the nearest Settings ancestor is selected; otherwise the zone now
        // at index, or the one before it when index is past the end. Example: two zones remain and
        // index is 2, so Children[1] is chosen.
        var zone = data as Zone;
        if (zone.Parent != null)
        {
          // If zone is last element, get first parent.            
          if (zone.Parent.Children.Count == 0)
          {
            newSelection = data.FindAncestorOfType<Settings>();
          }
          // If zone is not last element, get the next zone.
          else if (index < zone.Parent.Children.Count)
          {
            newSelection = zone.Parent.Children[index] as Zone;
          }
          // Zone was the last one and its removal is undone. Get the previous parameter. 
          else if (zone.Parent.Children.Count > 0)
          {
            newSelection = zone.Parent.Children[index - 1] as Zone;
          }
        }
      }
      // Handle every other cases.
      else if (data.Parent != null)
      {
        // Other items: with 3 children left, index 1 selects the former third child now at 1,
        // while index 3 falls through to the last child.
        var count = data.Parent.Children.Count;

        if (count == 0)
        {
          newSelection = data.Parent;
        }
        // Selection is an element within an ordered list.
        else if (index >= 0 && index < count)
        {
          newSelection = data.Parent.Children[index] as IHierarchicalData;
        }
        // Last element
        else if (count > 0)
        {
          newSelection = data.Parent.Children.OfType<IHierarchicalData>().Last();
        }
      }

      if (data.Parent != null)
      {
        // Only these six collection types are refreshed after losing a child; other parents are
        // left as they are.
        if (data.Parent is ScriptTypeCollection)
        {
          ((ScriptTypeCollection)data.Parent).Update();
        }
        else if (data.Parent is OutputTypeCollection)
        {
          ((OutputTypeCollection)data.Parent).Update();
        }
        else if (data.Parent is PageDefinitionCollection)
        {
          ((PageDefinitionCollection)data.Parent).Update();
        }
        else if (data.Parent is BatchDefinitionCollection)
        {
          ((BatchDefinitionCollection)data.Parent).Update();
        }
        else if (data.Parent is DocumentDefinitionCollection)
        {
          ((DocumentDefinitionCollection)data.Parent).Update();
        }
        else if (data.Parent is FieldDescriptorCollection)
        {
          ((FieldDescriptorCollection)data.Parent).Update();
        }
      }

      // Needs to force selection refresh if the selected element has been deleted with its siblings.
      var selected = DesignerHelper.ProjectTree.SelectedItems.FirstOrDefault();
      // The tree is not moved when it shows one of the ten collection nodes whose rows
      // DesignerDelete takes from a list view, so deleting rows keeps the collection node in view.
      if (newSelection != null
          && !(selected is BatchFieldsDefinition) && !(selected is BatchDefinitionCollection)
          && !(selected is DocumentFieldsDefinition) && !(selected is DocumentDefinitionCollection)
          && !(selected is OutputTypeCollection) && !(selected is PageDefinitionCollection)
          && !(selected is FieldDescriptorCollection) && !(selected is ImageDefinitionCollection)
          && !(selected is ProjectParametersCollection) && !(selected is DataSourceTypeCollection)
          )
      {
        // Collapsing first keeps only the path to the new selection expanded.
        CollapseAll();
        DesignerHelper.SelectItem(newSelection);
        this.Select(newSelection, true);
      }
    }

    /// <summary>
    /// Delete-command entry for the node view. A focused zone is handled on its own; otherwise the
    /// sorted node selection is deleted with confirmation and in the background.
    /// </summary>
    private void Delete()
    {
      // Whether a managed project is open decides if deletions are also synced to it.
      var handleInManagedProj = ManagedProjectServiceFacade.ManagedProject != null;

      if ((Keyboard.FocusedElement as FrameworkElement)?.DataContext is Zone)
      {
        // For a zone, only an undo entry is recorded here; a temporary zone that is current and
        // selected is also deselected and dropped from the image view.
        var zone = GetCurrentZone();
        if (zone != null)
        {
          UndoManager.Add(new RemoveHierarchicalChange(zone));

          if (ImageView.CurrentZone != null && ((IHierarchicalData)ImageView.CurrentZone).IsSelected && ImageView.CurrentZone.IsTemporary)
          {
            ((IHierarchicalData)ImageView.CurrentZone).IsSelected = false;
            ImageView.CurrentZone = null;
          }
          
          return;
        }
      }

      // Item passed to Delete() can be filtered.
      var items = NodeSelection.GetSortedNodes();
      if (!items.Any())
      {
        return;
      }

      // Can Occur when a user is deleting many files and delete event longer than scan.
      if (this.isDeleting)
      {
        return;
      }

      // Cut then Delete
      if (!isCopy && _clipboard != null && _clipboard.Any())
      {
        // With a cut pending, the clipboard is replaced by the nodes being deleted that were not
        // already in it, skipping image representations whose parent is on the clipboard;
        // ClearClipboard resets IsMoving on the old entries first.
        var nodes = new List<Node>();
        foreach (var node in items)
        {
          // Skip nodes already passed to the clipboard.
          if (_clipboard.Contains(node))
          {
            continue;
          }

          // Skip representations.
          if(node.Type == ItemType.ImageRepresentation && _clipboard.Contains(node.RealParent))
          {
            continue;
          }

          nodes.Add(node);
        }

        ClearClipboard();
        _clipboard = nodes.ToArray();
      }

      // Safeguard against recursive calls.
      this.isDeleting = true;
      
      // Always a confirmed, background (not hard) delete from this entry point.
      Delete(false, false, handleInManagedProj, items);
      
      this.isDeleting = false;
    }

    /// <summary>
    /// Get next node not in list.
    /// </summary>
    private Node GetNextSibling(List<Node> nodes)
    {
      // Returns the next sibling of the first node in the list whose next sibling is not also in
      // the list. If that node has no next sibling, the null is returned at once and callers fall
      // back to GetPrevSibling.
      foreach (var node in nodes)
      {
        var next = node.GetNextSibling();
        if (!nodes.Contains(next))
        {
          return next;
        }
      }
      return null;
    }
    /// <summary>
    /// Get previous node not in list.
    /// </summary>
    private Node GetPrevSibling(List<Node> nodes)
    {
      // Same search backwards; used to choose the node to show once the list is gone.
      foreach (var node in nodes)
      {
        var next = node.GetPrevSibling();
        if (!nodes.Contains(next))
        {
          return next;
        }
      }
      return null;
    }

    /// <summary>
    /// Delete function to let user choose (it can be useful in multi-selection).
    /// </summary>
    /// <param name="isQuiet"></param>
    /// <param name="isHard"></param>
    /// <param name="handleManaged"></param>
    private void Delete(bool isQuiet, bool isHard, bool handleManaged, IEnumerable<Node> toDelete)
    {
      // Sorts the requested nodes. Sequences whose children are all undeleted and image
      // representations not yet deleted go to filteredList; everything else goes to finalList,
      // where the handling of front pages is resolved.
      var finalList = new List<Node>();
      var filteredList = new List<Node>();
      Node front = null;
      Node frontParent = null;

      foreach (var item in toDelete)
      {
        var realItem = item;

        // While the image view is visible, a representation stands for its real parent node.
        if (ImageView.IsVisible && item.Type == ItemType.ImageRepresentation)
        {
          realItem = item.RealParent;
        }

        var toggle = false;
        if (realItem.Type == ItemType.Sequence)
        {
          toggle = realItem.Children.All(c => !c.IsDeleted);
          if (toggle)
          {
            filteredList.AddRange(realItem.Children);
          }
        }
        else if (realItem.Type == ItemType.ImageRepresentation && !realItem.IsDeleted)
        {
          toggle = true;
          filteredList.Add(realItem);
        }

        if (!toggle)
        {
          // A front representation is held back in front; if the next item shares its real parent,
          // the parent is added instead of both. Example: front and back of page P arrive in turn,
          // so P alone is added.
          if (front != null && realItem.RealParent == frontParent)
          {
            finalList.Add(frontParent);
            front = null;
          }
          else
          {
            if (front != null)
            {
              finalList.Add(front);
              front = null;
            }

            if (realItem.Type == ItemType.ImageRepresentation && realItem.IsFront)
            {
              front = realItem;
              frontParent = realItem.RealParent;
            }
            else
            {
              finalList.Add(realItem);
            }
          }
        }
      }

      // A front still held at the end has no partner and is added by itself.
      if (front != null)
      {
        finalList.Add(front);
      }

      // Any item not yet deleted makes this an undoable delete through UndoManager.AddDelete,
      // which ends the call; finalList is then not processed.
      if (filteredList.Any())
      {
        UndoManager.AddDelete(filteredList);
        return;
      }

      if (!finalList.Any())
      {
        return;
      }

      // Initialisation.
      var node = finalList.First();
      var count = finalList.Count;

      Node prev;
      if (count > 1)
      {
        // prev is the node shown afterwards: a sibling outside the deleted set, else the first
        // node's real parent. It is passed to the worker thread.
        prev = GetNextSibling(finalList) ?? GetPrevSibling(finalList) ?? node.RealParent;
      }
      else
      {
        prev = node.GetNextSibling() ?? node.GetPrevSibling() ?? node.RealParent;
      }

      if (!isQuiet)
      {
        string strTitle = LocalizeDictionary.GetString("ConfirmDeleteTitle");
        string strMessage;
        if (count > 1)
        {
          strTitle = LocalizeDictionary.GetString("MultipleDeleteTitle");
          strMessage = String.Format(LocalizeDictionary.GetString("MultipleDelete"), count);
        }
        else
        {
          // Line breaks are removed from the name and it is cut to at most 255 characters so the
          // prompt stays one readable line.
          var name = node.Name.Replace(Environment.NewLine, "");
          if (name.Length > 255)
          {
            name = name.Substring(0, 255);
          }
          strMessage = string.Format(LocalizeDictionary.GetString("DeleteFormatString"), name);
        }

        if (CMessageBox.Show(this, strMessage, strTitle, eMessageBoxButton.YesNo, eMessageBoxImage.Question, eMessageBoxResult.Yes) != eMessageBoxResult.Yes)
        {
          return;
        }
      }

      if (isHard)
      {
        // A hard multi-delete is not recorded for undo; each node is synced to the managed project
        // first when required.
        if (count > 1)
        {
          if (handleManaged)
          {
            foreach (var item in finalList)
            {
              ManagedProjectServiceFacade.BatchDeleteSync(item);
            }
          }

          List.Root.Node.DeleteChildren(finalList);
        }
        else
        {
          // A single hard delete is recorded as a HardDeleteChange; in a managed project its
          // deleting and restored events keep the project's batches in step, and Redo performs the
          // deletion.
          HardDeleteChange change;
          if (handleManaged)
          {
            change = new HardDeleteChange(node, this.delete_ManagedDeleting);
            change.Restored += this.delete_ManagedRestored;
          }
          else
          {
            change = new HardDeleteChange(node, null);
          }

          UndoManager.Add(change);
          change.Redo();
        }
      }
      else
      {
        // Starting process in its own thread.
        IdrsProgressWindow.Show(LocalizeDictionary.GetString("DeletingDot"), LocalizeDictionary.GetString("Preparing"), () => OnCancel(), this);

        // Disable navigation.
        Next.ItemHelper.Locked = true;

        this.processThread = new Thread(Processing) { Name = "Delete" };
        // The worker runs in a single-threaded apartment and is given the operation, the nodes and
        // prev in one ExecutionContext.
        this.processThread.SetApartmentState(ApartmentState.STA);

        this.processThread.Start(new SydaDor.ExecutionContext(handleManaged ? ScanOperation.DeleteMeta : ScanOperation.Delete, finalList, prev));
        return;
      }

      FinalizeDelete();
    }

    /// <summary>
    /// Restores the UI after a delete: re-enables input and the designer button, closes the
    /// progress window, unlocks navigation, refreshes views and search, and shows context.Output if
    /// the context has one.
    /// </summary>
    private void FinalizeDelete(SydaDor.ExecutionContext context = null)
    {
      Field.IsIgnoringValidation = false;
      FieldsetUI.IsInputDisabled = false;

      btnDesigner.IsEnabled = true;

      // Stopping process thread.
      this.processThread = null;

      IdrsProgressWindow.Close();

      // Enable navigation.
      Next.ItemHelper.Locked = false;
      
      // View and search control update for potential zone mutation.
      UpdateViews();
      SearchControl.ClearResults();

      // Clear undo history.
      ClearHistory();

      if (context?.Output != null)
      {
        Show(context.Output);
      }
    }

    /// <summary>
    /// Only image containers are synced to the managed project when a hard delete runs; other node
    /// types are left alone.
    /// </summary>
    private void delete_ManagedDeleting(object sender, ContainerEventArgs e)
    {
      if (e.Item is Node node && node.Type == ItemType.ImageContainer)
      {
        ManagedProjectServiceFacade.BatchDeleteSync(node);
      }
    }

    /// <summary>
    /// On undo of a hard delete, a restored image container has its managed project batch updated.
    /// </summary>
    private void delete_ManagedRestored(object sender, ContainerEventArgs e)
    {
      var node = e.Item as Node;
      if (node.Type == ItemType.ImageContainer)
      {
        ManagedProjectServiceFacade.UpdateManagedProjectBatch(node);
      }
    }

    #endregion

    #region Misc

    /// <summary>
    /// Ends a pending cut: every non-null clipboard node has IsMoving reset before the clipboard is
    /// dropped.
    /// </summary>
    private void ClearClipboard()
    {
      if (this._clipboard == null)
      {
        return;
      }

      foreach (var node in this._clipboard)
      {
        if (node != null)
        {
          node.IsMoving = false;
        }
      }

      this._clipboard = null;
    }

    #endregion

    #region Commands Event Handlers

    private void OnCancelCut(object sender, ExecutedRoutedEventArgs e)
    {
      ClearClipboard();
    }

    /// <summary>
    /// Cuts the selected rows of a collection's list view. Each row becomes the clipped item in
    /// turn and CutWithoutClear adds it to the existing cut, so all rows are cut together.
    /// disableUsingTree is set for the length of the loop.
    /// </summary>
    private void Cut(object sender, System.Windows.Controls.ListView list)
    {
      if (list == null)
      {
        return;
      }

      if (list.SelectedItems.Count < 1)
      {
        return;
      }

      List<IHierarchicalData> objectsToCut = list.SelectedItems.OfType<IHierarchicalData>().ToList();

      disableUsingTree = true;
      ClearClipboard();
      SimpleClipBoard.Instance.ClearClippedList();

      foreach (var item in objectsToCut)
      {
        SimpleClipBoard.Instance.ClippedItem = item;
        SimpleClipBoard.Instance.CutWithoutClear(sender, null);
      }

      disableUsingTree = false;

      // Afterwards the clipped item points back at the first tree selection.
      SimpleClipBoard.Instance.ClippedItem = DesignerHelper.ProjectTree.SelectedItems.First();
    }

    /// <summary>
    /// Decides whether Cut is enabled. CanExecute starts false, so every early return without
    /// setting it leaves Cut disabled.
    /// </summary>
    private void CanCut(object sender, CanExecuteRoutedEventArgs e)
    {
      if (!IsReady() || CutPermission == false)
      {
        return;
      }

      // Hack in VelvaNia File is to tell the difference between tree and image viewer
      if (SystemVariables.AssemblyName == "VelvaNia File" && mnAppInfo.IsVisible)
      {
        return;
      }

      if (object.Equals(e.Source, ImageViewer))
      {
        e.CanExecute = ImageViewer.HasImage;
        return;
      }

      if (IsInNavigationMode)
      {
        // In navigation mode, Cut follows the same rule as Copy.
        CanCopy(sender, e);
        return;
      }

      // Otherwise, we defer to the dataview
      if (DesignerHelper.ProjectTree.SelectedItems.Any())
      {
        var selected = DesignerHelper.ProjectTree.SelectedItems.First();

        // Backward compatibility with ImageView List
        if (selected is ImageDefinitionCollection
            && SampleListControl.CurrentListView != null)
        {
          e.CanExecute = SampleListControl.CurrentListView.SelectedItems.Count > 0;
          return;
        }

        // Backward compatibility with BatchFields List
        if (selected is BatchFieldsDefinition)
        {
          e.CanExecute = FieldDescriptorCollectionControl.CurrentListView != null
            && FieldDescriptorCollectionControl.CurrentListView.SelectedItems.Count > 0;
          return;
        }

        // Backward compatibility with batch definitions list
        if (selected is BatchDefinitionCollection
            && BatchDefinitionsProperties.CurrentListView != null
            && BatchDefinitionsProperties.CurrentListView.SelectedItems.Count > 0)
        {
          // A default batch definition anywhere in the selection disables Cut; without a list view
          // or selected rows, the checks below are tried instead.
          foreach (var definition in BatchDefinitionsProperties.CurrentListView.SelectedItems)
          {
            if (((BatchDefinition)definition).IsDefault)
            {
              return;
            }
          }
          e.CanExecute = BatchDefinitionsProperties.CurrentListView.SelectedItems.Count > 0;
          return;
        }

        // Backward compatibility with DocumentFields List
        if (selected is DocumentFieldsDefinition)
        {
          e.CanExecute = FieldDescriptorCollectionControl.CurrentListView != null
            && FieldDescriptorCollectionControl.CurrentListView.SelectedItems.Count > 0;
          return;
        }

        // Backward compatibility with document definitions list
        if (selected is DocumentDefinitionCollection
            && DocumentDefinitionsProperties.CurrentListView != null
            && DocumentDefinitionsProperties.CurrentListView.SelectedItems.Count > 0)
        {
          // As above, a selected default document definition keeps Cut disabled.
          foreach (var definition in DocumentDefinitionsProperties.CurrentListView.SelectedItems)
          {
            if (((DocumentDefinition)definition).IsDefault)
            {
              return;
            }
          }
          e.CanExecute = DocumentDefinitionsProperties.CurrentListView.SelectedItems.Count > 0;
          return;
        }

        // Backward compatibility with PageDefinition List
        if (selected is PageDefinitionCollection
            && PagesProperties.CurrentListView != null
            && PagesProperties.CurrentListView.SelectedItems.Count > 0)
        {
          e.CanExecute = PagesProperties.CurrentListView.SelectedItems.Count > 0;
          return;
        }

        // Backward compatibility with OutputType List
        if (selected is OutputTypeCollection
            && OutputTypesControl.CurrentListView != null)
        {
          e.CanExecute = OutputTypesControl.CurrentListView.SelectedItems.Count > 0;
          return;
        }

        // Backward compatibility for free field names
        if (selected is FieldDescriptorCollection
            && FieldDescriptorCollectionControl.CurrentListView != null)
        {
          e.CanExecute = FieldDescriptorCollectionControl.CurrentListView.SelectedItems.Count > 0;
          return;
        }

        // General case
        SimpleClipBoard.Instance.CanCut(sender, e);
      }
      else
      {
        // General case
        SimpleClipBoard.Instance.CanCut(sender, e);
      }
    }

    #endregion
  }
}
