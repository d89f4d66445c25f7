/*
 * Holds one named parameter: a single string value, an observable list of item strings and a
 * default flag, with change notification through HierarchicalData. It loads from and saves to a
 * Parameter XML element, so Read accepts what Write produces. Setters raise notifications only
 * when the value actually changes. The constructors assign the backing fields directly, so
 * building an object raises no notifications.
 */
using IPSxCore;
using IPSxCore.Expression;
using DraneTia;
using System;
using System.Collections.ObjectModel;
using System.Xml;
using System.Windows;
using WPFLocalizeExtension.Engine;

namespace SydaDor
{
    public class ProjectParameter : HierarchicalData
    {
        private string _value;

        public string Value
        {
            get { return _value; }
            set
            {
                if (value != _value)
                {
                    _value = value;
                    OnPropertyChanged("Value");
                }
            }
        }

        private bool isDefault;

        public bool IsDefault
        {
            get { return isDefault; }
            set
            {
                if (value != isDefault)
                {
                    isDefault = value;
                    OnPropertyChanged("IsRemovable");
                }
            }
        }

        private ObservableCollection<string> parametersList;

        public ObservableCollection<string> ParameterList
        {
            get { return parametersList; }
            set
            {
                if (parametersList != value)
                {
                    parametersList = value;
                    OnPropertyChanged("ParameterList");
                }
            }
        }

        public ProjectParameter()
        {
        }

        /// <summary>
        /// A null list becomes a new empty list, so ParameterList is never null after this
        /// constructor; Parent is assigned only when a parent is given.
        /// </summary>
        public ProjectParameter(string name, string parameter = null, ObservableCollection<string> parametersList = null, bool isDefault = false, IHierarchicalData parent = null)
        {
            DisplayName = name;
            _value = parameter;
            if (parametersList != null)
            {
                this.parametersList = parametersList;
            }
            else {
                this.parametersList = new ObservableCollection<string>();
            }
            this.isDefault = isDefault;
            if (parent != null)
            {
                Parent = parent;
            }
        }

        public ProjectParameter(XmlReader xml, IHierarchicalData parent = null)
        {
            Parent = parent;
            Read(xml, parent);
        }

        /// <summary>
        /// The reader must sit on the Parameter element, because its attributes are read from the
        /// current node before the loop moves the reader on.
        /// </summary>
        public void Read(XmlReader xml, IHierarchicalData parent)
        {
            int startDepth = xml.Depth;
            string tmp;
            if (!string.IsNullOrEmpty(tmp = xml.GetAttribute("name")))
            {
                DisplayName = tmp;
            }
            if (!string.IsNullOrEmpty(tmp = xml.GetAttribute("value")))
            {
                Value = tmp;
            }
            // This runs after the value attribute is read, so when both are present the parameter
            // attribute wins; empty attributes leave Value unchanged.
            if (!string.IsNullOrEmpty(tmp = xml.GetAttribute("parameter")))
            {
                Value = tmp;
            }
            if (!string.IsNullOrEmpty(tmp = xml.GetAttribute("isDefault")))
            {
                // Convert.ToBoolean accepts True or False in any case and throws FormatException
                // on other text.
                isDefault = Convert.ToBoolean(tmp);
            }
            parametersList = new ObservableCollection<string>();
            bool isEmpty = xml.IsEmptyElement;
            // The do-while first tests the current node, then advances while still inside the
            // element; for an empty element it stops without reading, leaving the reader on that
            // element.
            do
            {
                if (xml.NodeType == XmlNodeType.Element && xml.Name.Equals("ParamItem", StringComparison.InvariantCultureIgnoreCase))
                {
                    parametersList.Add(xml.ReadString());
                }
            } while (!isEmpty && xml.Read() && xml.Depth > startDepth);
            if (parent != null)
            {
                Parent = parent;
            }
        }

        public virtual void Write(XmlWriter xml)
        {
            xml.WriteStartElement("Parameter");
            xml.WriteAttributeString("name", DisplayName);
            // An empty or null value writes no attribute, so after a reload Value keeps whatever
            // it had before Read.
            if (!string.IsNullOrEmpty(_value))
            {
                xml.WriteAttributeString("value", Value);
            }
            // bool.ToString writes True or False, which Convert.ToBoolean in Read parses back.
            xml.WriteAttributeString("isDefault", IsDefault.ToString());
            if (parametersList != null)
            {
                foreach (string s in parametersList)
                {
                    xml.WriteStartElement("ParamItem");
                    xml.WriteValue(s);
                    xml.WriteEndElement();
                }
            }

            xml.WriteEndElement();
        }

        public override object Clone()
        {
            // Copies only the name and value: the copy gets a new empty list, IsDefault false and
            // no parent.
            return new ProjectParameter(DisplayName, Value, null, false);
        }

    }
}
