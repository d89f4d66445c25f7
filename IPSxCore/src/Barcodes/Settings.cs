/*
 * Bundles barcode search options such as symbology, direction, length limits, work depth and a
 * search rectangle.
 */
using System.Drawing;

namespace IPSxCore.Barcodes
{
    public class Settings
    {
        public Symbology Symbology { get; set; }
        public bool Skewed { get; set; }
        public bool PartialDetection { get; set; }
        public BarcodeDirection Direction { get; set; }
        public int MinLength { get; set; }
        public int MaxLength { get; set; }
        public int WorkDepth { get; set; }
        public Rectangle SearchArea { get; set; }
        public bool FullPageSearch { get; set; }

        public Settings()
        {
            // Only this option starts true; the rest keep their zero or empty defaults.
            FullPageSearch = true;
        }
    }
}
