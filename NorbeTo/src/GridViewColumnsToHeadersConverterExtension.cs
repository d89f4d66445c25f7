using System;
using System.Globalization;
using System.Windows.Markup;
using System.Windows.Data;
using System.Collections.ObjectModel;
using System.Windows.Controls;

namespace NorbeTo
{
    /// <summary>
    /// Converter from GridViewColumn collection to headers collection.
    /// </summary>
    [MarkupExtensionReturnType(typeof(IValueConverter))]
    [ValueConversion(typeof(ObservableCollection<GridViewColumn>), typeof(ObservableCollection<object>))]
    public class GridViewColumnsToHeadersConverterExtension : MarkupExtension, IValueConverter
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
            return _converter ?? (_converter = new GridViewColumnsToHeadersConverterExtension());
        }

        #endregion

        #region IValueConverter Members
        /// <summary>
        /// Converts from GridViewColumn collection to headers collection.
        /// </summary>
        /// <param name="value">Value to convert.</param>
        /// <param name="targetType">The type of the binding target property.</param>
        /// <param name="parameter">The converter parameter to use.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        /// <returns>The converted value.</returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A new collection is built on each call, so later changes to the source columns show
            // up only when the binding converts again.
            ObservableCollection<object> Headers = new ObservableCollection<object>();

            // Null values and values of any other type give an empty headers collection rather
            // than null.
            if ((null != value) && (value is ObservableCollection<GridViewColumn>))
            {
                foreach (GridViewColumn column in (value as ObservableCollection<GridViewColumn>))
                {
                    Headers.Add(column.Header);
                }
            }

            return Headers;
        }

        /// <summary>
        /// Returns null instead of throwing, so a two-way binding does not write anything back.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
        #endregion

        #region Fields
        private static IValueConverter _converter;
        #endregion
    }
}
