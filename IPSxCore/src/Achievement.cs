using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Xml;
using System.Runtime.CompilerServices;

namespace IPSxCore
{
    /// <summary>
    /// An achievement of the user.
    /// </summary>
    public class Achievement : ICloneable, INotifyPropertyChanged
    {
        /// <summary>
        /// List all achievements.
        /// </summary>
        public static List<Achievement> AllAchievements
        {
            get
            {
                // Only a successful Read fills the cache. While the file is missing an empty list
                // is returned and the file is checked again on the next access.
                if (allAchievements == null)
                {
                    // Do we have an achievement file?
                    if (!System.IO.File.Exists(System.IO.Path.Combine(SystemVariables.SettingsDir, "achievements.xml")))
                        return new List<Achievement>();

                    Read(System.IO.Path.Combine(SystemVariables.SettingsDir, "achievements.xml"));
                }
                // A new list on every call, sorted by Order; equal Order keeps file order. Its
                // items are the shared prototypes, which is why UserData clones them.
                return allAchievements.OrderBy(achievement => achievement.Order).ToList();
            }
        }

        /// <summary>
        /// Read the list of all achievements.
        /// </summary>
        /// <param name="path">The path to the XML file with the list.</param>
        public static void Read(string path)
        {
            // Replaces the cached list. Achievement elements are found at any depth and in any
            // name case.
            allAchievements = new List<Achievement>();
            using (XmlReader xmlReader = XmlReader.Create(path))
            {
                xmlReader.Read();
                while (!xmlReader.EOF)
                {
                    if (xmlReader.NodeType == XmlNodeType.Element && string.Compare(xmlReader.Name, "Achievement", true) == 0)
                    {
                        Achievement readAchievement;
                        // Missing attributes keep the defaults, category and level 0. A
                        // non-numeric category or level makes Convert.ToInt32 throw
                        // FormatException, ending Read.
                        string attributeKey = xmlReader.GetAttribute("key");
                        string attributeCategory = xmlReader.GetAttribute("category");
                        string attributeLevel = xmlReader.GetAttribute("level");

                        readAchievement = new Achievement();
                        if (!String.IsNullOrEmpty(attributeKey))
                            readAchievement.Key = attributeKey;
                        if (!String.IsNullOrEmpty(attributeCategory))
                            readAchievement.category = Convert.ToInt32(attributeCategory);
                        if (!String.IsNullOrEmpty(attributeLevel))
                            readAchievement.level = Convert.ToInt32(attributeLevel);
                        allAchievements.Add(readAchievement);
                    }
                    xmlReader.Read();
                }
            }
        }

        /// <summary>
        /// Key of the achievement.
        /// </summary>
        public string Key
        {
            get;
            private set;
        }

        /// <summary>
        /// Category of this achievement.
        /// </summary>
        public string Category
        {
            get
            {
                // The resource key is built from the number, e.g. category 2 looks up
                // "AchievementCategory2".
                return WPFLocalizeExtension.Engine.LocalizeDictionary.GetString("AchievementCategory" + category.ToString());
            }
        }

        /// <summary>
        /// Localised label of the achievement (unachieved, definition).
        /// </summary>
        public string Label
        {
            get
            {
                return WPFLocalizeExtension.Engine.LocalizeDictionary.GetString(Key);
            }
        }

        /// <summary>
        /// Localised status of the achievement (when done).
        /// </summary>
        public string DoneString
        {
            get
            {
                // e.g. key "AchievementScan10" looks up "AchievementScan10Done".
                return WPFLocalizeExtension.Engine.LocalizeDictionary.GetString(Key + "Done");
            }
        }

        /// <summary>
        /// Order of this achievement for proper representation.
        /// </summary>
        public double Order
        {
            get
            {
                // Category outweighs level: category 2, level 3 gives 2003. Levels must stay below
                // 1000 to keep categories from mixing.
                return 1000 * category + level;
            }
        }

        /// <summary>
        /// Food for extensibility: This should be a combination of flags.
        /// </summary>
        private int category;

        /// <summary>
        /// Level of the achievoment.
        /// </summary>
        private int level;

        /// <summary>
        /// Status of the achievement.
        /// </summary>
        public bool Done
        {
            get
            {
                return done;
            }
            set
            {
                // Keeps listeners from hearing about a change that did not happen.
                if (done == value)
                    return;
                done = value;
                OnPropertyChanged("Done");
            }
        }

        private bool done;

        /// <summary>
        /// Done and PropertyChanged subscribers are not copied, so a clone starts not done and
        /// unobserved. Only Read and this method assign Key.
        /// </summary>
        private void Copy(Achievement other)
        {
            Key = other.Key;
            category = other.category;
            level = other.level;
        }

        #region ICloneable

        public object Clone()
        {
            Achievement other = new Achievement();
            other.Copy(this);
            return other;
        }

        #endregion

        /// <summary>Global list of achievements.</summary>
        private static List<Achievement> allAchievements;

        #region INotifyPropertyChanged

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(string propertyName)
        {
            var handler = PropertyChanged;
            if (handler != null)
                handler(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }

        #endregion

    }
}
