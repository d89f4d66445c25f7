/*
 * Base for markup extensions whose subclasses supply only a raw value through the parameterless
 * ProtectedProvideValue, which ProvideValue then converts to the type of the target property.
 * ProvideValue resolves the IProvideValueTarget and passes it down a chain of virtual overloads,
 * from target to property to property type, any of which a subclass can override; the last calls
 * Convert on the raw value. Static helpers read a target's property type and write a value to a
 * dependency property or a plain CLR property.
 */
using System;
using System.ComponentModel;
using System.Reflection;
using System.Windows;
using System.Windows.Markup;

namespace RenvaVel
{
    public abstract class ValueMarkupExtension : MarkupExtension
    {
        protected abstract object ProtectedProvideValue();
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            IProvideValueTarget target = serviceProvider.GetService(typeof(IProvideValueTarget)) as IProvideValueTarget;
            if (target == null || target.TargetObject == null)
                return null;
            // WPF reports this internal type as the target while the extension sits in a template;
            // returning the extension itself leaves it in place to be provided again for the real
            // element.
            if (target.TargetObject.GetType().FullName == "System.Windows.SharedDp")
                return this;
            return ProtectedProvideValue(target, serviceProvider);
        }

        /// <summary>
        /// Handles the two kinds of target property, a DependencyProperty or a reflected
        /// PropertyInfo; anything else yields null.
        /// </summary>
        public static Type GetPropertyType(object targetProperty)
        {
            DependencyProperty depProp = targetProperty as DependencyProperty;
            if (depProp != null)
                return depProp.PropertyType;

            PropertyInfo member = targetProperty as PropertyInfo;
            if (member != null)
                return member.PropertyType;

            return null;
        }
        public static Type GetPropertyType(IProvideValueTarget target)
        {
            return GetPropertyType(target.TargetProperty);
        }
        public static void SetValue(IProvideValueTarget target, object value)
        {
            object prop = target.TargetProperty;

            if (prop is DependencyProperty)
            {
                DependencyProperty depProp = prop as DependencyProperty;
                DependencyObject depObj = target.TargetObject as DependencyObject;

                // Writes on the object's dispatcher thread, blocking until done when called from
                // another thread.
                if (depObj.CheckAccess())
                    depObj.SetValue(depProp, value);
                else
                    depObj.Dispatcher.Invoke(new System.Action(delegate () { depObj.SetValue(depProp, value); }));
            }
            else
            {
                PropertyInfo member = prop as PropertyInfo;
                member.SetValue(target.TargetObject, value, null);
            }
        }
        /// <summary>
        /// Strings are produced with ToString; other types go through their TypeDescriptor
        /// converter, fed the value itself when accepted or its text otherwise. A null value, or
        /// any exception during conversion, gives null.
        /// </summary>
        public static object Convert(Type targetType, object value)
        {
            if (value == null)
                return null;
            if (targetType == typeof(string))
                return value.ToString();

            TypeConverter converter = TypeDescriptor.GetConverter(targetType);
            try
            {
                if (converter.CanConvertFrom(value.GetType()))
                    return converter.ConvertFrom(value);
                else
                    return converter.ConvertFrom(value.ToString());
            }
            catch (Exception)
            {
                //   Ignore
            }
            return null;
        }

        /// <summary>
        /// Each overload narrows what it passes on, so overriding one replaces every step after it.
        /// </summary>
        protected virtual object ProtectedProvideValue(IProvideValueTarget target, IServiceProvider serviceProvider)
        {
            return ProtectedProvideValue(target.TargetProperty, serviceProvider);
        }
        protected virtual object ProtectedProvideValue(object targetProperty, IServiceProvider serviceProvider)
        {
            return ProtectedProvideValue(GetPropertyType(targetProperty), serviceProvider);
        }
        protected virtual object ProtectedProvideValue(Type targetType, IServiceProvider serviceProvider)
        {
            return Convert(targetType, ProtectedProvideValue());
        }
    }
}
