/*
 * Provides a wizard page where the user picks an object type and stores it in the settings object
 * that later pages read. Load fetches the types through Settings and runs Fill on the dispatcher's
 * thread when one is given. Fill binds the list, and for the DrareNo.Therefore.dll target it also
 * builds a tree of nodes and categories. Validate records the chosen type and, in tree mode, its
 * slash-separated path, which Select follows on the next fill to reopen the same branch. Save asks
 * for index fields except for the M-Files target.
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
    /// ObjectType selection
    /// </summary>
    public partial class ObjectTypeSelection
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
        public override string GetDescription() { return LocalizeDictionary.GetString(IsTherefore ? "WizardSelectCategoryTitle" : "SelectObjectType"); }

        /// <summary>
        /// Set once by the constructor and returned by CanNext. It defaults to true.
        /// </summary>
        private readonly bool _canNext;

        private bool UsingTreeView
        {
            get
            {
                return IsTherefore;
            }
        }
        /// <summary>
        /// True only when Settings exists and its Target names the Therefore library, ignoring
        /// case. This choice picks the tree view, the category title and the tree-building branch.
        /// </summary>
        private bool IsTherefore
        {
            get
            {
                return Settings != null && Settings.Target.Equals("DrareNo.Therefore.dll", StringComparison.InvariantCultureIgnoreCase);
            }
        }
        private TreeViewItemModel TreeViewItem { get; set; }
        private ObservableCollection<TreeViewItemModel> TreeViewItems { get; }

        #endregion

        public ObjectTypeSelection(ConnectorDrareNoSettings settings, bool canNext = true)
        {
            TreeViewItems = new ObservableCollection<TreeViewItemModel>();
            Settings = settings;
            _canNext = canNext;
            DataContext = this;
            InitializeComponent();
            TreeViewItemModel.AddIcon("FolderOpened", FindResource("FolderOpened24x24") as BitmapImage);
            TreeViewItemModel.AddIcon("FolderClosed", FindResource("FolderClosed24x24") as BitmapImage);
            TreeViewItemModel.AddIcon("Folders", FindResource("Folders24x24") as BitmapImage);
            TreeViewItemModel.AddIcon("Category", FindResource("Category24x24") as BitmapImage);
            ctlTreeView.ItemsSource = TreeViewItems;
        }

        #region Methods

        /// <summary>
        /// Uses the same path matching as the object-class page: each segment selects and expands
        /// the matching node. For "1/7", node 1 is selected and the match returns true at 7. A
        /// matching prefix with no full match leaves nodes expanded but returns false.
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
        /// In Therefore mode, the roots are the nodes for an empty parent id, followed by the
        /// object types under "0" shown as categories. Other targets get only the types under "0".
        /// Each root is tried against ObjectTypePath so a stored choice reopens.
        /// </summary>
        private void FillTreeView()
        {
            TreeViewItems.Clear();
            if (IsTherefore)
            {
                IList<DrareNo.Node> nodes = Settings.Config.GetNodes("");
                foreach (var node in nodes)
                {
                    // Nodes whose Type is "Folder", in any case, get the "Folder" icon key. All
                    // others, including those with a null Type, get "Folders".
                    string icon = node.Type != null && node.Type.Equals("Folder", StringComparison.InvariantCultureIgnoreCase) ? "Folder" : "Folders";
                    TreeViewItemModel o = new TreeViewItemModel(node, null, Settings, icon);
                    TreeViewItems.Add(o);
                    Select(o, Settings.ObjectTypePath);
                }
                IList<DrareNo.ObjectType> oStartPoint = Settings.Config.GetObjectTypes("0");
                foreach (var oObjectClass in oStartPoint)
                {
                    // Categories are added after the nodes, so they sit below them at the root
                    // level.
                    TreeViewItemModel o = new TreeViewItemModel(oObjectClass, null, Settings, "Category", false);
                    TreeViewItems.Add(o);
                    Select(o, Settings.ObjectTypePath);
                }
                return;
            }
            else
            {
                IList<DrareNo.ObjectType> oStartPoint = Settings.Config.GetObjectTypes("0");
                foreach (var oObjectClass in oStartPoint)
                {
                    TreeViewItemModel o = new TreeViewItemModel(oObjectClass, null, Settings);
                    TreeViewItems.Add(o);
                    Select(o, Settings.ObjectTypePath);
                }
            }
        }

        /// <summary>
        /// Keeps the clicked item for IsValid and Validate and sets it as the chosen type in
        /// Settings. A null selection leaves both as they were.
        /// </summary>
        private void ctlTreeView_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            TreeViewItem = ctlTreeView.SelectedItem as TreeViewItemModel;
            if (TreeViewItem == null) { return; }
            TreeViewItem.IsSelected = true;
            TreeViewItem.IsExpanded = true;
            Settings.ObjectType = new ObjectType(TreeViewItem.Id, TreeViewItem.Name);
        }

        private void Fill()
        {
            // The current type survives the ItemsSource reset because it is saved first and
            // reassigned afterwards. The first entry becomes the fallback only when the choice is
            // null and the list is not empty.
            var selectedObjectType = Settings.ObjectType;
            ctlTreeView.Visibility = UsingTreeView ? Visibility.Visible : Visibility.Collapsed;
            brdListView.Visibility = UsingTreeView ? Visibility.Collapsed : Visibility.Visible;
            if (UsingTreeView) { FillTreeView(); }
            ctlListView.ItemsSource = null;
            ctlListView.ItemsSource = Settings.ObjectTypes;
            Settings.ObjectType = selectedObjectType;
            if (Settings.ObjectType == null && Settings.ObjectTypes.Count > 0)
                Settings.ObjectType = Settings.ObjectTypes[0];
            // Makes WPF re-query each command's CanExecute so navigation buttons reflect the new
            // selection.
            System.Windows.Input.CommandManager.InvalidateRequerySuggested();
        }

        /// <summary>
        /// Loads the PageControl.
        /// </summary>
        /// <returns>true if success, false if failure.</returns>
        public override bool Load(Dispatcher dispatcher, out string error)
        {
            error = null;
            // A null parent id is passed. A failed fetch makes Load return false with error left
            // null.
            if (!Settings.GetObjectTypesFromAsync(null, dispatcher)) { return (false); }
            if (dispatcher != null)
                dispatcher.Invoke(Fill);
            else
                Fill();
            return (true);
        }

        /// <summary>
        /// Returns if the control can call the next.
        /// </summary>
        /// <returns>true if success, false if failure.</returns>
        public override bool CanNext()
        {
            return (_canNext);
        }

        /// <summary>
        /// Saves the PageControl.
        /// </summary>
        /// <returns>true if success, false if failure.</returns>
        public override bool Save(Dispatcher dispatcher, out string error)
        {
            error = null;
            string id = Settings.ObjectType != null ? Settings.ObjectType.Id : "";
            // Index fields are fetched for the chosen type id, or for an empty id if none is
            // chosen. This step is skipped when Target is the M-Files library, and Save returns
            // true either way.
            if (!Settings.Target.Equals("DrareNo.MFiles.dll", StringComparison.InvariantCultureIgnoreCase))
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
            // In tree mode only a leaf counts: an item with a Children collection cannot be
            // chosen, so the user must reach a bottom-level entry.
            return TreeViewItem != null && TreeViewItem.Children == null;
        }

        /// <summary>
        /// Validates this instance.
        /// </summary>
        /// <returns>bool.</returns>
        public override bool Validate()
        {
            var ret = IsValid();
            if (!ret || !UsingTreeView) { return ret; }
            // Stores the chosen type, then walks Parent links to build the path Select follows
            // later: item 7 under 1 gives "7", then "1/7". The walk leaves TreeViewItem null, so
            // IsValid is false until the user selects again.
            Settings.ObjectType = new ObjectType(TreeViewItem.Id, TreeViewItem.Name);
            string pos = "";
            while (TreeViewItem != null)
            {
                pos = TreeViewItem.Id + (string.IsNullOrEmpty(pos) ? "" : "/" + pos);
                TreeViewItem = TreeViewItem.Parent;
            }
            Settings.ObjectTypePath = pos;
            return true;
        }

        #endregion
    }
}
