/*
 * Provides a plugin that saves each kept page as its own image file. The factory builds the
 * settings, the plugin and one of three per-format edit controls. The settings hold the output
 * folder, format, JPEG quality and a TIFF compression for 1-bit pages and one for other pages, and
 * they are read and written as XML attributes and named options. Run is called once per image: it
 * resets the count at the first index, updates progress, and hands AddImage to the stream unless
 * the page is skipped. AddImage builds the path, registers it, saves, and then updates the count
 * variables.
 */
namespace DraneTia
{
    using System;
    using System.Xml;
    using System.Xml.XPath;
    using System.Windows;
    using System.IO;
    using IPSxCore;
    using RenvaVel;
    using IdrsImage;
    using TiffCompression = IDRSNET.TiffCompression;

    public class OutputImageFileFactory : PluginFactory
    {
        public OutputImageFileFactory()
        {
            // The constructor sets Instance, so a factory must be constructed before any settings
            // object or plugin's Factory is used; a later construction replaces it.
            Instance = this;
            base.Description = new PluginDescription("Output", "OutputImageFile", "Output image file", "Output pages in popular Images file formats", 1, 0);
        }

        internal static PluginFactory Instance { get; private set; }

        public override Plugin CreateInstance(IPSxCore.IService service)
        {
            return new OutputImageFile();
        }

        public override Settings CreateSettings()
        {
            return new OutputImageFileSettings();
        }

        /// <summary>
        /// Both the plain and the "IPSx"-prefixed names match without regard to case; any other
        /// parameter gives no control.
        /// </summary>
        public override System.Windows.Controls.Control CreateUserInterface(Settings settings, object parameter = null)
        {
            // A parameter that is not a string becomes null and matches none of these names, so it
            // falls through to the null return.
            if (string.Equals(parameter as string, "OutputImageTifControl", StringComparison.InvariantCultureIgnoreCase) ||
                string.Equals(parameter as string, "IPSxOutputImageTifControl", StringComparison.InvariantCultureIgnoreCase))
            {
                // The settings are passed with as, so a settings object of another type arrives as
                // null.
                return new OutputImageTifControl(settings as OutputImageFileSettings);
            }
            if (string.Equals(parameter as string, "OutputImageJpgControl", StringComparison.InvariantCultureIgnoreCase) ||
                string.Equals(parameter as string, "IPSxOutputImageJpgControl", StringComparison.InvariantCultureIgnoreCase))
            {
                return new OutputImageJpgControl(settings as OutputImageFileSettings);
            }
            if (string.Equals(parameter as string, "OutputImagePngControl", StringComparison.InvariantCultureIgnoreCase) ||
                string.Equals(parameter as string, "IPSxOutputImagePngControl", StringComparison.InvariantCultureIgnoreCase))
            {
                return new OutputImagePngControl(settings as OutputImageFileSettings);
            }
            return null;
        }
    }

    public class OutputImageFileSettings : Settings
    {
        #region Defines

        /// <summary>
        /// Format is both the suffix of each file name and the key that picks the extension in
        /// AddImage.
        /// </summary>
        private string _format;

        /// <summary>
        /// Both BeginReading and Write use this constant, so the default stays in one place.
        /// </summary>
        public const uint DefautJpegQuality = 75;

        /// <summary>
        /// No initializer: both compressions start at the enum's default until set.
        /// </summary>
        private TiffCompression _tiffColorCompression;
        private TiffCompression _tiffBlackAndWhiteCompression;
        /// <summary>
        /// The quality starts at the shared default, the same one that BeginReading restores.
        /// </summary>
        private uint _jpegQuality = DefautJpegQuality;

        #endregion

        #region Properties

        /// <summary>
        /// This is the folder that every output path is combined into; only SetOption("output") and
        /// Clone assign it.
        /// </summary>
        public string Output { get; private set; }

        public string Format
        {
            get { return _format; }
            set { _format = value; OnPropertyChanged("Format"); }
        }

        public uint JpegQuality
        {
            get { return _jpegQuality; }
            set { _jpegQuality = value; OnPropertyChanged("JpegQuality"); }
        }

        public TiffCompression TiffColorCompression
        {
            get { return _tiffColorCompression; }
            set { _tiffColorCompression = value; OnPropertyChanged("TiffColorCompression"); }
        }

        public TiffCompression TiffBlackAndWhiteCompression
        {
            get { return _tiffBlackAndWhiteCompression; }
            set { _tiffBlackAndWhiteCompression = value; OnPropertyChanged("TiffBlackAndWhiteCompression"); }
        }

        /// <summary>
        /// When no icon string is set, the entry shows its Format, for example "png".
        /// </summary>
        override public string IconString
        {
            get
            {
                if (!string.IsNullOrWhiteSpace(iconString))
                {
                    return iconString;
                }
                else
                {
                    return Format;
                }
            }
            set
            {
                base.IconString = value;
            }

        }


        #endregion

        #region Methods

        internal OutputImageFileSettings()
            : base(OutputImageFileFactory.Instance)
        {
        }

        /// <summary>
        /// Output can be set in the initializer because its private setter is reachable inside the
        /// class; CopyBase then copies the base fields from the source.
        /// </summary>
        public override object Clone()
        {
            OutputImageFileSettings that = new OutputImageFileSettings
            {
                Format = this.Format,
                JpegQuality = this.JpegQuality,
                TiffColorCompression = this.TiffColorCompression,
                TiffBlackAndWhiteCompression = this.TiffBlackAndWhiteCompression,
                Output = this.Output
            };

            that.CopyBase(this);

            return that;
        }

        /// <summary>
        /// Only the quality is reset, because Write leaves it out at 75; the compressions keep
        /// whatever values the object already holds.
        /// </summary>
        public override void BeginReading()
        {
            JpegQuality = DefautJpegQuality;
        }

        /// <summary>
        /// Only non-default values are written; Raw compressions and quality 75 are left out.
        /// </summary>
        public override void Write(XmlWriter xml)
        {
            xml.WriteAttributeString("format", Format);
            if (JpegQuality != DefautJpegQuality)
            {
                xml.WriteAttributeString("jpegQuality", JpegQuality.ToString());
            }
            // Here Raw counts as the default and is not written, unlike the advanced settings,
            // where Jpeg and Group4 are the defaults.
            if (TiffColorCompression != TiffCompression.Raw)
            {
                xml.WriteAttributeString("tiffColorCompression", TiffColorCompression.ToString());
            }
            if (TiffBlackAndWhiteCompression != TiffCompression.Raw)
            {
                xml.WriteAttributeString("tiffBlackAndWhiteCompression", TiffBlackAndWhiteCompression.ToString());
            }
        }

        public override bool SetOption(string name, string value)
        {
            bool retval = false;

            // Lowercasing makes option names case-insensitive; a null name throws at this point.
            string sName = name.ToLower();

            switch (sName)
            {
                case "output":
                    Output = value;
                    retval = true;
                    break;
                case "format":
                    Format = value;
                    retval = true;
                    break;
                case "jpegquality":
                    uint quality;
                    // A value that does not parse or that is above 100 leaves the quality
                    // unchanged and returns false.
                    if (!uint.TryParse(value, out quality) || quality > 100)
                    {
                        break;
                    }
                    JpegQuality = quality;
                    retval = true;
                    break;
                case "tiffcompression":
                    // One parsed value sets both compressions; a later specific option can
                    // override either one.
                    TiffBlackAndWhiteCompression = TiffColorCompression = TiffCompressionHelper.Parse(value);
                    retval = true;
                    break;
                case "tiffcolorcompression":
                    TiffColorCompression = TiffCompressionHelper.Parse(value);
                    retval = true;
                    break;
                case "tiffblackandwhitecompression":
                    TiffBlackAndWhiteCompression = TiffCompressionHelper.Parse(value);
                    retval = true;
                    break;
            }

            // Unknown option names return false.
            return retval;
        }

        #endregion
    }

    public class OutputImageFile : Plugin
    {
        #region Properties

        /// <summary>
        /// Each instance reports the one shared factory.
        /// </summary>
        public override PluginFactory Factory
        {
            get { return OutputImageFileFactory.Instance; }
        }

        #endregion

        #region Context

        private class Context : IPluginContext
        {
            #region Defines

            /// <summary>
            /// Counts the files saved successfully in this run; it feeds the OutImageIndex and
            /// Image.Count variables.
            /// </summary>
            private int _imageCount = 0;

            #endregion

            #region Methods

            public Context(Settings settings)
                : base(settings)
            {
            }

            /// <summary>
            /// Saves each kept page to its own file; returns false on a null image or a failed
            /// save.
            /// </summary>
            private bool AddImage(Image image)
            {
                if (image == null)
                {
                    return false;
                }

                // The cast assumes the settings were created by this plugin's factory.
                OutputImageFileSettings settings = (OutputImageFileSettings)Settings;

                // For example "<guid>_3.jpg" from the document guid, image index and Format.
                string path = Path.Combine(settings.Output, Stream.Global.Document.Guid + "_" + Stream.Global.ImageIndex + "." + settings.Format);

                // The format is matched case-sensitively, so "JPG" falls to .bmp and "x.JPG"
                // becomes "x.JPG.bmp".
                string extension;
                // "auto" gives .tif for 1-bit images and .jpg otherwise; an unknown format gives
                // .bmp.
                switch (settings.Format)
                {
                    case "auto":
                        extension = (image.BitsPerPixel == 1 ? ".tif" : ".jpg");
                        break;
                    case "jpg":
                        extension = ".jpg";
                        break;
                    case "tif":
                        extension = ".tif";
                        break;
                    case "bmp":
                        extension = ".bmp";
                        break;
                    case "png":
                        extension = ".png";
                        break;
                    default:
                        extension = ".bmp";
                        break;
                }

                // The extension is added only when the path lacks it, so "jpg" format gives
                // "x.jpg", not "x.jpg.jpg"; "auto" gives "x.auto.tif".
                if (!path.EndsWith(extension, StringComparison.InvariantCultureIgnoreCase))
                {
                    path += extension;
                }

                // The path is registered before the save, so it is listed even if the save fails.
                Stream.Global.AddOutputImage(path);

                // The enum value is cast to the code passed to the save, unlike the mapping in the
                // advanced plugin.
                TiffCompression c = (image.BitsPerPixel == 1 ? settings.TiffBlackAndWhiteCompression : settings.TiffColorCompression);

                // With a resolution set, a copy is resized so the source image stays unchanged.
                if (SystemVariables.OutputImageResolution > 0)
                {
                    Image img = new Image(image);
                    img.UpdateResolution(SystemVariables.OutputImageResolution);


                    // Both branches pass the same arguments and differ only in which image is
                    // saved.
                    if (!img.SaveExternalCopy(path, -1, (uint)c, settings.JpegQuality, SystemVariables.OutputImageResolution, SystemVariables.OutputImageResolution))
                    {
                        // A failed save returns with the path already registered but the counters
                        // unchanged.
                        return false;
                    }
                }
                else
                {
                    if (!image.SaveExternalCopy(path, -1, (uint)c, settings.JpegQuality, SystemVariables.OutputImageResolution, SystemVariables.OutputImageResolution))
                    {
                        return false;
                    }
                }

                // Counters and TemporaryFiles change only after a successful save.
                _imageCount++;
                // Both variables hold the same running count; after the third saved page each is
                // 3.
                Stream.Global.Variables["OutImageIndex"] = _imageCount;
                Stream.Global.Variables["Image.Count"] = _imageCount;

                // Each saved file is counted once as a temporary file.
                Stream.Global.Summary.TemporaryFiles++;

                return true;
            }

            #endregion

            #region Functions

            public void Run()
            {
                // Init
                if (Stream.ImageIndex <= GlobalContext.FirstIndex)
                {
                    // The count is reset when the stream is at or before the first index, so a run
                    // starts numbering from 1.
                    _imageCount = 0;
                }

                // Progress
                if (Stream.Global.PageIndex < 2 && System.Windows.Application.Current != null)
                {
                    // The caption, message and total are set only while PageIndex is below 2 and a
                    // WPF application exists.
                    IdrsProgressWindow.Instance.SetCaption(Stream.Global.Caption);
                    IdrsProgressWindow.Instance.SetMessage(WPFLocalizeExtension.Engine.LocalizeDictionary.GetString("ProgressCreateImages"));
                    IdrsProgressWindow.Instance.Reset(Stream.Global.PageCount);
                }
                if (System.Windows.Application.Current != null)
                {
                    // On page 1 the bar shows 0 because it counts completed pages.
                    IdrsProgressWindow.Instance.Set(Stream.Global.PageIndex - 1);
                }

                // Add image
                if (Stream.IsSkipped() && !SystemVariables.ExportAll)
                {
                    // A skipped page is dropped unless ExportAll is set; no document-level close
                    // is needed because each page is a separate file.
                    return;
                }

                // AddImage is passed to the stream as a delegate rather than being called here.
                Stream.AddImage(AddImage);
            }

            #endregion
        }

        #endregion

        #region Functions

        /// <summary>
        /// Each run gets a fresh Context, so the image count is not shared between runs.
        /// </summary>
        public override IPluginContext Begin(Settings settings)
        {
            return new Context(settings);
        }

        public override void Run(IPluginContext context)
        {
            ((Context)context).Run();
        }

        #endregion
    }
}
