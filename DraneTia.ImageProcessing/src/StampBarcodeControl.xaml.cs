using System;
using System.Windows;
using System.Windows.Controls;
using RenvaVel;

namespace DraneTia
{
    /// <summary>
    /// Interaction logic for StampBarcode.xaml
    /// </summary>
    public partial class StampBarcodeControl : UserControl
    {
        /// <summary>
        /// The settings of this plugin (<see cref="StampBarcodeSettings"/>)
        /// </summary>
        public StampBarcodeSettings Settings
        {
            get => (StampBarcodeSettings)DataContext;
            set => DataContext = value;
        }

        /// <summary>
        /// Creates a new instance of the StampBarcode control
        /// </summary>
        /// <param name="settings">The settings of the StampBarcode plugin</param>
        public StampBarcodeControl(StampBarcodeSettings settings)
        {
            DataContext = settings;
            InitializeComponent();
            UpdateControls();
            BarcodeValue.Samples = null;
            BarcodeValue.Samples = BarcodeValue.Samples.AddExpressions(false, true, true, false, false);
        }

        /// <summary>
        /// Parameterless StampBarcode control for design purpose.
        /// </summary>
        public StampBarcodeControl()
        {
            InitializeComponent();
            UpdateControls();
        }

        /// <summary>
        /// Used to update controls after changing barcode type.
        /// </summary>
        void UpdateControls()
        {
            if (ctlStampBarcodeWidth == null || Settings == null)
                return;
            ctlStampBarcodeWidth.ToolTip = BarcodeTypeHelper.GetDimension(Settings.Type) == 2 ? null : WPFLocalizeExtension.Engine.LocalizeDictionary.GetString("WideNarrowRatio");
            ctlStampBarcodeHeight.Visibility = BarcodeTypeHelper.GetDimension(Settings.Type) == 2 ? System.Windows.Visibility.Collapsed : System.Windows.Visibility.Visible;
            lblStampBarcodeHeight.Visibility = BarcodeTypeHelper.GetDimension(Settings.Type) == 2 ? System.Windows.Visibility.Collapsed : System.Windows.Visibility.Visible;
        }

        /// <summary>
        /// Event implementation for changing the selected text position.
        /// </summary>
        /// <param name="sender">TextPosition control</param>
        /// <param name="e">Selection change arguments</param>
        private void OnTextPositionSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            Settings.ResetImage();
        }

        /// <summary>
        /// Event implementation that updates the barcode type.
        /// Is called by changing the selected barcode type.
        /// </summary>
        ///<param name="sender">Barcode type dropdown control</param>
        /// <param name="e">Selection change arguments</param>
        void OnBarcodeTypeSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            Settings.ResetImage();
            UpdateControls();
        }

        /// <summary>
        /// Event implementation for the changing barcode value.
        /// When the barcode value has changed, then the bitmap has to be reset to be reevaluated.
        /// </summary>
        /// <param name="sender">Barcode value control</param>
        /// <param name="e">Value change event arguments</param>
        void BarcodeValue_ExpressionChanged(object sender, EventArgs e)
        {
            Settings.ResetImage();
        }

        /// <summary>
        /// Event implementation for the changing horizontal zoom value.
        /// When the zoom value has changed, then the bitmap has to be reset to be regenerated.
        /// </summary>
        /// <param name="sender">Zoom width control</param>
        /// <param name="e">Value change event arguments</param>
        void ctlStampBarcodeWidth_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            Settings.ResetImage();
        }

        /// <summary>
        /// Event implementation for the changing vertical zoom value.
        /// When the zoom value has changed, then the bitmap has to be reset to be reevaluated.
        /// </summary>
        /// <param name="sender">Zoom height control</param>
        /// <param name="e">Value change event arguments</param>
        void ctlStampBarcodeHeight_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            Settings.ResetImage();
        }
    }
}
