using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Markup;

namespace NorbeTo
{
    /// <summary>Permission ids (a user's Permissions) to the Permission objects of the configuration.</summary>
    [MarkupExtensionReturnType(typeof(IValueConverter))]
    public class GuidsToPermissions : MarkupExtension, IValueConverter
    {
        public override object ProvideValue(IServiceProvider serviceProvider) => this;

        public object Convert(object value, System.Type targetType, object parameter, CultureInfo culture)
        {
            var ids = value as IEnumerable<Guid>;
            return ids == null || ProjectManagerHelper.Configuration == null ? null : ProjectManagerHelper.FindPermissions(ids);
        }

        public object ConvertBack(object value, System.Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
