/*
 * Value converters that are also XAML markup extensions, so bindings can create them inline.
 * GuidsToItems maps a sequence of ids to the matching objects, and each subclass picks one
 * ProjectManagerHelper lookup: permissions, users or groups. GuidToPermissionName maps a single
 * permission id to its display name. Every conversion is one-way.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Markup;

namespace NorbeTo
{
    /// <summary>Ids (users, groups or permissions) to the objects of the current configuration, for the lists that show them.</summary>
    [MarkupExtensionReturnType(typeof(IValueConverter))]
    public abstract class GuidsToItems : MarkupExtension, IValueConverter
    {
        /// <summary>
        /// Returning itself makes the extension instance the converter used by the binding.
        /// </summary>
        public override object ProvideValue(IServiceProvider serviceProvider) => this;

        protected abstract object Find(IEnumerable<Guid> ids);

        public object Convert(object value, System.Type targetType, object parameter, CultureInfo culture)
        {
            var ids = value as IEnumerable<Guid>;
            // A value that is not a Guid sequence, such as null or a list of strings, yields null,
            // and so does having no configuration loaded; Find runs only when both are present.
            return ids == null || ProjectManagerHelper.Configuration == null ? null : Find(ids);
        }

        public object ConvertBack(object value, System.Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    public class GuidsToPermissions : GuidsToItems
    {
        protected override object Find(IEnumerable<Guid> ids) => ProjectManagerHelper.FindPermissions(ids);
    }

    public class GuidsToUsers : GuidsToItems
    {
        protected override object Find(IEnumerable<Guid> ids) => ProjectManagerHelper.FindUsers(ids);
    }

    public class GuidsToGroups : GuidsToItems
    {
        protected override object Find(IEnumerable<Guid> ids) => ProjectManagerHelper.FindGroups(ids);
    }

    /// <summary>A permission id (of a group's permission check box) to the permission's name.</summary>
    [MarkupExtensionReturnType(typeof(IValueConverter))]
    public class GuidToPermissionName : MarkupExtension, IValueConverter
    {
        public override object ProvideValue(IServiceProvider serviceProvider) => this;

        public object Convert(object value, System.Type targetType, object parameter, CultureInfo culture)
        {
            // A non-Guid value or a missing configuration gives null, and an id with no matching
            // permission also gives null through the null-conditional access.
            return value is Guid id && ProjectManagerHelper.Configuration != null ? ProjectManagerHelper.FindPermission(id)?.DisplayName : null;
        }

        public object ConvertBack(object value, System.Type targetType, object parameter, CultureInfo culture)
        {
            // Names are never turned back into ids.
            throw new NotSupportedException();
        }
    }
}
