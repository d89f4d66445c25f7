/*
 * Represents one output format: a plugin name, a key, an id, a user interface name and the
 * plugin's settings. It also keeps a shared catalog that is loaded lazily from formats.xml in the
 * common settings directory. The catalog is built from Output elements whose Option children
 * become settings through SetOption. A single format reads from and writes to a Format element,
 * and its Plugin content is handed to the settings object. Copies clone the settings, while Update
 * copies only the plain fields.
 */
using IPSxCore;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Xml;
using WPFLocalizeExtension.Engine;
using System.Linq;
using System.Windows;

namespace SydaDor
{
    public class OutputFormat
    {
        public string Id { get; set; }
        public string Key { get; set; }
        public string Name { get; set; }
        public string UserInterface { get; set; }

        /// <summary>
        /// Looks up Key in the localization dictionary; the out argument replaces the starting
        /// value of val, so the returned text always comes from that lookup.
        /// </summary>
        public string DisplayName
        {
            get
            {
                string val = Key;
                LocalizeDictionary.TryGetString(Key, out val);
                return val;
            }
        }

        public Settings Settings { get; set; }
        /// <summary>
        /// Shared catalog filled by the static Read(string); it is null until AllFormats first
        /// loads it.
        /// </summary>
        private static ObservableCollection<OutputFormat> allFormats;

        public OutputFormat(System.Xml.XmlReader xml)
        {
            // Read never assigns Key, so formats built from XML keep this value.
            Key = "abc";
            Read(xml);
        }

        public OutputFormat(string name, string key)
        {
            Name = name;
            Key = key;
            // Settings stays null when no plugin factory is registered under name.
            PluginFactory factory = PluginManager.GetFactory(name);
            if (factory != null)
                Settings = factory.CreateSettings();
        }

        public OutputFormat(OutputFormat other)
        {
            Id = other.Id;
            Key = other.Key;
            Name = other.Name;
            // Settings go through Clone, and a null source stays null; a Clone result of any other
            // type also becomes null through the as cast.
            Settings = other.Settings?.Clone() as IPSxCore.Settings;
            UserInterface = other.UserInterface;
        }

        /// <summary>
        /// Takes over only Key, Name and UserInterface; Id and Settings keep their current values.
        /// </summary>
        public void Update(OutputFormat other)
        {
            Key = other.Key;
            Name = other.Name;
            UserInterface = other.UserInterface;
        }

        /// <summary>
        /// Expects the reader on a Format element, the shape Write produces. id and name overwrite
        /// only when present and non-empty, and the loop walks the element's descendants until
        /// depth falls back to that element's level.
        /// </summary>
        public void Read(System.Xml.XmlReader xml)
        {
            int baseDepth = xml.Depth;

            string v = xml.GetAttribute("id");
            if (!string.IsNullOrEmpty(v))
                Id = v;

            v = xml.GetAttribute("name");
            if (!string.IsNullOrEmpty(v))
                Name = v;

            xml.Read();
            while (xml.Depth > baseDepth)
            {
                if (xml.NodeType == System.Xml.XmlNodeType.Element && string.Compare(xml.Name, "Plugin", true) == 0)
                {
                    // For OutputText no settings are built or read, so its Plugin element is
                    // skipped.
                    if (Name != "OutputText")
                    {
                        // A fresh settings object from the factory replaces any earlier one; if no
                        // factory exists, the existing Settings, if any, reads the Plugin content
                        // instead.
                        PluginFactory factory = PluginManager.GetFactory(Name);
                        if (factory != null)
                            Settings = factory.CreateSettings();
                        if (Settings != null)
                            Settings.Read(xml);
                    }
                    xml.Read();
                }
                else if (xml.Depth > baseDepth)
                {
                    xml.Read();
                }
            }
        }

        /// <summary>
        /// Writes the shape that Read consumes: a Format element with optional id and name
        /// attributes and the settings nested inside.
        /// </summary>
        public void Write(XmlWriter xml)
        {
            xml.WriteStartElement("Format");
            if (!string.IsNullOrEmpty(Id))
                xml.WriteAttributeString("id", Id);
            if (!string.IsNullOrEmpty(Name))
                xml.WriteAttributeString("name", Name);
            if (Settings != null)
                Settings.WriteSettings(xml);
            xml.WriteEndElement();
        }

        /// <summary>
        /// Loads formats.xml only on first access; later calls return the same collection, even
        /// when that load found nothing.
        /// </summary>
        public static ObservableCollection<OutputFormat> AllFormats
        {
            get
            {
                if (allFormats == null)
                {
                    string standardPath = System.IO.Path.Combine(SystemVariables.CommonSettingsDir, "formats.xml");
                    Read(standardPath);
                }
                return allFormats;
            }
        }

        /// <summary>
        /// Replaces the catalog before parsing, so a failed load leaves an empty or partly filled
        /// list, because any exception ends the parse and is swallowed below.
        /// </summary>
        public static void Read(string path)
        {
            allFormats = new ObservableCollection<OutputFormat>();
            try
            {
                using (XmlReader xml = XmlReader.Create(path))
                {
                    int baseDepth = xml.Depth;
                    xml.Read();
                    while (!xml.EOF)
                    {
                        // Each Output element becomes one format, e.g. <Output plugin="P" key="K"
                        // id="1" ui="U"> gives Name P, Key K, Id 1 and UserInterface U.
                        if (xml.NodeType == System.Xml.XmlNodeType.Element && string.Compare(xml.Name, "Output", true) == 0)
                        {
                            string plugin = xml.GetAttribute("plugin");
                            string key = xml.GetAttribute("key");
                            string v = xml.GetAttribute("id");
                            OutputFormat format = new OutputFormat(plugin, key);
                            format.Id = v;
                            v = xml.GetAttribute("ui");
                            if (!string.IsNullOrEmpty(v))
                                format.UserInterface = v;

                            // Depth of this Output element; the inner loop stops at its end tag.
                            baseDepth = xml.Depth;
                            Dictionary<string, string> keyValues = new Dictionary<string, string>();
                            xml.Read();
                            while (xml.Depth > baseDepth)
                            {
                                if (xml.NodeType == System.Xml.XmlNodeType.Element)
                                {
                                    if (string.Compare(xml.Name, "Option", true) == 0)
                                    {
                                        v = xml.GetAttribute("id");
                                        if (!string.IsNullOrEmpty(v))
                                        {
                                            // ReadElementContentAsString consumes the whole Option
                                            // element and moves past it, so no extra Read is
                                            // needed here; a repeated id makes Add throw and ends
                                            // the whole load.
                                            string s = xml.ReadElementContentAsString();
                                            keyValues.Add(v, s);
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
                            // Settings made by the constructor are replaced here by a new set
                            // carrying the collected options; with no plugin attribute the format
                            // ends up with no settings.
                            Settings settings = null;
                            if (!string.IsNullOrEmpty(plugin))
                            {
                                settings = PluginManager.GetFactory(plugin).CreateSettings();
                                // Each id and text pair is passed to SetOption, e.g. <Option
                                // id="a">5</Option> becomes SetOption("a", "5").
                                for (int i = 0; i < keyValues.Keys.Count; i++)
                                {
                                    key = keyValues.Keys.ElementAt(i);
                                    settings.SetOption(key, keyValues[key]);
                                }
                            }
                            format.Settings = settings;
                            allFormats.Add(format);
                        }
                        else
                            xml.Read();
                    }
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
