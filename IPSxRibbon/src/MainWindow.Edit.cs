/*
 * Runs the main window's edit commands: cut, copy and paste, rotation, undelete, turning a
 * temporary zone into an extraction zone, the zone wizard, checking child images by image type,
 * attach and detach, and enabling the split command. In design mode the clipboard commands look at
 * the first selected project tree item and send the work to the list view of the matching panel or
 * to SimpleClipBoard. Outside design mode they work on tree nodes kept in _clipboard, and isCopy
 * tells a copy, whose nodes are cloned again on each paste, from a cut, whose own nodes are moved
 * by one paste. Copying also puts each page's image file into its own temp folder on
 * SimpleClipBoard. Paste picks a target with CanContains, records the change with UndoManager and
 * then adds the nodes after the selected one. Rotation, undelete, attach and detach go through
 * UndoManager changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.IO;
using System.Runtime.InteropServices;

using Microsoft.Win32;

using IPSxProject = SydaDor.Project;

using RenvaVel;
using IPSxCore;
using DraneTia;
using SydaDor;

using IPSxDesigner;

using WPFLocalizeExtension.Engine;

using Image = IPSxCore.Image;
using Page = IPSxCore.Page;

namespace
    IPSxRibbon
{
    public partial class MainWindow
    {
        #region Clipboard

        /// <summary>
        /// In design mode the cut goes to the list view of the panel that matches the first
        /// selected tree item, and any other item uses SimpleClipBoard. Otherwise the sorted node
        /// selection is stored as a cut. The nodes are not cloned, so a later paste moves these
        /// same nodes.
        /// </summary>
        private void OnCut(object sender, ExecutedRoutedEventArgs e)
        {
            if (IsInDesignMode)
            {
                if (DesignerHelper.ProjectTree.SelectedItems.Any())
                {
                    IHierarchicalData item = DesignerHelper.ProjectTree.SelectedItems.First();
                    if (item is ImageDefinitionCollection)
                    {
                        Cut(sender, SampleListControl.CurrentListView);
                        return;
                    }
                    else if (item is PageDefinitionCollection)
                    {
                        Cut(sender, PagesProperties.CurrentListView);
                        return;
                    }
                    else if (item is BatchFieldsDefinition)
                    {
                        Cut(sender, FieldDescriptorCollectionControl.CurrentListView);
                        return;
                    }
                    else if (item is BatchDefinitionCollection)
                    {
                        Cut(sender, BatchDefinitionsProperties.CurrentListView);
                        return;
                    }
                    else if (item is DocumentFieldsDefinition)
                    {
                        Cut(sender, FieldDescriptorCollectionControl.CurrentListView);
                        return;
                    }
                    else if (item is DocumentDefinitionCollection)
                    {
                        Cut(sender, DocumentDefinitionsProperties.CurrentListView);
                        return;
                    }
                    else if (item is FieldDescriptorCollection)
                    {
                        Cut(sender, FieldDescriptorCollectionControl.CurrentListView);
                        return;
                    }
                    else if (item is OutputTypeCollection)
                    {
                        Cut(sender, OutputTypesControl.CurrentListView);
                        return;
                    }
                    else
                    {
                        SimpleClipBoard.Instance.Cut(sender, e);
                        return;
                    }
                }
                else
                {
                    SimpleClipBoard.Instance.Cut(sender, e);
                    return;
                }
            }

            // Any earlier clipboard content is dropped. isCopy false tells OnPaste to move the
            // stored nodes rather than clone them, and to clear the clipboard afterwards.
            ClearClipboard();
            isCopy = false;

            List<Node> list = NodeSelection.GetSortedNodes(); if (list == null) return;
            if (!list.Any()) return;
            List<Node> selection = new List<Node>();
            // A selected image line stands for its page (RealParent), so cutting a line cuts the
            // whole page.
            foreach (Node node in list) selection.Add(node.Type == ItemType.KELine ? node.RealParent : node);

            _clipboard = selection.ToArray();
            foreach (Node node in _clipboard)
            {
                // IsMoving is registered with the undo manager before it changes, so undoing can
                // take back the moving mark.
                UndoManager.AddProperty(node, "IsMoving", null);
                node.IsMoving = true;
            }
        }

        /// <summary>
        /// Does nothing for a null list or an empty selection. After the clipped list is cleared,
        /// each selected item in turn becomes ClippedItem and is copied with the clear flag false,
        /// so the items build up in the list instead of replacing one another. disableUsingTree is
        /// held for the whole loop, and afterwards ClippedItem points back at the first selected
        /// tree item.
        /// </summary>
        private void Copy(object sender, System.Windows.Controls.ListView list)
        {
            if (list == null) return;
            if (list.SelectedItems.Count < 1) return;
            disableUsingTree = true;
            ClearClipboard();
            SimpleClipBoard.Instance.ClearClippedList();
            foreach (IHierarchicalData item in list.SelectedItems)
            {
                SimpleClipBoard.Instance.ClippedItem = item;
                SimpleClipBoard.Instance.Copy(sender, null, false);
            }
            disableUsingTree = false;
            SimpleClipBoard.Instance.ClippedItem = DesignerHelper.ProjectTree.SelectedItems.First();
        }

        /// <summary>
        /// There are three paths: navigation mode works on tree nodes, a command raised from the
        /// image viewer copies a zone or the current image, and any other case copies from a
        /// designer list.
        /// </summary>
        private void OnCopy(object sender, ExecutedRoutedEventArgs e)
        {
            // The system clipboard is emptied first on every path, so no content from an earlier
            // copy stays behind.
            Clipboard.Clear();
            if (IsInNavigationMode)
            {
                // When a zone is current in the viewer, only the zone is copied and the node
                // selection is ignored.
                if (ImageViewer.CurrentZone != null)
                {
                    ImageViewer.CurrentZone.CopyToClipBoard();
                    return;
                }

                List<Node> nodes = NodeSelection.GetSortedNodes();
                if (nodes == null) return;
                ClearClipboard();
                SimpleClipBoard.Instance.ClearClippedList();
                // This array starts full of nulls and is replaced only if at least one node is
                // copied. When nothing is copied, the first entry is null, so CanPaste turns paste
                // off.
                _clipboard = new Node[nodes.Count];
                // OnCancelCopy is the cancel callback. It drops the partial clipboard and resets
                // isCopy.
                IdrsProgressWindow.Show(LocalizeDictionary.GetString("Copy"), LocalizeDictionary.GetString("Copying"), OnCancelCopy, this, 100);
                List<Node> copies = new List<Node>();
                // Holds the originals already cloned. If a page and two of its lines are selected,
                // the page is cloned only once.
                HashSet<Node> cloned = new HashSet<Node>();
                foreach (Node node in nodes)
                {
                    // Null nodes and items with errors are skipped. isCopy is set only once a
                    // valid node is reached.
                    if (node == null || node.Item.HasError) continue;
                    node.IsMoving = false;
                    isCopy = true;
                    ItemType type = node.Type;
                    if (type == ItemType.KELine)
                    {
                        // Copying an image line puts its file on the clipboard and clones the
                        // whole page node, once even if the page or more of its lines are selected.
                        if (CopyImage(sender, e, node.Item as Image, false))
                        {
                            Node parent = node.RealParent;
                            if (cloned.Add(parent)) copies.Add(parent.Clone() as Node);
                        }
                    }
                    else
                    {
                        bool copied = true;
                        // A page's image comes from the visible image view, or else from
                        // GetBestImage. If the view is visible but has no image, copied stays
                        // true, so the page is still cloned without a file.
                        if (type == ItemType.Page)
                        {
                            Page page = node.Item as Page;
                            if (page != null)
                            {
                                if (ImageView.IsVisible)
                                {
                                    if (ImageView.Image != null) copied = CopyImage(sender, e, ImageView.Image, false);
                                }
                                else
                                {
                                    copied = CopyImage(sender, e, page.GetBestImage(), false);
                                }
                            }
                        }
                        // A node is cloned only if its image file was found, or if it is not a
                        // page, and only if a selected line of it has not cloned it already.
                        if (copied && cloned.Add(node)) copies.Add(node.Clone() as Node);
                    }
                }
                // Only nodes that were copied successfully replace the clipboard. The array of
                // nulls is kept otherwise.
                if (copies.Any()) _clipboard = copies.ToArray();
                IdrsProgressWindow.Close();
                return;
            }
            else if (e.Source == ImageViewer)
            {
                // A copy from the image viewer needs a selected tree item. With no current zone,
                // the tree item's current image is copied instead.
                if (!DesignerHelper.ProjectTree.SelectedItems.Any()) return;
                if (ImageViewer.CurrentZone != null)
                {
                    ImageViewer.CurrentZone.CopyToClipBoard();
                    // The zone goes both to the system clipboard and to SimpleClipBoard.
                    SimpleClipBoard.Instance.Copy(sender, e);
                    return;
                }
                else
                {
                    disableUsingTree = true;
                    IHierarchicalData data = DesignerHelper.ProjectTree.SelectedItems.First();
                    ImageDefinition imageDef = data.GetCurrentImage();
                    if (imageDef != null)
                    {
                        // The default clear flag is true here, so this image replaces whatever
                        // SimpleClipBoard held.
                        CopyImage(sender, e, imageDef.Image);
                    }
                    disableUsingTree = false;
                    return;
                }
            }
            else
            {
                if (DesignerHelper.ProjectTree.SelectedItems.Count() > 0)
                {
                    IHierarchicalData item = DesignerHelper.ProjectTree.SelectedItems.First();
                    // Image definitions are handled here and not through Copy, because each one
                    // needs its file copied through CopyImage. Passing false keeps adding the
                    // images to the list that was just cleared.
                    if (item is ImageDefinitionCollection && SampleListControl.CurrentListView != null && SampleListControl.CurrentListView.SelectedItems.Count > 0)
                    {
                        disableUsingTree = true;
                        ClearClipboard();
                        SimpleClipBoard.Instance.ClearClippedList();
                        foreach (ImageDefinition imageDef in SampleListControl.CurrentListView.SelectedItems)
                        {
                            if (imageDef != null) CopyImage(sender, e, imageDef.Image, false);
                        }
                        disableUsingTree = false;
                        SimpleClipBoard.Instance.ClippedItem = DesignerHelper.ProjectTree.SelectedItems.First();
                        return;
                    }
                    else if (item is PageDefinitionCollection)
                    {
                        Copy(sender, PagesProperties.CurrentListView);
                        return;
                    }
                    else if (item is BatchFieldsDefinition)
                    {
                        Copy(sender, FieldDescriptorCollectionControl.CurrentListView);
                        return;
                    }
                    else if (item is BatchDefinitionCollection)
                    {
                        Copy(sender, BatchDefinitionsProperties.CurrentListView);
                        return;
                    }
                    else if (item is DocumentFieldsDefinition)
                    {
                        Copy(sender, FieldDescriptorCollectionControl.CurrentListView);
                        return;
                    }
                    else if (item is DocumentDefinitionCollection)
                    {
                        Copy(sender, DocumentDefinitionsProperties.CurrentListView);
                        return;
                    }
                    else if (item is FieldDescriptorCollection)
                    {
                        Copy(sender, FieldDescriptorCollectionControl.CurrentListView);
                        return;
                    }
                    else if (item is OutputTypeCollection)
                    {
                        Copy(sender, OutputTypesControl.CurrentListView);
                        return;
                    }
                    else if (item is DataSourceTypeCollection)
                    {
                        Copy(sender, DataSourceTypesProperties.CurrentListView);
                        return;
                    }
                    else if (item is ProjectParametersCollection)
                    {
                        Copy(sender, ProjectParametersControl.CurrentListView);
                        return;
                    }

                    // Tree items that match no panel, and copies with no tree selection, fall back
                    // to SimpleClipBoard.
                    SimpleClipBoard.Instance.Copy(sender, e);
                    return;
                }
                else
                {
                    SimpleClipBoard.Instance.Copy(sender, e);
                    return;
                }
            }
        }

        /// <summary>
        /// A cancelled copy leaves nothing to paste, because _clipboard is null and CanPaste then
        /// turns paste off.
        /// </summary>
        private void OnCancelCopy()
        {
            _clipboard = null;
            isCopy = false;
            IdrsProgressWindow.Close();
        }

        /// <summary>
        /// Only the progress window is closed. Nodes already pasted stay where they were added.
        /// </summary>
        private void OnCancelPaste()
        {
            IdrsProgressWindow.Close();
        }

        /// <summary>
        /// image must be non-null. The file is copied under the same name into a folder of its own
        /// under the temp folder, and that copy becomes the clipped item. Returns false, with
        /// nothing clipped, when the file does not exist.
        /// </summary>
        private bool CopyImage(object sender, ExecutedRoutedEventArgs e, Image image, bool clear = true)
        {
            string path = image.PathOnDisk;
            if (!File.Exists(path)) return false;
            // A new GUID folder in "N" format (32 hex digits) is used for each copy, so two images
            // with the same file name never overwrite each other in the temp folder.
            string filename = Path.Combine(FileIO.GetTempPath(), Guid.NewGuid().ToString("N"), Path.GetFileName(path));
            FileIO.CopyFile(path, filename, CopyFlags.CreateAndKeepDirectory);
            ImageDefinition imageDef = new ImageDefinition(filename);
            SimpleClipBoard.Instance.ClippedItem = imageDef;
            // The clear flag is passed on. Callers that have just emptied the clipped list pass
            // false so that several images build up.
            SimpleClipBoard.Instance.Copy(sender, e, clear);
            return true;
        }

        private void CanPaste(object sender, CanExecuteRoutedEventArgs e)
        {
            // When the window is not ready or paste is not allowed, CanExecute keeps its default
            // value of false.
            if (!IsReady() || !PastePermission) return;
            // For this assembly name, paste is off while mnAppInfo is shown.
            if (SystemVariables.AssemblyName == "VelvaNia File" && mnAppInfo.IsVisible) return;
            // Design mode leaves the decision to SimpleClipBoard.
            if (IsInDesignMode)
            {
                SimpleClipBoard.Instance.CanPaste(sender, e);
                return;
            }

            if (_clipboard == null || !_clipboard.Any() || !IsReady()) { e.CanExecute = false; return; }

            Node node = ItemPath.Node;
            Node clip = _clipboard.First();
            if (node == null || clip == null) { e.CanExecute = false; return; }

            // Only the first clipped node is checked. A node of the same type is pasted as a
            // sibling. Otherwise the clip must fit one level below the selection: a docbook under
            // the root (default ItemType), a batch under a docbook, a page under a batch, or an
            // image line under a page or a batch. For example, a page clip with a batch selected
            // enables paste, and a batch clip with a page selected does not.
            if (clip.Type == node.Type) { e.CanExecute = true; return; }

            if (clip.Type == ItemType.Docbook && node.Type == default(ItemType)) { e.CanExecute = true; return; }
            if (clip.Type == ItemType.Batch && node.Type == ItemType.Docbook) { e.CanExecute = true; return; }
            if (clip.Type == ItemType.Page && node.Type == ItemType.Batch) { e.CanExecute = true; return; }
            if (clip.Type == ItemType.KELine && node.Type == ItemType.Page) { e.CanExecute = true; return; }
            if (clip.Type == ItemType.KELine && node.Type == ItemType.Batch) { e.CanExecute = true; return; }

            e.CanExecute = false;
        }

        /// <summary>
        /// Design mode uses SimpleClipBoard. Otherwise this relies on CanPaste having made sure
        /// that _clipboard is non-empty and that its first entry is not null.
        /// </summary>
        private void OnPaste(object sender, ExecutedRoutedEventArgs e)
        {
            if (IsInDesignMode)
            {
                SimpleClipBoard.Instance.Paste(sender, e);
                return;
            }

            IdrsProgressWindow.Show(LocalizeDictionary.GetString("Paste"), LocalizeDictionary.GetString("Pasting"), OnCancelPaste, this, 100);

            Node node = SelectedItem;
            Node clip = _clipboard[0];
            // A cut pasted onto itself cancels the move: the moving marks are cleared and nothing
            // changes.
            if (!isCopy && clip == node)
            {
                foreach (Node item in _clipboard) item.IsMoving = false;
                IdrsProgressWindow.Close();
                return;
            }
            if (!isCopy)
            {
                // For a move, lines are replaced by their pages on both sides, so whole pages are
                // moved next to pages.
                if (clip.Type == ItemType.KELine) clip = clip.RealParent;
                if (node != null && node.Type == ItemType.KELine) node = node.RealParent;
            }

            // The target is the selected node if it can contain the clip, otherwise that node's
            // parent, and the root if neither exists. For example, with a page clip and a batch
            // selected, the target is the batch when its CanContains accepts a page.
            Node target;
            if (node == null) target = SelectedItem;
            else if (node.CanContains(clip)) target = node;
            else target = node.RealParent;
            if (target == null) target = root;
            // Fallbacks: if the clip has the same type as the target, the target becomes the
            // anchor and its parent receives the paste. Otherwise the selected node is used with
            // no anchor when it can hold the first clipped node. If neither fits, an error message
            // names both items and the paste stops.
            if (!target.CanContains(clip))
            {
                if (clip.Type == target.Type)
                {
                    node = target;
                    target = target.Parent;
                }
                else if (node != null && node.CanContains(_clipboard[0]))
                {
                    target = node;
                    node = null;
                }
                else
                {
                    CMessageBox.Show(string.Format(LocalizeDictionary.GetString("ErrPaste"), clip.TypeName, clip.Name, Environment.NewLine, target.TypeName, target.Name), string.Empty, eMessageBoxButton.OK, eMessageBoxImage.Error);
                    return;
                }
            }

            Node[] nodesToPaste;
            if (isCopy)
            {
                // A copy is cloned again on every paste, so pasting twice gives two separate sets
                // of nodes. clip moves to the first clone so that Goto shows the pasted node.
                nodesToPaste = Node.Clone(_clipboard);
                clip = nodesToPaste[0];
            }
            else
            {
                nodesToPaste = _clipboard;
            }

            // The change is recorded before any node is added.
            UndoManager.AddChange(nodesToPaste);
            IdrsProgressWindow.Instance.Start(LocalizeDictionary.GetString("Pasting"), nodesToPaste.Length);
            int i = 0;
            foreach (Node item in nodesToPaste)
            {
                IdrsProgressWindow.Instance.Set(i++);
                IdrsProgressWindow.Instance.SetMessage(item.Name);
                Node copy = item;
                // Moves add each page after the anchor node. A clone is added after the anchor
                // too, unless it is the target itself. In that case it is inserted at the anchor's
                // index when the anchor has the clip's type, and otherwise the whole array is
                // added to the target.
                if (!isCopy)
                {
                    if (copy.Type == ItemType.KELine) copy = copy.RealParent;
                    target.AddAfter(copy, node, isCopy);
                }
                else if (copy != target) target.AddAfter(copy, node, isCopy);
                else if (node.Type == clip.Type) target.Insert(node.Index, copy, isCopy);
                else target.Add(nodesToPaste, null, isCopy);
                // Each pasted item is finalized with the current project, for moves and copies
                // alike.
                IPSxProject.Current.FinalizeCreation(copy, null);
            }

            // When the tree has focus, the selection is cleared on the clipped nodes. Otherwise
            // the list is refreshed, focused and cleared.
            if (_treeHasFocus)
            {
                foreach (Node clipped in _clipboard) clipped.IsSelected = false;
            }
            else
            {
                List.Update();
                List.Focus();
                List.ClearSelection();
            }
            Goto(clip, true);

            // A cut clipboard works for one paste only. A copy stays for further pastes.
            if (!isCopy) ClearClipboard();

            IdrsProgressWindow.Close();
        }

        #endregion Clipboard


        #region Rotation

        private void OnRotateLeft(object sender, ExecutedRoutedEventArgs e)
        {
            // The angles are clockwise, so a left turn is 270 degrees.
            Rotate(270);
        }

        private void OnRotateRight(object sender, ExecutedRoutedEventArgs e)
        {
            Rotate(90);
        }

        private void OnRotate180(object sender, ExecutedRoutedEventArgs e)
        {
            Rotate(180);
        }

        private void OnRotateAuto(object sender, ExecutedRoutedEventArgs e)
        {
            if (ImageView.IsVisible)
            {
                ImageView.OnRotateAuto(sender, e);
            }
        }

        /// <summary>
        /// When the image view is visible, only the displayed image is rotated. Otherwise one
        /// RotateChange is made for each selected node, all in a single ChangeCollection, so
        /// UndoManager treats the rotation as one step. The method returns early in that case, so
        /// InvalidateVisual runs only after a view rotation or when SelectedItems is null.
        /// </summary>
        private void Rotate(int angle)
        {
            if (ImageView.IsVisible)
            {
                ImageView.Rotate(angle);
            }
            else if (SelectedItems != null)
            {
                ChangeCollection changes = new ChangeCollection();
                foreach (Node node in SelectedItems)
                {
                    changes.Add(new RotateChange(node, angle));
                }
                UndoManager.Add(changes);
                return;
            }

            InvalidateVisual();
        }

        #endregion Rotation


        #region Un-delete

        /// <summary>
        /// Does nothing in design mode. Otherwise the selected items go to UndoManager as an
        /// undelete.
        /// </summary>
        private void OnUndelete(object sender, ExecutedRoutedEventArgs e)
        {
            if (IsInDesignMode) return;
            UndoManager.AddUndelete(SelectedItems.ToArray());
        }

        #endregion Un-delete


        #region Zone Wizard

        private void CanAddZoneToCurrent(object sender, CanExecuteRoutedEventArgs e)
        {
            Node node = SelectedItem;
            // Needs a temporary zone, design permission, and a selected page or image line.
            e.CanExecute = IsReady() && IPSxCore.Selection.Instance.CurrentTemporaryZone != null && DesignPermission && node != null && (node.Type == ItemType.Page || node.Type == ItemType.KELine);
        }

        /// <summary>
        /// Collects, in AllOperations order, the operations that have a zone collection and whose
        /// Guid the image lists among its operations.
        /// </summary>
        private static List<IPSxCore.Settings> GetExtractSettings(Image image)
        {
            List<IPSxCore.Settings> extractSettings = new List<IPSxCore.Settings>();
            foreach (var ope in IPSxProject.Current.AllOperations)
            {
                if (ope.Zones == null) continue;
                if (!image.Operations.Contains(ope.Guid)) continue;
                extractSettings.Add(ope);
            }
            return extractSettings;
        }

        /// <summary>
        /// Makes the current temporary zone permanent inside an extraction setting. If the image
        /// has none, a new setting is created under the project's operations and linked to the
        /// image. Otherwise the operations tree selection is used when it is an ExtractSettings, or
        /// else the first matching operation. That choice can yield null, and then the method
        /// stops.
        /// </summary>
        private void OnAddZoneToCurrent(object sender, ExecutedRoutedEventArgs e)
        {
            Image image = ImageViewer.Instance.Image;
            if (image == null || !ImageViewer.Instance.IsVisible) return;
            Zone zone = ImageView.CurrentZone;
            if (zone == null || !zone.IsTemporary) return;

            ExtractSettings es = null;
            List<IPSxCore.Settings> temp = GetExtractSettings(image);
            if (temp.Count == 0)
            {
                es = ExtractDataFactory.MyCreateSettings();
                es.Parent = IPSxProject.Current.Operations;
                temp.Add(es);
                image.AddOperation(es.Guid);
            }
            else
            {
                if (operationsTree.SelectedItem is ExtractSettings) es = operationsTree.SelectedItem as ExtractSettings;
                else es = temp.First() as ExtractSettings;
            }
            
            if (es == null) return;

            ZoneCollection zones = zone.Parent as ZoneCollection;
            if (zones != null)
            {
                int i = 0;
                // i moves forward only when an item is left alone. When reparenting takes a zone
                // out of this collection, the next item shifts into index i.
                while (i < zones.Count)
                {
                    if (zones[i].IsTemporary && zones[i].Parent != es.Zones) zones[i].Parent = es.Zones;
                    else i++;
                }
            }

            // A zone with no parent is placed in the setting's zones and then named from the
            // prefix "Zone" against that parent.
            if (zone.Parent == null) zone.Parent = es.Zones;
            zone.GenerateName("Zone", zone.Parent);
            zone.IsTemporary = false;

            // Afterwards the tree shows the image, the viewer shows the setting's zones, the new
            // zone is selected, the project is refactored, and the temporary zone selection is
            // cleared.
            operationsTree.SetImage(image);
            operationsTree.ForceUpdate();
            ImageView.Zones = es.Zones;
            operationsTree.SelectItem(zone);
            IPSxProject.Current.Refactor();
            IPSxCore.Selection.Instance.CurrentTemporaryZone = null;
        }

        #endregion Zone Wizard

        #region Wizard command

        /// <summary>
        /// Opens the wizard on the current zone, temporary or not, with a 640 by 540 dialog. No
        /// setting is created here, so es is null when the image has no extraction operation.
        /// </summary>
        private void zoneWizard_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            Image image = ImageViewer.Instance.Image;
            if (image == null || !ImageViewer.Instance.IsVisible) return;
            Zone zone = ImageView.CurrentZone;
            if (zone == null) return;

            ExtractSettings es = null;
            List<IPSxCore.Settings> settings = GetExtractSettings(image);
            if (settings.Count != 0)
            {
                if (operationsTree.SelectedItem is ExtractSettings) es = operationsTree.SelectedItem as ExtractSettings;
                else es = settings.First() as ExtractSettings;
            }
            WizardControl wc = new WizardControl(zone, es);
            wc.ShowDialog(640, 540, null);
        }

        private void zoneWizard_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Only the Design permission is checked.
            e.CanExecute = SecurityManager.HasPermissions("Design");
        }

        /// <summary>
        /// Goes to the page shown in the image view again, moving from a line to its page, so that
        /// the view picks up changed checks. Does nothing when the view is hidden or empty.
        /// </summary>
        private void ReloadImageView()
        {
            if (!ImageView.IsVisible) return;
            Node node = ImageView.Node;
            if (node == null) return;
            if (node.Type == ItemType.KELine) node = node.RealParent;
            Goto(node, false);
        }

        #endregion Wizard command

        #region Add/remove pages

        private void CanCheck(object sender, CanExecuteRoutedEventArgs e)
        {
            // Enabled whenever any node is selected.
            e.CanExecute = NodeSelection.Nodes.Count > 0;
        }

        public void CanCheckColor(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = CanCheck(ImageType.ColorMask);
        }

        public void CanCheckGrayscale(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = CanCheck(ImageType.GrayscaleMask);
        }

        public void CanCheckBlackAndWhite(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = CanCheck(ImageType.BlackAndWhiteMask);
        }

        /// <summary>
        /// Returns true as soon as a child of a selected node has exactly this image type. Nodes
        /// with no children are skipped.
        /// </summary>
        private bool CanCheck(ImageType type)
        {
            foreach (Node node in NodeSelection.Nodes)
            {
                if (node.Children == null) continue;
                foreach (Node child in node.Children) if (child.ImageType == type) return true;
            }
            return false;
        }

        private void OnCheck(object sender, ExecutedRoutedEventArgs e)
        {
            foreach (Node node in NodeSelection.Nodes)
            {
                foreach (Node child in node.Children)
                {
                    // Exactly the children of the default display type end up checked, and all the
                    // others are unchecked.
                    child.IsChecked = child.ImageType == Page.DefaultDisplayImageType;
                }
            }

            NodeSelection.Reload();
            ReloadImageView();
        }

        /// <summary>
        /// Same as OnCheck but for the given type, and the list is refreshed as well. For example,
        /// with ColorMask only the colour children stay checked.
        /// </summary>
        private void Check(ImageType type)
        {
            foreach (Node node in NodeSelection.Nodes)
            {
                foreach (Node child in node.Children)
                {
                    child.IsChecked = child.ImageType == type;
                }
            }

            NodeSelection.Reload();
            ReloadImageView();
            List.Update();
        }

        public void OnCheckColor(object o, ExecutedRoutedEventArgs e)
        {
            Check(ImageType.ColorMask);
        }

        public void OnCheckGrayscale(object o, ExecutedRoutedEventArgs e)
        {
            Check(ImageType.GrayscaleMask);
        }

        public void OnCheckBlackAndWhite(object o, ExecutedRoutedEventArgs e)
        {
            Check(ImageType.BlackAndWhiteMask);
        }

        /// <summary>
        /// Enabled once any child of a selected node is checked. The break leaves only the inner
        /// loop, which is harmless because CanExecute stays true. A thrown exception leaves
        /// CanExecute as it was.
        /// </summary>
        private static void CanUncheck(object sender, CanExecuteRoutedEventArgs e)
        {
            try
            {
                foreach (Node node in NodeSelection.Nodes)
                {
                    foreach (Node child in node.Children)
                    {
                        if (child.IsChecked)
                        {
                            e.CanExecute = true;
                            break;
                        }
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// Unchecks every child of every selected node, then reloads the selection and the image
        /// view.
        /// </summary>
        private void OnUncheck(object sender, ExecutedRoutedEventArgs e)
        {
            foreach (Node node in NodeSelection.Nodes)
            {
                foreach (Node child in node.Children)
                {
                    child.IsChecked = false;
                }
            }

            NodeSelection.Reload();
            ReloadImageView();
        }

        #endregion Add/remove pages


        #region Attach/Detach

        private void CanAttach(object sender, CanExecuteRoutedEventArgs e)
        {
            // Attach is enabled for an unattached page, or for a line whose page is unattached. It
            // is off while scanning, processing or in design mode.
            if (!AttachPermission) return;
            if (IsScanning || IsProcessing || IsInDesignMode) return;

            Node node = SelectedItem;
            if (node == null) return;
            ItemType type = node.Type;
            e.CanExecute = ((type == ItemType.Page && !node.Item.IsAttached) ||
                            (type == ItemType.KELine && node.RealParent != null && node.RealParent.Item != null && !node.RealParent.Item.IsAttached));
        }

        private void OnAttach(object sender, ExecutedRoutedEventArgs e)
        {
            if (!AttachPermission) return;
            // All selected items go into one AttachChange through UndoManager, and the permission
            // is checked again here.
            UndoManager.Add(new AttachChange(SelectedItems.ToList()));
        }

        private void CanDetach(object sender, CanExecuteRoutedEventArgs e)
        {
            // Mirrors CanAttach: a page, or a line's page, must already be attached.
            if (!DetachPermission) return;
            if (IsScanning || IsProcessing || IsInDesignMode) return;

            Node node = SelectedItem;
            if (node == null) return;
            ItemType type = node.Type;
            e.CanExecute = ((type == ItemType.Page && node.Item.IsAttached) ||
                            (type == ItemType.KELine && node.RealParent != null && node.RealParent.Item != null && node.RealParent.Item.IsAttached));
        }

        private void OnDetach(object sender, ExecutedRoutedEventArgs e)
        {
            if (!DetachPermission) return;
            UndoManager.Add(new DetachChange(SelectedItems.ToList()));
        }

        #endregion Attach/Detach

        #region Split pages

        private void CanSeparate(object sender, CanExecuteRoutedEventArgs e)
        {
            if (!IsReady() || !SplitPermission) return;

            Node node = SelectedItem;
            if (node == null) return;
            // Depends on the declared order of ItemType: the command is enabled for types after
            // Docbook, up to and including KELine.
            e.CanExecute = (node.Type > ItemType.Docbook && node.Type <= ItemType.KELine);
        }

        #endregion
    }
}
