/*
 * Decides what the main window's right-hand pane shows for the current mode and selection, keeps
 * per-mode tool state across mode switches, and picks the zone or extraction settings that
 * analysis works on. UpdateRightPanel works out one flag for each of three field lists plus a
 * designer flag, clears lists that have no source, then sizes and titles the pane. SaveState
 * stores the designer selection as a slash-separated path built by GetPath, and Select walks such
 * a path down a tree. SetShowAndHides stores the viewer's current ruler and pan-and-zoom values
 * under the other mode's settings, then applies the current mode's settings.
 */
using Microsoft.Win32;
using Microsoft.Windows.Controls.Ribbon;
using Next;
using System;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.Drawing;
using System.Linq;
using System.ServiceProcess;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Markup;
using IPSx.Api;
using RenvaVel;
using IPSxCore;
using IPSxDesigner;
using NorbeTo;
using DraneTia;
using SydaDor;
using WPFLocalizeExtension.Engine;
using FocusManager = System.Windows.Input.FocusManager;
using Image = IPSxCore.Image;
using Point = System.Windows.Point;
using Size = System.Windows.Size;

namespace IPSxRibbon
{
	public partial class MainWindow : IProgressListener, IApplication, IEventListener, INotifyPropertyChanged, IHierarchicalDataClipBoardHost, IException
	{
		private void UpdateRightPanel(FrameworkElement properties = null)
		{
			UpdateProperties();

			// While scanning, unless FieldsPanelRefresh is set, the selection is treated as null,
			// so the designer flag below turns false and every field flag is later forced off.
			var selectedItem = !SystemVariables.FieldsPanelRefresh && GlobalContext.Instance.IsScanning ? null : this.SelectedItem;
			var showDesigner = SystemVariables.ShowDesigner;
			// The designer part only counts in Navigator state with a FieldSet or ZoneCollection
			// selected.
			showDesigner &= (_state == MainWindowState.Navigator) && selectedItem != null && (selectedItem.Type == ItemType.FieldSet || selectedItem.Type == ItemType.ZoneCollection);
			var bPropertiesAreVisibile = _state == MainWindowState.Designer && properties != null;
			// The expander stays visible while zoneProperties is shown, even when the Properties
			// content itself is hidden.
			expProperties.Visibility = (bPropertiesAreVisibile || zoneProperties.IsVisible).ToVisibility();
			Properties.Visibility = (bPropertiesAreVisibile).ToVisibility();
			// A null argument leaves the earlier content in place, and only its visibility
			// changes.
			if (properties != null)
			{
				Properties.Content = properties;
			}

			var bFields = Fields0.FieldsSource?.Fields != null;
			var bFields2 = Fields1.FieldsSource?.Fields != null;
			// Fields2 needs at least one field, while Fields0 and Fields1 only need a non-null
			// list, so an empty list still shows them.
			var bFieldsData = Fields2.FieldsSource != null && Fields2.FieldsSource.Fields != null && Fields2.FieldsSource.Fields.Any();
			var bShowFields = _state == MainWindowState.Navigator && (bFields || bFields2 || bFieldsData);

			if (!SystemVariables.FieldsPanelRefresh && GlobalContext.Instance.IsScanning)
			{
				bShowFields = false;
				bFields = false;
				bFields2 = false;
				bFieldsData = false;
			}

			if (bShowFields)
			{
				// Selecting a field or an export-fields item switches the pane's toggle from
				// Operations to Fields.
				if (selectedItem.Type == ItemType.Field || selectedItem.Type == ItemType.FieldsForExport)
				{
					btnOperations.IsChecked = false;
					btnFields.IsChecked = true;
				}
			}

			Helper.SetVisibility(bFields, Fields0);
			Helper.SetVisibility(bFields2, Fields1);
			Helper.SetVisibility(bFieldsData, Fields2);

			btnFields.Visibility = (bShowFields && showDesigner).ToVisibility();

			grdFields.Visibility = (bShowFields && btnFields.IsChecked == true).ToVisibility();

			// A list without a source is reset to empty and loses its focus, so it keeps no stale
			// rows from an earlier selection.
			if (!bFieldsData)
			{
				Fields2.Set(null);
				Fields2.Create();
				Fields2.FocusedItem = null;
			}

			if (!bFields2)
			{
				Fields1.Set(null);
				Fields1.Create();
				Fields1.FocusedItem = null;
			}

			if (!bFields)
			{
				Fields0.Set(null);
				Fields0.Create();
				Fields0.FocusedItem = null;
				// _focusedField follows Fields0 only, so it is cleared only together with that
				// list.
				_focusedField = null;
			}

			btnOperations.Visibility = (bShowFields && showDesigner).ToVisibility();

			// The pane is visible if any of its four parts is visible.
			var bVisible = bShowFields || showDesigner || bPropertiesAreVisibile || zoneProperties.IsVisible;

			RightPane.Visibility = bVisible.ToVisibility();

			// Show is called only while the pane has no window yet, so repeated updates don't show
			// it twice.
			if (bVisible && RightPane.Window == null)
			{
				RightPane.Show();
			}

			RightSplitter.Visibility = (((RightPane.State == DockPanel.DockPanelState.Shown) & bVisible)).ToVisibility();

			// Width follows the pane state: 0 when hidden or invisible, 40 when collapsed,
			// otherwise the preferred width.
			if (!RightPane.IsVisible || RightPane.State == DockPanel.DockPanelState.Hidden)
			{
				RightPane.SetWidth(0);
			}
			else if (RightPane.State == DockPanel.DockPanelState.Collapsed)
			{
				RightPane.SetWidth(40);
			}
			else
			{
				RightPane.SetWidth(RightPane.PreferedWidth, 100);
			}

			// The title favours Fields, then Operations, and falls back to Properties when neither
			// toggle applies.
			if (bShowFields && btnFields.IsChecked == true)
			{
				RightPane.Title = LocalizeDictionary.GetString("Fields");
			}
			else if (showDesigner && btnOperations.IsChecked == true)
			{
				RightPane.Title = LocalizeDictionary.GetString("Operations");
			}
			else
			{
				RightPane.Title = LocalizeDictionary.GetString("Properties");
			}
		}

		/// <summary>
		/// Save the current state of all tools
		/// </summary>
		private void SaveState()
		{
			// Only Navigator and Designer state save anything; any other state leaves the stored
			// values untouched.
			switch (_state)
			{
				case MainWindowState.Navigator:
					speedoVisibility = Speedo.Visibility;
					imageViewerVisibility = ImageView.Visibility;
					lastImageInViewer = ImageViewer.Instance.Image;

					FieldsetUI.UnselectField();
					_lastTabInNavigationMode = Ribbon.SelectedItem as RibbonTab;

					lastOperationTreeSelection = operationsTree.SelectedItem as IHierarchicalData;
					if (lastOperationTreeSelection != null)
					{
						lastOperationTreeSelection.IsSelected = false;
					}

					break;

				case MainWindowState.Designer:
					lastDesignerTool = ImageViewer.Instance.Tool;
					_lastTabInDesignerMode = Ribbon.SelectedItem as RibbonTab;

					// The path is taken before lastSelectedItem is cleared, because GetPath needs
					// the item itself.
					_designerPath = GetPath(lastSelectedItem);
					lastSelectedItem = null;
					break;
			}
		}

		/// <summary>
		/// Matches the first path segment against item's name, then descends. For "Root/Zones/Z1"
		/// on an item named "Root", a child that is already selected wins at once; otherwise the
		/// rest, "Zones/Z1", is tried on each child. When no child matches or the path ends, item
		/// itself is selected.
		/// </summary>
		private bool Select(string path, IHierarchicalData item)
		{
			if (string.IsNullOrEmpty(path))
			{
				return false;
			}

			var index = path.IndexOf("/", StringComparison.Ordinal);
			var subName = index > 0 ? path.Substring(0, index) : path;
			if (subName != item.DisplayName)
			{
				return false;
			}

			if (index > -1 && item.Children != null)
			{
				foreach (var child in item.Children.OfType<IHierarchicalData>())
				{
					if (child.IsSelected)
					{
						Select(child, true);
						return true;
					}
				}

				path = path.Substring(index + 1);
				foreach (var child in item.Children.OfType<IHierarchicalData>())
				{
					if (Select(path, child))
					{
						return true;
					}
				}
			}

			Select(item, true);
			item.IsSelected = true;
			return true;
		}

		/// <summary>
		/// Builds the path from the root down. ZoneCollection nodes add no segment, so Root, then a
		/// ZoneCollection, then zone "A" gives "Root/A".
		/// </summary>
		private static string GetPath(IHierarchicalData item)
		{
			if (item.Parent != null)
			{
				if (!(item is ZoneCollection))
				{
					return GetPath(item.Parent) + "/" + item.DisplayName;
				}

				return GetPath(item.Parent);
			}

			return item.DisplayName;
		}

		private void SetShowAndHides()
		{
			// Before this mode's settings are applied, the viewer's current values are stored
			// under the other mode.
			if (IsInDesignMode)
			{
				UserSettings.Current.ShowRulerInNavigation = visibilityToBool(ImageViewer.Ruler);
				UserSettings.Current.ShowPanAndZoomInNavigation = visibilityToBool(ImageViewer.NavigatorVisibility);

				rbnShowAndHide.Visibility = Visibility.Collapsed;
				rbnShowAndHideDesigner.Visibility = Visibility.Visible;

				// Show ruler and pan and zoom depending depending on the designer settings
				ImageViewer.Ruler = UserSettings.Current.ShowRulerInDesigner.ToVisibility();
				ImageViewer.NavigatorVisibility = UserSettings.Current.ShowPanAndZoomInDesigner.ToVisibility();
				ImageViewer.PageNavigatorButtonsVisibility = Visibility.Visible;
			}
			else
			{
				UserSettings.Current.ShowRulerInDesigner = visibilityToBool(ImageViewer.Ruler);
				UserSettings.Current.ShowPanAndZoomInDesigner = visibilityToBool(ImageViewer.NavigatorVisibility);

				rbnShowAndHide.Visibility = Visibility.Visible;
				rbnShowAndHideDesigner.Visibility = Visibility.Collapsed;

				// Show ruler and pan and zoom depending depending on the navigation settings
				ImageViewer.Ruler = UserSettings.Current.ShowRulerInNavigation.ToVisibility();
				ImageViewer.NavigatorVisibility = UserSettings.Current.ShowPanAndZoomInNavigation.ToVisibility();
				ImageViewer.PageNavigatorButtonsVisibility = Visibility.Collapsed;
			}
		}

		private static bool visibilityToBool(Visibility visibility)
		{
			return visibility == Visibility.Visible;
		}

		private static Visibility boolToVisibility(bool value)
		{
			return value ? Visibility.Visible : Visibility.Collapsed;
		}

		private Zone GetCurrentZone()
		{
			// The candidate comes from the designer selection or, in navigation, from the
			// operations tree while it is visible. A live, non-deleted zone in a visible image
			// view overrides both. Anything that is not a Zone gives null.
			var tmp = IsInDesignMode ? lastSelectedItem : operationsTree.Visibility == Visibility.Visible ? operationsTree.SelectedItem : null;

			if (ImageView.IsVisible && ImageView.CurrentZone != null && !ImageView.CurrentZone.IsDeleted)
			{
				tmp = ImageView.CurrentZone;
			}

			return tmp as Zone;
		}

		private Settings GetCurrentExtractData()
		{
			// Either a Settings item directly or a zone's grandparent is accepted, but only
			// settings named "ExtractData" are returned.
			var tmp = IsInDesignMode ? lastSelectedItem : operationsTree.Visibility == Visibility.Visible ? operationsTree.SelectedItem : null;
			var zs = tmp as Settings;
			if (zs == null)
			{
				var z = tmp as Zone;
				if (z?.Parent != null)
				{
					zs = z.Parent.Parent as Settings;
				}
			}

			if (zs != null && zs.Name != "ExtractData")
			{
				zs = null;
			}

			return zs;
		}

		private void CanAnalyze(object sender, CanExecuteRoutedEventArgs e)
		{
			// The image view's readiness is checked first; if it refuses, that answer stands.
			ImageView.IsReady(sender, e);
			if (!e.CanExecute)
			{
				return;
			}

			// Analysis is also blocked while scanning or exporting is running.
			if (this.IsScanning || this.IsExporting)
			{
				e.CanExecute = false;
				return;
			}

			e.CanExecute = true;
		}

		private void OnAnalyze(object sender, ExecutedRoutedEventArgs e)
		{
			var zs = GetCurrentExtractData();
			ZoneCollection zones;
			// Without ExtractData settings or their zones, analysis runs on a new empty collection
			// that the image view is given to show.
			if (zs?.Zones == null)
			{
				zones = new ZoneCollection();
				ImageView.Zones = zones;
			}
			else
			{
				zones = zs.Zones;
			}

			ImageView.Analyze(zones);
		}
	}
}
