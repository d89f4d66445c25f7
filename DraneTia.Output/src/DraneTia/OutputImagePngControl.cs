/*
 * Shows the stored JPEG quality of an OutputImageFileSettings at one twentieth of its value
 * through a Quality dependency property. The control's XAML binds to that property, with the
 * control as its own data context. EndEdit multiplies the edited value by 20, clamps it to 0–100
 * and writes it back through SetOption.
 */
using System.Windows;
using System.Windows.Controls;

namespace DraneTia
{
    /// <summary>
    /// Interaction logic for OutputImagePngControl.xaml
    /// </summary>
    public partial class OutputImagePngControl : RenvaVel.EditableControl
    {
        #region Defines
        OutputImageFileSettings settings;

        public static readonly DependencyProperty QualityProperty = DependencyProperty.Register("Quality", typeof(int), typeof(OutputImagePngControl));
        #endregion

        #region Properties

        public int Quality
        {
            get { return (int)GetValue(QualityProperty); }
            set { SetValue(QualityProperty, value); }
        }

        #endregion

        #region Methods

        public OutputImagePngControl(OutputImageFileSettings settings)
        {
            this.settings = settings;
            this.DataContext = this;
            InitializeComponent();
        }


        public override void BeginEdit()
        {
            uint jpegQuality = settings.JpegQuality;
            
            // The cast applies before the division, so this is integer division. For example, 75
            // becomes 3, and EndEdit then stores 60, so even an unchanged value can shift.
            Quality = (int)jpegQuality/20;
        }

        public override void EndEdit()
        {
            int jpegQuality = Quality*20;
            // A Quality of 6 gives 120, which is saved as 100.
            if (jpegQuality < 0)
                jpegQuality = 0;
            if (jpegQuality > 100)
                jpegQuality = 100;
            settings.SetOption("jpegquality", jpegQuality.ToString());
        }

        #endregion
    }

}
