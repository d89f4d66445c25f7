/*
 * Handles the designer side of the main window. It routes each item picked in the project tree to
 * the panel that edits it, and it previews operation settings on a sample image using a background
 * thread. Select works out the item's type, shows the matching panel, sets up the image viewer's
 * zones and tool, and remembers the item in lastSelectedItem. RefreshSettings queues a preview
 * request and wakes the preview thread. Preview runs only the newest request through OnPreview,
 * which applies the image-processing operations. OnFinishPreview then shows the result on the UI
 * thread. Show and CollapseAllExcept decide which panels are visible.
 */
using IDRSNET;
using IdrsImage;
using IPSx;
using RenvaVel;
using IPSxCore;
using IPSxDesigner;
using NorbeTo;
using DraneTia;
using SydaDor;
using System.Windows.Controls.Ribbon;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization.Formatters;
using System.ServiceProcess;
using System.Threading;
using System.Xml.Serialization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Markup;
using System.Windows.Ink;
using System.Windows.Threading;
using Image = IPSxCore.Image;
namespace IPSxRibbon
{
	public partial class MainWindow : RibbonWindow, IProgressListener, IApplication, IPSx.Api.IEventListener, INotifyPropertyChanged, IHierarchicalDataClipBoardHost, IException
	{
		/// <summary>
		/// Returns at once for null, for the item already selected (unless forceUpdate is set) or
		/// when not in design mode. Branches are tried in order and the first type match wins. Some
		/// branches call Select again on a parent first, so the parent's panel is set up before the
		/// child's.
		/// </summary>
		public void Select(IHierarchicalData item, bool forceUpdate = false)
		{
			if (item == null || (!forceUpdate && item == lastSelectedItem) || !IsInDesignMode)
			{
				return;
			}
			FrameworkElement frameworkElement = null;
			// Runs before any panel is switched, ahead of any later BeginEdit in Show or
			// ShowProperties.
			EndEdit();
			// CurrentSettings changes only for a Settings item or a Zone (taken from its nearest
			// Settings ancestor); other types leave it as it was. The type chain below starts
			// over, so a Settings item also reaches its own branch further down.
			if (item is Settings)
			{
				Selection.Instance.CurrentSettings = (item as Settings);
			}
			else if (item is Zone)
			{
				Selection.Instance.CurrentSettings = item.FindAncestorOfType<Settings>();
			}
			if (item is BatchDefinition)
			{
				BatchDefinition batchDefinition = (BatchDefinition)item;
				// A system flag decides whether a batch opens on its field grid or on its property
				// panel.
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
				BatchFieldsDefinition batchFieldsDefinition = (BatchFieldsDefinition)item;
				batchFields.BatchDefinition = batchFieldsDefinition.Definition;
				Show(batchFields);
			}
			else if (item is DocumentDefinition)
			{
				DocumentDefinition documentDefinition = (DocumentDefinition)item;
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
				DocumentFieldsDefinition documentFieldsDefinition = (DocumentFieldsDefinition)item;
				documentFields.DocumentDefinition = documentFieldsDefinition.Definition;
				Show(documentFields);
			}
			else if (item is OutputType)
			{
				outputTypeProperties.Initialize(item as OutputType);
				Show(outputTypeProperties);
			}
			else if (item is OutputTypeCollection)
			{
				// Outputs is cleared before being assigned, so selecting the same collection again
				// still goes through a change from null.
				Show(outputTypesControl, collapseAll: true);
				outputTypesControl.Outputs = null;
				outputTypesControl.Outputs = (item as OutputTypeCollection);
			}
			else if (item is ProjectProperties)
			{
				Show(projectProperties, collapseAll: true);
				projectProperties.Project = Project.Current;
			}
			else if (item is FieldDescriptorCollection)
			{
				FieldDescriptorCollection fieldDescriptorCollection = item as FieldDescriptorCollection;
				fieldDescriptors.Fields = fieldDescriptorCollection;
				Show(fieldDescriptors);
			}
			else if (item is FieldDescriptor)
			{
				FieldDescriptor descriptor = item as FieldDescriptor;
				fieldDescriptorProperties.DescriptorProperties.Descriptor = descriptor;
				Show(fieldDescriptorProperties);
			}
			else if (item is PageDefinition)
			{
				// If the previous item was not a page, or was a page under a different parent, the
				// parent is selected first. With no previous item, the page is shown directly.
				if ((lastSelectedItem != null && !(lastSelectedItem is PageDefinition)) || (lastSelectedItem is PageDefinition && !(lastSelectedItem.Parent).Equals(item.Parent)))
				{
					Select(item.Parent);
				}
				PageDefinition dataContext = item as PageDefinition;
				pageProperties.DataContext = dataContext;
				Show(pageProperties);
			}
			else if (item is SettingsCollection)
			{
				// The parent is selected first unless the previous item was a SettingsCollection
				// whose parent is null or the same.
				if (lastSelectedItem == null || !(lastSelectedItem is SettingsCollection) || (lastSelectedItem is SettingsCollection && lastSelectedItem.Parent != null && !(lastSelectedItem.Parent).Equals(item.Parent)))
				{
					Select(item.Parent);
				}
				SettingsCollection settingsCollection = item as SettingsCollection;
				Show(ImageView);
				if (settingsCollection.Count > 0)
				{
					// Coming back from a zone inside this same collection does not start another
					// preview. Otherwise the last entry is previewed; for a collection of three
					// operations, that is the third.
					if (!(lastSelectedItem is Zone) || (lastSelectedItem as Zone).FindAncestorOfType<SettingsCollection>() != item)
					{
						RefreshSettings(Enumerable.Last(settingsCollection));
					}
				}
				else
				{
					// An empty collection has nothing to preview. The image comes from the nearest
					// page ancestor, then batch, then document, then the project; if the project
					// has no image, the view is cleared.
					PageDefinition pageDefinition = settingsCollection.FindAncestorOfType<PageDefinition>();
					BatchDefinition batchDefinition = settingsCollection.FindAncestorOfType<BatchDefinition>();
					DocumentDefinition documentDefinition = settingsCollection.FindAncestorOfType<DocumentDefinition>();
					if (pageDefinition != null)
					{
						ImageView.Set(pageDefinition.CurrentImage.Image.Node, null, false, true);
					}
					else if (batchDefinition != null)
					{
						ImageView.Set(batchDefinition.CurrentImage.Image.Node, null, false, true);
					}
					else if (documentDefinition != null)
					{
						ImageView.Set(documentDefinition.CurrentImage.Image.Node, null, false, true);
					}
					else
					{
						Project current = Project.Current;
						if (current.CurrentImage != null && current.CurrentImage.Image != null)
						{
							ImageView.Set(current.CurrentImage.Image.Node, null, false, true);
						}
						else
						{
							ImageView.Set(null, null, false, true);
						}
					}
				}
				Show(ImageView);
				// A collection has no zones of its own, so the viewer's zones and current zone are
				// cleared and the arrow tool is chosen.
				ImageViewer.Instance.Zones = null;
				ImageViewer.Instance.Tool = Tool.ArrowTool;
				ImageViewer.Instance.CurrentZone = null;
			}
			else if (item is Settings)
			{
				IHierarchicalData previousItem = lastSelectedItem;
				if (lastSelectedItem != null && lastSelectedItem is Zone && (lastSelectedItem as Zone).FindAncestorOfType<Settings>() == item)
				{
					ImageViewer.Instance.CurrentZone = null;
				}
				Show(ImageView);
				Settings settings = item as Settings;
				// Settings under a parent whose display name is "Outputs" get no preview and no
				// custom editor; only the zone setup below runs for them.
				if (!settings.Parent.DisplayName.Equals("Outputs", StringComparison.InvariantCultureIgnoreCase))
				{
					// The preview is run again only when these settings differ from the ones that
					// held the previous selection. Returning from one of their own zones just
					// makes the viewer visible.
					if (settings != previousItem.FindAncestorOfType<Settings>())
					{
						RefreshSettings(settings);
					}
					else
					{
						ImageViewer.Instance.Visibility = Visibility.Visible;
					}
					frameworkElement = (settings.GetUserInterface("Direct") as FrameworkElement);
					if (frameworkElement != null)
					{
						ShowProperties(frameworkElement);
						if (frameworkElement is OperationStackControl)
						{
							(frameworkElement as OperationStackControl).Settings = (settings as OperationStackSettings);
						}
						OperationStackControl operationStackControl = frameworkElement as OperationStackControl;
						if (operationStackControl != null)
						{
							// The delegate is kept in a field and removed before being added. This
							// way, selecting the same settings many times leaves exactly one
							// subscription.
							if (imageChanged == null)
							{
								imageChanged = DesignerView_ImageChanged;
							}
							operationStackControl.ImageChanged -= imageChanged;
							operationStackControl.ImageChanged += imageChanged;
						}
					}
				}
				// With no zone collection, the arrow tool is used. Otherwise the viewer gets these
				// zones (reassigned only if they differ) and the zone tool.
				ZoneCollection zones = settings.Zones;
				if (zones == null)
				{
					ImageViewer.Instance.Tool = Tool.ArrowTool;
				}
				else
				{
					if (ImageViewer.Instance.Zones != zones)
					{
						ImageViewer.Instance.Zones = zones;
					}
					ImageViewer.Instance.Tool = Tool.ZoneTool;
				}
			}
			else if (item is Zone)
			{
				// Unless the previous item was a zone with the same parent, the item's grandparent
				// is selected first. The owning Settings is then marked not selected but expanded,
				// so the zone is shown open in the tree.
				if (lastSelectedItem == null || !(lastSelectedItem is Zone) || (lastSelectedItem is Zone && lastSelectedItem.Parent != null && !(lastSelectedItem.Parent).Equals(item.Parent)))
				{
					if (item.Parent != null)
					{
						Select(item.Parent.Parent);
						Settings settings = item.FindAncestorOfType<Settings>();
						settings.IsSelected = false;
						settings.IsExpanded = true;
					}
				}
				ImageViewer.Instance.CurrentZone = (item as Zone);
				zoneProperties.Zone = (item as Zone);
				ShowProperties(zoneProperties);
			}
			else if (item is BatchDefinitionCollection)
			{
				batchDefinitionsProperties.BatchDefinitions = (item as BatchDefinitionCollection);
				Show(batchDefinitionsProperties, collapseAll: true);
			}
			else if (item is DocumentDefinitionCollection)
			{
				documentDefinitionsProperties.DocumentDefinitions = (item as DocumentDefinitionCollection);
				Show(documentDefinitionsProperties, collapseAll: true);
			}
			else if (item is ScriptTypeCollection)
			{
				scriptTypesProperties.Initialize(item as ScriptTypeCollection);
				Show(scriptTypesProperties, collapseAll: true);
			}
			else if (item is ScriptType)
			{
				scriptTypeProperties.Initialize(item as ScriptType);
				Show(scriptTypeProperties, collapseAll: true);
			}
			else if (item is DataSourceTypeCollection)
			{
				dataSourceTypesProperties.Initialize(item as DataSourceTypeCollection);
				Show(dataSourceTypesProperties, collapseAll: true);
			}
			else if (item is DataSourceType)
			{
				dataSourceTypeProperties.Initialize(item as DataSourceType);
				Show(dataSourceTypeProperties, collapseAll: true);
			}
			else if (item is PageDefinitionCollection)
			{
				PageDefinitionCollection pages = item as PageDefinitionCollection;
				pagesProperties.Pages = pages;
				Show(pagesProperties, collapseAll: true);
			}
			else if (item is ImageDefinitionCollection)
			{
				imageList.Images = null;
				imageList.Images = (item as ImageDefinitionCollection);
				Show(imageList, collapseAll: true);
			}
			else if (item is ProjectParametersCollection)
			{
				parametersControl.Initialize(item as ProjectParametersCollection);
				Show(parametersControl, collapseAll: true);
			}
			else
			{
				CollapseAll();
			}
			// The project itself is never stored as the last item, so later comparisons still use
			// the item picked before it.
			if (!(item is Project))
			{
				lastSelectedItem = item;
			}
			SimpleClipBoard.Instance.ClippedItem = item;
			// frameworkElement holds the settings editor only on the Settings branch; every other
			// branch passes null.
			UpdateRightPanel(frameworkElement);
		}

		/// <summary>
		/// Starts editing when the panel supports IEditableObject. For zone properties, it also
		/// makes sure the image view is visible, so the zone can be seen on its image.
		/// </summary>
		public void ShowProperties(FrameworkElement properties)
		{
			if (properties is IEditableObject)
			{
				editableObject = (properties as IEditableObject);
				editableObject.BeginEdit();
			}
			if (properties == zoneProperties && !ImageView.IsVisible)
			{
				ImageView.Visibility = Visibility.Visible;
			}
		}

		/// <summary>
		/// Subscribed in OnFinishPreview on the previewed settings' zones. When the last zone is
		/// removed, the properties extension host is emptied and collapsed.
		/// </summary>
		private void zones_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			ZoneCollection zoneCollection = sender as ZoneCollection;
			if (zoneCollection != null && zoneCollection.Count == 0 && UIElementPropertiesExtension.Host != null)
			{
				UIElementPropertiesExtension.Host.Content = null;
				UIElementPropertiesExtension.Host.Visibility = Visibility.Collapsed;
			}
		}

		/// <summary>
		/// After any change, each zone is unsubscribed and then subscribed again. New zones get the
		/// handler, and existing ones are not subscribed twice.
		/// </summary>
		private void Zones_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			ZoneCollection zoneCollection = sender as ZoneCollection;
			if (zoneCollection != null && zoneCollection.Any())
			{
				foreach (Zone item in zoneCollection)
				{
					item.PropertyChanged -= new PropertyChangedEventHandler(zone_PropertyChanged);
					item.PropertyChanged += new PropertyChangedEventHandler(zone_PropertyChanged);
				}
			}
		}

		private void zone_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			Zone zone = sender as Zone;
			// The Contains check stops a zone that is already selected in the tree from being
			// selected again.
			if (zone != null && e.PropertyName == "IsSelected" && zone.IsSelected && !DesignerHelper.ProjectTree.Tree.SelectedItems.Contains(zone))
			{
				DesignerHelper.SelectItem(zone);
			}
		}

		/// <summary>
		/// Previews the first selected tree item again. A non-Settings item becomes null through
		/// the cast, and RefreshSettings ignores null.
		/// </summary>
		private void DesignerView_ImageChanged(object sender, EventArgs e)
		{
			if (!IsInNavigationMode)
			{
				IEnumerable<IHierarchicalData> selectedItems = DesignerHelper.ProjectTree.SelectedItems;
				if (selectedItems != null && selectedItems.Any())
				{
					RefreshSettings(selectedItems.First() as Settings);
				}
			}
		}

		/// <summary>
		/// Moves itself to the UI thread if needed, and does nothing in navigation mode. With no
		/// image given, it uses the nearest IndexingDefinition's current image or else the
		/// project's, and returns if there is none. Each call adds one request; the preview thread
		/// later drops all but the newest.
		/// </summary>
		private void RefreshSettings(Settings settings, ImageDefinition image = null)
		{
			if (settings != null)
			{
				if (!base.Dispatcher.CheckAccess())
				{
					base.Dispatcher.Invoke(delegate
					{
						RefreshSettings(settings, image);
					});
				}
				else
				{
					if (IsInNavigationMode)
					{
						return;
					}
					if (image == null)
					{
						IndexingDefinition indexingDefinition = (settings != null) ? settings.FindAncestorOfType<IndexingDefinition>() : null;
						image = (indexingDefinition != null) ? indexingDefinition.CurrentImage : Project.Current.CurrentImage;
					}
					if (image == null)
					{
						return;
					}
					base.Cursor = Cursors.Wait;
					ShowModalProgress();
					// The thread is created on the first request only. Its apartment is set before
					// Start, because SetApartmentState cannot change a started thread.
					if (_preview == null)
					{
						_preview = new Thread(new ThreadStart(Preview))
						{
							Name = "PreviewThread"
						};
						_preview.SetApartmentState(ApartmentState.STA);
						_preview.Start();
					}
					// Synch is waited on before PreviewItems is touched and set afterwards, here,
					// in Preview and in StopPreview. WakeUp then releases the preview thread if it
					// is blocked.
					Synch.WaitOne();
					PreviewItems.Add(new PreviewItem(settings, image));
					Synch.Set();
					WakeUp.Set();
				}
			}
		}

		/// <summary>
		/// Clears the running flag inside the same Synch gate, then wakes the thread. The do-while
		/// loop then sees false after the queue is empty and the thread ends.
		/// </summary>
		private void StopPreview()
		{
			Synch.WaitOne();
			_isRunning = false;
			Synch.Set();
			WakeUp.Set();
		}

		/// <summary>
		/// Sets the running flag, then loops: empty the queue, then block on WakeUp until more work
		/// or a stop arrives.
		/// </summary>
		private void Preview()
		{
			_isRunning = true;
			do
			{
				while (PreviewItems.Count > 0)
				{
					Synch.WaitOne();
					// Only the newest request is kept. If A, B and C are queued, A and B are
					// dropped and only C is previewed.
					while (PreviewItems.Count > 1)
					{
						PreviewItems.RemoveAt(0);
					}
					PreviewItem previewItem = PreviewItems[0];
					PreviewItems.RemoveAt(0);
					// Synch is released before OnPreview, so new requests can be queued while a
					// preview is running.
					Synch.Set();
					OnPreview(previewItem.Settings, previewItem.Image);
				}
				WakeUp.WaitOne();
			}
			while (_isRunning);
		}

		/// <summary>
		/// Runs on the preview thread. Builds a fresh temporary stream into the stream field, which
		/// OnFinishPreview reads later. Resets global and batch variables and sets both page and
		/// image index to 1.
		/// </summary>
		private StreamContext OnPreview(Settings settings, ImageDefinition sample)
		{
			stream = GlobalContext.NewTemporaryStreamContext();
			sample.Image.Free();
			stream.Global.SetSystemVariables();
			stream.Global.ClearBatchVariables();
			stream.Global.Variables["Page.Index"] = 1;
			stream.Global.Variables["Image.Index"] = 1;
			stream.Global.Image = sample.Image;
			stream.IsImporting = false;
			GlobalContext.Instance.IsExporting = false;
			// The viewer is cleared before the previous preview image is freed, so it no longer
			// shows that image.
			ImageView.Set(null, null, true, false);
			if (_image != null)
			{
				_image.Free();
			}
			GC.Collect();
			stream.IdrsImage = sample.Image.IdrsImage;
			// Settings with no parent only restore the cursor and progress display and return
			// null. OnFinishPreview is not called for them.
			if (settings.Parent == null)
			{
				base.Dispatcher.Invoke(delegate
				{
					base.Cursor = Cursors.Arrow;
					HideModalProgress();
				});
				return null;
			}
			// With previews turned off in user settings, the sample is shown without running any
			// operation.
			if (!UserSettings.Current.EnablePreviewInDesigner)
			{
				base.Dispatcher.Invoke(delegate
				{
					OnFinishPreview(settings, sample);
				});
				return stream;
			}
			try
			{
				IEnumerable<Settings> allOperations = settings.GetAllOperations();
				// Each operation is passed to ProcessPlugin in order, on the same stream. An
				// exception is logged, and the finish step still runs.
				if (allOperations != null && allOperations.Count() > 0)
				{
					foreach (Settings item in allOperations)
					{
						ProcessPlugin(stream, item);
					}
				}
			}
			catch (Exception e)
			{
				Log.TraceException(e);
			}
			// Invoke blocks until the UI thread has finished, so the next queued request waits for
			// this one to be shown.
			base.Dispatcher.Invoke(delegate
			{
				OnFinishPreview(settings, sample);
			});
			return stream;
		}

		/// <summary>
		/// Runs on the UI thread. Moves the collection-change handler from the old zones field to
		/// the new settings' zones and sets their image size and resolution from the sample.
		/// </summary>
		private void OnFinishPreview(Settings settings, ImageDefinition sample)
		{
			try
			{
				if (zones != null)
				{
					zones.CollectionChanged -= new NotifyCollectionChangedEventHandler(zones_CollectionChanged);
				}
				zones = TryGetZones(settings);
				if (zones != null)
				{
					int width = 0;
					int height = 0;
					int xdpi = 0;
					int ydpi = 0;
					if (sample != null && sample.GetProperties(out width, out height, out xdpi, out ydpi))
					{
						zones.ImageInfo = new ImageInfo(width, height, xdpi, ydpi);
					}
					zones.CollectionChanged += new NotifyCollectionChangedEventHandler(zones_CollectionChanged);
				}
				string pathOnDisk = sample.PathOnDisk;
				ImageType imageType = ImageType.Unknown;
				ImageSide imageSide = ImageSide.Undefined;
				// A sample image takes its type from its file path. Any other image uses its
				// node's type and page side.
				if (sample.Image.IsSample)
				{
					imageType = Image.GetFromPath(pathOnDisk);
				}
				else
				{
					imageType = sample.Image.Node.ImageType;
					imageSide = sample.Image.Node.Side;
				}
				// When the stream holds a processed image, it is saved to a new temporary file
				// with a GUID name and then disposed. The file is loaded as the new preview image,
				// keeping the sample's orientation.
				if (stream.HasIdrsImage)
				{
					pathOnDisk = Path.Combine(FileIO.GetTempPath(), Guid.NewGuid().ToString());
					global::IdrsImage.Extensions.SaveExternal(stream.IdrsImage, pathOnDisk);
					stream.IdrsImage.Dispose();
					stream.IdrsImage = null;
					sample.Image.Free();
					_image = new Image(pathOnDisk, imageType, imageSide);
					_image.Node.OrientationInDegrees = sample.OrientationInDegrees;
					_image.IsSample = true;
					ImageView.Set(_image.Node, true, sample, false);
				}
				Selection.Instance.CurrentImageDefinition = sample;
				if (settings != null && settings.Zones != null)
				{
					settings.Zones.CollectionChanged -= new NotifyCollectionChangedEventHandler(Zones_CollectionChanged);
					settings.Zones.CollectionChanged += new NotifyCollectionChangedEventHandler(Zones_CollectionChanged);
					foreach (Zone zone in settings.Zones)
					{
						zone.PropertyChanged -= new PropertyChangedEventHandler(zone_PropertyChanged);
						zone.PropertyChanged += new PropertyChangedEventHandler(zone_PropertyChanged);
					}
					// i only advances when nothing was removed, so runs of temporary zones are all
					// cleared. For example, [temp, temp, kept] becomes [kept] after two removals
					// at index 0.
					int i = 0;
					while (i < settings.Zones.Count)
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
				ImageViewer.Instance.Zones = settings?.Zones;
				Show(ImageView, collapseAll: false);
				if (ImageViewer.Instance.Zones != null)
				{
					// Brings back the zone that was selected as the viewer's current zone.
					Zone selectedZone = ImageViewer.Instance.Zones.FirstOrDefault((Zone z) => z.IsSelected);
					if (selectedZone != null)
					{
						ImageViewer.Instance.CurrentZone = selectedZone;
					}
				}
				ImageViewer.Instance.Tool = ((ImageViewer.Instance.Zones != null) ? Tool.ZoneTool : Tool.ArrowTool);
			}
			catch (Exception e)
			{
				Log.TraceException(e);
			}
			// Placed after the catch, so the cursor and the progress display are restored even
			// when the steps above throw.
			Node.CurrentScanningContext?.Stop();
			base.Cursor = Cursors.Arrow;
			HideModalProgress();
		}

		/// <summary>
		/// Only enabled settings whose factory category is "ImageProcessing" are run. StoreImage is
		/// switched off during the run and set back afterwards.
		/// </summary>
		private void ProcessPlugin(StreamContext stream, Settings settings)
		{
			IPluginContext pluginContext = null;
			if (settings == null || settings.IsDisabled || !settings.Factory.Category.Equals("ImageProcessing"))
			{
				return;
			}
			Plugin plugin = settings.Factory.CreateInstance(null);
			OperationStackSettings operationStackSettings = settings as OperationStackSettings;
			bool storeImage = operationStackSettings.StoreImage;
			operationStackSettings.StoreImage = false;
			try
			{
				pluginContext = plugin.Begin(settings);
				pluginContext.Stream = stream;
				plugin.Run(pluginContext);
				plugin.End(pluginContext);
			}
			catch
			{
			}
			finally
			{
				// If Begin throws, pluginContext is still null when Free is called. Run exceptions
				// are swallowed, so the next operation still runs.
				plugin.Free(pluginContext);
			}
			operationStackSettings.StoreImage = storeImage;
		}

		/// <summary>
		/// Returns the zones of a Settings item and null for every other type.
		/// </summary>
		private ZoneCollection TryGetZones(IHierarchicalData item)
		{
			if (item is PageDefinition)
			{
				return null;
			}
			if (item is Settings)
			{
				return ((Settings)item).Zones;
			}
			return null;
		}

		/// <summary>
		/// Hides every panel, then shows each element in the list. Unlike the single-element Show,
		/// it does not touch the edit state or scvDesigner.
		/// </summary>
		public void Show(List<FrameworkElement> elements)
		{
			CollapseAll();
			foreach (FrameworkElement element in elements)
			{
				element.Visibility = Visibility.Visible;
			}
		}

		/// <summary>
		/// Checks the element itself, then searches its logical tree depth-first. Returns the first
		/// EditableControl found, or null.
		/// </summary>
		private EditableControl GetEditableControl(object element)
		{
			if (element is EditableControl)
			{
				return element as EditableControl;
			}
			if (element is FrameworkElement)
			{
				EditableControl editableControl = null;
				foreach (object child in LogicalTreeHelper.GetChildren(element as FrameworkElement))
				{
					if ((editableControl = GetEditableControl(child)) != null)
					{
						return editableControl;
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Moves itself to the UI thread if needed. If the element holds no EditableControl, the
		/// previous editable object stays in use and gets BeginEdit again. scvDesigner is hidden
		/// only when the image view is shown.
		/// </summary>
		public void Show(FrameworkElement element, bool collapseAll = true)
		{
			if (!base.Dispatcher.CheckAccess())
			{
				base.Dispatcher.Invoke(delegate
				{
					Show(element, collapseAll);
				});
			}
			else
			{
				EditableControl editableControl = GetEditableControl(element);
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
					CollapseAllExcept(element);
				}
				element.Visibility = Visibility.Visible;
				scvDesigner.Visibility = ((element == ImageView) ? Visibility.Collapsed : Visibility.Visible);
			}
		}

		/// <summary>
		/// The image view stays as it is only when it is the element passed in. Every other panel
		/// is collapsed, even the element itself, which Show then makes visible.
		/// </summary>
		public void CollapseAllExcept(FrameworkElement element)
		{
			if (element != ImageView)
			{
				ImageView.Visibility = Visibility.Collapsed;
			}
			fieldDescriptorProperties.Visibility = Visibility.Collapsed;
			fieldDescriptors.Visibility = Visibility.Collapsed;
			documentFields.Visibility = Visibility.Collapsed;
			documentDefinitionsProperties.Visibility = Visibility.Collapsed;
			documentDefinitionProperties.Visibility = Visibility.Collapsed;
			batchFields.Visibility = Visibility.Collapsed;
			batchDefinitionsProperties.Visibility = Visibility.Collapsed;
			batchDefinitionProperties.Visibility = Visibility.Collapsed;
			projectProperties.Visibility = Visibility.Collapsed;
			outputTypeProperties.Visibility = Visibility.Collapsed;
			imageList.Visibility = Visibility.Collapsed;
			pagesProperties.Visibility = Visibility.Collapsed;
			pageProperties.Visibility = Visibility.Collapsed;
			scriptTypeProperties.Visibility = Visibility.Collapsed;
			scriptTypesProperties.Visibility = Visibility.Collapsed;
			dataSourceTypeProperties.Visibility = Visibility.Collapsed;
			dataSourceTypesProperties.Visibility = Visibility.Collapsed;
			outputTypesControl.Visibility = Visibility.Collapsed;
			parametersControl.Visibility = Visibility.Collapsed;
		}

		/// <summary>
		/// Passing null means the image view is collapsed as well.
		/// </summary>
		public void CollapseAll()
		{
			CollapseAllExcept(null);
		}

		public Grid GridDesigner => grdDesigner;

		/// <summary>
		/// True for as long as a processing thread reference is held.
		/// </summary>
		private bool IsProcessing => processThread != null;

		public ScanMode CurrentScanMode
		{
			get;
			set;
		}

		Dispatcher IApplication.Dispatcher => base.Dispatcher;

		/// <summary>
		/// The handle is created on the first read and cached. IntPtr.Zero marks it as not yet
		/// made.
		/// </summary>
		private void EnsureWindowHandle()
		{
			if (windowHandle == IntPtr.Zero)
			{
				windowHandle = interop.EnsureHandle();
			}
		}

		public IntPtr WindowHandle
		{
			get
			{
				EnsureWindowHandle();
				return windowHandle;
			}
		}

		public EventWaitHandle AbortEvent
		{
			get;
		}

		/// <summary>
		/// The native handle of AbortEvent, for callers that need the raw handle.
		/// </summary>
		public IntPtr AbortEventHandle => AbortEvent.Handle;

		public event AppEventHandler Event;
	}
}
