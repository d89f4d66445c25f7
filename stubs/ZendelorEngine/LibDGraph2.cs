// Stand-in for the extraction engine's data graph (Zendelor.AddIn.LibDGraph2) as the add-ins X4DVerifyAddIn and X4DDataScriptAddIn
// use it: a tree of typed nodes with attributes and one value each, loadable from a buffer. The buffer
// format here is the stand-in's own (XML).
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace Zendelor.AddIn.LibDGraph2
{
    public enum EDatatypes
    {
        none,
        string_,
        int_
    }

    public class DGraph
    {
        public DGraph()
        {
            Root = new DNode("ROOT");
        }

        public DNode Root { get; private set; }

        public DNode CreateChild(string type)
        {
            return Root.CreateChild(type);
        }

        public void LoadFromBuffer(byte[] data)
        {
            using (MemoryStream stream = new MemoryStream(data))
                Root = DNode.FromXml(XElement.Load(stream));
        }

        public byte[] SaveToBuffer()
        {
            using (MemoryStream stream = new MemoryStream())
            {
                Root.ToXml().Save(stream);
                return stream.ToArray();
            }
        }
    }

    public class DNode
    {
        private readonly List<DNode> children = new List<DNode>();
        private string value;

        public DNode(string type)
        {
            Type = type;
            Attribute = new DNodeAttributes();
        }

        public string Type { get; private set; }

        public EDatatypes DataTypeEnum { get; private set; }

        public IList<DNode> Children
        {
            get { return children; }
        }

        public DNodeAttributes Attribute { get; private set; }

        public DNode CreateChild(string type)
        {
            DNode child = new DNode(type);
            children.Add(child);
            return child;
        }

        public void SetValueInt(int number)
        {
            value = number.ToString(CultureInfo.InvariantCulture);
            DataTypeEnum = EDatatypes.int_;
        }

        public void SetValueString(string text)
        {
            value = text;
            DataTypeEnum = EDatatypes.string_;
        }

        public string GetValueString()
        {
            return value ?? string.Empty;
        }

        internal XElement ToXml()
        {
            return new XElement("node",
                new XAttribute("type", Type),
                new XAttribute("datatype", DataTypeEnum.ToString()),
                Attribute.Values.Select(a => new XElement("attribute", new XAttribute("name", a.Key), new XAttribute("value", a.Value))),
                value == null ? null : new XElement("value", value),
                children.Select(c => c.ToXml()));
        }

        internal static DNode FromXml(XElement element)
        {
            DNode node = new DNode((string)element.Attribute("type"));
            node.DataTypeEnum = (EDatatypes)System.Enum.Parse(typeof(EDatatypes), (string)element.Attribute("datatype"));
            node.value = (string)element.Element("value");
            foreach (XElement a in element.Elements("attribute"))
                node.Attribute[(string)a.Attribute("name")] = (string)a.Attribute("value");
            foreach (XElement c in element.Elements("node"))
                node.children.Add(FromXml(c));
            return node;
        }
    }

    public class DNodeAttributes
    {
        internal readonly Dictionary<string, string> Values = new Dictionary<string, string>();

        public string this[string name]
        {
            get
            {
                string v;
                return Values.TryGetValue(name, out v) ? v : null;
            }

            set
            {
                Values[name] = value;
            }
        }
    }
}
