// Stand-in for the extraction engine's recognition-result proxies (Zendelor.AddIn.DRID) as the add-ins
// X4DVerifyAddIn and X4DDataScriptAddIn use them: a document's result, its regions and their fields.
using Zendelor.AddIn.DCore;

namespace Zendelor.AddIn.DRID
{
    /// <summary>The recognition result of one document; the add-ins only hand it on.</summary>
    public class RID
    {
    }

    /// <summary>A named region of a document template; a region that holds a value is a Field.</summary>
    public class Region
    {
        public Region(string name, ERegionType regionType)
        {
            Name = name;
            RegionType = regionType;
        }

        public string Name { get; private set; }

        public ERegionType RegionType { get; private set; }

        public Field ToField()
        {
            return (Field)this;
        }
    }

    public class Field : Region
    {
        public Field(string name, ERegionType regionType, string text) : base(name, regionType)
        {
            Value = new FieldValue { Text = text };
        }

        public FieldValue Value { get; private set; }
    }

    public class FieldValue
    {
        public string Text { get; set; }
    }
}
