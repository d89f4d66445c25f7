/*
 * Lets a user edit the JPEG quality and the two TIFF compressions of an
 * AdvancedOutputImageFileSettings object through three dependency properties that the XAML binds
 * to. BeginEdit copies the settings into those properties, turning Raw into Jpeg or Group4 and the
 * quality percentage into a slider step. EndEdit writes them back as option strings through
 * SetOption. BeginEdit must run before EndEdit; otherwise EndEdit saves the registration defaults,
 * for example a quality of 0.
 */
using System.Windows;
using System.Windows.Controls;
using IdrsImage;
using TiffCompression = IDRSNET.TiffCompression;

namespace DraneTia
{
    /// <summary>
    /// Interaction logic for AdvancedOutputImageFileControl.xaml
    /// </summary>
    public partial class AdvancedOutputImageFileControl : RenvaVel.EditableControl
    {
        /// <summary>
        /// Registered without metadata, so Quality starts at 0; it holds a slider step, not a JPEG
        /// percentage.
        /// </summary>
        public static readonly DependencyProperty QualityProperty = DependencyProperty.Register("Quality", typeof(int), typeof(AdvancedOutputImageFileControl));
        public static readonly DependencyProperty TiffColorCompressionProperty = DependencyProperty.Register("TiffColorCompression", typeof(TiffCompression), typeof(AdvancedOutputImageFileControl));
        public static readonly DependencyProperty TiffBlackAndWhiteCompressionProperty = DependencyProperty.Register("TiffBlackAndWhiteCompression", typeof(TiffCompression), typeof(AdvancedOutputImageFileControl));

        #region Properties

        /// <summary>
        /// This object is read in BeginEdit and changed only through SetOption in EndEdit.
        /// </summary>
        AdvancedOutputImageFileSettings settings;

        public int Quality
        {
            get { return (int)GetValue(QualityProperty); }
            set { SetValue(QualityProperty, value); }
        }
        public TiffCompression TiffColorCompression
        {
            get { return (TiffCompression)GetValue(TiffColorCompressionProperty); }
            set { SetValue(TiffColorCompressionProperty, value); }
        }

        public TiffCompression TiffBlackAndWhiteCompression
        {
            get { return (TiffCompression)GetValue(TiffBlackAndWhiteCompressionProperty); }
            set { SetValue(TiffBlackAndWhiteCompressionProperty, value); }
        }

        #endregion
        #region Methods

        public AdvancedOutputImageFileControl(AdvancedOutputImageFileSettings settings)
        {
            this.settings = settings;
            // The DataContext is set before InitializeComponent so that the XAML bindings resolve
            // against this control's own properties.
            this.DataContext = this;
            InitializeComponent();
        }

        public override void BeginEdit()
        {
            TiffColorCompression = settings.TiffColorCompression;
            TiffBlackAndWhiteCompression = settings.TiffBlackAndWhiteCompression;
            uint jpegQuality = settings.JpegQuality;

            // Raw is never shown; the replacement reaches the settings only if EndEdit runs.
            if (TiffColorCompression == TiffCompression.Raw)
            {
                TiffColorCompression = TiffCompression.Jpeg;
            }
            if (TiffBlackAndWhiteCompression == TiffCompression.Raw)
            {
                TiffBlackAndWhiteCompression = TiffCompression.Group4;
            }

            // The slider has six steps 0 to 5; 75 shows as step 3 and saves back as 60.
            Quality = (int)jpegQuality / 20;
        }

        public override void EndEdit()
        {
            // The enum name goes through SetOption, which lowercases the option name and parses
            // the value back; its result is ignored.
            settings.SetOption("TiffColorCompression", TiffColorCompression.ToString());
            settings.SetOption("TiffBlackAndWhiteCompression", TiffBlackAndWhiteCompression.ToString());
            // Step times 20 gives 0 to 100; the clamp guards values set other than through the
            // slider.
            var jpegQuality = Quality * 20;
            if (jpegQuality < 0)
                jpegQuality = 0;
            if (jpegQuality > 100)
                jpegQuality = 100;
            // After the clamp the value is always 0 to 100, which SetOption's range check accepts.
            settings.SetOption("jpegquality", jpegQuality.ToString());
        }

        #endregion
    }
}
