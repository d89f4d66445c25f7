using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;

namespace RenvaVel
{
    /// <summary>
    /// A window showing one control (the user content) under an optional description, with OK and
    /// Cancel. An EditableControl content is driven through its edit cycle: BeginEdit when the
    /// dialog loads; OK (or Accept) asks CanAccept, calls EndEdit and closes with true; Cancel or
    /// closing the window asks CanCancel, calls CancelEdit and closes with false.
    /// </summary>
    public partial class ContentDialog : Window
    {
        private static readonly List<ContentDialog> instances = new List<ContentDialog>();

        private readonly string _reportPath;
        private bool _isAccepted;
        private DispatcherTimer _timer;

        public ContentDialog(object content, string title,
            ScrollBarVisibility horizontalScrollBarVisibility = ScrollBarVisibility.Auto,
            ScrollBarVisibility verticalScrollBarVisibility = ScrollBarVisibility.Auto,
            bool useScroll = true, bool showOKCancel = true, bool hasCancel = true,
            bool showMinimize = false, string reportPath = null, bool showMaximize = false)
        {
            InitializeComponent();

            Title = title;
            UserContent = content;
            presenter.Content = content;

            scrollViewer.HorizontalScrollBarVisibility = useScroll ? horizontalScrollBarVisibility : ScrollBarVisibility.Disabled;
            scrollViewer.VerticalScrollBarVisibility = useScroll ? verticalScrollBarVisibility : ScrollBarVisibility.Disabled;

            pnlButtons.Visibility = showOKCancel || !string.IsNullOrEmpty(reportPath) ? Visibility.Visible : Visibility.Collapsed;
            btnOk.Visibility = showOKCancel ? Visibility.Visible : Visibility.Collapsed;
            btnCancel.Visibility = showOKCancel && hasCancel ? Visibility.Visible : Visibility.Collapsed;

            _reportPath = reportPath;
            btnReport.Visibility = string.IsNullOrEmpty(reportPath) ? Visibility.Collapsed : Visibility.Visible;

            ResizeMode = showMaximize ? ResizeMode.CanResize : showMinimize ? ResizeMode.CanMinimize : ResizeMode.NoResize;

            instances.Add(this);
        }

        /// <summary>The control the dialog shows (Content is the dialog's own frame).</summary>
        public object UserContent { get; private set; }

        public string Description
        {
            get { return txtDescription.Text; }
            set
            {
                txtDescription.Text = value;
                txtDescription.Visibility = string.IsNullOrEmpty(value) ? Visibility.Collapsed : Visibility.Visible;
            }
        }

        public ImageSource UserIcon
        {
            get { return Icon; }
            set { Icon = value; }
        }

        public bool HasOkButton
        {
            get { return btnOk.Visibility == Visibility.Visible; }
            set { btnOk.Visibility = value ? Visibility.Visible : Visibility.Collapsed; }
        }

        /// <summary>When set, the dialog closes by itself (as cancelled) that long after it is shown.</summary>
        public TimeSpan? Timeout { get; set; }

        /// <summary>Labels the OK button; null hides it.</summary>
        public void SetAcceptLabel(string label)
        {
            btnOk.Content = label;
            btnOk.Visibility = label == null ? Visibility.Collapsed : Visibility.Visible;
        }

        /// <summary>Labels the Cancel button; null hides it.</summary>
        public void SetCancelLabel(string label)
        {
            btnCancel.Content = label;
            btnCancel.Visibility = label == null ? Visibility.Collapsed : Visibility.Visible;
        }

        /// <summary>Hides every open content dialog (the modeless ones stay open, out of sight).</summary>
        public static void DoHideAllInstances()
        {
            foreach (var dialog in instances.ToArray())
                dialog.Hide();
        }

        /// <summary>Accepts the content as OK does.</summary>
        public void Accept()
        {
            var editable = UserContent as EditableControl;
            if (editable != null)
            {
                if (!editable.CanAccept())
                    return;
                editable.EndEdit();
            }
            _isAccepted = true;
            Finish(true);
        }

        private void Finish(bool result)
        {
            try
            {
                // Only a dialog shown by ShowDialog takes a result; a modeless one just closes.
                DialogResult = result;
            }
            catch (InvalidOperationException)
            {
                Close();
            }
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            (UserContent as EditableControl)?.BeginEdit();
            if (Timeout.HasValue)
            {
                _timer = new DispatcherTimer(Timeout.Value, DispatcherPriority.Normal, (s, a) =>
                {
                    _timer?.Stop();
                    if (IsVisible)
                        Close();
                }, Dispatcher);
            }
        }

        private void OnOk(object sender, RoutedEventArgs e)
        {
            Accept();
        }

        private void OnCancel(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void OnClosing(object sender, CancelEventArgs e)
        {
            if (_isAccepted)
                return;
            var editable = UserContent as EditableControl;
            if (editable != null)
            {
                if (!editable.CanCancel())
                {
                    e.Cancel = true;
                    return;
                }
                editable.CancelEdit();
            }
        }

        private void OnClosed(object sender, EventArgs e)
        {
            _timer?.Stop();
            _timer = null;
            instances.Remove(this);
        }

        private void OnReport(object sender, RoutedEventArgs e)
        {
            if (File.Exists(_reportPath))
                Process.Start(new ProcessStartInfo(_reportPath) { UseShellExecute = true });
        }
    }
}
