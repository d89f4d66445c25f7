using System.Windows.Controls;

namespace DraneTia
{
    /// <summary>
    /// Editor of the Crop operation's margins.
    /// </summary>
    public partial class CropControl : UserControl
    {
        public CropControl(CropSettings settings)
        {
            DataContext = settings;
            InitializeComponent();
        }
    }
}
