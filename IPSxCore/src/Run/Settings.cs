using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Media;
using System.Xml;
using IPSxCore.Expression;
using WPFLocalizeExtension.Engine;

namespace IPSxCore
{
    /// <summary>
    /// Settings of one plug-in of a flow. The flow definition (.flow) names the plug-in by its
    /// factory and Guid; the flow configuration (.config) holds one Plugin element per plug-in,
    /// with the plug-in's options as attributes and child elements (Write / Read).
    /// </summary>
    public abstract class Settings : HierarchicalData, IDisposable
    {
        /// <summary>
        /// Writer options shared by the definition and configuration files (ScanFlow sets them).
        /// </summary>
        public static XmlWriterSettings XmlSettings { get; set; }

        protected string description;
        protected string iconString;
        private PluginFactory _factory;
        protected bool isDisabled;
        private bool _isModified;

        protected Settings(PluginFactory factory, string description = null)
            : this(factory, System.Guid.NewGuid(), description)
        {
        }

        protected Settings(PluginFactory factory, Guid guid, string description)
        {
            _factory = factory;
            Id = guid;
            this.description = description;
        }

        #region Identity

        public Guid Guid
        {
            get => Id;
            set => Id = value;
        }

        public virtual PluginFactory Factory => _factory;

        /// <summary>The plug-in's view of these settings by name (a wizard page, an editor).</summary>
        public System.Windows.Controls.Control CreateUserInterface(object parameter = null) => Factory?.CreateUserInterface(this, parameter);

        public System.Windows.Controls.Control GetUserInterface(object parameter) => CreateUserInterface(parameter);

        /// <summary>
        /// Name of the plug-in (its factory's name).
        /// </summary>
        public virtual string Name => Factory?.Name ?? GetType().Name;

        public override string LocalizedName
        {
            get
            {
                var name = Factory?.NiceName ?? Name;
                return !string.IsNullOrEmpty(name) && LocalizeDictionary.TryGetString(name, out var text) ? text : name;
            }
        }

        /// <summary>
        /// The description the user gave, else the localized name.
        /// </summary>
        public virtual string NiceName => string.IsNullOrEmpty(description) ? LocalizedName : description;

        public virtual string ShortDescription => NiceName;

        public string Description
        {
            get => description;
            set
            {
                if (description == value) return;
                description = value;
                OnPropertyChanged(nameof(Description));
                OnPropertyChanged(nameof(NiceName));
                OnPropertyChanged(nameof(DisplayName));
            }
        }

        public override string DisplayName
        {
            get => NiceName;
            set => Description = value;
        }

        /// <summary>
        /// Key of the icon resource shown for the plug-in.
        /// </summary>
        public virtual string IconString
        {
            get => iconString;
            set
            {
                if (iconString == value) return;
                iconString = value;
                OnPropertyChanged(nameof(IconString));
                OnPropertyChanged(nameof(Icon));
            }
        }

        public override ImageSource Icon =>
            string.IsNullOrEmpty(iconString) || Application.Current == null ? null : Application.Current.TryFindResource(iconString) as ImageSource;

        public override ImageSource WarningOverlay =>
            HasError && Application.Current != null ? Application.Current.TryFindResource("WarningOverlayImage") as ImageSource : null;

        public override bool HasError => !IsValid;

        #endregion

        #region State

        public bool IsDisabled
        {
            get => isDisabled;
            set
            {
                if (isDisabled == value) return;
                isDisabled = value;
                OnPropertyChanged(nameof(IsDisabled));
                OnPropertyChanged(nameof(IsEnabled));
            }
        }

        public bool IsEnabled
        {
            get => !IsDisabled;
            set => IsDisabled = !value;
        }

        /// <summary>
        /// Settings made for one run only, never written to the configuration.
        /// </summary>
        public bool IsVolatile { get; set; }

        /// <summary>
        /// Changed by the user since it was read or written.
        /// </summary>
        public bool IsModified
        {
            get => _isModified;
            set
            {
                if (_isModified == value) return;
                _isModified = value;
                base.OnPropertyChanged(nameof(IsModified));
            }
        }

        /// <summary>
        /// Set while the settings are read, so the changes made then do not count as the user's.
        /// </summary>
        public bool IsReading { get; protected set; }

        /// <summary>
        /// Part of a locked (generated) flow: shown but not edited.
        /// </summary>
        public bool IsFrozen { get; set; }

        /// <summary>
        /// The plug-in may show its own windows while it runs.
        /// </summary>
        public bool IsInteractive { get; set; } = true;

        /// <summary>
        /// Condition under which the plug-in runs.
        /// </summary>
        public BooleanExpression Condition { get; set; } = new BooleanExpression();

        /// <summary>
        /// The element of the project owning these settings (a data source, an output type...).
        /// </summary>
        public object Friend { get; set; }

        /// <summary>
        /// The settings are removed from the project: the files they keep in the project
        /// directory (&lt;project&gt;\&lt;Guid&gt;) go with them.
        /// </summary>
        public virtual void Cleanup()
        {
            var directory = System.IO.Path.Combine(SystemVariables.ProjectDirectory ?? string.Empty, Guid.ToString());
            if (System.IO.Directory.Exists(directory))
                FileIO.TryDeleteDirectory(directory, "*.*");
        }

        /// <summary>
        /// The zones the plug-in reads (extraction plug-ins), else null.
        /// </summary>
        public virtual ZoneCollection Zones => null;

        /// <summary>
        /// The variables the plug-in sets.
        /// </summary>
        public virtual List<Variable> Variables => new List<Variable>();

        /// <summary>
        /// The settings can be run; a plug-in may set it after its own checks, else Validate
        /// decides.
        /// </summary>
        public bool IsValid
        {
            get => _isValid ?? Validate(false, out _);
            set
            {
                _isValid = value;
                base.OnPropertyChanged(nameof(IsValid));
                base.OnPropertyChanged(nameof(HasError));
                base.OnPropertyChanged(nameof(WarningOverlay));
            }
        }

        private bool? _isValid;

        public bool Validate() => Validate(false, out _);

        public bool Validate(bool interactive) => Validate(interactive, out _);

        /// <summary>
        /// Checks the settings; <paramref name="message"/> tells what is wrong.
        /// </summary>
        public virtual bool Validate(bool interactive, out string message)
        {
            message = null;
            if (Condition != null && Condition.HasError)
            {
                message = string.Format(LocalizeDictionary.GetString("InvalidExpression0"), Condition.Expression);
                return false;
            }
            return true;
        }

        /// <summary>With modify false the change is told without marking the settings modified.</summary>
        public void OnPropertyChanged(string propertyName, bool modify)
        {
            if (modify) OnPropertyChanged(propertyName);
            else base.OnPropertyChanged(propertyName);
        }

        public override void OnPropertyChanged(string propertyName)
        {
            base.OnPropertyChanged(propertyName);
            if (!IsReading && propertyName != nameof(IsModified) && propertyName != nameof(IsSelected) && propertyName != nameof(IsExpanded))
                IsModified = true;
        }

        #endregion

        #region Copy

        /// <summary>
        /// Copies what every plug-in's settings have (Guid, description, icon, state, condition).
        /// </summary>
        public void CopyBase(Settings other)
        {
            Guid = other.Guid;
            description = other.description;
            iconString = other.iconString;
            isDisabled = other.isDisabled;
            IsVolatile = other.IsVolatile;
            IsFrozen = other.IsFrozen;
            IsInteractive = other.IsInteractive;
            Condition = other.Condition?.Clone() as BooleanExpression;
        }

        /// <summary>
        /// Copies the base values and every public read-write property of the plug-in's own
        /// settings class.
        /// </summary>
        public virtual void Copy(Settings other)
        {
            CopyBase(other);
            if (other.GetType() != GetType())
                return;
            foreach (var property in GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                if (!property.CanRead || !property.CanWrite || property.GetIndexParameters().Length != 0)
                    continue;
                var declaring = property.DeclaringType;
                if (declaring == typeof(Settings) || declaring == typeof(HierarchicalData) || !typeof(Settings).IsAssignableFrom(declaring))
                    continue;
                if (property.GetSetMethod() == null)
                    continue;
                property.SetValue(this, property.GetValue(other, null), null);
            }
        }

        public override object Clone()
        {
            var clone = Factory?.CreateSettings();
            if (clone == null)
                return null;
            clone.Copy(this);
            return clone;
        }

        #endregion

        #region Options

        /// <summary>
        /// Sets an option by name, as read from the configuration or given on a command line;
        /// false when the name is unknown.
        /// </summary>
        public virtual bool SetOption(string name, string value)
        {
            switch (name)
            {
                case "desc":
                case "description":
                    Description = value;
                    return true;
                case "icon":
                    IconString = value;
                    return true;
                case "isDisabled":
                    IsDisabled = bool.TryParse(value, out var disabled) && disabled;
                    return true;
                case "guid":
                    return true;
                default:
                    return false;
            }
        }

        public virtual string GetOption(string name)
        {
            switch (name)
            {
                case "desc":
                case "description":
                    return Description;
                case "icon":
                    return IconString;
                case "isDisabled":
                    return IsDisabled.ToString();
                case "guid":
                    return Guid.ToString();
                default:
                    return null;
            }
        }

        /// <summary>
        /// Called before the settings are read, to put back the defaults of values that may be
        /// missing from the file.
        /// </summary>
        public virtual void BeginReading()
        {
        }

        /// <summary>
        /// Called once the settings were read (the partner of BeginReading).
        /// </summary>
        protected virtual void EndReading()
        {
        }

        /// <summary>
        /// Names of the project changed (a variable renamed): expressions are parsed again.
        /// </summary>
        public virtual void Refactor(string oldValue, string newValue)
        {
            Condition?.Parse();
        }

        public virtual void OnProjectPathChanged(string oldDir, string newDir)
        {
        }

        #endregion

        #region XML

        /// <summary>
        /// Reads the settings from the Plugin element the reader is on: every attribute goes
        /// through SetOption, a Condition element sets the condition, any other child element
        /// goes through SetOption with its text.
        /// </summary>
        public virtual void Read(XmlReader xml)
        {
            IsReading = true;
            try
            {
                BeginReading();
                if (xml.MoveToFirstAttribute())
                {
                    do
                        SetOption(xml.Name, xml.Value);
                    while (xml.MoveToNextAttribute());
                    xml.MoveToElement();
                }
                if (!xml.IsEmptyElement)
                {
                    var depth = xml.Depth;
                    while (xml.Read() && xml.Depth > depth)
                    {
                        // ReadString leaves the reader on the element's end, so the next child is not skipped.
                        if (xml.NodeType != XmlNodeType.Element || xml.Depth != depth + 1)
                            continue;
                        if (xml.Name.Equals("Condition", StringComparison.InvariantCultureIgnoreCase))
                            Condition = new BooleanExpression(xml.ReadString());
                        else
                            SetOption(xml.Name, xml.ReadString());
                    }
                }
                EndReading();
            }
            finally
            {
                IsReading = false;
            }
            IsModified = false;
        }

        /// <summary>
        /// Writes the plug-in's options (attributes, then child elements) inside its Plugin element.
        /// </summary>
        public virtual void Write(XmlWriter xml)
        {
            if (Condition != null && !Condition.IsEmpty)
                Condition.Write(xml, "Condition");
        }

        /// <summary>
        /// Writes the Plugin element of the configuration file: the Guid, the factory (read by a
        /// data source's load), then the options.
        /// </summary>
        public virtual void WriteSettings(XmlWriter xml)
        {
            xml.WriteStartElement("Plugin");
            xml.WriteAttributeString("guid", Guid.ToString());
            xml.WriteAttributeString("pluginType", Factory?.Name ?? string.Empty);
            Write(xml);
            xml.WriteEndElement();
            IsModified = false;
        }

        /// <summary>
        /// Writes the Plugin element of the flow definition: the factory, the Guid, the
        /// description and the disabled state.
        /// </summary>
        public virtual void WriteDefinition(XmlWriter xml)
        {
            xml.WriteStartElement("Plugin");
            xml.WriteAttributeString("type", Factory?.Name ?? string.Empty);
            xml.WriteAttributeString("guid", Guid.ToString());
            if (!string.IsNullOrEmpty(description))
                xml.WriteAttributeString("desc", description);
            if (IsDisabled)
                xml.WriteAttributeString("isDisabled", bool.TrueString);
            xml.WriteEndElement();
        }

        /// <summary>
        /// Writes the settings alone to a file (a Settings element holding the Plugin element).
        /// </summary>
        public virtual void SaveSettings(string filePath)
        {
            FileIO.PrepareWrite(filePath);
            using (var xml = XmlWriter.Create(filePath, XmlSettings ?? new XmlWriterSettings { Indent = true, OmitXmlDeclaration = true }))
            {
                xml.WriteStartElement("Settings");
                WriteSettings(xml);
                xml.WriteEndElement();
            }
        }

        /// <summary>
        /// Reads settings written by SaveSettings; false when the file holds none for this
        /// plug-in.
        /// </summary>
        public virtual bool LoadSettings(string filePath)
        {
            using (var xml = XmlReader.Create(filePath))
            {
                while (xml.Read())
                {
                    if (xml.NodeType != XmlNodeType.Element || !xml.Name.Equals("Plugin", StringComparison.InvariantCultureIgnoreCase))
                        continue;
                    var guid = xml.GetAttribute("guid");
                    if (!string.IsNullOrEmpty(guid) && new Guid(guid) != Guid)
                        continue;
                    Read(xml);
                    return true;
                }
            }
            return false;
        }

        #endregion

        public virtual void Dispose()
        {
        }

        public override string ToString() => NiceName;
    }

    /// <summary>
    /// A list of plug-in settings shown in the project tree (the operations, the outputs...).
    /// </summary>
    public class SettingsCollection : HierarchicalDataCollection<Settings>
    {
        public SettingsCollection()
        {
        }

        public SettingsCollection(string displayName, IHierarchicalData parent = null)
        {
            DisplayName = displayName;
            Parent = parent;
        }

        public Settings Find(Guid guid) => this.FirstOrDefault(s => s.Guid == guid);

        /// <summary>
        /// The whole list is on (its plug-ins are run).
        /// </summary>
        public bool IsEnabled { get; set; } = true;

        public bool HasEnabled => this.Any(s => s.IsEnabled);

        /// <summary>
        /// Adds the settings of a plug-in by the name of its factory; null when there is none.
        /// </summary>
        public Settings AddPlugin(string name)
        {
            var settings = PluginManager.GetFactory(name)?.CreateSettings();
            if (settings != null)
                Add(settings);
            return settings;
        }

        public void OnProjectPathChanged(string oldDir, string newDir)
        {
            foreach (var settings in this)
                settings.OnProjectPathChanged(oldDir, newDir);
        }

        public IEnumerable<Settings> FindByCategory(string category) =>
            this.Where(s => s.Factory != null && string.Equals(s.Factory.Category, category, StringComparison.InvariantCultureIgnoreCase));

        public override bool HasError
        {
            get => this.Any(s => s.HasError);
            set => base.HasError = value;
        }

        public override object Clone()
        {
            var clone = new SettingsCollection(DisplayName);
            foreach (var settings in this)
                clone.Add(settings.Clone() as Settings);
            return clone;
        }

        /// <summary>
        /// Writes the list as an Operations element holding a Plugin element per settings (Read
        /// reads it back); with <paramref name="isLimited"/> the settings made for one run only are
        /// left out.
        /// </summary>
        public void Write(XmlWriter xml, bool isLimited = false)
        {
            xml.WriteStartElement("Operations");
            foreach (var settings in this)
            {
                if (isLimited && settings.IsVolatile)
                    continue;
                xml.WriteStartElement("Plugin");
                xml.WriteAttributeString("type", settings.Factory?.Name ?? string.Empty);
                xml.WriteAttributeString("guid", settings.Guid.ToString());
                settings.Write(xml);
                xml.WriteEndElement();
            }
            xml.WriteEndElement();
        }

        /// <summary>
        /// Reads Plugin elements written by Write, making the settings from their factory.
        /// </summary>
        public void Read(XmlReader xml)
        {
            Clear();
            if (xml.IsEmptyElement)
                return;
            var depth = xml.Depth;
            while (xml.Read() && xml.Depth > depth)
            {
                if (xml.NodeType != XmlNodeType.Element || !xml.Name.Equals("Plugin", StringComparison.InvariantCultureIgnoreCase))
                    continue;
                var factory = PluginManager.GetFactory(xml.GetAttribute("type"));
                var settings = factory?.CreateSettings();
                if (settings == null)
                {
                    xml.Skip();
                    continue;
                }
                var guid = xml.GetAttribute("guid");
                if (!string.IsNullOrEmpty(guid))
                    settings.Guid = new Guid(guid);
                settings.Read(xml);
                Add(settings);
            }
        }
    }
}
