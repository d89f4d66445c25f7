/*
 * Identifies a barcode type by a numeric Id plus an Engine; Id is read as a Symbology when Engine
 * is nonzero and as a BarcodeType when it is zero. Only Id and Engine survive the XML round trip
 * through Write and the reader constructor.
 */
using System.Xml;
using IDRSNET;

namespace IPSxCore.Barcodes
{
    public class AdvancedBarcodeType
    {
        public long Id { get; set; }
        public SymbologyGroup Group { get; private set; }
        public string Name { get; private set; }
        public Engine Engine { get; set; }
        public Symbology Symbology => Engine != 0 ? (Symbology) Id : default(Symbology);
        public BarcodeType BarcodeType => Engine == 0 ? (BarcodeType) Id : default(BarcodeType);

        public AdvancedBarcodeType(SymbologyGroup group, string name, BarcodeType barcodeType)
        {
            Group = group;
            Id = (int) barcodeType;
            Name = name;
            Engine = Engine.iDRS;
        }

        public AdvancedBarcodeType(SymbologyGroup group, string name, Symbology symbology, Engine engine)
        {
            Group = group;
            Id = (int) symbology;
            Name = name;
            Engine = engine;
        }

        public AdvancedBarcodeType(XmlReader xml)
        {
            var val = xml.GetAttribute("engine");
            // A missing or non-numeric attribute leaves Engine, and likewise Id, at their defaults
            // of zero.
            if (int.TryParse(val, out var e)) Engine = (Engine) e;

            val = xml.GetAttribute("id");
            if (long.TryParse(val, out var l)) Id = l;
        }

        public void Write(XmlWriter xml)
        {
            xml.WriteStartElement("Type");
            xml.WriteAttributeString("id", Id.ToString());
            xml.WriteAttributeString("engine", ((int) Engine).ToString());
            xml.WriteEndElement();
        }

        /// <summary>
        /// Group and Name are ignored, so a type read back from XML equals the one it was written
        /// from.
        /// </summary>
        public bool Equals(AdvancedBarcodeType other)
        {
            return Id == other.Id && Engine == other.Engine;
        }
    }
}
