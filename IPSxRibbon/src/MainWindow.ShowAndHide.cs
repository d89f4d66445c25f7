/*
 * Keeps the ribbon's show-and-hide controls and the image viewer's ruler, pan-and-zoom navigator
 * and page buttons in step with the window's mode, and keeps a separate remembered ruler and
 * navigator setting for design mode and for navigation in UserSettings.Current. Menu handlers map
 * each menu item's string Tag to one element's Visibility, in both directions. Two helpers find
 * the Zone or the "ExtractData" Settings the user is working on, from the selection of the current
 * mode. The Analyze command handlers use the second helper to pick the zones passed to
 * ImageView.Analyze.
 */
using IPSx.Api;
using RenvaVel;
using IPSxCore;
using IPSxDesigner;
using SydaDor;
using Microsoft.Win32;
using System.Windows.Controls.Ribbon;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;

namespace IPSxRibbon
{
    public partial class MainWindow : RibbonWindow, IProgressListener, IApplication, IEventListener, INotifyPropertyChanged, IHierarchicalDataClipBoardHost, IException
    {
        /// <summary>
        /// Called with IsInDesignMode already set to the new mode: the viewer still shows the state
        /// of the mode being left, so that state is saved under the old mode's settings before the
        /// new mode's settings are applied.
        /// </summary>
        private void SetShowAndHides()
        {
            if (IsInDesignMode)
            {
                // Saving must come before the assignments below, which would otherwise overwrite
                // the viewer state and lose the user's navigation choices.
                UserSettings.Current.ShowRulerInNavigation = visibilityToBool(this.ImageViewer.Ruler);
                UserSettings.Current.ShowPanAndZoomInNavigation = visibilityToBool(this.ImageViewer.NavigatorVisibility);

                this.rbnShowAndHide.Visibility = Visibility.Collapsed;
                this.rbnShowAndHideDesigner.Visibility = Visibility.Visible;

                this.ImageViewer.Ruler = boolToVisibility(UserSettings.Current.ShowRulerInDesigner);
                this.ImageViewer.NavigatorVisibility = boolToVisibility(UserSettings.Current.ShowPanAndZoomInDesigner);
                // Page navigator buttons are shown only in design mode.
                this.ImageViewer.PageNavigatorButtonsVisibility = Visibility.Visible;
            }
            else
            {
                UserSettings.Current.ShowRulerInDesigner = visibilityToBool(this.ImageViewer.Ruler);
                UserSettings.Current.ShowPanAndZoomInDesigner = visibilityToBool(this.ImageViewer.NavigatorVisibility);

                this.rbnShowAndHide.Visibility = Visibility.Visible;
                this.rbnShowAndHideDesigner.Visibility = Visibility.Collapsed;

                this.ImageViewer.Ruler = boolToVisibility(UserSettings.Current.ShowRulerInNavigation);
                this.ImageViewer.NavigatorVisibility = boolToVisibility(UserSettings.Current.ShowPanAndZoomInNavigation); 
                this.ImageViewer.PageNavigatorButtonsVisibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// The show-and-hide menus (one per mode): their items show or hide the path bar, the status
        /// bar and the viewer's ruler and pan-and-zoom navigator (the item's Tag). Opening a menu
        /// checks the items of those shown.
        /// </summary>
        private void ShowAndHide_DropDownOpened(object sender, System.EventArgs e)
        {
            foreach (RibbonMenuItem item in ((RibbonMenuButton)sender).Items)
            {
                // Items whose Tag is none of the four keys keep their current check state.
                switch ((string)item.Tag)
                {
                    case "PathBar": item.IsChecked = visibilityToBool(this.PathBar.Visibility); break;
                    case "StatusBar": item.IsChecked = visibilityToBool(this.StatusBar.Visibility); break;
                    case "Ruler": item.IsChecked = visibilityToBool(this.ImageViewer.Ruler); break;
                    case "PanZoom": item.IsChecked = visibilityToBool(this.ImageViewer.NavigatorVisibility); break;
                }
            }
        }

        private void ShowAndHide_Click(object sender, RoutedEventArgs e)
        {
            var item = (RibbonMenuItem)sender;
            // The item's checked state is read as the wanted visibility: checked gives Visible,
            // unchecked gives Collapsed.
            var visibility = boolToVisibility(item.IsChecked);
            switch ((string)item.Tag)
            {
                case "PathBar": this.PathBar.Visibility = visibility; break;
                case "StatusBar": this.StatusBar.Visibility = visibility; break;
                case "Ruler": this.ImageViewer.Ruler = visibility; break;
                case "PanZoom": this.ImageViewer.NavigatorVisibility = visibility; break;
            }
        }

        /// <summary>
        /// Only Visible counts as true, so a Hidden element reads as unchecked and becomes
        /// Collapsed if written back through boolToVisibility.
        /// </summary>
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
            // Design mode uses the last selected item; otherwise the operations tree's selection
            // is used only while that tree is Visible, else there is no candidate.
            object item = this.IsInDesignMode ? this.lastSelectedItem : this.operationsTree.Visibility == Visibility.Visible ? this.operationsTree.SelectedItem : null;
            // A zone active in the visible ImageView takes precedence over the selection, unless
            // it is marked deleted.
            if (this.ImageView.IsVisible && this.ImageView.CurrentZone != null && !this.ImageView.CurrentZone.IsDeleted)
            {
                item = this.ImageView.CurrentZone;
            }
            return item as Zone;
        }
        /// <summary>
        /// Returns the item that is to be used for export encapsulated in <c>ExtractData</c> object
        /// </summary>
        private Settings GetCurrentExtractData()
        {
            // Same mode-dependent candidate as GetCurrentZone, without the ImageView override.
            object item = this.IsInDesignMode ? this.lastSelectedItem : this.operationsTree.Visibility == Visibility.Visible ? this.operationsTree.SelectedItem : null;
            var data = item as Settings;
            if (data == null)
            {
                var zone = item as Zone;
                // A selected zone leads to the Settings two levels up, its parent's parent.
                if (zone?.Parent != null)
                    data = zone.Parent.Parent as Settings;
            }
            // Only Settings named "ExtractData" qualify; a selected Settings or a zone under any
            // other Settings gives null.
            if (data != null && data.Name != "ExtractData")
            {
                data = null;
            }
            return data;
        }

        private void OnAnalyze(object sender, ExecutedRoutedEventArgs e)
        {
            Settings excactData = this.GetCurrentExtractData();
            ZoneCollection zones;
            // With no ExtractData or no zone collection, a new empty collection is also given to
            // ImageView.Zones, so the view and the analysis work on the same collection.
            if (excactData?.Zones == null)
            {
                zones = new ZoneCollection();
                ImageView.Zones = zones;
            }
            else
            {
                zones = excactData.Zones;
            }

            this.ImageView.Analyze(zones);
        }

        private void CanAnalyze(object sender, CanExecuteRoutedEventArgs e)
        {
            // ImageView.IsReady decides first; a false result is kept as it is.
            this.ImageView.IsReady(sender, e);
            if (!e.CanExecute) return;

            // If the view is ready, analysis is still blocked while a scan or export is running.
            e.CanExecute = !(this.IsScanning || this.IsExporting);
        }
    }
}
