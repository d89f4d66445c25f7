using System;
using System.Xml;
using IPSxCore;
using IPSxCore.Expression;
using IPSxDesigner;

namespace DraneTia
{
    /// <summary>
    /// Factory of the "ExtractData" plug-in: reads the zones of its settings on each page and
    /// publishes their values as variables (Image.&lt;zone&gt;...).
    /// </summary>
    public class ExtractDataFactory : PluginFactory
    {
        internal static PluginFactory Instance { get; private set; }

        public ExtractDataFactory()
        {
            Instance = this;
            Description = new PluginDescription("Indexing", "ExtractData", "Extract data", "Read the zones of the page", 1, 0);
        }

        /// <summary>
        /// New settings of the loaded plug-in (the designer adds them to a project).
        /// </summary>
        public static ExtractSettings MyCreateSettings()
        {
            return (ExtractSettings)Instance.CreateSettings();
        }

        public override Plugin CreateInstance(IService service)
        {
            return new ExtractData();
        }

        public override Settings CreateSettings()
        {
            return new ExtractDataSettings();
        }
    }

    /// <summary>
    /// The zones to read, written as a zones element inside the Plugin element.
    /// </summary>
    public class ExtractDataSettings : ExtractSettings
    {
        internal ExtractDataSettings()
            : base(ExtractDataFactory.Instance)
        {
        }

        public override void Read(XmlReader xml)
        {
            IsReading = true;
            try
            {
                BeginReading();
                if (xml.MoveToFirstAttribute())
                {
                    do
                        SetOption(xml.Name, xml.Value);
                    while (xml.MoveToNextAttribute());
                    xml.MoveToElement();
                }
                if (!xml.IsEmptyElement)
                {
                    var depth = xml.Depth;
                    while (xml.Read() && xml.Depth > depth)
                    {
                        if (xml.NodeType != XmlNodeType.Element)
                            continue;
                        if (xml.Name.Equals("zones", StringComparison.InvariantCultureIgnoreCase))
                            Zones.Read(xml, Zones);
                        else if (xml.Name.Equals("Condition", StringComparison.InvariantCultureIgnoreCase))
                            Condition = new BooleanExpression(xml.ReadElementContentAsString());
                    }
                }
                EndReading();
            }
            finally
            {
                IsReading = false;
            }
            IsModified = false;
        }

        public override void Write(XmlWriter xml)
        {
            Zones.Write(xml);
            base.Write(xml);
        }
    }

    internal class ExtractData : Plugin
    {
        public override PluginFactory Factory
        {
            get { return ExtractDataFactory.Instance; }
        }

        public override IPluginContext Begin(Settings settings)
        {
            return new IPluginContext(settings);
        }

        public override void Run(IPluginContext context)
        {
            var image = context.Stream.IpsxImage;
            ZoneCollection.ReadData(context.Stream.Global.Variables, context.Settings.Zones, image);
        }
    }
}
