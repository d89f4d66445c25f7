/*
 * Image operations built as plug-in triples. A factory describes the operation and creates both
 * the plug-in and its settings. A settings class holds the options, writes them as attributes and
 * reads them back by name. A plug-in's Run takes the stream's image, changes or replaces it, and
 * stores the result back on the stream. Rotate, Binarize, Stamp and LineRemoval have settings of
 * their own; the rest share ImageOperationSettings and the ImageOperation plug-in, which gets a
 * delegate from its factory. Every Run returns without change when the stream has no image.
 */
using System.Xml;
using IDRSNET;
using IPSxCore;

namespace DraneTia
{
    // Image operations of the stack that the project generation adds by name (SydaDor Project:
    // AddRotation gives "Rotate" with an "Angle" option; the auto-learning option gives
    // "Binarize" with "AutoLearning"). Each runs on the stream's image.

    public class RotateFactory : PluginFactory
    {
        public RotateFactory()
        {
            // The settings constructor reads this static, so the factory must be built before any
            // RotateSettings.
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
        /// <summary>
        /// A new element rotates a quarter turn until an "angle" option says otherwise.
        /// </summary>
        private int _angle = 90;

        internal RotateSettings() : base(RotateFactory.Instance)
        {
        }

        /// <summary>
        /// Raises the change notification so a bound editor sees the new angle.
        /// </summary>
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
            // Written with the current culture's integer format, which int.TryParse in SetOption
            // reads back.
            xml.WriteAttributeString("angle", _angle.ToString());
        }

        public override bool SetOption(string name, string value)
        {
            int angle;
            // A name other than "angle", or an angle that is not an integer, goes to the base
            // settings, which decide whether the option is known.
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
            // Rotates the image object in place; the operation object is disposed after the single
            // call.
            using (var rotate = new CRotate(Idrs.Instance))
                rotate.Rotate(image, ((RotateSettings)context.Settings).Angle);
            // The rotated object is stored back as the stream's image.
            context.Stream.IdrsImage = image;
        }
    }

    public class BinarizeFactory : PluginFactory
    {
        public BinarizeFactory()
        {
            // As with Rotate, BinarizeSettings reads this static in its constructor.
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

        /// <summary>
        /// A marker only: Run does not read it.
        /// </summary>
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
            // Only a true flag is written, as "True", so a missing attribute means false.
            if (AutoLearning)
                xml.WriteAttributeString("autoLearning", true.ToString());
        }

        public override bool SetOption(string name, string value)
        {
            bool autoLearning;
            // Names match case-insensitively; bool.TryParse accepts "true" or "false" in any case,
            // and anything else goes to the base settings.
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
            // An image at 1 bit per pixel is already black and white and is left as it is.
            if (image == null || image.BitsPerPixel == 1)
                return;
            var bitonal = new CImage(Idrs.Instance);
            // The result goes into a new image, which then replaces the stream's image; the colour
            // source is not changed.
            IPSxCore.Binarize.DoBinarize(ref bitonal, image);
            context.Stream.IdrsImage = bitonal;
        }
    }
}

namespace DraneTia
{
    using System.Drawing;
    using IPSxCore.Expression;

    public class StampFactory : PluginFactory
    {
        public StampFactory()
        {
            // StampSettings reads this static in its constructor, so the factory must come first.
            Instance = this;
            Description = new PluginDescription("ImageProcessing", "Stamp", "Stamp", "", 1, 0);
        }

        internal static PluginFactory Instance { get; private set; }

        public override Plugin CreateInstance(IService service) => new Stamp();

        public override Settings CreateSettings() => new StampSettings();
    }

    /// <summary>
    /// A text stamp (SydaDor AddStamp: x, y, size, expression): the expression's value written at
    /// (x, y) pixels, a negative value counting from the right or bottom edge, size in points.
    /// </summary>
    public class StampSettings : Settings
    {
        internal StampSettings() : base(StampFactory.Instance)
        {
        }

        public int X { get; set; } = 10;

        public int Y { get; set; } = 10;

        /// <summary>
        /// In points: Run turns it into pixels through the image's resolution.
        /// </summary>
        public int Size { get; set; } = 8;

        /// <summary>
        /// Evaluated against the stream's variables on every Run, so each page can get a different
        /// text.
        /// </summary>
        public StringExpression Expression { get; set; } = new StringExpression();

        /// <summary>
        /// The stamp of a demonstration licence.
        /// </summary>
        public bool Demo { get; set; }

        public override object Clone()
        {
            var c = new StampSettings();
            c.CopyBase(this);
            c.X = X;
            c.Y = Y;
            c.Size = Size;
            // The expression is cloned so that the copy and the original can be edited
            // independently.
            c.Expression = (StringExpression)Expression.Clone();
            c.Demo = Demo;
            return c;
        }

        public override void Refactor(string oldValue, string newValue)
        {
            base.Refactor(oldValue, newValue);
            // The rename is passed on to the expression, so its text follows the same change as
            // the base settings.
            Expression.Refactor(oldValue, newValue);
        }

        public override void Write(XmlWriter xml)
        {
            xml.WriteAttributeString("x", X.ToString());
            xml.WriteAttributeString("y", Y.ToString());
            xml.WriteAttributeString("size", Size.ToString());
            // A missing expression text is written as an empty attribute.
            xml.WriteAttributeString("expression", Expression.Expression ?? string.Empty);
            // Only set flags are written, so a missing attribute means no demo stamp.
            if (Demo)
                xml.WriteAttributeString("demo", "1");
        }

        public override bool SetOption(string name, string value)
        {
            int number;
            switch (name.ToLower())
            {
                case "x":
                    // A non-integer value for x, y or size returns false and keeps the old value.
                    if (!int.TryParse(value, out number))
                        return false;
                    X = number;
                    return true;
                case "y":
                    if (!int.TryParse(value, out number))
                        return false;
                    Y = number;
                    return true;
                case "size":
                    if (!int.TryParse(value, out number))
                        return false;
                    Size = number;
                    return true;
                case "expression":
                    Expression = new StringExpression(value);
                    return true;
                case "demo":
                    // "1" or "true" in any case turns the stamp on; any other value turns it off
                    // and still counts as handled.
                    Demo = value == "1" || string.Equals(value, "true", System.StringComparison.InvariantCultureIgnoreCase);
                    return true;
            }
            // Names not handled here go to the base settings.
            return base.SetOption(name, value);
        }
    }

    internal class Stamp : Plugin
    {
        public override PluginFactory Factory => StampFactory.Instance;

        public override IPluginContext Begin(Settings settings) => new IPluginContext(settings);

        public override void Run(IPluginContext context)
        {
            var image = context.Stream.IdrsImage;
            if (image == null)
                return;
            var settings = (StampSettings)context.Settings;
            // The demo stamp always prints "Demo" and ignores the expression. An expression whose
            // value is not a string gives null, so nothing is stamped.
            var text = settings.Demo ? "Demo" : settings.Expression.Evaluate(context.Stream.Global.Variables, false) as string;
            if (string.IsNullOrEmpty(text))
                return;

            // Without a resolution the image is taken as 200 dpi.
            var resolution = image.Resolution > 0 ? image.Resolution : 200;
            // Points to pixels: size × dpi / 72, so 8 pt at 300 dpi is a 33.3-pixel font, and 22.2
            // pixels at the fallback of 200 dpi.
            using (var font = new Font(FontFamily.GenericSansSerif, settings.Size * resolution / 72f, GraphicsUnit.Pixel))
            {
                Size size;
                // The text is measured on a 1×1 scratch bitmap, so that the stamp bitmap can be
                // sized to fit it.
                using (var measure = new Bitmap(1, 1))
                using (var graphics = Graphics.FromImage(measure))
                    size = graphics.MeasureString(text, font).ToSize();
                // At least 1×1, because a bitmap with a zero side cannot be created.
                using (var stamp = new Bitmap(System.Math.Max(1, size.Width), System.Math.Max(1, size.Height)))
                {
                    using (var graphics = Graphics.FromImage(stamp))
                    {
                        // Black text on a white ground; OperationStackBase.Stamp places this
                        // bitmap at X, Y on the image and returns the new image.
                        graphics.Clear(Color.White);
                        graphics.DrawString(text, font, Brushes.Black, 0, 0);
                    }
                    context.Stream.IdrsImage = OperationStackBase.Stamp(image, stamp, settings.X, settings.Y);
                }
            }
        }
    }
}

namespace DraneTia
{
    using System.Drawing;
    using System.Drawing.Imaging;
    using System.Runtime.InteropServices;

    public class LineRemovalFactory : PluginFactory
    {
        public LineRemovalFactory()
        {
            // LineRemovalSettings reads this static in its constructor.
            Instance = this;
            Description = new PluginDescription("ImageProcessing", "LineRemoval", "Line removal", "", 1, 0);
        }

        internal static PluginFactory Instance { get; private set; }

        public override Plugin CreateInstance(IService service) => new LineRemoval();

        public override Settings CreateSettings() => new LineRemovalSettings();
    }

    /// <summary>
    /// Removal of the vertical and/or horizontal lines (SydaDor AddLineRemoval: Vertical, Horizontal).
    /// </summary>
    public class LineRemovalSettings : Settings
    {
        internal LineRemovalSettings() : base(LineRemovalFactory.Instance)
        {
        }

        /// <summary>
        /// Both directions are removed until the options turn one off.
        /// </summary>
        public bool Vertical { get; set; } = true;

        public bool Horizontal { get; set; } = true;

        public override object Clone()
        {
            var c = new LineRemovalSettings();
            c.CopyBase(this);
            c.Vertical = Vertical;
            c.Horizontal = Horizontal;
            return c;
        }

        public override void Write(XmlWriter xml)
        {
            // bool.ToString writes "True" or "False", which bool.TryParse in SetOption reads back.
            xml.WriteAttributeString("vertical", Vertical.ToString());
            xml.WriteAttributeString("horizontal", Horizontal.ToString());
        }

        public override bool SetOption(string name, string value)
        {
            bool parsed;
            switch (name.ToLower())
            {
                case "vertical":
                    // A value that is not a boolean returns false and keeps the old setting.
                    if (!bool.TryParse(value, out parsed))
                        return false;
                    Vertical = parsed;
                    return true;
                case "horizontal":
                    if (!bool.TryParse(value, out parsed))
                        return false;
                    Horizontal = parsed;
                    return true;
            }
            // Unknown names go to the base settings.
            return base.SetOption(name, value);
        }
    }

    /// <summary>
    /// A dark run at least one inch long along a row (horizontal line) or a column (vertical line)
    /// is a line: it is painted white.
    /// </summary>
    internal class LineRemoval : Plugin
    {
        public override PluginFactory Factory => LineRemovalFactory.Instance;

        public override IPluginContext Begin(Settings settings) => new IPluginContext(settings);

        public override void Run(IPluginContext context)
        {
            var image = context.Stream.IdrsImage;
            if (image == null)
                return;
            var settings = (LineRemovalSettings)context.Settings;
            // The shortest line is one inch in pixels: 300 pixels at 300 dpi, or 200 when the
            // resolution is unknown.
            var minimum = (int)(image.Resolution > 0 ? image.Resolution : 200);
            // Kept so that the result is converted back to the source's colour depth after the
            // work is done in 24-bit colour.
            var bpp = (int)image.BitsPerPixel;

            // Drawing the converted image into a new 24-bit bitmap gives every source format the
            // same three-bytes-per-pixel layout that the loops index.
            using (var source = IPSxCore.Image.Convert(image))
            using (var bitmap = new Bitmap(source.Width, source.Height, PixelFormat.Format24bppRgb))
            {
                bitmap.SetResolution(source.HorizontalResolution, source.VerticalResolution);
                using (var graphics = Graphics.FromImage(bitmap))
                    graphics.DrawImage(source, 0, 0, source.Width, source.Height);

                // The locked bits are copied to a managed array. Rows can be padded beyond width ×
                // 3 bytes, so every offset is computed with Stride.
                var data = bitmap.LockBits(new Rectangle(0, 0, bitmap.Width, bitmap.Height), ImageLockMode.ReadWrite, PixelFormat.Format24bppRgb);
                var pixels = new byte[data.Stride * data.Height];
                Marshal.Copy(data.Scan0, pixels, 0, pixels.Length);
                var width = data.Width;
                var height = data.Height;
                // The dark map is built once from the untouched pixels. The vertical pass
                // therefore still sees pixels the horizontal pass has whitened as dark, and a line
                // crossing another line is found in both directions.
                var dark = new bool[width * height];
                for (var y = 0; y < height; y++)
                    for (var x = 0; x < width; x++)
                    {
                        var i = y * data.Stride + x * 3;
                        // Dark means the three bytes sum below 384, an average below 128: (100,
                        // 120, 90) sums to 310 and is dark, while (130, 130, 130) sums to 390 and
                        // is not.
                        dark[y * width + x] = pixels[i] + pixels[i + 1] + pixels[i + 2] < 384;
                    }

                if (settings.Horizontal)
                    for (var y = 0; y < height; y++)
                        Clear(pixels, dark, minimum, x => y * width + x, x => y * data.Stride + x * 3, width);
                if (settings.Vertical)
                    for (var x = 0; x < width; x++)
                        Clear(pixels, dark, minimum, y => y * width + x, y => y * data.Stride + x * 3, height);

                // The pixels are written back before UnlockBits, because the Scan0 pointer is only
                // valid while the bits are locked.
                Marshal.Copy(pixels, 0, data.Scan0, pixels.Length);
                bitmap.UnlockBits(data);

                // The result is rebuilt at the source's bits per pixel and takes its resolution.
                var result = IPSxCore.Image.Create(bitmap, bpp);
                result.Resolution = image.Resolution;
                context.Stream.IdrsImage = result;
            }
        }

        /// <summary>
        /// Whitens the dark runs of one row or column that are at least minimum long.
        /// </summary>
        private static void Clear(byte[] pixels, bool[] dark, int minimum, System.Func<int, int> cell, System.Func<int, int> pixel, int length)
        {
            // -1 means no dark run is open.
            var start = -1;
            // k runs one past the end, and that extra step counts as not dark, so a run that
            // reaches the last pixel is still closed and measured.
            for (var k = 0; k <= length; k++)
            {
                var isDark = k < length && dark[cell(k)];
                if (isDark && start < 0)
                    start = k;
                if (!isDark && start >= 0)
                {
                    // Example: with a length of 10 and a minimum of 4, dark cells 6 to 9 open at k
                    // = 6 and close at k = 10; 10 - 6 = 4, so pixels 6 to 9 turn white, while a
                    // run of 3 would stay.
                    if (k - start >= minimum)
                        for (var j = start; j < k; j++)
                        {
                            var i = pixel(j);
                            // All three bytes are set to 255, which makes the pixel white.
                            pixels[i] = pixels[i + 1] = pixels[i + 2] = 255;
                        }
                    start = -1;
                }
            }
        }
    }
}

namespace DraneTia
{
    using System;

    // The other image operations that the designer (IPSxDesigner AddImageOperationControl) and the project
    // generation (SydaDor Project) add by name. None has options or an editor of its own: each runs
    // its imaging SDK operation on the stream's image.

    public class ContrastBrightnessFactory : PluginFactory
    {
        public ContrastBrightnessFactory()
        {
            // Unlike the operations above, these factories keep no static Instance: they pass
            // themselves to the plug-in and to the settings.
            Description = new PluginDescription("ImageProcessing", "ContrastBrightness", "Contrast and brightness", "", 1, 0);
        }

        /// <summary>
        /// Each plug-in gets its own delegate; the operation object is created and disposed on
        /// every Run.
        /// </summary>
        public override Plugin CreateInstance(IService service) => new ImageOperation(this, image =>
        {
            using (var operation = new CContrastBrightness(Idrs.Instance))
                operation.Adjust(image);
        });

        public override Settings CreateSettings() => new ImageOperationSettings(this);
    }

    public class NegativeFactory : PluginFactory
    {
        public NegativeFactory()
        {
            Description = new PluginDescription("ImageProcessing", "Negative", "Negative", "", 1, 0);
        }

        public override Plugin CreateInstance(IService service) => new ImageOperation(this, image =>
        {
            using (var operation = new CNegative(Idrs.Instance))
                operation.Negative(image);
        });

        public override Settings CreateSettings() => new ImageOperationSettings(this);
    }

    public class GreyscaleFactory : PluginFactory
    {
        public GreyscaleFactory()
        {
            Description = new PluginDescription("ImageProcessing", "Greyscale", "Greyscale", "", 1, 0);
        }

        public override Plugin CreateInstance(IService service) => new ImageOperation(this, image =>
        {
            using (var operation = new CGreyscale(Idrs.Instance))
                operation.Greyscale(image);
        });

        public override Settings CreateSettings() => new ImageOperationSettings(this);
    }

    public class ColorDropFactory : PluginFactory
    {
        public ColorDropFactory()
        {
            Description = new PluginDescription("ImageProcessing", "ColorDrop", "Color dropout", "", 1, 0);
        }

        public override Plugin CreateInstance(IService service) => new ImageOperation(this, image =>
        {
            using (var operation = new CColorDrop(Idrs.Instance))
                operation.ColorDrop(image);
        });

        public override Settings CreateSettings() => new ImageOperationSettings(this);
    }

    public class AutoRotateFactory : PluginFactory
    {
        public AutoRotateFactory()
        {
            Description = new PluginDescription("ImageProcessing", "AutoRotate", "Auto rotate", "", 1, 0);
        }

        public override Plugin CreateInstance(IService service) => new ImageOperation(this, image =>
        {
            using (var operation = new CAutoRotate(Idrs.Instance))
                operation.AutoRotate(image);
        });

        public override Settings CreateSettings() => new ImageOperationSettings(this);
    }

    public class DeskewFactory : PluginFactory
    {
        public DeskewFactory()
        {
            Description = new PluginDescription("ImageProcessing", "Deskew", "Deskew", "", 1, 0);
        }

        public override Plugin CreateInstance(IService service) => new ImageOperation(this, image =>
        {
            using (var operation = new CDeskew(Idrs.Instance))
                operation.Deskew(image);
        });

        public override Settings CreateSettings() => new ImageOperationSettings(this);
    }

    public class DespeckleFactory : PluginFactory
    {
        public DespeckleFactory()
        {
            Description = new PluginDescription("ImageProcessing", "Despeckle", "Despeckle", "", 1, 0);
        }

        public override Plugin CreateInstance(IService service) => new ImageOperation(this, image =>
        {
            using (var operation = new CDespeckle(Idrs.Instance))
                operation.Despeckle(image);
        });

        public override Settings CreateSettings() => new ImageOperationSettings(this);
    }

    public class BlackBorderRemovalFactory : PluginFactory
    {
        public BlackBorderRemovalFactory()
        {
            Description = new PluginDescription("ImageProcessing", "BlackBorderRemoval", "Black border removal", "", 1, 0);
        }

        public override Plugin CreateInstance(IService service) => new ImageOperation(this, image =>
        {
            using (var operation = new CBlackBorderRemoval(Idrs.Instance))
                operation.Remove(image);
        });

        public override Settings CreateSettings() => new ImageOperationSettings(this);
    }

    public class PunchHoleRemovalFactory : PluginFactory
    {
        public PunchHoleRemovalFactory()
        {
            Description = new PluginDescription("ImageProcessing", "PunchHoleRemoval", "Punch hole removal", "", 1, 0);
        }

        public override Plugin CreateInstance(IService service) => new ImageOperation(this, image =>
        {
            using (var operation = new CPunchHoleRemoval(Idrs.Instance))
                operation.Remove(image);
        });

        public override Settings CreateSettings() => new ImageOperationSettings(this);
    }

    public class DitherRemovalFactory : PluginFactory
    {
        public DitherRemovalFactory()
        {
            Description = new PluginDescription("ImageProcessing", "DitherRemoval", "Dither removal", "", 1, 0);
        }

        public override Plugin CreateInstance(IService service) => new ImageOperation(this, image =>
        {
            using (var operation = new CDitherRemoval(Idrs.Instance))
                operation.Remove(image);
        });

        public override Settings CreateSettings() => new ImageOperationSettings(this);
    }

    /// <summary>
    /// Halves the width, height and resolution of the image.
    /// </summary>
    public class DownscaleFactory : PluginFactory
    {
        public DownscaleFactory()
        {
            Description = new PluginDescription("ImageProcessing", "Downscale", "Downscale", "", 1, 0);
        }

        public override Plugin CreateInstance(IService service) => new ImageOperation(this, image =>
        {
            // Resizes to 50 percent; halving the resolution as well keeps the page's size in
            // inches. For example, 2480 × 3508 at 300 dpi becomes 1240 × 1754 at 150 dpi.
            using (var operation = new CResize(Idrs.Instance))
                operation.Resize(image, 50);
            image.Resolution /= 2;
        });

        public override Settings CreateSettings() => new ImageOperationSettings(this);
    }

    public class PerspectiveFactory : PluginFactory
    {
        public PerspectiveFactory()
        {
            Description = new PluginDescription("ImageProcessing", "Perspective", "Perspective", "", 1, 0);
        }

        public override Plugin CreateInstance(IService service) => new ImageOperation(this, image =>
        {
            using (var operation = new CPerspective(Idrs.Instance))
                operation.Correct(image);
        });

        public override Settings CreateSettings() => new ImageOperationSettings(this);
    }

    /// <summary>
    /// The settings of an operation without options: what every plug-in's settings have.
    /// </summary>
    public class ImageOperationSettings : Settings
    {
        /// <summary>
        /// Holds only the factory, which links the settings to their operation.
        /// </summary>
        internal ImageOperationSettings(PluginFactory factory) : base(factory)
        {
        }
    }

    /// <summary>
    /// Runs the factory's operation on the stream's image, in place.
    /// </summary>
    internal class ImageOperation : Plugin
    {
        /// <summary>
        /// The factory that created this plug-in, returned as its Factory, so that one class serves
        /// every operation without options.
        /// </summary>
        private readonly PluginFactory _factory;
        /// <summary>
        /// Changes the image it is given in place.
        /// </summary>
        private readonly Action<CImage> _operation;

        public ImageOperation(PluginFactory factory, Action<CImage> operation)
        {
            _factory = factory;
            _operation = operation;
        }

        public override PluginFactory Factory => _factory;

        public override IPluginContext Begin(Settings settings) => new IPluginContext(settings);

        public override void Run(IPluginContext context)
        {
            var image = context.Stream.IdrsImage;
            if (image == null)
                return;
            // The delegate works on the stream's own image object, which is then stored back as
            // the stream's image.
            _operation(image);
            context.Stream.IdrsImage = image;
        }
    }
}
