/*
 * Represents a project's data source entries as tree nodes. DataSourceType pairs a display name
 * with plugin Settings created by the factory that the XML names, and DataSourceTypeCollection
 * reads, writes and clones a list of them. Reading runs from collection to item to plugin
 * settings, and each level moves the XmlReader forward until it leaves the element it started on.
 * The name is copied into the settings as an option on rename, read and write. The item's error
 * state follows Settings.IsValid through a PropertyChanged subscription.
 */
using System;
using System.Linq;
using System.Xml;
using System.Windows;
using System.Windows.Media;
using IPSxCore;
using Engine = WPFLocalizeExtension.Engine;

namespace SydaDor
{
   
    public class DataSourceType: HierarchicalData, IComparable
    {
        private string _name = "DataSource";
        private bool _isSelected;
        private Settings _settings;
        private string _description;
        public override string DisplayName
        {
            get { return _name; }
            set
            {
                // Only the same string instance stops here. An equal string held in a different
                // instance still updates the option and raises the notification.
                if (ReferenceEquals(_name, value)) return;
                _name = value;
                // The null check is needed because Read assigns the name before any plugin
                // settings exist.
                Settings?.SetOption("name", _name);
                OnPropertyChanged("DisplayName");
            }
        }

        public override bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                if(value == _isSelected) return;

                _isSelected = value;
                OnPropertyChanged("IsSelected");
            }
        }

        public override ImageSource Icon { get { return Application.Current.TryFindResource("DataSourceImage") as ImageSource; } }
        public override ImageSource WarningOverlay
        {
            get
            {
                return !HasError
                    ? null
                    : Application.Current.TryFindResource("WarningOverlayImage") as ImageSource;
            }
        }

        /// <summary>
        /// A node without settings never reports an error.
        /// </summary>
        public override bool HasError { get { return Settings != null && !Settings.IsValid; } }
        public override bool IsMovable { get { return true; } }

        public Settings Settings
        {
            get { return _settings; }
            set
            {
                _settings = value;
                // Unsubscribing first keeps a single handler when the same settings object is
                // assigned again.
                _settings.PropertyChanged -= OnSettingsPropertyChanged;
                _settings.PropertyChanged += OnSettingsPropertyChanged;
                _settings.Friend = this;
            }
        }

        /// <summary>
        /// Only changes to IsValid or HasError call Update; every other settings property change is
        /// ignored.
        /// </summary>
        private void OnSettingsPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName != "IsValid" && e.PropertyName != "HasError") 
                return;
            Update();
        }


        #region Constructors

        public DataSourceType(XmlReader xml)
        {
            if (xml != null)
                Read(xml);
        }

        public DataSourceType()
            : this(null)
        {}

        #endregion

        /// <summary>
        /// Expects the reader on the DataSourceType element. It records that element's depth and
        /// reads forward until the depth returns to it. Each Plugin element is handed to its
        /// factory's settings, and every other node is stepped over.
        /// </summary>
        private void Read(XmlReader xml)
        {
            string name = xml.GetAttribute("name");
            DisplayName = name;

            int depth = xml.Depth;
            xml.Read();

            while (xml.Depth > depth)
            {
                if (xml.NodeType == XmlNodeType.Element && 0 == string.Compare(xml.Name, "Plugin", StringComparison.OrdinalIgnoreCase))
                {
                    var plugFactory = PluginManager.GetFactory(xml.GetAttribute("pluginType"));
                    // If the plugin type is unknown, the element is skipped and Settings keeps
                    // its previous value.
                    if (plugFactory != null)
                    {
                        Settings = plugFactory.CreateSettings();
                        // Settings.Read receives the reader at the Plugin element. The xml.Read
                        // that follows moves on from wherever that call leaves the reader.
                        Settings.Read(xml);
                        Settings.Friend = this;
                    }

                    xml.Read();
                    continue;
                }

                if(xml.Depth > depth)
                    xml.Read();
            }

            // Without a known Plugin element Settings may still be null here.
            Settings?.SetOption("Name", DisplayName);
        }

        public void Write(XmlWriter xml)
        {
            xml.WriteStartElement("DataSourceType");
            xml.WriteAttributeString("name", DisplayName);
            Settings.SetOption("Name", DisplayName);
            Settings.WriteSettings(xml);
            xml.WriteEndElement();
        }

        public int CompareTo(object obj)
        {
            return DisplayName.CompareTo(((DataSourceType)obj).DisplayName);
        }

        public string Description
        {
            get
            {
                return _description;
            }
            set
            {
                if (ReferenceEquals(_description, value))
                    return;
                _description = value;
                OnPropertyChanged("Description");
            }
        }

        /// <summary>
        /// Walks the parent's children until Equals matches, counting the nodes before it. Example:
        /// the third child gives 2. If this node is not found, the result equals the child count.
        /// </summary>
        public int Index
        {
            get
            {
                int index = 0;
                foreach (DataSourceType type in Parent.Children)
                {
                    if (type.Equals(this))
                        break;
                    index++;
                }
                return index;
            }
        }

        public string ToolTip
        {
            get
            {
                return DisplayName;
            }
        }

        /// <summary>
        /// The settings are cloned before the name is assigned, so the name setter also writes the
        /// name option into the cloned settings.
        /// </summary>
        public override object Clone()
        {
            DataSourceType type = new DataSourceType();
            type.Settings = Settings.Clone() as Settings;
            type.DisplayName = DisplayName;
            return type;
        }
    }



    public class DataSourceTypeCollection : HierarchicalDataCollection<DataSourceType>
    {
        /// <summary>
        /// The owning project is left for callers to set; nothing in this class reads it.
        /// </summary>
        public Project ProjectParent = null;
        #region Properties (HierarchicalData)

        public override string DisplayName { get { return Engine.LocalizeDictionary.GetString("Datasources"); } }
        public override ImageSource Icon { get { return Application.Current.TryFindResource("DataSourcesImage") as ImageSource; } }
        public override ImageSource WarningOverlay { get { return HasError ? Application.Current.TryFindResource("WarningOverlayImage") as ImageSource : null; } }
        public override bool HasError { get { return this.Any(d => d.HasError); } }

        /// <summary>
        /// Clones the items one by one into a collection built with the same Parent. The clone is
        /// then taken out of Parent.Children, so it does not stay listed under that parent.
        /// </summary>
        public override object Clone()
        {
            DataSourceTypeCollection clone = new DataSourceTypeCollection(Parent);
            Parent.Children?.Remove(clone);
            foreach (DataSourceType t in this)
                clone.Add(t.Clone() as DataSourceType);
            return clone;
        }

        #endregion

        #region Constructors

        public DataSourceTypeCollection(IHierarchicalData parent)
        {
            Parent = parent;
        }

        public DataSourceTypeCollection(XmlReader xml, IHierarchicalData parent) : this(parent)
        {
            Read(xml);
        }

        #endregion

        /// <summary>
        /// Scans from the current node until the depth returns to the starting depth and builds an
        /// item for each DataSourceType element. An item whose name matches one already present
        /// (case-sensitive) is skipped, so the first occurrence wins. Nothing is added here
        /// directly; an item joins the collection through its Parent assignment.
        /// </summary>
        public void Read(XmlReader xml)
        {
            int depth = xml.Depth;
            do
            {
                if (xml.NodeType != XmlNodeType.Element) continue;
                if (!xml.Name.Equals("DataSourceType", StringComparison.InvariantCultureIgnoreCase)) continue;
                DataSourceType dataSource = new DataSourceType(xml);
                if (this.Any(d => d.DisplayName.Equals(dataSource.DisplayName)))
                    continue;
                dataSource.Parent = this;
            } while (xml.Read() && xml.Depth > depth);
        }
    

        /// <summary>
        /// Writes a DataSourceTypes wrapper with one element per item in collection order. Read
        /// accepts this layout when it starts on the wrapper.
        /// </summary>
        public void Write(XmlWriter xml)
        {
            xml.WriteStartElement("DataSourceTypes");
            foreach (DataSourceType type in this)
            {
                type.Write(xml);
            }
            xml.WriteEndElement();
        }

        /// <summary>
        /// Gives other types in the assembly access to the base change notification.
        /// </summary>
        internal void OnPropertyChanged(string propertyName)
        {
            base.OnPropertyChanged(new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }
    }
}
