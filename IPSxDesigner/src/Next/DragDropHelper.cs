using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Next
{
    /// <summary>
    /// State of the one drag in progress and the adorner that follows the pointer.
    /// </summary>
    public static class DragDropHelper
    {
        private static DragDropAdorner _adorner;

        /// <summary>Set when a drag was cancelled; no new drag starts until the button is released.</summary>
        public static bool CancelDrag { get; set; }

        public static bool IsDragging => _adorner != null;

        /// <summary>The element whose adorner layer shows the adorner (the main window's), else the adorned element's.</summary>
        public static UIElement Layer { get; set; }

        /// <summary>Where the pointer was pressed.</summary>
        public static Point Position { get; set; }

        public static void ShowAdorner(DragDropAdorner adorner)
        {
            HideAdorner();
            var layer = AdornerLayer.GetAdornerLayer(Layer ?? adorner.AdornedElement) ?? AdornerLayer.GetAdornerLayer(adorner.AdornedElement);
            if (layer == null) return;
            layer.Add(adorner);
            _adorner = adorner;
        }

        public static void HideAdorner()
        {
            if (_adorner == null) return;
            (VisualTreeHelper.GetParent(_adorner) as AdornerLayer)?.Remove(_adorner);
            _adorner = null;
        }

        public static void MoveAdorner(DragEventArgs e)
        {
            if (_adorner == null) return;
            _adorner.Offset = e.GetPosition(_adorner.AdornedElement);
        }
    }

    /// <summary>
    /// Draws the element's AdornerBitmap (the dragged items' picture) at the pointer.
    /// </summary>
    public class DragDropAdorner : Adorner
    {
        private Point _offset;

        public DragDropAdorner(UIElement adornedElement) : base(adornedElement)
        {
            IsHitTestVisible = false;
        }

        public Point Offset
        {
            get { return _offset; }
            set { _offset = value; InvalidateVisual(); }
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            var bitmap = (AdornedElement as IPSxDesigner.TreeView)?.AdornerBitmap;
            if (bitmap == null) return;
            drawingContext.PushOpacity(0.7);
            drawingContext.DrawImage(bitmap, new Rect(_offset.X + 8, _offset.Y + 8, bitmap.PixelWidth, bitmap.PixelHeight));
            drawingContext.Pop();
        }
    }
}
