using System;
using IPSxCore;

// ReSharper disable once BadNamespaceBrackets
namespace DraneTia
{
    public class ExtractBlankFactory : PluginFactory
    {
        public ExtractBlankFactory()
        {
            Instance = this;
            Description = new PluginDescription("Indexing", "ExtractBlank", "Extract blank", "", 1, 0);
        }

        internal static PluginFactory Instance { get; private set; }

        public override Plugin CreateInstance(IService service)
        {
            return new ExtractBlank();
        }

        public override Settings CreateSettings()
        {
            return new ExtractBlankSettings();
        }
    }

    public class ExtractBlankSettings : Settings
    {
        internal ExtractBlankSettings() : base(ExtractBlankFactory.Instance)
        {
        }

        /// <summary>
        /// Set by the auto-learning flow: the result also goes to the page's entry of the scan
        /// summary, which the auto-learning wizard reads.
        /// </summary>
        public bool AutoLearning { get; private set; }

        public override bool SetOption(string name, string value)
        {
            if (!name.Equals("autolearning", StringComparison.InvariantCultureIgnoreCase))
                return base.SetOption(name, value);
            bool bValue;
            if (!Boolean.TryParse(value, out bValue))
                return false;
            AutoLearning = bValue;
            return true;
        }
    }

    /// <summary>
    /// Sets Image.IsBlank when the image holds (almost) no black pixel, and Page.IsBlank when
    /// every image of the page so far is blank.
    /// </summary>
    class ExtractBlank : Plugin
    {
        /// <summary>
        /// An image is blank below one black pixel in a thousand, counted inside a 5% margin (the
        /// edges of a scan are often dark).
        /// </summary>
        const int MaxBlackPerThousand = 1;
        const int MarginPercent = 5;

        public override PluginFactory Factory
        {
            get { return ExtractBlankFactory.Instance; }
        }

        public override IPluginContext Begin(Settings settings)
        {
            return new IPluginContext(settings);
        }

        public override void Run(IPluginContext context)
        {
            var stream = context.Stream;
            if (stream.Global.Image == null)
                return;

            var blank = IsBlank(stream.IdrsImage);
            var variables = stream.Global.Variables;
            variables["Image.IsBlank"] = blank;
            // The rear side of a sheet is blank as a page only when its front was blank too.
            variables["Page.IsBlank"] = blank && (stream.Global.Image.Node.IsFront || variables["Page.IsBlank"] as bool? == true);

            if (!((ExtractBlankSettings)context.Settings).AutoLearning)
                return;
            // ImageIndex is 1-based; a missing page summary is appended.
            var index = stream.ImageIndex - 1;
            if (index < 0)
                return;
            stream.Global.Summary.GetPage(index).IsBlank = blank;
        }

        static bool IsBlank(IDRSNET.CImage source)
        {
            if (source == null)
                return false;
            var image = source;
            if (image.BitsPerPixel > 1)
            {
                image = new IDRSNET.CImage(Idrs.Instance);
                Binarize.DoBinarize(ref image, source);
            }
            // One bit a pixel, a set bit is black, rows padded to whole bytes.
            var buffer = image.ImagePixels.PixelsBuffer;
            int width = (int)image.Width, height = (int)image.Height;
            if (buffer == null || width == 0 || height == 0)
                return false;
            var stride = buffer.Length / height;
            int left = width * MarginPercent / 100, top = height * MarginPercent / 100;
            long black = 0, total = 0;
            for (var y = top; y < height - top; y++)
            {
                for (var x = left; x < width - left; x++)
                {
                    if ((buffer[y * stride + (x >> 3)] & (0x80 >> (x & 7))) != 0)
                        black++;
                }
                total += width - 2 * left;
            }
            if (image != source)
                image.Dispose();
            return black * 1000 <= total * MaxBlackPerThousand;
        }
    }
}
