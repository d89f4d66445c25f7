using System.Windows;
using System.Windows.Media;

namespace RenvaVel
{
    public static class Helper
    {
        /// <summary>Shows the elements when visible is true, collapses them otherwise.</summary>
        public static void SetVisibility(bool visible, params UIElement[] elements)
        {
            var visibility = GetVisibility(visible);
            foreach (var element in elements)
            {
                if (element != null)
                    element.Visibility = visibility;
            }
        }

        /// <summary>Visible for true; for false the hidden state given (collapsed by default).</summary>
        public static Visibility GetVisibility(bool visible, Visibility hidden = Visibility.Collapsed)
        {
            return visible ? Visibility.Visible : hidden;
        }

        /// <summary>The window holding the element, else the application's main window.</summary>
        public static Window GetOwner(DependencyObject element)
        {
            var window = element == null ? null : Window.GetWindow(element);
            return window ?? Application.Current?.MainWindow;
        }

        /// <summary>The nearest parent of type T in the visual tree (the logical tree where the visual one ends).</summary>
        public static T FindAncestor<T>(object element) where T : DependencyObject
        {
            var current = element as DependencyObject;
            while (current != null)
            {
                current = (current is Visual || current is System.Windows.Media.Media3D.Visual3D)
                    ? VisualTreeHelper.GetParent(current) ?? LogicalTreeHelper.GetParent(current)
                    : LogicalTreeHelper.GetParent(current);
                if (current is T)
                    return (T)current;
            }
            return null;
        }
    }
}
