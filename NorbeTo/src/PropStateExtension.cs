using System;
using System.ComponentModel;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;
using WPFLocalizeExtension.Engine;

namespace NorbeTo
{
    /// <summary>
    /// MarkupExtensions ProvideValue
    /// </summary>
    public class PropertyStateExtension : MarkupExtension
    {
        /// <summary>
        /// Default dataBinding bei Nicht vorhanden sein
        /// </summary>
        private string _default;

        /// <summary>
        /// ProvideValue
        /// </summary>
        /// <param name="serviceProvider"></param>
        /// <returns></returns>
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            // Returning this when there is no dependency target, for example inside a template,
            // lets WPF call ProvideValue again later for the real target.
            IProvideValueTarget target = serviceProvider.GetService(typeof(IProvideValueTarget)) as IProvideValueTarget;
            if (target == null) return this;
            DependencyObject dependencyObj = target.TargetObject as DependencyObject;
            DependencyProperty dependencyProperty = target.TargetProperty as DependencyProperty;
            if ((dependencyObj == null) || (dependencyProperty == null))
                return this;
            if (!ElementStateOperations.HasPropertyValue(dependencyObj, dependencyProperty)) // only add each value once
            {
                // Default is parsed with the property's type converter using the invariant
                // culture, so "True" or "12.5" read the same in every locale.
                object value = PropertyValueConverter.ConvertFromString(dependencyObj.GetType(), dependencyProperty, Default);
                ElementStateOperations.AddPropertyValue(dependencyObj, dependencyProperty, value);
            }
            // The returned binding writes changes back to the stored state, so the element value
            // and the state stay in sync.
            return ElementStateOperations.CreateBinding(dependencyObj, dependencyProperty).ProvideValue(serviceProvider);
        }

        public string Default { get { return _default; } set { _default = value; } }
    }

    /// <summary>
    /// Class PropertyValueConverter for PropertyStateExtension
    /// </summary>
    class PropertyValueConverter : IValueConverter
    {
        /// <summary>
        /// Returns the state
        /// </summary>
        public ElementState State { get; set; }

        /// <summary>
        /// Return the target dependency object
        /// </summary>
        public DependencyObject Target { get; set; }

        /// <summary>
        /// Return the dependency property of the target dependency object
        /// </summary>
        public DependencyProperty Property { get; set; }

        /// <summary>
        /// Concretes the value into the object is saved
        /// </summary>
        /// <param name="value"></param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Convert requires the value to be registered first; PropertyStateExtension always
            // adds it before it creates the binding.
            if (ElementStateOperations.HasPropertyValue(Target, Property))
                return ElementStateOperations.GetPropertyValue(Target, Property);
            else
                throw new ArgumentException(String.Format(LocalizeDictionary.GetString("PropertyStateError"), Target, Property.Name));

        }


        /// <summary>
        /// Writes the value back into the state
        /// </summary>
        /// <param name="value"></param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
                // ConvertBack stores the value in State and returns DoNothing, so the source is
                // never written through the binding.
                State.UpdateValue(Property, value);
                return Binding.DoNothing;           
        }

        /// <summary>
        /// Converts value from string to value with corresponding type
        /// </summary>
        /// <param name="targetType"></param>
        /// <param name="property"></param>
        /// <param name="stringValue"></param>
        /// <returns></returns>
        public static object ConvertFromString(Type targetType, DependencyProperty property, string stringValue)
        {
            // The descriptor is looked up for the concrete target type, so registered properties
            // and attached properties get the converter that fits them.
            return DependencyPropertyDescriptor.FromProperty(property, targetType).Converter.ConvertFromInvariantString(stringValue);
        }

        /// <summary>
        /// Converts value from value with corresponding type to string (path)
        /// </summary>
        /// <param name="targetType"></param>
        /// <param name="property"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public static string ConvertToString(Type targetType, DependencyProperty property, object value)
        {
            return DependencyPropertyDescriptor.FromProperty(property, targetType).Converter.ConvertToInvariantString(value);
        }
    }

    /// <summary>
    /// Class State for save the state information
    /// </summary>
    public class State
    {
        /// <summary>
        /// States of the GUI elements
        /// </summary>
        public readonly System.Collections.Generic.List<Element> Elements = new System.Collections.Generic.List<Element>();
        /// <summary>
        /// Statusselection of the object
        /// </summary>
        public string SelectionStatus;

        /// <summary>
        /// Loading the state
        /// </summary>
        /// <param name="xml"></param>
        internal State(System.Xml.XmlReader xml)
        {
            // A null reader gives an empty state; this is used by the parameterless constructor.
            if (xml != null)
                Read(xml);
        }

        /// <summary>
        /// Creates an empty state
        /// </summary>
        public State() : this(null) { }


        /// <summary>
        /// Read the state from a specific XML-file
        /// </summary>
        /// <param name="xml"></param>
        private void Read(System.Xml.XmlReader xml)
        {
            // The attribute must be read before the loop moves the reader off the state node.
            string value = xml.GetAttribute("selectionstatus");
            if (!string.IsNullOrWhiteSpace(value))
                SelectionStatus = value;

            int depth = xml.Depth;
            // The loop starts on the state node and reads until the reader leaves its subtree, so
            // element nodes anywhere below it are collected.
            do
            {
                if (xml.NodeType == System.Xml.XmlNodeType.Element)
                {
                    if (xml.Name.Equals("element", StringComparison.InvariantCultureIgnoreCase))
                    {
                        Elements.Add(new Element(xml));
                    }
                }
            } while (xml.Read() && xml.Depth > depth);

        }

        /// <summary>
        /// Writing in a specific node in a XML-file
        /// </summary>
        /// <param name="xml"></param>
        internal void Write(System.Xml.XmlWriter xml)
        {
            xml.WriteStartElement("state");
            // SelectionStatus is written only when it is not empty, so reading it back gives null
            // rather than "".
            if (!string.IsNullOrEmpty(SelectionStatus))
            {
                xml.WriteAttributeString("selectionstatus", SelectionStatus);
            }
            if (Elements != null)
            {
                foreach (Element element in Elements)
                {
                    element.Write(xml);
                }
            }
            xml.WriteEndElement();
        }
    }

    /// <summary>
    /// Class Element for savin all properties of a specific element
    /// </summary>
    public class Element
    {
        /// <summary>
        /// Single GUI-Element
        /// </summary>
        public readonly System.Collections.Generic.List<Property> Properties = new System.Collections.Generic.List<Property>();
        /// <summary>
        /// Universal Id of an element
        /// </summary>
        public string UId;

        /// <summary>
        /// Loads all properties of a specific element and saves their UId
        /// </summary>
        /// <param name="xml"></param>
        public Element(System.Xml.XmlReader xml)
        {
            if (xml != null)
                Read(xml);
        }

        /// <summary>
        /// Creates an empty element
        /// </summary>
        internal Element() : this(null) { }

        /// <summary>
        /// Read from a spezific XML-file
        /// </summary>
        /// <param name="xml"></param>
        internal void Read(System.Xml.XmlReader xml)
        {
            string value = xml.GetAttribute("uid");
            // A missing or blank uid leaves UId null; Write then writes the uid attribute with
            // that null value.
            if (!string.IsNullOrWhiteSpace(value)) UId = value;
            if (xml.IsEmptyElement) return;

            int depth = xml.Depth;
            do
            {
                if (xml.NodeType == System.Xml.XmlNodeType.Element)
                {
                    if (xml.Name.Equals("property", StringComparison.InvariantCultureIgnoreCase))
                    {
                        Properties.Add(new Property(xml));
                    }
                }
            } while (xml.Read() && xml.Depth > depth);

        }

        /// <summary>
        /// Write in a specific destination in a XML-sheet
        /// </summary>
        /// <param name="xml"></param>
        internal void Write(System.Xml.XmlWriter xml)
        {
            xml.WriteStartElement("element");
            xml.WriteAttributeString("uid", UId);
            if (Properties != null)
            {
                foreach (Property property in Properties)
                {
                    // Element writes the property tags itself, and Property.Write writes only the
                    // content inside them.
                    xml.WriteStartElement("property");
                    property.Write(xml);
                    xml.WriteEndElement();
                }
            }
            xml.WriteEndElement();
        }
    }
}
