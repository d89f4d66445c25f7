namespace DraneTia
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Xml;
    using IPSxCore;

    public class InputStorageFactory : PluginFactory
    {
        public InputStorageFactory()
        {
            Instance = this;
            Description = new PluginDescription("Input", "InputStorage", "Input storage", "Read the pages of the stored batch", 1, 0);
        }

        internal static PluginFactory Instance { get; private set; }

        public override Plugin CreateInstance(IService service)
        {
            return new InputStorage();
        }

        public override Settings CreateSettings()
        {
            return new InputStorageSettings();
        }
    }

    /// <summary>
    /// Which stored images are read: "All", or for "Auto" (rescan) one image of each page side,
    /// the processed one rather than the original.
    /// </summary>
    public class InputStorageSettings : Settings
    {
        internal InputStorageSettings() : base(InputStorageFactory.Instance)
        {
        }

        /// <summary>
        /// "All", in any case, reads every image; any other value takes one image per page side.
        /// </summary>
        public string ImageType { get; set; } = "All";

        public override object Clone()
        {
            var settings = new InputStorageSettings();
            settings.CopyBase(this);
            settings.ImageType = ImageType;
            return settings;
        }

        public override bool SetOption(string name, string value)
        {
            if (name.ToLower() != "imagetype")
                return base.SetOption(name, value);
            ImageType = value;
            return true;
        }

        public override void Write(XmlWriter xml)
        {
            // Null is written as "All".
            xml.WriteAttributeString("imageType", ImageType ?? "All");
            base.Write(xml);
        }
    }

    /// <summary>
    /// Reads the images of the batch the flow was prepared with (GlobalContext.Input): each pass
    /// hands the next one to the stream, which takes it as it is stored.
    /// </summary>
    internal class InputStorage : Plugin
    {
        public override PluginFactory Factory => InputStorageFactory.Instance;

        public override IPluginContext Begin(Settings settings)
        {
            return new Context(settings);
        }

        public override void Run(IPluginContext context)
        {
            ((Context)context).Run();
        }

        private class Context : IPluginContext
        {
            private Queue<Image> _images;

            public Context(Settings settings) : base(settings)
            {
            }

            public void Run()
            {
                if (_images == null)
                {
                    // Set once, before the queue is built. StopReadingStorage undoes it when the
                    // queue runs dry.
                    Stream.Global.IsReadingStorage = true;
                    // Without an input batch the output batch is read.
                    _images = new Queue<Image>(GetImages(Stream.Global.Input ?? Stream.Global.Output));
                }

                if (_images.Count == 0)
                {
                    Stream.StopReadingStorage();
                    Stream.Status = StreamContext.StatusStop;
                    return;
                }

                // The run index of the last image of the image's document, which IsLastImage reads.
                var image = _images.Dequeue();
                // Only the images directly following in the queue count. Example: ImageIndex 4
                // with two more images of the same folder next gives 4 + 1 + 2 = 7.
                Stream.Global.ImageTotalCount = Stream.Global.ImageIndex + 1 + _images.TakeWhile(i => i.Node.GetFolder() == image.Node.GetFolder()).Count();
                Stream.SetImage(image, true);
            }

            private IEnumerable<Image> GetImages(Node root)
            {
                if (root == null)
                    return Enumerable.Empty<Image>();

                // Deleted nodes and items that are not images are skipped.
                var images = root.Descendants().Where(n => n.Type == ItemType.Image && !n.IsDeleted).Select(n => n.Item as Image).Where(i => i != null);
                if (string.Equals(((InputStorageSettings)Settings).ImageType, "All", System.StringComparison.InvariantCultureIgnoreCase))
                    return images.ToList();

                // Groups keep the order in which their first image appears. From each group the
                // first non-original image is taken, else the first one.
                return images.GroupBy(i => new { i.Node.Parent, i.Node.IsRear })
                    .Select(g => g.FirstOrDefault(i => !i.IsOriginal) ?? g.First())
                    .ToList();
            }
        }
    }
}
