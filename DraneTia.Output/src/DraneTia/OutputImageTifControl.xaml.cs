/*
 * A WPF editor for TIFF image output options. BeginEdit copies the settings into bindable
 * properties, and EndEdit writes them back as string options. LZW is never offered: BeginEdit
 * replaces it with PACKBITS for colour and G4 for black and white. Quality is shown on a coarse
 * scale, where one step equals 20 JPEG quality points.
 */
using RenvaVel;
using System.Windows;
using System.Windows.Controls;

namespace DraneTia
{
    public partial class OutputImageTifControl : EditableControl
    {
        static public readonly DependencyProperty QualityProperty = DependencyProperty.Register("Quality", typeof(int), typeof(OutputImageTifControl));

        public int Quality
        {
            get { return (int)GetValue(QualityProperty); }
            set { SetValue(QualityProperty, value); }
        }

        static public readonly DependencyProperty TiffColorCompressionProperty = DependencyProperty.Register("TiffColorCompression", typeof(IDRSNET.TiffCompression), typeof(OutputImageTifControl));

        public IDRSNET.TiffCompression TiffColorCompression
        {
            get { return (IDRSNET.TiffCompression)GetValue(TiffColorCompressionProperty); }
            set { SetValue(TiffColorCompressionProperty, value); }
        }

        static public readonly DependencyProperty TiffBlackAndWhiteCompressionProperty = DependencyProperty.Register("TiffBlackAndWhiteCompression", typeof(IDRSNET.TiffCompression), typeof(OutputImageTifControl));

        public IDRSNET.TiffCompression TiffBlackAndWhiteCompression
        {
            get { return (IDRSNET.TiffCompression)GetValue(TiffBlackAndWhiteCompressionProperty); }
            set { SetValue(TiffBlackAndWhiteCompressionProperty, value); }
        }

        private OutputImageFileSettings settings;

        public OutputImageTifControl(OutputImageFileSettings settings)
            : base()
        {
            this.settings = settings;

            // DataContext is set before InitializeComponent, so the bindings created while loading
            // resolve against this control's own dependency properties.
            DataContext = this;
            InitializeComponent();
        }

        public override void BeginEdit()
        {
            uint quality = 40;
            TiffColorCompression = settings.TiffColorCompression;
            TiffBlackAndWhiteCompression = settings.TiffBlackAndWhiteCompression;
            quality = settings.JpegQuality;

            if (TiffColorCompression == IDRSNET.TiffCompression.LZW)
            {
                TiffColorCompression = IDRSNET.TiffCompression.PACKBITS;
            }

            if (TiffBlackAndWhiteCompression == IDRSNET.TiffCompression.LZW)
            {
                TiffBlackAndWhiteCompression = IDRSNET.TiffCompression.G4;
            }

            // Integer division gives a step value: a JpegQuality of 75 becomes 3, and 100 becomes
            // 5.
            Quality = (int)quality /20;
        }

        public override void EndEdit()
        {
            settings.SetOption("TiffColorCompression", TiffColorCompression.ToString());
            settings.SetOption("TiffBlackAndWhiteCompression", TiffBlackAndWhiteCompression.ToString());

            // This converts back to percent and clamps it to 0..100. A step of 3 gives 60, so 75
            // saved without a change returns as 60.
            int quality = Quality*20;
            if (quality < 0) {
                quality = 0;
            }
            if (quality > 100) {
                quality = 100;
            }

            settings.SetOption("jpegquality", quality.ToString());
        }
    }
}
