using System.Windows.Media;

namespace RenvaVel
{
    /// <summary>How a zone kind's base colour is used: see-through fill, hatch, outline or solid.</summary>
    public enum ColorModifier
    {
        None,
        Hatch,
        Outline,
        Opaque
    }

    /// <summary>
    /// Colours and brushes of the zone kinds (the byte of Zone.Type), one base colour a kind.
    /// </summary>
    public static class ZoneColors
    {
        private static readonly Color[] colors =
        {
            Color.FromRgb(0x33, 0x99, 0xFF), // Text
            Color.FromRgb(0x33, 0xCC, 0x33), // Graphic
            Color.FromRgb(0x99, 0x66, 0xCC), // Table
            Color.FromRgb(0xFF, 0x66, 0x00), // BarCode
            Color.FromRgb(0x33, 0x99, 0xFF), // HandPrinted
            Color.FromRgb(0xFF, 0x66, 0x00), // Patch
            Color.FromRgb(0x33, 0x99, 0xFF), // FingerPrint
            Color.FromRgb(0xCC, 0x33, 0x33), // AnchorShape
            Color.FromRgb(0x00, 0x99, 0x99), // CheckMark
            Color.FromRgb(0x66, 0x66, 0x66), // CheckMarkGroup
            Color.FromRgb(0xCC, 0x33, 0x99), // AnchorText
        };

        public static Color GetColor(this byte zoneType, ColorModifier modifier)
        {
            var color = zoneType < colors.Length ? colors[zoneType] : Colors.Gray;
            switch (modifier)
            {
                case ColorModifier.None:
                    return Color.FromArgb(0x40, color.R, color.G, color.B);
                case ColorModifier.Hatch:
                    return Color.FromArgb(0x80, color.R, color.G, color.B);
                case ColorModifier.Outline:
                    return Color.FromArgb(0xC0, color.R, color.G, color.B);
                default:
                    return color;
            }
        }

        public static Brush GetBrush(this byte zoneType, ColorModifier modifier)
        {
            var color = zoneType.GetColor(modifier);
            Brush brush;
            if (modifier == ColorModifier.Hatch)
            {
                // Diagonal stripes: a line across a small tile repeated over the zone.
                var drawing = new GeometryDrawing(null, new Pen(new SolidColorBrush(color), 1.0),
                    new LineGeometry(new System.Windows.Point(0, 8), new System.Windows.Point(8, 0)));
                brush = new DrawingBrush(drawing)
                {
                    TileMode = TileMode.Tile,
                    Viewport = new System.Windows.Rect(0, 0, 8, 8),
                    ViewportUnits = BrushMappingMode.Absolute
                };
            }
            else
            {
                brush = new SolidColorBrush(color);
            }
            brush.Freeze();
            return brush;
        }
    }
}
