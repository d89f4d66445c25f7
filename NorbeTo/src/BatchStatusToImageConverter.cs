using System;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;
using System.Globalization;
using System.Windows.Controls;
using IPSxCore;

namespace NorbeTo
{
    /// <summary>
    /// Converter from a batch status to the matching status image resource.
    /// </summary>
    [MarkupExtensionReturnType(typeof(IValueConverter))]
    public class BatchStatusToImageConverter : MarkupExtension, IValueConverter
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
            return _converter ?? (_converter = new BatchStatusToImageConverter());
        }

        #endregion

        #region IValueConverter Members

        /// <summary>
        /// Converts a batch status to its image resource.
        /// </summary>
        /// <param name="value">Value to convert.</param>
        /// <param name="targetType">The type of the binding target property.</param>
        /// <param name="parameter">The converter parameter to use.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        /// <returns>The converted value.</returns>
        public object Convert(object value, System.Type targetType, object parameter, CultureInfo culture)
        {
            // Compares by name text, so any value whose ToString matches the ActivityStatus member
            // name is accepted. A null value throws.
            if (value.ToString() == ActivityStatus.Completed.ToString())
                return Application.Current.MainWindow.FindResource("BatchStatusCompletedImage");
            else if (value.ToString() == ActivityStatus.Ready.ToString())
                return Application.Current.MainWindow.FindResource("BatchStatusReadyImage");
            else if (value.ToString() == ActivityStatus.OnError.ToString())
                return Application.Current.MainWindow.FindResource("BatchStatusOnErrorImage");

            // Any status other than Completed, Ready or OnError shows no image.
            return null;
        }

        /// <summary>
        /// Converting back is not supported.
        /// </summary>
        /// <param name="value">Value to convert.</param>
        /// <param name="targetType">The type of the binding target property.</param>
        /// <param name="parameter">The converter parameter to use.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        /// <returns>The converted value.</returns>
        public object ConvertBack(object value, System.Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
        #endregion

        #region Fields
        private static IValueConverter _converter;
        #endregion
    }
}
