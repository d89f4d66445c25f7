/*
 * Shows a scaled thumbnail of a bitmap with a locator rectangle that mirrors the visible part of
 * an attached ScrollViewer, and scrolls that viewer when the user clicks or drags on the
 * thumbnail. UpdateSource and ClearSource reset the cached bitmap and call RefreshSource, which
 * builds a scaled copy, works out the display size and hands it to UpdateNavigatorOrientation;
 * PageAngle changes rerun that sizing. UpdatePosition and MoveLocator both go through
 * InvalidateScale, which maps ScrollViewer extent units onto NavigatorBis, one in each direction.
 * The mouse handlers share the _isDraggingLocator flag, set on button down and cleared on button
 * up.
 */
using RenvaVel;
using IPSxCore.Extensions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace RenvaVel
{
    public partial class ImageNavigator : UserControl
    {
        #region - Dependency properties -

        /// <summary>
        /// Binds two-way by default, so a bound source follows changes made here; each change runs
        /// OnMinimizedChanged.
        /// </summary>
        public static readonly DependencyProperty IsMinimizedProperty = DependencyProperty.Register("IsMinimized", typeof(bool), typeof(ImageNavigator), new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, (o, e) => (o as ImageNavigator).OnMinimizedChanged((bool)e.NewValue)));
        /// <summary>
        /// Has to be set before UpdatePosition or any mouse handler runs, since InvalidateScale and
        /// MoveLocator read its sizes and offsets directly.
        /// </summary>
        public static readonly DependencyProperty AttachedScrollviewerProperty = DependencyProperty.Register("AttachedScrollviewer", typeof(ScrollViewer), typeof(ImageNavigator), new FrameworkPropertyMetadata(null));
        /// <summary>
        /// Each change reruns UpdateNavigatorOrientation with the cached size; the thumbnail's
        /// rotation itself is only applied in UpdatePosition.
        /// </summary>
        public static readonly DependencyProperty PageAngleProperty = DependencyProperty.Register("PageAngle", typeof(float), typeof(ImageNavigator), new FrameworkPropertyMetadata(0f, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnPageAngleChanged));
        #endregion

        #region - Members -

        /// <summary>
        /// originalSource is the bitmap given to UpdateSource; resizedSource caches its scaled copy
        /// and is rebuilt only after it is reset to null.
        /// </summary>
        private BitmapSource originalSource, resizedSource;
        /// <summary>
        /// Display size of the thumbnail computed by RefreshSource; both stay 0 until a source has
        /// been sized.
        /// </summary>
        private double wantedHeight, wantedWidth;
        /// <summary>
        /// highestTargetSize is the length the bitmap's shorter side is resampled to, targetSize
        /// the shorter side of the displayed thumbnail; both are 132, so the thumbnail is shown at
        /// its resampled size.
        /// </summary>
        private int targetSize = 132, highestTargetSize = 132;
        #endregion

        public ImageNavigator()
        {
            InitializeComponent();
        }

        public bool IsMinimized { get { return (bool)GetValue(IsMinimizedProperty); } set { SetValue(IsMinimizedProperty, value); } }

        #region - IsMinimized properties -

        private void OnMinimizedChanged(bool value)
        {
            var v = value ? Visibility.Collapsed : Visibility.Visible;

            Navigator.Visibility = v;
            NavigatorBis.Visibility = v;
        }
        #endregion

        public ScrollViewer AttachedScrollviewer { get { return (ScrollViewer)GetValue(AttachedScrollviewerProperty); } set { SetValue(AttachedScrollviewerProperty, value); } }
        public float PageAngle { get { return (float)GetValue(PageAngleProperty); } set { SetValue(PageAngleProperty, value); } }

        #region - PageAngle properties -

        private static void OnPageAngleChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            (obj as ImageNavigator).UpdateNavigatorOrientation();
        }
        /// <summary>
        /// Sizes MiniPreview and Navigator to the cached thumbnail size, and NavigatorBis to that
        /// size or its transpose depending on the quadrant for PageAngle.
        /// </summary>
        private void UpdateNavigatorOrientation()
        {
            double w = wantedWidth, h = wantedHeight;

            RenderOptions.SetBitmapScalingMode(MiniPreview, BitmapScalingMode.HighQuality);

            MiniPreview.Width = w;
            MiniPreview.Height = h;

            Navigator.Width = w;
            Navigator.Height = h;

            // An odd quadrant value swaps the dimensions, so a 264x132 thumbnail gives
            // NavigatorBis a size of 132x264.
            if ((Quadrant.GetNearest(PageAngle) & 1) == 1)
            {
                NavigatorBis.Width = h;
                NavigatorBis.Height = w;
            }
            else
            {
                NavigatorBis.Width = w;
                NavigatorBis.Height = h;
            }
        }
        #endregion

        /// <summary>
        /// Builds the scaled bitmap only when none is cached, then derives the displayed size and
        /// refreshes orientation; with no source it only clears the preview.
        /// </summary>
        private void RefreshSource()
        {
            if (originalSource == null)
            {
                MiniPreview.Source = null; return;
            }

            double width, height;

            if (resizedSource == null)
            {
                // Keep a min size
                height = highestTargetSize;

                // Both branches lead to the same ratio, 132 divided by the shorter side: for
                // 1000x500, h = 132 and height = 264, so r1 = 264/1000 and r2 = 132/500 are both
                // 0.264, giving 264x132. Images whose shorter side is under 132 get a ratio above
                // 1.
                double h, w = originalSource.Width, t = originalSource.Height;
                if (w > t)
                {
                    h = highestTargetSize;
                    height = w / t * h;
                }
                else
                {
                    h = t / w * height;
                }

                double r1 = height / w, r2 = h / t;

                double ratio = r1 < r2 ? r1 : r2;

                // A failed transform is swallowed and leaves resizedSource null, which triggers
                // the fallback below.
                try
                {
                    resizedSource = new TransformedBitmap(originalSource, new ScaleTransform(ratio, ratio));
                }
                catch { }
                if (resizedSource == null)
                {
                    // Only 1-bit-per-pixel images get a second attempt: converted to 8-bit
                    // grayscale first, then scaled by the same ratio.
                    if (originalSource.Format.BitsPerPixel == 1)
                    {
                        try
                        {
                            FormatConvertedBitmap f = new FormatConvertedBitmap();
                            f.BeginInit();

                            f.Source = originalSource;
                            f.DestinationFormat = PixelFormats.Gray8;

                            f.EndInit();
                            resizedSource = new TransformedBitmap(f, new ScaleTransform(ratio, ratio));
                        }
                        catch { }
                    }
                }
                // If every attempt failed the method stops here, leaving MiniPreview and the
                // wanted size as they were.
                if (resizedSource == null)
                    return;
            }
            // Display size keeps the resized bitmap's aspect with its shorter side at targetSize:
            // 264x132 gives height 132 and width 264/132*132 = 264, while a square takes the else
            // branch and becomes 132x132.
            width = targetSize;
            double rw = resizedSource.Width, rh = resizedSource.Height;

            if (rw > rh)
            {
                height = targetSize;
                width = rw / rh * height;
            }
            else
            {
                height = rh / rw * width;
            }

            wantedHeight = height;
            wantedWidth = width;

            MiniPreview.Source = resizedSource;

            UpdateNavigatorOrientation();
        }

        public void ClearSource()
        {
            // With both fields null, RefreshSource clears the preview.
            resizedSource = originalSource = null;
            RefreshSource();
        }
        /// <summary>
        /// Navigator panels are hidden for a null source; a non-null source that is not a
        /// BitmapSource still becomes null and clears the preview while the panels stay visible.
        /// </summary>
        public void UpdateSource(ImageSource source)
        {
            Helper.SetVisibility(source != null, Navigator, NavigatorBis);
            resizedSource = null;
            originalSource = source as BitmapSource;
            RefreshSource();
        }

        #region - Locator events -
        /// <summary>
        /// True between a left button press on the navigator or locator and the matching release.
        /// </summary>
        public bool IsDraggingLocator { get { return _isDraggingLocator; } }
        private bool _isDraggingLocator;
        /// <summary>
        /// Computes the uniform factor that fits the ScrollViewer's whole extent inside
        /// NavigatorBis, plus the offsets that center it. For a 264x264 NavigatorBis and a
        /// 2000x1000 extent, rW = 0.132 and rH = 0.264, so scale = 0.132, xOffset = 0 and yOffset =
        /// (264 - 132) / 2 = 66.
        /// </summary>
        private void InvalidateScale(out double scale, out double xOffset, out double yOffset, uint quadrant = 0)
        {
            var dW = AttachedScrollviewer.ExtentWidth;
            var dH = AttachedScrollviewer.ExtentHeight;

            var width = NavigatorBis.ActualWidth;
            var height = NavigatorBis.ActualHeight;

            var rW = width / dW;
            var rH = height / dH;

            // Keep proportion
            scale = rW < rH ? rW : rH;

            xOffset = (width - scale * dW) / 2;
            yOffset = (height - scale * dH) / 2;
        }
        /// <summary>
        /// Rotates the thumbnail to PageAngle and places the locator over the viewport's share of
        /// the extent; with scale 0.132, yOffset 66 and a vertical offset of 500, the top lands at
        /// 66 + 66 = 132, the inverse of MoveLocator.
        /// </summary>
        public void UpdatePosition()
        {
            double locatorScale, locatorXOffset, locatorYOffset;
            uint quadrant = Quadrant.GetNearest(PageAngle);

            MiniPreviewRotate.Angle = PageAngle;
            InvalidateScale(out locatorScale, out locatorXOffset, out locatorYOffset, quadrant);

            double sWidth = AttachedScrollviewer.ViewportWidth * locatorScale;
            double sHeight = AttachedScrollviewer.ViewportHeight * locatorScale;
            double osH = AttachedScrollviewer.HorizontalOffset;
            double osV = AttachedScrollviewer.VerticalOffset;

            // Bounds passed to Clamp keep the locator at least 8 units and no larger than
            // NavigatorBis.
            Locator.Width = sWidth.Clamp(8, NavigatorBis.ActualWidth);
            Locator.Height = sHeight.Clamp(8, NavigatorBis.ActualHeight);

            Canvas.SetLeft(Locator, locatorXOffset + osH * locatorScale);
            Canvas.SetTop(Locator, locatorYOffset + osV * locatorScale);
        }

        /// <summary>
        /// Treats the point as the locator's wanted center: half the locator size is subtracted and
        /// the result floored at 0 before converting to scroll offsets.
        /// </summary>
        void MoveLocator(System.Windows.Point position)
        {
            position.X -= Locator.ActualWidth / 2;
            if (position.X < 0) position.X = 0;

            position.Y -= Locator.ActualHeight / 2;
            if (position.Y < 0) position.Y = 0;

            double scale, xOffset, yOffset;
            InvalidateScale(out scale, out xOffset, out yOffset);

            // A zero scale comes from NavigatorBis having no width or height yet and would divide
            // by zero below.
            if (scale == 0) return;

            // Canvas position, less the letterbox offset, is converted back to content units. At
            // scale 0.132 and yOffset 66, a point at 132 scrolls to 500.
            var v = (position.Y - yOffset) / scale;
            var h = (position.X - xOffset) / scale;

            // A zero extent makes scale infinite and the offsets NaN, which this check catches
            // before scrolling.
            if (v.IsNaN() || h.IsNaN()) return;

            AttachedScrollviewer.ScrollToVerticalOffset(v);
            AttachedScrollviewer.ScrollToHorizontalOffset(h);
        }

        #region - NavigatorBis -
        /// <summary>
        /// Jumps the viewport so the clicked point becomes the locator's center and starts a drag;
        /// unlike the locator handler, no mouse capture is taken here.
        /// </summary>
        private void Navigator_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            System.Windows.Point position = e.GetPosition(NavigatorBis);

            _isDraggingLocator = true;
            MoveLocator(position);

            e.Handled = true;
        }
        private void Navigator_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            _isDraggingLocator = false;
            e.Handled = true;
        }
        #endregion

        #region - Locator -
        private void Locator_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            _isDraggingLocator = true;

            // Capture keeps move and up events coming to the locator even when the pointer leaves
            // it during a drag.
            Locator.CaptureMouse();
            e.Handled = true;
        }
        private void Locator_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            _isDraggingLocator = false;

            Locator.ReleaseMouseCapture();
            e.Handled = true;
        }
        /// <summary>
        /// Acts only while a drag is active; negative coordinates are floored before MoveLocator
        /// centers the locator on the pointer.
        /// </summary>
        private void Locator_MouseMove(object sender, MouseEventArgs e)
        {
            if (!_isDraggingLocator) return;

            System.Windows.Point position = e.GetPosition(NavigatorBis);

            if (position.X < 0)
                position.X = 0;
            if (position.Y < 0)
                position.Y = 0;

            MoveLocator(position);
            e.Handled = true;
        }
        #endregion
        #endregion
    }
}
