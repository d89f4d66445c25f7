using System;
using System.Collections;
using System.Linq;
using IPSxCore;

namespace SydaDor
{
    /// <summary>Called for each item an Update removes from a collection.</summary>
    public delegate void OnDelete(IHierarchicalData data);

    /// <summary>Hierarchy helpers the repository classes use on the core's hierarchical data.</summary>
    public static class HierarchyExtensions
    {
        /// <summary>
        /// Brings mine in line with other by id: items gone from other are passed to onDelete and
        /// detached, common ones take the other's state (Update), new ones join mine.
        /// </summary>
        public static void Update<T>(this HierarchicalDataCollection<T> mine, HierarchicalDataCollection<T> other, OnDelete onDelete) where T : HierarchicalData
        {
            if (other == null)
                return;
            var current = mine.ToArray();
            var incoming = other.ToArray();
            foreach (var item in current.Where(c => incoming.All(i => i.Id != c.Id)))
            {
                onDelete?.Invoke(item);
                item.Parent = null;
            }
            foreach (var item in incoming)
            {
                var existing = current.FirstOrDefault(c => c.Id == item.Id);
                if (existing != null)
                    existing.Update(item);
                else
                    item.Parent = mine;
            }
        }

        /// <summary>Sets every child's Parent to the node holding it, from root down (after deserialization).</summary>
        public static void UpdateHierarchy(this IHierarchicalData data, IHierarchicalData root)
        {
            var children = data.Children;
            if (children == null)
                return;
            foreach (var child in children.OfType<IHierarchicalData>().ToArray())
            {
                if (child.Parent != data && child != root)
                    child.Parent = data;
                child.UpdateHierarchy(root);
            }
        }
    }
}
