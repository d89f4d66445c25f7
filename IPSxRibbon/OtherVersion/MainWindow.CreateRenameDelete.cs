/*
 * Handles select-all, creating new tree nodes, renaming, and deleting, both for the main node tree
 * and for the designer's hierarchical project data. Creation runs through OnCreate(ItemType).
 * GetInsertPoint first settles the item type and the parent and index. Folder.Create builds the
 * node, the create dialog confirms it, and then it is inserted and shown. Deletion starts at
 * OnDelete, which goes either to the designer overloads (undoable RemoveHierarchicalChange entries
 * plus a new selection chosen by Remove) or to the node path, which ends in a hard delete or a
 * background soft delete and always in FinalizeDelete. The isDeleting flag and
 * Next.ItemHelper.Locked are set around these operations and reset when they finish.
 */
#region using

using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Threading;

using Microsoft.Windows.Controls.Ribbon;

using IPSx.Api;

using RenvaVel;
using IPSxCore;
using IPSxDesigner;
using SydaDor;

using NorbeTo.Control;
using NorbeTo.EventHandlers;
using NorbeTo.Localization;
using NorbeTo.MainWindow;
using NorbeTo.MessageHandling;

using WPFLocalizeExtension.Engine;
using WPFLocalizeExtension.Extensions;

#endregion using

namespace IPSxRibbon
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : RibbonWindow, IProgressListener, IApplication, IEventListener, INotifyPropertyChanged, IHierarchicalDataClipBoardHost, IException
    {
        #region Select All

        /// <summary>
        /// Extends the selection to every sibling of each selected node, so selecting one child of
        /// a parent ends up selecting all of that parent's children.
        /// </summary>
        private void OnSelectAll(object sender, ExecutedRoutedEventArgs e)
        {
            // Stays set for the whole batch of selection changes and is released before the Tree
            // and List views are refreshed.
            Next.ItemHelper.Locked = true;

            // Parents are gathered first, without duplicates, so NodeSelection.Nodes is not added
            // to while it is being enumerated.
            List<Node> parents = new List<Node>();
            foreach (Node node in NodeSelection.Nodes)
            {
                Node nodeParent = node.RealParent;
                if(null != nodeParent && null != nodeParent.Children && !parents.Contains(nodeParent))
                    parents.Add(nodeParent);
            }

            foreach (Node nodeParent in parents)
            {
                foreach (Node node in nodeParent.Children)
                {
                    // Skipping nodes that are already selected keeps NodeSelection.Nodes free of
                    // duplicates.
                    if (!node.IsSelected)
                    {
                        node.IsSelected = true;
                        NodeSelection.Nodes.Add(node);
                    }
                }
            }

            Next.ItemHelper.Locked = false;
            Tree.Update();
            List.Update();
        }

        #endregion Select All

        #region Copy / Paste

        /// <summary>
        /// Post-insertion step for a freshly created node: it builds its children, expands and
        /// shows it, and raises a script event only for JOB or STACK.
        /// </summary>
        private void OnCreate(Node node)
        {
            node.CreateChildren();
            node.IsExpanded = true;

            Show(node, true, true, true, true);

            if (node.Type == ItemType.JOB)
                SendEvent(ScriptEvent.NewJob);
            else if (node.Type == ItemType.STACK)
                SendEvent(ScriptEvent.NewStack);
        }

        /// <summary>
        /// Works out where a new item goes and resolves an AUTO type into a concrete one; a false
        /// return means no valid spot exists and the caller gives up. Example: a STACK is selected,
        /// AUTO is requested, the stack is not checked in and AutoCreateFolder is off. The type
        /// becomes STACK, which equals the selected type, so the new stack goes into the selected
        /// stack's parent at selected.Index + 1, right after it.
        /// </summary>
        private bool GetInsertPoint(ref ItemType type, out Node parent, out int index)
        {
            #region Insert Point

            Node selected = SelectedItem;
            parent = null;
            // -1 means no explicit position; it stays -1 unless the new item is placed directly
            // after a sibling.
            index = -1;

            if (null != selected)
            {
                #region Case Not Null

                // The check below depends on the ItemType declaration order: every type declared
                // after IMPRINTED is refused, except DOCUMENT.
                ItemType selectedType = selected.Type;
                
                // Can't copy to Zone, Field, Cell, InfoField, DataSourceType or Property
                if (selectedType > ItemType.IMPRINTED && selectedType != ItemType.DOCUMENT)
                    return false;

                #region Resolve AUTO

                // The later checks on the selected type override the checked-in and
                // AutoCreateFolder choice, so a PROJECT selection always gives JOB and a FOLDER
                // selection always gives STACK.
                if(type == ItemType.AUTO) // when copying
                {
                    // select paste type
                    // node to copy becomes imprinted stack
                    if (selected.IsCheckedIn)
                        type = ItemType.JOB;
                    else
                    {
                        if (GlobalContext.AutoCreateFolder)
                            type = ItemType.FOLDER;
                        else
                            type = ItemType.STACK; // IMPRINTED deprecated in ImP 5.2
                    }

                    // if not imported - job can be created only in project
                    if (ItemType.PROJECT == selectedType)
                        type = ItemType.JOB;
                    else if (ItemType.FOLDER == selectedType)
                        type = ItemType.STACK; // IMPRINTED deprecated in ImP 5.2
                }
                #endregion Resolve AUTO

                if (type == selectedType)
                {
                    // Acceptable Types

                    index = selected.Index + 1;
                    // Same type as the selection: the new item becomes its next sibling.
                    parent = selected.RealParent;
                }
                else if (type == ItemType.JOB)
                    parent = root;
                else if (type == ItemType.STACK && selected.Type == ItemType.DOCUMENT)
                {
                    // A stack requested on a document goes into the document's job, positioned
                    // right after the document's parent.
                    parent = selected.GetParent(ItemType.JOB);
                    index = selected.RealParent.Index + 1;
                }
                else
                    parent = selected;

                if (null != parent)
                {
                    // A checked-in job accepts no children, so only a new job is allowed, and it
                    // is redirected to the root.
                    if (parent.Type == ItemType.JOB && parent.IsCheckedIn) // Goes recursive
                    {
                        if (type != ItemType.JOB)
                            return false; // can't add job elsewhere
                        else
                            parent = root;
                    }
                }

                #endregion Case Not Null
            }
            else
            {
                #region Case Null

                // With nothing selected, only a job at the root can be created.
                parent = root;

                if (type == ItemType.AUTO)
                    type = ItemType.JOB;

                if (type != ItemType.JOB)
                    return false;

                #endregion Case Null
            }
            #endregion Insert Point

            return true;
        }

        /// <summary>
        /// Passed as a callback to FinalizeCreation so that code can clear or set the isCreating
        /// flag.
        /// </summary>
        public void SetIsCreating(bool value)
        {
            isCreating = value;
        }

        /// <summary>
        /// Creates a new item of the given type. In silent mode the dialog is skipped and the item
        /// is always inserted; otherwise insertion happens only when the dialog returns true.
        /// </summary>
        private void OnCreate(ItemType type, bool silent = false)
        {
            isCreating = true;

            Node parent;
            int index;
            if (!GetInsertPoint(ref type, out parent, out index))
                return;

            // System variables are refreshed before the collection is copied, so the copy passed
            // to Folder.Create and the dialog has current values.
            GlobalContext.Instance.SetSystemVariables();
            VariableCollection variables = new VariableCollection(GlobalContext.Instance.Variables);

            Folder folder = Folder.Create(parent, type, ref variables, false);
            Node newNode = folder.Node;
            // A null result counts as cancel in the interactive case; in silent mode the result is
            // ignored.
            bool? create = silent ? null : CreateFolderControl.ShowDialog(folder: folder, owner: null, startLocation: WindowStartupLocation.CenterOwner, selectedNode: parent, variables: variables);

            if (silent || true == create)
            {
                // Only an interactive job creation can start a scan, and only when the dialog's
                // scan-at-creation option is enabled.
                bool writeFPFile = false;
                if (type == ItemType.JOB && !silent)
                    writeFPFile = CreateFolderControl.Current.IsStartScanAtCreationEnabled;                

                // FinalizeCreation runs before the node is attached with parent.Insert;
                // OnCreate(newNode) then expands and shows it.
                Project.Current.FinalizeCreation(newNode, SetIsCreating);
                parent.Insert(index, newNode);
                OnCreate(newNode);

                if (writeFPFile)
                {
                    // The scan of a new job starts its imprinter count at "1".
                    GlobalContext.Instance.ImprinterStartIndex = "1";
                    Scan();
                }
            }

            isCreating = false;
        }

        #endregion Copy / Paste

        #region Rename

        /// <summary>
        /// Allows renaming only a JOB that is not checked in, or any STACK. When the window is not
        /// ready, CanExecute is left at its default of false.
        /// </summary>
        private void CanRename(object sender, CanExecuteRoutedEventArgs e)
        {
            if (!IsReady())
                return;

            Node node = SelectedItem;

            bool canRename = false;

            if (null != node)
            {
                switch (node.Type)
                {
                    case ItemType.JOB:
                        canRename = !node.IsCheckedIn;
                        break;

                    case ItemType.STACK:
                        canRename = true;
                        break;
                }
            }

            e.CanExecute = canRename;
        }

        private void OnRename(object sender, ExecutedRoutedEventArgs e)
        {
            // ShowRename is checked here and again in Rename, so the setting also covers direct
            // calls to Rename.
            if (!SystemVariables.ShowRename)
                return;

            Node node = SelectedItem;
            if (null == node)
                return;

            Rename(node);
        }

        private void Rename(Node node)
        {
            if (null == node || IsInDesignMode || !SystemVariables.ShowRename)
                return;

            // Puts the node into its own rename editing state; no name change happens here.
            node.StartRenaming(true);
        }

        #endregion Rename

        #region Delete

        /// <summary>
        /// Enables Delete. In design mode the designer rule decides. If a zone is current, deleting
        /// is always allowed. Otherwise the selected node must exist, must not be the root, locked
        /// or sealed, and can be an IMAGE only when CanDeleteImages is set.
        /// </summary>
        private void CanDelete(object sender, CanExecuteRoutedEventArgs e)
        {
            if (!IsReady() || !DeletePermission)
                return;

            if (this.IsInDesignMode)
            {
                e.CanExecute = CanDeleteInDesign();
                return;
            }            

            if (null != GetCurrentZone())
            {
                e.CanExecute = true;
                return;
            }

            Node node = SelectedItem;
            e.CanExecute = IsReady()
                && null != node 
                && !node.IsRoot 
                && !node.IsLocked 
                && !node.IsSealed 
                && (    //imported image deletion is controlled by a command line argument
                        CanDeleteImages || 
                        (node.Type != ItemType.IMAGE) 
                   );
        }       

        private void OnDelete(object sender, ExecutedRoutedEventArgs e)
        {
            // A delete request while the file menu is open is ignored.
            if (isFileMenuOpened)
                return;
            
            if (IsInDesignMode)
            { 
                DesignerDelete(sender, e);
                return;
            }

            Delete();
        }

        private void DesignerDelete(object sender, RoutedEventArgs e)
        {
            if (!IsInDesignMode)
                return;

            // Keyboard-triggered deletes count only when the project tree has keyboard focus;
            // other event types go straight through.
            KeyboardEventArgs keyBoard = e as KeyboardEventArgs;
            if ((null != keyBoard) && (!DesignerHelper.ProjectTree.IsKeyboardFocusWithin))
                return;

            DesignerDelete();
        }

        /// <summary>
        /// Asks one Yes/No question for deleting count items; any answer other than Yes returns
        /// false.
        /// </summary>
        bool MessageDelete( int count)
        {
            string msg = string.Format(LocalizeDictionary.GetString("MultipleDelete"), count);
            bool delete = RenvaVel.CMessageBox.Show(this, msg, LocalizeDictionary.GetString("ConfirmDeleteTitle"), RenvaVel.eMessageBoxButton.YesNo, RenvaVel.eMessageBoxImage.Question) == RenvaVel.eMessageBoxResult.Yes;
            return delete;
        }

        /// <summary>
        /// Deletes the items selected in a designer list view. Several items get one shared
        /// confirmation and are then deleted silently; a single item goes through the confirmation
        /// of the item overload.
        /// </summary>
        private void DesignerDelete(System.Windows.Controls.ListView list)
        {            
            if ((null == list) || (1 > list.SelectedItems.Count))
                return;

            int selectionCount = list.SelectedItems.Count;
            if (1 < selectionCount)
            {
                if (!MessageDelete(selectionCount))
                    return;
                
                // SelectedItems is copied first, so the loop runs over a fixed snapshot while each
                // deletion may change the list's selection.
                List<IHierarchicalData> itemsToDelete = new List<IHierarchicalData>();
                foreach (IHierarchicalData data in list.SelectedItems)
                {
                    itemsToDelete.Add(data);
                }
                foreach (IHierarchicalData data in itemsToDelete)
                    DesignerDelete(data, true);
                return;
            }

            // If the item is not IHierarchicalData, the cast yields null and the call falls back
            // to the tree's first selected item.
            IHierarchicalData firstData = list.SelectedItems[0] as IHierarchicalData;
            DesignerDelete(firstData);
        }

        /// <summary>
        /// Search the selected Sample list to remove selected samples.
        /// Or search the array of Pages to remove selected page.
        /// </summary>
        private void DesignerDelete(IHierarchicalData itemToDelete = null, bool silent = false)
        {
            // With no explicit item, the first selected project-tree item is used.
            IHierarchicalData current = itemToDelete ?? DesignerHelper.ProjectTree.SelectedItems.FirstOrDefault();
            if (null == current)
                return;

            // Collection nodes are not deleted themselves; each branch deletes the entries
            // selected in that collection's editor list view.
            if (current is ImageDefinitionCollection)
            {
                #region Samples

                this.DesignerDelete(SampleListControl.CurrentListView);
                return;

                #endregion Samples
            }
            else if (current is PageDefinitionCollection)
            {
                #region Pages

                this.DesignerDelete(PagesProperties.CurrentListView);
                return;

                #endregion Pages
            }
            else if (current is BatchFieldsDefinition)
            {
                #region Batch Fields

                this.DesignerDelete(FieldDescriptorCollectionControl.CurrentListView);
                return;

                #endregion Batch Fields
            }
            else if (current is BatchDefinitionCollection)
            {
                #region Batches

                this.DesignerDelete(BatchDefinitionsProperties.CurrentListView);
                return;

                #endregion Batches
            }
            else if (current is DocumentFieldsDefinition)
            {
                #region Document Fields

                this.DesignerDelete(FieldDescriptorCollectionControl.CurrentListView);
                return;

                #endregion Document Fields
            }
            else if (current is DocumentDefinitionCollection)
            {
                #region Documents

                this.DesignerDelete(DocumentDefinitionsProperties.CurrentListView);
                return;

                #endregion Documents
            }
            else if (current is FieldDescriptorCollection)
            {
                #region Infos

                this.DesignerDelete(FieldDescriptorCollectionControl.CurrentListView);
                return;

                #endregion Infos
            }
            else if (current is ProjectParametersCollection)
            {
                #region Param / Setting Fields

                this.DesignerDelete(ProjectParametersControl.CurrentListView);
                return;

                #endregion Param / Setting Fields
            }
            else if (current is DataSourceTypeCollection)
            {
                #region DataSourceType

                this.DesignerDelete(DataSourceTypesProperties.CurrentListView);
                return;

                #endregion DataSourceType
            }

            else if (current is OutputTypeCollection)
            {
                #region OutputTypes

                bool isDrareNo = false;
                // Deleting a destination named ConnectorDrareNo triggers a data source rebuild
                // afterwards, so data source names stay unique.
                var outputTypes = OutputTypesControl.CurrentListView.SelectedItems.Cast<OutputType>().ToArray();
                foreach (OutputType outputType in outputTypes)
                {
                    isDrareNo = outputType.Destinations.Any(d => d.Name == "ConnectorDrareNo");
                    if (isDrareNo)
                        break;
                }
                // One selected output type is deleted with its own prompt; several get a single
                // shared prompt and are then deleted silently; with none selected, nothing is
                // deleted.
                var selectionCount = outputTypes.Length;
                if (1 < selectionCount)
                {
                    if (MessageDelete(selectionCount))
                    {
                        foreach (OutputType outputType in outputTypes)
                            this.DesignerDelete(outputType, true);
                    }
                }
                else if (1 == selectionCount)
                    this.DesignerDelete(outputTypes[0]);

                // The rebuild runs even if the user declined the deletion, as long as a selected
                // output type had that destination.
                if (isDrareNo)
                {
                    //name of IRIS Connected service can have changed - rebuild the data sources to make sure they are unique
                    if (null != Project.Current)
                        Project.Current.UpdateDataSources();
                }

                #endregion OutputTypes
            }
            else
            {
                #region Other Clicks

                // Text for the confirmation prompt: the localized name for Settings, then the
                // image name when it is not empty, otherwise DisplayName.
                string display;

                Settings settings = current as Settings;
                ImageDefinition currentImageDefinition = current as ImageDefinition;
                if (null != settings)
                    display = settings.LocalizedName;
                else if (null != currentImageDefinition && !string.IsNullOrEmpty(currentImageDefinition.ImageName))
                    display = currentImageDefinition.ImageName;
                else
                    display = current.DisplayName;

                // A fingerprint reset is needed when the deleted image belongs to a page (its
                // grandparent) that has fingerprinting enabled.
                bool refactorWithFingerPrint = false;

                ImageDefinition imageDefinition = itemToDelete as ImageDefinition;
                if (null != imageDefinition)
                {
                    if (null != itemToDelete.Parent?.Parent)
                    {
                        PageDefinition pageDef = itemToDelete.Parent.Parent as PageDefinition;
                        refactorWithFingerPrint = null == pageDef ? false : pageDef.EnableFingerPrint;
                    }
                }

                // Set while prompting and removing, and cleared again on both the cancel path and
                // the completed path.
                this.isDeleting = true;
                if (!silent)
                {
                    #region ask confirmation                    
                
                    string msg;
                    // The single-item wording is used for an explicit item or a one-item tree
                    // selection; otherwise the MultipleDelete format is given the selection count.
                    if (null != itemToDelete || 1 == DesignerHelper.ProjectTree.SelectedItems.Count())
                    {
                        msg = LocalizeDictionary.GetString("Delete") + " " + display + "?";
                    }
                    else
                        msg = string.Format(LocalizeDictionary.GetString("MultipleDelete"), DesignerHelper.ProjectTree.SelectedItems.Count());

                    var buttonChosenByUser = RenvaVel.CMessageBox.Show(this,
                                                                           msg,
                                                                           LocalizeDictionary.GetString("ConfirmDeleteTitle"),
                                                                           RenvaVel.eMessageBoxButton.YesNo,
                                                                           RenvaVel.eMessageBoxImage.Question);
                    if (RenvaVel.eMessageBoxResult.Yes != buttonChosenByUser)
                    {
                        this.isDeleting = false;
                        return;
                    }

                    #endregion
                }

                // If the image being deleted is the one currently shown (same PathOnDisk), the
                // current image is cleared first.
                if (null != imageDefinition && null != imageDefinition.PathOnDisk &&
                    null != Project.Current && null != Project.Current.CurrentImage && null != Project.Current.CurrentImage.PathOnDisk &&
                    Project.Current.CurrentImage.PathOnDisk.Equals(imageDefinition.PathOnDisk))
                {
                    Project.Current.CurrentImage = null;
                }
                if (null == itemToDelete)
                {
                    // ToArray takes a snapshot so the tree selection can change during removal.
                    // Each item's position is read before its change is recorded and Remove is
                    // called.
                    foreach (IHierarchicalData item in DesignerHelper.ProjectTree.Tree.SelectedItems.ToArray())
                    {
                        var pageDef = item as PageDefinition;
                        // Any deleted page with fingerprinting enabled sets the flag; once true it
                        // stays true.
                        refactorWithFingerPrint |= null == pageDef ? false : pageDef.EnableFingerPrint;
                        var previousIndex = item.Parent.Children.IndexOf(item);
                        var removeChange = new IPSxCore.RemoveHierarchicalChange(item);
                        // The undo and redo handlers let the undo manager reselect a restored item
                        // or repeat the removal at the stored index.
                        removeChange.RedoEvent += RedoRemoveHierarchical;
                        removeChange.UndoEvent += UndoRemoveHierarchical;
                        UndoManager.Add(removeChange);
                        Remove(item, previousIndex);
                    }
                }
                else
                {
                    var previousIndex = itemToDelete.Parent.Children.IndexOf(itemToDelete);
                    var removeChange = new IPSxCore.RemoveHierarchicalChange(itemToDelete);
                    removeChange.RedoEvent += RedoRemoveHierarchical;
                    removeChange.UndoEvent += UndoRemoveHierarchical;
                    UndoManager.Add(removeChange);
                    Remove(itemToDelete, previousIndex);
                }

                this.isDeleting = false;

                // The fingerprint reset runs before Refactor, and both need a current project.
                if (null != Project.Current && refactorWithFingerPrint)
                    Project.Current.ResetFingerPrint();

                if (null != Project.Current)
                    Project.Current.Refactor();

                #endregion Other Clicks                
            }
        }

        /// <summary>
        /// After an undo restores an item, the tree is set to exclusive selection and the item is
        /// selected, except for project parameters.
        /// </summary>
        private static void UndoRemoveHierarchical(object sender, ContainerEventArgs e)
        {            
            DesignerHelper.ProjectTree.Tree.SelectionMode = SelectionModalities.Exclusive;
            if (!(e.Item is ProjectParameter))// do not select in treeview since on redo an already deleted item is not retrieved from tree and we will end up in ArgumentOutOfRangeException
                DesignerHelper.SelectItem(e.Item as IHierarchicalData);
        }

        /// <summary>
        /// Repeats the removal logic for a redone change, using the index the change recorded
        /// rather than a fresh lookup.
        /// </summary>
        private void RedoRemoveHierarchical(object sender, ContainerEventArgs e)
        {
            IPSxCore.RemoveHierarchicalChange remove = sender as IPSxCore.RemoveHierarchicalChange;            
            if (null == remove)
                return;

            IHierarchicalData data = e.Item as IHierarchicalData;
            if (null == data)
                return;            

            // Remove only reselects and refreshes; the removal itself is done by the change that
            // raised this event.
            Remove(data, remove.Index);
        }

        /// <summary>
        /// searches for the next data item in the parent children at the provided index or previous one if the index is zero and remove the item
        /// </summary>
        /// <param name="data">data to be removed</param>
        /// <param name="index">parent index where the item is to be removed</param>
        private void Remove(IHierarchicalData data, int index)
        {
            // Chooses what to select after data leaves its parent, using the parent's Children
            // count at the moment of the call. Example: index 2 with two children left. For a
            // zone, Children[1] is chosen. For other data, index 2 is out of range, so the last
            // child is chosen.
            IHierarchicalData selection = null;
            if (null != data.Parent && 0 == data.Parent.Children.Count)
            {
                //will be empty => refresh root tree viewitem header
                selection = data.Parent;
                selection.Update();
            }

            if (data is Zone)
            {
                Zone zone = data as Zone;
                if (null != zone.Parent)
                {
                    if (0 == zone.Parent.Children.Count)
                    {                        
                        // With no zones left, selection falls back to the nearest Settings
                        // ancestor.
                        selection = data.FindAncestorOfType<Settings>();
                    }
                    else if (index < zone.Parent.Children.Count)
                    {
                        selection = zone.Parent.Children[index] as Zone;
                    }
                    else if (0 < zone.Parent.Children.Count)
                    {
                        // This branch is reached only when index is at or past the end, so index -
                        // 1 picks the zone before that position.
                        selection = zone.Parent.Children[index - 1] as Zone;
                    }
                }
            }
            else if (null != data.Parent)
            {
                var count = data.Parent.Children.Count;
                if (0 == count)
                {
                    selection = data.Parent;
                }
                else if (0 <= index && index < count)
                {
                    selection = data.Parent.Children[index] as IHierarchicalData;
                }
                else if (0 < count)
                {
                    selection = data.Parent.Children.OfType<IHierarchicalData>().Last();
                }
            }

            // Refreshes the parent when it is one of the listed collection types, so its display
            // matches the new children.
            if (null != data.Parent)
            {
                if (data.Parent is ScriptTypeCollection)
                    ((ScriptTypeCollection)data.Parent).Update();
                else if (data.Parent is OutputTypeCollection)
                    ((OutputTypeCollection)data.Parent).Update();
                else if (data.Parent is PageDefinitionCollection)
                    ((PageDefinitionCollection)data.Parent).Update();
                else if (data.Parent is BatchDefinitionCollection)
                    ((BatchDefinitionCollection)data.Parent).Update();
                else if (data.Parent is DocumentDefinitionCollection)
                    ((DocumentDefinitionCollection)data.Parent).Update();               
                else if (data.Parent is FieldDescriptorCollection)
                    ((FieldDescriptorCollection)data.Parent).Update();
            }

            IHierarchicalData selected = DesignerHelper.ProjectTree.SelectedItems.FirstOrDefault();

            // The tree is collapsed and selection moved only when the current tree selection is
            // not one of the collection nodes whose entries are edited in list views.
            if (null != selection && !(selected is BatchFieldsDefinition) && 
                                     !(selected is BatchDefinitionCollection) &&
                                     !(selected is DocumentFieldsDefinition) &&
                                     !(selected is DocumentDefinitionCollection) &&
                                     !(selected is OutputTypeCollection) &&
                                     !(selected is PageDefinitionCollection) &&                            
                                     !(selected is FieldDescriptorCollection) &&
                                     !(selected is ImageDefinitionCollection) &&
                                     !(selected is ProjectParametersCollection) &&
                                     !(selected is DataSourceTypeCollection))
            {
                // the deleted object was displayed in tree view this can create an ArgumentOutOfRange exception
                CollapseAll();
                DesignerHelper.SelectItem(selection);
                Select(selection, true);
            }
        }

        /// <summary>
        /// Delete a selected node (only if selected during a soft delete)
        /// </summary>
        private void Delete( )
        {
            // Managed handling is used only when a managed project is present. That choice decides
            // whether deletes are synchronized and which soft-delete operation runs.
            bool handleManaged = (null != ManagedProjectServiceFacade.ManagedProject);

            FrameworkElement focusedElement = Keyboard.FocusedElement as FrameworkElement;
            // When a zone has keyboard focus, only that zone is deleted (as an undoable change)
            // and the node path below is skipped.
            if (null != focusedElement && null != focusedElement.DataContext && focusedElement.DataContext is Zone)
            {
                Zone zone = GetCurrentZone();
                if (null != zone)
                {
                    IPSxCore.RemoveHierarchicalChange removeHierarchicalChange = new IPSxCore.RemoveHierarchicalChange(zone);                    
                    UndoManager.Add(removeHierarchicalChange);
                    // Applies only to a temporary zone that is selected.
                    if (null != ImageView.CurrentZone && true == ImageView.CurrentZone.IsSelected && true == ImageView.CurrentZone.IsTemporary)
                    {
                        // in ZonesView, the CurrentZone is not bound to the focusedElement.DataContext, we have to reset CurrentZone manualy
                        ImageView.CurrentZone.IsSelected = false; // make disapearing the Resize controls
                        ImageView.CurrentZone = null;
                    }
                    return;
                }
            }

            // Nothing is done when no nodes are selected.
            List<Node> toDelete = NodeSelection.GetSortedNodes();

            if (!toDelete.Any())
                return;

            #region if it is a cut operation

            // Guards against re-entering while a delete is already running.
            if (this.isDeleting)
                return;

            // For a cut (not a copy) with a non-empty clipboard, the clipboard is rebuilt from the
            // nodes being deleted. Nodes already on it are left out, and so are images whose
            // parent is on it.
            if (!this.isCopy && null != this._clipboard && this._clipboard.Any())
            {
                List<Node> newClipBoard = new List<Node>();
                foreach (Node node in toDelete)
                {
                    if (!this._clipboard.Contains(node) && (node.Type != ItemType.IMAGE || !this._clipboard.Contains(node.RealParent)))
                    {
                        newClipBoard.Add(node);
                    }
                }

                ClearClipboard();
                this._clipboard = newClipBoard.ToArray();
            } 

            #endregion if it is a cut operation

            // isDeleting covers only the synchronous part; a soft delete continues on its own
            // thread after this returns.
            this.isDeleting = true;
            Delete(false, false, manageProject: handleManaged, toDelete: toDelete);
            this.isDeleting = false;
        }

        /// <summary>
        /// Returns the next sibling of the first node whose next sibling is not also being deleted.
        /// A null sibling is never in the list, so a node with no next sibling ends the search with
        /// null and lets the caller's ?? chain fall through.
        /// </summary>
        private Node GetNextSibling(List<Node> nodes)
        {
            foreach (Node node in nodes)
            {
                Node sibling = node.GetNextSibling();
                if (!nodes.Contains(sibling))
                    return sibling;
            }

            return null;
        }

        /// <summary>
        /// The mirror of GetNextSibling, using previous siblings; a null sibling also ends the
        /// search with null.
        /// </summary>
        private Node GetPrevSibling(List<Node> nodes)
        {
            foreach (Node node in nodes)
            {
                Node sibling = node.GetPrevSibling();
                if (!nodes.Contains(sibling))
                    return sibling;
            }

            return null;
        }

        /// <summary>
        /// make the actual deletion or call it for soft
        /// </summary>
        private void Delete(bool isQuiet, bool isHard, bool manageProject, IEnumerable<Node> toDelete)
        {
            List<Node> deleteList = new List<Node>();
            List<Node> imagesToDelete = new List<Node>();

            Node lastImage = null;
            Node lastImagesContainer = null;

            foreach (Node node in toDelete)
            {
                Node realNode = node;
                // While the image view is visible, a selected image stands for its parent.
                if (((UIElement)this.ImageView).IsVisible && node.Type == ItemType.IMAGE)
                    realNode = node.RealParent;

                bool mark = false;

                if (realNode.Type == ItemType.DOCUMENT)
                {
                    // A document is marked only if none of its children are deleted yet. A
                    // document with no children also counts as marked but adds no images.
                    mark = realNode.Children.All(c => !c.IsDeleted);
                    if (mark)
                        imagesToDelete.AddRange(realNode.Children);
                }
                else if (realNode.Type == ItemType.IMAGE && !realNode.IsDeleted)
                {
                    mark = true;
                    imagesToDelete.Add(realNode);
                }

                // Unmarked IMAGE nodes are already deleted. A front image is held back: if the
                // next unmarked node shares its parent, the parent is deleted in its place;
                // otherwise the image itself is added later.
                if (!mark)
                {
                    if (null != lastImage && (Node)realNode.RealParent == lastImagesContainer)
                    {
                        deleteList.Add(lastImagesContainer);
                        lastImage = null;
                    }
                    else
                    {
                        if (null != lastImage)
                        {
                            deleteList.Add(lastImage);
                            lastImage = null;
                        }

                        if (realNode.Type == ItemType.IMAGE && realNode.IsFront)
                        {
                            lastImage = realNode;
                            lastImagesContainer = realNode.RealParent;
                        }
                        else
                        {
                            deleteList.Add(realNode);
                        }
                    }
                }

            }

            // Flushes a front image still held after the last node.
            if (null != lastImage)
                deleteList.Add(lastImage);

            if (imagesToDelete.Any())
            {
                UndoManager.AddDelete(imagesToDelete);
                return;
            }
            else if(!deleteList.Any())
                return;

            // nextSelection is computed here, before the prompt. Only the soft path passes it on,
            // through the execution context.
            int count = deleteList.Count;
            Node first = deleteList.First();
            Node nextSelection;
            if (count > 1)
            {
                nextSelection =
                    GetNextSibling(deleteList) ?? GetPrevSibling(deleteList) ?? first.RealParent;
            }
            else
            {
                nextSelection =
                    first.GetNextSibling() ?? first.GetPrevSibling() ?? first.RealParent;
            }

            if (!isQuiet)
            {
                #region Quiet

                string caption;
                string msg;
                if (count > 1)
                {
                    caption = LocalizeDictionary.GetString("MultipleDeleteTitle");
                    msg = string.Format(LocalizeDictionary.GetString("MultipleDelete"), count);
                }
                else
                {
                    caption = LocalizeDictionary.GetString("ConfirmDeleteTitle");
                    // Newlines are removed and the name is cut to 255 characters so a long name
                    // does not swamp the prompt.
                    var name = first.Name.Replace(Environment.NewLine, "");
                    if (name.Length > 255)
                        name = name.Substring(0, 255);
                    msg = string.Format(LocalizeDictionary.GetString("DeleteFormatString"), name);
                }

                // The dialog's default button is Yes; any other answer cancels before anything is
                // deleted.
                if (CMessageBox.Show(this, msg, caption, RenvaVel.eMessageBoxButton.YesNo, RenvaVel.eMessageBoxImage.Question, RenvaVel.eMessageBoxResult.Yes) != RenvaVel.eMessageBoxResult.Yes)
                    return;

                #endregion Quiet
            }

            if (isHard)
            {
                #region Hard

                // Several nodes are synchronized one by one when managed, then removed together
                // through the list root with no undo entry.
                if (count > 1)
                {
                    if (manageProject)
                    {
                        foreach (Node n in deleteList)
                            ManagedProjectServiceFacade.BatchDeleteSync(n);
                    }

                    this.List.Root.Node.DeleteChildren(deleteList);
                }
                else
                {
                    // A single node becomes an undoable HardDeleteChange. When managed, it also
                    // carries the deleting and restored handlers, and Redo performs the deletion
                    // right away.
                    HardDeleteChange hardDeleteChange;
                    if (manageProject)
                    {
                        hardDeleteChange = new HardDeleteChange(first, delete_ManagedDeleting);
                        hardDeleteChange.Restored += delete_ManagedRestored;
                    }
                    else
                    {
                        hardDeleteChange = new HardDeleteChange(first, null);
                    }

                    UndoManager.Add(hardDeleteChange);
                    hardDeleteChange.Redo();
                }

                #endregion Hard
            }
            else
            {
                #region Soft

                // The soft delete shows a cancellable progress window, locks item updates, and
                // runs Processing on an STA thread named "Delete". This method returns without
                // FinalizeDelete, so the unlock is left to the end of that process.
                RenvaVel.IdrsProgressWindow.Show(LocalizeDictionary.GetString("DeletingDot"), LocalizeDictionary.GetString("Preparing"), this.OnCancel, this);
                Next.ItemHelper.Locked = true;
                this.processThread = new Thread(Processing);
                this.processThread.Name = "Delete";
                this.processThread.SetApartmentState(ApartmentState.STA);
                // The managed case uses SoftSoftDeleting instead of SoftDeleting; both carry
                // deleteList and nextSelection.
                this.processThread.Start(new SydaDor.ExecutionContext(manageProject ? ScanOperation.SoftSoftDeleting : ScanOperation.SoftDeleting, deleteList, nextSelection));      
                return;
                
                #endregion Soft
            }

            FinalizeDelete();
        }

        /// <summary>
        /// Called at the end of the deletion process
        /// </summary>
        private void FinalizeDelete(SydaDor.ExecutionContext context = null)
        {
            // Resets the validation, input and designer-button state, drops the worker thread
            // reference, closes the progress window and unlocks items. It then refreshes views,
            // clears search results and history, and shows the context's Output when there is one.
            Field.IsIgnoringValidation = false;
            IPSxDesigner.FieldsetUI.IsInputDisabled = false;
            btnDesigner.IsEnabled = true;            
            this.processThread = null;
            RenvaVel.IdrsProgressWindow.Close();
            Next.ItemHelper.Locked = false;
            this.UpdateViews();
            this.SearchControl.ClearResults();
            this.ClearHistory();
            if (null != context?.Output)
                this.Show(context.Output, true, true, true, true);
        }

        /// <summary>
        /// A managed project is synchronized only for JOB nodes removed by a hard delete.
        /// </summary>
        private void delete_ManagedDeleting(object sender, ContainerEventArgs e)
        {
            Node node = e.Item as Node;
            if (null != node && node.Type == ItemType.JOB)
                ManagedProjectServiceFacade.BatchDeleteSync(node);
        }

        /// <summary>
        /// When a hard-deleted JOB is restored by undo, its managed batch is updated again.
        /// </summary>
        private void delete_ManagedRestored(object sender, ContainerEventArgs e)
        {
            Node node = e.Item as Node;
            if (node.Type == ItemType.JOB)
                ManagedProjectServiceFacade.UpdateManagedProjectBatch(node);
        }

        #endregion Delete
    }
}
