using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using IPSxCore;

namespace RenvaVel
{
    /// <summary>
    /// The clipboard of the project tree. ClippedItem is the item the clipboard acts on (the
    /// selection): Copy and Cut put it in the clipped list (emptied first unless told not to),
    /// Paste puts copies of the clipped items under ClippedItem (or beside it when it takes no
    /// such children); after a cut the originals are then removed through SelectItemCallBack.
    /// </summary>
    public class SimpleClipBoard
    {
        private readonly List<IHierarchicalData> _clipped = new List<IHierarchicalData>();
        private bool _isCut;

        public static SimpleClipBoard Instance { get; } = new SimpleClipBoard();

        /// <summary>Removes an item from its parent at the index it had (the host's removal, with undo).</summary>
        public static Action<IHierarchicalData, int> SelectItemCallBack { get; set; }

        /// <summary>The window whose commands the clipboard serves.</summary>
        public UIElement Host { get; set; }

        public object ClippedItem { get; set; }

        public void ClearClippedList()
        {
            _clipped.Clear();
            _isCut = false;
        }

        public void Copy(object sender, RoutedEventArgs e, bool clear = true)
        {
            Clip(clear, false);
        }

        public void Cut(object sender, RoutedEventArgs e)
        {
            Clip(true, true);
        }

        /// <summary>Cuts, adding to the items clipped before.</summary>
        public void CutWithoutClear(object sender, RoutedEventArgs e)
        {
            Clip(false, true);
        }

        private void Clip(bool clear, bool isCut)
        {
            if (clear)
                _clipped.Clear();
            _isCut = isCut;
            var item = ClippedItem as IHierarchicalData;
            if (item != null && !_clipped.Contains(item))
                _clipped.Add(item);
        }

        public void CanCopy(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = ClippedItem is IHierarchicalData;
        }

        public void CanCut(object sender, CanExecuteRoutedEventArgs e)
        {
            var item = ClippedItem as IHierarchicalData;
            e.CanExecute = item != null && item.IsRemovable && item.Parent != null;
        }

        public void CanPaste(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = _clipped.Count > 0 && GetTarget(ClippedItem as IHierarchicalData, _clipped[0]) != null;
        }

        public void Paste(object sender, ExecutedRoutedEventArgs e)
        {
            var target = ClippedItem as IHierarchicalData;
            foreach (var item in _clipped.ToList())
            {
                var children = GetTarget(target, item);
                if (children == null)
                    continue;
                var copy = (IHierarchicalData)item.Clone();
                children.Add(copy);
                if (_isCut && item.Parent?.Children != null)
                {
                    var index = item.Parent.Children.IndexOf(item);
                    if (SelectItemCallBack != null)
                        SelectItemCallBack(item, index);
                    else
                        item.Parent.Children.Remove(item);
                }
            }
            if (_isCut)
                ClearClippedList();
        }

        /// <summary>The list item goes into: the target's children when they hold its kind, else the target's siblings.</summary>
        private static System.Collections.IList GetTarget(IHierarchicalData target, IHierarchicalData item)
        {
            if (target == null || item == null)
                return null;
            if (Holds(target.Children, item))
                return target.Children;
            if (Holds(target.Parent?.Children, item))
                return target.Parent.Children;
            return null;
        }

        /// <summary>Whether the list takes the item: its element type (from the collection's generic base) fits; a list of mere objects (a node's own parts) takes none.</summary>
        private static bool Holds(System.Collections.IList children, IHierarchicalData item)
        {
            if (children == null)
                return false;
            for (var type = children.GetType(); type != null; type = type.BaseType)
            {
                if (type.IsGenericType)
                    return type.GetGenericArguments()[0] != typeof(object) && type.GetGenericArguments()[0].IsInstanceOfType(item);
            }
            return false;
        }
    }
}
