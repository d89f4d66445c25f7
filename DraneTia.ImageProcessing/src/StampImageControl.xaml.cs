using System.Windows;
using System.Windows.Controls;

namespace DraneTia
{
    /// <summary>
    /// Interaction logic for StampImage.xaml
    /// </summary>
    public partial class StampImageControl : UserControl
    {
        /// <summary>
        /// The settings of this plugin (<see cref="StampImageSettings"/>)
        /// </summary>
        public StampImageSettings Settings
        {
            get => (StampImageSettings)DataContext;
            set => DataContext = value;
        }

        /// <summary>
        /// Creates a new instance of the StampImage control
        /// </summary>
        /// <param name="settings">The settings of the StampImage plugin</param>
        public StampImageControl(StampImageSettings settings)
        {
            DataContext = settings;
            InitializeComponent();
        }

        /// <summary>
        /// Parameterless StampImage control for design purpose.
        /// </summary>
        public StampImageControl()
        {
            InitializeComponent();
        }
        
        private void btnCreate_OnClick(object sender, RoutedEventArgs e)
        {
            var dialog = new System.Windows.Forms.OpenFileDialog();
            dialog.Reset();
            dialog.Title = WPFLocalizeExtension.Engine.LocalizeDictionary.GetString("SelectImages");
            dialog.Filter = IPSxCore.Image.InputFilter;
            dialog.FilterIndex = 0;//e.g. All Files or All Images depending on the itemCount of dialog.Filter
            dialog.InitialDirectory = "";
            dialog.Multiselect = false;
            if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                Settings.SetImage(dialog.FileName);
            }
        }

        private void btnDelete_OnClick(object sender, RoutedEventArgs e)
        {
            Settings.ResetImage();
        }
    }
}
