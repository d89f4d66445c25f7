using System;
using System.Windows;
using System.Windows.Media;

namespace RenvaVel
{
    /// <summary>What is dragged (the object and the element showing it) and where it is dropped.</summary>
    public class SimpleDropInfo
    {
        public object CurrentObject { get; set; }

        public FrameworkElement CurrentObjectUI { get; set; }

        /// <summary>The drop point, relative to the element taking the drop.</summary>
        public Point DropPosition { get; set; }
    }

    /// <summary>
    /// Makes elements take drops of objects dragged with SimpleDragHelper. An element with
    /// IsDroppable accepts a drag while its CanDropCallback says yes (always when it has none) and
    /// hands the drop to its DropCallback (callbacks answer true when they accept). Setting a
    /// callback makes the element droppable.
    /// </summary>
    public static class SimpleDropHelper
    {
        public static readonly DependencyProperty IsDroppableProperty = DependencyProperty.RegisterAttached("IsDroppable", typeof(bool), typeof(SimpleDropHelper),
            new PropertyMetadata(false, OnIsDroppableChanged));

        public static readonly DependencyProperty DropCallbackProperty = DependencyProperty.RegisterAttached("DropCallback", typeof(Func<SimpleDropInfo, bool>), typeof(SimpleDropHelper),
            new PropertyMetadata(null, (o, e) => SetIsDroppable(o as UIElement, true)));

        public static readonly DependencyProperty CanDropCallbackProperty = DependencyProperty.RegisterAttached("CanDropCallback", typeof(Func<SimpleDropInfo, bool>), typeof(SimpleDropHelper),
            new PropertyMetadata(null, (o, e) => SetIsDroppable(o as UIElement, true)));

        public static bool GetIsDroppable(UIElement element)
        {
            return (bool)element.GetValue(IsDroppableProperty);
        }

        public static void SetIsDroppable(UIElement element, bool value)
        {
            element?.SetValue(IsDroppableProperty, value);
        }

        public static void SetDropCallback(UIElement element, Func<SimpleDropInfo, bool> callback)
        {
            element.SetValue(DropCallbackProperty, callback);
        }

        public static void SetCanDropCallback(UIElement element, Func<SimpleDropInfo, bool> callback)
        {
            element.SetValue(CanDropCallbackProperty, callback);
        }

        private static void OnIsDroppableChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            var element = o as UIElement;
            if (element == null)
                return;
            element.DragOver -= OnDragOver;
            element.Drop -= OnDrop;
            element.AllowDrop = (bool)e.NewValue;
            if ((bool)e.NewValue)
            {
                element.DragOver += OnDragOver;
                element.Drop += OnDrop;
            }
        }

        private static SimpleDropInfo GetInfo(DragEventArgs e, UIElement element)
        {
            var info = e.Data.GetData(typeof(SimpleDropInfo)) as SimpleDropInfo;
            if (info != null)
                info.DropPosition = e.GetPosition(element);
            return info;
        }

        private static void OnDragOver(object sender, DragEventArgs e)
        {
            var element = (UIElement)sender;
            var info = GetInfo(e, element);
            var canDrop = element.GetValue(CanDropCallbackProperty) as Func<SimpleDropInfo, bool>;
            var accepted = info != null && element.GetValue(DropCallbackProperty) != null && (canDrop == null || canDrop(info));
            e.Effects = accepted ? DragDropEffects.Move : DragDropEffects.None;
            e.Handled = true;
        }

        private static void OnDrop(object sender, DragEventArgs e)
        {
            var element = (UIElement)sender;
            var info = GetInfo(e, element);
            var drop = element.GetValue(DropCallbackProperty) as Func<SimpleDropInfo, bool>;
            var canDrop = element.GetValue(CanDropCallbackProperty) as Func<SimpleDropInfo, bool>;
            if (info == null || drop == null || (canDrop != null && !canDrop(info)))
                return;
            e.Effects = drop(info) ? DragDropEffects.Move : DragDropEffects.None;
            e.Handled = true;
        }
    }

    /// <summary>The drag side: starts dragging an object and finds where it may land.</summary>
    public static class SimpleDragHelper
    {
        /// <summary>Drags item, shown by source, until it is dropped or the drag is given up.</summary>
        public static DragDropEffects DoDragDrop(FrameworkElement source, object item)
        {
            var info = new SimpleDropInfo { CurrentObject = item, CurrentObjectUI = source };
            DragHelper.IsDragging = true;
            try
            {
                return DragDrop.DoDragDrop(source, new DataObject(typeof(SimpleDropInfo), info), DragDropEffects.Move);
            }
            finally
            {
                DragHelper.IsDragging = false;
            }
        }

        /// <summary>
        /// The element itself or its nearest parent that takes drops (below stop, when given);
        /// the element itself when there is none.
        /// </summary>
        public static UIElement GetDropTargetContainer(DependencyObject element, DependencyObject stop)
        {
            var current = element;
            while (current != null && current != stop)
            {
                var candidate = current as UIElement;
                if (candidate != null && SimpleDropHelper.GetIsDroppable(candidate))
                    return candidate;
                current = current is Visual ? VisualTreeHelper.GetParent(current) : LogicalTreeHelper.GetParent(current);
            }
            return element as UIElement;
        }
    }

    public static class DragHelper
    {
        /// <summary>True while an object is being dragged with SimpleDragHelper.</summary>
        public static bool IsDragging { get; internal set; }
    }
}
