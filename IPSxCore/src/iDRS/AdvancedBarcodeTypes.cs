/*
 * Builds one list of barcode types and searches it. Each iDRS BarcodeType except NONE comes first,
 * named without its "BARCODE_TYPE_" prefix, with underscores shown as spaces. Each Symbology
 * except None follows, marked as read by ZXing. Every entry gets a group from its name or
 * symbology. The Find overloads pick the first entry that matches the engine and the type,
 * symbology or stored id, and give null when none matches.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IDRSNET;

namespace IPSxCore.Barcodes
{
    /// <summary>
    /// The barcode types a project can choose: every type of the OCR engine's reader, then the
    /// symbologies read through ZXing.
    /// </summary>
    public static class AdvancedBarcodeTypes
    {
        private static List<AdvancedBarcodeType> _types;

        /// <summary>
        /// The list is built on the first read and then reused, so enum values added later appear
        /// only after a restart.
        /// </summary>
        public static List<AdvancedBarcodeType> Types => _types ?? (_types = Create());

        public static AdvancedBarcodeType Find(BarcodeType barcodeType) =>
            Types.FirstOrDefault(t => t.Engine == Engine.iDRS && t.BarcodeType == barcodeType);

        /// <summary>The first type of that symbology, whatever engine reads it.</summary>
        public static AdvancedBarcodeType Find(Symbology symbology) =>
            Types.FirstOrDefault(t => t.Engine != Engine.iDRS && t.Symbology == symbology);

        public static AdvancedBarcodeType Find(Symbology symbology, Engine engine) =>
            Types.FirstOrDefault(t => t.Engine == engine && t.Symbology == symbology);

        /// <summary>By stored id and engine (the pair a project file keeps).</summary>
        public static AdvancedBarcodeType Find(long id, Engine engine) =>
            Types.FirstOrDefault(t => t.Engine == engine && t.Id == id);

        private static List<AdvancedBarcodeType> Create()
        {
            var types = new List<AdvancedBarcodeType>();
            foreach (BarcodeType type in Enum.GetValues(typeof(BarcodeType)))
            {
                // GroupOf gets the name before underscores become spaces, so a value named
                // BARCODE_TYPE_A_B is grouped by "A_B" and shown as "A B".
                string name = type.ToString().Replace("BARCODE_TYPE_", string.Empty);
                if (name == "NONE") continue;
                types.Add(new AdvancedBarcodeType(GroupOf(name), name.Replace('_', ' '), type));
            }
            foreach (Symbology symbology in Enum.GetValues(typeof(Symbology)))
            {
                if (symbology == Symbology.None) continue;
                types.Add(new AdvancedBarcodeType(GroupOf(symbology), symbology.ToString(), symbology, Engine.ZXing));
            }
            return types;
        }

        private static SymbologyGroup GroupOf(string name)
        {
            // The tests are substring tests taken in order, so the first one that matches wins: a
            // name holding both "QR" and "POST" counts as two-dimensional.
            if (name.Contains("QR") || name.Contains("DATAMATRIX") || name.Contains("PDF417") || name.Contains("AZTEC"))
                return SymbologyGroup.TwoDimensional;
            if (name.Contains("POST") || name.Contains("KIX") || name.Contains("IMB"))
                return SymbologyGroup.Postal;
            if (name.Contains("PATCH"))
                return SymbologyGroup.None;
            return SymbologyGroup.Linear;
        }

        private static SymbologyGroup GroupOf(Symbology symbology)
        {
            // For example, QR gives TwoDimensional, AustralianPost gives Postal, and Code128 falls
            // through to Linear.
            switch (symbology)
            {
                case Symbology.QR:
                case Symbology.DataMatrix:
                case Symbology.Aztec:
                case Symbology.PDF417:
                case Symbology.MaxiCode:
                    return SymbologyGroup.TwoDimensional;
                case Symbology.AustralianPost:
                    return SymbologyGroup.Postal;
                default:
                    return SymbologyGroup.Linear;
            }
        }
    }
}
