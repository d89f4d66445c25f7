using System.Windows.Media;

namespace IPSxCore
{
    /// <summary>
    /// Settings for a Bates number stamped on a page.
    /// </summary>
    public class Bates
    {
        public string Value { get; set; }

        /// <summary>
        /// Position and Size are plain integers whose units this class does not fix.
        /// </summary>
        public int Position { get; set; }

        public int Size { get; set; }

        /// <summary>
        /// A WPF colour, taken from System.Windows.Media.
        /// </summary>
        public Color Color { get; set; }

        public FontFamily FontFamily { get; set; }

        /// <summary>
        /// Gets or sets the clearance.
        /// </summary>
        /// <value> The x-axis of the clear zone - any graphics inside this zone will force the Bates to move down/up</value>
        public int HorizontalClearance { get; set; }

        /// <summary>
        /// Gets or sets the clearance.
        /// </summary>
        /// <value> The y-axis of the clear zone - any graphics inside this zone will force the Bates to move down/up</value>
        public int VerticalClearance { get; set; }
    }
}
