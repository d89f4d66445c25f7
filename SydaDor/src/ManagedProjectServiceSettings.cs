/*
 * Keeps one shared instance of the managed-project service settings, stores it as an XML file in
 * the local repository folder, and exposes it to WPF bindings through property-change events. The
 * Settings accessor creates the instance on first use through Load. Load either writes a default
 * file when none exists or parses the existing one with Read. Most setters compare against the
 * stored value, raise events for the derived visibility and enabled properties, and then call
 * Save, which rewrites the whole file through Write. Read and Write must stay in step: Read looks
 * for exactly the attribute and element names that Write emits, and it rewrites any file whose
 * root lacks the safe attribute.
 */
using System.Windows;
using IPSxCore;
using RenvaVel;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Xml;
using System.IO;
using System.Text;
using System.ComponentModel;
using WPFLocalizeExtension.Engine;

namespace SydaDor
{
    public class ManagedProjectServiceSettings : INotifyPropertyChanged
    {
        /// <summary>
        /// The one shared instance. It is null until Load runs, and Save throws while it is null.
        /// </summary>
        private static ManagedProjectServiceSettings settings;
        private ObservableCollection<ManagedProjectServer> servers;
        private ManagedProjectServer currentServer;
        private bool useRemoteServer = false;
        /// <summary>
        /// Default delay. It is kept when the file has no positive serviceDelay value.
        /// </summary>
        private int serviceDelay = 1000;
        private int serviceTasks = TaskManager.DefaultTasks;
        private bool _emailOnError = false;
        private bool _emailOnBatchError = false;

        private EmailService _emailService;
        public LogLevel ServiceLogLevel;
        /// <summary>
        /// Only Read changes the three log limits below, and only to positive values from the file.
        /// Otherwise they keep 100, 7 and 12 * 60 = 720.
        /// </summary>
        public int ServiceLogMaxMb { get; private set; } = 100;
        public int ServiceLogMaxDays { get; private set; } = 7;
        public int ServiceLogCleanupMinutes { get; private set; } = 12 * 60;
        /// <summary>
        /// Path of an empty marker file whose existence is the tray notification setting. Load sets
        /// it once, when it creates the instance.
        /// </summary>
        private string _notificationPath;

        /// <summary>
        /// Feature names read from and written to the WarnedFeatures80 element.
        /// ResetWarningsLicense replaces this with an empty list.
        /// </summary>
        public List<string> WarnedFeatures80 = new List<string>();
        /// <summary>
        /// Written in invariant culture. It holds DateTime.MinValue after ResetWarningsLicense.
        /// </summary>
        public DateTime LastLicenseMailCheckDate;

        public static string ServiceSettingsPath
        {
            get { return ManagedProjectServiceSettings.serviceSettingsPath; }
        }

        public static ManagedProjectServiceSettings Settings
        {
            get
            {
                // The first access runs Load, so reading Settings can touch the disk.
                if (ManagedProjectServiceSettings.settings == null)
                {
                    Load();
                }
                return ManagedProjectServiceSettings.settings;
            }
        }

        /// <summary>
        /// Creates the instance, or reuses it with an emptied server list, and then fills it from
        /// disk. On a reload only the server list is cleared, and other fields keep their values
        /// unless the file supplies new ones.
        /// </summary>
        public static void Load()
        {
            if (ManagedProjectServiceSettings.settings == null)
            {
                ManagedProjectServiceSettings.settings = new ManagedProjectServiceSettings();
                // The list must exist before Read, because Read adds to Settings.servers directly
                // rather than through the Servers property.
                ManagedProjectServiceSettings.settings.servers = new ObservableCollection<ManagedProjectServer>();
                ManagedProjectServiceSettings.settings._emailService = new EmailService();
                ManagedProjectServiceSettings.settings._notificationPath = Path.Combine(ProjectManager.LocalRepositoryPath, ".notify");
            }
            else if (ManagedProjectServiceSettings.settings.servers != null)
            {
                ManagedProjectServiceSettings.settings.servers.Clear();
            }
            // With no file, Save writes the current defaults, so the next Load finds a file
            // already marked safe.
            if (!File.Exists(ManagedProjectServiceSettings.serviceSettingsPath))
            {
                ManagedProjectServiceSettings.Save();
            }
            else
            {
                using (XmlReader xml = XmlReader.Create(ManagedProjectServiceSettings.serviceSettingsPath))
                {
                    ManagedProjectServiceSettings.settings.Read(xml);
                }
            }
        }

        public void ResetWarningsLicense()
        {
            // MinValue together with an emptied feature list clears both license warning records,
            // and Save persists that at once.
            LastLicenseMailCheckDate = DateTime.MinValue;
            WarnedFeatures80 = new List<string>();
            Save();
        }

        public static void Save()
        {
            if (ManagedProjectServiceSettings.settings == null)
            {
                throw new InvalidOperationException(LocalizeDictionary.GetString("ServiceSettingsNotLoadedError"));
            }
            // The whole file is replaced. Save always writes the shared instance, even when the
            // call comes through another instance's setter.
            using (XmlWriter xml = XmlWriter.Create(ManagedProjectServiceSettings.serviceSettingsPath, ManagedProjectServiceSettings.xmlSettings))
            {
                ManagedProjectServiceSettings.settings.Write(xml);
            }
        }

        public ObservableCollection<ManagedProjectServer> Servers
        {
            get
            {
                if (servers == null)
                {
                    servers = new ObservableCollection<ManagedProjectServer>();
                }
                return servers;
            }
        }

        public ManagedProjectServer CurrentServer
        {
            get
            {
                return this.currentServer;
            }
            set
            {
                // Only host and port decide equality, so a server with the same endpoint but a
                // different name is ignored. This setter neither saves nor raises change events.
                if (this.currentServer != null && this.currentServer.Host == value.Host && this.currentServer.Port == value.Port)
                {
                    return;
                }
                this.currentServer = value;
            }
        }

        public string CurrentServerUsername { get; set; }
        public string CurrentServerPassword { get; set; }

        public bool UseRemoteServer
        {
            get
            {
                return useRemoteServer;
            }
            set
            {
                // Setting an equal value returns early, with no event and no file write. Each real
                // change rewrites the whole settings file.
                if (this.useRemoteServer == value)
                {
                    return;
                }
                useRemoteServer = value;
                UpdateUi();
                Save();
            }
        }

        public int ServiceDelay
        {
            get
            {
                return this.serviceDelay;
            }
            set
            {
                if (this.serviceDelay == value)
                {
                    return;
                }
                this.serviceDelay = value;
                UpdateUi();
                Save();
            }
        }

        public bool EmailOnError
        {
            get { return _emailOnError; }
            set
            {
                if (_emailOnError == value)
                {
                    return;
                }

                _emailOnError = value;
                UpdateUi();
                Save();
            }
        }

        public bool EmailOnBatchError
        {
            get { return _emailOnBatchError; }
            set
            {
                if (_emailOnBatchError == value)
                {
                    return;
                }

                _emailOnBatchError = value;
                UpdateUi();
                Save();
            }
        }

        public EmailService EmailService
        {
            get { return _emailService; }
        }

        public int ServiceTasks
        {
            // Reads and writes go through the Settings singleton, not this instance's field, so
            // even the getter can trigger Load.
            get { return Settings.serviceTasks; }
            set
            {
                if (Settings.serviceTasks == value)
                {
                    return;
                }

                Settings.serviceTasks = value;
                UpdateUi();
                Save();
            }
        }

        public int AppLogLevelAsInteger
        {
            // This level lives in Log, and Write never emits it, so it is not kept in the settings
            // file.
            get { return (int)Log.LogLevel; }
            set { Log.LogLevel = (LogLevel)value; }
        }

        public int ServiceLogLevelAsInteger
        {
            get { return (int)ServiceLogLevel; }
            set
            {
                if ((int)ServiceLogLevel == value)
                {
                    return;
                }

                ServiceLogLevel = (LogLevel)value;
                // This setter raises its own event instead of calling UpdateUi, because no derived
                // property depends on the log level.
                OnPropertyChanged("ServiceLogLevelAsInteger");
                Save();
            }
        }

        /// <summary>
        /// Only the derived properties shown in the UI are refreshed here. The property whose
        /// setter called this is not named.
        /// </summary>
        public void UpdateUi()
        {
            OnPropertyChanged("ConnectServiceVisibility");
            OnPropertyChanged("DisconnectServiceVisibility");
            OnPropertyChanged("ServerSettingsVisibility");
            OnPropertyChanged("ServerListEnabled");
        }

        public Visibility ConnectServiceVisibility
        {
            get
            {
                // Connect is shown when sharing is available and remote use is off, and Disconnect
                // is shown in the reverse case. Without sharing, both collapse.
                if (Feature.HasShare() && !this.useRemoteServer)
                {
                    return Visibility.Visible;
                }

                return Visibility.Collapsed;
            }
        }

        public Visibility DisconnectServiceVisibility
        {
            get
            {
                if (Feature.HasShare() && this.useRemoteServer)
                {
                    return Visibility.Visible;
                }

                return Visibility.Collapsed;
            }
        }

        public Visibility ServerSettingsVisibility
        {
            get
            {
                return (!Feature.HasShare()) ? Visibility.Collapsed : Visibility.Visible;
            }
        }

        public bool ServerListEnabled
        {
            // This value follows UseRemoteServer, which is why UpdateUi names ServerListEnabled.
            get { return !UseRemoteServer; }
        }

        public bool EnableTrayIconNotification
        {
            // The setting is the marker file's existence, not an XML value, so it takes effect
            // without Save.
            get { return File.Exists(_notificationPath); }
            set
            {
                // If the file already matches the wanted state, nothing is touched and no event is
                // raised.
                if (File.Exists(_notificationPath) == value)
                    return;

                if (value)
                {
                    // Dispose closes the stream that File.Create returns, so the marker file is
                    // not left open.
                    if (!File.Exists(_notificationPath))
                        File.Create(_notificationPath).Dispose();
                }
                else
                {
                    if (File.Exists(_notificationPath))
                        File.Delete(_notificationPath);
                }

                OnPropertyChanged("EnableTrayIconNotification");
            }
        }

        public Visibility TrayIconNotificationVisibility
        {
            get { return !SystemVariables.IRISmart() ? Visibility.Visible : Visibility.Collapsed; }
        }

        private void Read(XmlReader xml)
        {
            // Stays true unless the root element shows the file still needs its safe marker.
            bool saveNeeded = true;

            // Visits every node in document order. Non-element nodes, such as whitespace and end
            // tags, are skipped below.
            while (xml.Read())
            {
                String stringValue;
                bool boolValue = false;
                DateTime dateTimeValue;
                int intValue = 0;


                if (xml.NodeType != XmlNodeType.Element)
                {
                    continue;
                }

                if (xml.Name == "ManagedProjectServiceSettings")
                {
                    //if this is false, then this value is the default value but we need to save this new file
                    //so old clients know not to destroy this file.
                    saveNeeded = !string.IsNullOrEmpty(xml.GetAttribute("safe"));
                    // Write stores bool.ToString(), for example "True", and the case-insensitive
                    // compare reads that back as true. A missing or other value gives false.
                    this.useRemoteServer = String.Equals(xml.GetAttribute("useRemoteServer"), "true", StringComparison.InvariantCultureIgnoreCase);

                    stringValue = xml.GetAttribute("serviceDelay");
                    if (!string.IsNullOrEmpty(stringValue) && Int32.TryParse(stringValue, out intValue))
                    {
                        // For example, serviceDelay="0" or "-5" leaves 1000, and "abc" fails
                        // TryParse and leaves it too.
                        if (intValue > 0)
                            this.serviceDelay = intValue;
                    }

                    stringValue = xml.GetAttribute("serviceLogLevel");
                    if (!String.IsNullOrEmpty(stringValue) && Int32.TryParse(stringValue, out intValue))
                    {
                        // There is no range check, so any parsed integer is cast to LogLevel.
                        this.ServiceLogLevel = (LogLevel)intValue;
                    }

                    stringValue = xml.GetAttribute("serviceLogMaxMb");
                    if (!String.IsNullOrEmpty(stringValue) && Int32.TryParse(stringValue, out intValue))
                    {
                        if (intValue > 0)
                            this.ServiceLogMaxMb = intValue;
                    }

                    stringValue = xml.GetAttribute("serviceLogMaxDays");
                    if (!String.IsNullOrEmpty(stringValue) && Int32.TryParse(stringValue, out intValue))
                    {
                        if (intValue > 0)
                            this.ServiceLogMaxDays = intValue;
                    }

                    stringValue = xml.GetAttribute("serviceLogCleanupMinutes");
                    if (!String.IsNullOrEmpty(stringValue) && Int32.TryParse(stringValue, out intValue))
                    {
                        if (intValue > 0)
                            this.ServiceLogCleanupMinutes = intValue;
                    }

                    stringValue = xml.GetAttribute("serviceTasks");
                    if (!String.IsNullOrEmpty(stringValue) && Int32.TryParse(stringValue, out intValue))
                    {
                        if (intValue > 0)
                            this.serviceTasks = intValue;
                    }

                    stringValue = xml.GetAttribute("emailOnError");
                    if (!String.IsNullOrEmpty(stringValue) && bool.TryParse(stringValue, out boolValue))
                    {
                        _emailOnError = boolValue;
                    }

                    stringValue = xml.GetAttribute("emailOnBatchError");
                    if (!String.IsNullOrEmpty(stringValue) && bool.TryParse(stringValue, out boolValue))
                    {
                        _emailOnBatchError = boolValue;
                    }

                    stringValue = xml.GetAttribute("lastLicenseMailCheckDate");
                    // This matches the invariant-culture ToString in Write. A value that fails to
                    // parse keeps the previous date.
                    if (!String.IsNullOrEmpty(stringValue) && DateTime.TryParse(stringValue, CultureInfo.InvariantCulture.DateTimeFormat, DateTimeStyles.None, out dateTimeValue))
                    {
                        LastLicenseMailCheckDate = dateTimeValue;
                    }
                }
                else if (xml.Name == "EmailService")
                {
                    // EmailService reads its own element. Its format is defined by that class.
                    _emailService.Read(xml);
                }
                else if (xml.Name == "WarnedFeatures80")
                {
                    // Children are read while the reader stays deeper than the WarnedFeatures80
                    // element, so the loop ends at its end tag.
                    int itemLevelDepth = xml.Depth;
                    while (xml.Read() && xml.Depth > itemLevelDepth)
                    {
                        if (xml.Name != "Feature")
                            continue;

                        // This call moves the reader past the Feature end tag. Empty names are
                        // dropped.
                        stringValue = xml.ReadElementContentAsString();
                        if (!String.IsNullOrEmpty(stringValue))
                        {
                            WarnedFeatures80.Add(stringValue);
                        }
                    }
                }
                else
                {
                    // if the port is missing or invalid, the default port is used
                    intValue = 0;
                    // For example, a missing port attribute makes TryParse(null) fail and leaves
                    // 8080, while port="9000" gives 9000.
                    int port = 8080;
                    if (Int32.TryParse(xml.GetAttribute("port"), out intValue))
                    {
                        port = intValue;
                    }

                    // Host and name are null when their attributes are absent.
                    String host = xml.GetAttribute("host");
                    String name = xml.GetAttribute("name");

                    // Other element names, such as the ManagedProjectServers wrapper, reach this
                    // branch but match neither case and add nothing.
                    if (xml.Name == "CurrentManagedProjectServer")
                    {
                        // Assigning the field directly bypasses the CurrentServer setter's
                        // host-and-port check.
                        Settings.currentServer = new ManagedProjectServer(host, port, name);
                        Settings.CurrentServerUsername = xml.GetAttribute("user");
                        // Write stores the password encrypted ("hash:"); a plain one from an older
                        // file is taken as it is.
                        stringValue = xml.GetAttribute("password");
                        Settings.CurrentServerPassword = stringValue != null && stringValue.StartsWith("hash:") ? Crypto.Decrypt(stringValue) : stringValue;
                    }
                    else if (xml.Name == "ManagedProjectServer")
                    {
                        // Writes to the field directly, relying on Load having created the list.
                        Settings.servers.Add(new ManagedProjectServer(host, port, name));
                    }
                }
            }

            // Closing here releases the file before the Save below rewrites the same path.
            xml.Close();

            // A root without a non-empty safe attribute triggers a rewrite, and the rewrite adds
            // safe="true".
            if (!saveNeeded)
            {
                ManagedProjectServiceSettings.Save();
            }
        }

        /// <summary>
        /// Produces UTF-16 output, indented, with each attribute on its own line.
        /// </summary>
        private static XmlWriterSettings xmlSettings = new XmlWriterSettings { Encoding = Encoding.Unicode, Indent = true, NewLineOnAttributes = true, ConformanceLevel = ConformanceLevel.Auto };
        /// <summary>
        /// Computed once when the type initializes, from whatever repository path exists at that
        /// moment.
        /// </summary>
        private static string serviceSettingsPath = Path.Combine(ProjectManager.LocalRepositoryPath, "ServiceSettings.xml");

        private void Write(XmlWriter xml)
        {
            // Writes the root attributes, then the current server, the warned features, the server
            // list and the email settings, all inside the single root element.
            xml.WriteStartDocument();
            xml.WriteStartElement("ManagedProjectServiceSettings");
            // Marks the file as written by this format, so the next Read does not rewrite it.
            xml.WriteAttributeString("safe", "true");
            xml.WriteAttributeString("useRemoteServer", this.UseRemoteServer.ToString());
            xml.WriteAttributeString("serviceDelay", this.ServiceDelay.ToString());
            // The value comes from the singleton's field, through ServiceTasks.
            xml.WriteAttributeString("serviceTasks", this.ServiceTasks.ToString());
            xml.WriteAttributeString("serviceLogLevel", ((int)ServiceLogLevel).ToString());
            xml.WriteAttributeString("serviceLogMaxMb", ServiceLogMaxMb.ToString());
            xml.WriteAttributeString("serviceLogMaxDays", ServiceLogMaxDays.ToString());
            xml.WriteAttributeString("serviceLogCleanupMinutes", ServiceLogCleanupMinutes.ToString());
            xml.WriteAttributeString("emailOnError", EmailOnError.ToString());
            xml.WriteAttributeString("emailOnBatchError", EmailOnBatchError.ToString());
            // Invariant culture keeps the text parseable by the invariant-culture
            // DateTime.TryParse in Read.
            xml.WriteAttributeString("lastLicenseMailCheckDate", LastLicenseMailCheckDate.ToString(CultureInfo.InvariantCulture));


            if (this.currentServer != null)
            {
                xml.WriteStartElement("CurrentManagedProjectServer");
                xml.WriteAttributeString("host", this.currentServer.Host);
                xml.WriteAttributeString("name", this.currentServer.Name);
                xml.WriteAttributeString("port", this.currentServer.Port.ToString());
                xml.WriteAttributeString("user", this.CurrentServerUsername);
                // Read decrypts this attribute only when it starts with "hash:". Any other value
                // is used as it stands.
                xml.WriteAttributeString("password", Crypto.Encrypt(this.CurrentServerPassword));
                xml.WriteEndElement();
            }

            // The wrapper element is written even when the list is empty.
            xml.WriteStartElement("WarnedFeatures80");
            foreach (string feature in WarnedFeatures80)
            {
                xml.WriteElementString("Feature", feature);
            }
            xml.WriteEndElement();

            // Read does nothing with the wrapper element itself. It picks up each
            // ManagedProjectServer child by name.
            xml.WriteStartElement("ManagedProjectServers");
            foreach (ManagedProjectServer server in this.Servers)
            {
                xml.WriteStartElement("ManagedProjectServer");
                xml.WriteAttributeString("host", server.Host);
                xml.WriteAttributeString("port", server.Port.ToString());
                xml.WriteAttributeString("name", server.Name);
                xml.WriteEndElement();
            }
            xml.WriteEndElement();

            // The email settings are written before the root is closed, so Read meets them as an
            // EmailService element inside the root.
            this.EmailService.Write(xml);

            xml.WriteEndElement();
            xml.WriteEndDocument();
            xml.Close();
        }

        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(String propertyName)
        {
            // Copying the handler to a local keeps a concurrent unsubscribe from leaving it null
            // between the check and the call.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
