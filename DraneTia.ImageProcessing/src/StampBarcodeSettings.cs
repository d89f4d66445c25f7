using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Media.Imaging;
using System.Xml;
using Aspose.BarCode;
using IPSxCore;
using IPSxCore.Expression;

using Symbology = IPSxCore.Barcodes.Symbology;

namespace DraneTia
{
    /// <summary>
    /// Settings for StampBarcode operation.
    /// </summary>
    public class StampBarcodeSettings : StampImageSettings
    {
        /// <summary>
        /// Output resolution
        /// </summary>
        public uint Resolution { get => _resolution; set => _resolution = value; }

        /// <summary>
        /// Output width
        /// </summary>
        public float Width { get => _width; set { _width = value; OnPropertyChanged(nameof(Width)); } }

        /// <summary>
        /// Output height
        /// </summary>
        public float Height { get => _height; set { _height = value; OnPropertyChanged(nameof(Height)); } }

        /// <summary>
        /// Position of barcode value on the code.
        /// </summary>
        public int TextPositionAsInteger
        {
            get;
            set;
        }

        public static BarcodeTypeHelper Samples => new BarcodeTypeHelper();

        /// <summary>
        /// Barcode symbology
        /// </summary>
        public Symbology Type { get => _type; set { _type = value; OnPropertyChanged(nameof(TextPositionSamples)); OnPropertyChanged(nameof(BitmapImage)); } }

        /// <summary>
        /// Barcode value
        /// </summary>
        public StringExpression Value { get => _value; set { _value = value; OnPropertyChanged("BarcodeValue"); } }

        /// <summary>
        /// Builds and returns the current bitmap of the barcode
        /// </summary>
        public Bitmap Bitmap
        {
            get
            {
                BuildBarcodeBitmap();
                return _bitmap;
            }
        }

        /// <summary>
        /// Holds the current bitmap image of barcode
        /// </summary>
        public BitmapImage BitmapImage
        {
            get
            {
                if (_bitmapImage == null)
                    BuildBarcodeImage();
                return _bitmapImage;
            }
            set
            {
                _bitmapImage = value;
                OnPropertyChanged(nameof(BitmapImage));
            }
        }

        uint _resolution = 300;
        float _width = -1;
        float _height = -1;
        Symbology _type = (Symbology)4;
        StringExpression _value = new StringExpression();
        Bitmap _bitmap;

        BitmapImage _bitmapImage;

        /// <summary>
        /// Used to pass a GlobalContext into scope. Used by BuildBarcodeBitmap()
        /// to query Expression values.
        /// </summary>
        public GlobalContext Context { get; set; }

        /// <summary>
        /// Creates a new StampBarcodeSettings instance
        /// </summary>
        internal StampBarcodeSettings()
            : base(StampBarcodeFactory.Instance)
        {
        }

        /// <summary>
        /// Create a deep copy of this object.
        /// </summary>
        public override object Clone()
        {
            var c = new StampBarcodeSettings();
            c.CopyBase(this);
            c._width = _width;
            c._height = _height;

            c.TextPositionAsInteger = TextPositionAsInteger;

            c._type = _type;
            c._value = new StringExpression { Expression = _value.Expression };
            return c;
        }

        /// <summary>
        /// Write settings to xml format.
        /// </summary>
        /// <param name="xml">The writer to which the settings will be written to xml format.</param>
        public override void Write(XmlWriter xml)
        {
            base.Write(xml);
            xml.WriteAttributeString("width", _width.ToString());
            xml.WriteAttributeString("height", _height.ToString());
            xml.WriteAttributeString("barcodetype", ((int)Type).ToString());
            xml.WriteAttributeString("position", TextPositionAsInteger.ToString());
            _value.Write(xml, "text");
        }

        /// <summary>
        /// Set option from flow file.
        /// </summary>
        /// <param name="name">name of the option</param>
        /// <param name="value">value of the option</param>
        /// <returns>Returns true on successful option or false otherwise.</returns>
        public override bool SetOption(string name, string value)
        {
            if (base.SetOption(name, value))
                return true;

            var valid = false;
            switch (name.ToLower())
            {
                case "width":
                    valid = float.TryParse(value, out float width);
                    if (!valid)
                        break;
                    Width = width;
                    break;
                case "height":
                    valid = float.TryParse(value, out float height);
                    if (!valid)
                        break;
                    Height = height;
                    break;
                case "barcodetype":
                    valid = int.TryParse(value, out int barcodeType);
                    if (!valid)
                        break;
                    Type = (Symbology)barcodeType;
                    break;
                case "position":
                    valid = int.TryParse(value, out int position);
                    if (!valid)
                        break;
                    TextPositionAsInteger = position;
                    break;
                case "text":
                    _value.Expression = value;
                    valid = true;
                    break;
                default:
                    break;
            }
            return valid;
        }


        public IEnumerable<string> TextPositionSamples => BarcodeTextPositionHelper.Names;

        /// <summary>
        /// Resets the barcode image to create the new image next time the control has to display it.
        /// </summary>
        public void ResetImage()
        {
            BitmapImage = null;
            _bitmap = null;
        }

        /// <summary>
        /// Private helper method which creates a barcode bitmap image from the settings.
        /// </summary>
        private void BuildBarcodeImage()
        {
            BuildBarcodeBitmap();
            if (_bitmap == null)
                return;
            var stream = new MemoryStream();
            _bitmap.Save(stream, ImageFormat.Png);
            _bitmapImage = new BitmapImage();
            try
            {
                _bitmapImage.BeginInit();
                _bitmapImage.CacheOption = BitmapCacheOption.OnLoad;
                _bitmapImage.CreateOptions = BitmapCreateOptions.IgnoreColorProfile;
                _bitmapImage.StreamSource = stream;
                _bitmapImage.EndInit();
                if (_bitmapImage.CanFreeze)
                    _bitmapImage.Freeze();
            }
            catch
            {
                _bitmapImage = null;
            }
            finally
            {
                stream?.Dispose();
            }
        }
        Aspose.BarCode.License _license;
        /// <summary>
        /// Private helper method which creates a barcode bitmap from the settings.
        /// </summary>
        private void BuildBarcodeBitmap()
        {
            if (_license == null)
            {
                _license = new Aspose.BarCode.License();
                _license.SetLicense("Aspose.BarCode.lic");
            }
            var text = Value.Evaluate(Context == null ? GlobalContext.Instance.Variables : Context.Variables, false)?.ToString();

            if (string.IsNullOrEmpty(text))
            {
                _bitmap = null;
                return;
            }
            var builder = new BarCodeBuilder()
            {
                CodeText = text,
                SymbologyType = BarcodeTypeHelper.Symbology[Type],
                Resolution = new Resolution(Resolution, Resolution, ResolutionMode.Customized),
                CodeTextFont = new Font("SimSun", 8, FontStyle.Bold),
                CodeLocation = (CodeLocation)TextPositionAsInteger,
                ThrowExceptionWhenCodeTextIncorrect = false,
                AutoSize = true,
            };
            if (BarcodeTypeHelper.GetDimension(Type) == 2)
            {
                if (Width < 0 || Height < 0)
                {
                    Width = builder.xDimension;
                    Height = builder.yDimension;
                }
                else
                {
                    builder.xDimension = Width;
                    builder.yDimension = Height;
                }
            }
            else
            {
                if (Width < 0 || Height < 0)
                {
                    Width = builder.WideNarrowRatio;
                    Height = builder.BarHeight;
                }
                else
                {
                    builder.WideNarrowRatio = Width;
                    builder.BarHeight = Height;
                }
            }
            _bitmap = builder.GenerateBarCodeImage();
            return;
        }
    }
}
