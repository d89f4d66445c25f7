/*
 * Provides a wizard page where the user picks an object class and stores it in the settings object
 * it shares with other pages. Load fetches the classes through Settings, then runs Fill on the
 * dispatcher's thread when one is given, so the list is bound and the current choice is kept or
 * defaulted. Save asks Settings for the index fields of the chosen class id. A tree-view mode
 * exists beside the list, but because UsingTreeView returns false, the list is the one shown and
 * checked.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Threading;
using System.Windows.Media.Imaging;
using WPFLocalizeExtension.Engine;

#endregion

namespace DraneTia
{
    /// <summary>
    /// ObjectClass selection
    /// </summary>
    public partial class ObjectClassSelection
    {
        #region Properties

        /// <summary>
        /// Gets or sets the Settings.
        /// </summary>
        /// <value>The Settings.</value>
        public ConnectorDrareNoSettings Settings { get; set; }

        /// <summary>
        /// Gets the description.
        /// </summary>
        /// <returns>System.String.</returns>
        public override string GetDescription() { return LocalizeDictionary.GetString("SelectObjectClass"); }

        /// <summary>
        /// Fixed at false, so Fill collapses the tree and skips FillTreeView, and IsValid and
        /// Validate take their list-only branches.
        /// </summary>
        private bool UsingTreeView
        {
            get
            {
                return false;
            }
        }
        private TreeViewItemModel TreeViewItem { get; set; }
        private ObservableCollection<TreeViewItemModel> TreeViewItems { get; }

        #endregion

        public ObjectClassSelection(ConnectorDrareNoSettings settings)
        {
            TreeViewItems = new ObservableCollection<TreeViewItemModel>();
            Settings = settings;
            DataContext = this;
            InitializeComponent();
            TreeViewItemModel.AddIcon("FolderOpened", FindResource("FolderOpened24x24") as BitmapImage);
            TreeViewItemModel.AddIcon("FolderClosed", FindResource("FolderClosed24x24") as BitmapImage);
            ctlTreeView.ItemsSource = TreeViewItems;
        }

        #region Methods

        /// <summary>
        /// Walks a slash-separated id path down the tree, selecting and expanding each node whose
        /// id matches the next segment. For "A/B/C", root A takes head "A" and passes "B/C" to its
        /// children. B then passes "C". At C there is no slash, so head and path are both "C" and
        /// the final comparison returns true. A node whose segment matches but whose subtree never
        /// reaches the end stays selected and expanded, and false is returned. An empty or null
        /// path matches nothing.
        /// </summary>
        private bool Select(TreeViewItemModel parent, string path)
        {
            if (string.IsNullOrEmpty(path)) { return (false); }
            var head = path;
            int pos = head.IndexOf("/", StringComparison.Ordinal);
            if (pos > -1)
            {
                head = head.Substring(0, pos);
                path = path.Substring(pos + 1);
            }
            if (head != parent.Id) { return (false); }
            parent.IsSelected = true;
            parent.IsExpanded = true;
            if (parent.Children != null)
                foreach (var child in parent.Children)
                    if (Select(child, path)) { return (true); }
            return path == parent.Id;
        }

        /// <summary>
        /// Rebuilds the root level from the classes returned for an empty parent id, and tries to
        /// reselect the stored ObjectClassPath under each root.
        /// </summary>
        private void FillTreeView()
        {
            TreeViewItems.Clear();
            IList<DrareNo.ObjectClass> oStartPoint = Settings.Config.GetObjectClasses("");
            foreach (var oObjectClass in oStartPoint)
            {
                TreeViewItemModel o = new TreeViewItemModel(oObjectClass, null, Settings);
                TreeViewItems.Add(o);
                Select(o, Settings.ObjectClassPath);
            }
        }

        /// <summary>
        /// Keeps the clicked item for IsValid and Validate and writes its id and name into Settings
        /// as the chosen class. A null selection leaves both untouched.
        /// </summary>
        private void ctlTreeView_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            TreeViewItem = ctlTreeView.SelectedItem as TreeViewItemModel;
            if (TreeViewItem == null) { return; }
            TreeViewItem.IsSelected = true;
            TreeViewItem.IsExpanded = true;
            Settings.ObjectClass = new ObjectClass(TreeViewItem.Id, TreeViewItem.Name);
        }

        private void Fill()
        {
            // The current class is captured before the list source is swapped and written back
            // afterwards, so rebinding does not lose it. The first entry becomes the default only
            // when the class is still null and the list has entries.
            var selectedObjectClass = Settings.ObjectClass;
            ctlTreeView.Visibility = UsingTreeView ? Visibility.Visible : Visibility.Collapsed;
            brdListView.Visibility = UsingTreeView ? Visibility.Collapsed : Visibility.Visible;
            if (UsingTreeView) { FillTreeView(); }
            ctlListView.ItemsSource = null;
            ctlListView.ItemsSource = Settings.ObjectClasses;
            Settings.ObjectClass = selectedObjectClass;
            if (Settings.ObjectClass == null && Settings.ObjectClasses.Count > 0)
                Settings.ObjectClass = Settings.ObjectClasses[0];
            // Makes WPF re-query each command's CanExecute so buttons reflect the new selection.
            System.Windows.Input.CommandManager.InvalidateRequerySuggested();
        }

        /// <summary>
        /// Loads the PageControl.
        /// </summary>
        /// <returns>true if success, false if failure.</returns>
        public override bool Load(Dispatcher dispatcher, out string error)
        {
            error = null;
            // An empty id is sent when no object type has been chosen yet.
            var id = Settings.ObjectType != null ? Settings.ObjectType.Id : "";
            // A failed fetch ends Load with false while error stays null.
            if (!Settings.GetObjectClassesFromAsync(id, dispatcher)) { return (false); }
            if (dispatcher != null)
                dispatcher.Invoke(Fill);
            else
                Fill();
            return (true);
        }

        /// <summary>
        /// Saves the PageControl.
        /// </summary>
        /// <returns>true if success, false if failure.</returns>
        public override bool Save(Dispatcher dispatcher, out string error)
        {
            error = null;
            // With no class chosen, an empty id is passed. Save returns true unless GetIndexFields
            // throws.
            string id = Settings.ObjectClass != null ? Settings.ObjectClass.Id : "";
            Settings.GetIndexFields(id);
            return (true);
        }

        /// <summary>
        /// Determines whether [is valid].
        /// </summary>
        /// <returns>bool.</returns>
        public override bool IsValid()
        {
            if (!UsingTreeView) { return (ctlListView.SelectedItem != null); }
            return TreeViewItem != null;
        }

        /// <summary>
        /// Validates this instance.
        /// </summary>
        /// <returns>bool.</returns>
        public override bool Validate()
        {
            var ret = IsValid();
            if (!ret || !UsingTreeView) { return ret; }
            // Tree mode only. Stores the chosen class, then walks Parent links to build the path
            // that Select later follows: C under B under A gives "C", then "B/C", then "A/B/C".
            // The walk leaves TreeViewItem null, so IsValid reports false until another item is
            // selected.
            Settings.ObjectClass = new ObjectClass(TreeViewItem.Id, TreeViewItem.Name);
            string pos = "";
            while (TreeViewItem != null)
            {
                pos = TreeViewItem.Id + (string.IsNullOrEmpty(pos) ? "" : "/" + pos);
                TreeViewItem = TreeViewItem.Parent;
            }
            Settings.ObjectClassPath = pos;
            return true;
        }

        #endregion
    }
}
