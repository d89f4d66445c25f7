using System.Collections;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using IPSxCore;
using SydaDor;

namespace IPSxDesigner
{
    /// <summary>
    /// The centre list of the navigation: the children of Root (a batch or the top folder) as a
    /// grid of Rows x Columns cells; the items chosen are the node selection.
    /// </summary>
    public class ListView : UserControl
    {
        private readonly ItemList _list = new ItemList { SelectionMode = SelectionMode.Extended };

        /// <summary>A list whose items are Next.ListItem.</summary>
        private class ItemList : ListBox
        {
            protected override DependencyObject GetContainerForItemOverride() => new Next.ListItem();
            protected override bool IsItemItsOwnContainerOverride(object item) => item is Next.ListItem;
        }
        private readonly FrameworkElementFactory _panel = new FrameworkElementFactory(typeof(UniformGrid));
        private Item _root;

        public ListView()
        {
            _list.ItemsPanel = new ItemsPanelTemplate(_panel);
            _list.DisplayMemberPath = "Name";
            _list.SelectionChanged += (s, e) =>
            {
                NodeSelection.Clear();
                foreach (var node in _list.SelectedItems.OfType<Node>())
                    NodeSelection.Add(node, false);
            };
            Content = _list;
            Update(Rows, Columns);
        }

        public bool AllowDrag { get; set; }

        /// <summary>The icon shown for a batch without pages.</summary>
        public ImageSource IconSmart { get; set; }

        public int Rows { get; private set; } = 3;
        public int Columns { get; private set; } = 4;

        public Item Root
        {
            get => _root;
            set
            {
                _root = value;
                Update();
            }
        }

        public void Update() => _list.ItemsSource = _root?.Node.Children.ToList();

        public void Update(int rows, int columns)
        {
            Rows = rows > 0 ? rows : Rows;
            Columns = columns > 0 ? columns : Columns;
            _panel.SetValue(UniformGrid.RowsProperty, Rows);
            _panel.SetValue(UniformGrid.ColumnsProperty, Columns);
            _list.ItemsPanel = new ItemsPanelTemplate(_panel);
            Update();
        }

        public void Refresh() => _list.Items.Refresh();

        /// <summary>Scrolls the list to the item's node.</summary>
        public void BringIntoView(Item item)
        {
            if (item != null)
                _list.ScrollIntoView(item.Node);
        }

        public void ClearSelection() => _list.UnselectAll();

        /// <summary>One cell more (-1, zoom out) or one less (+1, zoom in) a row and a column.</summary>
        public void Zoom(int step) => Update(System.Math.Max(1, Rows - step), System.Math.Max(1, Columns - step));
    }

    /// <summary>
    /// A designer panel listing a collection of the project (its items' names); CurrentListView is
    /// the list of the panel shown, whose chosen items the window's commands act on.
    /// </summary>
    public class CollectionPanel : UserControl
    {
        protected readonly System.Windows.Controls.ListView List = new System.Windows.Controls.ListView { SelectionMode = SelectionMode.Extended, DisplayMemberPath = "Name", MinHeight = 100 };

        public CollectionPanel()
        {
            Content = List;
            IsVisibleChanged += (s, e) =>
            {
                if (IsVisible)
                    OnShown();
            };
        }

        /// <summary>Makes this panel's list the current one of its kind.</summary>
        protected virtual void OnShown()
        {
        }

        protected object Source
        {
            get => List.ItemsSource;
            set => List.ItemsSource = value as IEnumerable;
        }
    }

    public class FieldDescriptorCollectionControl : CollectionPanel
    {
        public static System.Windows.Controls.ListView CurrentListView { get; private set; }
        protected override void OnShown() => CurrentListView = List;
        public FieldDescriptorCollection Fields { get => (FieldDescriptorCollection)Source; set => Source = value; }
    }

    public class BatchDefinitionsProperties : CollectionPanel
    {
        public static System.Windows.Controls.ListView CurrentListView { get; private set; }
        protected override void OnShown() => CurrentListView = List;
        public BatchDefinitionCollection BatchDefinitions { get => (BatchDefinitionCollection)Source; set => Source = value; }
    }

    public class DocumentDefinitionsProperties : CollectionPanel
    {
        public static System.Windows.Controls.ListView CurrentListView { get; private set; }
        protected override void OnShown() => CurrentListView = List;
        public DocumentDefinitionCollection DocumentDefinitions { get => (DocumentDefinitionCollection)Source; set => Source = value; }
    }

    public class PagesProperties : CollectionPanel
    {
        public static System.Windows.Controls.ListView CurrentListView { get; private set; }
        protected override void OnShown() => CurrentListView = List;
        public PageDefinitionCollection Pages { get => (PageDefinitionCollection)Source; set => Source = value; }
    }

    public class DataSourceTypesProperties : CollectionPanel
    {
        public static System.Windows.Controls.ListView CurrentListView { get; private set; }
        protected override void OnShown() => CurrentListView = List;
        public void Initialize(DataSourceTypeCollection dataSourceTypes) => Source = dataSourceTypes;
    }

    public class OutputTypesControl : CollectionPanel
    {
        public static System.Windows.Controls.ListView CurrentListView { get; private set; }
        protected override void OnShown() => CurrentListView = List;
        public OutputTypeCollection Outputs { get => (OutputTypeCollection)Source; set => Source = value; }
    }

    public class ProjectParametersControl : CollectionPanel
    {
        public static System.Windows.Controls.ListView CurrentListView { get; private set; }
        protected override void OnShown() => CurrentListView = List;
        public void Initialize(ProjectParametersCollection parameters) => Source = parameters;
    }

    /// <summary>The sample images of the project.</summary>
    public class SampleListControl : CollectionPanel
    {
        public static System.Windows.Controls.ListView CurrentListView { get; private set; }
        protected override void OnShown() => CurrentListView = List;
        public ImageDefinitionCollection Images { get => (ImageDefinitionCollection)Source; set => Source = value; }
    }

    /// <summary>The left pane's tabs (navigation and designer trees).</summary>
    public class TabControl : System.Windows.Controls.TabControl
    {
    }
}

namespace Next
{
    /// <summary>
    /// An item of the centre list (the list's counterpart of TreeItem): a click selects its node's
    /// item and tells the views, as TreeItem does (a double click opens it).
    /// </summary>
    public class ListItem : System.Windows.Controls.ListBoxItem
    {
        protected override void OnMouseLeftButtonDown(System.Windows.Input.MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            ItemHelper.SelectItem(this, (DataContext as IPSxCore.Node)?.Item, e.ClickCount);
        }
    }
}
