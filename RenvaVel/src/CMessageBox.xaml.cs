/*
 * Provides the application's localized message box and static Show overloads that build it, show
 * it modally and return the pressed button. The shorter overloads funnel into the nine-argument
 * Show. That overload moves onto the application dispatcher's thread when needed and then
 * constructs the box. The constructor picks owner, icon and one button per possible result, and
 * each click stores its result before closing. ShowModal and HideModal only toggle a window's
 * IsEnabled and belong in pairs.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media.Imaging;

namespace RenvaVel
{
    public enum eMessageBoxButton
    {
        OK,
        /// <summary>
        /// Ok is an alias with the same value as OK, so both names compare equal.
        /// </summary>
        Ok = OK,
        OKCancel,
        OkCancel = OKCancel,
        YesNo,
        YesNoCancel
    }

    public enum eMessageBoxImage
    {
        None,
        Error,
        Stop,
        Warning,
        Question,
        Information,
        Asterisk,
        Update
    }

    public enum eMessageBoxResult
    {
        None,
        OK,
        Ok = OK,
        Cancel,
        Yes,
        No
    }

    /// <summary>
    /// The application's message box: a message with an icon and the buttons asked for; Show
    /// returns the button pressed, the default result for Enter, and Cancel (or None when there
    /// is no Cancel button) when the box is closed otherwise. It may be called from any thread.
    /// </summary>
    public partial class CMessageBox : Window
    {
        /// <summary>
        /// This stays None until a button is clicked, and the constructor raises it to Cancel when
        /// a Cancel button exists, so closing from the title bar reports Cancel.
        /// </summary>
        private eMessageBoxResult _result = eMessageBoxResult.None;
        /// <summary>
        /// Both stay null unless showAction is true and an action is given, which leaves OnAction
        /// doing nothing otherwise.
        /// </summary>
        private Action<Window> _action;
        private Window _actionOwner;

        /// <summary>
        /// A box to show with ShowDialog and read with GetResult. content and userControl are
        /// shown under the message; action, when showAction is set, gets a button of its own and
        /// is called with actionOwner.
        /// </summary>
        public CMessageBox(eMessageBoxButton button, eMessageBoxImage icon, string message, string caption,
            eMessageBoxResult defaultResult = eMessageBoxResult.None, Window owner = null, Action<Window> action = null,
            Window actionOwner = null, object content = null, object userControl = null, bool showAction = false)
        {
            InitializeComponent();
            pnlContent.Content = content;
            pnlUserControl.Content = userControl;
            if (showAction && action != null)
            {
                _action = action;
                _actionOwner = actionOwner;
                // The button's text is the string-table entry keyed by the delegate's method name.
                btnAction.Content = LocalizeDictionary.GetString(action.Method.Name);
                btnAction.Visibility = Visibility.Visible;
            }

            if (owner == null)
                owner = Application.Current?.MainWindow;
            // WPF rejects a window that has never been shown as Owner, so the fallback main window
            // is used only when loaded and visible, and otherwise the box centres on the screen.
            if (owner != null && owner != this && owner.IsLoaded && owner.IsVisible)
            {
                Owner = owner;
                WindowStartupLocation = WindowStartupLocation.CenterOwner;
            }
            else
            {
                WindowStartupLocation = WindowStartupLocation.CenterScreen;
            }

            Title = caption ?? string.Empty;
            txtMessage.Text = message ?? string.Empty;
            imgIcon.Source = GetIcon(icon);
            // An icon of None yields a null source, and the collapsed image then takes no space.
            imgIcon.Visibility = imgIcon.Source == null ? Visibility.Collapsed : Visibility.Visible;

            var results = new List<eMessageBoxResult>();
            switch (button)
            {
                case eMessageBoxButton.OK:
                    results.Add(eMessageBoxResult.OK);
                    break;
                case eMessageBoxButton.OKCancel:
                    results.Add(eMessageBoxResult.OK);
                    results.Add(eMessageBoxResult.Cancel);
                    break;
                case eMessageBoxButton.YesNo:
                    results.Add(eMessageBoxResult.Yes);
                    results.Add(eMessageBoxResult.No);
                    break;
                case eMessageBoxButton.YesNoCancel:
                    results.Add(eMessageBoxResult.Yes);
                    results.Add(eMessageBoxResult.No);
                    results.Add(eMessageBoxResult.Cancel);
                    break;
            }
            if (results.Contains(eMessageBoxResult.Cancel))
                _result = eMessageBoxResult.Cancel;

            // The buttons dock from the right, so they are added last first.
            for (var index = results.Count - 1; index >= 0; index--)
            {
                var result = results[index];
                // IsDefault marks the button matching defaultResult or, with no default, the first
                // in results (for YesNoCancel with None, Enter answers Yes). IsCancel marks the
                // Cancel button, or the lone button of an OK box, so Esc activates it.
                var control = new Button
                {
                    Content = LocalizeDictionary.GetString(result.ToString()),
                    MinWidth = 75,
                    Margin = new Thickness(4, 0, 0, 0),
                    IsDefault = result == defaultResult || (defaultResult == eMessageBoxResult.None && index == 0),
                    IsCancel = result == eMessageBoxResult.Cancel || (results.Count == 1)
                };
                DockPanel.SetDock(control, Dock.Right);
                // _result is set before DialogResult because setting DialogResult closes the
                // dialog and lets ShowDialog return to the code that reads GetResult.
                control.Click += (s, e) =>
                {
                    _result = result;
                    DialogResult = true;
                };
                pnlButtons.Children.Add(control);
            }
        }

        public static eMessageBoxResult Show(string message)
        {
            // With a null owner and caption the box gets an empty title, OK only and no icon.
            return Show(null, message, null);
        }

        public static eMessageBoxResult Show(string message, string caption, eMessageBoxButton button = eMessageBoxButton.OK,
            eMessageBoxImage icon = eMessageBoxImage.None, eMessageBoxResult defaultResult = eMessageBoxResult.None)
        {
            return Show(null, message, caption, button, icon, defaultResult);
        }

        public static eMessageBoxResult Show(Window owner, string message, string caption = null, eMessageBoxButton button = eMessageBoxButton.OK,
            eMessageBoxImage icon = eMessageBoxImage.None, eMessageBoxResult defaultResult = eMessageBoxResult.None)
        {
            // The icon is passed explicitly, so the Error default of the fuller overload applies
            // only to its direct callers.
            return Show(owner, null, null, message, false, caption, button, icon, defaultResult);
        }

        /// <summary>
        /// As Show, with one more button when showAction is true: it calls action with
        /// actionOwner (e.g. an export of diagnostic data from an error message).
        /// </summary>
        public static eMessageBoxResult Show(Window owner, Action<Window> action, Window actionOwner, string message, bool showAction,
            string caption, eMessageBoxButton button = eMessageBoxButton.OK, eMessageBoxImage icon = eMessageBoxImage.Error,
            eMessageBoxResult defaultResult = eMessageBoxResult.None)
        {
            var dispatcher = Application.Current?.Dispatcher;
            // Off the UI thread the call re-enters itself synchronously on the dispatcher and
            // blocks until the user answers; with no Application there is no dispatcher, and the
            // box is built on the current thread.
            if (dispatcher != null && !dispatcher.CheckAccess())
                return (eMessageBoxResult)dispatcher.Invoke(new Func<eMessageBoxResult>(() =>
                    Show(owner, action, actionOwner, message, showAction, caption, button, icon, defaultResult)));

            var box = new CMessageBox(button, icon, message, caption, defaultResult, owner, action, actionOwner, null, null, showAction);
            box.ShowDialog();
            return box.GetResult();
        }

        /// <summary>The button the box was closed with (see the class).</summary>
        public eMessageBoxResult GetResult()
        {
            return _result;
        }

        /// <summary>Blocks the owner's input while a background job runs; HideModal gives it back.</summary>
        public static void ShowModal(Window owner)
        {
            SetEnabled(owner, false);
        }

        public static void HideModal(Window owner)
        {
            SetEnabled(owner, true);
        }

        private static void SetEnabled(Window owner, bool enabled)
        {
            if (owner == null)
                owner = Application.Current?.MainWindow;
            if (owner == null)
                return;
            // IsEnabled may only be set on the window's own thread, so other threads marshal
            // through its dispatcher and wait.
            if (owner.Dispatcher.CheckAccess())
                owner.IsEnabled = enabled;
            else
                owner.Dispatcher.Invoke(new Action(() => owner.IsEnabled = enabled));
        }

        private void OnAction(object sender, RoutedEventArgs e)
        {
            _action?.Invoke(_actionOwner);
        }

        private static BitmapSource GetIcon(eMessageBoxImage image)
        {
            Icon icon;
            switch (image)
            {
                case eMessageBoxImage.Error:
                // Stop shares the error icon, and Asterisk and Update share the information icon.
                case eMessageBoxImage.Stop:
                    icon = SystemIcons.Error;
                    break;
                case eMessageBoxImage.Warning:
                    icon = SystemIcons.Warning;
                    break;
                case eMessageBoxImage.Question:
                    icon = SystemIcons.Question;
                    break;
                case eMessageBoxImage.Information:
                case eMessageBoxImage.Asterisk:
                case eMessageBoxImage.Update:
                    icon = SystemIcons.Information;
                    break;
                default:
                    return null;
            }
            // Converts the system icon's handle into a WPF bitmap, and the empty rect takes the
            // whole icon.
            return Imaging.CreateBitmapSourceFromHIcon(icon.Handle, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
        }
    }
}
