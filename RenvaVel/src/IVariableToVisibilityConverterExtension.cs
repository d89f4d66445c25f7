/*
 * Converts a FrameworkElement to a Visibility by looking at its DataContext: a wizard page is
 * replaced by its Term, and a tree item with an Item by that Item's Variable. The result is
 * Visible only when the final object is a Zone and Collapsed otherwise. ProvideValue hands every
 * XAML use one lazily created shared converter, and ConvertBack always returns null.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;
using IPSxCore;
using IPSxCore.Expression;

namespace RenvaVel
{

	/// <summary>
	/// Use this class to perform a value conversion from a variable to a Visibility (Visible or Collapsed).
	/// </summary>
	[MarkupExtensionReturnType(typeof(IValueConverter))]
	[ValueConversion(typeof(Variable), typeof(Visibility))]
	public class IVariableToVisibilityConverterExtension : MarkupExtension, IValueConverter
	{
		private static IValueConverter converter;

		public override object ProvideValue(IServiceProvider serviceProvider)
		{
			if (converter == null)
			{
				converter = new IVariableToVisibilityConverterExtension();
			}

			return converter;
		}

		public object Convert(object value, System.Type targetType, object parameter, CultureInfo culture)
		{
            // The incoming value must be a FrameworkElement; the bound value itself is not used,
            // only its DataContext.
            object context = (value as FrameworkElement).DataContext;
		    ExpressionTreeItem item = context as ExpressionTreeItem;
		    if (context is ExpressionWizardPage)
		        context = ((ExpressionWizardPage) context).Term;
		    else if (item != null && item.Item != null)
		        context = item.Item.Variable;

		    if (context is Zone)
		        return Visibility.Visible;
		    return Visibility.Collapsed;
		}

		public object ConvertBack(object value, System.Type targetType, object parameter, CultureInfo culture)
		{
			return null;
		}
	}

}
