using System;
using System.Globalization;
using System.Windows.Markup;
using System.Windows.Data;
using IPSxCore;

namespace NorbeTo
{
    /// <summary>
    /// Converter from ActivityStatus enumeration to bool.
    /// </summary>
    [MarkupExtensionReturnType(typeof(IValueConverter))]
    [ValueConversion(typeof(ActivityStatus), typeof(bool))]
    public class ActivityStatusToBoolConverterExtension : MarkupExtension, IValueConverter
    {
        #region MarkupExtension Members

        /// <summary>
        /// In XAML this markup extension will be called to confert.
        /// Create the converter itself or return existing converter if already created.
        /// </summary>
        /// <returns>The created converter that will be returned by the markup extension.</returns>
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            // One shared instance serves every XAML use.
            return _converter ?? (_converter = new ActivityStatusToBoolConverterExtension());
        }

        #endregion

        #region IValueConverter Members
        /// <summary>
        /// Converts an ActivityStatus to true when it equals the status named by the parameter.
        /// </summary>
        /// <param name="value">Value to convert.</param>
        /// <param name="targetType">The type of the binding target property.</param>
        /// <param name="parameter">The converter parameter to use.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        /// <returns>The converted value.</returns>
        public object Convert(object value, System.Type targetType, object parameter, CultureInfo culture)
        {
            // True only when the status equals the member named by the string parameter. A missing
            // or non-string parameter, or a non-status value, gives false. An unknown name makes
            // Enum.Parse throw.
            if ((null != value) && (value is ActivityStatus) &&
                (null != parameter) && (parameter is string))
            {
                return (value.Equals(Enum.Parse(typeof(ActivityStatus), parameter as string)));
            }

            return false;
        }

        /// <summary>
        /// Returns null instead of throwing, so a two-way binding does not write anything back.
        /// </summary>
        public object ConvertBack(object value, System.Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
        #endregion

        #region Fields
        private static IValueConverter _converter;
        #endregion
    }
}
