using System.Collections;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using IPSxCore;

namespace RenvaVel
{
    /// <summary>
    /// The designer's project tree (IPSxRibbon places it, IPSxDesigner DesignerHelper holds it): a multiple
    /// selection tree over the children of Source.
    /// </summary>
    public class TreeView : UserControl
    {
        private object _source;

        public TreeView()
        {
            // Each item shows its icon and name, and its children below it (the template repeats
            // for every level).
            var panel = new FrameworkElementFactory(typeof(StackPanel));
            panel.SetValue(StackPanel.OrientationProperty, System.Windows.Controls.Orientation.Horizontal);
            var icon = new FrameworkElementFactory(typeof(System.Windows.Controls.Image));
            icon.SetBinding(System.Windows.Controls.Image.SourceProperty, new Binding("Icon"));
            icon.SetValue(WidthProperty, 16.0);
            icon.SetValue(HeightProperty, 16.0);
            icon.SetValue(MarginProperty, new Thickness(0, 0, 4, 0));
            panel.AppendChild(icon);
            var name = new FrameworkElementFactory(typeof(TextBlock));
            name.SetBinding(TextBlock.TextProperty, new Binding("DisplayName"));
            panel.AppendChild(name);
            Tree.ItemTemplate = new HierarchicalDataTemplate { ItemsSource = new Binding("Children"), VisualTree = panel };
            Content = Tree;
        }

        public MultipleSelectionTreeView Tree { get; } = new MultipleSelectionTreeView();

        public ObservableCollection<IHierarchicalData> SelectedItems => Tree.SelectedItems;

        /// <summary>The object shown: its children are the tree's first level.</summary>
        public object Source
        {
            get { return _source; }
            set
            {
                _source = value;
                Tree.ItemsSource = (value as IHierarchicalData)?.Children as IEnumerable ?? value as IEnumerable;
            }
        }
    }
}
