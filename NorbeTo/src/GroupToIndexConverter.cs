using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Windows.Data;
using System.Windows.Markup;

using IPSxCore;
using SydaDor;

namespace NorbeTo
{
    /// <summary>
    /// Converter from group id collection to group index.
    /// </summary>
    [MarkupExtensionReturnType(typeof(IValueConverter))]
    public class GroupToIndexConverter : MarkupExtension, IValueConverter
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
            return _converter ?? (_converter = new GroupToIndexConverter());
        }

        #endregion

        #region IValueConverter Members
        /// <summary>
        /// Converts from group id collection to the index of the last group; 0 when there is none.
        /// </summary>
        /// <param name="value">Value to convert.</param>
        /// <param name="targetType">The type of the binding target property.</param>
        /// <param name="parameter">The converter parameter to use.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        /// <returns>The converted value.</returns>
        public object Convert(object value, System.Type targetType, object parameter, CultureInfo culture)
        {
            // Index 0 stands for no group. Group n is at index n, counting from 1 in
            // Configuration.Groups order. Example: the third group maps to index 3.
            ObservableCollection<System.Guid> values = value as ObservableCollection<System.Guid>;

            if (values == null || values.Count == 0) return 0;

            System.Guid id = new Guid();

            // Only the last id in the collection counts; earlier ids are ignored.
            foreach (System.Guid v in values)
            {
                 id = v;
            }
            
            int i = 1;

            foreach (Group g in ProjectManagerHelper.Configuration.Groups)
            {
                if (g.Id == id) return i;
                else i++;
            }
                
            // An id not present in Configuration.Groups also maps to 0.
            return 0;
        }

        public object ConvertBack(object value, System.Type targetType, object parameter, CultureInfo culture)
        {
            // Index 0 gives an empty collection. Index n gives a one-element collection holding
            // the id of group n-1, counting from 0. Example: index 3 gives the third group's id.
            if ((int)value == 0) return new ObservableCollection<Guid>();

            int i = 0;

            foreach (Group g in ProjectManagerHelper.Configuration.Groups)
            {
                if(i == (int)value-1) return new ObservableCollection<Guid>() {g.Id} ;
                else i++;
            }

            // An index beyond the group count gives null.
            return null;
        }
        #endregion

        #region Fields
        private static IValueConverter _converter;
        #endregion
    }
}
