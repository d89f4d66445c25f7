/*
 * Fills the about panel from SystemVariables: the application name, an icon chosen by application
 * name or by VelvaNia(), and which labels show.
 */
using IPSxCore;
using System.Windows;
using System.Windows.Controls;

namespace RenvaVel
{
    /// <summary>
    /// Interaction logic for AboutControl.xaml
    /// </summary>
    public partial class AboutControl : UserControl
    {
        public AboutControl()
        {
            // The control is its own DataContext, so the XAML can bind to Version.
            DataContext = this;
            InitializeComponent();

            ctlAppName.Text = SystemVariables.ApplicationName;

            // Both spellings of this name share the CustomIcon48 resource. Other names fall back
            // to the resource keyed by SystemVariables.Icon, and TryFindResource gives null for a
            // missing key, which leaves no icon.
            if (SystemVariables.VelvaNia() ||
                SystemVariables.ApplicationName == "MelmeNex for Xtract" ||
                SystemVariables.ApplicationName == "MelmeNex for xTract")
            {
                this.ctlAppIcon.Source = TryFindResource("CustomIcon48") as System.Windows.Media.ImageSource;
            }
            else if (SystemVariables.ApplicationName == "CyviRel Capture")
            {
                this.ctlAppIcon.Source = TryFindResource("CyviRelCapture48") as System.Windows.Media.ImageSource;
            }
            else
            {
                this.ctlAppIcon.Source = TryFindResource(SystemVariables.Icon) as System.Windows.Media.ImageSource;
            }

            lblAboutBarcode.Visibility = (SystemVariables.VelvaNia()) ? Visibility.Collapsed : Visibility.Visible;

            // The format and export labels show for every assembly name except IPSxForXtract.
            bool isPowerscan = (SystemVariables.AssemblyName != "IPSxForXtract");
            lblAboutFormat.Visibility = (isPowerscan) ? Visibility.Visible : Visibility.Collapsed;
            lblAboutExport.Visibility = (isPowerscan) ? Visibility.Visible : Visibility.Collapsed;
        }

        public string Version { get { return SystemVariables.ApplicationVersion.ToString(); } }
    }
}
