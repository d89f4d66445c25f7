using System.Windows.Media;

namespace RenvaVel
{
    /// <summary>
    /// The brushes and border of one kind of shape drawn over a page. Setting a colour makes the
    /// matching brush; the hatch brush falls back to the fill brush.
    /// </summary>
    public class ShapeProperties
    {
        private Brush hatchBrush;

        public Brush FillBrush { get; set; }

        public Brush HatchBrush
        {
            get { return hatchBrush ?? FillBrush; }
            set { hatchBrush = value; }
        }

        public Brush OutlineBrush { get; set; }

        public double BorderThickness { get; set; } = 1.0;

        public Color FillColor
        {
            get { return (FillBrush as SolidColorBrush)?.Color ?? Colors.Transparent; }
            set { FillBrush = new SolidColorBrush(value); }
        }

        public Color OutlineColor
        {
            get { return (OutlineBrush as SolidColorBrush)?.Color ?? Colors.Transparent; }
            set { OutlineBrush = new SolidColorBrush(value); }
        }
    }
}
