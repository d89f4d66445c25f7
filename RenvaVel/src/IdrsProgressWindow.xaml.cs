using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;

namespace RenvaVel
{
    /// <summary>
    /// The one progress window of the application, shown while a long job runs (modeless, over
    /// its owner). The job, on any thread, reports through Instance (Start, Reset, Set, SetMessage,
    /// SetCaption, SetTitle) and the static Close ends it; Cancel calls the job's cancel action.
    /// </summary>
    public partial class IdrsProgressWindow : Window
    {
        private static IdrsProgressWindow instance;
        private readonly Action _onCancel;
        private DispatcherTimer _delay;

        private IdrsProgressWindow(string title, string message, Action onCancel, Window owner, double maximum, bool showCancel, bool isIndeterminate)
        {
            InitializeComponent();
            Title = title;
            txtMessage.Text = message;
            _onCancel = onCancel;
            btnCancel.Visibility = showCancel ? Visibility.Visible : Visibility.Collapsed;
            progress.Maximum = maximum;
            progress.IsIndeterminate = isIndeterminate;

            if (owner == null)
                owner = Listener as Window ?? Application.Current?.MainWindow;
            if (owner != null && owner != this && owner.IsVisible)
                Owner = owner;
            else
                WindowStartupLocation = WindowStartupLocation.CenterScreen;
        }

        /// <summary>Who follows the progress of the jobs; when a window, the progress shows over it.</summary>
        public static IProgressListener Listener { get; set; }

        /// <summary>Continuation of a job's task: closes the window when the task ends.</summary>
        public static void OnFinished(Task task)
        {
            Close();
        }

        /// <summary>The window shown now, null when none is.</summary>
        public static IdrsProgressWindow Instance
        {
            get { return instance; }
        }

        /// <summary>Shows the window (replacing one shown before); Value is the count the progress goes to.</summary>
        public static void Show(string title, string message, Action onCancel = null, Window owner = null,
            double Value = 100, bool ShowCancel = true, bool isIndeterminate = false)
        {
            OnUiThread(() =>
            {
                CloseInstance();
                instance = new IdrsProgressWindow(title, message, onCancel, owner, Value, ShowCancel && onCancel != null, isIndeterminate);
                instance.Show();
            });
        }

        /// <summary>Shows the window without cancel only after delay milliseconds, so a short job shows none.</summary>
        public static void Show(int delay, string title, string message)
        {
            OnUiThread(() =>
            {
                CloseInstance();
                var window = new IdrsProgressWindow(title, message, null, null, 100, false, true);
                instance = window;
                window._delay = new DispatcherTimer(TimeSpan.FromMilliseconds(delay), DispatcherPriority.Normal, (s, e) =>
                {
                    window._delay.Stop();
                    if (instance == window)
                        window.Show();
                }, window.Dispatcher);
            });
        }

        /// <summary>Closes the window shown now, if any.</summary>
        public static new void Close()
        {
            OnUiThread(CloseInstance);
        }

        private static void CloseInstance()
        {
            var window = instance;
            instance = null;
            if (window == null)
                return;
            window._delay?.Stop();
            if (window.IsLoaded)
                ((Window)window).Close();
        }

        private static void OnUiThread(Action action)
        {
            var dispatcher = Application.Current?.Dispatcher;
            if (dispatcher == null || dispatcher.CheckAccess())
                action();
            else
                dispatcher.Invoke(action);
        }

        private void Post(Action action)
        {
            if (Dispatcher.CheckAccess())
                action();
            else
                Dispatcher.BeginInvoke(action);
        }

        /// <summary>Starts a new count: message, and the number of steps (0: unknown).</summary>
        public void Start(string message, double count)
        {
            SetMessage(message);
            Reset(count);
        }

        /// <summary>Restarts the progress at 0 of count steps; 0 or less shows an endless bar.</summary>
        public void Reset(double count)
        {
            Post(() =>
            {
                progress.IsIndeterminate = count <= 0;
                progress.Maximum = count > 0 ? count : 100;
                progress.Value = 0;
            });
        }

        /// <summary>The steps done so far.</summary>
        public void Set(double value)
        {
            Post(() => progress.Value = value);
        }

        public void SetMessage(string message)
        {
            Post(() => txtMessage.Text = message);
        }

        /// <summary>The second line, telling the item being worked on.</summary>
        public void SetCaption(string caption)
        {
            Post(() => txtCaption.Text = caption);
        }

        public void SetTitle(string title, bool isIndeterminate)
        {
            Post(() =>
            {
                Title = title;
                progress.IsIndeterminate = isIndeterminate;
            });
        }

        private void OnCancel(object sender, RoutedEventArgs e)
        {
            btnCancel.IsEnabled = false;
            txtCaption.Text = LocalizeDictionary.GetString("Cancelling");
            _onCancel?.Invoke();
        }
    }
}
