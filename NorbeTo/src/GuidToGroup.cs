using IPSxCore;
using SydaDor;
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Markup;

namespace NorbeTo
{
    /// <summary>
    /// Converter from Guid value to Group object. If the value is null, the "All users" group will be returned.
    /// </summary>
    [MarkupExtensionReturnType(typeof(IValueConverter))]
    public class GuidToGroup : MarkupExtension, IValueConverter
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
            return _converter ?? (_converter = new GuidToGroup());
        }

        #endregion

        #region IValueConverter Members
        /// <summary>
        /// Converts Guid value to Group object. If the value is null, the "All users" group will be returned.
        /// </summary>
        /// <param name="value">Value to convert.</param>
        /// <param name="targetType">The type of the binding target property.</param>
        /// <param name="parameter">The converter parameter to use.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        /// <returns>The converted value.</returns>
        public object Convert(object value, System.Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                return Group.AllUserGroup;
            }

            Guid id = (Guid)value;

            // Set to null before the loop below reads GroupsAll.
            ProjectManagerHelper.Configuration.GroupsAll = null;

            foreach (Group g in ProjectManagerHelper.Configuration.GroupsAll)
            {
                if (g.Id == id)
                {
                    return g;
                }
            }
            
            // An id matching no group gives null, not the all-users group.
            return null;
        }

           public object ConvertBack(object value, System.Type targetType, object parameter, CultureInfo culture)
        {
            // A null group converts back to the empty Guid. A non-null object that is not a Group
            // causes a NullReferenceException.
            return (value != null) ? ((value as Group).Id) : default(Guid);
        }
        #endregion

        #region Fields
        private static IValueConverter _converter;
        #endregion
    }
}
