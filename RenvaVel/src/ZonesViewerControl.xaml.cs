/*
 * Draws a collection of Zone objects as rectangles on ZoneCanvas and keeps the drawing in step
 * with the collection, with each zone's properties and with a selected current zone. Setting Zones
 * hooks CollectionChanged, every zone's PropertyChanged and the collection's default view, then
 * redraws everything. Later collection changes redraw only the affected zones, while changes to
 * Settings, Anchor or CheckMark properties send the zone back to PageReader. Redraw keeps one
 * Rectangle per zone, styles it from the shared shapeProperties table, and in subclasses swaps the
 * selected zone's rectangle for a ZoneControl adorner. Coordinates move between IDRS units and
 * canvas units by the PageReader resolution divided by 100.
 */
using IDRSNET;
using IdrsRect;
using IPSxBase;
using IPSxCore;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Collections;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Windows.Shapes;
using System.Linq;

namespace RenvaVel
{
    public partial class ZonesViewerControl : UserControl
    {
        /// <summary>
        /// WPF units per inch; GetCentiInch divides by it to turn canvas units into hundredths of
        /// an inch.
        /// </summary>
        protected const double dpiBase = 96.0;
        /// <summary>
        /// Multiplier inside GetScale; at 1.0 the scale is simply dpi / 100.
        /// </summary>
        protected const double idrsToSystem = 1.0 ;
        static double[] dashedValues = { 2.0, 2.0 };
        /// <summary>
        /// One shared dash pattern, 2 units drawn and then 2 skipped, assigned to every dashed
        /// rectangle's StrokeDashArray.
        /// </summary>
        protected static DoubleCollection dashed = new DoubleCollection(dashedValues);
        private Color textColor;

        #region Shape colors
        /// <summary>
        /// Indices into shapeProperties, one per kind of shape; Count sizes the array.
        /// </summary>
        protected static class Prop
        {
            public const int Text = 0, Graphic = 1, Table = 2, BarCode = 3, HandPrinted = 4, Patch = 5, FingerPrint = 6;
            public const int AnchorShape = 7, CheckMark = 8, CheckMarkGroup = 9, AnchorText = 10;
            /// <summary>
            /// Detect and Analyzing both equal 11, so they name the same slot.
            /// </summary>
            public const int Detect = 11, Analyzing = 11, HighlightText = 12, SearchText = 13, SelectArea = 14;
            public const int Rotated = 15, Actual=16, Temporary = 17;
            public const int Count = 18;
        }

        /// <summary>
        /// Filled when the control loads, or earlier by the first UpdateRectangle if a redraw
        /// comes first.
        /// </summary>
        internal readonly ShapeProperties[] shapeProperties = new ShapeProperties[Prop.Count];

        /// <summary>
        /// Builds the fill, hatch and outline brushes for one slot from the zone type, each with
        /// its own ColorModifier.
        /// </summary>
        private void CreateProperty(int prop, byte zoneType)
        {
            shapeProperties[prop] = new ShapeProperties() { FillBrush = zoneType.GetBrush(ColorModifier.None),
                HatchBrush = zoneType.GetBrush(ColorModifier.Hatch), OutlineBrush = zoneType.GetBrush(ColorModifier.Outline)};
        }

        /// <summary>
        /// Several slots point at the same object: Table, HandPrinted, FingerPrint and Analyzing
        /// share the Text entry and Patch shares BarCode, so changing a property on one changes the
        /// others.
        /// </summary>
        private void SetDefaultDrawingAttributes()
        {
            CreateProperty(Prop.Text, ZoneType.Text);
            CreateProperty(Prop.Graphic, ZoneType.Graphic);
            shapeProperties[Prop.Table] = shapeProperties[Prop.Text];
            CreateProperty(Prop.BarCode, ZoneType.BarCode);
            shapeProperties[Prop.HandPrinted]  = shapeProperties[Prop.Text];
            shapeProperties[Prop.FingerPrint] = shapeProperties[Prop.Text];
            CreateProperty(Prop.AnchorShape, ZoneType.AnchorShape);
            CreateProperty(Prop.AnchorText, ZoneType.AnchorText);
            shapeProperties[Prop.Detect] = new ShapeProperties()
            {
                OutlineColor = Color.FromArgb(0xA0, 0x00, 0x97, 0xA6),
                BorderThickness = 2.0
            };
            shapeProperties[Prop.Patch] = shapeProperties[Prop.BarCode];
            // Runs after the Detect assignment above on the same index 11, so that slot ends up
            // holding the Text entry.
            shapeProperties[Prop.Analyzing] = shapeProperties[Prop.Text];
            shapeProperties[Prop.HighlightText] = new ShapeProperties()
            {
                FillColor = Color.FromArgb(0x80, 0xFF, 0xFF, 0x00),
                BorderThickness = 0.0
            };
            shapeProperties[Prop.SearchText] = new ShapeProperties()
            {
                FillColor = Color.FromArgb(0xA0, 0x64, 0x64, 0x64),
                BorderThickness = 0.0
            };
            shapeProperties[Prop.SelectArea] = new ShapeProperties()
            {
                OutlineColor = Color.FromRgb(0xB8, 0xC5, 0xD3),
                BorderThickness = 2.0
            };
         
            shapeProperties[Prop.Rotated] = new ShapeProperties()
            {
                FillColor = Color.FromArgb(80, 185, 221, 107),
                OutlineColor = Color.FromArgb(160, 72, 200, 87)
            };
            shapeProperties[Prop.Actual] = new ShapeProperties()
            {
                FillColor = Color.FromArgb(0x80, 0xFF, 0xFF, 0x00),           // Yellow actual result
                OutlineColor = Color.FromArgb(0xA0, 0xFF, 0xFF, 0x00),
                BorderThickness = 1.0,
            };
            // Temporary zones get a transparent fill with an opaque text-colored outline;
            // UpdateRectangle also forces a dashed 4-unit stroke on them.
            shapeProperties[Prop.Temporary] = new ShapeProperties()
            {
                FillColor = Colors.Transparent,
                OutlineColor = ZoneType.Text.GetColor(ColorModifier.Opaque),
                BorderThickness = 4.0
            };
            CreateProperty(Prop.CheckMark, ZoneType.CheckMark);
            CreateProperty(Prop.CheckMarkGroup, ZoneType.CheckMarkGroup);
        }
        #endregion
        #region Attached props

        #region Location
        /// <summary>
        /// Canvas and InkCanvas have separate Left/Top attached properties, so the caller must say
        /// which panel holds the element. A null element is ignored.
        /// </summary>
        public static void SetLocation(UIElement element, Point position, bool isInkCanvas = false)
        {
            if (element == null) return;
            if (isInkCanvas)
            {
                InkCanvas.SetLeft(element, position.X);
                InkCanvas.SetTop(element, position.Y);
            } else
            {
                Canvas.SetLeft(element, position.X);
                Canvas.SetTop(element, position.Y);
            }
        }
        #endregion

        #region Size
        public static void SetLocationAndSize(Shape shape, Point start, Point end, bool isInkCanvas = false)
        {
            if (shape == null) return;
            // Normalizes a drag in any direction. For example, start (50,80) and end (10,20) give
            // position (10,20), width 40 and height 60.
            var position = new Point(Math.Min(start.X, end.X), Math.Min(start.Y, end.Y));
            SetLocation(shape, position, isInkCanvas);
            shape.Width = Math.Abs(end.X - start.X);
            shape.Height = Math.Abs(end.Y - start.Y);
        }
        #endregion
        #endregion

        #region ICommand
        private void SetCommandBindings()
        {
            CommandBindings.Add(new CommandBinding(ZoneCommands.ShowValue, OnShowValue));
         }
        #endregion 

        /// <summary>
        /// Replaced by CreateAdorner in the constructor; this first instance is not added to the
        /// canvas.
        /// </summary>
        private ZoneControl adorner = new ZoneControl(null);

        public ZonesViewerControl()
        {
            // InitializeComponent must run first because CreateAdorner and Clear use ZoneCanvas
            // from the XAML.
            InitializeComponent();
            CreateAdorner(null);
            SimpleDropHelper.SetIsDroppable(this, true);
            Loaded += OnLoaded;
            SetCommandBindings();
            // Clear empties the canvas and puts the adorner back hidden, so it is the only child
            // until zones are set.
            Clear();
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // UpdateRectangle may already have filled the table if a redraw came before loading.
            // The handler detaches itself, so this runs once per instance.
            if (shapeProperties[Prop.Text] == null) SetDefaultDrawingAttributes();
            Loaded -= OnLoaded;
        }

        public void ClearPreview()
        {
        }

        private void Clear()
        {
            // Clearing the children also removes the adorner, so it is added back hidden. The
            // visuals dictionary keeps its entries, and Redraw re-inserts them because their
            // Parent becomes null.
            ZoneCanvas.Children.Clear();
            if (adorner != null)
            {
                adorner.Visibility = Visibility.Hidden;
                ZoneCanvas.Children.Add(adorner);
            }
        }

        private Window owner;

        public Window Owner { get { return GetOwner();  } }

        /// <summary>
        /// Looks up the hosting window through Helper.GetOwner and caches it; a null result is
        /// looked up again on the next call.
        /// </summary>
        public Window GetOwner()
        {
            if (owner == null)
            {
                owner = Helper.GetOwner(this);
            }
            return owner;
        }

        /// <summary>
        /// CanExecute handler that disables a command while PageReader still has pending work.
        /// </summary>
        protected void IsReady(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = !PageReader.Instance.HasPending;
        }

        #region Settings
        /// <summary>
        /// Hook for subclasses, called by the Zones setter after handlers are attached and before
        /// the full redraw.
        /// </summary>
        protected virtual void OnSetZones()
        {
        }

        protected ZoneCollection zones;
        public ZoneCollection Zones
        {
            get {
                return zones; }
            set {
                if (value == zones) return;

                // Detaches every handler from the old collection and view, so they no longer drive
                // this control.
                if (zones != null)
                {
                    foreach (var zone in zones)
                    {
                        zone.PropertyChanged -= OnUpdate;
                    }
                    zones.CollectionChanged -= OnRedrawZones;
                    if (view != null)
                    {
                        view.CurrentChanged -= OnCurrentChanged;
                    }
                }
                zones = value;
                // The collection becomes the DataContext for the XAML bindings.
                DataContext = value;
                backupValue = null;
                // Set directly rather than through SetCurrent, so the SetCurrent call below does
                // not treat an already-current zone as unchanged and return early.
                current = null;  // Deselect

                if (value != null)
                {
                    foreach (var item in zones)
                    {
                        item.PropertyChanged += OnUpdate;
                    }

                    value.CollectionChanged += OnRedrawZones;
                    // The first zone already marked IsSelected becomes current; if there is none,
                    // nothing is selected.
                    var zone = zones.FirstOrDefault(z => z.IsSelected);
                    view = CollectionViewSource.GetDefaultView(zones);
                    if (view != null)
                    {
                        view.CurrentChanged += OnCurrentChanged;
                    }
                    // Passing false leaves the view where it is. With no selected zone and current
                    // null, SetCurrent returns at once.
                    SetCurrent(zone, false); // Previously selected
                }
                OnSetZones();
                // A full redraw replaces whatever the old collection drew.
                RedrawZones();
            }
        }

        #region Current
        protected Zone current;

        public Zone Current
        {
            get { return current; }
            set
            {
                SetCurrent(value, true);
            }
        }

        /// <summary>
        /// Keeps three things in step: the current field, each zone's IsSelected flag and the
        /// collection view's current item.
        /// </summary>
        public void SetCurrent(Zone zone, bool isRereshView = true)
        {
            // This check also ends the loop when MoveCurrentTo below raises CurrentChanged and
            // OnCurrentChanged calls back here with the same zone.
            if (zone == current) return;
            // With no collection set, borrows the zone's parent Settings collection by assigning
            // the field directly. That attaches no handlers and leaves DataContext as it is.
            if (zone != null && zones == null)
            {
                Settings settings = zone.Parent as Settings;
                if (settings != null) zones = settings.Zones;
            }

            var previous = current;
            current = zone;

            // The previous zone is deselected and redrawn before the new one, so in a subclass the
            // adorner leaves it and it turns back into a rectangle first.
            if (previous != null)
            {
                previous.IsSelected = false;
                Redraw(previous);
            }

            // A null zone only deselects.
            if(zone == null) return;
            zone.IsSelected = true;

            // Starts an asynchronous read only for a zone that is neither read nor being read, and
            // only while SystemVariables.SelectText is set.
            if (!(zone.IsReading || zone.IsRead()) && SystemVariables.SelectText)
            {
                PageReader.Instance.UpdateAsync(zone, Dispatcher, false);
            }

            if (isRereshView && view != null)
            {
                view.MoveCurrentTo(zone);
            }

            Redraw(zone);
        }
        #endregion

        #endregion


        #region  Scaling

        /// <summary>
        /// Converts hundredths of an inch to 96-dpi units, so 100 gives 96.
        /// </summary>
        protected Point GetFromCentiInch(int x, int y)
        {
            double factor = 0.96;
            return new Point(x * factor, y * factor);
        }

        protected Point GetFromCentiInch(Point position)
        {
            double factor = 0.96;
            return new Point(position.X * factor, position.Y * factor);
        }

        /// <summary>
        /// Inverse of GetFromCentiInch with the factor 100/96, so a point at (96,192) gives 100 and
        /// 200. The Y values are passed to CIDRSRect before the X values.
        /// </summary>
        protected CIDRSRect GetCentiInch(Point start, Point end)
        {
            double factor = 100.0 / dpiBase;
            return new CIDRSRect(Convert.ToInt32(start.Y * factor), Convert.ToInt32(start.X * factor),
                Convert.ToInt32(end.Y * factor), (int)(end.X * factor));
        }

        /// <summary>
        /// IDRS-to-canvas factor: the PageReader resolution divided by 100, with 200 dpi used
        /// whenever the resolution is not at least 1. For example, 300 dpi gives 3.0, so IDRS
        /// coordinate 50 lands at canvas 150.
        /// </summary>
        private double GetScale()
        {
            double dpi = 200; // default

            double resolution = PageReader.Instance.Resolution;
            if (resolution > 0)
            {
                dpi = resolution;
            }
            if (dpi < 1) dpi = 200;

            double ratio = dpi * idrsToSystem / 100.0;

            return ratio;
        }

        /// <summary>
        /// Divides by the scale, so at 300 dpi canvas point (150,300) becomes (50,100), rounded by
        /// Convert.ToInt32.
        /// </summary>
        protected CIDRSPoint GetPoint(Point position)
        {
            double ratio = 1.0 / GetScale();
            return new CIDRSPoint(Convert.ToInt32(position.X * ratio), Convert.ToInt32(position.Y * ratio));
        }

        /// <summary>
        /// Same division as GetPoint for both corners, again passing Y before X.
        /// </summary>
        protected CIDRSRect GetRect(Point start, Point end)
        {
            double ratio = 1.0 / GetScale();
            return new CIDRSRect(Convert.ToInt32(start.Y * ratio), Convert.ToInt32(start.X * ratio),
                Convert.ToInt32(end.Y * ratio), Convert.ToInt32(end.X * ratio));
        }
        #endregion

        #region Scale
        /// <summary>
        /// Copies the IDRS values without scaling, unlike the methods below.
        /// </summary>
        protected Int32Rect GetIntRectFromIdrs(CIDRSRect rect)
        {
            return new Int32Rect(rect.Left, rect.Top, rect.GetWidth(), rect.GetHeight());
        }

        /// <summary>
        /// Scales both corners through GetPointFromIdrs. At 200 dpi a rect from (10,20) to (30,50)
        /// becomes (20,40) to (60,100).
        /// </summary>
        protected Rect GetRectFromIdrs(CIDRSRect rect)
        {
            return new Rect(GetPointFromIdrs(rect.Left, rect.Top), GetPointFromIdrs(rect.Right, rect.Bottom));
        }

        protected Point GetTopLeft(CIDRSRect rect)
        {
            return GetPointFromIdrs(rect.Left, rect.Top);
        }

        protected Point GetBottomRight(CIDRSRect rect)
        {
            return GetPointFromIdrs(rect.Right, rect.Bottom);
        }

        protected Vector GetVectorFromIdrs(int offsetX, int offsetY)
        {
            double scale = GetScale();
            return new Vector(offsetX * scale, offsetY * scale);
        }

        protected Point GetPointFromIdrs(int x, int y)
        {
            double scale = GetScale();
            return new Point(x * scale, y * scale);
        }

        /// <summary>
        /// Scales the origin as a point and the size as a vector, so width and height are
        /// multiplied by the same factor.
        /// </summary>
        protected Rect GetRectFromIdrs(Int32Rect rect)
        {
            return new Rect(GetPointFromIdrs(rect.X, rect.Y), GetVectorFromIdrs(rect.Width, rect.Height));
        }
        #endregion

        #region Redraws
        /// <summary>
        /// Only the Text and Temporary slots are read here, so every non-temporary zone gets the
        /// Text brushes whatever its type.
        /// </summary>
        private void UpdateRectangle(Rectangle r, Zone zone)
        {
            var idrs = zone.BoundingRect.ToIdrs();
            var scaled = GetRectFromIdrs(idrs);
            SetLocation(r, scaled.Location);

            if (shapeProperties[Prop.Text] == null) SetDefaultDrawingAttributes();
            ShapeProperties prop = shapeProperties[Prop.Text];
            r.Width = scaled.Width;
            r.Height = scaled.Height;
            // Temporary takes precedence over IsDefined. A defined zone gets a solid fill and a
            // solid outline.
            if (zone.IsTemporary)
            {
                prop = shapeProperties[Prop.Temporary];
                r.Fill = Brushes.Transparent;
                r.StrokeDashArray = dashed;
                r.StrokeThickness = 4.0;
            } 
            else if (zone.IsDefined)
            {
                r.Fill = prop.FillBrush;
                r.StrokeDashArray = null;
            }
            else
            {
                // An undefined zone gets the hatch brush and a dashed outline.
                r.Fill = prop.HatchBrush;
                r.StrokeDashArray = dashed;
            }
            r.Stroke = prop.OutlineBrush;

            // Negative Z indexes put check-mark groups beneath check marks, and both beneath
            // rectangles at the default 0.
            if(zone.Type == ZoneType.CheckMark)
            {
                System.Windows.Controls.Panel.SetZIndex(r, -1);
            } else if(zone.Type == ZoneType.CheckMarkGroup)
            {
                System.Windows.Controls.Panel.SetZIndex(r, -2);
            }
        }

        /// <summary>
        /// The adorner starts hidden and sits above every rectangle at Z index 100.
        /// </summary>
        private void CreateAdorner(Zone zone)
        {
            adorner = new ZoneControl(zone);
            adorner.Visibility = Visibility.Hidden;

            SimpleDropHelper.SetIsDroppable(adorner, true);
            ZoneCanvas.Children.Add(adorner);
            System.Windows.Controls.Panel.SetZIndex(adorner, 100);
        }

        /// <summary>
        /// Brings one zone's visual in line with its state. It removes the visual when the zone is
        /// hidden or not in Zones; otherwise it creates or reattaches the Rectangle and shows
        /// either that rectangle or, for the selected zone in a subclass, the adorner.
        /// </summary>
        public void Redraw(Zone zone)
        {
            FrameworkElement element;
            var clear = zone.IsHidden || zones == null || !zones.Contains(zone);
            if (visuals.TryGetValue(zone, out element))
            {
                if (clear)
                {
                    visuals.Remove(zone);
                    // If the rectangle is already off the canvas, the method returns here, before
                    // the adorner check below.
                    if (!ZoneCanvas.Children.Contains(element)) return;
                    ZoneCanvas.Children.Remove(element);
                }
            }

            if (clear)
            {
                // When the adorner was showing a removed zone, the adorner is hidden and the
                // subclass is told that nothing is current.
                if (adorner != null && zone == adorner.Zone)
                {
                    adorner.Visibility = Visibility.Hidden;
                    OnCurrentChanged(null);
                }
                return;
            }

            // New rectangles start hidden and become visible only after UpdateRectangle has sized
            // them.
            if (element == null)
            {
                element = new Rectangle() { DataContext = zone, Visibility = Visibility.Hidden };
                SimpleDropHelper.SetIsDroppable(element, true);
                visuals.Add(zone, element);
            }


            // Reattaches rectangles that Clear dropped. zone.Index sets the position so drawing
            // order follows the collection, and an out-of-range index appends instead.
            if (element.Parent == null)
            {
                var index = zone.Index;
                if (index < 0 || index >= ZoneCanvas.Children.Count)
                {
                    ZoneCanvas.Children.Add(element);
                } else
                {
                    ZoneCanvas.Children.Insert(index, element);
                }
            }


            // Only subclasses use the adorner; the base class always draws the selected zone as a
            // plain rectangle.
            if (GetType() != typeof(ZonesViewerControl) && zone == current && zone.IsSelected)
            {
                element.Visibility = Visibility.Hidden;
                if (adorner == null)
                {
                    CreateAdorner(zone);
                } else
                {
                    adorner.Zone = zone;
                }
                adorner.Visibility = Visibility.Visible;

                // Lets the subclass react; the base version scrolls the adorner into view.
                OnCurrentChanged(adorner);
                return;
            }
            else
            {
                // When the adorner was showing this zone, it is hidden and the rectangle takes its
                // place.
                if (adorner != null && zone == adorner.Zone)
                {
                    adorner.MoveCtrlValueBellow();
                    adorner.Visibility = Visibility.Hidden;
                }

                UpdateRectangle(element as Rectangle, zone);
                element.Visibility = Visibility.Visible;
            }

            // Forces a layout pass so the new positions and sizes apply before the method returns.
            this.UpdateLayout();
        }

        // Redraw all zones
        public void RedrawZones()
        {
            // Calls from other threads are queued on the control's dispatcher and run there.
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    RedrawZones();
                }));
                return;
            }

            // Clear keeps the adorner on the canvas, so even with no zones it remains there,
            // hidden.
            Clear();
            if (Zones == null || Zones.Count == 0) return;
            // An InvalidOperationException, such as one raised when the collection changes during
            // the loop, ends the pass without reaching the caller.
            try
            {
                var index = 0;
                foreach (Zone zone in Zones)
                {
                    Redraw(zone);
                    index++;
                }
            }
            catch (InvalidOperationException ex)
            {
            }
        }

        /// <summary>
        /// Redraws only the given zones without clearing the canvas. When the call comes from
        /// another thread, the enumerable is kept and enumerated later on the dispatcher.
        /// </summary>
        public void RedrawZones(IEnumerable<Zone> zones)
        {
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    RedrawZones(zones);
                }));
                return;
            }

            try
            {
                foreach (Zone zone in zones)
                {
                    Redraw(zone);
                }
            }
            catch (InvalidOperationException ex)
            {
            }
        }

        /// <summary>
        /// Hook for subclasses, called with false before the full redraw that follows a collection
        /// reset.
        /// </summary>
        protected virtual void ClearSelection(bool isDrawing)
        {
        }

        /// <summary>
        /// Default view of Zones, set by the Zones setter and used to keep selection in step with
        /// anything else that moves the view's current item.
        /// </summary>
        private ICollectionView view;
        /// <summary>
        /// Receives the adorner when a zone is shown selected, and null when the adorner's zone is
        /// removed.
        /// </summary>
        protected virtual void OnCurrentChanged(FrameworkElement element)
        {
            if (element != null)
            {
                element.BringIntoView();
            }
        }

        /// <summary>
        /// Follows the view: its current item becomes current, and false keeps the view from being
        /// moved again.
        /// </summary>
        protected void OnCurrentChanged(object sender, EventArgs e)
        {
            SetCurrent(view.CurrentItem as Zone,false);
        }

        protected void OnRedrawZones(object sender, NotifyCollectionChangedEventArgs e)
        {
            // A Reset carries no item lists, so the whole canvas is rebuilt.
            if (e.Action == NotifyCollectionChangedAction.Reset)
            {
                ClearSelection(false);
                RedrawZones();
                return;
            }

            // Old items are already gone from Zones, so Redraw removes their rectangles.
            if (e.OldItems != null)
            {
                foreach (Zone zone in e.OldItems)
                {
                    zone.PropertyChanged -= OnUpdate;
                }
                RedrawZones(e.OldItems.Cast<Zone>());
            }
            // New items are drawn before their handler is attached.
            if (e.NewItems != null)
            {
                RedrawZones(e.NewItems.Cast<Zone>());
                foreach (Zone zone in e.NewItems)
                {
                    zone.PropertyChanged += OnUpdate;
                }
            }
        }

        /// <summary>
        /// Queues a redraw on the dispatcher unless the zone is being edited.
        /// </summary>
        private void OnRedraw(Zone zone)
        {
            if (!zone.IsEditing)
            {
                Dispatcher.BeginInvoke(new Action<Zone>(Redraw), zone);
            }
        }

        /// <summary>
        /// Reacts only to property names equal to Settings or starting with Anchor or CheckMark,
        /// which send the zone back to PageReader with true. Nothing is redrawn here, and changes
        /// made during IsRefreshing, or with an empty name, are ignored.
        /// </summary>
        private void OnUpdate(object sender, PropertyChangedEventArgs e)
        {
            var zone = sender as Zone;
            if (zone.IsRefreshing) return;
            var property = e.PropertyName;
            if (string.IsNullOrEmpty(property)) return;

            if (property.Equals("Settings") || property.StartsWith("Anchor") || property.StartsWith("CheckMark"))
            {
                PageReader.Instance.UpdateAsync(zone, Dispatcher, true);
            }
        }
        #endregion

        #region Keyboard
        /// <summary>
        /// Opens the settings editor for the current zone, owned by this control's window; nothing
        /// happens when no zone is current.
        /// </summary>
        protected void OnEdit(object sender, RoutedEventArgs e)
        {
            var zone = Current;

            if (zone != null)
            {
                ZoneProperties.Edit(zone, "Edit settings", Owner);
            }
        }
        #endregion

        #region static functions
        /// <summary>
        /// One rectangle per zone, added in Redraw and removed when the zone is cleared from view.
        /// </summary>
        private Dictionary<Zone, FrameworkElement> visuals = new Dictionary<Zone, FrameworkElement>(20);
        /// <summary>
        /// Static, so all instances share it; the Zones setter resets it to null.
        /// </summary>
        private static object backupValue;
        #endregion

        /// <summary>
        /// Bound to ZoneCommands.ShowValue in SetCommandBindings; opens the value view for the
        /// current zone, owned by this control's window.
        /// </summary>
        protected void OnShowValue(object sender, RoutedEventArgs e)
        {
            var zone = Current;

            if (zone != null)
            {
                ZoneProperties.ShowValue(zone, "Show value", Owner);
            }
        }

        /// <summary>
        /// Tab moves the selection to the zone at the next Index. For example, with the current
        /// zone at index 2 it asks for index 3.
        /// </summary>
        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            if (e.Key == Key.Tab)
            {
                if (zones == null) return;
                // With no current zone the index stays -1, so the search starts at 0.
                var index = -1;
                if (current != null)
                {
                    index = current.Index;
                }

                var zone = ZoneCollection.GetAt(zones, index + 1, true);
                // When GetAt finds nothing, the selection wraps to the first zone; SetCurrent with
                // true also moves the view.
                if (zone == null)
                {
                    zone = zones.FirstOrDefault();
                }
                SetCurrent(zone, true);
                // Marking the key handled stops Tab from also moving keyboard focus.
                e.Handled = true;
            }
        }


    }
}
