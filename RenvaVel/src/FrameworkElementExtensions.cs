using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace RenvaVel
{
    /// <summary>
    /// Utilities to have a nice mouse wheel control...
    /// </summary>
    public static class FrameworkElementExtensions
    {
        /// <summary>
        /// Substitutes (put in front of) the container ScrollViewer from being scrolled
        /// </summary>
        /// <param name="scroll"></param>
        public static void PropagateMouseWheel(this FrameworkElement scroll)
        {
            scroll.PreviewMouseWheel += scroll_MouseWheel;
        }

        public static void StopPropagateMouseWheel(this FrameworkElement scroll)
        {
            scroll.PreviewMouseWheel -= scroll_MouseWheel;
        }

        private static void scroll_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            DependencyObject current = sender as FrameworkElement;
            while (current != null)
            {
                // Walks the logical tree, so only ScrollViewers that are logical parents are
                // found.
                current = LogicalTreeHelper.GetParent(current);

                if (current is ScrollViewer)
                {
                    // One line per wheel event, whatever the size of Delta; only the nearest
                    // ScrollViewer scrolls.
                    if (e.Delta > 0)
                        (current as ScrollViewer).LineUp();
                    else
                        (current as ScrollViewer).LineDown();
                    // The event is left unhandled, so the element itself still gets the wheel
                    // input.
                    break;
                }
            }
        }
    }
}
