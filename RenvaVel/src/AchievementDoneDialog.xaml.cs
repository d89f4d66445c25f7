/*
 * Shows one Achievement in a borderless, fixed-height popup centered on its owner, which closes
 * itself after 15 seconds unless the user closes it first. The achievement is both a dependency
 * property and the DataContext, and every close path stops the timer.
 */
using IPSxCore;
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;

namespace RenvaVel
{
    /// <summary>
    /// Interaction logic for AchievementDoneDialog.xaml
    /// </summary>
    public partial class AchievementDoneDialog 
    {
        public static readonly DependencyProperty AchievementProperty = DependencyProperty.Register(
             "Achievement", typeof(Achievement), typeof(AchievementDoneDialog));

        public Achievement Achievement
        {
            get { return (Achievement)GetValue(AchievementProperty); }
            set { SetValue(AchievementProperty, value); }
        }

        DispatcherTimer _timer;

        public AchievementDoneDialog(Achievement achievement)
        {
            Achievement = achievement;
            // The achievement itself, not the window, is the binding source for the XAML.
            DataContext = Achievement;

            InitializeComponent();

            WindowStyle = WindowStyle.None;
            AllowsTransparency = false;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            SizeToContent = System.Windows.SizeToContent.Width;
            // Only the height is fixed; the width follows the content through SizeToContent.Width.
            Height = 120.0;  
            ResizeMode = ResizeMode.NoResize;
            // This DispatcherTimer overload starts the timer at once, so the 15 seconds count from
            // construction rather than from showing. Its tick only closes the window.
            _timer = new DispatcherTimer(
                TimeSpan.FromSeconds(15),
                DispatcherPriority.Input,
                delegate { Close(); },
                Dispatcher.CurrentDispatcher);
            // Stops the timer however the window closes; the null check in DisposeTimer makes a
            // second call do nothing.
            Closed += delegate { DisposeTimer(); };
        }

        private void OnClose(object sender, RoutedEventArgs e)
        {
            DisposeTimer();
            Close();
        }

        public static bool? ShowDialog(Achievement achievement, Window owner = null)
        {
            AchievementDoneDialog dlg = new AchievementDoneDialog(achievement);

            // Falls back to the application's main window, which CenterOwner positions against.
            dlg.Owner = owner ?? Application.Current.MainWindow;
            return dlg.ShowDialog();
        }

        private void OnTitleBarMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Only single clicks start DragMove.
            if (e.ClickCount == 1)
            {
                this.DragMove();
            }
        }

        private void DisposeTimer()
        {
            if (_timer != null)
            {
                _timer.Stop();
                _timer = null;
            }
        }

        /// <summary>
        /// Runs the animCup storyboard with this window as its scope; FindResource throws if the
        /// key is missing.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            (FindResource("animCup") as System.Windows.Media.Animation.Storyboard).Begin(this);
        }

    }
}
