using System.Collections;
using System.Collections.ObjectModel;
using System.Windows.Controls;
using IPSxCore;

namespace RenvaVel
{
    /// <summary>
    /// The designer's project tree (009 places it, 014 DesignerHelper holds it): a multiple
    /// selection tree over the children of Source.
    /// </summary>
    public class TreeView : UserControl
    {
        private object _source;

        public TreeView()
        {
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
