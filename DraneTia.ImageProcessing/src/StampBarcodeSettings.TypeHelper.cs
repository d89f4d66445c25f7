/*
 * Maps the core library's barcode symbology values to the Aspose.BarCode symbology values used
 * when rendering, and sorts each type into dimension 1 or 2. Enumerating an instance gives the
 * supported types for the type picker. StampBarcodeSettings looks up the Aspose value when
 * building a barcode. The dimension decides which builder sizing properties Width and Height
 * drive, and whether StampBarcodeControl shows the height field.
 */
using System.Collections.Generic;
using IPSxCore.Barcodes;

namespace DraneTia
{
    using System.Collections;


    /// <summary>
    /// Enumerating yields only the dictionary's keys, boxed as objects, in dictionary order;
    /// StampBarcodeSettings.Samples creates a new instance on each access to supply the selectable
    /// types.
    /// </summary>
    public class BarcodeTypeHelper : IEnumerable
    {
        /// <summary>
        /// One shared static table for all instances; each key is a selectable type, and its value
        /// is passed to BarCodeBuilder.SymbologyType, so a Type missing from this table makes the
        /// indexer in BuildBarcodeBitmap throw KeyNotFoundException.
        /// </summary>
        static Dictionary<Symbology, Aspose.BarCode.Symbology> _symbology = new Dictionary<Symbology, Aspose.BarCode.Symbology>()
        {
            { (IPSxCore.Barcodes.Symbology)1, (Aspose.BarCode.Symbology)17179869184L },
            { (IPSxCore.Barcodes.Symbology)4, (Aspose.BarCode.Symbology)4L },
            { (IPSxCore.Barcodes.Symbology)30, (Aspose.BarCode.Symbology)2L },
            { (IPSxCore.Barcodes.Symbology)31, (Aspose.BarCode.Symbology)2147483648L },
            { (IPSxCore.Barcodes.Symbology)5, (Aspose.BarCode.Symbology)8L },
            { (IPSxCore.Barcodes.Symbology)8, (Aspose.BarCode.Symbology)16L },
            { (IPSxCore.Barcodes.Symbology)33, (Aspose.BarCode.Symbology)32L },
            { (IPSxCore.Barcodes.Symbology)25, (Aspose.BarCode.Symbology)68719476736L },
            { (IPSxCore.Barcodes.Symbology)19, (Aspose.BarCode.Symbology)8589934592L },
            { (IPSxCore.Barcodes.Symbology)26, (Aspose.BarCode.Symbology)36028797018963968L },
            { (IPSxCore.Barcodes.Symbology)20, (Aspose.BarCode.Symbology)524288L },
            { (IPSxCore.Barcodes.Symbology)21, (Aspose.BarCode.Symbology)549755813888L },
            { (IPSxCore.Barcodes.Symbology)10, (Aspose.BarCode.Symbology)256L },
            { (IPSxCore.Barcodes.Symbology)11, (Aspose.BarCode.Symbology)512L },
            { (IPSxCore.Barcodes.Symbology)38, (Aspose.BarCode.Symbology)1024L },
            { (IPSxCore.Barcodes.Symbology)12, (Aspose.BarCode.Symbology)33554432L },
            { (IPSxCore.Barcodes.Symbology)14, (Aspose.BarCode.Symbology)8192L },
            { (IPSxCore.Barcodes.Symbology)15, (Aspose.BarCode.Symbology)16384L },
            { (IPSxCore.Barcodes.Symbology)27, (Aspose.BarCode.Symbology)274877906944L },
            { (IPSxCore.Barcodes.Symbology)36, (Aspose.BarCode.Symbology)134217728L },
            { (IPSxCore.Barcodes.Symbology)37, (Aspose.BarCode.Symbology)268435456L },
            { (IPSxCore.Barcodes.Symbology)29, (Aspose.BarCode.Symbology)34359738368L },
            { (IPSxCore.Barcodes.Symbology)18, (Aspose.BarCode.Symbology)70368744177664L },
            { (IPSxCore.Barcodes.Symbology)39, (Aspose.BarCode.Symbology)2097152L },
            { (IPSxCore.Barcodes.Symbology)40, (Aspose.BarCode.Symbology)4194304L },
            { (IPSxCore.Barcodes.Symbology)41, (Aspose.BarCode.Symbology)32768L },
            { (IPSxCore.Barcodes.Symbology)42, (Aspose.BarCode.Symbology)65536L },
            { (IPSxCore.Barcodes.Symbology)43, (Aspose.BarCode.Symbology)131072L },
            { (IPSxCore.Barcodes.Symbology)45, (Aspose.BarCode.Symbology)16777216L },
            { (IPSxCore.Barcodes.Symbology)44, (Aspose.BarCode.Symbology)8388608L },
            { (IPSxCore.Barcodes.Symbology)46, (Aspose.BarCode.Symbology)1048576L },
            { (IPSxCore.Barcodes.Symbology)47, (Aspose.BarCode.Symbology)137438953472L },
            { (IPSxCore.Barcodes.Symbology)51, (Aspose.BarCode.Symbology)4294967296L },
            { (IPSxCore.Barcodes.Symbology)52, (Aspose.BarCode.Symbology)1099511627776L },
            { (IPSxCore.Barcodes.Symbology)59, (Aspose.BarCode.Symbology)1073741824L },
            { (IPSxCore.Barcodes.Symbology)53, (Aspose.BarCode.Symbology)4398046511104L },
            { (IPSxCore.Barcodes.Symbology)54, (Aspose.BarCode.Symbology)2048L },
            { (IPSxCore.Barcodes.Symbology)55, (Aspose.BarCode.Symbology)4096L },
            { (IPSxCore.Barcodes.Symbology)56, (Aspose.BarCode.Symbology)262144L },
            { (IPSxCore.Barcodes.Symbology)57, (Aspose.BarCode.Symbology)1125899906842624L },
            { (IPSxCore.Barcodes.Symbology)58, (Aspose.BarCode.Symbology)67108864L },
        };
        
        /// <summary>
        /// Exposes the shared dictionary itself, so an entry added or removed through it changes
        /// lookups and enumeration everywhere.
        /// </summary>
        public static Dictionary<Symbology, Aspose.BarCode.Symbology> Symbology => _symbology;

        public IEnumerator GetEnumerator()
        {
            // Keys only; the mapped values stay internal to rendering.
            foreach (var pair in _symbology)
                yield return pair.Key;
        }



        /// <summary>
        /// Switches on the raw integer, so values without a named member are accepted and fall
        /// through to 1.
        /// </summary>
        public static int GetDimension(Symbology code)
        {
            switch ((int)code)
            {
                case 1:
                case 19:
                case 25:
                case 26:
                case 29:
                case 47:
                case 48:
                    // Example: (Symbology)19 returns 2, so the settings set xDimension and
                    // yDimension from Width and Height, and the control collapses the height field
                    // and clears the width tooltip.
                    return 2;
            }
            // Example: (Symbology)4 returns 1, so Width and Height become WideNarrowRatio and
            // BarHeight instead.
            return 1;
        }
    }
}
