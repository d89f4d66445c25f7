/*
 * Holds one user's page counters, gamification switch and achievement progress, kept as a single
 * shared instance that is created on first use or replaced by Read. Each instance clones every
 * achievement definition from Achievement.AllAchievements, so Done flags belong to the user and
 * not to the shared definitions. Read fills a fresh instance from XML, and Write emits the same
 * element names inside a UserData element. Setting a page counter checks fixed thresholds and
 * calls Achieve, which marks the matching achievement done, raises change notifications and calls
 * the static callback only while gamification is enabled.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Security.Principal;
using System.Xml;

namespace IPSxCore
{
    /// <summary>
    /// User-specific data.
    /// </summary>
    public class UserData : System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>
        /// Get the current user-specific data.
        /// </summary>
        public static UserData Current
        {
            get
            {
                // Created lazily on first access; a later Read swaps in a different instance, so
                // code holding the old reference or subscribed to its events keeps seeing the old
                // data.
                if (userData == null)
                {
                    userData = new UserData();
                }
                return userData;
            }
        }

        private static UserData userData;

        /// <summary>
        /// Cloning gives this user separate Achievement objects, so setting Done here leaves the
        /// definitions returned by AllAchievements untouched.
        /// </summary>
        private UserData()
        {
            // Copy from the prototype in Achievements to the user.
            IEnumerable<Achievement> achievements = from achievement in Achievement.AllAchievements
                                                           select (Achievement)achievement.Clone();
            Achievements = new ObservableCollection<Achievement>(achievements);
            // CollectionChanged fires only when items are added, removed or replaced, not when an
            // item's Done flag changes, so Achieve raises its own notifications.
            Achievements.CollectionChanged += OnAchievementsChanged;
        }

        private void OnAchievementsChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            OnPropertyChanged("Achievements");
        }

        /// <summary>
        /// Read the user-specific data from the XML. Create new data if the XML itself does not exist.
        /// </summary>
        /// <param name="xml">The XMLReader.</param>
        public static void Read(XmlReader xml)
        {
            // A new instance is built before parsing, so achievements not listed in the XML start
            // as not done.
            userData = new UserData();
            int scannedPages = 0;
            int exportedPages = 0;
            // -1 marks a stats element as absent; after the loop it falls back to the plain
            // counter, e.g. ScannedPages 42 with no ScannedPagesStats gives ScannedPagesStats 42.
            int scannedPagesStats = -1;
            int exportedPagesStats = -1;
            bool enableGamification = false;
            // The starting depth lets the loop stop once the reader leaves the element it was
            // positioned on.
            int depth = xml.Depth;
            bool contentRead;
            do
            {
                // The ReadElementContentAs* calls already move the reader past the element, so
                // contentRead being true skips the extra xml.Read() that would otherwise skip a
                // sibling; unknown elements set it back to false so the reader advances.
                contentRead = xml.NodeType == XmlNodeType.Element;
                if (xml.NodeType == XmlNodeType.Element)
                {
                    if (xml.Name.Equals("ScannedPages", StringComparison.InvariantCultureIgnoreCase))
                        scannedPages = xml.ReadElementContentAsInt();
                    else if (xml.Name.Equals("ExportedPages", StringComparison.InvariantCultureIgnoreCase))
                        exportedPages = xml.ReadElementContentAsInt();
                    else if (xml.Name.Equals("ScannedPagesStats", StringComparison.InvariantCultureIgnoreCase))
                        scannedPagesStats = xml.ReadElementContentAsInt();
                    else if (xml.Name.Equals("ExportedPagesStats", StringComparison.InvariantCultureIgnoreCase))
                        exportedPagesStats = xml.ReadElementContentAsInt();
                    else if (xml.Name.Equals("EnableGamification", StringComparison.InvariantCultureIgnoreCase))
                        enableGamification = xml.ReadElementContentAsBoolean();
                    else if (xml.Name.Equals("Achievement", StringComparison.InvariantCultureIgnoreCase))
                    {
                        string achievementKey = xml.ReadElementContentAsString();
                        if (!string.IsNullOrEmpty(achievementKey))
                        {
                            // Keys are compared with ordinal Equals; a key that matches no known
                            // achievement is ignored, and Done is set directly, so no callback
                            // runs for loaded achievements.
                            Achievement achievement = userData.Achievements.FirstOrDefault(a => a.Key.Equals(achievementKey));
                            if (achievement != null)
                            {
                                achievement.Done = true;
                            }
                        }
                    }
                    else
                        contentRead = false;
                }
            }
            while ((contentRead || xml.Read()) && xml.Depth > depth);
            // The counters are assigned only after parsing, and EnableGamification is still false
            // here, so any threshold achievements reached through these setters are marked done
            // without calling AchievementDoneCallback; e.g. 150 scanned pages marks the 1, 10 and
            // 100 scan achievements.
            userData.ScannedPages = scannedPages;
            userData.ExportedPages = exportedPages;
            userData.ScannedPagesStats = scannedPagesStats == -1 ? scannedPages : scannedPagesStats;
            userData.ExportedPagesStats = exportedPagesStats == -1 ? exportedPages : exportedPagesStats;
            userData.EnableGamification = enableGamification;
        }

        /// <summary>
        /// Write the user-specific data to the XML.
        /// </summary>
        /// <param name="xml">The XMLWriter.</param>
        public void Write(XmlWriter xml)
        {
            // Element order differs from Read's checks, which is fine because Read matches
            // elements by name in any order.
            xml.WriteStartElement("UserData");
            xml.WriteElementString("ScannedPages", XmlConvert.ToString(ScannedPages));
            xml.WriteElementString("ScannedPagesStats", XmlConvert.ToString(ScannedPagesStats));
            xml.WriteElementString("ExportedPages", XmlConvert.ToString(ExportedPages));
            xml.WriteElementString("ExportedPagesStats", XmlConvert.ToString(ExportedPagesStats));
            xml.WriteElementString("EnableGamification", XmlConvert.ToString(EnableGamification));
            // Only done achievements are written, each as its key; Read restores exactly these.
            foreach (Achievement achievement in Achievements)
                if (achievement.Done)
                    xml.WriteElementString("Achievement", achievement.Key);
            xml.WriteEndElement();
        }

        /// <summary>
        /// Number of scanned pages.
        /// </summary>
        public int ScannedPages
        {
            get
            {
                return scannedPages;
            }
            set
            {
                // Returning on an unchanged value avoids repeating the achievement checks and the
                // notification.
                if (scannedPages == value)
                    return;
                scannedPages = value;

                // Check for achievements.
                if (scannedPages >= 1)
                    Achieve("AchievementFirstDocumentScan");
                if (scannedPages >= 10)
                    Achieve("AchievementScan10");
                if (scannedPages >= 100)
                    Achieve("AchievementScan100");
                if (scannedPages >= 1000)
                    Achieve("AchievementScan1000");

                OnPropertyChanged("ScannedPages");
            }
        }
        /// The accumulative number of scanned pages for stats. Does not reset.
        public int ScannedPagesStats;

        /// The accumulative number of exported pages for stats. Does not reset.
        public int ExportedPagesStats;

        private int scannedPages;

        /// <summary>
        /// Number of exported pages.
        /// </summary>
        public int ExportedPages
        {
            get
            {
                return exportedPages;
            }
            set
            {
                // Same pattern as ScannedPages, with the export achievement keys.
                if (exportedPages == value)
                    return;
                exportedPages = value;

                // Check for achievements.
                if (exportedPages >= 1)
                    Achieve("AchievementFirstDocumentExport");
                if (exportedPages >= 10)
                    Achieve("AchievementExport10");
                if (exportedPages >= 100)
                    Achieve("AchievementExport100");
                if (exportedPages >= 1000)
                    Achieve("AchievementExport1000");

                OnPropertyChanged("ExportedPages");
            }
        }

        private int exportedPages;

        /// <summary>
        /// Dialogs alling to gamification.
        /// </summary>
        public bool EnableGamification
        {
            get
            {
                return enableGamification;
            }
            set
            {
                if (enableGamification == value)
                    return;
                enableGamification = value;
                OnPropertyChanged("EnableGamification");
            }
        }

        private bool enableGamification;

        /// <summary>
        /// The achievements of this user.
        /// </summary>
        public ObservableCollection<Achievement> Achievements { get; private set; }

        /// <summary>
        /// The number of achivements done to date.
        /// </summary>
        public int AchievementsDone
        {
            get
            {
                // Counts the achievements whose Done flag is set, giving 0 when there are none.
                return Achievements.Any(a => a.Done) ? Achievements.Where((Achievement achievement) => achievement.Done).Count() : 0;
            }
        }

        /// <summary>
        /// The number of achivements overall.
        /// </summary>
        public int AchievementsCount
        {
            get
            {
                // Includes every cloned definition, done or not.
                return Achievements.Count();
            }
        }

        /// <summary>
        /// The name of the current user executing this scan.
        /// </summary>
        public string UserName
        {
            get
            {
                // Returns the Windows account the process runs under, read anew on each access.
                return System.Security.Principal.WindowsIdentity.GetCurrent().Name;
            }
        }

        /// <summary>
        /// Action to be called when the user gets an achievement that she had not yet.
        /// </summary>
        public static Action<Achievement> AchievementDoneCallback
        {
            get
            {
                return achievementDoneCallBack;
            }
            set
            {
                achievementDoneCallBack = value;
            }
        }

        /// <summary>
        /// Mark an achievement done.
        /// </summary>
        /// <param name="key">The key of the achievement.</param>
        public void Achieve(string key)
        {
            // With no achievements file there are no achievements, so every call does nothing.
            if (Achievements.Count == 0)
                return;
            // An unknown key leaves achievement null and nothing happens; an already done one is
            // also left alone, so notifications and the callback fire once per achievement.
            Achievement achievement = Achievements.FirstOrDefault(a => a.Key.Equals(key));
            if (achievement != null && !achievement.Done)
            {
                achievement.Done = true;
                // Both notifications are raised by hand because a Done change inside an item does
                // not trigger the collection's CollectionChanged.
                OnPropertyChanged("Achievements");
                OnPropertyChanged("AchievementsDone");
                // The callback is skipped while gamification is disabled; the achievement still
                // counts as done.
                if (AchievementDoneCallback != null && EnableGamification)
                    AchievementDoneCallback(achievement);
            }
        }

        /// <summary>Default action for an achievement.</summary>
        private static Action<Achievement> achievementDoneCallBack = new Action<Achievement>((Achievement t) => { });

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(string propertyName)
        {
            // Copying the delegate to a local first means a handler removed between the null check
            // and the call cannot cause a null invocation.
            var handler = PropertyChanged;
            if (handler != null)
                handler(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }

    }

}
