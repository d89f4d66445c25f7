/*
 * Holds the options of the separation step and moves them between memory, XML and name/value
 * option pairs. Properties raise change notifications so an editor can bind to them, while Clone,
 * Write and Read mostly work on the backing fields. Write puts the scalar options in attributes
 * and the TypeSorting table in a nested types element made of type entries, each with a name
 * attribute and a value child. Read walks the same shape back and sends any other attribute
 * through SetOption. The TypeSorting table maps a variable value to a kind, and the separation
 * step uses it only when no fixed kind is set.
 */
namespace DraneTia
{
    using System;
    using System.Collections.ObjectModel;
    using System.Xml;

    using IPSxCore;
    using IPSxCore.Extensions;

    public class SeparationSettings : Settings
    {
        private string _variableName;

        private string _variableValue;

        private string _kind;

        private bool _batchSeparation;

        /// <summary>
        /// Starts empty. Clone replaces it with a new collection, and Read clears it whenever it
        /// meets a types element.
        /// </summary>
        private ObservableCollection<ValueKind> typeSorting = new ObservableCollection<ValueKind>();

        /// <summary>
        /// The base is tied to the factory's static Instance, so the factory must already exist
        /// when these settings are built.
        /// </summary>
        internal SeparationSettings()
            : base(SeparationFactory.Instance, null)
        {
            this.IconString = "SeparateImage";
        }

        public bool BatchSeparation
        {
            get
            {
                return _batchSeparation;
            }

            set
            {
                _batchSeparation = value;
                OnPropertyChanged("BatchSeparation");
            }
        }

        public string VariableName
        {
            get
            {
                return _variableName;
            }

            set
            {
                _variableName = value;
                OnPropertyChanged("VariableName");
            }
        }

        public string Value
        {
            get
            {
                return _variableValue;
            }

            set
            {
                _variableValue = value;
                OnPropertyChanged("Value");
            }
        }

        public string Kind
        {
            get
            {
                return _kind;
            }

            set
            {
                _kind = value;
                OnPropertyChanged("Kind");
            }
        }

        /// <summary>
        /// The property is read-only, so callers edit the collection in place rather than replacing
        /// it.
        /// </summary>
        public ObservableCollection<ValueKind> TypeSorting
        {
            get
            {
                return typeSorting;
            }
        }

        /// <summary>
        /// Strings go through string.Copy, and the table becomes a new collection holding the same
        /// ValueKind objects. Adding or removing rows in the clone leaves the original's list
        /// alone, but an edit to a shared row shows in both.
        /// </summary>
        public override object Clone()
        {
            SeparationSettings settings = new SeparationSettings();
            settings.CopyBase(this);
            if (_variableName != null)
            {
                settings._variableName = string.Copy(_variableName);
            }

            if (_variableValue != null)
            {
                settings._variableValue = string.Copy(_variableValue);
            }

            if (_kind != null)
            {
                settings._kind = string.Copy(_kind);
            }

            if (typeSorting != null)
            {
                settings.typeSorting = new ObservableCollection<ValueKind>(typeSorting);
            }

            // Set through the property, so the clone raises its own change notification.
            settings.BatchSeparation = BatchSeparation;
            return settings;
        }

        /// <summary>
        /// All attributes must be written before the types child, because XmlWriter rejects
        /// attributes once element content has started.
        /// </summary>
        public override void Write(XmlWriter xml)
        {
            // The variable attribute is always written, even when null. The other scalar options
            // are written only when set, which keeps defaults out of the XML.
            xml.WriteAttributeString("variable", VariableName);
            if (!string.IsNullOrEmpty(_variableValue))
            {
                xml.WriteAttributeString("value", Value);
            }

            // False is the default, so only true is written.
            if (_batchSeparation == true)
            {
                xml.WriteAttributeString("batchSeparation", _batchSeparation.ToString());
            }

            if (!string.IsNullOrEmpty(_kind))
            {
                xml.WriteAttributeString("kind", _kind);
            }

            if (typeSorting == null)
            {
                return;
            }

            xml.WriteStartElement("types");
            foreach (var type in typeSorting)
            {
                // Each row becomes a type element, with the kind as its name attribute and the
                // match value as a value child element.
                xml.WriteStartElement("type");
                xml.WriteAttributeString("name", type.Kind);
                xml.WriteElement("value", type.Value);
                xml.WriteEndElement();
            }

            xml.WriteEndElement();
        }

        /// <summary>
        /// Names are matched case-insensitively through ToLower. The result is true only when the
        /// option is known and its value is accepted, so a blank value or an unknown name returns
        /// false and leaves the property unchanged. For example, ("BatchSeparation", "yes") fails
        /// bool.TryParse and returns false.
        /// </summary>
        public override bool SetOption(string name, string value)
        {
            bool result = false;
            switch (name.ToLower())
            {
                case "variable":
                case "variablename":
                    if (string.IsNullOrWhiteSpace(value))
                    {
                        break;
                    }

                    VariableName = value;
                    result = true;
                    break;
                case "batchseparation":
                    bool batchSeparation;
                    if (!bool.TryParse(value, out batchSeparation))
                    {
                        break;
                    }

                    BatchSeparation = batchSeparation;
                    result = true;
                    break;
                case "value":
                    if (string.IsNullOrWhiteSpace(value))
                    {
                        break;
                    }

                    Value = value;
                    result = true;
                    break;
                case "kind":
                    if (!string.IsNullOrWhiteSpace(value))
                    {
                        Kind = value;
                        result = true;
                    }

                    break;
            }

            return result;
        }

        public override void Read(XmlReader xml)
        {
            // The depth of the starting node bounds the loop, so reading stops once the reader
            // leaves this element's subtree.
            int depth = xml.Depth;
            xml.MoveToContent();
            // Set after a type element, so that the next element read supplies that row's value.
            ValueKind lastValue = null;
            do
            {
                XmlNodeType type = xml.NodeType;
                if (type == XmlNodeType.Element || type == XmlNodeType.Attribute)
                {
                    bool found = false;
                    string name = xml.Name;
                    try
                    {
                        // The element that follows a type is taken as its value element, whatever
                        // its name.
                        if (lastValue != null)
                        {
                            lastValue.Value = xml.ReadElementContentAsString();
                            lastValue = null;
                        }
                        else if (name.Equals("types", StringComparison.InvariantCultureIgnoreCase))
                        {
                            if (typeSorting == null)
                            {
                                typeSorting = new ObservableCollection<ValueKind>();
                            }
                            else
                            {
                                // A types element replaces the table rather than appending to it.
                                typeSorting.Clear();
                            }
                        }
                        else if (name.Equals("type", StringComparison.InvariantCultureIgnoreCase))
                        {
                            // The row starts with the kind from the name attribute and no value
                            // until the next element is read.
                            lastValue = new ValueKind(null, xml.GetAttribute("name"));
                            typeSorting.Add(lastValue);
                        }
                        else
                        {
                            if (xml.HasAttributes)
                            {
                                for (int i = 0; i < xml.AttributeCount; i++)
                                {
                                    xml.MoveToAttribute(i);
                                    name = xml.Name;
                                    var value = xml.Value;
                                    if (name.Equals("isDisabled", StringComparison.InvariantCultureIgnoreCase))
                                    {
                                        bool disabled;
                                        found = bool.TryParse(value, out disabled);
                                        if (found)
                                        {
                                            this.IsDisabled = disabled;
                                        }
                                    }
                                    else if (name.Equals("desc", StringComparison.InvariantCultureIgnoreCase))
                                    {
                                        this.Description = value;
                                    }
                                    else if (name.Equals("guid", StringComparison.InvariantCultureIgnoreCase) || xml.Name.Equals("type", StringComparison.InvariantCultureIgnoreCase) || xml.Name.Equals("name", StringComparison.InvariantCultureIgnoreCase))
                                    {
                                        // The guid, type and name attributes are accepted without
                                        // action, so they do not trigger the warning.
                                        found = true;
                                    }
                                    else
                                    {
                                        // Any other attribute is treated as an option, and a false
                                        // result from SetOption triggers the warning.
                                        found = this.SetOption(xml.Name, xml.Value);
                                    }

                                    if (!found)
                                    {
                                        Log.TraceWarning("Invalid option or value {0}='{1}' {2} plugin ({3})", xml.Name, xml.Value, this.Factory.Description.Name, this.Guid);
                                    }
                                }
                            }
                            else if (!xml.IsEmptyElement)
                            {
                                // An element without attributes is read as an option named after
                                // the element, with its text as the value. Leading whitespace is
                                // trimmed, and empty text is ignored.
                                var value = xml.HasValue ? xml.Value : xml.ReadString();
                                value = value.TrimStart('\r', '\n', '\t', ' ');
                                if (!string.IsNullOrEmpty(value))
                                {
                                    this.SetOption(xml.Name, value);
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // A failure in one node is logged, and reading moves on to the next node.
                        Log.TraceException(ex);
                    }
                }
            }
            while (xml.Depth > depth && xml.Read());
            // EndReading runs once the whole subtree has been consumed.
            EndReading();
        }
    }
}
