using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using IPSxCore;

namespace Next
{
    /// <summary>
    /// An item of the tree with the view that raised an event about it.
    /// </summary>
    public class ItemEventArgs : EventArgs
    {
        public ItemEventArgs(Item item) { Item = item; }
        public Item Item { get; }
    }

    /// <summary>
    /// Items whose selection was changed by a click in a view, and the click count of that click.
    /// </summary>
    public class SelectionChangedEvent : EventArgs
    {
        public SelectionChangedEvent(IEnumerable<Item> items, int clickCount)
        {
            Items = new List<Item>(items);
            ClickCount = clickCount;
        }
        public List<Item> Items { get; }
        public int ClickCount { get; }
    }

    /// <summary>
    /// The events the views of the document tree share: layout updates, pop-ups over a row and
    /// selection changes. While Locked, views do not re-lay themselves out.
    /// </summary>
    public static class ItemHelper
    {
        public static event EventHandler<ItemEventArgs> UpdateLayout;
        public static event EventHandler<ItemEventArgs> ShowPopup;
        public static event EventHandler<ItemEventArgs> HidePopup;
        public static event EventHandler<SelectionChangedEvent> SelectionChanged;

        public static bool Locked { get; set; }

        /// <summary>The image type the views show (front, rear, ...).</summary>
        public static ImageType ImageType { get; set; }

        public static void Attach(Item item, PropertyChangedEventHandler handler)
        {
            if (item == null) return;
            item.PropertyChanged += handler;
            if (item.Node != null) item.Node.PropertyChanged += handler;
        }

        public static void Detach(Item item, PropertyChangedEventHandler handler)
        {
            if (item == null) return;
            item.PropertyChanged -= handler;
            if (item.Node != null) item.Node.PropertyChanged -= handler;
        }

        public static void OnUpdateLayout(object sender, Item item) => UpdateLayout?.Invoke(sender, new ItemEventArgs(item));

        public static void OnShowPopup(object sender, Item item) => ShowPopup?.Invoke(sender, new ItemEventArgs(item));

        public static void OnHidePopup(object sender, Item item) => HidePopup?.Invoke(sender, new ItemEventArgs(item));

        /// <summary>Selects the item (unselects it with select false) and tells every view, as a click with the given count.</summary>
        public static void SelectItem(object sender, Item item, int clickCount, bool select = true)
        {
            if (item == null) return;
            item.IsSelected = select;
            SelectionChanged?.Invoke(sender, new SelectionChangedEvent(new[] { item }, clickCount));
        }

        /// <summary>
        /// An item can be dropped on an item of its own type (it goes before it) or on the item
        /// that may hold it; never on itself or its own descendants.
        /// </summary>
        public static bool CanDrop(this Item item, Item target)
        {
            if (item == null || target == null || item == target) return false;
            for (var node = target.Node; node != null; node = node.Parent)
                if (node == item.Node) return false;
            return item.Type == target.Type || item.Type > target.Type;
        }

        /// <summary>The picture dragged along with the pointer: the item's name on a bar.</summary>
        public static BitmapSource CreateAdorner(this Item item)
        {
            var text = new FormattedText(item?.Name ?? string.Empty, System.Globalization.CultureInfo.CurrentUICulture,
                FlowDirection.LeftToRight, new Typeface("Segoe UI"), 12, Brushes.Black, 1.0);
            var width = (int)Math.Ceiling(text.Width) + 8;
            var visual = new DrawingVisual();
            using (var dc = visual.RenderOpen())
            {
                dc.DrawRectangle(Brushes.White, new Pen(Brushes.Gray, 1), new Rect(0, 0, width, 20));
                dc.DrawText(text, new Point(4, 2));
            }
            var bitmap = new RenderTargetBitmap(width, 20, 96, 96, PixelFormats.Pbgra32);
            bitmap.Render(visual);
            return bitmap;
        }

        /// <summary>The nearest visual ancestor (or the element itself) of type T.</summary>
        public static T GetParent<T>(this object source) where T : DependencyObject
        {
            var element = source as DependencyObject;
            while (element != null && !(element is T))
                element = element is Visual ? VisualTreeHelper.GetParent(element) : LogicalTreeHelper.GetParent(element);
            return element as T;
        }
    }
}
