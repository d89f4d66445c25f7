/*
 * InputType pairs an input plug-in's factory name with a display name and that plug-in's settings;
 * it is built either from names (the defaults) or from an "InputType" XML element, and Write emits
 * the same element shape that Read consumes. AllInputTypes is created from the two defaults on
 * first access. ProjectCollection is a lazily created shared list of projects; Load drops any
 * listed project with the same file path before building a new one, and GetUniqueName counts
 * upward until neither a listed project nor a project folder uses the name.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Xml;
using IPSxCore;

namespace SydaDor
{
    /// <summary>
    /// A way of bringing pages into a project: a named use of an input plug-in (Plugin) with its
    /// settings, e.g. "Folders" on the InputFile plug-in.
    /// </summary>
    public class InputType : HierarchicalData
    {
        private static ObservableCollection<InputType> _allInputTypes;
        private Settings _settings;
        private string _displayName;

        /// <summary>The input types a project can be given (the defaults unless others are registered).</summary>
        public static ObservableCollection<InputType> AllInputTypes
        {
            get
            {
                if (_allInputTypes == null)
                    _allInputTypes = new ObservableCollection<InputType>(GetDefaultInputTypes());
                return _allInputTypes;
            }
        }

        /// <summary>The input types a new project starts with: files from folders and the scanner.</summary>
        public static IEnumerable<InputType> GetDefaultInputTypes()
        {
            return new[]
            {
                new InputType("InputFile", "Folders", WPFLocalizeExtension.Engine.LocalizeDictionary.GetString("Folders")),
                new InputType("InputScan", "Scanner", WPFLocalizeExtension.Engine.LocalizeDictionary.GetString("Scanner")),
            };
        }

        public InputType(string plugin, string name, string displayName)
        {
            Plugin = plugin;
            Name = name;
            _displayName = displayName;
            // Each instance gets its own settings object made from the factory name, so editing
            // one input type's settings does not touch another's.
            _settings = PluginManager.CreateSettings(plugin);
        }

        public InputType(XmlReader xml, InputTypeCollection parent)
        {
            Read(xml);
            Parent = parent;
        }

        /// <summary>The name of the input plug-in's factory.</summary>
        public string Plugin { get; private set; }

        public string Name { get; private set; }

        public bool IsDefault { get; set; }

        public override string DisplayName
        {
            // Falls back to Name when no display name was given or read, so an XML element without
            // displayName shows its name attribute.
            get { return string.IsNullOrEmpty(_displayName) ? Name : _displayName; }
            set { _displayName = value; OnPropertyChanged("DisplayName"); }
        }

        public override ImageSource Icon => Application.Current?.TryFindResource("InputSmallImage") as ImageSource;

        /// <summary>The plug-in's settings; null when the plug-in is not installed.</summary>
        public Settings Settings
        {
            get { return _settings; }
            set { _settings = value; OnPropertyChanged("Settings"); }
        }

        /// <summary>
        /// An input type whose settings could not be created reports no error instead of failing.
        /// </summary>
        public override bool HasError => Settings != null && Settings.HasError;

        public override System.Collections.IList Children => Settings == null ? null : new object[] { Settings };

        public void Read(XmlReader xml)
        {
            Name = xml.GetAttribute("name");
            Plugin = xml.GetAttribute("plugin");
            _displayName = xml.GetAttribute("displayName");
            bool isDefault;
            // Only text that parses as true sets IsDefault; a missing or malformed "default"
            // attribute gives false.
            IsDefault = bool.TryParse(xml.GetAttribute("default"), out isDefault) && isDefault;
            // Settings are recreated before the children are read, so values from an earlier Read
            // are discarded; when this yields null, every Plugin child is skipped.
            _settings = PluginManager.CreateSettings(Plugin);
            // An empty element has no end tag, so reading on would consume the elements that
            // follow it.
            if (xml.IsEmptyElement)
                return;
            int depth = xml.Depth;
            // The depth test stops at this element's end tag; nested elements at any depth are
            // visited, and each "Plugin" element is read into the same settings.
            while (xml.Read() && xml.Depth > depth)
            {
                if (xml.NodeType == XmlNodeType.Element && xml.Name == "Plugin" && _settings != null)
                {
                    var guid = xml.GetAttribute("guid");
                    // A missing or empty guid keeps the Guid the settings already have, while text
                    // that is not a GUID makes the Guid constructor throw.
                    if (!string.IsNullOrEmpty(guid))
                        _settings.Guid = new Guid(guid);
                    _settings.Read(xml);
                }
            }
        }

        public void Write(XmlWriter xml)
        {
            xml.WriteStartElement("InputType");
            xml.WriteAttributeString("name", Name ?? string.Empty);
            xml.WriteAttributeString("plugin", Plugin ?? string.Empty);
            // Omitted attributes read back as their defaults: no displayName falls back to Name,
            // and no "default" means false.
            if (!string.IsNullOrEmpty(_displayName))
                xml.WriteAttributeString("displayName", _displayName);
            if (IsDefault)
                xml.WriteAttributeString("default", IsDefault.ToString());
            if (Settings != null)
            {
                xml.WriteStartElement("Plugin");
                xml.WriteAttributeString("guid", Settings.Guid.ToString());
                Settings.Write(xml);
                xml.WriteEndElement();
            }
            xml.WriteEndElement();
        }

        public override object Clone()
        {
            // The copy is detached from its parent, and it takes its settings from Settings.Clone,
            // which becomes null if that result is not a Settings.
            var clone = (InputType)MemberwiseClone();
            clone.Parent = null;
            clone._settings = Settings?.Clone() as Settings;
            return clone;
        }

        public override string ToString() => DisplayName;
    }

    /// <summary>The projects of the data folder ("Projects\&lt;name&gt;\project.ipsx").</summary>
    public class ProjectCollection : HierarchicalDataCollection<Project>
    {
        private static ProjectCollection _instance;

        public static ProjectCollection Instance => _instance ?? (_instance = new ProjectCollection());

        public override string DisplayName => WPFLocalizeExtension.Engine.LocalizeDictionary.GetString("Projects");

        /// <summary>
        /// Reads the project file at path into a project of this collection (an already listed
        /// project of that file is replaced). With load the project's references are read too.
        /// </summary>
        public Project Load(string path, bool load, bool isNew)
        {
            // Paths compare ignoring case, so "C:\P\project.ipsx" and "c:\p\PROJECT.ipsx" refer to
            // the same listed project.
            var old = this.ToArray().FirstOrDefault(p => string.Equals(p.FilePath, path, StringComparison.OrdinalIgnoreCase));
            if (old != null)
                Remove(old);
            var project = new Project(this, isNew) { FilePath = path };
            project.Load(load);
            return project;
        }

        public Project Find(string name)
        {
            // Matches on display name ignoring case, so "project 1" finds "Project 1".
            return this.ToArray().FirstOrDefault(p => string.Equals(p.DisplayName, name, StringComparison.InvariantCultureIgnoreCase));
        }

        /// <summary>A project name not used yet ("Project 1", "Project 2"...).</summary>
        public string GetUniqueName()
        {
            var baseName = WPFLocalizeExtension.Engine.LocalizeDictionary.GetString("Project");
            int index = 1;
            string name;
            // The post-increment moves index on each pass; with "Project 1" listed and a "Project
            // 2" folder present, the loop returns "Project 3".
            do
                name = baseName + " " + index++;
            while (Find(name) != null || System.IO.Directory.Exists(System.IO.Path.Combine(SystemVariables.GetProjectDir(), name)));
            return name;
        }
    }
}
