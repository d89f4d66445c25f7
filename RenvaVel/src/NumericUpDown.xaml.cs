/*
 * Keeps a double in the Value dependency property and mirrors it as text in txtValue. Changes from
 * a binding, the buttons, the arrow keys or parsed text all pass through OnValueChanged.
 * OnValueChanged rewrites the text and raises the bubbling ValueChanged event with the old and new
 * values. Typed text is parsed only in TakeText, so until then the text and Value can differ.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace RenvaVel
{
    /// <summary>
    /// A number box with up and down buttons. Value is bound two-way by default; the buttons and
    /// the Up/Down keys change it by one, and typed text is taken when the box loses the focus or
    /// on Enter (text that is not a number is dropped). ValueChanged tells every change.
    /// </summary>
    public partial class NumericUpDown : UserControl
    {
        /// <summary>
        /// The default is 0.0, and the change callback runs only when the value actually differs,
        /// so setting the same number raises no ValueChanged.
        /// </summary>
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(double), typeof(NumericUpDown),
            new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnValueChanged));


        public static readonly RoutedEvent ValueChangedEvent = EventManager.RegisterRoutedEvent("ValueChanged", RoutingStrategy.Bubble,
            typeof(RoutedPropertyChangedEventHandler<double>), typeof(NumericUpDown));

        public NumericUpDown()
        {
            InitializeComponent();
            // The callback does not run for the default value, so the initial 0 is written to the
            // box here.
            ShowValue();
        }

        public double Value
        {
            get { return (double)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }


        public event RoutedPropertyChangedEventHandler<double> ValueChanged
        {
            add { AddHandler(ValueChangedEvent, value); }
            remove { RemoveHandler(ValueChangedEvent, value); }
        }


        private static void OnValueChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            var control = (NumericUpDown)o;
            control.ShowValue();
            control.RaiseEvent(new RoutedPropertyChangedEventArgs<double>((double)e.OldValue, (double)e.NewValue, ValueChangedEvent));
        }

        private void ShowValue()
        {
            // txtValue is null until InitializeComponent has connected it, and a change made
            // before that only updates Value.
            if (txtValue != null)
                txtValue.Text = Value.ToString(CultureInfo.CurrentCulture);
        }

        private void TakeText()
        {
            double value;
            // Text is parsed in the current culture, the same one used for display. With a comma
            // decimal separator, for example, "1,5" becomes 1.5, while "abc" leaves Value as it
            // was.
            if (double.TryParse(txtValue.Text, NumberStyles.Float, CultureInfo.CurrentCulture, out value))
                Value = value;
            // The text is rewritten after every parse attempt, so rejected input is replaced by
            // the current value and accepted input is shown in normal form; e.g. "007" becomes
            // "7".
            ShowValue();
        }

        private void OnUp(object sender, RoutedEventArgs e)
        {
            // No bounds are applied, and the step is 1 whatever the value.
            Value += 1;
        }

        private void OnDown(object sender, RoutedEventArgs e)
        {
            Value -= 1;
        }

        private void OnTextLostFocus(object sender, RoutedEventArgs e)
        {
            TakeText();
        }

        private void OnTextKeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Enter:
                    TakeText();
                    // Each handled key is marked handled so it stops bubbling past this control.
                    e.Handled = true;
                    break;
                case Key.Up:
                    Value += 1;
                    e.Handled = true;
                    break;
                case Key.Down:
                    Value -= 1;
                    e.Handled = true;
                    break;
            }
        }
    }
}
