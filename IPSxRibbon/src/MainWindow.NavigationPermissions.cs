/*
 * Handles the main window's navigation commands and exposes its permission flags. Page commands
 * (first, previous, next, last) work in two modes. In design mode they move the current image
 * index of the selected item's indexing definition, or of the current project when there is none,
 * with -1 meaning the last image. Otherwise they walk page nodes of the tree and call Goto. Field
 * navigation reads the three field panels, steps forward or back through fields that match a
 * predicate, and crosses into neighbouring nodes when a panel runs out; Goto(Node, Field) then
 * picks the page, focuses the field in every panel, records it in _focusedField and highlights it
 * on the image.
 */
using IPSx.Api;
using RenvaVel;
using RenvaVel.Fields;
using IPSxCore;
using IPSxDesigner;
using SydaDor;
using System.Windows.Controls.Ribbon;
using System.Windows.Controls.Ribbon.Primitives;
using Next;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using WPFLocalizeExtension.Engine;

namespace IPSxRibbon
{
    partial class MainWindow
    {
        private void OnBrowseForward(object sender, ExecutedRoutedEventArgs e)
        {
            BrowseHistoryIndex++;
        }

        /// <summary>
        /// Moves up one level. With the image view showing, it climbs to the enclosing page (the
        /// node itself if it is a page) and goes to that page's RealParent; if there is no page
        /// ancestor nothing happens, and the list path is not tried. Otherwise the selected list
        /// item moves to its Parent. Root and File items have no upward step.
        /// </summary>
        private void UpCmd_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (ImageView.IsVisible)
            {
                var node = ImageView.Node;
                var parent = (node.Type == ItemType.Page) ? node : node.GetParent(ItemType.Page);
                if (parent != null)
                {
                    Goto(parent.RealParent);
                }
                return;
            }
            var focused = SelectedItem;
            if (focused != null && focused.Type != ItemType.Root && focused.Type != ItemType.File)
            {
                // The item being left is stored before Show changes the selection.
                StoreInHistory(focused);

                Show(focused.Parent, false, true, true, true);
            }
        }

        /// <summary>
        /// Sets the current design image for the settings' context: the indexing definition that
        /// owns the collection if there is one, else the current project's image list. Index -1
        /// selects the last image, and an index at or past the count is ignored; with 3 images,
        /// index 5 changes nothing, while 2 selects the third. RefreshSettings runs in every case,
        /// even when no image changed.
        /// </summary>
        void GoToDesignerSettings(SettingsCollection collection, Settings settings, int index)
        {
            var definition = collection.FindAncestorOfType<IndexingDefinition>();
            if (definition != null)
            {
                GoToDesignerImage(definition, index);
            }
            else
            {
                var project = Project.Current;
                if (project != null)
                {
                    if (index < 0)
                    {
                        // Last() throws on an empty list, so -1 needs at least one image.
                        project.CurrentImage = project.Images.Last();
                    }
                    else if (index < project.Images.Count)
                    {
                        project.CurrentImage = project.Images[index];
                    }
                }
            }
            RefreshSettings(settings);
        }

        /// <summary>
        /// Same index rules as GoToDesignerSettings, applied to the definition's CurrentImages; a
        /// null definition does nothing.
        /// </summary>
        static void GoToDesignerImage(IndexingDefinition definition, int index)
        {
            if (definition == null)
            {
                return;
            }
            if (index < 0)
            {
                definition.CurrentImage = definition.CurrentImages.Last();
            }
            else if (index < definition.CurrentImages.Count)
            {
                definition.CurrentImage = definition.CurrentImages.ElementAt(index);
            }
        }

        void GoToDesignerImage(Settings settings, int index)
        {
            // A Settings item is placed by its parent SettingsCollection; if the parent is not a
            // collection, nothing happens.
            var collection = ((HierarchicalData)settings).Parent as SettingsCollection;
            if (collection != null)
            {
                GoToDesignerSettings(collection, settings, index);
            }
        }

        /// <summary>
        /// Entry point for the design-mode page commands. It reads the first selected project-tree
        /// item, so the selection must not be empty; the CanExecute handlers leave the commands
        /// disabled when DesignerImageIndex finds no selection. The type of that item decides the
        /// route to the image setters.
        /// </summary>
        void GoToDesignerImage(int index)
        {
            var focused = DesignerHelper.ProjectTree.SelectedItems.First();
            // The Operations collection is recognised by its localized display name. Its last
            // Settings, or null when it is empty, is passed on for refreshing.
            if (focused is SettingsCollection && focused.DisplayName.Equals(LocalizeDictionary.GetString("Operations")))
            {
                var collection = focused as SettingsCollection;
                GoToDesignerSettings(collection, collection.Count > 0 ? collection.Last() : null, index);
            }
            else if (focused is Zone)
            {
                // A zone's Settings sits two levels up; if something else is there, the move is
                // skipped.
                var settings = ((focused as Zone).Parent.Parent as Settings);
                if (settings != null)
                {
                    GoToDesignerImage(settings, index);
                }
            }
            else if (focused is Settings)
            {
                GoToDesignerImage(focused as Settings, index);
            }
            else
            {
                // Fallback for other items. Only this path pushes the new current image's node to
                // the image viewer, and only when a definition was found.
                var definition = focused.FindAncestorOfType<IndexingDefinition>();
                GoToDesignerImage(definition, index);
                if (definition != null)
                {
                    ImageViewer.Instance.Set(definition.CurrentImage.Image.Node, null, false, true);
                }
            }
        }

        /// <summary>
        /// Position of the current design image, or -1 when nothing is selected or there is no
        /// current project. The selection's indexing definition takes precedence over the project.
        /// With five images and the third current, it yields 2; IndexOf also gives -1 when the
        /// current image is not in the list.
        /// </summary>
        int DesignerImageIndex
        {
            get
            {
                if (!DesignerHelper.ProjectTree.SelectedItems.Any())
                {
                    return -1;
                }

                var definition = DesignerHelper.ProjectTree.SelectedItems.First().FindAncestorOfType<IndexingDefinition>();
                if (definition != null)
                {
                    return definition.CurrentImages.IndexOf(definition.CurrentImage);
                }
                var project = Project.Current;
                if (project == null)
                {
                    return -1;
                }
                return project.Images.IndexOf(project.CurrentImage);
            }
        }

        /// <summary>
        /// Index of the last image in the same list DesignerImageIndex reads, with -1 under the
        /// same empty conditions; five images give 4, one image gives 0.
        /// </summary>
        int DesignerLastImageIndex
        {
            get
            {
                if (!DesignerHelper.ProjectTree.SelectedItems.Any())
                {
                    return -1;
                }
                var definition = DesignerHelper.ProjectTree.SelectedItems.First().FindAncestorOfType<IndexingDefinition>();
                if (definition != null)
                {
                    return definition.CurrentImages.Count - 1;
                }
                if (Project.Current == null)
                {
                    return -1;
                }
                return Project.Current.Images.Count - 1;
            }
        }

        /// <summary>
        /// A Field maps to its RealParent, so callers get the node that holds the field; any other
        /// item, or null, is returned as is.
        /// </summary>
        Node GetSelectedNode()
        {
            var selected = SelectedItem;
            if (selected == null || selected.Type != ItemType.Field)
            {
                return selected;
            }
            return selected.RealParent;
        }

        /// <summary>
        /// Null unless that node is a page, which keeps the list-mode page commands disabled for
        /// other selections.
        /// </summary>
        Node GetSelectedPage()
        {
            var node = GetSelectedNode();
            if (node == null || node.Type != ItemType.Page)
            {
                return null;
            }
            return node;
        }

        /// <summary>
        /// While the item helper is locked, the handler returns without setting CanExecute, which
        /// stays at WPF's default of false. In design mode First is enabled only past the first
        /// image: index 2 of 5 enables it, while index 0 or -1 does not.
        /// </summary>
        private void FirstPage_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (Next.ItemHelper.Locked)
            {
                return;
            }
            if (IsInDesignMode)
            {
                e.CanExecute = DesignerImageIndex > 0 && DesignerLastImageIndex != 0;
                return;
            }
            var page = GetSelectedPage();
            e.CanExecute = page != null && !page.IsFirst();
        }

        private void PrevPage_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (Next.ItemHelper.Locked)
            {
                return;
            }

            if (IsInDesignMode)
            {
                e.CanExecute = DesignerImageIndex > 0 && DesignerLastImageIndex != 0;
                return;
            }
            var page = GetSelectedPage();
            // The null-conditional leaves the command disabled when no page is selected; otherwise
            // it needs an earlier page node.
            e.CanExecute = page?.GetPrev(n => n.Type == ItemType.Page) != null;
        }

        private void NextPage_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (Next.ItemHelper.Locked)
            {
                return;
            }
            if (IsInDesignMode)
            {
                // Enabled only before the last image: index 2 with last 4 enables it, while one
                // image (0 and 0) or no selection (-1 and -1) leaves it off.
                e.CanExecute = DesignerImageIndex < DesignerLastImageIndex && DesignerLastImageIndex != 0;
                return;
            }
            var page = GetSelectedPage();
            e.CanExecute = page?.GetNext(n => n.Type == ItemType.Page) != null;
        }

        private void LastPage_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (Next.ItemHelper.Locked)
            {
                return;
            }
            if (IsInDesignMode)
            {
                e.CanExecute = DesignerImageIndex < DesignerLastImageIndex && DesignerLastImageIndex != 0;
                return;
            }
            var page = GetSelectedPage();
            e.CanExecute = page != null && !page.IsLast();
        }

        private void FirstPageCmd_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (IsInDesignMode)
            {
                // Index 0 is the first image. In list mode, First and Last jump within the
                // children of the page's RealParent.
                GoToDesignerImage(0);
                return;
            }
            var page = GetSelectedPage();
            if (page != null && page.RealParent.HasChildren())
            {
                Goto(page.RealParent.Children.First());
            }
        }

        private void LastPageCmd_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (IsInDesignMode)
            {
                // -1 is the marker for the last image in both image setters.
                GoToDesignerImage(-1);
                return;
            }
            var page = GetSelectedPage();
            if (page != null && page.RealParent.HasChildren())
            {
                Goto(page.RealParent.Children.Last());
            }
        }

        private void PrevPageCmd_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (IsInDesignMode)
            {
                // From index 2 this requests 1; CanExecute keeps the index above 0, so the step
                // does not produce the -1 last-image marker.
                GoToDesignerImage(DesignerImageIndex - 1);
                return;
            }
            var page = GetSelectedPage();
            if (page != null)
            {
                Goto(page.GetPrev(n => n.Type == ItemType.Page));
            }
        }

        private void NextPageCmd_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (IsInDesignMode)
            {
                // An index past the end is ignored by the setters, so the image stays unchanged.
                GoToDesignerImage(DesignerImageIndex + 1);
                return;
            }
            var page = GetSelectedPage();
            if (page != null)
            {
                Goto(page.GetNext(n => n.Type == ItemType.Page));
            }
        }

        /// <summary>
        /// Moves focus to the previous field matching predicate. The panels are checked in order
        /// and each visible one overwrites node, so node comes from the last visible panel while
        /// fieldset is the last panel with a focused field. With no focused field, nothing happens.
        /// Within the panel it steps back from the focused field; at the start it moves to the
        /// previous node that has a matching field and focuses that node's last match.
        /// </summary>
        void GotoPrevField(Func<Field, bool> predicate)
        {
            Node node = null;
            FieldsetUI fieldset = null;

            if (Fields0.IsVisible)
            {
                node = Fields0.Node;
                if (Fields0.FocusedField != null)
                {
                    fieldset = Fields0;
                }
            }

            if (Fields1.IsVisible)
            {
                node = Fields1.Node;
                if (Fields1.FocusedField != null)
                {
                    fieldset = Fields1;
                }
            }


            if (Fields2.IsVisible)
            {
                node = Fields2.Node;
                if (Fields2.FocusedField != null)
                {
                    fieldset = Fields2;
                }
            }

            if (fieldset == null || node == null)
            {
                return;
            }
            var focused = fieldset.FocusedField;

            focused = fieldset.FieldsSource.Fields.GetPrev(focused, predicate);
            if (focused != null)
            {
                // Passing false keeps the current view and only moves focus, unless Goto finds a
                // page under node, which forces a refresh.
                Goto(node, focused, false);
                return;
            }

            // Reached only when the focused panel has no earlier match.
            node = node.GetPrev(n => n.HasFields(predicate));

            var items = node?.Item as ItemWithFields;
            if (items == null)
            {
                return;
            }
            Goto(node, items.Fields.LastOrDefault(predicate));
        }

        /// <summary>
        /// Forward counterpart of GotoPrevField with two additions. foundField holds the first
        /// match in the last visible panel that has a field list; it is used when no panel has a
        /// focused field. fieldsets queues visible panels met after a focused panel was already
        /// seen, in panel order. When the focused panel has no later match, these queued panels are
        /// searched from their first match before moving on to the next node.
        /// </summary>
        void GotoNextField(Func<Field, bool> predicate)
        {
            Node node = null;
            FieldsetUI fieldset = null;
            Field foundField = null;

            List<FieldsetUI> fieldsets = new List<FieldsetUI>();
            if (Fields0.IsVisible)
            {
                node = Fields0.Node;
                if (Fields0.FieldsSource?.Fields != null)
                {
                    foundField = Fields0.FieldsSource.Fields.FirstOrDefault(predicate);
                }
                if (Fields0.FocusedField != null)
                {
                    fieldset = Fields0;
                }
            }

            if (Fields1.IsVisible)
            {
                node = Fields1.Node;
                if (Fields1.FieldsSource?.Fields != null)
                {
                    foundField = Fields1.FieldsSource.Fields.FirstOrDefault(predicate);
                }
                if (fieldset != null)
                {
                    fieldsets.Add(Fields1);
                }
                if (Fields1.FocusedField != null)
                {
                    fieldset = Fields1;
                }
            }

            if (Fields2.IsVisible)
            {
                node = Fields2.Node;
                if (Fields2.FieldsSource?.Fields != null)
                {
                    foundField = Fields2.FieldsSource.Fields.FirstOrDefault(predicate);
                }
                if (fieldset != null)
                {
                    fieldsets.Add(Fields2);
                }
                if (Fields2.FocusedField != null)
                {
                    fieldset = Fields2;
                }
            }

            if (node == null)
            {
                return;
            }
            if (fieldset == null)
            {
                Goto(node, foundField);
                return;
            }

            var focused = fieldset.FocusedField;
            focused = fieldset.FieldsSource.Fields.GetNext(focused, predicate);
            // The queue is drained front to back, and the first panel with any matching field ends
            // the loop.
            while (focused == null && fieldsets.Count > 0)
            {
                fieldset = fieldsets[0];
                fieldsets.RemoveAt(0);
                focused = fieldset.FieldsSource.Fields.FirstOrDefault(predicate);
            }

            if (focused != null)
            {
                Goto(node, focused, false);
                return;
            }

            // Reached only when the focused panel and every queued panel are exhausted; the next
            // node's first match is focused.
            node = node.GetNext(n => n.HasFields(predicate));

            var items = node?.Item as ItemWithFields;
            if (items == null)
            {
                return;
            }
            Goto(node, items.Fields.FirstOrDefault(predicate));
        }

        private void OnMoveLeft(object sender, ExecutedRoutedEventArgs e)
        {
            ImageView.MoveLeft();
        }

        private void OnMoveRight(object sender, ExecutedRoutedEventArgs e)
        {
            ImageView.MoveRight();
        }

        /// <summary>
        /// Plain field navigation visits editable fields only.
        /// </summary>
        private void OnGotoPrevField(object sender, ExecutedRoutedEventArgs e)
        {
            GotoPrevField(f => f.IsEditable);
        }

        private void OnGotoNextField(object sender, ExecutedRoutedEventArgs e)
        {
            GotoNextField(f => f.IsEditable);
        }

        /// <summary>
        /// The invalid-field commands add !IsValid to the same filter, so read-only invalid fields
        /// are skipped.
        /// </summary>
        private void PrevInvalidFieldCmd_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            GotoPrevField(f => f.IsEditable && !f.IsValid);
        }

        private void NextInvalidFieldCmd_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            GotoNextField(f => f.IsEditable && !f.IsValid);
        }

        /// <summary>
        /// Handles a panel's focus change. Every call makes that panel the controller's current
        /// fieldset, even when nothing else changes. When its focused field equals the one Goto
        /// last recorded in _focusedField, no further Goto follows. A panel whose field has
        /// subfields but no node borrows Fields1's node. The final Goto refreshes only if
        /// SystemVariables.AutoSelect is set.
        /// </summary>
        private void OnFocusChanged(object sender)
        {
            var fieldset = sender as FieldsetUI;
            if (fieldset == null)
            {
                return;
            }

            FieldsetController.Instance.Fieldset = fieldset;

            if (fieldset.FocusedField == _focusedField)
            {
                return;
            }

            if (fieldset.Field != null && fieldset.Field.FieldCount > 0 && fieldset.Node == null)
            {
                fieldset.Node = Fields1.Node;
            }

            Goto(fieldset.Node, fieldset.FocusedField, SystemVariables.AutoSelect);
        }

        void Goto(Node node, bool store = true)
        {
            // Navigation requested while isRefreshing is set is dropped.
            if (isRefreshing)
            {
                return;
            }
            Show(node, true, true, store);
        }

        /// <summary>
        /// Focuses field after choosing the page to show. From node it follows first children down
        /// to a page. The field's page index then picks that sibling under the same RealParent; an
        /// index past the sibling count keeps the first page found, and a negative index uses the
        /// selected item when it is a page. Finding any page forces a refresh; otherwise node is
        /// shown only if refresh was requested. Every panel then focuses the field, _focusedField
        /// is updated, and the image highlights it, zooming when the project has AutoZoom.
        /// </summary>
        void Goto(Node node, Field field, bool refresh = true)
        {
            if (node == null || field == null) {
                return;
            }

            var page = node;
            while (page.Type != ItemType.Page && page.HasChildren())
            {
                page = page.Children[0];
            }
            if (page.Type != ItemType.Page)
            {
                page = null;
            }

            var index = field.GetPageIndex();
            if (page != null)
            {
                if (index < 0 && SelectedItem.Type == ItemType.Page)
                {
                    page = SelectedItem;
                }

                if (index >= 0 && index < page.RealParent.Children.Count)
                {
                    page = page.RealParent.Children[index];
                }
                refresh = true;
            }

            if (refresh)
            {
                Goto(page ?? node);
            }

            Fields0.FocusField(field);
            Fields1.FocusField(field);
            Fields2.FocusField(field);
            _focusedField = field;
            ImageView.Highlight(field, Project.Current != null && Project.Current.AutoZoom);
        }

        /// <summary>
        /// Focuses the first invalid field of node, or of the next invalid node after it. If that
        /// node has no fields, or FirstOrDefault finds no invalid field, Goto receives null and
        /// returns.
        /// </summary>
        void FocusInvalidNodeField(Node node)
        {
            if (node == null)
            {
                return;
            }
            if (!node.IsInvalid)
            {
                node = node.GetNext(n => n.IsInvalid);
            }
            var items = node?.Item as ItemWithFields;
            if (items == null)
            {
                return;
            }

            Goto(node, items.Fields.FirstOrDefault(f => !f.IsValid));
        }

        private void CreateFieldCmd_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Field creation depends only on design permission.
            e.CanExecute = DesignPermission;
        }

        /// <summary>
        /// Only the first visible panel, in the order Fields0, Fields1, Fields2, receives the
        /// command; with none visible, nothing happens.
        /// </summary>
        private void CreateFieldCmd_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (Fields0.Visibility == Visibility.Visible)
            {
                Fields0.CreateFieldCmd_Executed(sender, e);
            }
            else if (Fields1.Visibility == Visibility.Visible)
            {
                Fields1.CreateFieldCmd_Executed(sender, e);
            }
            else if (Fields2.Visibility == Visibility.Visible)
            {
                Fields2.CreateFieldCmd_Executed(sender, e);
            }
        }

        /// <summary>
        /// Image scaling steps by 10% per command, for example from 1.0 to 1.1. The source check
        /// lets the image button scale the image even when ImageView is hidden; otherwise the list
        /// zoom moves by -1, while zoom out moves it by +1.
        /// </summary>
        void OnZoomIn(object sender, ExecutedRoutedEventArgs e)
        {
            if (ImageView.IsVisible || object.Equals(e.OriginalSource, rptImageIncrease))
            {
                ImageView.Scale(1.1);
                return;
            }
            List.Zoom(-1);
        }

        void OnZoomOut(object sender, ExecutedRoutedEventArgs e)
        {
            if (ImageView.IsVisible || object.Equals(e.OriginalSource, rptImageDecrease))
            {
                ImageView.Scale(0.9);
                return;
            }
            List.Zoom(1);
        }

        void CanFit(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = ImageView.IsVisible;
        }

        /// <summary>
        /// CanExecute defaults to false, so in list mode only a selection that is neither a file
        /// nor root enables zoom; design mode needs the image view.
        /// </summary>
        void CanZoom(object sender, CanExecuteRoutedEventArgs e)
        {
            if (IsInDesignMode)
            {
                e.CanExecute = ImageView.IsVisible;
                return;
            }
            var focused = SelectedItem;
            if (focused != null && focused.Type != ItemType.File && focused.Type != ItemType.Root)
            {
                e.CanExecute = true;
            }
        }

        /// <summary>
        /// Dependency property wrappers; only this class can set them.
        /// </summary>
        public int ZoomIndex
        {
            get { return (int)GetValue(ZoomIndexProperty); }
            private set { SetValue(ZoomIndexProperty, value); }
        }

        public string ZoomValue
        {
            get { return (string)GetValue(ZoomValueProperty); }
            private set { SetValue(ZoomValueProperty, value); }
        }

        /// <summary>
        /// Ignored while the image view is hidden. index selects a factor from ZoomFactorTable, so
        /// it must lie within that table.
        /// </summary>
        void OnZoomChanged(int index)
        {
            if (!ImageView.IsVisible)
            {
                return;
            }
            ImageView.ScaleFactor = ZoomFactorTable[index];
            UpdateImageZoomValue();
        }

        /// <summary>
        /// Rounds to the nearest percent: 1.234 gives 123.4 + 0.5 = 123.9, truncated to 123 and
        /// shown as 123%; 0.995 gives 100%.
        /// </summary>
        void UpdateImageZoomValue()
        {
            ZoomValue = ((int)(ImageView.ScaleFactor * 100 + 0.5)) + "%";
        }

        /// <summary>
        /// Assigns and notifies without comparing, so each set raises the change event even for the
        /// same value; a null name stores the value silently.
        /// </summary>
        void SetPermission(ref bool permission, bool value, string property)
        {
            permission = value;
            if (property != null)
            {
                OnPropertyChanged(property);
            }
        }

        /// <summary>
        /// Derived from design mode and ToolPermission, with no backing field.
        /// </summary>
        public bool ShowTools { get { return !IsInDesignMode && ToolPermission; } }
        public bool ScanPermission { get { return _scanPermission; } set { SetPermission(ref _scanPermission, value, "ScanPermission"); } }
        public bool SettingsPermission { get { return _settingsPermission; } set { SetPermission(ref _settingsPermission, value, "SettingsPermission"); } }
        public bool CreatePermission { get { return _createPermission; } set { SetPermission(ref _createPermission, value, "CreatePermission"); } }
        public bool DeletePermission { get { return _deletePermission; } set { SetPermission(ref _deletePermission, value, "DeletePermission"); } }
        public bool UndeletePermission { get { return _undeletePermission; } set { SetPermission(ref _undeletePermission, value, "UndeletePermission"); } }
        public bool SplitPermission { get { return _splitPermission; } set { SetPermission(ref _splitPermission, value, "SplitPermission"); } }
        public bool CutPermission { get { return _cutPermission; } set { SetPermission(ref _cutPermission, value, "CutPermission"); } }
        public bool CopyPermission { get { return _copyPermission; } set { SetPermission(ref _copyPermission, value, "CopyPermission"); } }
        public bool PastePermission { get { return _pastePermission; } set { SetPermission(ref _pastePermission, value, "PastePermission"); } }
        public bool MergePermission { get { return _mergePermission; } set { SetPermission(ref _mergePermission, value, "MergePermission"); } }
        /// <summary>
        /// Reorder also needs SystemVariables.ShowReorder; the stored flag alone is not enough.
        /// </summary>
        public bool ReorderPermission { get { return _reorderPermission && SystemVariables.ShowReorder; } set { SetPermission(ref _reorderPermission, value, "ReorderPermission"); } }
        public bool SwapPermission { get { return _swapPermission; } set { SetPermission(ref _swapPermission, value, "SwapPermission"); } }
        /// <summary>
        /// Attach and Detach are also false whenever SystemVariables.AssemblyName equals one
        /// particular name, whatever the stored flag.
        /// </summary>
        public bool AttachPermission { get { return _attachPermission && SystemVariables.AssemblyName != "VelvaNia File"; } set { SetPermission(ref _attachPermission, value, "AttachPermission"); } }
        public bool DetachPermission { get { return _detachPermission && SystemVariables.AssemblyName != "VelvaNia File"; } set { SetPermission(ref _detachPermission, value, "DetachPermission"); } }
        public bool RotatePermission { get { return _rotatePermission; } set { SetPermission(ref _rotatePermission, value, "RotatePermission"); } }
        public bool CropPermission { get { return _cropPermission; } set { SetPermission(ref _cropPermission, value, "CropPermission"); } }
        public bool FillPermission { get { return _fillPermission; } set { SetPermission(ref _fillPermission, value, "FillPermission"); } }
        public bool DesignPermission { get { return _designPermission; } set { SetPermission(ref _designPermission, value, "DesignPermission"); } }
        public bool CustomizePermission { get { return _customizePermission; } set { SetPermission(ref _customizePermission, value, "CustomizePermission"); } }
        public bool CreateProjectPermission { get { return _createProjectPermission; } set { SetPermission(ref _createProjectPermission, value, "CreateProjectPermission"); } }
        bool DeleteProjectPermission { get { return _deleteProjectPermission; } set { SetPermission(ref _deleteProjectPermission, value, "DeleteProjectPermission"); } }

        /// <summary>
        /// True when any of design, crop or fill is allowed and the window is in navigation mode.
        /// </summary>
        public bool ToolPermission { get { return (DesignPermission || CropPermission || FillPermission) && IsInNavigationMode; } }
        /// <summary>
        /// Unlike the SetPermission properties, this setter ignores unchanged values and also
        /// notifies the dependent SharePermission and GroupsUpdate.
        /// </summary>
        public bool ImportExportPermission
        {
            get { return _importExportPermission; }
            set
            {
                if(_importExportPermission == value)
                {
                    return;
                }

                _importExportPermission = value;
                OnPropertyChanged("ImportExportPermission");
                OnPropertyChanged("SharePermission");
                OnPropertyChanged("GroupsUpdate");
            }
        }
        /// <summary>
        /// Sharing is allowed when either import/export or process permission is set; both setters
        /// raise its notification.
        /// </summary>
        public bool SharePermission { get { return _importExportPermission || _processPermission; } }

        public bool ProcessPermission
        {
            get { return _processPermission; }
            set
            {
                if (_processPermission == value)
                {
                    return;
                }
                _processPermission = value;
                OnPropertyChanged("ProcessPermission");
                OnPropertyChanged("SharePermission");
            }
        }

        public bool ShowVerify
        {
            get { return _showVerify; }
            set
            {
                if(_showVerify == value)
                {
                    return;
                }

                _showVerify = value;
                OnPropertyChanged("ShowVerify");
            }
        }

        /// <summary>
        /// Constant true; ImportExportPermission raises a change for it so bindings re-read it.
        /// </summary>
        public bool GroupsUpdate { get { return true; } }
    }
}
