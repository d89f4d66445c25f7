using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using IPSxCore;

namespace RenvaVel
{
    /// <summary>
    /// The editing frame the zone viewer puts over the selected zone: it places itself on the
    /// zone's rectangle, moves the zone when dragged inside and resizes it from the bottom-right
    /// grip, and shows the value read in the zone above the frame (or below it, see
    /// MoveCtrlValueBellow). Dragging the value label drags the zone out, e.g. onto a field.
    /// </summary>
    public class ZoneControl : Canvas
    {
        private const double ValueHeight = 18.0;

        private readonly Border _frame;
        private readonly Thumb _move;
        private readonly Thumb _resize;
        private readonly TextBlock _value;
        private Zone _zone;
        private bool _isValueBelow;

        public ZoneControl(Zone zone)
        {
            _frame = new Border { BorderBrush = Brushes.DodgerBlue, BorderThickness = new Thickness(2), Background = new SolidColorBrush(Color.FromArgb(0x30, 0x1E, 0x90, 0xFF)) };
            _move = new Thumb { Opacity = 0, Cursor = Cursors.SizeAll };
            _resize = new Thumb { Width = 8, Height = 8, Cursor = Cursors.SizeNWSE, Background = Brushes.DodgerBlue };
            _value = new TextBlock { Background = Brushes.LightYellow, Padding = new Thickness(2, 0, 2, 0), Height = ValueHeight, Cursor = Cursors.Hand };

            _move.DragStarted += (s, e) => BeginChange();
            _move.DragDelta += (s, e) => Change(e.HorizontalChange, e.VerticalChange, 0, 0);
            _move.DragCompleted += (s, e) => EndChange();
            _resize.DragStarted += (s, e) => BeginChange();
            _resize.DragDelta += (s, e) => Change(0, 0, e.HorizontalChange, e.VerticalChange);
            _resize.DragCompleted += (s, e) => EndChange();
            _value.MouseMove += OnValueMouseMove;

            Children.Add(_frame);
            Children.Add(_move);
            Children.Add(_resize);
            Children.Add(_value);

            IsVisibleChanged += (s, e) => Place();
            Zone = zone;
        }

        public Zone Zone
        {
            get { return _zone; }
            set
            {
                if (_zone != null)
                    _zone.PropertyChanged -= OnZoneChanged;
                _zone = value;
                if (_zone != null)
                    _zone.PropertyChanged += OnZoneChanged;
                _isValueBelow = false;
                Place();
            }
        }

        /// <summary>Puts the value label under the frame instead of over it.</summary>
        public void MoveCtrlValueBellow()
        {
            _isValueBelow = true;
            Place();
        }

        /// <summary>Page units per unit of the zone rectangle, as the zone viewer draws it (200 dpi when unknown).</summary>
        private static double GetScale()
        {
            var dpi = PageReader.Instance.Resolution;
            if (dpi < 1)
                dpi = 200;
            return dpi / 100.0;
        }

        private void OnZoneChanged(object sender, PropertyChangedEventArgs e)
        {
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.BeginInvoke(new Action(Place));
                return;
            }
            Place();
        }

        private void Place()
        {
            if (_zone == null)
                return;
            var scale = GetScale();
            var rect = _zone.BoundingRect;
            var width = Math.Max(0, (rect.Right - rect.Left) * scale);
            var height = Math.Max(0, (rect.Bottom - rect.Top) * scale);

            SetLeft(this, rect.Left * scale);
            SetTop(this, rect.Top * scale);
            Width = width;
            Height = height;

            _frame.Width = width;
            _frame.Height = height;
            _move.Width = width;
            _move.Height = height;
            SetLeft(_resize, width - _resize.Width / 2);
            SetTop(_resize, height - _resize.Height / 2);

            _value.Text = _zone.HasValue ? _zone.Value : string.Empty;
            _value.Visibility = string.IsNullOrEmpty(_value.Text) ? Visibility.Collapsed : Visibility.Visible;
            SetLeft(_value, 0);
            SetTop(_value, _isValueBelow ? height : -ValueHeight);
        }

        private void BeginChange()
        {
            if (_zone != null)
                _zone.IsEditing = true;
        }

        /// <summary>Moves the zone by (dx, dy) and grows it by (dw, dh), given in page units.</summary>
        private void Change(double dx, double dy, double dw, double dh)
        {
            if (_zone == null)
                return;
            var scale = GetScale();
            var rect = _zone.BoundingRect;
            int left = rect.Left + (int)Math.Round(dx / scale);
            int top = rect.Top + (int)Math.Round(dy / scale);
            int right = Math.Max(left + 1, rect.Right + (int)Math.Round((dx + dw) / scale));
            int bottom = Math.Max(top + 1, rect.Bottom + (int)Math.Round((dy + dh) / scale));
            _zone.BoundingRect = new IpsRect(top, left, bottom, right);
        }

        private void EndChange()
        {
            if (_zone == null)
                return;
            _zone.IsEditing = false;
            // The zone is read again at its new place.
            PageReader.Instance.UpdateAsync(_zone, Dispatcher, true);
        }

        private void OnValueMouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed && _zone != null && !DragHelper.IsDragging)
                SimpleDragHelper.DoDragDrop(_value, _zone);
        }
    }
}
