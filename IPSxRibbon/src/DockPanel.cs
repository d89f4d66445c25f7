using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Forms;

namespace Next.DockPanel
{
    /// <summary>The stored pane states: 0 floating, 1 docked (shown in its column), 2 hidden, 3 collapsed to a strip.</summary>
    public enum DockPanelState
    {
        Floating = 0,
        Animated = 1,
        Hidden = 2,
        Collapsed = 3
    }

    /// <summary>
    /// A side pane of the main window: docked in a column of the main grid (resized by a
    /// splitter), or detached into its own window (Window), or hidden.
    /// </summary>
    public class DockPanel : ContentControl
    {
        private Window _owner;
        private FrameworkElement _content;
        private string _title;

        public ColumnDefinition Column { get; set; }
        public GridSplitter Splitter { get; set; }
        public DockPanelState State { get; private set; } = DockPanelState.Animated;
        public double PreferedWidth { get; set; } = 200;
        public bool IsLeft { get; private set; }

        /// <summary>The floating window; null while docked.</summary>
        public Window Window { get; private set; }

        public event Action<object> ResizeEvent;

        public string Title
        {
            get => _title;
            set
            {
                _title = value;
                if (Window != null)
                    Window.Title = value;
            }
        }

        public void Initialize(Window owner, FrameworkElement content, bool isLeft)
        {
            _owner = owner;
            _content = content;
            IsLeft = isLeft;
            Content = content;
        }

        /// <summary>Width of the docked column; at least minWidth (0 collapses it).</summary>
        public void SetWidth(double width, double minWidth = 0)
        {
            if (Column == null)
                return;
            Column.Width = new GridLength(Math.Max(width, minWidth));
            ResizeEvent?.Invoke(this);
        }

        /// <summary>Moves the content into its own window.</summary>
        public void Detach()
        {
            if (Window != null)
                return;
            Content = null;
            Window = new Window { Owner = _owner, Title = _title, Content = _content, ShowInTaskbar = false, WindowStyle = WindowStyle.ToolWindow };
            Window.Closing += (s, e) => Dock();
            State = DockPanelState.Floating;
            SetWidth(0);
            Window.Show();
        }

        private void Dock()
        {
            if (Window == null)
                return;
            var window = Window;
            Window = null;
            window.Content = null;
            Content = _content;
            State = DockPanelState.Animated;
            SetWidth(PreferedWidth, 100);
        }

        public void Show()
        {
            if (Window != null)
            {
                Window.Show();
                return;
            }
            Visibility = Visibility.Visible;
            if (State == DockPanelState.Hidden)
                State = DockPanelState.Animated;
            SetWidth(PreferedWidth, 100);
        }

        public void Hide()
        {
            if (Window != null)
                Window.Hide();
            State = DockPanelState.Hidden;
            SetWidth(0);
        }
    }
}

namespace Next
{
    /// <summary>Screen bounds of the stored pane and window positions.</summary>
    public static class DockHelper
    {
        /// <summary>True when the rectangle lies on no screen's working area.</summary>
        public static bool IsOutOfBounds(double left, double top, double width, double height)
        {
            var rect = new System.Drawing.Rectangle((int)left, (int)top, Math.Max(1, (int)width), Math.Max(1, (int)height));
            return !Screen.AllScreens.Any(s => s.WorkingArea.IntersectsWith(rect));
        }

        /// <summary>The working area of the screen holding the point; false if none does.</summary>
        public static bool GetBounds(double x, double y, ref Int32Rect bounds)
        {
            var screen = Screen.AllScreens.FirstOrDefault(s => s.Bounds.Contains((int)x, (int)y));
            if (screen == null)
                return false;
            var area = screen.WorkingArea;
            bounds = new Int32Rect(area.X, area.Y, area.Width, area.Height);
            return true;
        }
    }
}
