using System.Xml;
using IDRSNET;
using IPSxCore;

namespace DraneTia
{
    // Image operations of the stack that the project generation adds by name (021 Project:
    // AddRotation gives "Rotate" with an "Angle" option; the auto-learning option gives
    // "Binarize" with "AutoLearning"). Each runs on the stream's image.

    public class RotateFactory : PluginFactory
    {
        public RotateFactory()
        {
            Instance = this;
            Description = new PluginDescription("ImageProcessing", "Rotate", "Rotate", "", 1, 0);
        }

        internal static PluginFactory Instance { get; private set; }

        public override Plugin CreateInstance(IService service) => new Rotate();

        public override Settings CreateSettings() => new RotateSettings();
    }

    /// <summary>
    /// A fixed rotation, clockwise in degrees.
    /// </summary>
    public class RotateSettings : Settings
    {
        private int _angle = 90;

        internal RotateSettings() : base(RotateFactory.Instance)
        {
        }

        public int Angle { get => _angle; set { _angle = value; OnPropertyChanged(nameof(Angle)); } }

        public override object Clone()
        {
            var c = new RotateSettings();
            c.CopyBase(this);
            c._angle = _angle;
            return c;
        }

        public override void Write(XmlWriter xml)
        {
            xml.WriteAttributeString("angle", _angle.ToString());
        }

        public override bool SetOption(string name, string value)
        {
            int angle;
            if (name.ToLower() != "angle" || !int.TryParse(value, out angle))
                return base.SetOption(name, value);
            Angle = angle;
            return true;
        }
    }

    internal class Rotate : Plugin
    {
        public override PluginFactory Factory => RotateFactory.Instance;

        public override IPluginContext Begin(Settings settings) => new IPluginContext(settings);

        public override void Run(IPluginContext context)
        {
            var image = context.Stream.IdrsImage;
            if (image == null)
                return;
            using (var rotate = new CRotate(Idrs.Instance))
                rotate.Rotate(image, ((RotateSettings)context.Settings).Angle);
            context.Stream.IdrsImage = image;
        }
    }

    public class BinarizeFactory : PluginFactory
    {
        public BinarizeFactory()
        {
            Instance = this;
            Description = new PluginDescription("ImageProcessing", "Binarize", "Binarize", "", 1, 0);
        }

        internal static PluginFactory Instance { get; private set; }

        public override Plugin CreateInstance(IService service) => new Binarize();

        public override Settings CreateSettings() => new BinarizeSettings();
    }

    /// <summary>
    /// Turns the image black and white. AutoLearning marks the element the auto-learning option
    /// added (the stack then records the colour of each scanned page).
    /// </summary>
    public class BinarizeSettings : Settings
    {
        internal BinarizeSettings() : base(BinarizeFactory.Instance)
        {
        }

        public bool AutoLearning { get; set; }

        public override object Clone()
        {
            var c = new BinarizeSettings();
            c.CopyBase(this);
            c.AutoLearning = AutoLearning;
            return c;
        }

        public override void Write(XmlWriter xml)
        {
            if (AutoLearning)
                xml.WriteAttributeString("autoLearning", true.ToString());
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

    internal class Binarize : Plugin
    {
        public override PluginFactory Factory => BinarizeFactory.Instance;

        public override IPluginContext Begin(Settings settings) => new IPluginContext(settings);

        public override void Run(IPluginContext context)
        {
            var image = context.Stream.IdrsImage;
            if (image == null || image.BitsPerPixel == 1)
                return;
            var bitonal = new CImage(Idrs.Instance);
            IPSxCore.Binarize.DoBinarize(ref bitonal, image);
            context.Stream.IdrsImage = bitonal;
        }
    }
}
