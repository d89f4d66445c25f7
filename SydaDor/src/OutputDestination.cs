/*
 * Holds one output destination (an id, a plugin name, a display name and a plugin-created Settings
 * object) and a static, lazily loaded list of every destination that can be used. The static list
 * is built by the path-taking Read. It walks each Destination element of a settings file, asks
 * PluginManager's factory for a Settings object and applies the Option values to it. It then keeps
 * the destination only if feature activation allows it. A single destination round-trips through
 * the XmlReader constructor, the instance Read and Write, where the Plugin child element is handed
 * to Settings. Clone goes through the copy constructor.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Xml;
using IPSxCore;

namespace SydaDor
{

    // The global output destinations used by all projects.
    public class OutputDestination : ICloneable, INotifyPropertyChanged
    {
        /// <summary>
        /// Backing store for AllDestinations. It stays null until first access or an explicit
        /// static Read, which always replaces it with a new collection.
        /// </summary>
        private static ObservableCollection<OutputDestination> _allDestinations;

        /// <summary>
        /// Unique ID of this destination.
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// Unique Name of this destination. Usually the name of the plugin.
        /// </summary>
        public string Name { get; set; }
        private string _displayName;
        /// <summary>
        /// The name shown on the screen.
        /// </summary>
        public string DisplayName 
        {
            get 
            {
                return _displayName;
            }
            set
            {
                _displayName = value;
                // Only DisplayName raises PropertyChanged; assigning Id, Name or Settings notifies
                // no one.
                OnPropertyChanged("DisplayName");
            }
        }

        /// <summary>
        /// Settings for the destinations.
        /// </summary>
        public Settings Settings { get; set; }

        // Constructors
        public OutputDestination(XmlReader xml)
        {
            // The reader must be on the Destination element. Settings stays null if there is no
            // Plugin child or no factory is registered for Name.
            Read(xml);
        }

        public OutputDestination(string name, string displayName)
        {
            this.Name = name;
            this.DisplayName = displayName;

            // Settings is left null when no factory is registered under name.
            PluginFactory factory = PluginManager.GetFactory(name);
            if (factory != null)
                Settings = factory.CreateSettings();
        }



        // this is a copy constructor, used only by clone
        public OutputDestination(OutputDestination destination)
        {
            Name = destination.Name;
            DisplayName = destination.DisplayName;

            // Settings is obtained from the factory for the same plugin rather than reusing the
            // source's Settings reference; values are then copied into it.
            PluginFactory factory = PluginManager.GetFactory(Name);
            if (factory != null)
                Settings = factory.CreateSettings();

            // The icon is carried over explicitly before the remaining values are copied.
            if (Settings != null && destination.Settings != null)
                Settings.IconString = destination.Settings.IconString;

            Settings.Copy(destination.Settings);
            // After copying, the Token option is set to null on the copy, so the clone does not
            // keep the source's Token value.
            Settings.SetOption("Token", null);
        }

        /// <summary>
        /// Reads a Destination node.
        /// </summary>
        public void Read(XmlReader xml)
        {
            // The element's depth marks where this node ends. The loop below consumes descendants
            // until the reader is back at this depth or shallower.
            int depth = xml.Depth;

            // Read the attributes
            string attribValue = xml.GetAttribute("id");
            if (!string.IsNullOrEmpty(attribValue))
                Id = attribValue;
            attribValue = xml.GetAttribute("name");
            if (!string.IsNullOrEmpty(attribValue))
                Name = attribValue;
            attribValue = xml.GetAttribute("displayName");
            if (!string.IsNullOrEmpty(attribValue))
                DisplayName = attribValue;
            // The icon is held back until the children are read because Settings is only created
            // when the Plugin element is reached.
            string icon = xml.GetAttribute("icon");


            // Moves onto the first child. For an empty Destination element, the reader lands on
            // the next node at the same depth and the loop is skipped.
            xml.Read();

            // Read the plugin settings
            while (xml.Depth > depth)
            {
                // Case-insensitive match. Each Plugin element gets a newly created Settings that
                // replaces any earlier one, and that object reads the Plugin subtree itself.
                if (xml.NodeType == XmlNodeType.Element && string.Compare(xml.Name, "Plugin", true) == 0)
                {
                    PluginFactory factory = PluginManager.GetFactory(Name);
                    if (factory != null)
                        Settings = factory.CreateSettings();

                    if (Settings != null)
                        Settings.Read(xml);

                    // Steps on after the Plugin element, so the loop still progresses when
                    // Settings is null and nothing consumed the element.
                    xml.Read();
                }
                else if (xml.Depth > depth)
                    xml.Read();
            }

            // Applied after Settings.Read so the icon attribute takes precedence over any icon the
            // plugin settings carried.
            if (!string.IsNullOrEmpty(icon))
                Settings.IconString = icon;
        }

        /// <summary>
        /// Writes down the Destination node.
        /// </summary>
        /// <param name="xml">An active xml writer.</param>
        public void Write(XmlWriter xml)
        {
            // Produces the element the instance Read consumes: id, name, displayName and icon
            // attributes only when non-empty, then the plugin settings as its body.
            xml.WriteStartElement("Destination");

            if (!string.IsNullOrEmpty(Id))
                xml.WriteAttributeString("id", Id);

            if (!string.IsNullOrEmpty(Name))
                xml.WriteAttributeString("name", Name);

            if (!string.IsNullOrEmpty(DisplayName))
                xml.WriteAttributeString("displayName", DisplayName);

            if (!string.IsNullOrEmpty(Settings.IconString))
                xml.WriteAttributeString("icon", Settings.IconString);

            Settings.WriteSettings(xml);

            xml.WriteEndElement();
        }

        /// <summary>
        /// Collection of all destinations that can be used during production.
        /// </summary>
        public static ObservableCollection<OutputDestination> AllDestinations
        {
            get
            {
                // Lazy load on first access. Because static Read assigns the collection before
                // parsing, a failed load leaves an empty collection, and the file is not reread on
                // later accesses.
                if (OutputDestination._allDestinations == null)
                    Read(Path.Combine(SystemVariables.CommonSettingsDir, "destinations.xml"));

                return OutputDestination._allDestinations;
            }
        }

        public static void Read(string path)
        {
            // A new collection instance is created on every call, so bindings to a previous
            // instance do not see the reloaded list. A failure mid-file keeps the destinations
            // added so far.
            OutputDestination._allDestinations = new ObservableCollection<OutputDestination>();
            try
            {
                using (XmlReader xml = XmlReader.Create(path))
                {
                    int depth = xml.Depth;

                    // skip the root
                    xml.Read();

                    // Scans the whole document for Destination elements at any depth; every other
                    // node is stepped over one Read at a time.
                    while (!xml.EOF)
                    {
                        if (xml.NodeType == XmlNodeType.Element && string.Compare(xml.Name, "Destination", true) == 0)
                        {
                            string id = xml.GetAttribute("id");
                            string name = xml.GetAttribute("name");
                            string icon = xml.GetAttribute("icon");
                            string plugin = xml.GetAttribute("plugin");

                            // In this file the name attribute is the display name and the plugin
                            // attribute is the plugin name, unlike the instance Read's
                            // name/displayName pair.
                            OutputDestination destination = new OutputDestination(plugin, name);
                            destination.Id = id;
                            
                            // read the destination settings
                            depth = xml.Depth;
                            // Option values are collected first and applied after the Settings
                            // object exists. A repeated Option id makes Dictionary.Add throw,
                            // which ends loading through the catch below.
                            Dictionary<string, string> options = new Dictionary<string, string>();
                            xml.Read();
                            while (xml.Depth > depth)
                            {
                                if (xml.NodeType == XmlNodeType.Element)
                                {
                                    if (string.Compare(xml.Name, "Option", true) == 0)
                                    {
                                        string key = xml.GetAttribute("id");
                                        if (!string.IsNullOrEmpty(key))
                                        {
                                            // ReadElementContentAsString consumes the whole Option
                                            // element and leaves the reader on the following node,
                                            // so this branch needs no extra Read.
                                            string val = xml.ReadElementContentAsString();
                                            options.Add(key, val);
                                        }
                                        else
                                            xml.Read();
                                    }
                                    else
                                        xml.Read();
                                }
                                else
                                    xml.Read();
                            }

                            // create a settings object for this destination and set the options
                            Settings settings = null;
                            // Without a plugin attribute or a registered factory, settings stays
                            // null and the collected options are discarded.
                            if (!string.IsNullOrEmpty(plugin) && PluginManager.GetFactory(plugin) != null)
                            {
                                settings = PluginManager.GetFactory(plugin).CreateSettings();
                            
                                for (int i = 0; i < options.Keys.Count; i++)
                                {
                                    string key = options.Keys.ElementAt(i);
                                    settings.SetOption(key, options[key]);
                                }                            
                            }

                            // The name attribute also becomes the settings' display name.
                            if (!string.IsNullOrEmpty(name) && settings != null)
                                settings.DisplayName = name;

                            if (!string.IsNullOrEmpty(icon) && settings != null)
                                settings.IconString = icon;

                            // Replaces the Settings object the constructor created with the one
                            // carrying the file's options.
                            destination.Settings = settings;


                            // An id with no mapped feature is always used; a mapped id is used
                            // only when its feature is activated.
                            string featureType = Feature.MapToFeature(id);
                            bool useDestination = string.IsNullOrEmpty(featureType);
                            if (!useDestination)
                                useDestination = Feature.IsActivated(featureType);
                            // the "hidden" license unhides matching destinations, except the Worksite, ContentServer, ODBC and FTP ones
                            if(!useDestination && Feature.IsActivated(FeatureType.HideDestinations))
                            {
                                // The destination is unhidden when its id contains the hidden data
                                // and its feature type is not one of the four listed. For example,
                                // hidden data "AB" and id "XAB1" make it visible. featureType is
                                // non-empty here, since an empty one already set useDestination.
                                string hidden = Feature.GetHiddenData();
                                useDestination = (!string.IsNullOrEmpty(hidden) &&
                                                   !string.IsNullOrEmpty(id) &&
                                                   id.Contains(hidden) &&
                                                   !featureType.Equals("IPS_10X_Worksite") &&
                                                   !featureType.Equals("IPS_10X_ContentServer") &&
                                                   !featureType.Equals("IPS_10X_ODBC") &&
                                                   !featureType.Equals("IPS_10X_FTP"));
                            }
                            // force BOF (Flatbed) destination off if it is not IPScan
                            if("BOF".Equals(destination.Id) && SystemVariables.ApplicationName != "IRISPowerscan 11")
                                useDestination = false;
                            // add the destination to the collection; one whose plugin is not registered is left out
                            if (useDestination && (settings != null || string.IsNullOrEmpty(plugin)))
                                _allDestinations.Add(destination);
                        }
                        else
                            xml.Read();
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure (missing file, malformed XML, repeated option id) is only written to
                // the console.
                Console.WriteLine(ex.ToString());
            }
        }

        #region ICloneable Members
        public object Clone()
        {
            // The copy constructor sets Name, DisplayName and Settings; Id keeps its default on
            // the clone.
            return new OutputDestination(this);
        }
        #endregion

        #region INotifyPropertyChanged Members
        /// <summary>
        /// Marks the event's backing field non-serialized, so subscribers are not serialized with
        /// the object.
        /// </summary>
        [field: NonSerialized()]
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion
    }
}
