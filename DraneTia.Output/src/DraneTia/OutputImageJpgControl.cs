/*
 * Edits the JPEG quality of an OutputImageFileSettings through a Quality dependency property. The
 * control's XAML binds to that property, with the control itself as data context. BeginEdit copies
 * the stored quality in, and EndEdit clamps it to 0–100 and writes it back as text through
 * SetOption.
 */
using System.Windows;
using System.Windows.Controls;

namespace DraneTia
{
    /// <summary>
    /// Interaction logic for OutputImageJpgControl.xaml
    /// </summary>
    public partial class OutputImageJpgControl : RenvaVel.EditableControl
    {
        #region Defines
        OutputImageFileSettings settings;

        public static readonly DependencyProperty QualityProperty = DependencyProperty.Register("Quality", typeof(int), typeof(OutputImageJpgControl));
        #endregion

        #region Properties

        public int Quality
        {
            get { return (int)GetValue(QualityProperty); }
            set { SetValue(QualityProperty, value); }
        }

        #endregion

        #region Methods

        public OutputImageJpgControl(OutputImageFileSettings settings)
        {
            this.settings = settings;
            this.DataContext = this;
            InitializeComponent();
        }


        public override void BeginEdit()
        {
            uint jpegQuality = settings.JpegQuality;

            Quality = (int)jpegQuality;
        }

        public override void EndEdit()
        {
            int jpegQuality = Quality;

            // Out-of-range input is saved at the nearer end of the range, for example 130 as 100
            // and -4 as 0.
            if (jpegQuality < 0)
                jpegQuality = 0;
            if (jpegQuality > 100)
                jpegQuality = 100;
            settings.SetOption("jpegquality", jpegQuality.ToString());
        }

        #endregion
    }
}
