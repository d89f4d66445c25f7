using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Data;
using System.Xml;

namespace NorbeTo
{
    /// <summary>
    /// The values PropertyStateExtension keeps for one element: each property's value, kept in
    /// memory, or (Persist mode) also in the element of the stored state with the element's Uid.
    /// </summary>
    public class ElementState
    {
        private readonly Dictionary<DependencyProperty, object> _values = new Dictionary<DependencyProperty, object>();

        public ElementState(DependencyObject target)
        {
            Target = target;
        }

        public DependencyObject Target { get; private set; }

        public bool HasValue(DependencyProperty property) => _values.ContainsKey(property);

        public object GetValue(DependencyProperty property) => _values[property];

        /// <summary>Takes a new value of property; in Persist mode it also goes into the stored state.</summary>
        public void UpdateValue(DependencyProperty property, object value)
        {
            _values[property] = value;
            if (ElementStateOperations.Mode != ElementStateMode.Persist)
                return;
            Element element = ElementStateOperations.FindElement(Target, true);
            if (element == null)
                return;
            string text = PropertyValueConverter.ConvertToString(Target.GetType(), property, value);
            Property stored = element.Properties.Find(p => p.Name == property.Name);
            if (stored == null)
                element.Properties.Add(new Property { Name = property.Name, Value = text });
            else
                stored.Value = text;
        }
    }

    /// <summary>One stored property value ("property" node: name attribute, value as text).</summary>
    public class Property
    {
        public string Name;
        public string Value;

        public Property()
        {
        }

        public Property(XmlReader xml)
        {
            Name = xml.GetAttribute("name");
            Value = xml.GetAttribute("value");
        }

        /// <summary>Writes the content of the property node; Element writes the node itself.</summary>
        internal void Write(XmlWriter xml)
        {
            xml.WriteAttributeString("name", Name);
            xml.WriteAttributeString("value", Value);
        }
    }

    /// <summary>The stored state: read from and written to a file ("state" root node).</summary>
    public class ElementStatePersistency
    {
        public State state = new State();

        public string FileName { get; private set; }

        public ElementStatePersistency(string fileName)
        {
            FileName = fileName;
            if (!File.Exists(fileName))
                return;
            using (XmlReader xml = XmlReader.Create(fileName))
            {
                if (xml.ReadToFollowing("state"))
                    state = new State(xml);
            }
        }

        public void Save()
        {
            using (XmlWriter xml = XmlWriter.Create(FileName, new XmlWriterSettings { Indent = true }))
                state.Write(xml);
        }
    }

    /// <summary>
    /// Keeps the ElementState of each element that PropertyStateExtension serves, and the stored
    /// state (Persistency, with the tree selection) in Persist mode.
    /// </summary>
    public static class ElementStateOperations
    {
        private static readonly ConditionalWeakTable<DependencyObject, ElementState> States = new ConditionalWeakTable<DependencyObject, ElementState>();

        public static ElementStateMode Mode { get; set; } = ElementStateMode.Default;

        public static ElementStatePersistency Persistency { get; private set; }

        /// <summary>Persist mode on the state file: values and selection are read from it now and written by Save.</summary>
        public static void Load(string fileName)
        {
            Persistency = new ElementStatePersistency(fileName);
            Mode = ElementStateMode.Persist;
        }

        public static void Save()
        {
            Persistency?.Save();
        }

        public static ElementState GetState(DependencyObject target) => States.GetValue(target, t => new ElementState(t));

        public static bool HasPropertyValue(DependencyObject target, DependencyProperty property)
        {
            ElementState state;
            return States.TryGetValue(target, out state) && state.HasValue(property);
        }

        public static object GetPropertyValue(DependencyObject target, DependencyProperty property) => GetState(target).GetValue(property);

        /// <summary>Registers the first value; a value stored for the element's Uid wins over the default.</summary>
        public static void AddPropertyValue(DependencyObject target, DependencyProperty property, object value)
        {
            Element element = Mode == ElementStateMode.Persist ? FindElement(target, false) : null;
            Property stored = element?.Properties.Find(p => p.Name == property.Name);
            if (stored != null)
                value = PropertyValueConverter.ConvertFromString(target.GetType(), property, stored.Value);
            GetState(target).UpdateValue(property, value);
        }

        /// <summary>A two-way binding of the property to its state through PropertyValueConverter.</summary>
        public static Binding CreateBinding(DependencyObject target, DependencyProperty property)
        {
            return new Binding
            {
                Source = target,
                Mode = BindingMode.TwoWay,
                Converter = new PropertyValueConverter { State = GetState(target), Target = target, Property = property },
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
            };
        }

        internal static Element FindElement(DependencyObject target, bool create)
        {
            string uid = (target as UIElement)?.Uid;
            if (Persistency == null || string.IsNullOrEmpty(uid))
                return null;
            Element element = Persistency.state.Elements.Find(e => e.UId == uid);
            if (element == null && create)
            {
                element = new Element { UId = uid };
                Persistency.state.Elements.Add(element);
            }
            return element;
        }
    }
}
