using System;
using System.Collections.Generic;
using System.Linq;

namespace IPSxCore
{
    /// <summary>
    /// Nodes selected in the tree, in the order they were selected; the last one is the selected
    /// node shown in the views.
    /// </summary>
    public static class NodeSelection
    {
        /// <summary>
        /// The selected nodes (the tree adds to it directly).
        /// </summary>
        public static List<Node> Nodes { get; } = new List<Node>();

        public static Node SelectedNode => Nodes.Count > 0 ? Nodes[Nodes.Count - 1] : null;

        /// <summary>
        /// The node shown while a drag goes over the tree.
        /// </summary>
        public static Node Preview { get; set; }

        public static event EventHandler Changed;

        /// <summary>
        /// Selects a node; with <paramref name="clear"/> the former selection is dropped first.
        /// </summary>
        public static void Add(Node node, bool clear)
        {
            if (clear)
                Clear();
            if (node == null)
                return;
            Nodes.Remove(node);
            Nodes.Add(node);
            node.IsSelected = true;
            Changed?.Invoke(null, EventArgs.Empty);
        }

        public static void Remove(Node node)
        {
            if (node == null || !Nodes.Remove(node))
                return;
            node.IsSelected = false;
            Changed?.Invoke(null, EventArgs.Empty);
        }

        public static void Clear()
        {
            foreach (var node in Nodes)
                node.IsSelected = false;
            Nodes.Clear();
            Changed?.Invoke(null, EventArgs.Empty);
        }

        /// <summary>
        /// Drops the nodes no longer in a tree and marks the others selected again (after the
        /// tree was changed or reloaded).
        /// </summary>
        public static void Reload()
        {
            foreach (var node in Nodes.ToArray())
            {
                if (node.RealParent == null && node != Node.Master)
                {
                    node.IsSelected = false;
                    Nodes.Remove(node);
                }
                else
                    node.IsSelected = true;
            }
            Changed?.Invoke(null, EventArgs.Empty);
        }

        /// <summary>
        /// Selects the siblings of the selected nodes that are not selected, and unselects those
        /// that are.
        /// </summary>
        public static void Reverse()
        {
            var parents = Nodes.Select(n => n.RealParent).Where(p => p != null).Distinct().ToArray();
            var selected = new HashSet<Node>(Nodes);
            Clear();
            foreach (var parent in parents)
                foreach (var child in parent.Children)
                    if (!selected.Contains(child))
                        Add(child, false);
        }

        /// <summary>
        /// A copy of the selection, in selection order.
        /// </summary>
        public static List<Node> GetNodes() => new List<Node>(Nodes);

        /// <summary>
        /// A copy of the selection in the order of the tree.
        /// </summary>
        public static List<Node> GetSortedNodes()
        {
            if (Nodes.Count == 0)
                return new List<Node>();
            var order = new Dictionary<Node, int>();
            var roots = Nodes.Select(n => n.Root).Distinct();
            var index = 0;
            foreach (var root in roots)
                foreach (var node in root.Descendants())
                    order[node] = index++;
            return Nodes.OrderBy(n => order.TryGetValue(n, out var i) ? i : int.MaxValue).ToList();
        }

        public static List<Item> GetItems() => GetSortedNodes().Select(n => n.Item).Where(i => i != null).ToList();
    }

    /// <summary>
    /// Something known by a Guid.
    /// </summary>
    public interface IIdentified
    {
        Guid Id { get; }
    }

    /// <summary>
    /// Source of the values offered for a field.
    /// </summary>
    public interface IValueProvider
    {
        bool IsDirty { get; }
        System.Collections.IEnumerable Generate(string parameter);
    }

    /// <summary>
    /// Image operations applied to pages after the scan (the image processing plug-in), which
    /// can be previewed on the shown image.
    /// </summary>
    public interface IOperationStack
    {
        bool PreviewEnabled();
        void Apply(Image image, string path);
    }
}
