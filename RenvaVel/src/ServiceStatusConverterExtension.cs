/*
 * Turns a ServiceControllerStatus bound in XAML into an image resource looked up from the
 * application's resources. As a markup extension, it hands out one shared converter instance from
 * ProvideValue. Convert picks a resource key by status and looks it up, while conversion back is
 * refused.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;
using System.Globalization;
using System.ServiceProcess;

namespace RenvaVel
{
    [MarkupExtensionReturnType(typeof(IValueConverter))]
    [ValueConversion(typeof(ServiceControllerStatus), typeof(Visibility))]
    public class ServiceStatusConverterExtension : MarkupExtension, IValueConverter
    {
        /// <summary>
        /// Shared across every use of the extension and created lazily on the first ProvideValue
        /// call.
        /// </summary>
        private static IValueConverter converter = null;
        
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            if (converter == null)
                converter = new ServiceStatusConverterExtension();
            
            return converter;
        }

        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string rt = null;

            // A null or non-status value throws on this cast. Both pending states share the error
            // image key.
            switch ((ServiceControllerStatus)value)
            {
                case ServiceControllerStatus.Stopped:
                    rt = "StatusStoppedImage";
                    break;

                case ServiceControllerStatus.Running:
                    rt = "StatusRunningImage";
                    break;

                case ServiceControllerStatus.StartPending:
                case ServiceControllerStatus.StopPending:
                    rt = "StatusOnErrorImage";
                    break;

                // Paused and any other states return null without a resource lookup.
                default:
                    return null;
            }

            // TryFindResource returns null rather than throwing when the key is missing.
            return Application.Current.TryFindResource(rt);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new InvalidOperationException();
        }

        #endregion
    }
}
