/*
 * Lists the data sources as a wizard page so one can be picked for the settings. Load fetches the
 * sources through the settings and then runs Fill on the dispatcher, which binds the list and
 * keeps or defaults the selection. A tree-view mode, which is switched off, would instead build
 * nodes, preselect the stored DataSourcePath and write a "/"-joined path back in Validate.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Threading;
using RenvaVel;
using WPFLocalizeExtension.Engine;

namespace DraneTia
{
    public partial class DataSourceSelection
    {
        public DataSourceDrareNoSettings Settings { get; set; }

        public override string GetDescription()
        {
            return LocalizeDictionary.GetString("SelectDataSource");
        }

        /// <summary>
        /// Always false, so the list view is shown and the tree-view code paths do not run.
        /// </summary>
        private bool UsingTreeView { get { return false; } }

        private TreeViewItemModel TreeViewItem { get; set; }

        private ObservableCollection<TreeViewItemModel> TreeViewItems { get; }

        #region UserControl members

        public DataSourceSelection(DataSourceDrareNoSettings settings)
        {
            TreeViewItems = new ObservableCollection<TreeViewItemModel>();
            Settings = settings;
            // DataContext is set before InitializeComponent so that bindings resolve against this
            // page.
            DataContext = this;
            InitializeComponent();
            TreeViewItemModel.AddIcon("FolderOpened", FindResource("FolderOpened24x24") as System.Windows.Media.Imaging.BitmapImage);
            TreeViewItemModel.AddIcon("FolderClosed", FindResource("FolderClosed24x24") as System.Windows.Media.Imaging.BitmapImage);
            ctlTreeView.ItemsSource = TreeViewItems;
        }

        /// <summary>
        /// Follows a "/"-separated id path down the tree. Every node on the path is marked selected
        /// and expanded. Example: for "a/b", the root "a" matches, and the call recurses with "b",
        /// which selects child "b" and returns true. A root whose id differs returns false and
        /// leaves nodes unchanged.
        /// </summary>
        private bool Select(TreeViewItemModel parent, string path)
        {
            if (string.IsNullOrEmpty(path)) return false;
            var id = path;
            var pos = id.IndexOf("/", StringComparison.Ordinal);
            if (pos > -1)
            {
                id = id.Substring(0, pos);
                path = path.Substring(pos + 1);
            }
            if (id != parent.Id) return false;
            parent.IsSelected = true;
            parent.IsExpanded = true;
            if (parent.Children != null)
            {
                foreach (var item in parent.Children)
                {
                    if (Select(item, path)) return true;
                }
            }
            return path == parent.Id;
        }

        private void FillTreeView()
        {
            TreeViewItems.Clear();
            foreach (var dataSource in Settings.Config.GetDataSources())
            {
                var item = new TreeViewItemModel(dataSource, null, Settings, null, true);
                TreeViewItems.Add(item);
                // The stored path is tried against each root, and only the matching root expands.
                Select(item, Settings.DataSourcePath);
            }
        }

        private void ctlTreeView_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            TreeViewItem = ctlTreeView.SelectedItem as TreeViewItemModel;
            if (TreeViewItem == null) return;
            TreeViewItem.IsSelected = true;
            TreeViewItem.IsExpanded = true;
            // Each change of selection replaces DataSource with a new object built from the node's
            // id and name.
            Settings.DataSource = new DataSource(TreeViewItem.Id, TreeViewItem.Name);
        }

        private void Fill()
        {
            // Keeps the current selection so it can be restored after the list is rebound.
            var dataSource = Settings.DataSource;
            ctlTreeView.Visibility = UsingTreeView ? Visibility.Visible : Visibility.Collapsed;
            brdListView.Visibility = UsingTreeView ? Visibility.Collapsed : Visibility.Visible;
            if (UsingTreeView) FillTreeView();
            // Clearing ItemsSource first makes the view rebuild even though the same collection
            // instance is assigned again.
            ctlListView.ItemsSource = null;
            ctlListView.ItemsSource = Settings.DataSources;
            // Assigning the value again raises DataSource change notifications. When nothing was
            // selected, the first source becomes the default.
            Settings.DataSource = dataSource;
            if (Settings.DataSource == null && Settings.DataSources.Count > 0) Settings.DataSource = Settings.DataSources[0];
            // Makes commands re-evaluate whether they can run, now that a selection may exist.
            System.Windows.Input.CommandManager.InvalidateRequerySuggested();
        }

        #endregion

        #region WizardPageControl members

        public override bool Load(Dispatcher dispatcher, out string error)
        {
            error = null;
            // On a failed query the page is not filled, and error stays null.
            if (!Settings.GetDataSourcesFromAsync(dispatcher)) return false;
            if (dispatcher != null) dispatcher.Invoke(new Action(Fill));
            else Fill();
            return true;
        }

        public override bool Save(Dispatcher dispatcher, out string error)
        {
            error = null;
            return true;
        }

        public override bool IsValid()
        {
            return UsingTreeView ? TreeViewItem != null : ctlListView.SelectedItem != null;
        }

        /// <summary>
        /// In list mode this returns IsValid unchanged. In tree mode it walks parents from the
        /// selected node. Example: leaf c under b under a gives "a/b/c", the form that Select reads
        /// back. The walk leaves TreeViewItem null afterwards.
        /// </summary>
        public override bool Validate()
        {
            var ret = IsValid();
            if (!ret || !UsingTreeView) return ret;
            Settings.DataSource = new DataSource(TreeViewItem.Id, TreeViewItem.Name);
            var path = "";
            while (TreeViewItem != null)
            {
                path = TreeViewItem.Id + (string.IsNullOrEmpty(path) ? "" : "/" + path);
                TreeViewItem = TreeViewItem.Parent;
            }
            Settings.DataSourcePath = path;
            return true;
        }

        #endregion
    }
}
