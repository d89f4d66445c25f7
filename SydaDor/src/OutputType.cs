/*
 * Each instance is one output node in the settings tree. It is built from an OutputType element or
 * empty, and ends up with a name, an enabled flag, a condition, a file-name expression, a
 * per-output format list with one selected format, destinations and, when allowed, operations.
 * Read folds the image-kind filter attribute into the condition and stamps the selected format id
 * on each destination. Write stores the combined condition and no filter. Expression and
 * destination-validity changes are relayed as property changes up to the parent collection, so the
 * tree's warning overlays are recomputed.
 */
using IPSxCore;
using IPSxCore.Expression;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Xml;
using WPFLocalizeExtension.Engine;

namespace SydaDor
{
    /// <summary>
    /// One output setup: a format chosen from a per-output copy of the shared format list, a
    /// file-name expression, an optional condition and a list of destinations.
    /// </summary>
    public class OutputType : HierarchicalData, IComparable
    {
        /// <summary>
        /// Null or empty means DisplayName falls back to the localized "Output" text, which
        /// GenerateName then numbers.
        /// </summary>
        private string name;
        private bool isSelected;
        public Settings Output;
        /// <summary>
        /// Children holds tree children; Read clears it, re-adds Operations when it reads them, and
        /// Clone overwrites the first entry with copied operations.
        /// </summary>
        private readonly ObservableCollection<object> _children = new ObservableCollection<object>();
        public override System.Collections.IList Children => _children;
        /// <summary>
        /// Read sets this from the "enabled" attribute. Write writes the attribute only when this
        /// is false.
        /// </summary>
        public bool IsEnabled
        {
            get { return isEnabled; }
            set
            {
                if (value == isEnabled)
                    return;
                isEnabled = value;
                OnPropertyChanged("IsEnabled");
            }
        }

        public ObservableCollection<OutputDestination> Destinations { get; set; } = new ObservableCollection<OutputDestination>();
        private BooleanExpression _condition;
        private StringExpression _filename;
        private ObservableCollection<OutputFormat> _formats;
        private OutputFormat _format;
        private bool isEnabled = true;
        /// <summary>
        /// Backing store for Description; the getter overwrites it on every read with a summary
        /// built from the format and destinations.
        /// </summary>
        string description;

        /// <summary>
        /// Called when a destination's validity changes; the parent collection is refreshed too, so
        /// its own overlay reflects this output's new error state.
        /// </summary>
        public void ForceRefresh()
        {
            OnPropertyChanged("DisplayName");
            OnPropertyChanged("WarningOverlay");
            if (Parent is OutputTypeCollection)
            {
                (Parent as OutputTypeCollection).ForceRefresh();
            }
        }

        public override string DisplayName
        {
            get
            {
                if (string.IsNullOrEmpty(name))
                    return LocalizeDictionary.GetString("Output");
                return name;
            }
            set
            {
                if (name == value)
                    return;
                name = value;
                OnPropertyChanged("DisplayName");
            }
        }

        public override bool IsSelected
        {
            get
            {
                return isSelected;
            }
            set
            {
                if (value == isSelected)
                    return;
                isSelected = value;
                OnPropertyChanged("IsSelected");
            }
        }

        /// <summary>
        /// TryFindResource gives null when the resource is missing, so the node then shows no icon.
        /// </summary>
        public override ImageSource Icon
        {
            get
            {
                return Application.Current.TryFindResource("OutputImage") as ImageSource;
            }
        }

        public override ImageSource WarningOverlay
        {
          get
          {
            if (HasError)
              return Application.Current.TryFindResource("WarningOverlayImage") as ImageSource;
            return null;
          }
        }
        
        public override bool HasError
        {
            get
            {
                bool hasError = false;
                // A null or empty destination list marks an error, but a destination with null
                // settings does not.
                if (Condition != null && Condition.HasError
                    || Filename != null && Filename.HasError)
                    hasError = true;
                if (Destinations == null)
                {
                    hasError = true;
                }
                else if (Destinations.Count < 1)
                {
                    hasError = true;
                }
                if (!hasError)
                {
                    // Only runs when the expressions are fine and at least one destination exists;
                    // the first invalid destination settings end the check.
                    foreach (OutputDestination destination in Destinations)
                        if (destination.Settings != null && !destination.Settings.IsValid)
                        {
                            hasError = true;
                            break;
                        }
                }
                return hasError;
            }
        }

        /// <summary>
        /// Unlike Filename, the lazily created expression is stored straight in the field, so no
        /// change handler is attached to it. Because the getter never returns null, the null checks
        /// against Condition elsewhere always pass.
        /// </summary>
        public BooleanExpression Condition
        {
            get
            {
                if (_condition == null)
                    _condition = new BooleanExpression();
                return _condition;
            }
            set
            {
                // The old expression's handler is removed before the new one is attached, so only
                // the current expression can raise this item's HasError changes.
                if (value == _condition)
                    return;
                if (_condition != null)
                    _condition.PropertyChanged -= exp_PropertyChanged;
                _condition = value;
                if (_condition != null)
                    _condition.PropertyChanged += exp_PropertyChanged;
                OnPropertyChanged("Condition");
            }
        }

        /// <summary>
        /// Relays only error-related changes from the condition or file name as this node's
        /// HasError and WarningOverlay, which the tree uses for the warning icon.
        /// </summary>
        void exp_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName.Equals("HasError") || e.PropertyName.Equals("WarningOverlay"))
            {
                OnPropertyChanged("HasError");
                OnPropertyChanged("WarningOverlay");
            }
        }

        public StringExpression Filename
        {
            get
            {
                // Going through the setter attaches the change handler, so error changes in the
                // new expression reach this item.
                if (_filename == null) Filename = new StringExpression();
                return _filename;
            }
            set
            {
                if (value == _filename)
                    return;
                if (_filename != null)
                    _filename.PropertyChanged -= exp_PropertyChanged;
                _filename = value;
                if (_filename != null)
                    _filename.PropertyChanged += exp_PropertyChanged;
                OnPropertyChanged("Filename");
            }
        }

        public ObservableCollection<OutputFormat> Formats
        {
            get
            {
                // The list is built once per output from copies of the shared formats, so option
                // changes here never reach other outputs.
                if (_formats != null)
                    return _formats;
                _formats = new ObservableCollection<OutputFormat>();
                foreach (OutputFormat format in OutputFormat.AllFormats)
                {
                    _formats.Add(new OutputFormat(format));
                }
                return _formats;
            }
            // Replaces the list without a change notice and without resetting the selected format;
            // Clone uses this to give the copy its own list.
            set { _formats = value; }
        }

        public OutputFormat Format
        {
            // With an empty Formats list this throws instead of returning null.
            get { return _format ?? (_format = Formats[0]); }
            set
            {
                _format = value;
                OnPropertyChanged("Format");
            }
        }

        public SettingsCollection Operations { get; set; }

        /// <summary>
        /// Operations exists before Read because Read may fill it. The default file name is applied
        /// after Read, so a file name read from XML is kept and only an empty one gets replaced.
        /// </summary>
        public OutputType(System.Xml.XmlReader xml, OutputTypeCollection parent)
        {
            // Operations show in the tree only when outputs may hold operations; otherwise the
            // collection has no parent.
            Operations = new SettingsCollection("Operations", SystemVariables.ShowOperationsInOutputs ? this : null);
            Parent = parent;
            if (xml != null)
                Read(xml);
            //ensure non empty naming
            EnsureNonEmptyNaming();
        }

        /// <summary>
        /// With no XML the output stays enabled, has an empty condition and gets "Document.Name" as
        /// its file name.
        /// </summary>
        public OutputType(OutputTypeCollection parent)
            : this(null, parent)
        {
        }

        /// <summary>
        /// Parent must be set. Every child of the parent is compared, this item included when it is
        /// already listed, so its own current name also counts as taken.
        /// </summary>
        private IHierarchicalData Find(string name)
        {
            IEnumerable<IHierarchicalData> collection = Parent.Children.Cast<IHierarchicalData>();
            foreach (IHierarchicalData d in collection)
            {
                if (d.DisplayName.Equals(name, StringComparison.InvariantCultureIgnoreCase))
                    return d;
            }
            return null;
        }

        /// <summary>
        /// Adds an increasing number until no sibling has the name, ignoring case, e.g. "Output",
        /// then "Output1", then "Output2".
        /// </summary>
        public void GenerateName()
        {
            // The number is appended to the original name each time, so the suffixes do not pile
            // up as "Output12".
            int i = 1;
            string name = DisplayName;
            while (Find(name) != null)
            {
                name = DisplayName + i;
                i++;
            }
            DisplayName = name;
        }

        /// <summary>
        /// The reader must sit on the OutputType element. Its attributes are read first, because
        /// the loop below moves the reader off that element.
        /// </summary>
        private void Read(XmlReader xml)
        {
            string outputFormat = xml.GetAttribute("format");
            string v = xml.GetAttribute("name");
            if (!string.IsNullOrEmpty(v))
                DisplayName = v.Replace(" ", "");
            v = xml.GetAttribute("enabled");
            if (!string.IsNullOrEmpty(v))
                IsEnabled = v.Equals("true", StringComparison.InvariantCultureIgnoreCase);
            // 7 is the default and means all three image kinds pass, so no filter is added to the
            // condition.
            int filter = 7;
            v = xml.GetAttribute("filter");
            if (!string.IsNullOrEmpty(v))
                int.TryParse(v, out filter);

            Children.Clear();

            int baseDepth = xml.Depth;
            // The first pass sees the OutputType element itself, which matches no branch. The loop
            // ends when the reader returns to that element's depth or the input ends.
            do
            {
                if (xml.NodeType == System.Xml.XmlNodeType.Element)
                {
                    string n = xml.Name;
                    if (n.Equals("description", System.StringComparison.InvariantCultureIgnoreCase))
                    {
                        // Reads down to the end of the description element; when there are several
                        // CDATA sections, the last one wins.
                        int depth = xml.Depth;
                        do
                        {
                            if (xml.NodeType == System.Xml.XmlNodeType.CDATA)
                                Description = xml.Value;
                            if (!xml.Read())
                                break;
                        } while (xml.Depth > depth);
                    }
                    else if (n.Equals("Condition", System.StringComparison.InvariantCultureIgnoreCase))
                        Condition = new BooleanExpression(xml);
                    else if (n.Equals("Filename", System.StringComparison.InvariantCultureIgnoreCase))
                        Filename = new StringExpression(xml);
                    else if (n.Equals("Format"))
                    {
                        // A Format element yields settings only when it has a Plugin element and a
                        // plugin factory for its name, so entries without them, including
                        // "OutputText", are dropped here.
                        OutputFormat format = new OutputFormat(xml);
                        if (format.Settings != null)
                        {
                            // A stored format is kept only if its id is in the shared list and the
                            // per-output list. Its stored options are kept, but its key, name and
                            // interface come from the shared list.
                            OutputFormat formatAllFormats = OutputFormat.AllFormats.SingleOrDefault(f => f.Id.Equals(format.Id));
                            if (formatAllFormats != null)
                            {
                                format.Update(formatAllFormats);
                                //replace existing
                                OutputFormat existingFormat = Formats.SingleOrDefault(f => f.Id.Equals(format.Id));
                                if (existingFormat != null)
                                {
                                    // The stored format takes the same position, so the list keeps
                                    // the order of the shared file.
                                    int index = Formats.IndexOf(existingFormat);
                                    Formats.RemoveAt(index);
                                    Formats.Insert(index, format);
                                }
                            }
                        }
                    } else if (n.Equals("Operations") && SystemVariables.ShowOperationsInOutputs) {
                        // When operations are not shown in outputs, an Operations element is
                        // passed over and not read.
                        Operations.Read(xml);
                        Operations.DisplayName = LocalizeDictionary.GetString("Operations");
                        if (!Children.Contains(Operations))
                            Children.Add(Operations);
                    }
                    else if (n.Equals("Destination"))
                        AddDestination(new OutputDestination(xml));
                }
            } while (xml.Read() && xml.Depth > baseDepth);

            //force format selection
            if (!string.IsNullOrEmpty(outputFormat))
            {
                // FirstOrDefault gives null for an unknown id. The Format getter then falls back
                // to the first list entry, so in the loop below Format.Id is that entry's id.
                // Destinations added earlier in this Read were stamped before the selection and
                // are stamped again here.
                Format = Formats.FirstOrDefault(f => f.Id.Equals(outputFormat));
                foreach (OutputDestination destination in Destinations)
                    if (destination.Settings != null)
                        destination.Settings.SetOption("FormatId", Format.Id);
            }
            if (_filename == null)
            {
                // Stored straight in the field, so unlike going through the Filename getter this
                // empty expression gets no change handler.
                _filename = new StringExpression();
            }

            //update condition to include filter
            string condExpression = "";
            // Bits are 1 for color, 2 for bitonal and 4 for grayscale. For example, filter 6 with
            // condition "X" gives "(Image.IsBitonal || Image.IsGrayscale) && X".
            if (filter != 7)
            {
                if ((filter & 2) != 0)
                {
                    if (!string.IsNullOrEmpty(condExpression))
                        condExpression += " || ";
                    condExpression += "Image.IsBitonal";
                }
                if ((filter & 4) != 0)
                {
                    if (!string.IsNullOrEmpty(condExpression))
                        condExpression += " || ";
                    condExpression += "Image.IsGrayscale";
                }
                if ((filter & 1) != 0)
                {
                    if (!string.IsNullOrEmpty(condExpression))
                        condExpression += " || ";
                    condExpression += "Image.IsColor";
                }
            }
            // For example, filter 1 with an empty condition gives just "Image.IsColor". Write
            // stores no filter attribute, so a saved file carries the combined condition, and on
            // the next read the filter defaults to 7 and is not added again.
            string exp = this.Condition != null ? this.Condition.Expression : "";
            if (string.IsNullOrEmpty(condExpression))
                condExpression = exp;
            else if (!string.IsNullOrEmpty(exp))
                condExpression = "(" + condExpression + ") && " + exp;
            
            Condition.Expression = condExpression;
            
            // Keeps the operations collection out of the tree when the setting is off.
            if (!SystemVariables.ShowOperationsInOutputs)
                Operations.Parent = null;
            
        }

        public void ClearDestinations()
        {
            // The private remove is used so the project refresh happens once, not once per
            // destination.
            while (Destinations.Count > 0)
            {
                removeDestination(Destinations[0]);
            }
            if (Project.Current != null)
                Project.Current.Refresh();
        }

        /// <summary>
        /// Subscribing lets a later IsValid change on the destination refresh this node and its
        /// parent.
        /// </summary>
        public void AddDestination(OutputDestination destination)
        {
            if (destination.Settings != null)
            {
                destination.Settings.PropertyChanged += Settings_PropertyChanged;
                // Each destination learns the format id current when it is added; a later format
                // change does not update it.
                destination.Settings.SetOption("FormatId", Format.Id);
            }
            Destinations.Add(destination);

            if (Project.Current != null)
                Project.Current.Refresh();
        }

        /// <summary>
        /// Unlike ClearDestinations, this refreshes the project after each single removal.
        /// </summary>
        public void RemoveDestination(OutputDestination destination)
        {
            removeDestination(destination);
            if (Project.Current != null)
                Project.Current.Refresh();
        }

        /// <summary>
        /// The handler is detached before Cleanup, so the removed destination can no longer trigger
        /// a refresh of this node.
        /// </summary>
        private void removeDestination(OutputDestination destination)
        {
            if (destination.Settings != null)
            {
                destination.Settings.PropertyChanged -= Settings_PropertyChanged;
                destination.Settings.Cleanup();
            }
            Destinations.Remove(destination);
        }

        /// <summary>
        /// Only IsValid matters, because HasError reads nothing else from destination settings.
        /// </summary>
        void Settings_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "IsValid")
            {
                ForceRefresh();
            }
        }

        /// <summary>
        /// Every entry of the per-output format list is written; the selected one is marked only by
        /// the format attribute, which Read matches by id.
        /// </summary>
        public void Write(XmlWriter xml)
        {
            xml.WriteStartElement("OutputType");
            xml.WriteAttributeString("name", DisplayName);

            if (Format != null)
                xml.WriteAttributeString("format", Format.Id);

            // Only a disabled state is written, because reading defaults to enabled.
            if (!isEnabled)
                xml.WriteAttributeString("enabled", "false");
            // The getter returns the computed summary, so the text written here is that summary,
            // not a value set earlier.
            if (!string.IsNullOrEmpty(Description))
            {
                xml.WriteStartElement("description");
                xml.WriteCData(Description);
                xml.WriteEndElement();
            }
            if (Condition != null && !string.IsNullOrEmpty(Condition.Expression))
            {
                Condition.Write(xml, "Condition");
            }

            if (Filename != null && !string.IsNullOrEmpty(Filename.Expression))
            {
                Filename.Write(xml, "Filename");
            }

            if (Operations != null)
                Operations.Write(xml, false);

            //Write formats, destinations
            foreach (OutputFormat format in Formats)
                format.Write(xml);
            foreach (OutputDestination dest in Destinations)
                dest.Write(xml);

            // Any child that is a Settings object is written through its own WriteSettings call.
            foreach (Settings s in Children.OfType<Settings>())
            {
                s.WriteSettings(xml);
            }
            xml.WriteEndElement();
        }

        /// <summary>
        /// Throws if obj is not an OutputType. Names are compared with the culture-sensitive
        /// String.CompareTo.
        /// </summary>
        public int CompareTo(object obj)
        {
            OutputType o = (OutputType)obj;
            return DisplayName.CompareTo(o.DisplayName);
        }

        /// <summary>
        /// For a format shown as "X" with destinations "A" and "B", the result is "X: A, B". With
        /// no destinations it is "X: ". The getter throws when Formats is empty, because it reads
        /// Format.
        /// </summary>
        public string Description
        {
            get
            {
                description = Format.DisplayName + ": ";
                for (int i = 0; i < Destinations.Count; i++)
                {
                    OutputDestination dest = Destinations[i];
                    description += dest.DisplayName;
                    if (i < Destinations.Count - 1)
                    {
                        description += ", ";
                    }
                }
                return description;
            }
            set
            {
                if (description == value)
                    return;

                description = value;
                OnPropertyChanged("Description");
            }
        }

        public int Index
        {
            get
            {
                int index = 0;
                // Every sibling must be an OutputType. If this item is not found, the result
                // equals the number of siblings.
                foreach (object child in Parent.Children)
                {
                    OutputType c = (OutputType)child;
                    if (c.Equals(this))
                    {
                        break;
                    }
                    index++;
                }
                return index;
            }
        }

        /// <summary>
        /// The tooltip text is the node's display name.
        /// </summary>
        public string ToolTip { get { return DisplayName; } }

        /// <summary>
        /// The copy is built through the normal constructor, so it first gets the default file
        /// name, which the copied Filename then replaces.
        /// </summary>
        public override object Clone()
        {
            OutputType clone = new OutputType((OutputTypeCollection)Parent);
            // The copy is taken out of the parent's children, so cloning does not add an extra
            // entry there.
            Parent.Children.Remove(clone);

            clone.DisplayName = DisplayName.Clone() as string;
            if (Output != null)
                clone.Output = Output.Clone() as Settings;
            if (Condition != null)
                clone.Condition = Condition.Clone() as BooleanExpression;
            if (Filename != null)
                clone.Filename = Filename.Clone() as StringExpression;
            // The copied destinations are set as a new list rather than through AddDestination, so
            // they get no validity handler, no new FormatId and no project refresh.
            if (Destinations != null)
            {
                ObservableCollection<OutputDestination> destinations = new ObservableCollection<OutputDestination>();
                foreach (OutputDestination dest in Destinations)
                {
                    destinations.Add(dest.Clone() as OutputDestination);
                }
                clone.Destinations = destinations;
            }

            clone.Formats = new ObservableCollection<OutputFormat>();
            foreach (OutputFormat f in Formats)
            {
                OutputFormat format = new OutputFormat(f);
                // The copy's selected format must be its own copy of the list entry, matched by
                // id, not the original object.
                if (format.Id == Format.Id)
                {
                    clone.Format = format;
                }
                clone.Formats.Add(format);
            }

            // operations
            SettingsCollection operations = Operations.Clone() as SettingsCollection;
            clone.Children[0] = operations;
            if (operations != null)
                operations.Parent = clone;
            // The copied operations are set as the clone's first child and given the clone as
            // parent.
            clone.Operations = operations;

            return clone;
        }

        /// <summary>
        /// Only an empty or missing file name is filled in; for example, an empty expression
        /// becomes "Document.Name".
        /// </summary>
        private void EnsureNonEmptyNaming()
        {
            if (Filename != null && !string.IsNullOrEmpty(Filename.Expression))
                return;
            if (Filename == null)
                Filename = new StringExpression();
            Filename.Expression = "Document.Name";
        }

        /// <summary>
        /// Renames a variable everywhere this output uses it: file name, condition, format options,
        /// operations and destination options.
        /// </summary>
        public void Refactor(string oldValue, string newValue)
        {
            // Only the selected format's options are changed; other entries in Formats keep the
            // old name.
            if (Filename != null)
                Filename.Refactor(oldValue, newValue);
            if (Condition != null)
                Condition.Refactor(oldValue, newValue);
            if (Format != null && Format.Settings != null)
                Format.Settings.Refactor(oldValue, newValue);
            // Each item in Operations is handled as Settings.
            foreach (Settings s in Operations)
            {
                s.Refactor(oldValue, newValue);
            }
            foreach (OutputDestination dest in Destinations)
            {
                if (dest.Settings != null)
                    dest.Settings.Refactor(oldValue, newValue);
            }
        }
    }
}
