/*
 * Saves page images of a stream to a file and records each finished file as an output document.
 * The file's compression depends on the page's bit depth. AdvancedOutputImageFileSettings holds
 * the output folder, the file extension, the JPEG quality, the two compression choices and the
 * multipage flag, and it takes options by name through SetOption. AdvancedOutputImageFile.Begin
 * builds a Context from those settings, and Run and Abort pass that context back to it. Inside
 * Context, the created flag and the image count link three steps: BeginDocument runs lazily,
 * AddImage runs per image, and EndDocument runs on the last image.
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

    public class AdvancedOutputImageFileSettings : Settings
    {
        #region Defines

        /// <summary>
        /// Defaults to 75, the value BeginReading restores and Write leaves out. SetOption accepts
        /// 0 to 100.
        /// </summary>
        private uint _jpegQuality = 75;
        private string _output;
        private string _format;

        private TiffCompression _tiffColorCompression = TiffCompression.Jpeg;
        private TiffCompression _tiffBlackAndWhiteCompression = TiffCompression.Group4;
        private bool _multipageTiff;
        #endregion
        #region Properties
        /// <summary>
        /// Read-only: only SetOption("output") assigns it, and Clone copies it.
        /// </summary>
        public string Output
        {
            get { return _output; }
        }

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

        public bool MultipageTiff
        {
            get { return _multipageTiff; }
            set { _multipageTiff = value; OnPropertyChanged("MultipageTiff"); }
        }

        /// <summary>
        /// Falls back to Format when the stored icon string is null, empty or whitespace, so
        /// settings with Format "tif" and no icon report "tif".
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

        /// <summary>
        /// The base receives the same factory singleton that the plugin's Factory property returns.
        /// </summary>
        internal AdvancedOutputImageFileSettings()
            : base(AdvancedOutputImageFileFactory.Instance)
        {
        }

        public override object Clone()
        {
            // _output has no setter, so the initializer assigns the field directly. The other
            // values go through their setters and so raise OnPropertyChanged on the copy.
            AdvancedOutputImageFileSettings that = new AdvancedOutputImageFileSettings
            {
                Format = this.Format,
                JpegQuality = this.JpegQuality,
                TiffColorCompression = this.TiffColorCompression,
                TiffBlackAndWhiteCompression = this.TiffBlackAndWhiteCompression,
                MultipageTiff = this.MultipageTiff,
                _output = this._output
            };

            // Copies the base-class state, which the initializer does not touch.
            that.CopyBase(this);

            return that;
        }

        /// <summary>
        /// Only quality is reset here, so a stored file that omits jpegQuality reads as 75.
        /// </summary>
        public override void BeginReading()
        {
            JpegQuality = 75;
        }

        /// <summary>
        /// Only non-default values are written: quality other than 75, compressions other than
        /// Jpeg (colour) and Group4 (black and white), MultipageTiff when true. A value not written
        /// keeps, on reading, the default the settings already hold.
        /// </summary>
        public override void Write(XmlWriter xml)
        {
            xml.WriteAttributeString("format", Format);
            if (JpegQuality != 75)
            {
                xml.WriteAttributeString("jpegQuality", JpegQuality.ToString());
            }
            if (TiffColorCompression != TiffCompression.Jpeg)
            {
                xml.WriteAttributeString("tiffColorCompression", TiffColorCompression.ToString());
            }
            if (TiffBlackAndWhiteCompression != TiffCompression.Group4)
            {
                xml.WriteAttributeString("tiffBlackAndWhiteCompression", TiffBlackAndWhiteCompression.ToString());
            }
            if (MultipageTiff)
            {
                xml.WriteAttributeString("multipageTiff", MultipageTiff.ToString());
            }
        }

        public override bool SetOption(string name, string value)
        {
            bool retval = false;

            // Names match case-insensitively, so "JpegQuality" reaches the same case as
            // "jpegquality". Unknown names fall through and return false.
            string sName = name.ToLower();

            switch (sName)
            {
                case "output":
                    _output = value;
                    retval = true;
                    break;
                case "format":
                    Format = value;
                    retval = true;
                    break;
                case "jpegquality":
                    uint quality;
                    // Rejects text that is not an unsigned integer and values above 100 by
                    // returning false and keeping the current quality. For example, "80" sets 80,
                    // while "101" or "-5" changes nothing.
                    if (!uint.TryParse(value, out quality) || quality > 100)
                    {
                        break;
                    }
                    JpegQuality = quality;
                    retval = true;
                    break;
                case "tiffcompression":
                    // Sets both compressions to one parsed value. A later tiffcolorcompression or
                    // tiffblackandwhitecompression option can then override one of them, so option
                    // order matters.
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
                // Both names set the same flag. Text that bool.TryParse rejects returns false and
                // leaves the flag unchanged.
                case "multipage":
                case "multipagetiff":
                    bool parsed;
                    retval = bool.TryParse(value, out parsed);
                    if (retval) MultipageTiff = parsed;
                    break;
            }
            return retval;
        }

        #endregion
    }

    public class AdvancedOutputImageFile : Plugin
    {
        #region Properties

        public override PluginFactory Factory
        {
            get { return AdvancedOutputImageFileFactory.Instance; }
        }

        #endregion
        #region Context

        private class Context : IPluginContext
        {
            #region Defines

            /// <summary>
            /// Counts images saved into the current file. EndDocument uses it to decide whether a
            /// file was produced and then resets it.
            /// </summary>
            private int _imageCount = 0;
            private string _outputPath = string.Empty;

            #endregion

            #region Methods

            public Context(Settings settings)
                : base(settings)
            {
            }

            /// <summary>
            /// True once BeginDocument has prepared the current path. AddImage checks it, so the
            /// path is built at the first image of a document. Run and EndDocument clear it.
            /// </summary>
            bool created = false;

            private void BeginDocument()
            {
                AdvancedOutputImageFileSettings settings = (AdvancedOutputImageFileSettings)Settings;

                // Example: Output "out", image index 3 and Format "tif" give out/<guid>_3.tif. The
                // index is the one current when the first image of the document is added.
                _outputPath = Path.Combine(settings.Output, Stream.Global.Document.Guid + "_" + Stream.Global.ImageIndex + "." + settings.Format);

                if (string.IsNullOrEmpty(_outputPath))
                {
                    throw new ArgumentNullException("OutputPath");
                }

                // Prepares the path before any image is saved to it.
                FileIO.PrepareWrite(_outputPath);
                created = true;
            }
            private void EndDocument()
            {
                // Cleared before the count check, so the next image starts a new file even when
                // nothing was saved.
                created = false;
                if (_imageCount == 0)
                {
                    return;
                }

                // Reached only when at least one image was saved. Each registered file also adds
                // one to the TemporaryFiles count.
                Stream.Global.AddOutputDocument(_outputPath);
                Stream.Global.Summary.TemporaryFiles++;

                _imageCount = 0;
            }

            private bool AddImage(Image image)
            {
                // A null image is not saved, and the count stays unchanged.
                if (image == null)
                {
                    return false;
                }

                IDRSNET.CImage img = image.IdrsImage;
                AdvancedOutputImageFileSettings settings = (AdvancedOutputImageFileSettings)Settings;

                try
                {
                    if (!created)
                    {
                        BeginDocument();
                    }
                    // One-bit images use the black-and-white setting and every other depth uses
                    // the colour one. With defaults, a 24-bit page gets Jpeg and code 7, and a
                    // 1-bit page gets Group4 and code 4.
                    TiffCompression compression = (image.BitsPerPixel == 1 ? settings.TiffBlackAndWhiteCompression : settings.TiffColorCompression);
                    uint comp;
                    switch (compression)
                    {
                        case TiffCompression.CcittRle:
                            comp = 2;
                            break;
                        case TiffCompression.Group3:
                            comp = 3;
                            break;
                        case TiffCompression.Group4:
                            comp = 4;
                            break;
                        case TiffCompression.Lzw:
                            comp = 5;
                            break;
                        case TiffCompression.OldJpeg:
                            comp = 6;
                            break;
                        case TiffCompression.Jpeg:
                            comp = 7;
                            break;
                        case TiffCompression.CcittRleW:
                            comp = 32771;
                            break;
                        case TiffCompression.PackBits:
                            comp = 32773;
                            break;
                        case TiffCompression.Deflate:
                            comp = 32946;
                            break;
                        case TiffCompression.Lzma:
                            comp = 34925;
                            break;
                        // Any compression value not listed above is passed as code 1.
                        default:
                            comp = 1;
                            break;
                    }

                    // Passing img by ref lets UpdateResolution replace it, and Save writes
                    // whatever the local holds afterwards.
                    if (SystemVariables.OutputImageResolution > 0)
                        IdrsExtensions.Extensions.UpdateResolution(ref img, SystemVariables.OutputImageResolution);

                    // The quality is passed with every compression code, not only the JPEG ones.
                    img.Save(_outputPath, 0, comp,settings.JpegQuality);  
                    // Pre-increment means the first saved image publishes 1 as OutImageIndex and
                    // the second publishes 2.
                    Stream.Global.Variables["OutImageIndex"] = ++_imageCount;
                    
                }
                catch (Exception ex)
                {
                    // On failure the exception is logged and false is returned. Neither the count
                    // nor OutImageIndex advances.
                    Log.TraceException(ex);
                    return false;
                }
                return true;
            }

            #endregion

            #region Functions

            public void Run()
            {
                // A new document forces a new output file at its next image, even if EndDocument
                // did not run for the previous one.
                if(Stream.IsNewDocument())
                {
                    created = false;
                }

                // Progress
                if (Stream.Global.PageIndex < 2 && System.Windows.Application.Current != null)
                {
                    IdrsProgressWindow.Instance.SetCaption(Stream.Global.Caption);
                    IdrsProgressWindow.Instance.SetMessage(WPFLocalizeExtension.Engine.LocalizeDictionary.GetString("ProgressCreateImages"));
                    IdrsProgressWindow.Instance.Reset(Stream.Global.PageCount);
                }
                if (System.Windows.Application.Current != null)
                {
                    IdrsProgressWindow.Instance.Set(Stream.Global.PageIndex - 1);

                }

                // Add image
                if (!Stream.IsSkipped() || SystemVariables.ExportAll)
                {
                    Stream.AddImage(AddImage);
                }

                // Output last document
                if (Stream.IsLastImage())
                {
                    EndDocument();
                }
            }

            /// <summary>
            /// Deletes unfinished output file.
            /// </summary>
            public void Abort()
            {
                FileIO.TryDelete(_outputPath);
            }

            #endregion
        }

        #endregion

        #region Functions

        public override IPluginContext Begin(Settings settings)
        {
            // Each call creates a fresh context, so counts and paths are not shared between runs.
            return new Context(settings);
        }

        public override void Run(IPluginContext context)
        {
            ((Context)context).Run();
        }

        public override void Abort(IPluginContext context)
        {
            ((Context)context).Abort();
        }

        #endregion
    }
}
