/*
 * Keeps a node's children in step with their parent. On each change it sets the parent link,
 * records a composition entry and renumbers the children whose positions shifted. Entries use the
 * silent activity ids while scanning or when the parent is stealth. The parent is held weakly;
 * once it has been collected, children are given a null parent and no parent is notified. With
 * IsDelayed set, all of this bookkeeping is skipped and only the plain change event is raised.
 */
using NLog;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;

namespace IPSxCore
{
    public class NodeObservableCollection : ObservableCollectionEx2<Node>
    {
        private readonly static Logger Logger = LogManager.GetCurrentClassLogger();

        private readonly WeakReference _parent;

        public NodeObservableCollection(Node parent)
        {
            _parent = new WeakReference(parent);
        }

        public NodeObservableCollection(Node parent, IEnumerable<Node> collection) : base(collection)
        {
            _parent = new WeakReference(parent);
            if (!collection.Any())
                return;
            // The loop runs over a copy, so detaching a node from an old parent that owns the
            // source sequence cannot disturb it. Each node is logged as AddNode, never as the
            // silent variant.
            foreach (var node in collection.ToArray())
            {
                node.ClearSeparatorFlag();
                var from = node.RealParent;
                from?.Detatch(node);
                node.SetParent(parent);
                Reporting.LogData(new CompositionData(ActivityId.AddNode, parent, node));
            }
        }

        public bool IsDelayed { get; set; }

        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            var parent = _parent.Target as Node;
            if (IsDelayed)
                base.OnCollectionChanged(e);
            else
            {
                // Count is read once under the lock and bounds each renumbering loop. Reset and
                // any other action get no parent, log or index updates.
                lock (this)
                {
                    var count = Count;
                    switch (e.Action)
                    {
                        case NotifyCollectionChangedAction.Replace:
                            foreach (Node node in e.NewItems)
                            {
                                node.SetParent(parent);
                                // A replacing node is passed -1 rather than its position.
                                node.OnIndexChanged(-1);
                                Reporting.LogData(new CompositionData(
                                    (GlobalContext.Instance.IsScanning || parent != null && parent.Stealth)
                                      ? ActivityId.ReplaceSilently : ActivityId.ReplaceNode, parent, node));
                            }
                            break;
                        case NotifyCollectionChangedAction.Add:
                            foreach (Node node in e.NewItems)
                            {
                                node.SetParent(parent);
                                Reporting.LogData(new CompositionData(
                                    (GlobalContext.Instance.IsScanning || parent != null && parent.Stealth)
                                      ? ActivityId.AddSilently : ActivityId.AddNode, parent, node));
                            }
                            // Every node from the insert point to the end is renumbered. For
                            // example, inserting at 2 into four nodes gives a count of 5, and
                            // indexes 2, 3 and 4 are renumbered.
                            for (var index = e.NewStartingIndex; index < count; index++)
                            {
                                this[index].OnIndexChanged(index);
                            }
                            break;
                        case NotifyCollectionChangedAction.Remove:
                            foreach (Node node in e.OldItems)
                            {
                                Reporting.LogData(new CompositionData(
                                    (GlobalContext.Instance.IsScanning || parent != null && parent.Stealth)
                                      ? ActivityId.RemoveSilently : ActivityId.RemoveNode, parent, node));
                            }
                            // The nodes after the removal point have shifted down. For example,
                            // removing index 1 from four nodes leaves three, and indexes 1 and 2
                            // are renumbered.
                            for (var index = e.OldStartingIndex; index < count; index++)
                            {
                                this[index].OnIndexChanged(index);
                            }
                            break;
                        case NotifyCollectionChangedAction.Move:
                            foreach (Node node in e.OldItems)
                            {
                                Reporting.LogData(new CompositionData(
                                    (GlobalContext.Instance.IsScanning || parent != null && parent.Stealth)
                                      ? ActivityId.ChangeIndexSilently : ActivityId.ChangeIndex, parent, node));
                            }
                            foreach (Node node in e.NewItems)
                            {
                                Reporting.LogData(new CompositionData(
                                    (GlobalContext.Instance.IsScanning || parent != null && parent.Stealth)
                                      ? ActivityId.ChangeIndexSilently : ActivityId.ChangeIndex, parent, node));
                            }
                            // Renumbering starts at the lower of the two positions; for example, a
                            // move from 4 to 1 renumbers from 1 to the end.
                            for (var index = Math.Min(e.OldStartingIndex, e.NewStartingIndex); index < count; index++)
                            {
                                this[index].OnIndexChanged(index);
                            }
                            break;
                    }
                }
                // Handlers run after the lock is released. The parent hears of the change only
                // when it is still alive and not stealth.
                base.OnCollectionChanged(e);
                if (parent != null && parent.Stealth)
                {
                    return;
                }
                if (parent == null)
                    return;
                parent.OnChildrenChanged();
            }
        }

        public void SetNode(int index, Node node)
        {
            // Goes through SetItem, so when the base raises a replace change it takes the Replace
            // path above, which reparents and logs the new node.
            SetItem(index, node);
        }
    }
}
