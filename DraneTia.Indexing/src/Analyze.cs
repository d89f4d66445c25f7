using System.Linq;
using System.Xml;
using IDRSNET;
using IPSxCore;

namespace DraneTia
{
    /// <summary>
    /// Factory of the "Analyze" plug-in that the auto-learning flow adds (SydaDor Project
    /// GenerateDataFlowForAutoLearning): it learns each page's orientation into the summary.
    /// </summary>
    public class AnalyzeFactory : PluginFactory
    {
        public AnalyzeFactory()
        {
            Instance = this;
            Description = new PluginDescription("Indexing", "Analyze", "Analyze", "", 1, 0);
        }

        internal static PluginFactory Instance { get; private set; }

        public override Plugin CreateInstance(IService service) => new Analyze();

        public override Settings CreateSettings() => new AnalyzeSettings();
    }

    /// <summary>
    /// AutoLearning: the option the auto-learning flow gives; without it the plug-in does nothing.
    /// </summary>
    public class AnalyzeSettings : Settings
    {
        internal AnalyzeSettings() : base(AnalyzeFactory.Instance)
        {
        }

        public bool AutoLearning { get; set; }

        public override void Write(XmlWriter xml)
        {
            if (AutoLearning)
                xml.WriteAttributeString("autoLearning", true.ToString());
            base.Write(xml);
        }

        public override bool SetOption(string name, string value)
        {
            bool autoLearning;
            if (name.ToLower() != "autolearning" || !bool.TryParse(value, out autoLearning))
                return base.SetOption(name, value);
            AutoLearning = autoLearning;
            return true;
        }
    }

    internal class Analyze : Plugin
    {
        public override PluginFactory Factory => AnalyzeFactory.Instance;

        public override IPluginContext Begin(Settings settings) => new IPluginContext(settings);

        /// <summary>
        /// Sets the page's angle in the summary: the turn (0, 90, 180, 270 degrees clockwise) the
        /// image operations' AutoRotate gives the page.
        /// </summary>
        public override void Run(IPluginContext context)
        {
            var index = context.Stream.ImageIndex - 1;
            var image = context.Stream.IdrsImage;
            if (!((AnalyzeSettings)context.Settings).AutoLearning || index < 0 || image == null)
                return;
            var turned = image.Clone();
            using (var autoRotate = new CAutoRotate(Idrs.Instance))
                autoRotate.AutoRotate(turned);
            context.Stream.Global.Summary.GetPage(index).Angle = new[] { 0, 90, 180, 270 }.FirstOrDefault(angle =>
            {
                var rotated = image.Clone();
                using (var rotate = new CRotate(Idrs.Instance))
                    rotate.Rotate(rotated, angle);
                return rotated.Width == turned.Width && rotated.ImagePixels.PixelsBuffer.SequenceEqual(turned.ImagePixels.PixelsBuffer);
            });
        }
    }
}
