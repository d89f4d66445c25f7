/*
 * Keeps the desktop user's preferences in one lazily made object and stores them as XML. Current
 * calls Load on first use. Load starts from the defaults and, if the file exists, Read sets each
 * property named by an element and fills Strings from the String elements. Save writes every
 * non-null property that has a public setter as an element of the same name, in invariant culture,
 * followed by the Strings entries. Any property that is absent from the file keeps its default,
 * and a failure while loading is logged rather than thrown.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Xml;

namespace IPSxCore
{
    /// <summary>
    /// The user's preferences of the desktop programs (window layout, ribbon, viewer, overrides of
    /// the system variables). Read once from usersettings.xml in the data folder, written by Save.
    /// The overrides are nullable: null keeps the project's or the system's value.
    /// </summary>
    public class UserSettings : INotifyPropertyChanged
    {
        /// <summary>
        /// Made by the first read of Current and kept from then on; Save and the helper methods all
        /// go through it.
        /// </summary>
        private static UserSettings _current;

        public static UserSettings Current => _current ?? (_current = Load());

        /// <summary>
        /// Rebuilt from the data folder on each use, so Save and Load follow whatever that folder
        /// is at the time.
        /// </summary>
        public static string FilePath => Path.Combine(SystemVariables.GetDataDir(), "usersettings.xml");

        public event PropertyChangedEventHandler PropertyChanged;

        // Main window and panes
        public Point? MainWindowPosition { get; set; }
        /// <summary>
        /// These defaults survive only when the file has no element for them, because Read replaces
        /// only the values it finds.
        /// </summary>
        public double MainWindowWidth { get; set; } = 1024;
        public double MainWindowHeight { get; set; } = 768;
        public bool IsMainWindowMaximized { get; set; }
        public double LeftPaneWidth { get; set; } = 250;
        /// <summary>
        /// A default of -1 is saved like any other number once Save runs; only null values are left
        /// out of the file.
        /// </summary>
        public double LeftPaneHeight { get; set; } = -1;
        public double LeftPaneLeft { get; set; } = -1;
        public double LeftPaneTop { get; set; } = -1;
        public int LeftPaneState { get; set; }
        public double RightPaneWidth { get; set; } = 250;
        public double RightPaneHeight { get; set; } = -1;
        public double RightPaneLeft { get; set; } = -1;
        public double RightPaneTop { get; set; } = -1;
        public int RightPaneState { get; set; }
        public double GroupsColumn0 { get; set; } = -1;
        public double GroupsColumn1 { get; set; } = -1;
        public double GroupsColumn2 { get; set; } = -1;
        public string ProjectsView { get; set; } = "iconview";

        // Ribbon and viewer
        public bool ShowQuickAccessUndo { get; set; } = true;
        public bool ShowQuickAccessRedo { get; set; } = true;
        public bool ShowQuickAccessScan { get; set; } = true;
        public bool ShowQuickAccessExport { get; set; } = true;
        public bool ShowRulerInNavigation { get; set; }
        public bool ShowPanAndZoomInNavigation { get; set; }
        public bool ShowRulerInDesigner { get; set; }
        public bool ShowPanAndZoomInDesigner { get; set; }
        public bool MinimizedPanAndZoom { get; set; }
        public bool AdvancedHighlight { get; set; }
        public bool ShowStatus { get; set; } = true;
        public bool ShowPath { get; set; } = true;
        public bool ShowGettingStarted { get; set; } = true;
        public bool HideSpeedo { get; set; }
        public bool EnablePreviewInDesigner { get; set; } = true;
        public double ImageZoom { get; set; } = 1.0;
        public int Rows { get; set; }
        public int Columns { get; set; }
        public Unit RulerUnit { get; set; } = Unit.Pixel;
        public Language Language { get; set; }

        // Session
        public string LastProject { get; set; }
        public bool OpenLastProject { get; set; } = true;
        public string LastSampleFolder { get; set; }
        public string AutoLoggedUser { get; set; }
        public bool LoginAsked { get; set; }
        public string PrinterName { get; set; }
        public int PrintScaling { get; set; }

        /// <summary>Largest image resolution (dpi) accepted without resampling.</summary>
        public int MaxResolution { get; set; } = 1200;

        // Links shown in the help menu (empty hides the entry)
        public string Support { get; set; }
        public string Refill { get; set; }
        public string Upgrade { get; set; }
        public string Video { get; set; }
        public string Feedback { get; set; }

        /// <summary>Texts replacing built-in ones (e.g. the window title), by key.</summary>
        public Dictionary<string, string> Strings { get; } = new Dictionary<string, string>();

        // Overrides of system variables
        public bool? AllowSplitMergeInViewer { get; set; }
        public bool? CompressImageInPip { get; set; }
        public bool? DirectLoadIdrs { get; set; }
        public bool? DisableRefactorInDesign { get; set; }
        public bool? EnableDragAndDropOnFields { get; set; }
        public bool? FastMode { get; set; }
        public bool? FieldsPanelRefresh { get; set; }
        public bool? NoThumbnails { get; set; }
        public bool? OldOutputFormat { get; set; }
        public bool? ScanAfterValidation { get; set; }
        public bool? ShowOperationsInNavigation { get; set; }
        public bool? SideIcon { get; set; }
        public bool? SideName { get; set; }
        public bool? StreamThumbnails { get; set; }
        public bool? StrictIndexEvaluation { get; set; }
        public bool? StrictIndexValidation { get; set; }
        public bool? ThumbnailsRendering { get; set; }
        public string BinarizationAdvanced { get; set; }
        public string BinarizationThreshold { get; set; }
        public string BinarizationSmoothing { get; set; }

        /// <summary>The licence features active when UpdateFeatures last ran.</summary>
        public List<string> Features { get; private set; } = new List<string>();

        /// <summary>
        /// These forward to UserData.Current, so the achievements and page counters are not part of
        /// this XML.
        /// </summary>
        public void Achieve(string key) => UserData.Current.Achieve(key);

        public void AddScannedPages(int count) => UserData.Current.ScannedPages += count;

        public void AddExportedPages(int count) => UserData.Current.ExportedPages += count;

        /// <summary>Rereads the licence features; notifies "Features" unless silent is asked.</summary>
        public void UpdateFeatures(bool notify = true)
        {
            // ActiveFeatures is read only after the reset, so the list comes from the current
            // licence rather than an earlier one.
            Feature.ResetActiveFeatures();
            Features = Feature.ActiveFeatures.Select(f => f.Name).ToList();
            if (notify)
                OnPropertyChanged(nameof(Features));
        }

        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Found by reflection, so any new property with a public setter is saved and read
        /// automatically. Features (private setter) and Strings (getter only) are left out; Strings
        /// is written separately as String elements.
        /// </summary>
        private static IEnumerable<PropertyInfo> Stored =>
            typeof(UserSettings).GetProperties().Where(p => p.CanWrite && p.GetSetMethod() != null);

        /// <summary>Writes the current settings to FilePath.</summary>
        public static void Save()
        {
            // Going through Current means that a Save with no earlier access loads the file first
            // and then rewrites it.
            var settings = Current;
            FileIO.PrepareWrite(FilePath, CopyFlags.Overwrite, 5);
            using (var xml = XmlWriter.Create(FilePath, new XmlWriterSettings { Indent = true }))
            {
                xml.WriteStartElement("UserSettings");
                foreach (var property in Stored)
                {
                    object value = property.GetValue(settings);
                    // A null value gets no element; a nullable override set back to null is
                    // therefore stored as absent and reads back as null.
                    if (value == null) continue;
                    // A point becomes "x;y" in invariant culture, for example (100.5, 20) gives
                    // "100.5;20", which Parse splits on the semicolon.
                    if (value is Point point)
                        value = point.X.ToString(CultureInfo.InvariantCulture) + ";" + point.Y.ToString(CultureInfo.InvariantCulture);
                    else if (value is Language language)
                        value = language.Culture.Name;
                    // Other values use invariant formatting: bools become True or False, doubles
                    // use a dot and enums are written by name, which is the form Parse reads back.
                    xml.WriteElementString(property.Name, Convert.ToString(value, CultureInfo.InvariantCulture));
                }
                // Each entry becomes a String element with a key attribute and the text as
                // content, written after all the properties.
                foreach (var pair in settings.Strings)
                {
                    xml.WriteStartElement("String");
                    xml.WriteAttributeString("key", pair.Key);
                    xml.WriteString(pair.Value);
                    xml.WriteEndElement();
                }
                xml.WriteEndElement();
            }
        }

        private static UserSettings Load()
        {
            var settings = new UserSettings();
            try
            {
                if (File.Exists(FilePath))
                    settings.Read(FilePath);
            }
            catch (Exception e)
            {
                // A failure part-way through keeps the values already read; the rest stay at their
                // defaults.
                Log.TraceException(e, "UserSettings");
            }
            return settings;
        }

        private void Read(string path)
        {
            // Names are matched ignoring case, and elements that name no stored property are
            // skipped.
            var properties = Stored.ToDictionary(p => p.Name, StringComparer.InvariantCultureIgnoreCase);
            using (var xml = XmlReader.Create(path))
            {
                while (xml.Read())
                {
                    // The root element and all non-element nodes are passed over.
                    if (xml.NodeType != XmlNodeType.Element || xml.Name == "UserSettings") continue;
                    if (xml.Name == "String")
                    {
                        string key = xml.GetAttribute("key");
                        // A key that appears twice keeps its last text.
                        Strings[key] = xml.ReadString();
                    }
                    else if (properties.TryGetValue(xml.Name, out PropertyInfo property))
                    {
                        string text = xml.ReadString();
                        // A null from Parse, such as an unknown language, leaves the property at
                        // its current value.
                        object value = Parse(property.PropertyType, text);
                        if (value != null) property.SetValue(this, value);
                    }
                }
            }
        }

        private static object Parse(System.Type type, string text)
        {
            // A nullable type is parsed as its underlying type, so a bool? element containing True
            // becomes true.
            var target = Nullable.GetUnderlyingType(type) ?? type;
            if (target == typeof(string)) return text;
            if (target == typeof(Point))
            {
                var parts = text.Split(';');
                return new Point(double.Parse(parts[0], CultureInfo.InvariantCulture), double.Parse(parts[1], CultureInfo.InvariantCulture));
            }
            if (target == typeof(Language))
            {
                // A language that is not found gives -1, then null, and the property keeps its
                // default.
                int index = Languages.Find(text);
                return index >= 0 ? Languages.GetAt(index) : null;
            }
            // Enum.Parse matches names with case and also accepts a numeric string.
            if (target.IsEnum) return Enum.Parse(target, text);
            // Anything else goes through Convert.ChangeType in invariant culture, so "1.5" becomes
            // a double; bad text throws, and Load catches and logs it.
            return Convert.ChangeType(text, target, CultureInfo.InvariantCulture);
        }
    }
}
