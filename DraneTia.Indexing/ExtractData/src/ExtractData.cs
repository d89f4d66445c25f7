using System;
using System.Xml;
using IDRSNET;
using IdrsRect;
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
    /// The zones to read, written as a zones element inside the Plugin element. AutoLearning (the
    /// auto-learning flow's option) lists the barcodes of each page in the summary instead.
    /// </summary>
    public class ExtractDataSettings : ExtractSettings
    {
        internal ExtractDataSettings()
            : base(ExtractDataFactory.Instance)
        {
        }

        public bool AutoLearning { get; set; }

        public override bool SetOption(string name, string value)
        {
            bool autoLearning;
            if (name.ToLower() != "autolearning" || !bool.TryParse(value, out autoLearning))
                return base.SetOption(name, value);
            AutoLearning = autoLearning;
            return true;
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
            if (AutoLearning)
                xml.WriteAttributeString("autoLearning", true.ToString());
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

        /// <summary>
        /// The engine reads the page, then each zone takes what lies in it before the zones'
        /// values are published; in auto-learning the page's barcodes go to the summary instead.
        /// </summary>
        public override void Run(IPluginContext context)
        {
            var image = context.Stream.IpsxImage;
            using (var page = new CPage(context.Stream.IdrsImage))
            {
                new CPageRecognition(Idrs.Instance).RecognizePage(page);
                if (((ExtractDataSettings)context.Settings).AutoLearning)
                {
                    AddBarCodes(context, page);
                    return;
                }
                foreach (var zone in context.Settings.Zones)
                    zone.RefreshStatusDuringRead(page);
                ZoneCollection.ReadData(context.Stream.Global.Variables, context.Settings.Zones, image);
            }
        }

        /// <summary>
        /// Each barcode of the page joins the page's summary: its type (a patch code as its
        /// negated patch) and its rectangle in 1/100 inch, as a zone holds it.
        /// </summary>
        private static void AddBarCodes(IPluginContext context, CPage page)
        {
            var index = context.Stream.ImageIndex - 1;
            if (index < 0)
                return;
            var summary = context.Stream.Global.Summary.GetPage(index);
            foreach (var barcode in page.PageContent.Metadata.Barcodes)
            {
                IdrsPatch.Patch patch;
                if (barcode.BarcodeType != BarcodeType.BARCODE_TYPE_PATCHCODE || !Enum.TryParse(barcode.Value, out patch))
                    patch = IdrsPatch.Patch.Type_None;
                var rect = barcode.BoundingBox.ToIps();
                rect.ConvertToCentiInch((int)page.Resolution);
                summary.BarCodes.Add(new Summary.BarCodeSummary
                {
                    Type = patch == IdrsPatch.Patch.Type_None ? barcode.BarcodeType : default(BarcodeType),
                    Patch = -(int)patch,
                    BoundingRect = rect,
                });
            }
        }
    }
}
