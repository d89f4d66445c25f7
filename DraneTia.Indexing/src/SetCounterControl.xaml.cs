/*
 * Edits SetCounterSettings through a WPF control. It binds to the settings, shows the condition in
 * an expression editor, and maps four radio buttons to Reset values 0 to 3. Selection and date
 * changes call ValidateSelection, which writes Reset, and for daily and yearly modes the Stamp,
 * back into the settings at once.
 */
namespace DraneTia
{
    using System;
    using System.ComponentModel;
    using System.Globalization;
    using System.Windows;
    using System.Windows.Controls;

    using RenvaVel;

    // <summary>
    // Interaction logic for SetCounterControl.xaml
    // </summary>
    public partial class SetCounterControl : UserControl, IEditableObject
    {
        private readonly SetCounterSettings settings;

        /// <summary>
        /// Samples is cleared first, so AddExpressions builds a fresh list from it.
        /// </summary>
        public SetCounterControl(SetCounterSettings settings)
        {
            this.settings = settings;
            this.DataContext = settings;
            this.InitializeComponent();
            if (settings != null)
            {
                this.Condition.Expression = settings.Condition;
            }

            this.Condition.Samples = null;
            this.Condition.Samples = this.Condition.Samples.AddExpressions(false, true, true, false, false);
        }

        /// <summary>
        /// The radio buttons are set from the stored Reset value each time editing begins.
        /// </summary>
        public void BeginEdit()
        {
            this.ctlNever.IsChecked = settings.Reset == 0;
            this.ctlEveryDay.IsChecked = settings.Reset == 1;
            this.ctlEveryBatch.IsChecked = settings.Reset == 2;
            this.ctlEveryYear.IsChecked = settings.Reset == 3;
        }

        private void SelectionChanged(object sender, RoutedEventArgs e)
        {
            if (ctlEveryYear.IsChecked == true)
            {
                // Yearly mode shows the stored reset date, or today when the stamp is missing or
                // not in MM/dd/yyyy form.
                if (!DateTime.TryParseExact(settings.Stamp, "MM/dd/yyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime val))
                {
                    val = DateTime.Now;
                }

                this.dateYearReset.SelectedDate = val;
            }

            this.ValidateSelection();
        }

        private void ValidateSelection()
        {
            if (ctlNever.IsChecked == true)
            {
                settings.Reset = 0;
            }
            else if (ctlEveryDay.IsChecked == true)
            {
                settings.Reset = 1;
                // Daily mode stamps today, so the counter keeps its value until the date next
                // changes.
                settings.Stamp = DateTime.Now.ToString("MM/dd/yyyy", CultureInfo.InvariantCulture);
            }
            else if (ctlEveryBatch.IsChecked == true)
            {
                settings.Reset = 2;
            }
            else if (ctlEveryYear.IsChecked == true)
            {
                settings.Reset = 3;
                // The stamp is left as it was when no date is picked.
                if (dateYearReset.SelectedDate.HasValue)
                {
                    settings.Stamp = dateYearReset.SelectedDate.Value.ToString("MM/dd/yyyy", CultureInfo.InvariantCulture);
                }
            }
        }

        public void CancelEdit()
        {
            // Writes the current radio state back rather than restoring earlier values.
            this.ValidateSelection();
        }

        /// <summary>
        /// There is nothing to commit here, because changes reach the settings as they are made.
        /// </summary>
        public void EndEdit()
        {
        }

        private void DateYearReset_OnSelectedDateChanged(object sender, SelectionChangedEventArgs e)
        {
            this.ValidateSelection();
        }
    }
}
