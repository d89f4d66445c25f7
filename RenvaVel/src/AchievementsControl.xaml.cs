/*
 * Code-behind that does nothing but load the achievements control's XAML through
 * InitializeComponent.
 */
using IPSxCore;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace RenvaVel
{
    /// <summary>
    /// Interaction logic for AchievementsControl.xaml
    /// </summary>
    public partial class AchievementsControl : UserControl
    {
        public AchievementsControl()
        {
            InitializeComponent();
        }
    }
}
