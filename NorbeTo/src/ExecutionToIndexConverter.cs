using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Markup;
using SydaDor;

namespace NorbeTo
{
    /// <summary>
    /// Converter from index to execution enumeration
    /// </summary>
    [MarkupExtensionReturnType(typeof(IValueConverter))]
    public class ExecutionToIndexConverter : MarkupExtension, IValueConverter
    {
        #region MarkupExtension Members

        /// <summary>
        /// In XAML this markup extension will be called to confert.
        /// Create the converter itself or return existing converter if already created.
        /// </summary>
        /// <returns>The created converter that will be returned by the markup extension.</returns>
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            // Every XAML use shares one static instance; the converter holds no state of its own.
            return _converter ?? (_converter = new ExecutionToIndexConverter());
        }

        #endregion

        #region IValueConverter Members
        /// <summary>
        /// Converts an execution enumeration to an index.
        /// </summary>
        /// <param name="value">Value to convert.</param>
        /// <param name="targetType">The type of the binding target property.</param>
        /// <param name="parameter">The converter parameter to use.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        /// <returns>The converted value.</returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Matches on the name text, so "Auto" gives 0 and any other value gives 1, including
            // non-enum values; a null value throws here.
            return value.ToString() == "Auto" ? 0 : 1;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Index 0 is Auto and every other index is Manual, the inverse of Convert.
            return (int)value == 0 ? ExecutionMode.Auto : ExecutionMode.Manual;
        }
        #endregion

        #region Fields
        private static IValueConverter _converter;
        #endregion
    }
}
