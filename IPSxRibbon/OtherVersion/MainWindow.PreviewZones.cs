/*
 * Routes a selected project-tree item to the matching designer panel, and runs a background
 * preview that applies a Settings item's image-processing operations to a sample image, then shows
 * the result with its zones. Select checks the item's runtime type, fills the shared panel fields
 * and calls Show, which collapses the other panels and starts editing; it then records
 * lastSelectedItem for the next call's comparisons. RefreshSettings queues a PreviewItem under the
 * Synch handle and signals WakeUp. A single STA thread, started on first use, drains the queue
 * keeping only the newest request and calls OnPreview. OnPreview hands OnFinishPreview to the UI
 * dispatcher, which saves the processed image, wires zone handlers and sets the viewer tool. The
 * stream, _image and zones fields carry state from one preview to the next.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;

using Handler = System.EventHandler;
using Point = System.Windows.Point;
using Size = System.Windows.Size;
using Rectangle = System.Windows.Shapes.Rectangle;
using WPFLocalizeExtension.Engine;
using WPFLocalizeExtension.Providers;

using Microsoft.Win32;
using Microsoft.Windows.Controls.Ribbon;

using RenvaVel;
using IPSxCore;
using IPSxDesigner;
using DraneTia;
using SydaDor;
using IPSx.Api;
using _Button = System.Windows.Controls.Button;
using _CheckBox = System.Windows.Controls.CheckBox;
using _ComboBox = System.Windows.Controls.ComboBox;
using _Point = System.Windows.Point;
using _ContextMenu = System.Windows.Controls.ContextMenu;
using _ListView = System.Windows.Controls.ListView;
using _MenuItem = System.Windows.Controls.MenuItem;
using _Rectangle = System.Windows.Shapes.Rectangle;
using _TreeView = System.Windows.Controls.TreeView;
using _TreeViewItem = System.Windows.Controls.TreeViewItem;

namespace IPSxRibbon
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : IPSx.Api.IEventListener, IProgressListener, IApplication, INotifyPropertyChanged, IHierarchicalDataClipBoardHost, IException
	{
        /// <summary>
        /// Returns at once on null, on reselecting the last item unless forceUpdate is set, and
        /// outside design mode. In those cases lastSelectedItem and the clipboard item stay
        /// unchanged, so the next call still compares against the older selection.
        /// </summary>
        public void Select(IHierarchicalData item, bool forceUpdate = false)
        {
            if (item == null)
            {
                return;
            }

            if (!forceUpdate)
            {
                if (item == lastSelectedItem)
                {
                    return;
                }
            }

            if (!IsInDesignMode)
            {
                return;
            }

            FrameworkElement settingsUI = null;

            // Runs before any Show or ShowProperties call below, and those are where BeginEdit is
            // started on the newly shown panel.
            EndEdit();

            // CurrentSettings follows the Settings that the selection belongs to: the item itself,
            // or a Zone's nearest Settings ancestor. Items of other types leave it as it was.
            if (item is Settings)
            {
                Selection.Instance.CurrentSettings = item as Settings;
            }
            else if (item is Zone)
            {
                Selection.Instance.CurrentSettings = item.FindAncestorOfType<Settings>();
            }

            // The tests below run in order, and an item takes the first branch whose type matches.
            // Items that match none collapse every panel, ImageView included.
            if (item is BatchDefinition)
            {
                var batchDefinition = item as BatchDefinition;

                // ShowFieldsInBatches chooses between the fields editor and the properties editor
                // for the same batch definition. The fields node in the next branch always opens
                // the fields editor, using its Definition.
                if (SystemVariables.ShowFieldsInBatches)
                {
                    batchFields.BatchDefinition = batchDefinition;
                    Show(batchFields);
                }
                else
                {
                    batchDefinitionProperties.BatchDefinition = batchDefinition;
                    Show(batchDefinitionProperties);
                }
            }
            else if (item is BatchFieldsDefinition)
            {
                var fieldsDefinition = item as BatchFieldsDefinition;
                batchFields.BatchDefinition = fieldsDefinition.Definition;
                Show(batchFields);
            }
            else if (item is DocumentDefinition)
            {
                var documentDefinition = item as DocumentDefinition;

                // Same choice as for batches, driven by ShowFieldsInDocuments.
                if (SystemVariables.ShowFieldsInDocuments)
                {
                    documentFields.DocumentDefinition = documentDefinition;
                    Show(documentFields);
                }
                else
                {
                    documentDefinitionProperties.DocumentDefinition = documentDefinition;
                    Show(documentDefinitionProperties);
                }
            }
            else if (item is DocumentFieldsDefinition)
            {
                var fieldsDefinition = item as DocumentFieldsDefinition;
                documentFields.DocumentDefinition = fieldsDefinition.Definition;
                Show(documentFields);
            }
            else if (item is OutputType)
            {
                outputTypeProperties.Initialize(item as OutputType);
                Show(outputTypeProperties);
            }
            else if (item is OutputTypeCollection)
            {
                // The panel is shown before its data is set. Outputs is cleared first, so
                // reselecting the same collection still passes a different value to the control
                // instead of an identical one.
                Show(outputTypesControl, true);

                outputTypesControl.Outputs = null;
                outputTypesControl.Outputs = item as OutputTypeCollection;
            }
            else if (item is ProjectProperties)
            {
                Show(projectProperties);

                // Always bound to Project.Current rather than to the selected node.
                projectProperties.Project = Project.Current;
            }
            else if (item is FieldDescriptorCollection)
            {
                var fields = item as FieldDescriptorCollection;

                fieldDescriptors.Fields = fields;
                Show(fieldDescriptors);
            }
            else if (item is FieldDescriptor)
            {
                var field = item as FieldDescriptor;

                fieldDescriptorProperties.DescriptorProperties.Descriptor = field;

                Show(fieldDescriptorProperties);
            }
            else if (item is PageDefinition)
            {
                // && binds tighter than ||. The parent is selected first when the previous item
                // was a non-page, or a page under a different parent. With no previous item the
                // parent is not selected. Example: moving from page P1 to its sibling P2 skips the
                // parent, while moving from a batch to P2 selects P2's parent first, then shows
                // pageProperties over it.
                if (lastSelectedItem != null && !(lastSelectedItem is PageDefinition) || (lastSelectedItem is PageDefinition && !lastSelectedItem.Parent.Equals(item.Parent)))
                {
                    Select(item.Parent, false);
                }

                var pageDefinition = item as PageDefinition;

                pageProperties.DataContext = pageDefinition;

                Show(pageProperties);
            }
            else if (item is SettingsCollection)
            {
                // Unlike the page branch, a null lastSelectedItem also selects the parent first.
                // After that recursive call lastSelectedItem may already be the parent, unless the
                // parent is a Project or was already selected, and the Zone test below then sees
                // that value.
                if (lastSelectedItem == null || !(lastSelectedItem is SettingsCollection) || (lastSelectedItem is SettingsCollection && lastSelectedItem.Parent != null && !lastSelectedItem.Parent.Equals(item.Parent)))
                {
                    Select(item.Parent, false);
                }

                var collection = item as SettingsCollection;

                Show(ImageView);

                // With settings present, the last one in the collection is previewed, except when
                // the previous selection was a zone inside this same collection.
                if (collection.Count > 0)
                {
                    if (!(lastSelectedItem is Zone) || ((lastSelectedItem as Zone).FindAncestorOfType<SettingsCollection>() != item))
                    {
                        RefreshSettings(collection.Last());
                    }
                }
                else
                {
                    // For an empty collection the viewer shows the nearest page, batch or document
                    // image, else the project's current image, else nothing, and never an overlay.
                    var page = collection.FindAncestorOfType<PageDefinition>();
                    var batch = collection.FindAncestorOfType<BatchDefinition>();
                    var doc = collection.FindAncestorOfType<DocumentDefinition>();

                    if (page != null)
                    {
                        ImageView.Set(page.CurrentImage.Image.Node, (Node)null, false, true);
                    }
                    else if (batch != null)
                    {
                        ImageView.Set(batch.CurrentImage.Image.Node, (Node)null, false, true);
                    }
                    else if (doc != null)
                    {
                        ImageView.Set(doc.CurrentImage.Image.Node, (Node)null, false, true);
                    }
                    else
                    {
                        var project = Project.Current;

                        if (project.CurrentImage != null && project.CurrentImage.Image != null)
                        {
                            ImageView.Set(project.CurrentImage.Image.Node, (Node)null, false, true);
                        }
                        else
                        {
                            ImageView.Set((Node)null, (Node)null, false, true);
                        }
                    }
                }

                Show(ImageView);

                // A collection has no zones of its own, so the viewer is reset to the select tool
                // with no zones and no current zone.
                RenvaVel.ImageViewer.Instance.Zones = null;
                RenvaVel.ImageViewer.Instance.Tool = RenvaVel.Tool.Select;
                RenvaVel.ImageViewer.Instance.CurrentZone = null;
            }
            else if (item is Settings)
            {
                var selectedZoneContainerOld = lastSelectedItem;
                
                // Coming back from one of this settings' own zones clears the viewer's current
                // zone but keeps the zones loaded.
                if (lastSelectedItem != null && lastSelectedItem is Zone && (lastSelectedItem as Zone).FindAncestorOfType<Settings>() == item)
                {
                    RenvaVel.ImageViewer.Instance.CurrentZone = null;
                }

                Show(ImageView);

                var settings = item as Settings;

                // Settings whose parent's display name is "Outputs", in any letter case, get
                // neither a preview nor a property panel; only their zones are wired below.
                if (!settings.Parent.DisplayName.Equals("Outputs", StringComparison.InvariantCultureIgnoreCase))
                {
                    // A new preview runs only when the previous selection did not belong to this
                    // settings. Example: after selecting a zone under settings S, selecting S just
                    // makes the viewer visible again.
                    if (selectedZoneContainerOld == null || settings != selectedZoneContainerOld.FindAncestorOfType<Settings>())
                    {
                        RefreshSettings(settings);
                    }
                    else
                    {
                        RenvaVel.ImageViewer.Instance.Visibility = System.Windows.Visibility.Visible;
                    }

                    // The panel comes from the settings itself. ShowProperties starts editing on
                    // it when it implements IEditableObject; it does not collapse other panels.
                    settingsUI = settings.GetUserInterface("Direct");

                    if (settingsUI != null)
                    {
                        ShowProperties(settingsUI);

                        if (settingsUI is OperationStackControl)
                        {
                            (settingsUI as OperationStackControl).Settings = item as OperationStackSettings;
                        }

                        var operationStackControl = settingsUI as OperationStackControl;

                        if (operationStackControl != null)
                        {
                            // The imageChanged field is filled once, while the subscription uses
                            // the method group. Removing before adding means showing the same
                            // control again leaves exactly one handler, because removing a handler
                            // that is not attached does nothing.
                            if (imageChanged == null)
                            {
                                imageChanged = new Handler(DesignerView_ImageChanged);
                            }

                            operationStackControl.ImageChanged -= DesignerView_ImageChanged;
                            operationStackControl.ImageChanged += DesignerView_ImageChanged;
                        }
                    }
                }

                // Without zones the viewer stays on the select tool. Otherwise zones are
                // reassigned only when they are a different instance, and the zone-drawing tool is
                // chosen.
                var zones = settings.Zones;

                if (zones == null)
                {
                    RenvaVel.ImageViewer.Instance.Tool = RenvaVel.Tool.Select;
                }
                else
                {
                    if (RenvaVel.ImageViewer.Instance.Zones != zones)
                    {
                        RenvaVel.ImageViewer.Instance.Zones = zones;
                    }

                    RenvaVel.ImageViewer.Instance.Tool = RenvaVel.Tool.Zone;
                }
            }
            else if (item is Zone)
            {
                // Entering a zone from outside its collection first selects the zone's
                // grandparent, so a preview and the zones load. Its nearest Settings ancestor is
                // then set to not selected but expanded, so the tree keeps the zone highlighted.
                if (lastSelectedItem == null || !(lastSelectedItem is Zone) || (lastSelectedItem is Zone && lastSelectedItem.Parent != null && !lastSelectedItem.Parent.Equals(item.Parent)))
                {
                    if (item.Parent != null)
                    {
                        Select(item.Parent.Parent, false);

                        var settingsContainer = item.FindAncestorOfType<Settings>();

                        settingsContainer.IsSelected = false;
                        settingsContainer.IsExpanded = true;
                    }
                }

                // The zone panel goes through ShowProperties, not Show, so the panels are not
                // collapsed, and ShowProperties makes ImageView visible if it is hidden.
                RenvaVel.ImageViewer.Instance.CurrentZone = item as Zone;
                zoneProperties.Zone = item as Zone;

                ShowProperties(zoneProperties);
            }
            else if (item is BatchDefinitionCollection)
            {
                batchDefinitionsProperties.BatchDefinitions = (BatchDefinitionCollection)item;

                Show(batchDefinitionsProperties);
            }
            else if (item is DocumentDefinitionCollection)
            {
                documentDefinitionsProperties.DocumentDefinitions = (DocumentDefinitionCollection)item;

                Show(documentDefinitionsProperties);
            }
            else if (item is ScriptTypeCollection)
            {
                scriptTypesProperties.Initialize(item as ScriptTypeCollection);
                Show(scriptTypesProperties);
            }
            else if (item is ScriptType)
            {
                scriptTypeProperties.Initialize(item as ScriptType);
                Show(scriptTypeProperties);
            }
            else if (item is DataSourceTypeCollection)
            {
                dataSourceTypesProperties.Initialize(item as DataSourceTypeCollection);
                Show(dataSourceTypesProperties);
            }
            else if (item is DataSourceType)
            {
                dataSourceTypeProperties.Initialize(item as DataSourceType);
                Show(dataSourceTypeProperties);
            }
            else if (item is PageDefinitionCollection)
            {
                var pages = item as PageDefinitionCollection;

                pagesProperties.Pages = pages;

                Show(pagesProperties);
            }
            else if (item is ImageDefinitionCollection)
            {
                imageList.Images = null;
                imageList.Images = item as ImageDefinitionCollection;

                Show(imageList);
            }
            else if (item is ProjectParametersCollection)
            {
                parametersControl.Initialize(item as ProjectParametersCollection);

                Show(parametersControl);
            }
            else
            {
                // CollapseAll passes null, so ImageView is collapsed as well.
                this.CollapseAll();
            }

            // Project nodes are never recorded, so later comparisons keep using the last
            // non-project item.
            if (!(item is Project))
            {
                lastSelectedItem = item;
            }
            
            SimpleClipBoard.Instance.ClippedItem = item;

            // settingsUI is non-null only when the Settings branch found a user interface.
            UpdateRightPanel(settingsUI);
        }

        /// <summary>
        /// Stores the panel in editableObject and begins editing only when it implements
        /// IEditableObject. The zone panel additionally forces ImageView visible because zones are
        /// edited on the image.
        /// </summary>
        public void ShowProperties(FrameworkElement properties)
        {
            if (properties is IEditableObject)
            {
                editableObject = properties as IEditableObject;
                editableObject.BeginEdit();
            }

            if (properties == zoneProperties && !ImageView.IsVisible)
            {
                ImageView.Visibility = Visibility.Visible;
            }
        }

        #region Handlers

        /// <summary>
        /// Attached to the zones of the latest preview in OnFinishPreview. When that collection
        /// becomes empty, the shared property host is cleared and hidden.
        /// </summary>
        private void zones_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            var collection = sender as ZoneCollection;

            if (collection != null && collection.Count == 0 && RenvaVel.UIElementPropertiesExtension.Host != null)
            {
                RenvaVel.UIElementPropertiesExtension.Host.Content = null;
                RenvaVel.UIElementPropertiesExtension.Host.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// After any change, zone_PropertyChanged is removed and re-added on each zone. Existing
        /// zones keep exactly one subscription and newly added ones gain one.
        /// </summary>
        private void Zones_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            var zones = sender as ZoneCollection;

            if (zones != null && zones.Any())
            {
                foreach (var item in zones)
                {
                    item.PropertyChanged -= zone_PropertyChanged;
                    item.PropertyChanged += zone_PropertyChanged;
                }
            }
        }

        /// <summary>
        /// Mirrors viewer selection into the tree. Only IsSelected turning true counts, and
        /// SelectItem is skipped when the tree already holds the zone among its selected items.
        /// </summary>
        private void zone_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var zone = sender as Zone;

            if (zone == null)
            {
                return;
            }

            if (e.PropertyName != "IsSelected" || !zone.IsSelected)
            {
                return;
            }

            if (!DesignerHelper.ProjectTree.Tree.SelectedItems.Contains(zone))
            {
                DesignerHelper.SelectItem(zone);
            }
        }

        /// <summary>
        /// Raised by the operation stack control. Reruns the preview for the first selected tree
        /// item; a non-Settings item becomes null through as, and RefreshSettings then returns at
        /// once.
        /// </summary>
        private void DesignerView_ImageChanged(object sender, EventArgs e)
        {
            if (IsInNavigationMode)
            {
                return;
            }

            var selectedItems = DesignerHelper.ProjectTree.SelectedItems;

            if (selectedItems != null && selectedItems.Any())
            {
                RefreshSettings(selectedItems.First() as Settings);
            }
        }
        #endregion

        #region Refresh

        /// <summary>
        /// Producer side of the preview queue. The image defaults to the nearest IndexingDefinition
        /// ancestor's current image, else the project's, and nothing is queued without one. The
        /// wait cursor and modal progress set here are cleared by OnFinishPreview or by OnPreview's
        /// early return for parentless settings.
        /// </summary>
        private void RefreshSettings(Settings settings, ImageDefinition image = null)
        {
            if (settings == null)
            {
                return;
            }

            // Dispatcher.Invoke is synchronous, so a call from another thread blocks until the UI
            // thread has queued the request.
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.Invoke(() => { RefreshSettings(settings, image); });
                return;
            }

            if (IsInNavigationMode)
            {
                return;
            }

            if (image == null)
            {
                var indexing = settings != null ? settings.FindAncestorOfType<IndexingDefinition>() : null;

                image = indexing != null ? indexing.CurrentImage : Project.Current.CurrentImage;
            }

            if (image == null)
            {
                return;
            }

            Cursor = Cursors.Wait;
            ShowModalProgress();

            // The thread is created only on the first request and then reused. It runs in a
            // single-threaded apartment.
            if (_preview == null)
            {
                _preview = new Thread(() => { Preview(); })
                {
                    Name = "PreviewThread"
                };

                _preview.SetApartmentState(ApartmentState.STA);
                _preview.Start();
            }

            // Synch is taken with WaitOne and given back with Set around each change to
            // PreviewItems, here, in StopPreview and in Preview, pairing like a lock.
            Synch.WaitOne();
            PreviewItems.Add(new PreviewItem(settings, image));
            Synch.Set();

            // Wakes the preview thread if it is waiting at the end of its drain loop.
            WakeUp.Set();
        }

        /// <summary>
        /// Clears _isRunning under Synch and wakes the thread, so its do-while test sees false and
        /// the loop ends.
        /// </summary>
        private void StopPreview()
        {
            Synch.WaitOne();
            _isRunning = false;
            Synch.Set();

            WakeUp.Set();
        }

        /// <summary>
        /// Consumer loop. Under Synch it discards all but the newest request, so bursts collapse:
        /// with requests for A, B and C queued, A and B are dropped and only C is previewed.
        /// OnPreview runs after Synch is released, so new requests can queue meanwhile.
        /// </summary>
        private void Preview()
        {
            _isRunning = true;

            do
            {
                while (PreviewItems.Count > 0)
                {
                    Synch.WaitOne();

                    while (PreviewItems.Count > 1)
                    {
                        PreviewItems.RemoveAt(0);
                    }

                    var item = PreviewItems[0];

                    PreviewItems.RemoveAt(0);

                    Synch.Set();

                    OnPreview(item.Settings, item.Image);
                }

                WakeUp.WaitOne();
            }
            while (_isRunning);
        }

        /// <summary>
        /// Runs on the preview thread. Builds a fresh temporary stream with page and image index 1
        /// and the sample as its image, stores it in this.stream for OnFinishPreview, clears the
        /// viewer and frees the previous processed image.
        /// </summary>
        private StreamContext OnPreview(Settings settings, ImageDefinition sample)
        {
            this.stream = GlobalContext.NewTemporaryStreamContext();

            sample.Image.Free();

            this.stream.Global.SetSystemVariables();
            this.stream.Global.ClearBatchVariables();
            this.stream.Global.Variables["Page.Index"] = 1;
            this.stream.Global.Variables["Image.Index"] = 1;
            this.stream.Global.Image = sample.Image;
            this.stream.IsImporting = false;

            GlobalContext.Instance.IsExporting = false;

            ImageView.Set((Node)null, (Node)null, true, false);

            if (this._image != null)
            {
                this._image.Free();
            }

            stream.IdrsImage = sample.Image.IdrsImage; // Do not dispose idrsImage

            // Parentless settings only restore the cursor and progress, with no finish step.
            if (settings.Parent == null)
            {
                Dispatcher.Invoke(() => { Cursor = Cursors.Arrow; HideModalProgress(); });
                return null;
            }

            // With preview disabled in user settings, the operations are skipped, but zones and
            // the viewer are still set up by OnFinishPreview.
            if (!UserSettings.Current.EnablePreviewInDesigner)
            {
                Dispatcher.Invoke(() => OnFinishPreview(settings, sample));
                return this.stream;
            }

            try
            {
                // An exception thrown before a plugin's Begin, such as from CreateInstance, stops
                // the remaining operations and is logged here. The finish step still runs.
                var operations = settings.GetAllOperations();

                if (operations != null && operations.Count() > 0)
                {
                    foreach (var operation in operations)
                    {
                        this.ProcessPlugin(stream, operation);
                    }
                }
            }
            catch (Exception e)
            {
                Log.TraceException(e);
            }

            // Invoke blocks this thread until the UI update is done, so the next queued preview
            // never starts while the previous one is still being shown.
            Dispatcher.Invoke(() => OnFinishPreview(settings, sample));

            return this.stream;
        }

        /// <summary>
        /// Runs on the UI thread. Moves the zones_CollectionChanged subscription from the previous
        /// zones to the new ones and sets their ImageInfo when the sample reports its size. Any
        /// exception is logged, and the cursor and progress are restored in all cases.
        /// </summary>
        private void OnFinishPreview(Settings settings, ImageDefinition sample)
        {
            try
            {
                if (zones != null)
                {
                    zones.CollectionChanged -= zones_CollectionChanged;
                }

                zones = this.TryGetZones(settings);

                if (zones != null)
                {
                    int width, height, orientation, bitsPerPixel;

                    if (sample != null && sample.GetProperties(out width, out height, out orientation, out bitsPerPixel))
                    {
                        zones.ImageInfo = new ImageInfo(width, height, orientation, bitsPerPixel);
                    }

                    zones.CollectionChanged += zones_CollectionChanged;
                }

                string path = sample.PathOnDisk;

                IPSxCore.ImageType format = IPSxCore.ImageType.Unknown;
                ImageSide imageSide = default(ImageSide);

                // Sample images take their format from the file path. Other images take format and
                // side from their node, and the side stays at its default for samples.
                if (sample.Image.IsSample)
                {
                    format = IPSxCore.Image.GetFromPath(path);
                }
                else
                {
                    format = sample.Image.Node.ImageType;
                    imageSide = sample.Image.Node.Side;
                }

                // Processed output is written to a new GUID-named temp file, and the in-memory
                // image is disposed and cleared from the stream. It is reloaded as a sample image
                // whose input points back at the original file, registered in Node.Pending, and
                // displayed.
                if (this.stream.HasIdrsImage)
                {
                    path = System.IO.Path.Combine(FileIO.GetTempPath(), Guid.NewGuid().ToString());

                    IdrsImage.Extensions.SaveExternal(stream.IdrsImage, path);
                    stream.IdrsImage.Dispose();
                    stream.IdrsImage = null;

                    sample.Image.Free();

                    _image = new IPSxCore.Image(path, format, imageSide);

                    _image.Node.OrientationInDegrees = sample.OrientationInDegrees;
                    _image.Node.Item.SetInput(sample.PathOnDisk, 0);
                    _image.IsSample = true;

                    Node.Pending.Add(_image.Node, false);

                    ImageView.Set(_image.Node, true, sample, false);
                }

                Selection.Instance.CurrentImageDefinition = sample;

                if (settings != null && settings.Zones != null)
                {
                    settings.Zones.CollectionChanged -= Zones_CollectionChanged;
                    settings.Zones.CollectionChanged += Zones_CollectionChanged;

                    // Removing before adding keeps one handler per zone across repeated previews
                    // of the same settings.
                    foreach (var item in settings.Zones)
                    {
                        item.PropertyChanged -= zone_PropertyChanged;
                        item.PropertyChanged += zone_PropertyChanged;
                    }

                    // The index advances only when nothing is removed, because RemoveAt shifts
                    // later zones down. Example: for [temp, temp, kept], index 0 is removed twice
                    // and kept then stays at 0.
                    for (int i = 0; i < settings.Zones.Count; )
                    {
                        if (settings.Zones[i].IsTemporary)
                        {
                            settings.Zones.RemoveAt(i);
                        }
                        else
                        {
                            i++;
                        }
                    }
                }

                RenvaVel.ImageViewer.Instance.Zones = settings != null ? settings.Zones : null;

                Show(ImageView, false);

                if (RenvaVel.ImageViewer.Instance.Zones != null)
                {
                    // The first zone with IsSelected set becomes current; if none is selected,
                    // CurrentZone is left as it was.
                    var selectedZone = RenvaVel.ImageViewer.Instance.Zones.FirstOrDefault(z => z.IsSelected);

                    if (selectedZone != null)
                    {
                        RenvaVel.ImageViewer.Instance.CurrentZone = selectedZone;
                    }
                }

                RenvaVel.ImageViewer.Instance.Tool = RenvaVel.ImageViewer.Instance.Zones != null ? RenvaVel.Tool.Zone : RenvaVel.Tool.Select;
            }
            catch (Exception e)
            {
                Log.TraceException(e);
            }

            Node.CurrentScanningContext?.Stop();

            Cursor = Cursors.Arrow;
            HideModalProgress();
        }

        /// <summary>
        /// Runs only enabled settings whose factory category equals "ImageProcessing" exactly, with
        /// case-sensitive comparison. The plugin gets a null service. StoreImage on the
        /// OperationStackSettings is switched off for the run and restored afterwards. Exceptions
        /// from Begin, Run or End are swallowed, and Free is always called, with a null context if
        /// Begin threw.
        /// </summary>
        private void ProcessPlugin(StreamContext stream, Settings settings)
        {
            if (settings == null || settings.IsDisabled || !settings.Factory.Category.Equals("ImageProcessing"))
            {
                return;
            }

            var plugin = settings.Factory.CreateInstance((IService)null);

            var operation = settings as OperationStackSettings;
            var storeImage = operation.StoreImage;

            operation.StoreImage = false;
            IPluginContext context = null;

            try
            {
                context = plugin.Begin(settings);
                context.Stream = stream;

                plugin.Run(context);
                plugin.End(context);
            }
            catch
            {
            }
            finally
            {
                plugin.Free(context);
            }

            operation.StoreImage = storeImage;
        }

        /// <summary>
        /// Only a Settings item yields zones. Pages and every other type give null, which leaves
        /// the viewer on the select tool.
        /// </summary>
        private ZoneCollection TryGetZones(IHierarchicalData item)
        {
            if (item is PageDefinition)
            {
                return null;
            }
            else if (item is Settings)
            {
                var settings = (Settings)item;

                return settings.Zones;
            }
            else
            {
                return null;
            }
        }
        #endregion

        #region Show
        /// <summary>
        /// Collapses every panel, ImageView included, then shows the given ones. Unlike the
        /// single-element Show, it neither starts editing nor changes scvDesigner.
        /// </summary>
        public void Show(List<FrameworkElement> elements)
        {
            this.CollapseAll();

            foreach (var item in elements)
            {
                item.Visibility = System.Windows.Visibility.Visible;
            }
        }

        /// <summary>
        /// Depth-first search of the logical tree, testing the element itself before its children
        /// and returning the first EditableControl found. Children that are not FrameworkElements,
        /// such as plain strings, end that branch.
        /// </summary>
        private EditableControl GetEditableControl(object element)
        {
            if (element is EditableControl)
            {
                return element as EditableControl;
            }
            else if (element is FrameworkElement)
            {
                var parent = element as FrameworkElement;

                EditableControl tmp = null;

                foreach (var item in System.Windows.LogicalTreeHelper.GetChildren(parent))
                {
                    if ((tmp = GetEditableControl(item)) != null)
                    {
                        return tmp;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Marshals to the UI thread. When the element holds no EditableControl, editableObject
        /// keeps its earlier value and BeginEdit is called on that object.
        /// </summary>
        public void Show(System.Windows.FrameworkElement element, bool collapseAll = true)
        {
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.Invoke(() => { Show(element, collapseAll); });
                return;
            }

            var editableControl = GetEditableControl(element);

            if (editableControl != null)
            {
                editableObject = editableControl;
            }

            if (editableObject != null)
            {
                editableObject.BeginEdit();
            }

            if (collapseAll)
            {
                this.CollapseAllExcept(element);
            }

            element.Visibility = System.Windows.Visibility.Visible;

            // The designer scroll viewer holds the property panels, so it is hidden exactly when
            // ImageView is the panel shown.
            scvDesigner.Visibility = element != ImageView ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
        }

        /// <summary>
        /// ImageView is kept only when it is the given element; null collapses it too. The listed
        /// panels are collapsed unconditionally, even the given one, which Show then makes visible
        /// again. zoneProperties is not in this list.
        /// </summary>
        public void CollapseAllExcept(System.Windows.FrameworkElement element)
        {
            if (element != ImageView)
            {
                ImageView.Visibility = Visibility.Collapsed;
            }

            fieldDescriptorProperties.Visibility = System.Windows.Visibility.Collapsed;
            fieldDescriptors.Visibility = System.Windows.Visibility.Collapsed;
            documentFields.Visibility = System.Windows.Visibility.Collapsed;
            documentDefinitionsProperties.Visibility = System.Windows.Visibility.Collapsed;
            documentDefinitionProperties.Visibility = System.Windows.Visibility.Collapsed;
            batchFields.Visibility = System.Windows.Visibility.Collapsed;
            batchDefinitionsProperties.Visibility = System.Windows.Visibility.Collapsed;
            batchDefinitionProperties.Visibility = System.Windows.Visibility.Collapsed;
            projectProperties.Visibility = System.Windows.Visibility.Collapsed;
            outputTypeProperties.Visibility = System.Windows.Visibility.Collapsed;
            imageList.Visibility = System.Windows.Visibility.Collapsed;
            pagesProperties.Visibility = System.Windows.Visibility.Collapsed;
            pageProperties.Visibility = System.Windows.Visibility.Collapsed;
            scriptTypeProperties.Visibility = System.Windows.Visibility.Collapsed;
            scriptTypesProperties.Visibility = System.Windows.Visibility.Collapsed;
            dataSourceTypeProperties.Visibility = System.Windows.Visibility.Collapsed;
            dataSourceTypesProperties.Visibility = System.Windows.Visibility.Collapsed;
            outputTypesControl.Visibility = System.Windows.Visibility.Collapsed;
            parametersControl.Visibility = System.Windows.Visibility.Collapsed;
        }

        public void CollapseAll()
        {
            this.CollapseAllExcept(null);
        }
        #endregion

        #region Properties

        public System.Windows.Controls.Grid GridDesigner
        {
            get
            {
                return this.grdDesigner;
            }
        }

        /// <summary>
        /// True while processThread holds a thread.
        /// </summary>
        private bool IsProcessing
        {
            get { return this.processThread != null; }
        }

        public ScanMode CurrentScanMode
        {
            get;
            set;
        }

        System.Windows.Threading.Dispatcher IApplication.Dispatcher
        {
            get { return this.Dispatcher; }
        }

        /// <summary>
        /// The handle is fetched once and cached; IntPtr.Zero means it has not been fetched yet.
        /// </summary>
        private void EnsureWindowHandle()
        {
            if (windowHandle == IntPtr.Zero)
                windowHandle = interop.EnsureHandle();
        }

        public IntPtr WindowHandle
        {
            get
            {
                EnsureWindowHandle();
                return windowHandle;
            }
        }

        /// <summary>
        /// Get-only auto-property, so it can only be assigned in a constructor or an initializer.
        /// AbortEventHandle exposes its native handle.
        /// </summary>
        public System.Threading.EventWaitHandle AbortEvent { get; }

        public IntPtr AbortEventHandle
        {
            get { return this.AbortEvent.Handle; }
        }

        #endregion

        #region IPSx.Api.IEventListener Members
        public event AppEventHandler Event;
        #endregion
    }
}
